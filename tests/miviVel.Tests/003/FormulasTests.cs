using Alsaren.Modules.MeasureModule.Formulas;
using Xunit;

namespace miviVel.Tests.Modules
{
    /// <summary>
    /// The measurement formulas against hand-computed cases from each formula's definition.
    /// </summary>
    public class FormulasTests
    {
        [Fact]
        public void TeichholzVolumesGiveEjectionFraction()
        {
            // EDV = 7 * D^3 / (2.4 + D): LVIDd 5.0 cm -> 118.24 ml, LVIDs 3.0 cm -> 35.0 ml.
            var edv = CardiacFormulas.EDV_Teichholz(5.0f);
            var esv = CardiacFormulas.ESV_Teichholz(3.0f);
            Assert.Equal(118.243, edv, 2);
            Assert.Equal(35.0, esv, 2);
            Assert.Equal(70.40, CardiacFormulas.EF(edv, esv), 1);
            Assert.True(float.IsNaN(CardiacFormulas.EDV_Teichholz(0)));
        }

        [Fact]
        public void HadlockWeightFromAcFlBpd()
        {
            // log10 EFW = 1.335 - 0.0034 AC*FL + 0.0316 BPD + 0.0457 AC + 0.1623 FL (cm, g).
            Assert.Equal(2250.1, EFWFormulas.Hadlock3(30, 6, 9), 1);
            Assert.True(float.IsNaN(EFWFormulas.Hadlock3(30, 0, 9)));
        }

        [Fact]
        public void DopplerIndicesAndVolumes()
        {
            // RI = (PS - ED) / PS, PI = (PS - ED) / TAmax; an ED above PS has no RI.
            Assert.Equal(0.75, GeneralFormulas.RI(100, 25), 3);
            Assert.Equal(1.5, GeneralFormulas.PI(100, 25, 50), 3);
            Assert.True(float.IsNaN(GeneralFormulas.RI(20, 30)));
            // Bladder volume = L * W * H * 0.7.
            Assert.Equal(42.0, GeneralFormulas.Volume(3, 4, 5, GeneralFormulas.BladderVolumeCoefficient), 3);
        }

        [Fact]
        public void ObstetricAndUrologyFormulas()
        {
            // HC = 2.325 * sqrt(BPD^2 + OFD^2); GS mean of three diameters.
            Assert.Equal(34.875, ObstetricsFormulas.HC(9, 12), 3);
            Assert.Equal(2.0, ObstetricsFormulas.GSMean(1, 2, 3), 3);
            // PSA density = PSA / prostate volume.
            Assert.Equal(0.1, UrologyFormulas.PSAD(4, 40), 3);
        }
    }
}
