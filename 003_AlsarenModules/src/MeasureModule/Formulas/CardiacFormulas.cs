/*
 * Static echocardiography formulas for body surface area, percent wall and diameter changes,
 * ventricular volumes, ejection indices, left-ventricular mass, disc-summation volume and mitral
 * Doppler values. The results chain through the callers: EDV and ESV feed SV and EF, SV and BSA
 * feed SI and CI, and LV mass feeds the mass indices. Guarded methods return NaN when an input
 * lies within 0.000001 of zero. Unguarded methods divide directly, so a zero divisor gives
 * infinity or NaN by float rules.
 */
using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas
{
    public static class CardiacFormulas
    {
        //BSA = W’ 0.425×H’0.725 × 71.84 × 10 -4
        public static double BSA(double weight, double height)
        {
            // Example: weight 70 and height 170 give about 0.007184 × 6.08 × 41.4 ≈ 1.81; the
            // float literals widen to double before Math.Pow runs.
            return 0.007184f*Math.Pow(weight, 0.425f)*Math.Pow(height, 0.725f);
        }

        //BSA = W’0.667 × 10 -2 * 10
        public static double BSA(double weight)
        {
            // Weight-only variant; for weight 8, 8^0.667 is about 4.0, so the result is about 0.4.
            return 0.1f*Math.Pow(weight, 0.667f);
        }

        //%FS = (LVIDd - LVIDs) / LVIDd * 100
        public static float PercentFS(float lvidd, float lvids)
        {
            float value = float.NaN;
            // Both diameters must be non-zero, although only lvidd is the divisor; otherwise NaN
            // is returned.
            if (!NumericTools.AlmostEquals(lvidd, 0, 0.000001f) && !NumericTools.AlmostEquals(lvids, 0, 0.000001f))
            {
                // Example: lvidd 5 and lvids 3 give (5 − 3) / 5 × 100 = 40.
                value = (lvidd - lvids)/lvidd*100;
            }
            return value;
        }

        //%∆IVS = (IVSs - IVSd) / IVSd * 100
        public static float PercentIVS(float ivss, float ivsd)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(ivss, 0, 0.000001f) && !NumericTools.AlmostEquals(ivsd, 0, 0.000001f))
            {
                // Example: ivsd 1.0 and ivss 1.5 give a 50 percent systolic thickening.
                value = (ivss - ivsd)/ivsd*100;
            }
            return value;
        }

        //%∆LVPW = (LVPWs - LVPWd) / LVPWd * 100
        public static float PercentLVPW(float lvpws, float lvpwd)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(lvpws, 0, 0.000001f) && !NumericTools.AlmostEquals(lvpwd, 0, 0.000001f))
            {
                value = (lvpws - lvpwd)/lvpwd*100;
            }
            return value;
        }

        //EDV_Cube = LVIDd的三次方
        public static float EDV_Cube(float lvidd)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(lvidd, 0, 0.000001f))
            {
                // Example: 5 cubed gives 125; the double result is narrowed to float.
                value = (float) Math.Pow(lvidd, 3);
            }
            return value;
        }

        //ESV_Cube = LVIDs 的三次方
        public static float ESV_Cube(float lvids)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(lvids, 0, 0.000001f))
            {
                value = (float) Math.Pow(lvids, 3);
            }
            return value;
        }

        //EDV_Teichholz = 7 * LVIDd * LVIDd * LVIDd / (2.4 + LVIDd)
        public static float EDV_Teichholz(float lvidd)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(lvidd, 0, 0.000001f))
            {
                // Example: lvidd 5 gives 7 × 125 / 7.4 ≈ 118.2, which is smaller than the cube
                // value for the same diameter.
                value = (float) (7*Math.Pow(lvidd, 3)/(2.4 + lvidd));
            }
            return value;
        }

        //ESV_Teichholz = 7 * LVIDs * LVIDs * LVIDs / (2.4 + LVIDs)
        public static float ESV_Teichholz(float lvids)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(lvids, 0, 0.000001f))
            {
                value = (float) (7*Math.Pow(lvids, 3)/(2.4 + lvids));
            }
            return value;
        }

        //SV = EDV – ESV
        public static float SV(float edv, float esv)
        {
            return edv - esv;
        }

        //EF = (EDV – ESV)/ EDV * 100
        public static float EF(float edv, float esv)
        {
            // Example: EDV 120 and ESV 50 give about 58.3; an EDV of zero is not guarded.
            return (edv - esv)/edv*100;
        }

        //CO = SV*HR/1000
        public static float CO(float sv, float hr)
        {
            // Example: SV 70 and HR 75 give 5.25; the division by 1000d keeps the arithmetic in
            // double.
            return (float)(sv*hr/1000d);
        }

        //SI = SV/BSA
        public static float SI(float sv, float bsa)
        {
            return sv/bsa;
        }

        //CI = (SV * HR/1000)/BSA
        public static float CI(float sv, float bsa, float hr)
        {
            // Same value as CO divided by bsa, computed in one expression.
            return (float)((sv*hr/1000d)/bsa);
        }

        public static float LVIDdIndex(float lvidd, float bsa)
        {
            return lvidd/bsa;
        }

        //LVdmass = 1.04*((IVSd + LVIDd + LVPWd)3 - LVIDd3) - 13.6
        public static float LVdMass(float ivsd, float lvidd, float lvpwd)
        {
            // The division by 1000 covers the whole bracket, including the −13.6. Example: 1, 5
            // and 1 give (1.04 × (343 − 125) − 13.6) / 1000 ≈ 0.213.
            return (float)((1.04*(Math.Pow(ivsd + lvidd + lvpwd, 3) - Math.Pow(lvidd, 3)) - 13.6)/1000);
        }

        //LVdmass_BSA = LVdmass/BSA
        public static float LVdMassIndex(float lvdmass, float bsa)
        {
            return lvdmass/bsa;
        }

        //LVdmass_ASE = (1.04*((IVSd + LVIDd + LVPWd)^3 - LVIDd^3)*0.8+0.6)/1000
        public static float LVdMass_ASE(float ivsd, float lvidd, float lvpwd)
        {
            // Same cube difference as LVdMass, but scaled by 0.8 and offset by 0.6 before the
            // division by 1000. Example: 1, 5 and 1 give about 0.182.
            return (float)((1.04 * (Math.Pow(ivsd + lvidd + lvpwd, 3) - Math.Pow(lvidd, 3)) * 0.8 + 0.6) / 1000);
        }

        public static float LVdMassIndex_ASE(float lvdmass, float bsa)
        {
            return lvdmass / bsa;
        }

        public static float LVIDsIndex(float lvids, float bsa)
        {
            return lvids/bsa;
        }

        //LVsmass = 1.04*((IVSs + LVIDs + LVPWs)3 - LVIDs3) - 13.6
        public static float LVsMass(float ivss, float lvids, float lvpws)
        {
            return (float)((1.04 * (Math.Pow(ivss + lvids + lvpws, 3) - Math.Pow(lvids, 3)) - 13.6) / 1000);
        }

        //LVsmass_BSA = LVsmass/BSA
        public static float LVsMassIndex(float lvsmass, float bsa)
        {
            return lvsmass / bsa;
        }

        //LVsmass_ASE = (1.04*((IVSs + LVIDs + LVPWs)^3 - LVIDs^3)*0.8+0.6)/1000
        public static float LVsMass_ASE(float ivss, float lvids, float lvpws)
        {
            return (float)((1.04*(Math.Pow(ivss + lvids + lvpws, 3) - Math.Pow(lvids, 3))*0.8 + 0.6)/1000);
        }

        public static float LVsMassIndex_ASE(float lvsmass, float bsa)
        {
            return lvsmass/bsa;
        }

        //RWT = 2 * LVPWd /LVIDd
        public static float RWT(float lvpwd, float lvidd)
        {
            // Example: lvpwd 1 and lvidd 5 give 0.4.
            return 2*lvpwd/lvidd;
        }

        public static float LvSimsonVolume(float l, float[] a, float[] b, int num = 20)
        {
            double result = double.NaN;
            // A null array gives NaN. Both arrays must hold at least num entries, or the indexer
            // throws.
            if (a != null && b != null)
            {
                double sum = 0;
                // Each of the num discs adds a[i] × b[i] × (l / num), so the disc height is the
                // length divided evenly.
                for (int i = 0; i < num; i++)
                {
                    sum += a[i]*b[i]*l/num;
                }
                // π/4 times the product of the two diameters is each disc's elliptical
                // cross-section area.
                result = Math.PI/4*sum;
            }
            return (float) result;
        }


        public static float LvSinglePlaneVolume(float area, float l, out double d)
        {
            // The out value d is the mean width of the area over the length, scaled by 4/π.
            d = 4/Math.PI*(area/l);
            // Returns 0.85 × area² / l. LvMultiAreaDistacneVolume uses the same form with two
            // different areas.
            return (float) (0.85*area*area/l);
        }

        public static float LvMultiAreaDistacneVolume(float a1, float a2, float l)
        {
            return (float) (0.85*a1*a2/l);
        }


        //MVcf = (LVIDd - LVIDs)/LVIDd/ABS(LVET)
        public static float MVcfMeanVcf(float lvidd, float lvids, float lvet)
        {
            // Math.Abs on lvet means a negative duration still gives the same sign as the diameter
            // change.
            return (lvidd - lvids)/lvidd/Math.Abs(lvet);
        }


        //MVA = 22/(PHT*100)
        public static float MvaByPht(float mvPht)
        {
            // Example: a PHT of 2.2 gives 22 / 2.2 / 100 = 0.1.
            return (float) (22d/mvPht/100);
        }

        //DecT = PHT/0.29
        public static float DecTByPht(float pht)
        {
            // DecTByPht and PhtByDecT are inverses, so a PHT of 0.29 maps to a DecT of 1.
            return (float) (pht/0.29);
        }

        //PHT = 0.29 * DecT = 0.29 * T3
        public static float PhtByDecT(float dt)
        {
            return (float) (0.29*dt);
        }

        public static float TeiIndex(float co, float et)
        {
            float value = float.NaN;
            if (!NumericTools.AlmostEquals(et, 0, 0.000001f))
            {
                // The absolute values make the index non-negative whatever the signs. Example: co
                // 0.4 and et 0.3 give about 0.333.
                value = Math.Abs((Math.Abs(co) - Math.Abs(et))/et);
            }
            return value;
        }

        //[A1] = 見A1公式
        public static float FlowAreaByVTI(float otDiam, float otvti, float vti)
        {
            return (float) (Math.PI/4*Math.Pow(otDiam, 2)*otvti/vti);
        }

        //MR flow rate= 2πr2MRALSV。
        public static float MRFlowRate(float mrRadius, float mrAlsVel)
        {
            // MREROA reuses this numerator and divides it by the absolute peak velocity.
            return (float) (2*Math.PI*Math.Pow(mrRadius, 2)*mrAlsVel);
        }

        //MR fraction= MR flow/MVSV ×100%
        public static float MRFraction(float mrFlow, float mvSv)
        {
            float result = float.NaN;
            if (!NumericTools.AlmostEquals(mvSv, 0, 0.000001f))
            {
                result = mrFlow/mvSv*100;
            }
            return result;
        }

        //EROA 
        public static float MREROA(float mrRadius, float mrAlsVel, float mrVmax)
        {
            double result = double.NaN;
            if (!NumericTools.AlmostEquals(mrVmax, 0, 0.000001f))
            {
                // Taking the absolute value of mrVmax keeps the result's sign tied to mrAlsVel.
                result = 2*Math.PI*Math.Pow(mrRadius, 2)*mrAlsVel/Math.Abs(mrVmax);
            }
            return (float) result;
        }

        //MR RV
        public static float MRRV(float mrEROA, float mrVti)
        {
            return mrEROA*mrVti;
        }
    }
}
