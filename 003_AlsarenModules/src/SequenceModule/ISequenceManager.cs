/*
 * Declares a list of IAdornerEntry items with add, remove, edit, clear and delete-last operations.
 * Deletion requests for a single entry and for the last entry go out as separate
 * CancelNotifyEventArgs events. List changes and clearing each have their own event.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.SequenceModule
{
    public interface ISequenceManager
    {
        IReadableList<IAdornerEntry> Entries { get; }

        void Clear();
        
        void DelelteLastEntry();

        event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteAdornerEntryRequest;

        event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteLastEntryRequest;

        event EventHandler<CollectionChangedArgs<IAdornerEntry>> EntriesCollectinChanged;

        event EventHandler ClearEntries;

        void AddEntry(IAdornerEntry entry);

        void RemoveEntry(IAdornerEntry entry);

        void EditEntry(IAdornerEntry entry);
    }
}
