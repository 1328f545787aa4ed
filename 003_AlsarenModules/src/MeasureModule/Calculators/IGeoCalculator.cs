/*
 * A calculator fed one PointInfo per call, returning nothing.
 */
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface IGeoCalculator
    {
        void Calculate(PointInfo pointInfo);
    }
}
