/*
 * Declares a serializable, named measured feature that links back to its creating IMeasureItem. It
 * forms a tree through Parent and a string-keyed ChildFeatures dictionary. Values holds keyed
 * ValueBase entries, with Value as a single one. ChildFeatures, Values, IndexInResults and
 * ShowChildFeatures each have their own change event. It also carries a Guid besides its name.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Results
{
    public interface IMeasuredFeature : ISerializableData, INamedObject<string>
    {
        bool ShowChildFeatures { get; set; }

        IMeasureItem Creator { get; }

        string CreatorName { get; }

        string LogicalCreatorName { get; }

        string CreatorDescription { get; }

        int IndexInResults { get; set; }

        Guid Guid { get; }

        IMeasuredFeature Parent { get; }

        IReadableDictionary<IMeasuredFeature> ChildFeatures { get; }

        IReadableDictionary<ValueBase> Values { get; }

        ValueBase Value { get; }

        event EventHandler IndexInResultsChanged;

        event EventHandler<DictionaryChangedArgs<string, IMeasuredFeature>> ChildFeaturesChanged;

        event EventHandler<DictionaryChangedArgs<string, ValueBase>> ValuesChanged;

        event EventHandler ShowChildFeaturesChanged;

        void DetachGeometry();
    }
}
