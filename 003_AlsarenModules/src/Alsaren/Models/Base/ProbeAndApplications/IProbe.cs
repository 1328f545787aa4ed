namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// A probe and the scan application it runs.
    /// </summary>
    public interface IProbe
    {
        /// <summary>The probe's name.</summary>
        string Name { get; }

        /// <summary>The scan application in use.</summary>
        ApplicationInfo Application { get; }
    }
}
