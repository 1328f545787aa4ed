using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// One imaging mode of an image (tissue, flow, M, Doppler ...) with its parameters.
    /// </summary>
    public interface IMode
    {
        /// <summary>The kind of mode.</summary>
        ModeTypeEnum ModeType { get; }

        /// <summary>What the mode is.</summary>
        ModeMeta Meta { get; }

        /// <summary>True while the mode is the active one.</summary>
        bool Active { get; set; }

        /// <summary>The image the mode belongs to.</summary>
        IVisual Visual { get; }

        /// <summary>The mode's parameters.</summary>
        INamedList<RecordParams, ParameterBase> Parameters { get; }

        /// <summary>The value of an imaging parameter (depth, flip ...).</summary>
        float GetParameterValue(RecordParams parameter);

        /// <summary>The value of an imaging parameter, or <paramref name="defaultValue"/> when the mode has none.</summary>
        T GetParameterValue<T>(RecordParams parameter, T defaultValue);
    }
}
