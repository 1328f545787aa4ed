namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A value holding one image.
    /// </summary>
    public interface IImageElementValue : IElementValue
    {
    }
}
