using System;

namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// Text forms of the Doppler trace settings, as the measurement configuration writes them.
    /// </summary>
    public static class DopplerTraceEnums
    {
        /// <summary>The text of <paramref name="traceType"/>.</summary>
        public static string ConvertToString(ASEType traceType)
        {
            return traceType.ToString();
        }

        /// <summary>The text of <paramref name="orientation"/>.</summary>
        public static string ConvertToString(ASEOrientation orientation)
        {
            return orientation.ToString();
        }

        /// <summary>The trace method <paramref name="text"/> names, or <paramref name="defaultValue"/>.</summary>
        public static ASEType ToTraceMethod(string text, ASEType defaultValue)
        {
            ASEType value;
            return Enum.TryParse(text, true, out value) ? value : defaultValue;
        }

        /// <summary>The side <paramref name="text"/> names, or <paramref name="defaultValue"/>.</summary>
        public static ASEOrientation ToTraceDirection(string text, ASEOrientation defaultValue)
        {
            ASEOrientation value;
            return Enum.TryParse(text, true, out value) ? value : defaultValue;
        }
    }
}
