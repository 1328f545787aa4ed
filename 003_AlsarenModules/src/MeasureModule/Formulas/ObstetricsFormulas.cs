/*
 * Obstetric helpers for gestational-sac mean and maximum diameters and for head circumference from
 * two diameters. The methods are independent and share no state.
 */
using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas
{
    public static class ObstetricsFormulas
    {
        //mean = (D1 + D2 + D3)/3
        public static float GSMean(double d1, double d2, double d3)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) && !NumericTools.AlmostEquals(d2, 0, 0.000001) &&
                !NumericTools.AlmostEquals(d3, 0, 0.000001))
            {
                value = (d1 + d2 + d3)/3;
            }
            return (float) value;
        }

        //max = max(D1, D2, D3)
        public static float GSMax(double d1, double d2, double d3)
        {
            double value = double.NaN;
            // Unlike GSMean, this needs only one non-zero diameter. With all three near zero, it
            // returns NaN.
            if (!NumericTools.AlmostEquals(d1, 0, 0.000001) || !NumericTools.AlmostEquals(d2, 0, 0.000001)
                || !NumericTools.AlmostEquals(d3, 0, 0.000001))
            {
                value = Math.Max(d1, Math.Max(d2, d3));
            }
            return (float) value;
        }

        //Hc=0.25×π(BPD+OFD)×(B PD+OFD)=2.325×√BPD 2+OFD 2
        public static float HC(double bpd, double ofd)
        {
            double value = 0;
            if (!NumericTools.AlmostEquals(bpd, 0, 0.000001) && !NumericTools.AlmostEquals(ofd, 0, 0.000001))
            {
                // Example: bpd 3 and ofd 4 give 2.325 × 5 = 11.625. Returns 0, not NaN, when
                // either input is near zero.
                value = 2.325*Math.Sqrt(Math.Pow(bpd, 2) + Math.Pow(ofd, 2));
            }
            return (float) value;
        }
    }
}
