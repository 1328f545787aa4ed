/*
 * Exposes two read-only measure items, ParamA and ParamB.
 */
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public interface IParameterAb
    {
        IMeasureItem ParamA { get; }

        IMeasureItem ParamB { get; }
    }
}
