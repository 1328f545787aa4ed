/*
 * The top-level item type returned by IMeasureItem.Root. It tracks a SelectedItem, changed through
 * SelectItem, and a sorted list of selected items. It also exposes an associated item, a folder, a
 * retain flag and parameterless activate and deactivate hooks.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Applications;

namespace Alsaren.Modules.MeasureModule.Items
{
    public interface ITopItem : IMeasureItem, INamedObject<string>
    {
        IMeasureItem SelectedItem { get; }

        IMeasureItem AssociatedItem { get; }

        MeasureFolder Folder { get; }

        bool SupportRetain { get; }

        event EventHandler SelectedItemChanged;

        IList<IMeasureItem> SortedSelectedItems { get; }

        void SelectItem(IMeasureItem needSelectItem);

        void OnDeActivate();

        void OnActivate();
    }
}
