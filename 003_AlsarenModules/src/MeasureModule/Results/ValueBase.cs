/*
 * Holds named measurement results that serialize to XML and keep display text in a five-slot
 * FormatedValues list. Setting a description, the value or a unit raises that member's own event
 * and then OnUpdated. Unless the breaker is paused through LockOnUpdate, OnUpdated calls the
 * subclass's OnUpdating to rebuild the text slots and then raises Updated. StringValue shows its
 * text as is. FloatValue can convert to a target unit and append a percentile from its
 * FetalGrowthIndex. Each concrete type has static ToXml and ToObject functions that pair Serialize
 * with a parameterless constructor plus Initailize.
 */
using System;
using System.Xml;
using Alsaren.Models.Base.Persistence;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.MeasureModule.Results
{
    public abstract class ValueBase : ISerializableData, INamedObject<string>
    {
        #region Public Properties

        /// <summary>
        /// Defaults to true in both constructors and when the attribute is missing on load.
        /// </summary>
        public bool WorksheetAffinity { get; set; }

        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                // The static string.Equals comparison is ordinal and null-safe; null and an empty
                // string still count as different, so switching between them fires the events.
                if (!string.Equals(value, _description))
                {
                    _description = value;
                    OnDescriptionChanged();
                }
            }
        }

        private string _additinalDescription;

        public string AdditinalDescription
        {
            get { return _additinalDescription; }
            set
            {
                if (!string.Equals(_additinalDescription, value))
                {
                    _additinalDescription = value;
                    OnAdditionalDescriptionChanged();
                }
            }
        }

        private string _briefDescription;

        public string BriefDescription
        {
            get { return _briefDescription; }
            set
            {
                if (!string.Equals(_briefDescription, value))
                {
                    _briefDescription = value;
                    OnBriefDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// Set by the constructor or by Initailize only.
        /// </summary>
        public string Name { get; private set; }

        public IReadableList<string> FormatedValues
        {
            get { return InnerFormatedValues; }
        }

        /// <summary>
        /// Starts with five empty strings. Subclasses use slot 0 for the label, slots 1 and 3 for
        /// the value text, and, in FloatValue, slot 2 for the second formatted string and slot 4
        /// for the bracketed percentile.
        /// </summary>
        protected NotificationList<string> InnerFormatedValues { get; private set; }

        /// <summary>
        /// 要求编辑又最底层组件实现
        /// </summary>
        public virtual string TypeName
        {
            get { return "Measure.ValueBase"; }
        }

        public abstract Unit OutputUnit { get; }

        #endregion Public Properties

        public event EventHandler DescriptionChanged;

        public event EventHandler AdditionalDescriptionChanged;

        public event EventHandler BriefDescriptionChanged;

        public event EventHandler ValueChanged;

        public event EventHandler Updated;

        protected ValueBase(string id)
            : this()
        {
            this.WorksheetAffinity = true;
            // The this() call runs first, so the text slots and the breaker exist before Name is
            // set.
            Name = id;
        }

        protected ValueBase()
        {
            this.WorksheetAffinity = true;
            InnerFormatedValues = new NotificationList<string>(null, 4)
            {
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty
            };
            // OnUpdated is handed to the breaker; OnUpdated itself returns early while the breaker
            // reports Paused.
            _updateBreaker = new ProcessingBreaker(OnUpdated);
        }

        /// <summary>
        /// TypeName, Name, Description and WorksheetAffinity are always written. The two optional
        /// descriptions are written only when non-empty, and missing attributes are read back as
        /// null.
        /// </summary>
        public virtual XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = xmlDoc.CreateElement("MeasuredValue");
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Name", Name));
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", Description));
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "WorksheetAffinity", WorksheetAffinity));
            if (!string.IsNullOrEmpty(AdditinalDescription))
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "AdditinalDescription",
                    AdditinalDescription));
            }
            if (!string.IsNullOrEmpty(BriefDescription))
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefDescription", BriefDescription));
            }
            return node;
        }

        /// <summary>
        /// Each assignment goes through its setter, so loading raises the change events and
        /// OnUpdated once per changed field. The subclass OnUpdating resolves IMeasureService at
        /// that point, so the service must already be registered when values are loaded.
        /// </summary>
        public virtual void Initailize(XmlElement xmlElement, object context)
        {
            Name = SerializeHelper.ParseAttributeValue(xmlElement, "Name", default(string));
            Description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", default(string));
            AdditinalDescription = SerializeHelper.ParseAttributeValue(xmlElement, "AdditinalDescription",
                 default(string));
            BriefDescription = SerializeHelper.ParseAttributeValue(xmlElement, "BriefDescription",
                 default(string));
            WorksheetAffinity = SerializeHelper.ParseAttributeValue(xmlElement, "WorksheetAffinity", true);
        }

        #region Protected

        /// <summary>
        /// Does nothing while paused; otherwise the text slots are refreshed before Updated
        /// subscribers run, so they read current strings.
        /// </summary>
        protected void OnUpdated()
        {
            if (_updateBreaker.Paused)
            {
                return;
            }
            OnUpdating();
            if (Updated != null)
            {
                Updated(this, EventArgs.Empty);
            }
        }

        protected abstract void OnUpdating();

        #endregion Protected

        public abstract ValueBase Clone();

        #region Private

        private void OnDescriptionChanged()
        {
            if (DescriptionChanged != null)
            {
                DescriptionChanged(this, EventArgs.Empty);
            }
            OnUpdated();
        }

        private void OnAdditionalDescriptionChanged()
        {
            if (AdditionalDescriptionChanged != null)
            {
                AdditionalDescriptionChanged(this, EventArgs.Empty);
            }
            OnUpdated();
        }

        private void OnBriefDescriptionChanged()
        {
            if (BriefDescriptionChanged != null)
            {
                BriefDescriptionChanged(this, EventArgs.Empty);
            }
            OnUpdated();
        }

        protected void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }

            OnUpdated();
        }

        /// <summary>
        /// Returns the breaker's pause object; dispose it to end the pause.
        /// </summary>
        internal IDisposable LockOnUpdate()
        {
            return _updateBreaker.PauseProcessing();
        }

        private readonly ProcessingBreaker _updateBreaker;

        #endregion Private
    }

    public abstract class ValueBase<T> : ValueBase
    {
        #region Public Properties

        private T _value;

        public T Value
        {
            get { return _value; }
            set
            {
                // The static object.Equals boxes both values and compares them with float.Equals,
                // which treats NaN as equal to NaN. Assigning NaN over NaN therefore raises no
                // events. A subclass may veto the change through OnValueChanging; both subclasses
                // here always accept.
                if (!Equals(value, (Value)))
                {
                    if (OnValueChanging(value))
                    {
                        _value = value;
                        OnValueChanged();
                    }
                }
            }
        }

        #endregion Public Properties

        protected abstract bool OnValueChanging(T value);

        protected ValueBase(string id)
            : base(id)
        {
        }

        protected ValueBase()
        {
        }
    }

    public class StringValue : ValueBase<string>
    {
        public StringValue(string id)
            : base(id)
        {
        }

        protected StringValue()
        {
        }

        public override string TypeName
        {
            get { return "Measure.StringValue"; }
        }

        public override Unit OutputUnit
        {
            get { return Unit.None; }
        }

        protected override void OnUpdating()
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            // Uses the brief label only when the setting asks for it and one exists. An additional
            // description is appended in parentheses, so "Angle" with "LV" becomes "Angle(LV)".
            var str = (measureService.Settings.ShowBriefAnnotation && !string.IsNullOrEmpty(BriefDescription))
                ? BriefDescription : Description;
            InnerFormatedValues[0] = string.IsNullOrEmpty(AdditinalDescription)
                                        ? str
                                        : string.Format("{0}({1})", str, AdditinalDescription);
            // Slots 2 and 4 are not written here and keep their previous content, which is empty
            // for a new value.
            InnerFormatedValues[1] = Value;
            InnerFormatedValues[3] = Value;
        }

        protected override bool OnValueChanging(string value)
        {
            return true;
        }

        /// <summary>
        /// 静态转换函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var stringValue = obj as StringValue;
            return stringValue == null ? null : stringValue.Serialize(xmlDocument);
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                return null;
            }

            var item = new StringValue();
            item.Initailize(xmlElement, null);
            return item;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = base.Serialize(xmlDoc);
            if (node != null)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", Value));
            }

            return node;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            // Value is read after the descriptions, so it refreshes the text slots once more with
            // the final label.
            Value = SerializeHelper.ParseAttributeValue(xmlElement, "Value", default(string));
        }

        public override ValueBase Clone()
        {
            // The initializer goes through the setters, so building the copy runs OnUpdating
            // several times and needs IMeasureService as well.
            var value = new StringValue(Name)
                        {
                            WorksheetAffinity = this.WorksheetAffinity,
                            Value = this.Value,
                            Description = this.Description,
                            AdditinalDescription = this.AdditinalDescription,
                            BriefDescription = this.BriefDescription
                        };
            return value;
        }
    }

    public class FloatValue : ValueBase<float>
    {
        #region Additional Properties

        private Unit _unit;

        /// <summary>
        /// Changing the unit only refreshes the text; Value itself is not converted.
        /// </summary>
        public Unit Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnUpdated();
                }
            }
        }

        /// <summary>
        /// 用户指定期望的显示单位（比如将速度显示为cm/s等）:
        ///     将float值自动转换为目标单位的值;
        ///     若特制转换失败（此时单位与值分属不同领域?），按原值原单位显示。
        /// </summary>
        private Unit? _targetUnit;

        /// <summary>
        /// Holds the requested display unit; null means the value is shown in Unit.
        /// </summary>
        public Unit? TargetUnit
        {
            get { return _targetUnit; }
            set
            {
                if (_targetUnit != value)
                {
                    _targetUnit = value;
                    OnUpdated();
                }
            }
        }

        public bool IsNaN
        {
            get { return float.IsNaN(Value); }
        }

        private FetalGrowthIndex _fetalGrowthIndex;

        public FetalGrowthIndex FetalGrowthIndex
        {
            get { return _fetalGrowthIndex; }
            set
            {
                // Compared by reference, so assigning an equal but different index object still
                // triggers a refresh.
                if (!ReferenceEquals(_fetalGrowthIndex, value))
                {
                    _fetalGrowthIndex = value;
                    OnUpdated();
                }
            }
        }
        #endregion Additional Properties

        public FloatValue(string id)
            : base(id)
        {
        }

        protected FloatValue()
        {
        }

        protected override void OnUpdating()
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            var str = (measureService.Settings.ShowBriefAnnotation && !string.IsNullOrEmpty(BriefDescription))
                ? BriefDescription : Description;
            InnerFormatedValues[0] = string.IsNullOrEmpty(AdditinalDescription)
                                        ? str
                                        : string.Format("{0}({1})", str, AdditinalDescription);

            string percentile;
            // Gets the display strings after any conversion to TargetUnit, plus the percentile
            // text, which is empty when there is none.
            var strings = FormateValue(this, TargetUnit, out percentile);
            var unitString = strings[0];
            // With percentile P, slot 1 becomes the value string, two spaces and "[P]", and slot 4
            // becomes "[P]"; without a percentile, slot 1 equals slot 3 and slot 4 is empty.
            if (!string.IsNullOrEmpty(percentile))
            {
                percentile = string.Format("[{0}]", percentile);
                unitString = string.Format("{0}  {1}", strings[0], percentile);
            }
            InnerFormatedValues[1] = unitString;
            InnerFormatedValues[2] = strings[1];
            InnerFormatedValues[3] = strings[0];
            InnerFormatedValues[4] = percentile;
        }

        /// <summary>
        /// additionalValueFormate is applied only when both it and the percentile are non-empty,
        /// with {0} as the value string and {1} as the unbracketed percentile.
        /// </summary>
        public static string[] FormateValue(FloatValue value, Unit? targetUnit,
            string additionalValueFormate = null)
        {
            string percentile;
            var strings = FormateValue(value, targetUnit, out percentile);
            if (!string.IsNullOrEmpty(additionalValueFormate) && !string.IsNullOrEmpty(percentile))
            {
                strings[0] = string.Format(additionalValueFormate, strings[0], percentile);
            }
            return strings;
        }

        public static string[] FormateValue(FloatValue value, Unit? targetUnit, out string percentile)
        {
            percentile = string.Empty;
            if (value == null)
            {
                // A null value yields two empty strings and an empty percentile.
                return new string[]
                {
                    string.Empty,string.Empty
                };
            }
            var unit = value.Unit;
            var rawValue = value.Value;

            // Conversion is attempted only when a different target unit is set. If TryConvertUnit
            // fails, the raw value and its original unit are shown instead.
            if (targetUnit.HasValue && targetUnit.Value != unit)
            {
                float newValue;
                if (rawValue.TryConvertUnit(unit, targetUnit.Value, out newValue))
                {
                    unit = targetUnit.Value;
                    // The converted value is rounded to two decimals before formatting, so 1.23456
                    // becomes 1.23; Math.Round without a mode rounds exact midpoints to even.
                    rawValue = (float)Math.Round(newValue, 2);
                }
            }

            var strings = unit.FormatedValue(rawValue, false);
            // No percentile is shown when the index is absent or its status is Failed.
            if (value.FetalGrowthIndex != null && value.FetalGrowthIndex.Percentile.Status != Modules.MeasureModule.OBGraphs.GrowthIndexValueStatus.Failed)
            {
                percentile = value.FetalGrowthIndex.Percentile.ToString();
            }
            return strings;
        }

        protected override bool OnValueChanging(float value)
        {
            return true;
        }

        public override string TypeName
        {
            get { return "Measure.FloatValue"; }
        }

        public override Unit OutputUnit
        {
            // Returns TargetUnit when it is set, otherwise Unit.
            get { return TargetUnit ?? Unit; }
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var floatValue = obj as FloatValue;
            return floatValue == null ? null : floatValue.Serialize(xmlDocument);
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                return null;
            }

            var item = new FloatValue();
            item.Initailize(xmlElement, null);
            return item;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = base.Serialize(xmlDoc);
            if (node != null)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", Value));
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", Unit));
                if (TargetUnit.HasValue)
                {
                    node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TargetUnit", TargetUnit.Value));
                }
                if (FetalGrowthIndex != null)
                {
                    // The growth index is stored as a child element, and Initailize reads it back
                    // from the first child.
                    var percentilenode = FetalGrowthIndex.Serialize(xmlDoc);
                    node.AppendChild(percentilenode);
                }
            }

            return node;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            // A missing Value attribute loads as NaN, and a missing Unit loads as Unit.None.
            Value = SerializeHelper.ParseAttributeValue(xmlElement, "Value", float.NaN);
            Unit = SerializeHelper.ParseAttributeValue(xmlElement, "Unit", Unit.None);
            // TargetUnit is assigned only when the attribute exists, so it stays null otherwise.
            if (xmlElement.HasAttribute("TargetUnit"))
            {
                TargetUnit = SerializeHelper.ParseAttributeValue(xmlElement, "TargetUnit", Unit.None);
            }

            // If the first child node is not an element (whitespace or a comment, for example), no
            // growth index is loaded.
            var firstChild = xmlElement.FirstChild as XmlElement;
            if (firstChild != null)
            {
                FetalGrowthIndex = SerializeHelper.DeSerialize(this, firstChild) as FetalGrowthIndex;
            }
        }

        /// <summary>
        /// 更新自身异常指数情况
        /// </summary>
        /// <param name="gaInDays">该测量所测胎龄</param>
        public void UpdateFetalGrowthIndex(float gaInDays)
        {
            // Does nothing without an index; otherwise it updates the percentile for the given age
            // in days and then refreshes the text slots.
            if (_fetalGrowthIndex == null) return;
            _fetalGrowthIndex.Percentile.Update(gaInDays);
            OnUpdated();
        }

        public override ValueBase Clone()
        {
            var value = new FloatValue(Name)
                        {
                            WorksheetAffinity = this.WorksheetAffinity,
                            Value = this.Value,
                            AdditinalDescription = this.AdditinalDescription,
                            BriefDescription = this.BriefDescription,
                            Description = this.Description,
                            Unit = this.Unit,
                            TargetUnit = this.TargetUnit
                        };
            if (FetalGrowthIndex != null)
            {
                // The index is cloned with the new value as its owner, not shared with the
                // original.
                value.FetalGrowthIndex = FetalGrowthIndex.Clone(value);
            }
            return value;
        }
    }
}
