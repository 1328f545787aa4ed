/*
 * Groups an ordered list of child items, one per child meta, and steps through them, with one
 * current child receiving execute calls. Its own Feature stores each child's feature under the
 * child's name, and Calculator recomputes whenever those change. The item's State is derived from
 * the children's states by UpdateState. Selection routing either follows an explicit path to a
 * named child, or moves from a finished current child to the next unfinished one.
 * DownloadValueFromPreviousItem can fill the whole item from an earlier measurement, or else asks
 * each child to do so.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    [DebuggerDisplay("{Name}")]
    public class ProtocolItem : MeasureItem, IProtocolItem
    {
        /// <summary>
        /// Built with OnChildItemsChanged as its callback, so _innerChildItems always mirrors it
        /// for IProtocolItem consumers.
        /// </summary>
        private readonly NamedList<MeasureItem> _childItems;
        private readonly NamedList<IMeasureItem> _innerChildItems;
        private MeasureItem _currentChildItem;

        #region Events

        public event EventHandler CurrentChildItemChanged;
        public event EventHandler CurrentChildItemChanging;

        #endregion

        #region Properties

        INamedList<IMeasureItem> IProtocolItem.ChildItems
        {
            get { return _innerChildItems; }
        }

        protected NamedList<MeasureItem> ChildItems
        {
            get { return _childItems; }
        }

        IMeasureItem IProtocolItem.CurrentChildItem
        {
            get { return CurrentChildItem; }
        }

        protected internal MeasureItem CurrentChildItem
        {
            get { return _currentChildItem; }
            set
            {
                if (_currentChildItem != value)
                {
                    // Null is accepted as well as any member. CurrentChildItemChanging fires
                    // before the old child is unselected, and the new child is re-initialized with
                    // the feature it already holds.
                    if (value == null || ChildItems.Contains(value))
                    {
                        OnCurrentChildItemChanging(value);
                        if (_currentChildItem != null)
                        {
                            _currentChildItem.OnUnSelected();
                        }

                        _currentChildItem = value;

                        if (_currentChildItem != null)
                        {
                            _currentChildItem.Initialize(_currentChildItem.Feature);
                        }

                        OnCurrentChildItemChanged();
                    }
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Passing false for initialChildren leaves the list empty so a derived class can fill it.
        /// SupportRetain is always turned on here.
        /// </summary>
        protected ProtocolItem(ItemMeta meta, bool initialChildren, IMeasureItem parent = null)
            : base(meta, parent)
        {
            SupportRetain = true;

            _innerChildItems = new NamedList<IMeasureItem>();
            _childItems = new NamedList<MeasureItem>(OnChildItemsChanged);
            if (initialChildren) _childItems.AddRange(CreateChildItems(meta));
        }

        internal ProtocolItem(ItemMeta meta, IMeasureItem parent = null)
            : this(meta, true, parent)
        {
        }

        #endregion

        public override void DownloadValueFromPreviousItem()
        {
            // When earlier values exist, a feature is built from them and the processors run. This
            // item is then moved to the end of the root's selected items; removing first means it
            // never appears twice.
            var values = Calculator.FindPreMeasureValue();
            if (values != null && values.Count > 0)
            {
                Feature = CreateMeasureFeature(values);
                Calculator.ExecuteProcessors();
                Root.SortedSelectedItems.Remove(this);
                Root.SortedSelectedItems.Add(this);
                State = ItemStates.Finished;
            }
            else
            {
                // With no earlier values, each child tries on its own, and OnExecuted gathers
                // whatever child features result.
                foreach (MeasureItem child in ChildItems)
                {
                    child.DownloadValueFromPreviousItem();
                }
                OnExecuted(null);
            }
        }

        public override bool Reload()
        {
            bool ret = base.Reload();

            if (Meta.IsValueDirty)
            {
                foreach (MeasureItem rule in ChildItems)
                {
                    ((IMeasureItem)rule).Reload();
                }

                // A dirty meta makes every child reload and forces a true result even if the base
                // returned false.
                ret = true;
            }

            return ret;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // The new feature names this item as its creator, and every value is copied in by key,
            // so a repeated key keeps the last value.
            var ret = new MeasuredFeature(this);
            foreach (var pair in values)
            {
                ret.Values[pair.Key] = pair.Value;
            }
            return ret;
        }

        protected virtual void OnChildItemsChanged(object sender, CollectionChangedArgs<MeasureItem> e)
        {
            if (e != null)
            {
                foreach (MeasureItem removedItem in e.RemovedItems)
                {
                    _innerChildItems.Remove(removedItem);
                }

                foreach (MeasureItem addedItem in e.AddedItems)
                {
                    _innerChildItems.Add(addedItem);
                }
            }
        }

        protected virtual void OnCurrentChildItemChanging(IMeasureItem newItem)
        {
            var h = CurrentChildItemChanging;
            if (h != null) h(this, EventArgs.Empty);
        }

        protected virtual void OnCurrentChildItemChanged()
        {
            var h = CurrentChildItemChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            Feature = measuredFeature;
            
            if (Feature != null)
            {
                foreach (MeasureItem subitem in ChildItems)
                {
                    IMeasuredFeature subfea;
                    // A child with no stored feature under its name gets null from TryGetValue and
                    // starts empty.
                    Feature.ChildFeatures.TryGetValue(subitem.Name, out subfea);
                    subitem.Initialize(subfea);
                }
            }
            else
            {
                foreach (MeasureItem subitem in ChildItems)
                {
                    subitem.Initialize(null);
                }

                // Without a feature, every child is reset and the first child becomes current,
                // which assumes at least one child exists.
                CurrentChildItem = ChildItems[0];
            }

            UpdateState();

            return true;
        }

        protected override void OnRegister(bool isRegister)
        {
            base.OnRegister(isRegister);
            foreach (MeasureItem item in ChildItems)
            {
                item.Register(isRegister);
            }
        }

        protected override bool OnExecute(PointInfo args)
        {
            return CurrentChildItem != null && CurrentChildItem.Execute(args);
        }

        protected override void OnExecuted(PointInfo args)
        {
            if (Feature == null)
            {
                // 只有在Measurable的时候才创建Feature
                if (ChildItems.Any(x => x.Feature != null))
                {
                    Feature = new MeasuredFeature(this);
                }
            }

            if (Feature != null)
            {
                foreach (var child in ChildItems)
                {
                    // Every child's slot is rewritten, nulls included, so slots of undone children
                    // are cleared before Calculate runs.
                    Feature.ChildFeatures[child.Name] = child.Feature;
                }

                Calculator.Calculate();
            }

            UpdateState();

            // After execution the selection is routed again, which may move on to the next
            // unfinished child.
            OnPreviewSelectedItemChanging(null);
        }

        protected List<MeasureItem> CreateChildItems(ItemMeta parantMeta)
        {
            if (null == parantMeta)
            {
                throw new ArgumentException();
            }

            var results = new List<MeasureItem>();

            foreach (ItemMeta itemMeta in parantMeta.ChildItems)
            {
                results.Add(itemMeta.CreateItem(this));
            }

            return results;
        }

        protected internal override void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            // The path form is [this, child, ...]. This entry is dropped, the named child becomes
            // current, and the rest of the path goes to it.
            if (routedItems != null && routedItems.Count > 1 && 
                ReferenceEquals(routedItems[0], this) && ChildItems.Contains(routedItems[1]))
            {
                // 自己进行切换，将自己的TAG去除
                routedItems.RemoveAt(0);
                MeasureItem nextItem = routedItems[0];
                if (nextItem != CurrentChildItem)
                {
                    CurrentChildItem = nextItem;
                }
                CurrentChildItem.OnPreviewSelectedItemChanging(routedItems);
                return;
            }
            else if(CurrentChildItem == null)
            {
                CurrentChildItem = ChildItems.FirstOrDefault();
            }
            else if (State != ItemStates.Finished && CurrentChildItem.State == ItemStates.Finished)
            {
                // Advances after a finished child. With 4 children and the current at index 0, the
                // search covers 1 to 3. At index 2, cur becomes 3, which is at least Count-1, so
                // the search restarts at 0 and scans all four. If every child is finished, the
                // current child stays.
                int cur = ChildItems.IndexOf(CurrentChildItem) + 1;
                if (cur >= ChildItems.Count - 1) cur = 0;

                for (int i = cur; i < ChildItems.Count; i++)
                {
                    if (ChildItems[i].State != ItemStates.Finished)
                    {
                        CurrentChildItem = ChildItems[i];
                        break;
                    } 
                }
            }

            CurrentChildItem.OnPreviewSelectedItemChanging(null);
        }

        protected virtual void UpdateState()
        {
            // An empty list counts as all finished. If no child is finished, running or waiting,
            // State is left unchanged.
            if (ChildItems.All(x => x.State == ItemStates.Finished))
            {
                State = ItemStates.Finished;
            }
            else if (ChildItems.Any(x => x.State == ItemStates.Finished || x.State == ItemStates.Running))
            {
                State = ItemStates.Running;
            }
            else if (ChildItems.Any(x => x.State == ItemStates.Waiting))
            {
                State = ItemStates.Waiting;
            }
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            switch (action)
            {
                // Undoes every child and drops the group feature.
                case UnExecuteAction.AllSteps:
                    foreach (MeasureItem child in ChildItems)
                    {
                        if (child != null) child.OnUnExecute(action);
                    }

                    Feature = null;
                    break;
                // Undoes only the children's geometry and keeps the group feature.
                case UnExecuteAction.GeometryOnly:
                    foreach (MeasureItem child in ChildItems)
                    {
                        if (child != null) child.OnUnExecute(action);
                    }
                    break;

                // Undoes the current child's last step and copies its resulting feature back into
                // its slot. If no child still has a feature, the group resets to the first child;
                // otherwise the values are recalculated.
                case UnExecuteAction.OneStep:
                    if (Feature == null || CurrentChildItem == null) break;

                    CurrentChildItem.OnUnExecute(action);
                    Feature.ChildFeatures[CurrentChildItem.Name] = CurrentChildItem.Feature;

                    if (ChildItems.All(x => x.Feature == null))
                    {
                        Feature = null;
                        CurrentChildItem = ChildItems[0];
                    }
                    else
                    {
                        Calculator.Calculate();
                    }

                    UpdateState();
                    break;
            }
        }

        /// <summary>
        /// Unlike the working-method forwarding elsewhere, activation runs the base first and then
        /// reaches every child, not only the current one, skipping null entries.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            foreach (MeasureItem subItem in ChildItems)
            {
                if (subItem != null) subItem.OnDeActivate();
            }
        }

        protected internal override void OnActivate()
        {
            base.OnActivate();
            foreach (MeasureItem subItem in ChildItems)
            {
                if (subItem != null) subItem.OnActivate();
            }
        }

        /// <summary>
        /// Only the current child is unselected, since it is the only one that can hold the
        /// selection.
        /// </summary>
        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();

            if (CurrentChildItem != null) CurrentChildItem.OnUnSelected();
        }

        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();
            if (CurrentChildItem != null) CurrentChildItem.ChangeActiveIndex();
        }
    }
}
