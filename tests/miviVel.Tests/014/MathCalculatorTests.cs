using ReportTemplateDesigner.ViewModel;
using Xunit;

namespace miviVel.Tests.ReportTemplateDesigner
{
    public class MathCalculatorTests
    {
        [Fact]
        public void IsValidFormulaAcceptsArithmeticOverVariablesAndRejectsBrokenText()
        {
            Assert.True(MathCalculator.Instance.IsValidFormula("({0} + {1}) * 2 / sqrt({2})"));
            Assert.False(MathCalculator.Instance.IsValidFormula("({0} + * 2"));
            Assert.False(MathCalculator.Instance.IsValidFormula("  "));
        }
    }
}
