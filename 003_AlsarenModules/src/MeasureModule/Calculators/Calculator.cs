/*
 * Base for calculators bound to one measure item. The constructor reads the item's calculator
 * metadata and builds, in order, the enabled outputs and formulas, the outputs in use, the working
 * formula, the primary output and the active processors; the order matters because later steps
 * look things up in earlier lists. Calculate runs the subclass's OnCalculate and then every
 * processor against the item's feature, writing each returned value back into it. The primary
 * output carries the description of the item, or of its multi-method parent, and is kept at the
 * front of Outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public abstract class Calculator<T> : ICalculator, ISupportedOutputs, ISupportedFormulars
        where T : IMeasureItem
    {
        /// <summary>
        /// Holds the metadata outputs whose IsEnabled argument is absent or "True"; Outputs and the
        /// primary output are picked from this list by name.
        /// </summary>
        private readonly NamedList<OutputItem> _availableOutputs;

        private readonly NamedList<FormularItem> _availableFormulars;

        private OutputItem _primaryOutput;

        protected internal abstract string[] SupportedOutputKeys { get; }

        public INamedList<OutputItem> AvailableOutputs
        {
            get { return _availableOutputs; }
        }

        INamedList<OutputItem> ICalculator.Outputs
        {
            get { return Outputs; }
        }

        /// <summary>
        /// The outputs in use: a subset of AvailableOutputs chosen by the Outputs argument, with
        /// the primary output placed at index 0.
        /// </summary>
        protected NamedList<OutputItem> Outputs { get; private set; }

        public OutputItem PrimaryOutput
        {
            get { return _primaryOutput; }
            // Swapping the primary output clears the old one's description and gives the new one
            // the reference item's description, postfix and annotation, or those of its
            // MultiMethodItem parent when there is one, so the description moves with the primary
            // role; assigning the same instance does nothing.
            private set
            {
                if (!ReferenceEquals(_primaryOutput, value))
                {
                    if (_primaryOutput != null)
                    {
                        _primaryOutput.UpdateDescription(null, null, null);
                    }

                    _primaryOutput = value;

                    if (_primaryOutput != null)
                    {
                        string description = RefItem.Description;
                        string postfix = RefItem.DescriptionPostfix;
                        string annotation = RefItem.BriefAnnotation;

                        var multiMethodItem = RefItem.Parent as MultiMethodItem;

                        if (multiMethodItem != null)
                        {
                            description = multiMethodItem.Description;
                            postfix = multiMethodItem.DescriptionPostfix;
                            annotation = multiMethodItem.BriefAnnotation;
                        }

                        _primaryOutput.UpdateDescription(description, postfix, annotation);
                    }

                    // Runs only on a real change, after the new output's description has been set.
                    OnPrimaryOutputChanged();
                }
            }
        }

        IMeasureItem ICalculator.RefItem
        {
            get
            {
                return RefItem;
            }
        }

        protected T RefItem { get; private set; }

        protected Dictionary<string, string> ParameterMap { get; private set; }

        protected CalculatorMeta Meta
        {
            // All metadata parsing reads RefItem.Meta.Calculator, so RefItem must be assigned
            // before any parse step in the constructor.
            get { return RefItem.Meta.Calculator; }
        }

        string[] ISupportedOutputs.SupportedOutputKeys
        {
            get { return SupportedOutputKeys; }
        }

        string[] ISupportedFormulars.SupportedFormulars
        {
            get { return SupportedFormulars; }
        }

        string ISupportedFormulars.WorkingFormular
        {
            get { return WorkingFormular; }
            set
            {
                if (WorkingFormular != value)
                {
                    WorkingFormular = value;
                }
            }
        }

        protected internal string WorkingFormular { get; private set; }

        /// <summary>
        /// Null unless a subclass that offers formula choices overrides it.
        /// </summary>
        protected internal virtual string[] SupportedFormulars
        {
            get { return null; }
        }

        INamedList<ICalculatorProcessor> ICalculator.Processors
        {
            get { return Processors; }
        }

        public NamedList<ICalculatorProcessor> Processors { get; private set; }

        protected Calculator(T measureItem)
        {
            if (measureItem == null)
            {
                throw new ArgumentNullException("Reference item of calculator is null.");
            }

            RefItem = measureItem;

            // _availableOutputs must exist before ParseOutputs runs, because ParseOutputs looks up
            // each listed name in it.
            _availableOutputs = new NamedList<OutputItem>(ParseAvailableOutputs());
            _availableFormulars = new NamedList<FormularItem>(PareseAvailbleFormulars());

            Outputs = new NamedList<OutputItem>(ParseOutputs(), OnOutputsChanged);
            WorkingFormular = ParseWorkingFormular();
            OnOutputsChanged(this, null);
            // The primary output is chosen only after Outputs exists, because it falls back to the
            // first entry and then reorders the list.
            ParsePrimaryOutput();

            // Processors are created last because a processor built on CalculatorProcessorBase
            // looks up its reference output in Outputs during construction and throws when that
            // output is missing.
            Processors = new NamedList<ICalculatorProcessor>(ParseAvailableProcessors());
        }

        /// <summary>
        /// Leaves RefItem, the output lists and Processors unset, so members that read them must
        /// not be called on an instance built this way.
        /// </summary>
        protected internal Calculator()
        {
        }

        /// <summary>
        /// The subclass computes first so that the processors see its new values; processors run
        /// only when the item's feature is a MeasuredFeature.
        /// </summary>
        public void Calculate()
        {
            OnCalculate();

            var feature = RefItem.Feature as MeasuredFeature;

            ExecuteProcessor(feature);
        }

        /// <summary>
        /// Runs the active processor named "ValueReferenceProcessor" with a null feature; returns
        /// null when no processor has that name.
        /// </summary>
        public IReadableDictionary<ValueBase> FindPreMeasureValue()
        {
            var processor = Processors.TryGetItem("ValueReferenceProcessor") as ValueReferenceProcessor;

            if (processor != null)
            {
                return processor.Execute(null);
            }

            return null;
        }

        /// <summary>
        /// Replaces Outputs with the given items and picks the primary output again; null or empty
        /// input, and isEnable false, leave everything unchanged.
        /// </summary>
        public void EnableOutputs(IEnumerable<OutputItem> outputItems, bool isEnable)
        {
            if (outputItems == null || outputItems.Count() <= 0)
            {
                return;
            }

            if (isEnable)
            {
                Outputs.Clear();
                Outputs.AddRange(outputItems);

                ParsePrimaryOutput();
            }
        }

        public event EventHandler<CollectionChangedArgs<MeasureParam>> OutputsChanged;

        protected void OnOutputsChanged(object sender, CollectionChangedArgs<OutputItem> e)
        {
        }

        protected virtual void OnPrimaryOutputChanged()
        {
        }

        protected abstract void OnCalculate();

        /// <summary>
        /// Uses the PrimaryOutput argument when it names an available output, even one that is not
        /// in Outputs; otherwise it takes the first entry of Outputs. For example, Outputs [A, B]
        /// with the argument "B" ends as [B, A].
        /// </summary>
        private void ParsePrimaryOutput()
        {
            var param =
                Meta.Args.TryGetItem(MeasureParam.PrimaryOutputKey);

            if (param != null && !string.IsNullOrEmpty(param.Value) &&
                AvailableOutputs != null && AvailableOutputs.ContainsKey(param.Value))
            {
                PrimaryOutput = AvailableOutputs.GetItem(param.Value);
            }
            else
            {
                PrimaryOutput = this.Outputs != null ? this.Outputs.FirstOrDefault() : null;
            }

            // 保证主输出参数在列表的前面
            if (this.Outputs.Count > 0)
            {
                this.Outputs.Remove(PrimaryOutput);
                this.Outputs.Insert(0, PrimaryOutput);
            }
        }
        /// <summary>
        /// An item is kept when its IsEnabled argument is missing or exactly "True"; any other
        /// text, including "true", drops it. ParseAvailableOutputs below applies the same rule.
        /// </summary>
        private IEnumerable<FormularItem> PareseAvailbleFormulars()
        {
            var items = new List<FormularItem>();

            foreach (var meta in Meta.AvailableFormulars)
            {
                var args = meta.Args.TryGetItem(MeasureParam.IsEnabledKey);

                if (args == null || args.Value == "True")
                {
                    items.Add(new FormularItem(meta));
                }
            }

            return items;

        }

        private IEnumerable<OutputItem> ParseAvailableOutputs()
        {
            var items = new List<OutputItem>();

            foreach (var meta in Meta.AvailableOutputs)
            {
                var args = meta.Args.TryGetItem(MeasureParam.IsEnabledKey);

                if (args == null || args.Value == "True")
                {
                    items.Add(new OutputItem(meta));
                }
            }

            return items;
        }

        /// <summary>
        /// Returns null when the WorkingFormular argument is missing or empty.
        /// </summary>
        private string ParseWorkingFormular()
        {
            string formular = null;
            var args = Meta.Args.TryGetItem(MeasureParam.WorkingFormularKey);

            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                formular = args.Value;
            }

            return formular;
        }


        /// <summary>
        /// Splits the Outputs argument on ';', drops empty parts, and keeps the names found among
        /// the available outputs in the listed order; unknown names are skipped silently. For
        /// example, "A;;X;B" with X unavailable gives [A, B].
        /// </summary>
        private IEnumerable<OutputItem> ParseOutputs()
        {
            var items = new List<OutputItem>();

            var args = Meta.Args.TryGetItem(MeasureParam.OutputsKey);

            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                foreach (var v in args.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var item = _availableOutputs.TryGetItem(v);
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A processor is created only when it is enabled and its name appears in the ';'-separated
        /// Processors argument; null results from the factory are skipped, and the order follows
        /// AvailableProcessors rather than the argument.
        /// </summary>
        private IEnumerable<ICalculatorProcessor> ParseAvailableProcessors()
        {
            var items = new List<ICalculatorProcessor>();
            var actives = new string[] { };
            var args = Meta.Args.TryGetItem(MeasureParam.ProcessorsKey);

            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                actives = args.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }

            foreach (var meta in Meta.AvailableProcessors)
            {
                var enable = meta.Args.TryGetItem(MeasureParam.IsEnabledKey);

                if (enable == null || enable.Value == "True")
                {

                    if (actives.Contains(meta.Name))
                    {
                        var processor = CalculatorProcessorFactory.CreateProcessor(meta, this);

                        if (processor != null)
                        {
                            items.Add(processor);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Each processor's entries overwrite the feature's values by key, in processor order, so a
        /// later processor wins when two share a key.
        /// </summary>
        private void ExecuteProcessor(MeasuredFeature feature)
        {
            if (feature != null)
            {
                foreach (var processor in Processors)
                {
                    foreach (var kvp in processor.Execute(feature))
                    {
                        feature.UpdateValue(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Rounds half away from zero, so 0.125 at 2 digits gives 0.13, where banker's rounding
        /// would give 0.12.
        /// </summary>
        protected float RoundValue(double value, int digits)
        {
            return Convert.ToSingle(Math.Round(value, digits, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// The float is widened to double before rounding.
        /// </summary>
        protected float RoundValue(float value, int digits)
        {
            return Convert.ToSingle(Math.Round(value, digits, MidpointRounding.AwayFromZero));
        }

        protected float RoundValue(double value)
        {
            return RoundValue(value, GetResultDigits());
        }

        protected float RoundValue(float value)
        {
            return RoundValue(value, GetResultDigits());
        }

        /// <summary>
        /// Starts from the global ResultDigits setting; the root folder's value overrides it when
        /// present.
        /// </summary>
        protected int GetResultDigits()
        {
            int digits = ServiceManager.Instance.GetService<IMeasureService>().Settings.ResultDigits;

            if (RefItem.Root.Folder.ResultDigits.HasValue)
            {
                digits = RefItem.Root.Folder.ResultDigits.Value;
            }

            return digits;
        }

        /// <summary>
        /// Digits by unit: ultrasound time 3, frequency 4, velocity 5, and 2 for any other unit or
        /// a null item. This overload does not read the settings used by GetResultDigits().
        /// </summary>
        protected int GetResultDigits(OutputItem item)
        {
            int digits = 2;

            if (item == null)
                return digits;

            switch (item.Unit)
            {
                case Unit.UltrasoundTime:
                    digits = 3;
                    break;
                case Unit.Frequency:
                    digits = 4;
                    break;
                case Unit.Velocity:
                    digits = 5;
                    break;
            }

            return digits;
        }

        # region Formulars

        /// <summary>
        /// Runs the same processor pass as Calculate but skips OnCalculate, so the processors see
        /// the feature values as they stand.
        /// </summary>
        public void ExecuteProcessors()
        {
            var feature = RefItem.Feature as MeasuredFeature;

            ExecuteProcessor(feature);
        }

        #endregion
    }
}
