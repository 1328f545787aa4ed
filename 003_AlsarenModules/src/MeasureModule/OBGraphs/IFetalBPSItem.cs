/*
 * A named item holding a read-only list of IFetalBPSPoint values with Description and Observation
 * strings.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public interface IFetalBPSItem : INamedObject<string>
    {
        IReadableList<IFetalBPSPoint> Points { get; }
        
        string Description { get; }
        
        string Observation { get; }
    }
}
