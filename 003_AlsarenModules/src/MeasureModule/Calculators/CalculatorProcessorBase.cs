/*
 * Base for calculator processors. Each processor is bound at construction to its metadata, its
 * calculator and one reference output, which the RefOutputItem argument names and which is looked
 * up in the calculator's Outputs; construction throws InvalidOperationException when that output
 * is missing or unnamed. Execute and Register hand off to the subclass hooks.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal abstract class CalculatorProcessorBase : ICalculatorProcessor, INamedObject<string>
    {
        protected CalculatorProcessorBase(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            Meta = meta;
            Calculator = calculator;

            var args = meta.Args.TryGetItem(MeasureParam.RefOutputItemKey);

            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                RefItem = calculator.Outputs.TryGetItem(args.Value);
            }

            if (RefItem == null)
            {
                throw new InvalidOperationException();
            }
        }

        public string Name
        {
            get { return Meta.Name; }
        }

        public OutputItem RefItem { get; private set; }

        public ICalculator Calculator { get; private set; }

        internal CalculatorProcessorMeta Meta { get; private set; }

        protected bool IsRegister { get; private set; }

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            return OnExecute(feature);
        }

        /// <summary>
        /// OnRegister runs only on a real state change, and IsRegister is updated after it, so
        /// repeated calls with the same flag do nothing and a throwing OnRegister leaves the state
        /// unchanged.
        /// </summary>
        public void Register(bool isRegister)
        {
            if (IsRegister != isRegister)
            {
                OnRegister(isRegister);
                IsRegister = isRegister;
            }
        }

        protected abstract IReadableDictionary<ValueBase> OnExecute(IMeasuredFeature feature);

        protected abstract void OnRegister(bool isRegister);
    }
}
