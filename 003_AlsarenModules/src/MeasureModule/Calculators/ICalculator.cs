/*
 * Declares a calculator tied to RefItem. It keeps two named OutputItem lists, AvailableOutputs and
 * Outputs, plus a PrimaryOutput and a named list of ICalculatorProcessor entries for
 * ExecuteProcessors. EnableOutputs switches a batch on or off with one bool. OutputsChanged
 * carries MeasureParam arguments rather than OutputItem.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public interface ICalculator
    {
        INamedList<OutputItem> AvailableOutputs { get; }

        INamedList<OutputItem> Outputs { get; }

        OutputItem PrimaryOutput { get; }

        IMeasureItem RefItem { get; }

        INamedList<ICalculatorProcessor> Processors { get; }

        void Calculate();

        void EnableOutputs(IEnumerable<OutputItem> outputItems, bool isEnable);

        void ExecuteProcessors();

        IReadableDictionary<ValueBase> FindPreMeasureValue();

        event EventHandler<CollectionChangedArgs<ItemMetas.MeasureParam>> OutputsChanged;
    }
}
