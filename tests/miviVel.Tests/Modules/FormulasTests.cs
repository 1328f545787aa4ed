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
        public void TeichholzHasNoVolumeWithoutADiameter()
        {
            // EDV = 7 * D^3 / (2.4 + D) for LVIDd 5.0 cm is the EF calculator test's case.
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
        public void DopplerIndices()
        {
            // RI = (PS - ED) / PS, PI = (PS - ED) / TAmax; an ED above PS has no RI.
            Assert.Equal(0.75, GeneralFormulas.RI(100, 25), 3);
            Assert.Equal(1.5, GeneralFormulas.PI(100, 25, 50), 3);
            Assert.True(float.IsNaN(GeneralFormulas.RI(20, 30)));
        }

        [Fact]
        public void ObstetricAndUrologyFormulas()
        {
            // GS: mean of three diameters (HC from BPD and OFD is the calculator test's case).
            Assert.Equal(2.0, ObstetricsFormulas.GSMean(1, 2, 3), 3);
            // PSA density = PSA / prostate volume.
            Assert.Equal(0.1, UrologyFormulas.PSAD(4, 40), 3);
        }
    }
}
