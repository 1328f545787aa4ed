/*
 * Represents one measurement result as a tree: named values, plus child features keyed by name,
 * each of which is itself a measurement result. It keeps the tree consistent through change
 * callbacks: children inherit the parent's results index and get their Parent link set whenever
 * the child collection changes. Values are created or refreshed in place by the UpdateValue
 * overloads. The tree is written to and read back from XML, where the reader picks attribute names
 * by the version found on the document's root element. Features read from XML are flagged as
 * replayed.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.MeasureModule.Results
{
    /// <summary>
    /// Holds the values and child features produced by one measure item
    /// </summary>
    public class MeasuredFeature : IMeasuredFeature, ISerializableData, INamedObject<string>, IAdornerEntry, IAdorner
    {

        /// <summary>
        /// Raised after ChildFeatures changes, once the children have been given this feature's
        /// index and Parent link.
        /// </summary>
        public event EventHandler<DictionaryChangedArgs<string, IMeasuredFeature>> ChildFeaturesChanged;

        public event EventHandler<DictionaryChangedArgs<string, ValueBase>> ValuesChanged;

        /// <summary>
        /// Forwards Values change notifications to ValuesChanged, with this feature as the sender
        /// instead of the dictionary.
        /// </summary>
        private void OnValuesChanged(object sender, DictionaryChangedArgs<string, ValueBase> e)
        {
            if (ValuesChanged != null)
            {
                ValuesChanged(this, e);
            }
        }

        /// <summary>
        /// Results index shared by the whole subtree; see IndexInResults.
        /// </summary>
        private int _indexInResults;
        /// <summary>
        /// Defaults to true in the protected constructor and is written to XML as
        /// ShowChildFeatures.
        /// </summary>
        private bool _showChildFeatures;

        public event EventHandler ShowChildFeaturesChanged;

        public bool ShowChildFeatures
        {
            get { return _showChildFeatures; }
            set
            {
                // The equality check means an unchanged value raises no event and does no walk of
                // the children.
                if (_showChildFeatures != value)
                {
                    _showChildFeatures = value;
                    OnShowChildFeaturesChanged();
                }
            }
        }

        protected virtual void OnShowChildFeaturesChanged()
        {
            var handler = ShowChildFeaturesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public IMeasureItem Creator { get; private set; }

        public string CreatorName { get; private set; }
        public string LogicalCreatorName { get; private set; }
        public string CreatorDescription { get; private set; }

        /// <summary>
        /// Setting the index pushes it down to every non-null child, whose own setter pushes it
        /// further, so the whole subtree ends up with the same index. For example, setting 3 on a
        /// root with one child and one grandchild raises IndexInResultsChanged three times, once
        /// per node.
        /// </summary>
        public int IndexInResults
        {
            get { return _indexInResults; }
            set
            {
                if (_indexInResults != value)
                {
                    _indexInResults = value;
                    OnIndexInResultsChanged();

                    foreach (var kvp in ChildFeatures)
                    {
                        if (kvp.Value != null)
                        {
                            kvp.Value.IndexInResults = _indexInResults;
                        }
                    }
                }
            }
        }

        public event EventHandler IndexInResultsChanged;

        protected virtual void OnIndexInResultsChanged()
        {
            var handler = IndexInResultsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Requires a creator; a null creator is logged and rejected before any state is set. Each
        /// instance gets a new Guid.
        /// </summary>
        public MeasuredFeature(IMeasureItem creator)
            : this()
        {
            if (creator == null)
            {
                Logger.WriteLineError("Creator of MeasuredFeature is null reference!");
                throw new ArgumentNullException("Creator", "Creator of MeasuredFeature is null reference!");
            }

            Guid = Guid.NewGuid();

            Creator = creator;

            // When the creator sits under a MultiMethodItem, the feature is named after that
            // parent. For example, a creator whose Parent is a MultiMethodItem named "X" gives
            // CreatorName "X". The description is still taken from the creator itself.
            var languageRelevantCreator = creator.Parent as MultiMethodItem ?? creator;
            CreatorName = languageRelevantCreator.Name;
            LogicalCreatorName = languageRelevantCreator.Name;
            CreatorDescription = creator.Description;
        }

        /// <summary>
        /// Builds a feature that has no creator item: the id serves as both names, so Serialize
        /// writes no LogicalCreator attribute for it.
        /// </summary>
        internal MeasuredFeature(string id, string description)
            : this()
        {
            Guid = Guid.NewGuid();
            CreatorName = id;
            LogicalCreatorName = id;
            CreatorDescription = description;
        }

        /// <summary>
        /// Drops the creator reference on this feature and, recursively, on every child that is a
        /// MeasuredFeature; other IMeasuredFeature children are skipped.
        /// </summary>
        internal void DetachCreator()
        {
            Creator = null;

            foreach (var childKvp in ChildFeatures)
            {
                var childFeature = childKvp.Value as MeasuredFeature;
                if (childFeature != null)
                {
                    childFeature.DetachCreator();
                }
            }
        }

        /// <summary>
        /// Written to XML as Guid. Version 1 and 2 reads replace it, and a missing attribute yields
        /// the default (all-zero) Guid.
        /// </summary>
        public Guid Guid { get; protected set; }

        public IMeasuredFeature Parent { get; internal set; }

        /// <summary>
        /// The name is the logical creator name, which is also the key used when a deserialized
        /// child is stored in its parent's ChildFeatures.
        /// </summary>
        public string Name
        {
            get { return LogicalCreatorName; }
        }

        IReadableDictionary<IMeasuredFeature> IMeasuredFeature.ChildFeatures
        {
            get { return ChildFeatures; }
        }

        /// <summary>
        /// Created with OnChildFeaturesChanged as its callback, so every change here re-stamps
        /// index and Parent on all children.
        /// </summary>
        protected internal NotifyDictionary<IMeasuredFeature> ChildFeatures { get; private set; }

        IReadableDictionary<ValueBase> IMeasuredFeature.Values
        {
            get { return Values; }
        }

        protected internal NotifyDictionary<ValueBase> Values { get; private set; }

        /// <summary>
        /// The first entry the Values dictionary enumerates, or null when there are no values.
        /// </summary>
        public ValueBase Value
        {
            get { return Values.Values.FirstOrDefault(); }
        }

        public float FloatValue
        {
            // Returns 0 when there is no first value or it is not a FloatValue. A FloatValue
            // holding NaN is returned as NaN.
            get { return Value as FloatValue == null ? 0.0f : ((FloatValue)Value).Value; }
        }

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        protected virtual string TypeName
        {
            get { return _typeName; }
        }

        internal int FetusIndex { get; set; }

        /// <summary>
        /// Always true here; subclasses may override.
        /// </summary>
        protected internal virtual bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Only this constructor creates the two dictionaries, so every other constructor chains to
        /// it. It wires their change callbacks to this instance.
        /// </summary>
        protected MeasuredFeature()
        {
            _showChildFeatures = true;
            Values = new NotifyDictionary<ValueBase>(OnValuesChanged);
            ChildFeatures = new NotifyDictionary<IMeasuredFeature>(OnChildFeaturesChanged);
        }

        /// <summary>
        /// Every change, whatever the key, walks all children and sets their index and Parent. The
        /// cast requires each non-null child to be a MeasuredFeature.
        /// </summary>
        private void OnChildFeaturesChanged(object sender, DictionaryChangedArgs<string, IMeasuredFeature> e)
        {
            foreach (var kvp in ChildFeatures)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.IndexInResults = _indexInResults;
                    ((MeasuredFeature)kvp.Value).Parent = this;
                }
            }

            var handler = ChildFeaturesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region ISerializable Members

        private static readonly string _typeName = "Measure.MeasuredFeature";

        /// <summary>
        /// Returns null for objects that are not MeasuredFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var result = obj as MeasuredFeature;

            return result == null ? null : result.Serialize(xmlDocument);
        }

        /// <summary>
        /// Returns null for a null element; otherwise builds a creator-less feature and fills it
        /// from the XML with no context.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                return null;
            }


            var result = new MeasuredFeature();

            result.Initailize(xmlElement, null);

            return result;
        }

        /// <summary>
        /// Writes the Creator attribute always, and LogicalCreator only when it differs from
        /// CreatorName; Initailize falls back to CreatorName for the version 2 read, so the pair
        /// round-trips. The Values and ChildFeatures elements are written only when non-empty, and
        /// null or unserializable entries are skipped.
        /// </summary>
        public virtual XmlElement Serialize(XmlDocument xmlDoc)
        {
            var xmlMeasuredFeature = xmlDoc.CreateElement("MeasuredFeature");
            xmlMeasuredFeature.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlMeasuredFeature.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Creator", CreatorName));
            xmlMeasuredFeature.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Guid", Guid));
            xmlMeasuredFeature.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShowChildFeatures", ShowChildFeatures));
            if (!string.Equals(CreatorName, LogicalCreatorName))
            {
                xmlMeasuredFeature.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "LogicalCreator", LogicalCreatorName));
            }

            if (Values.Count > 0)
            {
                var xmlValues = xmlDoc.CreateElement("Values");
                foreach (var value in Values.Values)
                {
                    if (value != null)
                    {
                        var valueNode = SerializeHelper.Serialize(value, xmlDoc);
                        if (valueNode != null)
                        {
                            xmlValues.AppendChild(valueNode);
                        }
                    }
                }
                xmlMeasuredFeature.AppendChild(xmlValues);

            }

            if (ChildFeatures.Count > 0)
            {
                var xmlChildFeatures = xmlDoc.CreateElement("ChildFeatures");
                foreach (var childFeature in ChildFeatures.Values)
                {
                    if (childFeature != null)
                    {
                        var childFeatureNode = SerializeHelper.Serialize(childFeature, xmlDoc);
                        if (childFeatureNode != null)
                        {
                            xmlChildFeatures.AppendChild(childFeatureNode);
                        }
                    }
                }
                xmlMeasuredFeature.AppendChild(xmlChildFeatures);
            }

            return xmlMeasuredFeature;
        }

        public virtual void Initailize(XmlElement xmlElement, object context)
        {
            // The version comes from the root element of the owning document, not from this
            // element. A missing or empty attribute means version 1.
            var xmlVersion = SerializeHelper.ParseAttributeValue(xmlElement.OwnerDocument.DocumentElement.Attributes[SerializeHelper.VersionKey], string.Empty);
            Version version;
            if (string.IsNullOrEmpty(xmlVersion))
            {
                version = SerializeHelper.Version1;
            }
            else if (!Version.TryParse(xmlVersion, out version))
            {
                // An unparsable version leaves the feature unfilled: no names, values or children
                // are read.
                Logger.WriteLineError("Can't parse version :{0}", xmlVersion);
                return;
            }

            // Version 1 uses the Name and LogicalRefItemName attributes. Version 2 uses Creator
            // and LogicalCreator, the latter defaulting to the creator name. Any other version
            // reads neither, but the steps below still run.
            if (version == SerializeHelper.Version1)
            {
                CreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "Name", (string)null);
                Guid = SerializeHelper.ParseAttributeValue(xmlElement, "Guid", default(Guid));
                LogicalCreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "LogicalRefItemName", (string)null);
            }
            else if (version == SerializeHelper.Version2)
            {
                CreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "Creator", (string)null);
                Guid = SerializeHelper.ParseAttributeValue(xmlElement, "Guid", default(Guid));
                LogicalCreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "LogicalCreator", CreatorName);
            }

            // Marks the feature as restored from XML; ScanNode skips growth-percentile updates for
            // replayed features.
            IsReplayed = true;
            ShowChildFeatures = SerializeHelper.ParseAttributeValue(xmlElement, "ShowChildFeatures", true);

            var xmlValues = xmlElement.SelectSingleNode("Values");
            var xmlChildren = xmlElement.SelectSingleNode("ChildFeatures");
            if (xmlValues != null)
            {
                foreach (XmlElement xmlChild in xmlValues.ChildNodes)
                {
                    var child = SerializeHelper.DeSerialize(this, xmlChild) as ValueBase;
                    if (child != null)
                    {
                        Values.Add(child);
                    }
                }
            }
            if (xmlChildren != null)
            {
                foreach (XmlElement xmlChild in xmlChildren.ChildNodes)
                {
                    var child = SerializeHelper.DeSerialize(this, xmlChild) as IMeasuredFeature;
                    if (child != null)
                    {
                        // Children are stored under their Name, so two children with the same
                        // logical creator name leave only the last one read.
                        ChildFeatures[child.Name] = child;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The value in the output's own unit (none when the output has no unit).
        /// </summary>
        internal void UpdateValue(OutputItem outputItem, float value)
        {
            // Example: an output with no unit and value 12.5 stores 12.5 with Unit.None.
            // TargetUnit is still taken from outputItem.Unit in the overload below.
            UpdateValue(outputItem, value, outputItem.Unit ?? Unit.None);
        }

        /// <summary>
        /// Leaves the output without a value (NaN).
        /// </summary>
        internal void UpdateValue(OutputItem outputItem)
        {
            // The unit follows the single-value overload, so it is the output's unit or Unit.None.
            UpdateValue(outputItem, float.NaN);
        }

        /// <summary>
        /// Reuses the entry under the output's name only if it is a FloatValue. A missing entry, or
        /// one of another type, is replaced by a new FloatValue stored through the indexer.
        /// WorksheetAffinity is set only when the value is first created; later updates keep the
        /// original setting.
        /// </summary>
        internal void UpdateValue(OutputItem outputItem, float value, Unit unit, bool worksheetAffinity = true)
        {
            ValueBase ptr;
            FloatValue result = null;
            if (Values.TryGetValue(outputItem.Name, out ptr))
            {
                result = ptr as FloatValue;
            }

            var targetUnit = outputItem.Unit;

            if (result == null)
            {
                result = new FloatValue(outputItem.Name)
                {
                    Description = outputItem.Description,
                    AdditinalDescription = outputItem.AdditionalDescription,
                    BriefDescription = outputItem.BriefDescription,
                    Value = value,
                    Unit = unit,
                    TargetUnit = targetUnit,
                    WorksheetAffinity = worksheetAffinity
                };
                Values[outputItem.Name] = result;
            }
            else
            {
                // All property changes are made inside the LockOnUpdate scope, which the using
                // block ends even if a setter throws.
                using (result.LockOnUpdate())
                {
                    result.Description = outputItem.Description;
                    result.AdditinalDescription = outputItem.AdditionalDescription;
                    result.BriefDescription = outputItem.BriefDescription;
                    result.Value = value;
                    result.Unit = unit;
                    result.TargetUnit = targetUnit;
                }
            }
        }

        /// <summary>
        /// Same create-or-refresh rule as the OutputItem overload, keyed by outputId. Both extra
        /// descriptions are reset to empty on every call, and an omitted targetUnit clears any
        /// previous target unit to null.
        /// </summary>
        internal void UpdateValue(string outputId, string description, float value, Unit unit, Unit? targetUnit = default(Unit?))
        {
            ValueBase ptr;
            FloatValue result = null;
            if (Values.TryGetValue(outputId, out ptr))
            {
                result = ptr as FloatValue;
            }

            if (result == null)
            {
                result = new FloatValue(outputId)
                {
                    Description = description,
                    AdditinalDescription = string.Empty,
                    BriefDescription = string.Empty,
                    Value = value,
                    Unit = unit,
                    TargetUnit = targetUnit
                };
                Values[outputId] = result;
            }
            else
            {
                using (result.LockOnUpdate())
                {
                    result.Description = description;
                    result.AdditinalDescription = string.Empty;
                    result.BriefDescription = string.Empty;
                    result.Value = value;
                    result.Unit = unit;
                    result.TargetUnit = targetUnit;
                }
            }
        }

        /// <summary>
        /// Text counterpart: an existing entry is refreshed only when it is a StringValue;
        /// otherwise a new StringValue replaces it under the output's name.
        /// </summary>
        internal void UpdateValue(OutputItem outputItem, string value)
        {
            ValueBase ptr;
            StringValue result = null;
            if (Values.TryGetValue(outputItem.Name, out ptr))
            {
                result = ptr as StringValue;
            }

            if (result == null)
            {
                result = new StringValue(outputItem.Name)
                {
                    Description = outputItem.Description,
                    AdditinalDescription = outputItem.AdditionalDescription,
                    BriefDescription = outputItem.BriefDescription,
                    Value = value
                };
                Values[outputItem.Name] = result;
            }
            else
            {
                using (result.LockOnUpdate())
                {
                    result.Description = outputItem.Description;
                    result.AdditinalDescription = outputItem.AdditionalDescription;
                    result.BriefDescription = outputItem.BriefDescription;
                    result.Value = value;
                }
            }
        }

        /// <summary>
        /// Like the overload above, but keyed by outputId, with the extra descriptions reset to
        /// empty each time.
        /// </summary>
        internal void UpdateValue(string outputId, string description, string value)
        {
            ValueBase ptr;
            StringValue result = null;
            if (Values.TryGetValue(outputId, out ptr))
            {
                result = ptr as StringValue;
            }

            if (result == null)
            {
                result = new StringValue(outputId)
                {
                    Description = description,
                    AdditinalDescription = string.Empty,
                    BriefDescription = string.Empty,
                    Value = value
                };
                Values[outputId] = result;
            }
            else
            {
                using (result.LockOnUpdate())
                {
                    result.Description = description;
                    result.AdditinalDescription = string.Empty;
                    result.BriefDescription = string.Empty;
                    result.Value = value;
                }
            }
        }

        /// <summary>
        /// Stores the value as given under the id, replacing any existing entry; a null value is
        /// stored as-is.
        /// </summary>
        internal void UpdateValue(string id, ValueBase value)
        {
            Values[id] = value;
        }

        /// <summary>
        /// Clears all values first, so an empty sequence leaves the feature with no values. Each
        /// clear and add goes through the notifying dictionary.
        /// </summary>
        internal void UpdateValues(System.Collections.Generic.IEnumerable<ValueBase> values)
        {
            Values.Clear();
            foreach (var value in values)
            {
                Values.Add(value);
            }
        }



        public void DetachGeometry()
        {
            OnDetachGeometry();
        }

        /// <summary>
        /// By default only forwards the call to each non-null child; subclasses add their own
        /// detaching.
        /// </summary>
        protected virtual void OnDetachGeometry()
        { 
            foreach (var kvp in ChildFeatures)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.DetachGeometry();
                }
            }
        }

        public bool IsReplayed { get; set; }
    }
}
