/*
 * Declares a per-fetus OB node keyed by int. It holds an EFW value, a settable IEFWMethod,
 * GAInDays as a float, and a named FeatureNode list tied to an application and category.
 * TryGetAvgUsValue returns a bool and passes the value out. Updated, FeatureNodesChanged and
 * IsWorkingChanged report changes.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Primitives.EFW;

namespace Alsaren.Modules.MeasureModule.Results
{
    public interface IFetusOBInfoNode : INamedObject<int>
    {
        FloatValue EFW { get; }

        IEFWMethod EFWMethod { get; set; }

        float GAInDays { get; }

        bool IsEmpty { get; }

        bool IsWorking { get; }

        bool HasValideAvgValues { get; }

        INamedList<FeatureNode> FeatureNodes { get; }

        string ApplicationName { get; }

        string CategoryName { get; }

        event EventHandler Updated;

        event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;

        event EventHandler IsWorkingChanged;

        bool TryGetAvgUsValue(string featureName, out FloatValue value);
    }
}
