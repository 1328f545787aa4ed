/*
 * Checks MathCalculator.Instance.IsValidFormula: formulas built from {n} variable slots, numbers,
 * operators, parentheses and calls such as sqrt and max pass, while unbalanced text, blank text
 * and a bare letter fail.
 */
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
            // Whitespace alone is refused rather than treated as an empty formula.
            Assert.False(MathCalculator.Instance.IsValidFormula("  "));
        }

        [Fact]
        public void IsValidFormulaSkipsSpaceAfterACallSplitsAtTopLevelCommasAndRejectsAStrayLetter()
        {
            Assert.True(MathCalculator.Instance.IsValidFormula("sqrt({0}) + 1"));
            // The comma in max(2,3) lies inside the inner call, so only the comma before 4 splits
            // the outer max into its two arguments.
            Assert.True(MathCalculator.Instance.IsValidFormula("max(({0}+1)*max(2,3),4)"));
            Assert.False(MathCalculator.Instance.IsValidFormula("q+5"));
        }
    }
}
