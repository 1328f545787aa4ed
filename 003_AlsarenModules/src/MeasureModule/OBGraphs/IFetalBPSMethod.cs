/*
 * A named method grouping IFetalBPSItem parameters and IFetalBPSResult results; FindResult returns
 * a single result for a given list of points.
 */
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public interface IFetalBPSMethod : INamedObject<string>
    {
        string Description { get; }
        
        INamedList<IFetalBPSItem> Parameters { get; }
        
        INamedList<IFetalBPSResult> Results { get; }
        
        IFetalBPSResult FindResult(IList<IFetalBPSPoint> points);
    }
}
