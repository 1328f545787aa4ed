namespace Alsaren.Modules.MeasureModule.ItemMetas {
    #region using

    using System;
    using System.Collections.Generic;

    using Alsaren.Infrastructure.Collections;
    #endregion

    /// <summary>
    /// MeasureItem参数
    /// </summary>
    public class MeasureParam : INamedObject<string> {
        /// <summary>
        /// Holds the current value; a change raises the callback given at construction, and setting
        /// an equal string raises nothing.
        /// </summary>
        private string _value;
        private readonly EventHandler _onValueChanged;

        /// <summary>
        /// The value last supplied at each priority level, kept so that a lower level's value can
        /// be found again later.
        /// </summary>
        private readonly Dictionary<DefinitionPriorityEnum, string> _defaultValues = new Dictionary<DefinitionPriorityEnum,string>();

        /// <summary>
        /// 参数当前值
        /// </summary>
        public string Value {
            get { return _value; }
            internal set {
                // Ordinal comparison, so two nulls count as equal and a change of letter case
                // counts as a change.
                if (!string.Equals(_value, value)) {
                    _value = value;

                    if (_onValueChanged != null) {
                        _onValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 参数默认值
        /// </summary>
        public string DefaultValue { get; internal set; }

        /// <summary>
        /// 当前参数值的优先级
        /// </summary>
        public DefinitionPriorityEnum Priority { get; private set; }

        /// <summary>
        /// 如果<see cref="MeasureParam"/>被用户自定义过，返回<see cref="bool.True"/>。
        /// </summary>
        public bool Dirty {
            // A parameter counts as user-changed when its current priority is user-defined, even
            // if its value still equals the default.
            get { return Priority == DefinitionPriorityEnum.UserDefined || IsValueDirty; }
        }

        /// <summary>
        /// 如果<see cref="MeasureParam"/>的当前值与默认值不一致，返回<see cref="bool.True"/>。
        /// </summary>
        public bool IsValueDirty {
            // True whenever Value differs from DefaultValue, whatever the priority.
            get { return !string.Equals(Value, DefaultValue); }
        }

        public MeasureParam(string name, string value, DefinitionPriorityEnum priority) :
            this(name, value, priority, null) { }

        /// <summary>
        /// The callback is stored only after the first UpdateDefaultValue call, so building a
        /// parameter never raises it.
        /// </summary>
        internal MeasureParam(string name, string value, DefinitionPriorityEnum priority, EventHandler onValueChanged) {
            Name = name;

            UpdateDefaultValue(value, priority);

            _onValueChanged = onValueChanged;
        }

        /// <summary>
        /// Without isPriorityMode the value always wins. With it, a value from a lower priority than
        /// the current one is only recorded in the per-priority table and leaves Value,
        /// DefaultValue and Priority as they are.
        /// </summary>
        internal void UpdateDefaultValue(string value, DefinitionPriorityEnum priority, bool isPriorityMode = false) {
            if (!isPriorityMode || !Priority.IsHigherPriority(priority)) {
                Value = value;
                DefaultValue = value;

                Priority = priority;
            }

            // Always recorded, even when the value was not applied, so a later priority lookup can
            // still find it.
            _defaultValues[priority] = value;
        }

        /// <summary>
        /// Changes the current value but not DefaultValue, so IsValueDirty turns true whenever the
        /// new value differs from the default.
        /// </summary>
        internal void UpdateValue(string value, DefinitionPriorityEnum priority) {
            Value = value;
            Priority = priority;
        }

        /// <summary>
        /// The clone has no change callback. DefaultValue and Value both start as the current
        /// Value, so the clone's IsValueDirty is false even when this one's is true.
        /// </summary>
        internal MeasureParam Clone() {
            var value = new MeasureParam(Name, Value, Priority);

            foreach (var kv in _defaultValues)
            {
                value._defaultValues[kv.Key] = kv.Value;
            }

            return value;
        }

        /// <summary>
        /// Finds the highest priority recorded below the given one, and its value. It returns false
        /// when no such level exists, which is when previousPriority stays Notset, assumed here to
        /// be 0.
        /// </summary>
        public bool TryGetPreviousPriorityValue(DefinitionPriorityEnum priority, out DefinitionPriorityEnum previousPriority, out string priviousValue)
        {
            previousPriority = DefinitionPriorityEnum.Notset;
            priviousValue = null;

            foreach (var kv in _defaultValues)
            {
                // A key equal to the given priority fails the first test, so the given level is
                // never returned for itself.
                if (priority.IsHigherPriority(kv.Key) && kv.Key.IsHigherPriority(previousPriority))
                {
                    previousPriority = kv.Key;
                    priviousValue = kv.Value;
                }
            }

            return ((int)previousPriority) != 0;
        }

        #region static fields
        #region MeasureParam
        /// <summary>
        /// Base Measure Parameter.<see cref="MeasureParam"/>
        /// </summary>
        public static readonly string BaseTypeKey = "BaseType";

        /// <summary>
        /// Item Description, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string DescriptionKey = "Description";

        /// <summary>
        /// Item Brief Annotation, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string BriefAnnotationKey = "BriefAnnotation";

        /// <summary>
        /// Item unit, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string UnitKey = "Unit";

        /// <summary>
        /// Where the Item is enabled of disabled, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string IsEnabledKey = "IsEnabled";

        /// <summary>
        /// Item outputs, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string OutputsKey = "Outputs";

        /// <summary>
        /// Available formulars of this Item, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string FormularsKey = "Formulars";

        /// <summary>
        /// This Item default Formular, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string WorkingFormularKey = "WorkingFormular";

        /// <summary>
        /// Item primary output, <see cref="MeasureParam"/>
        /// </summary>
        public static readonly string PrimaryOutputKey = "PrimaryOutput";

        /// <summary>
        /// MeasureItem's id
        /// </summary>
        public static readonly string IdKey = "Id";

        /// <summary>
        /// Reference Item via Key
        /// </summary>
        public static readonly string ReferenceMeasureItemKey = "ReferenceMeasureTerm";
        /// <summary>
        /// Key for the id of the output read from the referenced item.
        /// </summary>
        public static readonly string ReferenceTargetOutputIdKey = "TargetOutputId";
        #endregion

        #region AbnormityParam
        /// <summary>
        /// AbnormityParam
        /// </summary>
        internal static readonly string DefaultItemKey = "DefaultItem";

        /// <summary>
        /// AbnormityParam
        /// </summary>
        internal static readonly string WorkingItemsKey = "WorkingItems";

        /// <summary>
        /// AbnormityParam
        /// </summary>
        internal static readonly string DefaultFolderKey = "DefaultFolder";

        /// <summary>
        /// AbnormityParam
        /// </summary>
        internal static readonly string WorkingFoldersKey = "WorkingFolders";
        #endregion

        #region ItemParam
        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string AvailableMethodsKey = "AvailableMethods";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string WorkingMethodKey = "WorkingMethod";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string PrefixKey = "Prefix";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string CategoryKey = "Category";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string ResultDigitsKey = "ResultDigits";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string ProcessorsKey = "Processors";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string RefOutputItemKey = "RefOutputItem";

        /// <summary>
        /// ItemParam 默认可用的计算排列id的速记方法
        /// </summary>
        internal static readonly string CoefficientKey = "Coefficient";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string CalculatorKey = "Calculator";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string CategoriesKey = "Categories";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string IndispensableKey = "Indispensable";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string IMTTypeKey = "IMTType";

        /// <summary>
        /// item.只能与它相关Item组合着派生虚拟Items,如MainLengthLA
        /// </summary>
        internal static readonly string RelativeItemsKey = "RelativeItems";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string InverseItemsKey = "InverseItems";

        /// <summary>
        /// 该Item无对际测量值,使用此项的item没有CaliperView
        /// </summary>
        internal static readonly string PlaceholderKey = "Placeholder";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string RepetitionKey = "Repetition";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string CalliperKey = "Calliper";

        /// <summary>
        /// ItemParam
        /// </summary>
        internal static readonly string UseAbsValueKey = "UseAbsValue";
        #endregion

        #region ArgParam
        /// <summary>
        /// ItemMeta中代表命令参数定义的Args后缀
        /// </summary>
        internal static readonly string ArgMetaPostfixKey = "_Meta";
        #endregion
        #region DopplerParam
        /// <summary>
        /// DopplerParams
        /// </summary>
        internal static readonly string DopplerTraceModeKey = "TraceMode";

        /// <summary>
        /// DopplerParams
        /// </summary>
        internal static readonly string DopplerTraceDirectionKey = "ASEOrientation";
        /// <summary>
        /// DopplerParams
        /// </summary>
        internal static readonly string HeartCycleKey = "HeartCycle";
        /// <summary>
        /// Key for the flag saying the measurement needs a valid heart cycle.
        /// </summary>
        internal static readonly string ValidHeartCycleNeededKey = "ValidHeartCycleNeeded";
        #endregion
        #endregion
    }
}
