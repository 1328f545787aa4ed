/*
 * Static fetal-weight estimators, each taking biometric measurements as doubles and returning a
 * float. Most are log-linear forms (10 raised to a polynomial), and Campbell uses e instead.
 * Tokyo, Osaka, the Shinozuka variants and JSUM are cubic-plus-product forms. Merz1 is a pure
 * cube, while Merz2 and the Hansmann variants are quadratic polynomials. The methods share no
 * state and do not call each other. Every method returns NaN on rejected input. Most reject any
 * argument within 0.000001 of zero. Merz2 and Hansmann1 instead require each argument to fall
 * inside a fixed range.
 */
using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas
{
    public static class EFWFormulas
    {
        public static float Hadlock2(double ac, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(fl, 0, 0.000001))
            {
                // Example: ac 30 and fl 6 give an exponent of 1.3598 + 1.53 + 1.1064 − 0.666 =
                // 2.3302, so about 213.9.
                value = Math.Pow(10, 1.3598 + 0.051*ac + 0.1844*fl - 0.0037*ac*fl);
            }
            return (float) value;
        }

        public static float Hadlock3(double ac, double fl, double bpd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) &&
                !NumericTools.AlmostEquals(fl, 0, 0.000001) &&
                !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // All three inputs must be non-zero; the ac × fl interaction term lowers the
                // exponent.
                value = Math.Pow(10, 1.335 - 0.0034*ac*fl + 0.0316*bpd + 0.0457*ac + 0.1623*fl);
            }
            return (float) value;
        }

        public static float Hadlock1(double ac, double hc)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(hc, 0, 0.000001))
            {
                // ac enters both linearly and squared, and its product with hc is subtracted.
                value = Math.Pow(10, 1.182 + 0.0273*hc + (0.07057*ac - 0.00063*ac*ac) - 0.0002184*ac*hc);
            }
            return (float) value;
        }

        public static float Hadlock4(double ac, double fl, double hc)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001)
                && !NumericTools.AlmostEquals(fl, 0, 0.000001)
                && !NumericTools.AlmostEquals(hc, 0, 0.000001))
            {
                value = Math.Pow(10, 1.326 - 0.00326*ac*fl + 0.0107*hc + 0.0438*ac + 0.158*fl);
            }
            return (float) value;
        }

        public static float Hadlock5(double ac, double fl, double hc, double bpd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001)
                && !NumericTools.AlmostEquals(fl, 0, 0.000001)
                && !NumericTools.AlmostEquals(hc, 0, 0.000001)
                && !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // The only Hadlock variant with four inputs, adding a bpd × ac interaction term.
                value = Math.Pow(10, 1.3596 - 0.00386*ac*fl + 0.0064*hc + 0.00061*bpd*ac + 0.0424*ac + 0.174*fl);
            }
            return (float) value;
        }

        public static float Shepard(double ac, double bpd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // The exponent differs from the Richards_Berkowitz exponent only in its constant,
                // by exactly −3, so this result is 1/1000 of that one.
                value = Math.Pow(10, -1.7492 + 0.166*bpd + 0.046*ac - 2.646*ac*bpd/1000);
            }
            return (float) value;
        }

        public static float Merz1(double ac)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001))
            {
                // Example: ac 10 gives 100.
                value = 0.1*Math.Pow(ac, 3);
            }
            return (float) value;
        }

        public static float Merz2(double ac, double bpd)
        {
            double value = double.NaN;
            // Inputs outside ac 21.8–36.5 or bpd 7.0–10.5, including the bounds' complements,
            // return NaN rather than an extrapolated value.
            if (21.8 <= ac && 36.5 >= ac && 7.0 <= bpd && 10.5 >= bpd)
            {
                // Example: ac 30 and bpd 9 give −3200.40479 + 4712.1558 + 1288.21671 ≈ 2799.97.
                value = -3200.40479 + 157.07186*ac + 15.90391*bpd*bpd;
            }
            return (float) value;
        }

        public static float Hansmann1(double bpd, double ttd)
        {
            double value = double.NaN;
            // Both bounds are inclusive; anything outside them yields NaN.
            if (6.0 <= bpd && 10.9 >= bpd &&
                4.9 <= ttd && 12.1 >= ttd)
            {
                value = 0.515263 - 1.05775*bpd + 0.0930707*bpd*bpd + 0.649145*ttd - 0.020562*ttd*ttd;
            }
            return (float) value;
        }


        public static float Hansmann2(double bpd, double thd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(bpd, 0, 0.000001) && !NumericTools.AlmostEquals(thd, 0, 0.000001))
            {
                // Same polynomial as Hansmann1 with thd in place of ttd, but only a zero check
                // guards it, with no range limit.
                value = -1.05775*bpd + 0.0930707*bpd*bpd + 0.649145*thd - 0.020562*thd*thd + 0.515263;
            }
            return (float) value;
        }

        public static float Tokyo(double bpd, double aptd, double ttd, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(bpd, 0, 0.000001) && !NumericTools.AlmostEquals(aptd, 0, 0.000001)
                && !NumericTools.AlmostEquals(ttd, 0, 0.000001) && !NumericTools.AlmostEquals(fl, 0, 0.000001))
            {
                // Shinozuka2 uses this same expression with axt × fl in place of aptd × ttd × fl.
                value = 1.07*Math.Pow(bpd, 3) + 3.42*aptd*ttd*fl;
            }
            return (float) value;
        }

        public static float Osaka(double bpd, double fta, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(bpd, 0, 0.000001) && !NumericTools.AlmostEquals(fta, 0, 0.000001) &&
                !NumericTools.AlmostEquals(fl, 0, 0.000001))
            {
                // Adds a constant 6.3 after the cubic and product terms.
                value = 1.25674*Math.Pow(bpd, 3) + 3.50665*fta*fl + 6.3;
            }
            return (float) value;
        }


        public static float Campbell(double ac)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001))
            {
                // The natural exponential applies here rather than a power of 10.
                value = Math.Exp(-4.564 + 0.282*ac - 0.00331*ac*ac);
            }
            return (float) value;
        }

        public static float Shinozuka1(double ac, double bpd, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(fl, 0, 0.000001) &&
                !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // JSUM computes exactly this expression with the same guard.
                value = 1.07*Math.Pow(bpd, 3) + 0.3*Math.Pow(ac, 2)*fl;
            }
            return (float) value;
        }


        public static float Shinozuka2(double bpd, double axt, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(axt, 0, 0.000001) &&
                !NumericTools.AlmostEquals(fl, 0, 0.000001) &&
                !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                value = 1.07*Math.Pow(bpd, 3) + 3.42*axt*fl;
            }
            return (float) value;
        }


        public static float Shinozuka3(double bpd, double axt, double sl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(axt, 0, 0.000001) &&
                !NumericTools.AlmostEquals(sl, 0, 0.000001) &&
                !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // Uses sl with a smaller product coefficient (2.91) than Shinozuka2's 3.42.
                value = 1.07*Math.Pow(bpd, 3) + 2.91*axt*sl;
            }
            return (float) value;
        }

        public static float Shepard_Warsof(double ac, double bpd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // The bpd × ac interaction is added here, where the other log-linear forms
                // subtract theirs.
                value = Math.Pow(10, 1.7288 + 0.09184*bpd + 0.02581*ac + 0.00011*bpd*ac);
            }
            return (float) value;
        }

        public static float Richards_Berkowitz(double ac, double bpd)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                // The exponent is Shepard's exponent plus 3, because 0.002646 equals 2.646/1000.
                value = Math.Pow(10, 1.2508 + 0.166*bpd + 0.046*ac - 0.002646*bpd*ac);
            }
            return (float) value;
        }

        public static float JSUM(double ac, double bpd, double fl)
        {
            double value = double.NaN;
            if (!NumericTools.AlmostEquals(ac, 0, 0.000001) && !NumericTools.AlmostEquals(fl, 0, 0.000001) &&
                !NumericTools.AlmostEquals(bpd, 0, 0.000001))
            {
                value = 1.07*Math.Pow(bpd, 3) + 0.3*Math.Pow(ac, 2)*fl;
            }
            return (float) value;
        }
    }
}
