/*
 * A measure item with named alternative methods, each an IMeasureItem, plus a settable
 * WorkingMethod and its change event.
 */
using System;

using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IMultiMethodItem : IMeasureItem, INamedObject<string>
    {
        INamedList<IMeasureItem> AvailableMethods { get; }

        IMeasureItem WorkingMethod { get; set; }

        event EventHandler WorkingMethodChanged;
    }
}
