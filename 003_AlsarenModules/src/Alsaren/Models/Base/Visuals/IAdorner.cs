namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Something drawn over an image (a measurement, a comment, a body mark).
    /// </summary>
    public interface IAdorner
    {
    }
}
