/*
 * Keeps the ordered list of adorner entries, the sequence, in step with adorners on the scan
 * image's visuals. After PostInitialize it subscribes to each current visual and each of its
 * visual areas. When adorners that are entries are removed there, the matching entries are
 * dropped, unless a DeleteAdornerEntryRequest handler cancels or adorners are being moved. Clear
 * and DelelteLastEntry pause this tracking while their handlers remove adorners, so those removals
 * are not processed twice. Every change to the list is forwarded as EntriesCollectinChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.SequenceModule
{
    public class SequenceManagerImpl : ISequenceManager, IPostInitialize
    {
        #region Field

        /// <summary>
        /// While paused, adorner removals on the tracked visuals are ignored.
        /// </summary>
        private readonly ProcessingBreaker _breaker;
        private readonly NotificationList<IAdornerEntry> _entries;
        /// <summary>
        /// Visuals currently subscribed to, kept so their handlers can be detached when the image
        /// area content changes.
        /// </summary>
        private readonly List<IVisual> _lastVisuals;
        private IScanImage _scanImage;

        #endregion

        #region Event

        public event EventHandler ClearEntries;

        public event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteAdornerEntryRequest;

        public event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteLastEntryRequest;

        public event EventHandler<CollectionChangedArgs<IAdornerEntry>> EntriesCollectinChanged;

        #endregion

        #region Property

        public IReadableList<IAdornerEntry> Entries
        {
            get { return _entries; }
        }

        #endregion //Property

        #region Constructor

        public SequenceManagerImpl()
        {
            _breaker = new ProcessingBreaker();
            _lastVisuals = new List<IVisual>();
            // The callback forwards each list change to EntriesCollectinChanged.
            _entries = new NotificationList<IAdornerEntry>(CollectionChangedCallback);
        }

        #endregion

        #region Method

        #region Public Method

        /// <summary>
        ///     Clear the existed sequence, prepare for the replay.
        /// </summary>
        public void Clear()
        {
            // ClearEntries is raised before the list is emptied, so handlers can still read the
            // entries. Adorners they remove inside the paused scope do not touch the list.
            using (_breaker.PauseProcessing())
            {
                OnClearEntries();

                _entries.Clear();
                var renderService = ServiceManager.Instance.GetService<IRenderService>();
                // Without a render service, only the entries are cleared.
                if (renderService != null)
                {
                    renderService.ClearReplayedAdorners();
                }
            }
        }

        /// <summary>
        ///     Delete entry from back of sequence entries.
        /// </summary>
        public void DelelteLastEntry()
        {
            // Index of the last entry; it is -1 for an empty list, and then nothing happens.
            var count = _entries.Count - 1;
            if (count >= 0)
            {
                using (_breaker.PauseProcessing())
                {
                    // A handler may set Cancel to keep the entry; the comment manager removes the
                    // matching annotation adorner here.
                    var eventArgs = new CancelNotifyEventArgs<IAdornerEntry>(_entries[count]) {Cancel = false};
                    OnDeleteLastEntryRequest(eventArgs);
                    if (!eventArgs.Cancel)
                        _entries.RemoveAt(count);
                }
            }
        }

        protected virtual void OnDeleteAdornerEntryRequest(CancelNotifyEventArgs<IAdornerEntry> e)
        {
            var handle = DeleteAdornerEntryRequest;
            if (handle != null) handle(this, e);
        }

        #endregion

        #region IApp Member

        /// <summary>
        ///     Initializes the current Object.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            _scanImage.ImageAreaContentChanged += OnImageAreaContentChanged;
            // Called once with a single default area value to subscribe to the visuals present at
            // start; the handler does not read its arguments.
            OnImageAreaContentChanged(null, new CollectionChangedArgs<ReferenceAreaEnum>(null, new ReferenceAreaEnum[1]));
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Adorners added to visuals are not picked up by the tracking handlers, so entries join
        /// the sequence only through this method. A null entry throws ArgumentNullException.
        /// </summary>
        public void AddEntry(IAdornerEntry entry)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            _entries.Add(entry);
        }

        public void RemoveEntry(IAdornerEntry entry)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            _entries.Remove(entry);
        }

        /// <summary>
        ///     Edit the measurement entry, it only support the measurement item added to sequence at last time.
        /// </summary>
        /// <param name="entry">the measurement item perform edit action.</param>
        public void EditEntry(IAdornerEntry entry)
        {
            if (entry == null)
                throw new ArgumentNullException("entry");

            // item is on the end of sequence. no need to re-added.
            if (_entries.Count > 0 && _entries[_entries.Count-1] == entry)
                return;

            // E.g. entries A, B, C with A edited become B, C, A. An entry not in the list is
            // logged and left out.
            var index = _entries.IndexOf(entry);
            if (index == -1)
            {
                Logger.WriteLineError("SequenceManagerImpl.EditEntry, item:{0} not found.", entry);
                return;
            }
            // Remove it first, then added to the end of sequence, so the replayer can be able to re-created it.
            using (_entries.LockOnCollectionChanged())
            {
                _entries.RemoveAt(index);
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Detaches from the previous visuals and their areas, then attaches to the scan image's
        /// current visuals, including adorners held by each visual itself.
        /// </summary>
        private void OnImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            foreach (var visual in _lastVisuals)
            {
                visual.AdornersChanged -= OnAdornerCollectionChanged;
                visual.VisualAreasChanged -= OnVisualAreasChanged;
                foreach (var signArea in visual.VisualAreas)
                {
                    signArea.AdornerCollectionChanged -= OnAdornerCollectionChanged;
                }
            }

            _lastVisuals.Clear();

            _lastVisuals.AddRange(_scanImage.CurrentVisuals.Values);

            foreach (var visual in _lastVisuals)
            {
                visual.AdornersChanged += OnAdornerCollectionChanged;
                visual.VisualAreasChanged += OnVisualAreasChanged;
                foreach (var signArea in visual.VisualAreas)
                {
                    signArea.AdornerCollectionChanged += OnAdornerCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Keeps area subscriptions current as areas are added to or removed from a tracked visual.
        /// </summary>
        private void OnVisualAreasChanged(object sender, CollectionChangedArgs<IVisualArea> e)
        {
            foreach (var visualArea in e.RemovedItems)
            {
                visualArea.AdornerCollectionChanged -= OnAdornerCollectionChanged;
            }
            foreach (var visualArea in e.AddedItems)
            {
                visualArea.AdornerCollectionChanged += OnAdornerCollectionChanged;
            }
        }

        /// <summary>
        /// Handles removals only. Each removed adorner that is an IAdornerEntry raises a
        /// cancellable DeleteAdornerEntryRequest before its entry is dropped.
        /// </summary>
        private void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            if (!_breaker.Paused)
            {
                if (ServiceManager.Instance.GetService<IProbeManager>().ScanImage.MovingAdorners)
                {
                    // Ignore the mouse moving operation of the annotation.
                    return;
                }

                foreach (var removedEntry in e.RemovedItems.OfType<IAdornerEntry>())
                {
                    var eventArgs = new CancelNotifyEventArgs<IAdornerEntry>(removedEntry);
                    OnDeleteAdornerEntryRequest(eventArgs);
                    if (!eventArgs.Cancel)
                        _entries.Remove(removedEntry);
                }
            }
        }

        private void CollectionChangedCallback(object sender, CollectionChangedArgs<IAdornerEntry> e)
        {
            OnEntriesCollectinChanged(e);
        }

        protected virtual void OnEntriesCollectinChanged(CollectionChangedArgs<IAdornerEntry> e)
        {
            var handle = EntriesCollectinChanged;
            if (handle != null) handle(this, e);
        }

        protected virtual void OnDeleteLastEntryRequest(CancelNotifyEventArgs<IAdornerEntry> e)
        {
            var handle = DeleteLastEntryRequest;
            if (handle != null) handle(this, e);
        }

        protected virtual void OnClearEntries()
        {
            var handle = ClearEntries;
            if (handle != null) handle(this, EventArgs.Empty);
        }

        #endregion //Private Method

        #endregion // Method
    }
}
