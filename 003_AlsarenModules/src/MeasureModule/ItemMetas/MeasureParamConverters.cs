/*
 * Converts RepetitionType values to and from their text names, so the three named members survive
 * a round trip through ConvertToString and TryParse.
 */
using System;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal static class MeasureParamConverters
    {
        public static string ConvertToString(RepetitionType repetition)
        {
            switch (repetition)
            {
                case RepetitionType.Normal: return "Normal";
                case RepetitionType.NotRepeat: return "NotRepeat";
                case RepetitionType.AlwaysRepeat: return "AlwaysRepeat";
                // Any value outside the three named members becomes "Normal", which TryParse reads
                // back as RepetitionType.Normal.
                default: return "Normal";
            }
        }

        public static bool TryParse(string args, out RepetitionType value)
        {
            // Matching ignores case, so "notrepeat" parses to NotRepeat. Null or unknown text
            // returns false and leaves value at Normal.
            value = RepetitionType.Normal;
            if (string.Equals(args, "Normal", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.Normal;
                return true;
            }
            else if (string.Equals(args, "NotRepeat", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.NotRepeat;
                return true;
            }
            else if (string.Equals(args, "AlwaysRepeat", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.AlwaysRepeat;
                return true;
            }

            return false;
        }
    }
}
