/*
 * Internal steps in declared order, from None at 0 through Done at 4.
 */
namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal enum CardiacAxisStep
    {
        None,
        Baseline,
        CardiacAxisBegin,
        CardiacAxisEnd,
        Done
    }
}
