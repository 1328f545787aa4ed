/*
 * Wraps a single measure item as the root of its tree: the constructor has the meta create that
 * item with this root as its parent, and most members forward to it. The root also owns the
 * selection state shared by all items beneath it: the currently selected item, and
 * SortedSelectedItems, which items reorder when they execute or load previous values. It reads
 * name, description, prefix and repetition settings from the same meta arguments the items use. It
 * raises SelectedItemChanged and DescriptionPostfixChanged when those values change.
 */
using System;
using System.Collections.Generic;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    internal class TopItem : ITopItem
    {
        private IMeasureItem _selectedItem;
        private readonly MeasureItem _associatedItem;

        #region Initial Member
        /// <summary>
        /// initial itemMeta and associatedItem
        /// </summary>
        /// <param name="itemMeta"></param>        
        /// <param name="parentFolder"></param>
        public TopItem(ItemMeta itemMeta, MeasureFolder parentFolder)
        {
            Folder = parentFolder;
            Meta = itemMeta;
            // Passing this as parent makes the created item take this object as Root and keep
            // Parent null. SortedSelectedItems is assigned only afterwards, so code run inside
            // CreateItem that reads it sees null.
            this._associatedItem = Meta.CreateItem(this);
            SortedSelectedItems = new List<IMeasureItem>();
            // Without a repetition argument the root uses RepetitionType.Normal, under which items
            // keep AllowRepeatedlyMeasure at its starting value.
            RepetitionType = Meta.TryGetArgValue(MeasureParam.RepetitionKey, RepetitionType.Normal);
        }
        #endregion

        /// <summary>
        /// 支持“保存”功能（true : 支持, false : 不支持）
        /// </summary>
        public Boolean SupportRetain
        {
            get
            {
                return (this.AssociatedItem != null) && this.AssociatedItem.SupportRetain;
            }
        }

        public event EventHandler SelectedItemChanged;
        public event EventHandler<StateArgs> StateChanged;
        public event EventHandler DescriptionPostfixChanged;

        #region ITopItem Members
        public IMeasureItem SelectedItem
        {
            get { return _selectedItem; }
            internal set
            {
                // Assigning the same item again raises no event.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnSelectedItemChanged();
                }
            }
        }

        public IList<IMeasureItem> SortedSelectedItems { get; private set; }

        IMeasureItem ITopItem.AssociatedItem { get { return _associatedItem; } }

        internal MeasureItem AssociatedItem { get { return _associatedItem; } }

        #endregion

        #region IMeasureItem Members

        public string Name
        {
            get { return this.Meta.Name; }
        }

        public string Description
        {
            get
            {
                String result = String.Empty;
                MeasureParam tmpParam = this.Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if(tmpParam != null)
                {
                    result = tmpParam.Value;
                }
                if(!String.IsNullOrEmpty(result))
                {
                    // Unlike MeasureItem.Description, no prefix is added here, and an empty
                    // description falls back to Name.
                    return result;
                }
                return this.Name;
            }
        }

        #region briefAnnotation

        public string BriefAnnotation
        {
            get
            {
                String result = String.Empty;
                MeasureParam brainAnnotParam = this.Meta.Args.TryGetItem(MeasureParam.BriefAnnotationKey);
                if (brainAnnotParam != null)
                {
                    result = brainAnnotParam.Value;
                }
                if (!String.IsNullOrEmpty(result))
                {
                    return result;
                }
                // Falls back to Name, whereas the item-level BriefAnnotation returns an empty
                // string.
                return this.Name;
            }
        }
        #endregion

        private String _descriptionPostfix;
        public string DescriptionPostfix
        {
            get { return _descriptionPostfix; }
            internal set
            {
                if (_descriptionPostfix != value)
                {
                    _descriptionPostfix = value;
                    // The associated item copies its own postfix here, so this event reports
                    // postfix changes of the top-level item.
                    OnFullDescriptionChanged();
                }
            }
        } 

        public BaseType BaseType
        {
            get { return this.Meta.BaseType; }
        }

        public string Path { get; private set; }

        BaseState IMeasureItem.State { get { return AssociatedItem.State; } }

        public DefinitionPriorityEnum Priority
        {
            get { return this.Meta.Priority; }
        }
        IMeasuredFeature IMeasureItem.Feature { get { return AssociatedItem.Feature; } }

        internal String Prefix
        {
            get
            {
                MeasureParam param = this.Meta.Args.TryGetItem(MeasureParam.PrefixKey);
                if (param != null)
                    return param.Value;
                return String.Empty;
            }
        }

        public ItemMeta Meta { get; private set; }

        ICalculator IMeasureItem.Calculator
        {
            get { return AssociatedItem.Calculator; }
        }

        ITopItem IMeasureItem.Root
        {
            get { return this; }
        }
        IMeasureItem IMeasureItem.Parent
        {
            // Always null, and Root returns this object, so the upward walk of the tree ends here.
            get { return null; }
        }

        public MeasureFolder Folder
        {
            get;
            private set;
        }

        internal RepetitionType RepetitionType { get; private set; }
        #endregion

        public void DownloadValueFromPreviousItem()
        {
            // The null check lets this call do nothing when there is no associated item, while
            // Execute, Reload and UnExecute call it directly.
            if (AssociatedItem != null)
            {
                AssociatedItem.DownloadValueFromPreviousItem();
            }
        }
        public bool Execute(PointInfo pointInfo)
        {
            return this.AssociatedItem.Execute(pointInfo);
        }
        /// <summary>
        /// 使用候选的测量值数据进行初始化(用于配置文件回退方式下的测量)
        /// </summary>
        /// <param name="measuredFeature">measuredFeature</param>
        /// <returns></returns>
        public bool Initialize(IMeasuredFeature measuredFeature)
        {
            // Initialization runs before the selection update, and its result is returned after
            // that update.
            bool isBeginMeasure = this.AssociatedItem.Initialize(measuredFeature);
            // A null route is passed; the base implementation then marks the associated item as
            // the root's selection.
            this._associatedItem.OnPreviewSelectedItemChanging(null);
            return isBeginMeasure;
        }

        public bool Reload()
        {
            return this._associatedItem.Reload();
        }

        internal void Register(Boolean isRegister)
        {
            this._associatedItem.Register(isRegister);
        }

        public void SelectItem(IMeasureItem needSelectItem)
        {
            // Null, and items belonging to another root, are ignored.
            if (needSelectItem != null && needSelectItem.Root == this)
            {
                MeasureItem selectedItem = needSelectItem as MeasureItem;
                List<MeasureItem> routedItems = new List<MeasureItem>();
                while (selectedItem != null)
                {
                    // Inserting at the front builds the route root-first: selecting C, whose
                    // parent is B, whose parent is A with no parent, gives [A, B, C]. The TopItem
                    // itself is not in the list because the item attached to it has a null Parent.
                    routedItems.Insert(0, selectedItem);
                    selectedItem = selectedItem.Parent as MeasureItem;
                }
                // The route goes to the associated item, not to the selected one, so overrides
                // there decide which item becomes selected.
                this._associatedItem.OnPreviewSelectedItemChanging(routedItems);
            }
        }
        public void OnDeActivate()
        {
            if (this._associatedItem != null)
            {
                this._associatedItem.OnDeActivate();
            }
        }
        public void OnActivate()
        {
            if (this._associatedItem != null)
            {
                this._associatedItem.OnActivate();
            }
        }
        internal void UnExecute(UnExecuteAction action)
        {
            this._associatedItem.UnExecute(action);
        }

        #region OnPropertyChanged

        #region protect
        private void OnSelectedItemChanged()
        {

            if (this.SelectedItemChanged != null)
            {
                this.SelectedItemChanged(this, EventArgs.Empty);
            }
        }
        private void OnFullDescriptionChanged()
        {

            if (this.DescriptionPostfixChanged != null)
            {
                this.DescriptionPostfixChanged(this, EventArgs.Empty);
            }
        }
        #endregion
        #endregion

        public void ChangeActiveIndex()
        {
            if (this._associatedItem != null)
            {
                this._associatedItem.ChangeActiveIndex();
            }
        }
    }
}
