using System;
using System.Windows;

namespace Alsaren.Models.Base.Utilities
{
    /// <summary>
    /// Comparisons of floating-point values within a tolerance, and angle conversion.
    /// </summary>
    public static class NumericTools
    {
        /// <summary>The tolerance used when a caller gives none.</summary>
        public const double DefaultTolerance = 1e-6;

        /// <summary>True when <paramref name="a"/> and <paramref name="b"/> differ by at most <paramref name="tolerance"/>.</summary>
        public static bool AlmostEquals(this double a, double b, double tolerance = DefaultTolerance)
        {
            return a == b || Math.Abs(a - b) <= tolerance;
        }

        /// <summary>True when both coordinates are almost equal.</summary>
        public static bool AlmostEquals(this Point a, Point b, double tolerance = DefaultTolerance)
        {
            return AlmostEquals(a.X, b.X, tolerance) && AlmostEquals(a.Y, b.Y, tolerance);
        }

        /// <summary>True when <paramref name="a"/> is greater than, or almost equal to, <paramref name="b"/>.</summary>
        public static bool AlmostNotLessThan(this double a, double b, double tolerance = DefaultTolerance)
        {
            return a > b || AlmostEquals(a, b, tolerance);
        }

        /// <summary>True when <paramref name="a"/> is less than, or almost equal to, <paramref name="b"/>.</summary>
        public static bool AlmostNotGreaterThan(this double a, double b, double tolerance = DefaultTolerance)
        {
            return a < b || AlmostEquals(a, b, tolerance);
        }

        /// <summary>Degrees to radians.</summary>
        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
