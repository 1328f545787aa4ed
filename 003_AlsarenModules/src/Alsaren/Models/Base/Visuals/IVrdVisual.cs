namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A replayed Doppler image.
    /// </summary>
    public interface IVrdVisual : IVisual
    {
    }
}
