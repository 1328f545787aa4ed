// Stand-in for an imaging mode of the scanner program (not in the repository): the B (2D tissue)
// mode of the live image, with no imaging parameters.
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace ScannerHost
{
    /// <summary>
    /// The B mode of the stand-in's live image.
    /// </summary>
    public class HostMode : IMode
    {
        /// <summary>Makes the B mode of <paramref name="visual"/>.</summary>
        public HostMode(IVisual visual)
        {
            Visual = visual;
        }

        /// <summary>B.</summary>
        public ModeTypeEnum ModeType => ModeTypeEnum.B;

        /// <summary>Shown as 2D.</summary>
        public ModeMeta Meta { get; } = new ModeMeta("2D");

        /// <summary>The only mode, always active.</summary>
        public bool Active { get; set; } = true;

        /// <summary>The live image.</summary>
        public IVisual Visual { get; private set; }

        /// <summary>None: the stand-in keeps no imaging parameters.</summary>
        public INamedList<RecordParams, ParameterBase> Parameters => null;

        /// <summary>No parameter has a value: 0.</summary>
        public float GetParameterValue(RecordParams parameter) => 0;

        /// <summary>No parameter has a value: <paramref name="defaultValue"/>.</summary>
        public T GetParameterValue<T>(RecordParams parameter, T defaultValue) => defaultValue;
    }
}
