/*
 * Holds the measurement items of one folder in a measure mode. There are available items, built
 * from AvailableItemMetas, and working items, picked by name from the WorkingItems parameter; the
 * default and current items must each be a working item or null. Initialize builds the lists once,
 * and Reload later re-applies dirty parameters. Both batch their list edits under
 * LockOnCollectionChanged, so change reports are delivered after the lock is released. The change
 * handlers keep AvailableItemMetas in step with the available items and move the default and
 * current items off anything that stops being a working item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Applications
{
    public class MeasureFolder : INamedObject<string>
    {
        /// <summary>
        /// Every item the folder knows; working items are always looked up here.
        /// </summary>
        private readonly NamedList<ITopItem> _availableItems;

        /// <summary>
        /// An ordered subset of the available items, whose order follows the semicolon-separated
        /// WorkingItems parameter.
        /// </summary>
        private readonly NamedList<ITopItem> _workingItems;

        /// <summary>
        /// The three parameters keyed by DefaultItemKey, WorkingItemsKey and ResultDigitsKey, all
        /// created in the constructor.
        /// </summary>
        private readonly NamedList<MeasureParam> _params;

        /// <summary>
        /// Set by the first Initialize. Until then, Reload only reports dirty metas instead of
        /// reloading items.
        /// </summary>
        private bool _isInitialized;

        private ITopItem _defaultItem;

        private ITopItem _currentItem;

        public string Name { get; private set; }

        public MeasureMode Mode { get; private set; }

        public DefinitionPriorityEnum Priority { get; private set; }

        public INamedList<ITopItem> AvailableItems
        {
            get { return _availableItems; }
        }

        public INamedList<ITopItem> WorkingItems
        {
            get { return _workingItems; }
        }

        public ITopItem DefaultItem
        {
            get { return _defaultItem; }
            set
            {
                // Only a working item or null is accepted, and an equal value raises no
                // DefaultItemChanged event.
                if (!object.Equals(_defaultItem, value))
                {
                    if (_workingItems.Contains(value) || value == null)
                    {
                        _defaultItem = value;
                        OnDefaultItemChanged();
                    }
                }
            }
        }

        public ITopItem CurrentItem
        {
            get { return _currentItem; }
            set
            {
                if (!ReferenceEquals(_currentItem, value))
                {
                    // A value that is not in WorkingItems is ignored. The new item is activated
                    // and initialized before the field is swapped, and the outgoing item loses its
                    // sorted selection.
                    if (WorkingItems.Contains(value) || value == null)
                    {
                        OnCurrentItemChanging(value);
                        if(_currentItem != null)
                        {
                            _currentItem.SortedSelectedItems.Clear();
                        }
                        _currentItem = value;
                        OnCurrentItemChanged();
                    }
                }
            }
        }

        internal MeasureParam DefaultItemParam
        {
            get { return _params[MeasureParam.DefaultItemKey]; }
        }

        internal MeasureParam WorkingItemsParam
        {
            get { return _params[MeasureParam.WorkingItemsKey]; }
        }

        internal int? ResultDigits { get; private set; }

        internal NamedList<ItemMeta> AvailableItemMetas { get; private set; }

        internal INamedList<MeasureParam> Params
        {
            get { return _params; }
        }

        public event EventHandler<CollectionChangedArgs<ITopItem>> AvailableItemsChanged;

        public event EventHandler<CollectionChangedArgs<ITopItem>> WorkingItemsChanged;

        public event EventHandler DefaultItemChanged;

        public event EventHandler CurrentItemChanged;

        public MeasureFolder(string name, MeasureMode mode, DefinitionPriorityEnum priority)
        {
            this.Name = name;
            this.Mode = mode;
            this.Priority = priority;
            // Each list calls its handler when it reports changes, so every edit of these lists
            // passes through the handlers below.
            _availableItems = new NamedList<ITopItem>(OnAvailableItemsChanged);
            _workingItems = new NamedList<ITopItem>(OnWorkingItemsChanged);
            _params = new NamedList<MeasureParam>
                {
                    new MeasureParam(MeasureParam.DefaultItemKey, string.Empty, priority),
                    new MeasureParam(MeasureParam.WorkingItemsKey, string.Empty, priority),
                    new MeasureParam(MeasureParam.ResultDigitsKey, string.Empty, priority, OnResultDigitsChanged),
                };
            // The ResultDigits callback fires only when the parameter changes, so it is run once
            // here to set the starting value. With the empty initial value, ResultDigits starts as
            // null.
            OnResultDigitsChanged(this, EventArgs.Empty);

            this.AvailableItemMetas = new NamedList<ItemMeta>();
        }

        public bool Reload()
        {
            bool valueChanged = false;

            // After initialization, each available item reloads itself, and the folder counts as
            // changed if any item did. Before that there are no items yet, only metas to check.
            if (_isInitialized)
            {
                foreach (var item in _availableItems)
                {
                    if (item.Reload())
                    {
                        valueChanged = true;
                    }
                }
            }
            else
            {
                valueChanged = AvailableItemMetas.Any(x => x.IsValueDirty);
            }

            if (DefaultItemParam != null && DefaultItemParam.IsValueDirty
                && !string.IsNullOrEmpty(DefaultItemParam.Value))
            {
                // TryGetItem gives null for a name that is not a working item, which clears the
                // default. The current item is set only when none is selected.
                DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);
                if (CurrentItem == null)
                {
                    CurrentItem = DefaultItem;
                }
                valueChanged = true;
            }

            if (WorkingItemsParam != null && WorkingItemsParam.IsValueDirty
                && !string.IsNullOrEmpty(WorkingItemsParam.Value))
            {
                string currentItemName = _currentItem == null ? string.Empty : _currentItem.Name;
                // Clear runs outside the lock, so its report is handled at once. If it removes the
                // default item, OnWorkingItemsChanged can only fall back on an empty list, which
                // the DefaultItem check below makes up for.
                _workingItems.Clear();

                using (_workingItems.LockOnCollectionChanged())
                {
                    // Names with no available item are skipped, so "A;X;B" with available items A,
                    // B and C gives working items A and B.
                    foreach (string itemName in WorkingItemsParam.Value.Split(';').ToList())
                    {
                        ITopItem item = _availableItems.TryGetItem(itemName);
                        if (item != null)
                        {
                            _workingItems.Add(item);
                        }
                    }
                }

                // The current item is kept by name when it is still listed after the rebuild.
                ITopItem topItem = _workingItems.TryGetItem(currentItemName);
                if (topItem != null)
                {
                    CurrentItem = topItem;
                }

                if (DefaultItem == null) //Prevent the default Item be removed by user
                {
                    DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);
                    if (CurrentItem == null)
                    {
                        CurrentItem = DefaultItem;
                    }
                }
                valueChanged = true;
            }

            return valueChanged;
        }

        private void OnResultDigitsChanged(object sender, EventArgs e)
        {
            int result = 0;
            // Any value that is empty or not an integer leaves ResultDigits null: "2" gives 2, and
            // "two" gives null.
            string resultStr = Params[MeasureParam.ResultDigitsKey].Value;
            if (!string.IsNullOrEmpty(resultStr) && int.TryParse(resultStr, out result))
            {
                ResultDigits = result;
            }
            else
            {
                ResultDigits = null;
            }
        }

        internal void Initialize()
        {
            if(!_isInitialized)
            {
                // Both locks hold the list reports back until the lists are complete, so handlers
                // see the finished available and working lists.
                using(this._workingItems.LockOnCollectionChanged())
                {
                    using (_availableItems.LockOnCollectionChanged())
                    {
                        _availableItems.Clear();
                        // A TopItem is built for each non-null meta. When OnAvailableItemsChanged
                        // handles these additions, it finds the metas already listed and does not
                        // add them twice.
                        foreach (var itemMeta in AvailableItemMetas)
                        {
                            if (itemMeta != null)
                            {
                                _availableItems.Add(new TopItem(itemMeta, this));
                            }
                        }
                    }

                    //Initialize Working Item
                    foreach (var itemStr in WorkingItemsParam.Value.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var item = AvailableItems.TryGetItem(itemStr);
                        if (item != null)
                        {
                            _workingItems.Add(item);
                        }
                    }

                    //Initialize Default Item From WorkingItem
                    this.DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);
                }

                this._isInitialized = true;
            }
            
            //Initialize current Item. 
            if (this.CurrentItem == null)
            {
                // This step runs on every call, even after initialization, so a folder left
                // without a current item gets its default item again.
                this.CurrentItem = this.DefaultItem;
            }
        }

        public void AddItems()
        {
        }

        public void RemoveItems()
        {
        }

        /// <summary>
        /// The item only becomes available and is not added to the working list. Its meta is
        /// recorded by OnAvailableItemsChanged.
        /// </summary>
        public void AddItem(ITopItem item)
        {
            if (item != null)
            {
                _availableItems.Add(item);
            }
        }

        //参数检查，只能删除Folder中的item
        public void RemoveItem(ITopItem item)
        {
            if (item != null)
            {
                if (_availableItems.Contains(item))
                {
                    _availableItems.Remove(item);
                }
                if (_workingItems.Contains(item))
                {
                    _workingItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Removed items are also taken out of the working list and their metas dropped, and added
        /// items have their metas recorded. All of this happens under one working-list lock, and
        /// AvailableItemsChanged is raised inside it.
        /// </summary>
        private void OnAvailableItemsChanged(object sender, CollectionChangedArgs<ITopItem> e)
        {
            using (_workingItems.LockOnCollectionChanged())
            {
                foreach (TopItem item in e.RemovedItems)
                {
                    if (_workingItems.Contains(item))
                    {
                        _workingItems.Remove(item);
                    }
                    if (AvailableItemMetas.Contains(item.Meta))
                    {
                        AvailableItemMetas.Remove(item.Meta);
                    }
                }
                foreach (var item in e.AddedItems)
                {
                    if(!AvailableItemMetas.Contains(item.Meta))
                    {
                        AvailableItemMetas.Add(item.Meta);
                    }
                }

                if (AvailableItemsChanged != null)
                {
                    AvailableItemsChanged(this, e);
                }
            }

            // Working items removed above are reported only when the last lock on the list is
            // released, and that report never moves the current item, so default and current
            // items are moved off any item that is no longer working.
            if (_defaultItem != null && !_workingItems.Contains(_defaultItem))
            {
                // The replacement default is the working item named by the parameter's
                // DefaultValue, else the first working item, else null.
                DefaultItem = _workingItems.TryGetItem(DefaultItemParam.DefaultValue) ?? _workingItems.FirstOrDefault();
            }
            if (_currentItem != null && !_workingItems.Contains(_currentItem))
            {
                CurrentItem = DefaultItem;
            }
        }

        /// <summary>
        /// WorkingItemsChanged subscribers are notified before the default item is replaced, so
        /// they still see the old DefaultItem.
        /// </summary>
        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ITopItem> e)
        {
            var handler = WorkingItemsChanged;
            if (handler != null)
            {
                handler(this, e);
            }

            // An item that is removed and added back in the same report keeps its role as default.
            if (e.RemovedItems.Contains(DefaultItem) && !e.AddedItems.Contains(DefaultItem))
            {
                DefaultItem = _workingItems.TryGetItem(DefaultItemParam.DefaultValue) ?? _workingItems.FirstOrDefault();
            }
        }

        private void OnDefaultItemChanged()
        {
            var handler = DefaultItemChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnCurrentItemChanging(ITopItem newItem)
        {
            if (this.CurrentItem != null)
            {
                this.CurrentItem.OnDeActivate();
            }
            if (newItem != null)
            {
                newItem.OnActivate();
                newItem.Initialize(null);
            }
        }

        private void OnCurrentItemChanged()
        {
            var handler = this.CurrentItemChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void Register(bool isRegister)
        {
            foreach (var item in AvailableItems)
            {
                // Only TopItem instances take part in registration; other ITopItem types are
                // skipped.
                TopItem topItem = item as TopItem;
                if (topItem != null)
                {
                    topItem.Register(isRegister);
                }
            }
        }

        internal IList<ItemMeta> CloneItemMetas()
        {
            // Each meta is cloned with Clone(true), in list order. Adding to or removing from the
            // returned list does not change AvailableItemMetas.
            List<ItemMeta> result = new List<ItemMeta>();
            foreach (var meta in AvailableItemMetas)
            {
                result.Add(meta.Clone(true));
            }
            return result;
        }
    }
}
