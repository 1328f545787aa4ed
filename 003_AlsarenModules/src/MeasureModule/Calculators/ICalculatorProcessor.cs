/*
 * A named processor that turns an IMeasuredFeature into a string-keyed ValueBase dictionary, with
 * Register taking a single bool.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ICalculatorProcessor : INamedObject<string>
    {
        IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature);

        void Register(bool isRegister);
    }
}
