using DisplayPlugin.Managers.Interfaces.Data;

namespace DisplayPlugin.Managers.Interfaces
{
    /// <summary>
    /// The host's display settings handed to the plug-in.
    /// </summary>
    public interface IDisplayPluginSetting
    {
        /// <summary>Plays a cine when it is loaded.</summary>
        bool AutoPlayCine { get; }

        /// <summary>Splits a long video into pages.</summary>
        bool AutoDivideVideo { get; }

        /// <summary>Shows AI diagnosis results.</summary>
        bool AIDiagnosis { get; }

        /// <summary>Frames per page when a video is split.</summary>
        int CineInterval { get; }

        /// <summary>How a cine plays.</summary>
        VidCinePlayMode CinePlayMode { get; }

        /// <summary>The interface language.</summary>
        string Language { get; }

        /// <summary>The image quality downloaded.</summary>
        VidImageQuality ImageQuelity { get; }

        /// <summary>The folder of the host's log.</summary>
        string LoggerPath { get; }
    }
}
