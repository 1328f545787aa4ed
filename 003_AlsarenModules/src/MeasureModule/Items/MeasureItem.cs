/*
 * Forms the common base for measurable items: each holds its ItemMeta, an optional parent, the
 * TopItem root it belongs to, a calculator and the measured feature. Subclasses supply feature
 * creation, initialization and execution. Execute runs the subclass step, then the post-step hook,
 * then moves geometry results to the end of the root's sorted list. State and description postfix
 * changes are raised as events, and most text properties are read from the meta's argument table.
 * Static helpers build float parameters from bracketed meta strings.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// 每个可测项的基类
    /// </summary>
    public abstract class MeasureItem : IMeasureItem, INamedObject<string>
    {
        /// <summary>
        /// Backing value for State; changes go through the setter so that StateChanged is raised.
        /// </summary>
        private BaseState _state;

        /// <summary>
        /// Builds a feature from stored values; DownloadValueFromPreviousItem uses it to rebuild
        /// the result from a previous measurement.
        /// </summary>
        internal abstract MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values);

        protected abstract bool OnInitialize(MeasuredFeature measuredFeature);

        protected abstract bool OnExecute(PointInfo args);

        public event EventHandler<StateArgs> StateChanged;
        public event EventHandler DescriptionPostfixChanged;

        #region Internal Meber
        public BaseType BaseType
        {
            get { return this.Meta.BaseType; }
        }

        /// <summary>
        /// 描述item的部分信息(即Path)
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// name of item
        /// </summary>
        public string Name
        {
            get { return this.Meta.Name; }
        }

        public string Description
        {
            get
            {
                String result = string.Empty;
                #region 获得整个description属性的值
                MeasureParam descriptionParam = this.Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if (descriptionParam != null)
                {
                    result = descriptionParam.Value;
                }
                #endregion
                // Falls back to Name when the meta has no description argument or its value is
                // empty.
                result = string.IsNullOrEmpty(result) ? this.Name : result;
                // Items attached directly to a TopItem keep Parent null, so only deeper items get
                // the prefix; with prefix "L" and description "Width" the result is "L Width".
                if(this.Parent != null)
                {
                    #region 根节点之下的元素的描述类型需要应用Prefix属性
                    MeasureParam prefixParam = Meta.Args.TryGetItem(MeasureParam.PrefixKey);
                    if (prefixParam != null && !string.IsNullOrEmpty(prefixParam.Value))
                    {
                        result = string.Format("{0} {1}", prefixParam.Value, result);
                    }
                    #endregion
                }
                return result;
            }
        }

        #region briefAnnotation

        public string BriefAnnotation
        {
            get
            {
                MeasureParam param = this.Meta.Args.TryGetItem(MeasureParam.BriefAnnotationKey);
                if (param == null)
                {
                    // Unlike TopItem.BriefAnnotation, a missing argument gives an empty string
                    // rather than Name.
                    return String.Empty;
                }
                return param.Value;
            }
        }
        #endregion

        private String _descriptionPostfix;
        public string DescriptionPostfix
        {
            get { return _descriptionPostfix; }
            internal set
            {
                if (_descriptionPostfix != value)
                {
                    _descriptionPostfix = value;
                    // An item constructed under a TopItem keeps Parent null, and its postfix is
                    // copied up to that root, which raises the root's own change event.
                    if (Parent == null)
                    {
                        Root.DescriptionPostfix = _descriptionPostfix;
                    }
                    OnPostfixChanged();
                }
            }
        }

        BaseState IMeasureItem.State
        {
            get { return State; }
        }

        /// <summary>
        /// 测量项的状态
        /// </summary>
        internal virtual BaseState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    // The event is raised before _state is updated, so handlers that read State
                    // still get the old value; StateArgs carries both the old and the new state.
                    if (this.StateChanged != null)
                    {
                        this.StateChanged(this, new StateArgs(_state, value));
                    }
                    _state = value;
                }
            }
        }

        /// <summary>
        /// 顺序
        /// </summary>
        public DefinitionPriorityEnum Priority
        {
            get { return this.Meta.Priority; }
        }

        /// <summary>
        /// calculator
        /// </summary>
        public ICalculator Calculator { get; protected set; }

        ITopItem IMeasureItem.Root
        {
            get { return Root; }
        }

        /// <summary>
        /// current root item of item
        /// </summary>
        internal TopItem Root { get; private set; }

        /// <summary>
        /// parent of item
        /// </summary>
        public IMeasureItem Parent { get; private set; }

        IMeasuredFeature IMeasureItem.Feature { get { return Feature; } }

        /// <summary>
        /// measuredFeature of item
        /// </summary>
        protected internal virtual MeasuredFeature Feature { get; set; }

        /// <summary>
        /// type of measure of item
        /// </summary>
        public ItemMeta Meta { get; private set; }


        /// <summary>
        /// 支持“保存”功能（true : 支持, false : 不支持）
        /// </summary>
        public Boolean SupportRetain { get; protected set; }
        #endregion

        #region Protected Meber
        protected Boolean AllowRepeatedlyMeasure
        {
            get
            {
                // Starts true for any item below another item and false for one directly under the
                // root; only the NotRepeat setting can change it. Example: under NotRepeat, with
                // no feature yet and a parent that is an IMultiMethodItem sitting directly under
                // the root (its own Parent null), the result becomes false.
                Boolean result = (this.Parent != null);
                switch (Root.RepetitionType)
                {
                    case RepetitionType.NotRepeat :
                        if (this.Feature == null || this.Feature.IsValid)
                        {
                            if (this.Parent is IMultiMethodItem)
                            {
                                result = ((this.Parent.Parent != null));
                            }
                        } 
                        break;
                    case RepetitionType.Normal:
                        break;
                    case RepetitionType.AlwaysRepeat:
                        break;
                }
                return result;
            }
        }
        #endregion

        #region Initial Method
        /// <summary>
        /// initial defaults
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="parent"></param>
        protected MeasureItem(ItemMeta meta, IMeasureItem parent = null)
        {
            if (meta == null)
            {
                throw new ArgumentNullException("meta of item in null reference!");
            }
            Meta = meta;
            // When the parent is the TopItem itself, only Root is set and Parent stays null; for
            // deeper items Root is taken from the parent's root and becomes null if that root is
            // not a TopItem.
            TopItem tItem = parent as TopItem;
            if (tItem != null)
            {
                Root = tItem;
            }
            else
            {
                Parent = parent;
                if (Parent != null)
                {
                    Root = Parent.Root as TopItem;
                }
            }

        }
        protected MeasureItem() { }

        #endregion
        /// <summary>
        /// download value from previous item
        /// </summary>
        public virtual void DownloadValueFromPreviousItem()
        {
            // Calculator must be set before this call. Nothing changes when no previous values are
            // found or the table is empty.
            IReadableDictionary<ValueBase> previousValues = this.Calculator.FindPreMeasureValue();
            if (previousValues != null && previousValues.Count > 0)
            {
                #region create measureFeature( measure value )
                Feature = CreateMeasureFeature(previousValues);
                #endregion
                #region execute calculateItems
                Calculator.ExecuteProcessors();
                #endregion
                #region prepare for drawing
                // Removing first and then adding moves the item to the end of the root's sorted
                // list without adding it twice.
                this.Root.SortedSelectedItems.Remove(this);
                this.Root.SortedSelectedItems.Add(this);
                #endregion
                State = ItemStates.Finished;//change state
            }
        }

        /// <summary>
        /// 使用候选的测量值数据进行初始化(用于配置文件回退方式下的测量)
        /// </summary>
        /// <param name="measuredFeature">measuredFeature</param>
        /// <returns></returns>
        public bool Initialize(IMeasuredFeature measuredFeature)
        {
            // A feature that is not a MeasuredFeature reaches OnInitialize as null.
            return OnInitialize(measuredFeature as MeasuredFeature);
        }

        /// <summary>
        /// 重新初始化MeasureItem的预配置参数，包括Calculator、Determiner、Incrementor，包含其中涉及的各参数。
        /// 注意，重新初始化可能在测量状态下反复发生。执行此方法不得改变measuementItem当前的测量状态。
        /// 二期仅仅修改了Calculator。
        /// </summary>
        public virtual bool Reload()
        {
            // Nothing is reloaded unless the item meta and the calculator meta are both marked
            // dirty and a calculator exists; in that case the method returns true even when no
            // single argument changed.
            if (Meta.IsValueDirty && Calculator != null && Meta.Calculator != null && Meta.Calculator.IsValueDirty)
            {
                MeasureParam param = Meta.Calculator.Args.TryGetItem(MeasureParam.OutputsKey);

                if (param != null && param.IsValueDirty)
                {
                    IList<OutputItem> outputItems = new List<OutputItem>();
                    // The outputs argument is a semicolon-separated list of output keys; keys the
                    // calculator does not offer are skipped, so "A;B;Z" with only A and B
                    // available enables A and B.
                    foreach (string outKey in param.Value.Split(';'))
                    {
                        OutputItem outputItem = Calculator.AvailableOutputs.TryGetItem(outKey);
                        if (outputItem != null)
                        {
                            outputItems.Add(outputItem);
                        }
                    }
                    Calculator.EnableOutputs(outputItems, true);
                }

                param = Meta.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey);
                if (param != null && param.IsValueDirty)
                {
                    // The working formula is applied only to calculators that implement
                    // ISupportedFormulars; any other calculator ignores the argument.
                    ISupportedFormulars supportedFormulars = Calculator as ISupportedFormulars;
                    if (supportedFormulars != null)
                    {
                        supportedFormulars.WorkingFormular = param.Value;
                    }
                }

                // Every available output is reloaded, not just the enabled ones.
                foreach (OutputItem outputItem in Calculator.AvailableOutputs)
                {
                    outputItem.Reload();
                }

                return true;
            }
            return false;
        }

        internal void Register(Boolean isRegister)
        {
            this.OnRegister(isRegister);
        }

        protected virtual void OnRegister(Boolean isRegister)
        {
            if (Calculator != null)
            {
                // Null entries in the processor list are skipped; the flag is passed unchanged to
                // each processor.
                foreach (ICalculatorProcessor processor in Calculator.Processors)
                {
                    if (processor != null)
                    {
                        processor.Register(isRegister);
                    }
                }
            }
        }


        #region 记录选中信息
        protected internal virtual void OnUnSelected()
        {
        }

        protected internal virtual void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            // The base ignores routedItems and marks this item as the root's selection, which
            // raises the root's SelectedItemChanged when the selection differs.
            Root.SelectedItem = this;
        }
        #endregion

        #region ExecuteMethod
        public bool Execute(PointInfo args)
        {
            // When OnExecute returns false, OnExecuted is not run, the sorted list is untouched
            // and false is returned.
            if (OnExecute(args))
            {
                OnExecuted(args);
                #region Arrange
                // Only geometry results are moved to the end of the root's sorted list, so that
                // list ends with the most recently executed geometry item.
                if (this.Feature is Results.GeometryFeature)
                {
                    Root.SortedSelectedItems.Remove(this);//先移除
                    Root.SortedSelectedItems.Add(this);//指定排序  
                }
                #endregion
                return true;
            }
            return false;
        }
        protected virtual void OnExecuted(PointInfo args)
        {
        }

        internal void UnExecute(UnExecuteAction action)
        {
            OnUnExecute(action);
        }

        internal virtual void OnUnExecute(UnExecuteAction action)
        {   
        }
        #endregion

        #region ActivateMethod
        protected internal virtual void OnActivate()
        {
            
        }

        protected internal virtual void OnDeActivate()
        {
            // Deactivation discards the feature and returns to Idle, which raises StateChanged if
            // the item was in any other state.
            this.Feature = null;
            State = ItemStates.Idle;
        }
        #endregion

        #region OnPropertyChanged

        #region protect
        private void OnPostfixChanged()
        {
            if (this.DescriptionPostfixChanged != null)
            {
                this.DescriptionPostfixChanged(this, EventArgs.Empty);
            }
        }
        #endregion
        #endregion


        protected static FloatParameter CreateArrayFloatParam(string parameterKey, string metaString, string defaultValueString)
        {
            ArrayMeta paramMeta = null;
            // Without a key or a meta string no parameter is built and the method returns null.
            if (!String.IsNullOrEmpty(parameterKey) && !String.IsNullOrEmpty(metaString))
            {
                //metaString : "type:float[-100 -90 -80 -70 -60 -50 -40 -30 -20 -10 0 10 20 30 40 50 60 70 80 90 100]"
                int startIndex = metaString.IndexOf('[') + 1;
                // startIndex falls just after the first '[' and endIndex just before the last ']';
                // for "f[1 2]" these are 2 and 4, giving the three-character slice "1 2". The
                // string must contain both brackets, otherwise the length passed to Substring is
                // negative and it throws.
                int endIndex = metaString.LastIndexOf(']') - 1;
                //valuesString == "-100 -90 -80 -70 -60 -50 -40 -30 -20 -10 0 10 20 30 40 50 60 70 80 90 100"
                string[] valuesString = metaString.Substring(startIndex, endIndex - startIndex + 1).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float[] values = new float[valuesString.Length];
                for (int i = 0; i < valuesString.Length; i++)
                {
                    // float.Parse uses the current culture, and a token that is not a number
                    // throws FormatException.
                    values[i] = float.Parse(valuesString[i]);
                }
                paramMeta = new ArrayMeta(parameterKey, values);
            }
            FloatParameter param = null;
            if (paramMeta != null)
            {
                param = paramMeta.CreateParameter() as FloatParameter;
                param.Name = parameterKey;
                float defaultValue;
                // A default that is missing or is not a float leaves the parameter at Index 0
                // instead of a value.
                if (!string.IsNullOrEmpty(defaultValueString) && float.TryParse(defaultValueString, out defaultValue))
                {
                    param.Value = defaultValue;
                }
                else
                {
                    param.Index = 0;
                }
            }
            return param;
        }

        protected static FloatParameter CreateLinearFloatParam(string parameterKey, string metaString, string defaultValueString)
        {
            LinearMeta paramMeta = null;
            if (!String.IsNullOrEmpty(parameterKey) && !String.IsNullOrEmpty(metaString))
            {
                //metaString : "type:float[-100,100,200]"
                int startIndex = metaString.IndexOf('[') + 1;
                int endIndex = metaString.LastIndexOf(']') - 1;
                //valuesString == "-100,100,200"
                string[] valuesString = metaString.Substring(startIndex, endIndex - startIndex + 1).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly three comma-separated fields are required: minimum, maximum and count,
                // so "-100,100,200" gives min -100, max 100 and count 200.
                if (valuesString.Length != 3)
                {
                    throw new FormatException(string.Format("Invalid data format: {0}, {1}", parameterKey, metaString));
                }
                float min = float.Parse(valuesString[0]);
                float max = float.Parse(valuesString[1]);
                int count = int.Parse(valuesString[2]);
                paramMeta = new LinearMeta(parameterKey, min, max, count);
            }
            FloatParameter param = null;
            if (paramMeta != null)
            {
                param = paramMeta.CreateParameter() as FloatParameter;
                param.Name = parameterKey;
                float defaultValue;
                if (!string.IsNullOrEmpty(defaultValueString) && float.TryParse(defaultValueString, out defaultValue))
                {
                    param.Value = defaultValue;
                }
                else
                {
                    param.Index = 0;
                }
            }
            return param;
        }
        public void ChangeActiveIndex()
        {
            // The base hook does nothing; subclasses override OnChangeActiveIndex to react.
            this.OnChangeActiveIndex();
        }
        protected virtual void OnChangeActiveIndex()
        {

        }
    }
}
