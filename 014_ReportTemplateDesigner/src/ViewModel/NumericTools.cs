/*
 * Float comparison and angle conversion helpers, written as extension methods.
 */
using System;

namespace ReportTemplateDesigner.ViewModel
{
    public static class NumericTools
    {

        /// <summary>
        /// True when both values are NaN, or when they differ by at most the absolute value of
        /// precision; a single NaN gives false.
        /// </summary>
        public static bool AlmostEquals(this float float1, float float2, float precision = 0.000001f)
        {
            return (float.IsNaN(float1) && float.IsNaN(float2) || Math.Abs(float1 - float2) <= Math.Abs(precision));
        }

        public static double ToDegrees(this double angle)
        {
            return angle / Math.PI * 180.0;
        }

        public static double ToRadians(this float angle)
        {
            return angle * Math.PI / 180.0;
        }

    }
}
