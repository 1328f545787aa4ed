/*
 * Turns scanner modes into the measure mode names used by MeasureApplication, and maps those names
 * to the names used for units and on the worksheet. ToMeasureModeType tests 3D, EI and flow M
 * before it falls back on the mode type. It returns null for a mode that has no measure mode.
 */
using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MeasureModule.Applications;

namespace Alsaren.Modules.MeasureModule
{
    internal static class MeasureModeTypes
    {
        public const string Undefined = "Undefined";

        public const string Tissue = "Tissue";

        public const string Flow = "Flow";

        public const string Doppler = "Doppler";

        public const string TissueTM = "TissueTM";

        public const string Tissue3D = "Tissue3D";

        public const string EI = "EI";

        internal static string ToMeasureModeType(this IMode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException("mode");
            }

            // A mode counts as 3D by its interface or by its meta flag. This test runs first, so a
            // 3D mode is never reported as EI or by its mode type.
            if (mode is IThreeD || mode.Meta.Is3D)
            {
                return Tissue3D;
            }

            if (mode is IEI)
            {
                return EI;
            }

            if (mode is IFlowM)
            {
                // Flow M modes get no measure mode name; callers receive null rather than a
                // fallback.
                return null;
            }

            // The scanner's mode types are B, BM, M, D, PW, DopplerTime and U (colour): each is
            // measured in the measure mode of its image.
            switch (mode.ModeType)
            {
                case ModeTypeEnum.B:
                case ModeTypeEnum.BM:
                    return Tissue;
                case ModeTypeEnum.M:
                    return TissueTM;
                case ModeTypeEnum.U:
                    return Flow;
                default:
                    // Every mode type not listed above is treated as Doppler.
                    return Doppler;
            }
        }

        internal static string GetModeTypeForUnit(string modeType)
        {
            // Tissue, Flow, Tissue3D and Undefined share the units of Tissue. "Flow" gives
            // "Tissue", while "Doppler" and "TissueTM" pass through unchanged.
            if (modeType == Tissue || modeType == Flow || modeType == Tissue3D || modeType == Undefined)
            {
                return Tissue;
            }
            else
            {
                return modeType;
            }
        }

        internal static string GetModeNameForWorkSheet(MeasureMode mode)
        {
            // Tissue, Flow and EI all appear under "2D" on the worksheet. A mode type outside
            // these constants falls back on the mode's own name.
            switch (mode.ModeType)
            {
                case Tissue:
                case Flow:
                case EI:
                    return "2D";
                case Tissue3D:
                    return "3D/4D";
                case TissueTM:
                    return "M";
                case MeasureModeTypes.Doppler:
                    return MeasureModeTypes.Doppler;
                default:
                    return mode.ModeName;
            }
        }

    }
}
