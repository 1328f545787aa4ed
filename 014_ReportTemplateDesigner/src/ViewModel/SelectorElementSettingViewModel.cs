/*
 * Settings view model for a selector element. It copies the selector's item list into an
 * observable collection for editing. After each add or remove it pushes the change back by
 * assigning the selector a new list built from that collection. Add skips null, non-string and
 * empty entries and shows a hint for duplicates, while Remove ignores items not in the list.
 * Selecting an item also sets NewItem to it. IsSingle and IsMultiVertical come from constructor
 * arguments, and ShowDisplayStyle comes from the selector.
 */
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using System.Linq;

namespace ReportTemplateDesigner.ViewModel
{
    public class SelectorElementSettingViewModel : ElementSettingViewModel
    {
        readonly IUiManager _uiManager;
        private readonly ISelectorViewModel _selectorViewModel;

        private ObservableCollection<string> _items;
        public bool _isSingle;
        public bool _isMultiVertical;

        private string _newItem;
        private string _selectedItem;

        public bool IsSingle
        {
            get => _isSingle;
            set
            {
                if (_isSingle != value)
                {
                    _isSingle = value;
                    OnPropertyChanged(() => IsSingle);
                }
            }
        }

        public bool IsMultiVertical
        {
            get => _isMultiVertical;
            set
            {
                if (_isMultiVertical != value)
                {
                    _isMultiVertical = value;
                    OnPropertyChanged(() => IsMultiVertical);
                }
            }
        }

        /// <summary>
        /// Read from the selector once in the constructor; it raises no change notification.
        /// </summary>
        public bool ShowDisplayStyle { get; set; }

        public ObservableCollection<string> Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(() => Items);
                }
            }
        }

        public string NewItem
        {
            get => _newItem;
            set
            {
                if (_newItem != value)
                {
                    _newItem = value;
                    OnPropertyChanged(() => NewItem);
                }
            }
        }

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    // NewItem is updated and notified before SelectedItem's own notification, so
                    // SelectedItem listeners already see the new NewItem.
                    NewItem = value;
                    OnPropertyChanged(() => SelectedItem);
                }
            }
        }

        public ButtonCommand AddCommand { get; }

        public ButtonCommand RemoveCommand  { get; }

        public SelectorElementSettingViewModel(ISelectorViewModel selectorViewModel, bool isSingle = true, bool isMultiVertical = false) : base(selectorViewModel)
        {
            _selectorViewModel = selectorViewModel;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();

            // A copy of the selector's items, so edits here reach the selector only through the
            // Items assignment in OnAdd and OnRemove.
            Items = new ObservableCollection<string>(selectorViewModel.Items);
            AddCommand = new ButtonCommand(OnAdd, "Add");
            RemoveCommand = new ButtonCommand(OnRemove, "Remove");
            
            // Assigned through the properties, so a value other than the false defaults raises a
            // change notification during construction.
            IsSingle = isSingle;
            IsMultiVertical = isMultiVertical; 
            ShowDisplayStyle = selectorViewModel.ShowDisplayStyle;
        }

        private void OnRemove(object obj)
        {
            if (obj is string item)
            {
                if (Items.Contains(item))
                {
                    _items.Remove(item);
                    // The selector receives a fresh list snapshot rather than the observable
                    // collection itself.
                    _selectorViewModel.Items = Items.ToList();
                }
            }
        }

        protected virtual void OnAdd(object obj)
        {
            // Pattern matching rejects null and non-string parameters, and empty strings are
            // skipped too; whitespace-only strings pass.
            if (!(obj is string item) || string.IsNullOrEmpty(item)) return;
            // Contains uses default string equality, which is case-sensitive: with "A" present,
            // "a" is still added.
            if (Items.Contains(item))
            {
                _uiManager.ShowHintMessage("ItemExisted");
                return;
            }
            _items.Add(item);
            _selectorViewModel.Items = Items.ToList();
        }
    }
}
