/*
 * Internal contract exposing SupportedOutputKeys as a plain string array.
 */
namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal interface ISupportedOutputs
    {
        string[] SupportedOutputKeys { get; }
    }
}
