/*
 * Four one-line urology calculations with no input guards, so a zero prostateVolume in PSAD yields
 * infinity or NaN. Example for RUV: 2 and 3 give 35.4 − 14.9 = 20.5.
 */
namespace Alsaren.Modules.MeasureModule.Formulas
{
    public static class UrologyFormulas
    {
        public static float BND(float bnr, float bns)
        {
            return bnr - bns;
        }

        public static float RUV(float d1, float d2)
        {
            return d1*d2*5.9f - 14.9f;
        }

        public static float PSAD(float psa, float prostateVolume)
        {
            return psa/prostateVolume;
        }

        public static float PPSA(float prostateVolume, float ppsaCoefficient)
        {
            return prostateVolume*ppsaCoefficient;
        }
    }
}
