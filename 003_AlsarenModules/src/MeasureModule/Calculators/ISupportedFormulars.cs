/*
 * Internal contract with a string array SupportedFormulars and a settable string WorkingFormular.
 */
namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal interface ISupportedFormulars
    {
        string[] SupportedFormulars { get; }

        string WorkingFormular { get; set; }
    }
}
