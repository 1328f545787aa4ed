/*
 * A measure item with a named list of child items and a read-only current child, with separate
 * Changing and Changed events for that child.
 */
using System;

using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Items
{
    public interface IProtocolItem : IMeasureItem, INamedObject<string>
    {
        event EventHandler CurrentChildItemChanged;

        event EventHandler CurrentChildItemChanging;

        INamedList<IMeasureItem> ChildItems { get; }
        
        IMeasureItem CurrentChildItem { get; }
    }
}
