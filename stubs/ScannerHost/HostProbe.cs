// Stand-in for a probe of the scanner program (not in the repository).
using Alsaren.Models.Base.ProbeAndApplications;

namespace ScannerHost
{
    /// <summary>
    /// A probe running one scan application.
    /// </summary>
    public class HostProbe : IProbe
    {
        /// <summary>Makes the probe.</summary>
        public HostProbe(string name, ApplicationInfo application)
        {
            Name = name;
            Application = application;
        }

        /// <summary>The probe's name.</summary>
        public string Name { get; private set; }

        /// <summary>The application it runs.</summary>
        public ApplicationInfo Application { get; private set; }
    }
}
