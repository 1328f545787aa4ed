// Stand-in for the scanner program's probe manager (not in the repository): one probe, and the
// applications the caller lists.
using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;

namespace ScannerHost
{
    /// <summary>
    /// The probes and applications of the stand-in scanner.
    /// </summary>
    public class HostProbeManager : IProbeManager
    {
        private readonly HostVisual _visual;

        /// <summary>Makes the manager with <paramref name="categories"/>; the probe runs the first application.</summary>
        public HostProbeManager(string probeName, IEnumerable<ApplicationCategory> categories)
        {
            PreDefinedApplications = categories.ToList();
            _visual = new HostVisual(new HostProbe(probeName, PreDefinedApplications.First().Applications.First()));
            ScanImage = new HostScanImage(_visual);
        }

        /// <summary>The probe of the live image.</summary>
        public IProbe ActiveVisualProbe => _visual.Probe;

        /// <summary>The applications, by category.</summary>
        public IEnumerable<ApplicationCategory> PreDefinedApplications { get; private set; }

        /// <summary>The screen.</summary>
        public IScanImage ScanImage { get; private set; }

        /// <summary>Switches the probe to the application with <paramref name="applicationId"/>.</summary>
        public void SelectApplication(string applicationId)
        {
            var application = PreDefinedApplications.SelectMany(c => c.Applications).First(a => a.Id == applicationId);
            _visual.ChangeProbe(new HostProbe(_visual.Probe.Name, application));
        }
    }
}
