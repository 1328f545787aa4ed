/*
 * Wraps several alternative measurement methods, built from this item's child metas, and passes
 * almost every lifecycle call to whichever one is the working method: execute, unexecute,
 * activate, reload and selection routing. The constructor reads the available-methods parameter, a
 * semicolon-separated list of child meta names, and creates one child per name found. It then
 * picks the method named by the working-method parameter, falling back to the first child. State
 * and Feature are not stored here but read from the working method. Switching methods undoes and
 * unselects the old one, clears the root's selection, initializes the new one and raises
 * WorkingMethodChanged.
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
    /// <summary>
    /// 封装使用多种测量方法的情况，每种方法拥有自己的ROI
    /// </summary>
    [DebuggerDisplay("{Name}, Count:{AvailableMethods.Count}")]
    public class MultiMethodItem : MeasureItem, IMultiMethodItem
    {
        /// <summary>
        /// Built with OnAvailableMethodsChanged as its change callback, so every add or remove is
        /// copied into _inneravailableMethods, the list exposed through IMultiMethodItem.
        /// </summary>
        private readonly NamedList<MeasureItem> _availableMethods;
        private readonly NamedList<IMeasureItem> _inneravailableMethods;
        private MeasureItem _workingMethod;

        #region Event

        public event EventHandler WorkingMethodChanged;

        #endregion

        #region Properties

        INamedList<IMeasureItem> IMultiMethodItem.AvailableMethods
        {
            get { return _inneravailableMethods; }
        }

        /// <summary>
        /// 测量方法集合
        /// </summary>
        protected NamedList<MeasureItem> AvailableMethods
        {
            get { return _availableMethods; }
        }

        IMeasureItem IMultiMethodItem.WorkingMethod
        {
            get { return WorkingMethod; }
            // A value that is not a MeasureItem becomes null here, so it passes the setter's
            // Contains guard only if the list holds null.
            set { WorkingMethod = value as MeasureItem; }
        }

        /// <summary>
        /// 当前测量方法
        /// </summary>
        protected internal MeasureItem WorkingMethod
        {
            get { return _workingMethod; }
            set
            {
                // Setting the current method again, or one not in the list, does nothing and
                // raises no event.
                if (_workingMethod != value && _availableMethods.Contains(value))
                {
                    // The old method's measurement is undone only while this item has a parent;
                    // unselecting happens either way.
                    if (Parent != null && _workingMethod != null)
                    {
                        _workingMethod.OnUnExecute(UnExecuteAction.AllSteps);
                    }

                    if (_workingMethod != null) _workingMethod.OnUnSelected();

                    _workingMethod = value;

                    // The root's selection is cleared before the new method starts, so no entry
                    // from the old method stays selected.
                    Root.SortedSelectedItems.Clear();

                    if (_workingMethod != null) _workingMethod.Initialize(null);

                    // Runs after the new method is initialized, so SupportRetain and the event
                    // handlers see the new method's state.
                    OnWorkingMethodChanged();

                    // preview changed.
                    Root.AssociatedItem.OnPreviewSelectedItemChanging(null);
                }
            }
        }

        /// <summary>
        /// Has no storage of its own. Reads give the working method's state, or Idle when there is
        /// none, and writes with no working method are dropped.
        /// </summary>
        internal override BaseState State
        {
            get
            {
                // 多方法直接反馈当前方法的状态
                if (WorkingMethod != null) return WorkingMethod.State;
                return ItemStates.Idle;
            }
            set
            {
                if (WorkingMethod != null) WorkingMethod.State = value;
            }
        }

        /// <summary>
        /// Both parameter lookups use TryGetItem and can return null when the meta lacks the
        /// argument, so every caller checks for null.
        /// </summary>
        private MeasureParam WorkingMethodParam
        {
            get
            {
                return Meta.Args.TryGetItem(MeasureParam.WorkingMethodKey);
            }
        }

        private MeasureParam AvailableMethodsParam
        {
            get
            {
                return Meta.Args.TryGetItem(MeasureParam.AvailableMethodsKey);
            }
        }

        protected internal override MeasuredFeature Feature
        {
            get
            {
                if (WorkingMethod != null) return WorkingMethod.Feature;
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The mirror list is created before _availableMethods, because AddRange fires
        /// OnAvailableMethodsChanged, which writes into it.
        /// </summary>
        internal MultiMethodItem(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            _inneravailableMethods = new NamedList<IMeasureItem>();
            _availableMethods = new NamedList<MeasureItem>(OnAvailableMethodsChanged);

            _availableMethods.AddRange( CreateChildItems() );

            // With no working-method parameter, _workingMethod stays null and no change event is
            // raised.
            if (WorkingMethodParam != null)
            {
                var item = _availableMethods.TryGetItem(WorkingMethodParam.Value);
                if (item == null)
                {
                    // The stored name matches no child, so the first child is used and written
                    // back as the parameter's default. If there are no children, nothing is
                    // written and the working method stays null.
                    item = _availableMethods.FirstOrDefault();
                    if (item != null) WorkingMethodParam.UpdateDefaultValue(item.Name, item.Priority, false);
                }
                // Assigns the field directly, not the setter, so construction skips the unexecute,
                // the root selection clearing and the Initialize call.
                _workingMethod = item;
                OnWorkingMethodChanged();
            }
        }

        protected void OnWorkingMethodChanged()
        {
            // Retention is allowed only when a working method exists and itself supports it.
            SupportRetain = WorkingMethod != null && WorkingMethod.SupportRetain;
            var h = WorkingMethodChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removals are applied before additions, keeping the interface list the same as the typed
        /// list.
        /// </summary>
        protected virtual void OnAvailableMethodsChanged(object sender, CollectionChangedArgs<MeasureItem> e)
        {
            if (e != null)
            {
                foreach (MeasureItem removedItem in e.RemovedItems)
                {
                    _inneravailableMethods.Remove(removedItem);
                }

                foreach (MeasureItem addedItem in e.AddedItems)
                {
                    _inneravailableMethods.Add(addedItem);
                }
            }
        }
        
        public override void DownloadValueFromPreviousItem()
        {
            if (WorkingMethod != null)
            {
                WorkingMethod.DownloadValueFromPreviousItem();
            }
        }

        /// <summary>
        /// Features are always made by the working method, never by this wrapper.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// When the meta's values are dirty, every method reloads and the working method is chosen
        /// again from the parameter. The result is then true whatever the base returned.
        /// </summary>
        public override bool Reload()
        {
            bool ret = base.Reload();

            if (Meta.IsValueDirty)
            {
                foreach (MeasureItem item in AvailableMethods)
                {
                    ((IMeasureItem)item).Reload();
                }

                if (WorkingMethodParam != null && WorkingMethodParam.IsValueDirty)
                    WorkingMethod = AvailableMethods.TryGetItem(WorkingMethodParam.Value);
                
                return true;
            }

            return ret;
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // A feature made by a different method switches to that method first, so a restored
            // feature is given to the method that produced it.
            if (measuredFeature != null && measuredFeature.Creator != null && measuredFeature.Creator != WorkingMethod)
            {
                WorkingMethod = measuredFeature.Creator as MeasureItem;
            }
            
            // 传递 Feature
            if (WorkingMethod != null)
            {
                WorkingMethod.Initialize(measuredFeature);
            }

            return true;
        }

        /// <summary>
        /// Registration goes to every available method, not just the working one.
        /// </summary>
        protected override void OnRegister(bool isRegister)
        {
            base.OnRegister(isRegister);

            foreach (MeasureItem item in AvailableMethods)
            {
                item.Register(isRegister);
            }
        }

        protected override bool OnExecute(PointInfo args)
        {
            return WorkingMethod != null && WorkingMethod.Execute(args);
        }

        private IEnumerable<MeasureItem> CreateChildItems()
        {
            var items = new List<MeasureItem>();
            MeasureParam availableMethodsParam = AvailableMethodsParam;

            if (availableMethodsParam != null)
            {
                var strs = availableMethodsParam.Value.Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var str in strs)
                {
                    var subMeta = Meta.ChildItems.TryGetItem(str);
                    if (subMeta == null) continue;
                    items.Add(subMeta.CreateItem(this));
                }
            }

            return items;
        }

        protected internal override void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            if (WorkingMethod != null)
            {
                // The routed path starts at the root. When this item heads it, the entry is
                // removed so the working method sees the path from its own level.
                if (routedItems != null && routedItems.Count > 0 && ReferenceEquals(routedItems[0], this))
                {
                    // 自己进行切换，将自己的TAG去除
                    routedItems.RemoveAt(0);
                }

                WorkingMethod.OnPreviewSelectedItemChanging(routedItems);
            }
        }

        internal override void OnUnExecute(UnExecuteAction action)
        {
            if (WorkingMethod != null) WorkingMethod.OnUnExecute(action);
        }

        /// <summary>
        /// Unlike OnUnSelected and OnChangeActiveIndex, activation skips the base implementation
        /// and only forwards to the working method.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            if (WorkingMethod != null) WorkingMethod.OnDeActivate();
        }

        protected internal override void OnActivate()
        {
            if (WorkingMethod != null) WorkingMethod.OnActivate();
        }

        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();

            if (WorkingMethod != null) WorkingMethod.OnUnSelected();
        }

        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();

            if (WorkingMethod != null) WorkingMethod.ChangeActiveIndex();
        }
    }
}
