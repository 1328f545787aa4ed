namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    /// <summary>
    /// The scanner's folders.
    /// </summary>
    public interface IPathManager
    {
        /// <summary>The folder of the factory presets.</summary>
        string FactoryDefaultPath { get; }
    }
}
