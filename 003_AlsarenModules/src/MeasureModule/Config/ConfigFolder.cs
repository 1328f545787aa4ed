/*
 * Presents one MeasureFolder as two lists of ConfigTopItem: every available item, and the ordered
 * working subset stored as a semicolon-separated name list in the folder's WorkingItemsParam.
 * Initialize builds both lists from that parameter. AddWorkingItem, RemoveWorkingItem and MoveItem
 * edit the parameter string alongside the lists, while DefaultItem writes its name into
 * DefaultItemParam. Change events from both lists are re-raised with the folder as sender. A
 * static constructor fills the shared ConfigCategories once, from a product setting.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigFolder : INamedObject<string>
    {
        /// <summary>
        /// Source of the name, the item metas and the two parameters that hold the working items
        /// and the default item; edits here are written back into those parameters.
        /// </summary>
        private readonly MeasureFolder _folder;
        public EventHandler<CollectionChangedArgs<ConfigTopItem>> ItemsChanged;
        public EventHandler<CollectionChangedArgs<ConfigTopItem>> WorkingItemsChanged;
        public event EventHandler<ItemIndexChangedEventArgs> ItemMoved;
        public EventHandler DefaultItemChanged;
        
        private readonly NamedList<ConfigTopItem> _items;
        private readonly NamedList<ConfigTopItem> _workingitems;
        /// <summary>
        /// Kept apart from DefaultItemParam, so it can hold an item or null even when the folder
        /// has no such parameter.
        /// </summary>
        private ConfigTopItem _defaultItem;
        #region Properties (5) 

        public string Name
        {
            get { return _folder.Name; }
        }

        public ConfigTopItem DefaultItem
        {
            get
            {

                return _defaultItem;
            }
            // The field always takes the new value. The parameter is written and
            // DefaultItemChanged raised only when DefaultItemParam exists and the new value is
            // non-null, so assigning null clears the field silently.
            set
            {
                if (_defaultItem != value)
                {
                    _defaultItem = value;
                    if ( _folder.DefaultItemParam != null && _defaultItem!=null)
                    {
                        _folder.DefaultItemParam.Value = _defaultItem.Name;
                        var temp = DefaultItemChanged;
                        if (temp != null)
                        {
                            temp(this, EventArgs.Empty);
                        }
                        
                    }
                }
            }
        }

        //settings: unsequenced ones; workingsettings: sequenced ones
        public INamedList<ConfigTopItem> Items
        {
            get { return _items; }
        }
        public INamedList<ConfigTopItem> WorkingItems
        {
            get { return _workingitems; }
        }

        public static INamedList<ConfigCategory> ConfigCategories
        {
            get;private set;
        }
       
        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initialize runs before any outside code can attach to the public event fields, so the
        /// first fill reaches no folder subscribers.
        /// </summary>
        public ConfigFolder(MeasureFolder folder)
        {
            _folder = folder;
            _items = new NamedList<ConfigTopItem>(OnItemsChanged);
            _workingitems = new NamedList<ConfigTopItem>(OnWorkingItemsChanged);
            Initialize();
        }
        #endregion Constructors 
        /// <summary>
        /// Runs once before the type is first used, so ConfigCategories reflects the setting read
        /// at that moment.
        /// </summary>
        static ConfigFolder()
        {
            InitilizeCategories();
        }
        #region Methods (8) 

        /// <summary>
        /// Rebuilds both lists from the current parameters, discarding the existing ConfigTopItem
        /// instances; clearing and refilling happen inside the LockOnCollectionChanged scopes of
        /// both lists. The default item becomes a new instance, so when the parameter names an item
        /// the DefaultItem setter runs its write-and-notify path again.
        /// </summary>
        public bool Reload()
        {
            using (_workingitems.LockOnCollectionChanged())
            {
                _workingitems.Clear();
                using (_items.LockOnCollectionChanged())
                {
                    _items.Clear();
                    Initialize();
                }
            }
            return true;
        }
        /// <summary>
        /// Example: with WorkingItemsParam "B;A" and item metas A, B, C, WorkingItems becomes [B,
        /// A] and Items becomes [B, A, C]. Working items come first in Items in parameter order,
        /// followed by the rest in meta order. Parameter names with no matching meta are dropped,
        /// and null metas are skipped.
        /// </summary>
        private void Initialize()
        {
            IList<ConfigTopItem> availableworkings=new List<ConfigTopItem>();
            IList<ConfigTopItem> availableothers=new List<ConfigTopItem>();
            IList<string> workingItems=new List<string>();
            if (_folder.WorkingItemsParam != null)
            {
                // The order of this array, not the meta order, decides the order of working items
                // below.
                workingItems = _folder.WorkingItemsParam.Value.Split(';');
            }
            foreach (ItemMeta itemMeta in _folder.AvailableItemMetas)
            {
                if (itemMeta != null)
                {
                    var item = new ConfigTopItem(itemMeta);
                    if (workingItems.Contains(item.Name))
                    {
                        availableworkings.Add(item);
                    }
                    else
                    {
                        availableothers.Add(item);
                    }
                }
            }

            IList<ConfigTopItem> toadd=new List<ConfigTopItem>();
            foreach (var workingItem in workingItems)
            {
                var item = availableworkings.FirstOrDefault(x => x.Name == workingItem);
                if (item != null)
                {
                    toadd.Add(item);
                }
            }
            _workingitems.AddRange(toadd);
            _items.AddRange(toadd);
            _items.AddRange(availableothers);
            // A stored default name that matches no item sets DefaultItem to null.
            if (_folder.DefaultItemParam != null && !string.IsNullOrEmpty(_folder.DefaultItemParam.Value))
            {
                DefaultItem = _items.TryGetItem(_folder.DefaultItemParam.Value);
            }
        }
        public void AddWorkingItem(string itemId)
        {
            // Looked up among all items, not only working ones; an id that matches no item does
            // nothing.
            var configSettingItem = _items.TryGetItem(itemId);
            if (configSettingItem != null)
            {
                // Appends to both the list and the parameter; an item already working is ignored.
                // On an empty parameter the result is the name alone, e.g. "A".
                if (!_workingitems.Contains(configSettingItem))
                {
                    _workingitems.Add(configSettingItem);
                    if (_folder.WorkingItemsParam !=null)
                    {
                        if (string.IsNullOrEmpty(_folder.WorkingItemsParam.Value))
                        {
                            _folder.WorkingItemsParam.Value = configSettingItem.Name;
                        }
                        else
                        {
                            _folder.WorkingItemsParam.Value += ";" + configSettingItem.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: parameter "A;B;C" with B removed is rebuilt as "A;C;" and trimmed to "A;C".
        /// Every entry equal to the name is dropped, and the parameter is written only when its
        /// text changed.
        /// </summary>
        public void RemoveWorkingItem(string itemId)
        {
            var configSettingItem = _workingitems.TryGetItem(itemId);
            if (configSettingItem != null)
            {

                _workingitems.Remove(configSettingItem);
                // A removed default passes to the first remaining working item. When none remain
                // the setter receives null, and DefaultItemParam keeps the old name.
                if (configSettingItem == _defaultItem)
                {
                    DefaultItem = _workingitems.FirstOrDefault();
                }
                string[] workingItems = _folder.WorkingItemsParam != null ? _folder.WorkingItemsParam.Value.Split(';') : new string[0];
                string value=string.Empty;
                foreach (string s in workingItems)
                {
                    if (s!=configSettingItem.Name)
                    {
                        value += s+";";
                    }
                }
                value = value.TrimEnd(';');
                if (_folder.WorkingItemsParam != null && value!=_folder.WorkingItemsParam.Value)
                {
                    _folder.WorkingItemsParam.Value = value;
                }


            }

        }

        /// <summary>
        /// Reorders the names in WorkingItemsParam only; the WorkingItems list itself is not moved
        /// here, and ItemMoved subscribers receive the moved name and both indices. The call does
        /// nothing unless the parameter is non-empty and both indices are below the count of
        /// working items and the count of names in the parameter.
        /// </summary>
        public void MoveItem(int oldIndex, int newIndex)
        {
            if (_workingitems.Count> oldIndex && _workingitems.Count >newIndex && _folder.WorkingItemsParam !=null&& !string.IsNullOrEmpty(_folder.WorkingItemsParam.Value))
            {
                string[] workingItems = _folder.WorkingItemsParam.Value.Split(';');
                var workingitems=new ObservableCollection<string>(workingItems);
                if (workingitems.Count > oldIndex && workingitems.Count > newIndex)
                {

                    var selectedImName = workingitems[oldIndex];

                    workingitems.Move(oldIndex, newIndex);

                    // Example: "A;B;C" with oldIndex 2 and newIndex 0 becomes "C;A;B".
                    var workingImnames = workingitems.Aggregate(string.Empty,
                                                           (current, item) => current + item + ";");
                    workingImnames = workingImnames.TrimEnd(';');
                    _folder.WorkingItemsParam.Value = workingImnames;


                    if (ItemMoved != null)
                    {
                        ItemMoved(this, new ItemIndexChangedEventArgs(selectedImName, oldIndex, newIndex));
                    }

                    if (workingitems.Count > 0)
                    {
                        // The default follows the first working name whenever a move touches index
                        // 0; in the example above the default becomes C.
                        if (newIndex == 0 || oldIndex == 0)
                        {
                            DefaultItem = _items.FirstOrDefault( x=>x.Name == workingitems.First());
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Re-raises list changes with the folder as sender; the list's own sender argument is not
        /// passed on.
        /// </summary>
        private void OnItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            if (ItemsChanged != null)
            {
                ItemsChanged(this, e);
            }
        }

        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            if (WorkingItemsChanged != null)
            {
                WorkingItemsChanged(this, e);
            }
        }

        /// <summary>
        /// Reads ApplicableSceneMode with a default of 0. Mode 0 gives Common, ABD, CARD, GYN, OB
        /// and VAS. Mode 1 replaces OB with REPRO and gives GYN the description OVARY. For any
        /// other value ConfigCategories is not assigned and stays null.
        /// </summary>
        private static void InitilizeCategories()
        {

            int scenemode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode",
                                                                 0);
            //no scene mode
            if (scenemode == 0)
            {
                var categories = new NamedList<ConfigCategory>();
                categories.Add(new ConfigCategory("Common"));
                categories.Add(new ConfigCategory("ABD"));
                categories.Add(new ConfigCategory("CARD"));
                categories.Add(new ConfigCategory("GYN"));
                categories.Add(new ConfigCategory("OB"));
                categories.Add(new ConfigCategory("VAS"));
                ConfigCategories = categories;

            }
            else if (scenemode == 1)
            {
                var categories = new NamedList<ConfigCategory>();
                categories.Add(new ConfigCategory("Common"));
                categories.Add(new ConfigCategory("ABD"));
                categories.Add(new ConfigCategory("CARD"));
                categories.Add(new ConfigCategory("GYN", "OVARY"));
                categories.Add(new ConfigCategory("REPRO"));
                categories.Add(new ConfigCategory("VAS"));
                
                ConfigCategories = categories;
            }
        }
        #endregion Methods 
    }
}
