namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// The status line of the scanner's screen.
    /// </summary>
    public interface IStatusInfoDisplay
    {
        /// <summary>The text shown.</summary>
        string StatusText { get; set; }
    }
}
