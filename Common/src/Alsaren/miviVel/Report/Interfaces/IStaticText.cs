namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element showing fixed text.
    /// </summary>
    public interface IStaticText : IElement
    {
        /// <summary>
        /// The text.
        /// </summary>
        string Text { get; set; }
    }
}
