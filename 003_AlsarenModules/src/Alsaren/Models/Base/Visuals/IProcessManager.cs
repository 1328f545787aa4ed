namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A visual that runs the scanner's image processing.
    /// </summary>
    public interface IProcessManager
    {
    }
}
