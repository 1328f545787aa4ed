// Stand-in for the start-up of the scanner program (not in the repository): registers the host
// services and 003's services, then calls each IPostInitialize as the program does.
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.SystemServices;

namespace ScannerHost
{
    /// <summary>
    /// Starts the measurement, sequence and comment modules over the stand-in host.
    /// </summary>
    public class ScannerProgram
    {
        /// <summary>
        /// Starts everything. <paramref name="rootPath"/> is the program folder (its data lies in
        /// ..\etc); user files go under <paramref name="userPath"/>.
        /// </summary>
        public ScannerProgram(string rootPath, string userPath, IEnumerable<ApplicationCategory> applications)
        {
            ServiceManager.RootPath = rootPath;
            ServiceManager.UserDefinedPath = userPath;
            ResourceManager.SettingsFile = null;
            var services = ServiceManager.Instance;
            services.Clear();

            ProbeManager = new HostProbeManager("C5-2", applications);
            RunningExam = new HostRunningExam();
            Settings = new HostSystemSettings(Path.Combine(userPath, "Users"));
            Render = new HostRenderService();
            services.RegisterService<IProbeManager>(ProbeManager);
            services.RegisterService<IRunningExam>(RunningExam);
            services.RegisterService<ISystemSettingManager>(Settings);
            services.RegisterService<IRenderService>(Render);
            services.RegisterService<IClipboardService>(new HostClipboardService());
            services.RegisterService<IUiService>(new HostUiService());
            services.RegisterService<IPathManager>(new HostPathManager(Path.Combine(userPath, "Factory")));

            var sequence = new SequenceManagerImpl();
            Measure = new MeasureServiceImpl();
            Comments = new CommentManagerImpl();
            services.RegisterService<ISequenceManager>(sequence);
            services.RegisterService<IMeasureService>(Measure);
            services.RegisterService<IObstetricDataProvider>(Measure.ObstetricDataProvider);
            services.RegisterService<ICommentManager>(Comments);

            foreach (IPostInitialize service in new IPostInitialize[] { sequence, Measure, Comments })
            {
                service.PostInitialize();
            }
        }

        /// <summary>The probes and the screen.</summary>
        public HostProbeManager ProbeManager { get; private set; }

        /// <summary>The exam.</summary>
        public HostRunningExam RunningExam { get; private set; }

        /// <summary>The system settings.</summary>
        public HostSystemSettings Settings { get; private set; }

        /// <summary>The render layer.</summary>
        public HostRenderService Render { get; private set; }

        /// <summary>The measurement service.</summary>
        public MeasureServiceImpl Measure { get; private set; }

        /// <summary>The comment service.</summary>
        public CommentManagerImpl Comments { get; private set; }
    }
}
