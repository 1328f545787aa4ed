using System;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Utilities
{
    /// <summary>
    /// Converts between millimetres (shown to the user) and points (stored in templates).
    /// </summary>
    public static class UnitTransformHelper
    {
        private const double PointsPerMillimetre = 72 / 25.4;

        /// <summary>
        /// Millimetres to points, exact: 25.4 mm is 72 pt.
        /// </summary>
        public static double ConvertMMToPt(double millimetres)
        {
            return millimetres * PointsPerMillimetre;
        }

        /// <summary>
        /// Points to millimetres, rounded to one decimal for display: 72 pt is 25.4 mm.
        /// </summary>
        public static double ConvertPtTomm(double points)
        {
            return Math.Round(points / PointsPerMillimetre, 1);
        }
    }
}
