/*
 * Declares an auto-measure provider with a read-only list of IAutoTraceItem entries and a
 * string-keyed FloatValue results dictionary, each with its own change event. Every IAutoTraceItem
 * is named, can be switched on or off by itself, and holds its own FloatValue Result.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule
{
    public interface IAutoMeasureProvider
    {
        IReadableList<IAutoTraceItem> Items { get; }

        IReadableDictionary<FloatValue> Results { get; }

        bool IsEnabled { get; }

        event EventHandler<DictionaryChangedArgs<string, FloatValue>> ResultsChanged;

        event EventHandler IsEnabledChanged;
    }

    public interface IAutoTraceItem : INamedObject<string>
    {
        event EventHandler IsEnabledChanged;

        bool IsEnabled { get; set; }

        FloatValue Result { get; }

        string Description { get; }
    }
}
