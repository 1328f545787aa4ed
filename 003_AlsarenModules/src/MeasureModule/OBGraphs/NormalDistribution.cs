using System;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// The normal distribution, for growth percentiles from a table's mean and SD.
    /// </summary>
    internal static class NormalDistribution
    {
        /// <summary>
        /// The share of a normal distribution with mean <paramref name="mean"/> and standard
        /// deviation <paramref name="sd"/> that lies below <paramref name="x"/>.
        /// </summary>
        public static double CDF(double mean, double sd, double x)
        {
            return 0.5 * (1 + Erf((x - mean) / (sd * Math.Sqrt(2))));
        }

        /// <summary>
        /// The value below which the share <paramref name="p"/> of a normal distribution with mean
        /// <paramref name="mean"/> and standard deviation <paramref name="sd"/> lies (Acklam's
        /// rational approximation, relative error below 1.2e-9).
        /// </summary>
        public static double InvCDF(double mean, double sd, double p)
        {
            if (p <= 0 || p >= 1)
            {
                return p <= 0 ? double.NegativeInfinity : double.PositiveInfinity;
            }
            double[] a = { -3.969683028665376e+01, 2.209460984245205e+02, -2.759285104469687e+02, 1.383577518672690e+02, -3.066479806614716e+01, 2.506628277459239e+00 };
            double[] b = { -5.447609879822406e+01, 1.615858368580409e+02, -1.556989798598866e+02, 6.680131188771972e+01, -1.328068155288572e+01 };
            double[] c = { -7.784894002430293e-03, -3.223964580411365e-01, -2.400758277161838e+00, -2.549732539343734e+00, 4.374664141464968e+00, 2.938163982698783e+00 };
            double[] d = { 7.784695709041462e-03, 3.224671290700398e-01, 2.445134137142996e+00, 3.754408661907416e+00 };
            double z;
            if (p < 0.02425 || p > 1 - 0.02425)
            {
                var q = Math.Sqrt(-2 * Math.Log(p < 0.5 ? p : 1 - p));
                z = (((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) / ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
                z = p < 0.5 ? z : -z;
            }
            else
            {
                var q = p - 0.5;
                var r = q * q;
                z = (((((a[0] * r + a[1]) * r + a[2]) * r + a[3]) * r + a[4]) * r + a[5]) * q / (((((b[0] * r + b[1]) * r + b[2]) * r + b[3]) * r + b[4]) * r + 1);
            }
            return mean + sd * z;
        }

        /// <summary>The error function (Abramowitz and Stegun 7.1.26, error below 1.5e-7).</summary>
        private static double Erf(double x)
        {
            var sign = Math.Sign(x);
            x = Math.Abs(x);
            var t = 1 / (1 + 0.3275911 * x);
            var y = 1 - ((((1.061405429 * t - 1.453152027) * t + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return sign * y;
        }
    }
}
