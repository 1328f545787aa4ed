/*
 * Loads and caches layered measurement configuration from XML: a root item definition,
 * per-category and per-application definitions under the measure folder, and factory-default and
 * user-defined application files from directories the measure service supplies. The constructor
 * reads configuration flags and records non-reserved predefined probe applications, then runs
 * CacheGlobalSections and CacheAppSections. CacheAppSections fills _cachedAppSections one priority
 * level at a time and, partway through, loads or builds the item-to-category map and stamps each
 * root item with its categories. LoadAppSection parses XML top-down into a tree of
 * MeasureMetaSection nodes, and CreateMeasureMetaSectionNode turns such a tree back into XML
 * elements.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule.Applications;

#endregion

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    /// <summary>
    /// Measure app module, contains items, picks and calculation settings
    /// </summary>
    partial class MeasureAppMetas
    {
        #region Field

        /// <summary>
        /// Built lazily on the first CacheAppSections call, with one ItemMeta per base type filled
        /// from the matching entry in _baseTypeSections. Types whose meta cannot be built are
        /// logged and left out, so this dictionary may lack a key that the sections dictionary has.
        /// </summary>
        Dictionary<BaseType, ItemMeta> _baseTypeMetas;
        /// <summary>
        /// Sections returned by MeasureTypes.CreateBaseTypeMetas, from which _baseTypeMetas is
        /// derived at Root priority.
        /// </summary>
        Dictionary<BaseType, MeasureMetaSection> _baseTypeSections;

        /// <summary>
        /// Supplies the default root application when Items.xml is absent from the measure folder.
        /// </summary>
        readonly ItemsConfiguration _itemsConfiguration = new ItemsConfiguration();
        public List<MeasureApplication> _cachedApplications = new List<MeasureApplication>();
        /// <summary>
        /// Holds one MeasureAppSections per priority level, and each level is filled only once
        /// because CacheAppSections checks ContainsKey first. Keys within a level are "Root", a
        /// category folder name, an application folder name, or a "probe~app" or
        /// "category~probe~app" key for the factory and user levels.
        /// </summary>
        readonly Dictionary<DefinitionPriorityEnum, MeasureAppSections> _cachedAppSections = new Dictionary<DefinitionPriorityEnum, MeasureAppSections>();
		readonly Dictionary<string, IList<ItemMeta>> _cachedBaseFolders = new Dictionary<string, IList<ItemMeta>>();
        /// <summary>
        /// item categories, grouped by measure mode
        /// </summary>
        MeasureMetaSection _mapItemsToApplications;

        private readonly string FileExt = ".xml";
        /// <summary>
        /// Base name of the item-to-category map file, combined with FileExt directly under the
        /// measure folder.
        /// </summary>
        private readonly string ItemCateotyFile = "ItemCateoty";
        /// <summary>
        /// Base name of the definition file looked for at the root, in each category folder and in
        /// each application folder.
        /// </summary>
        private readonly string PredefinedFile = "Items";
        /// <summary>
        /// Filled as category, probe and application id, so category "C", probe "P" and app "A"
        /// give "C~P~A", the same text as a three-part file base name.
        /// </summary>
        private readonly string ProbeAppKeyFormat = "{0}~{1}~{2}";
        /// <summary>
        /// Key and category for the root application section; TransferConfigCategory maps it to
        /// "Root", which CategoriesOfItem later strips from category lists.
        /// </summary>
        private readonly string RootApp = "Root";
        /// <summary>
        /// Filled as probe, then application id, so the file "P~A.xml" gives the key "P~A".
        /// </summary>
        private readonly string UserDefinedAppKey = "{0}~{1}";
        private readonly string GlobalSettingsFile = "GlobalSettings";
        private readonly string GlobalSettingName = "GlobalSettings";

        /// <summary>
        /// Keyed by application Id; reserved applications are excluded, and a later application
        /// with the same Id overwrites an earlier one.
        /// </summary>
        readonly Dictionary<string, ApplicationInfo> _predefinedProbeApplications = new Dictionary<string, ApplicationInfo>();
        readonly Dictionary<DefinitionPriorityEnum, MeasureMetaSection> _globalSettings = new Dictionary<DefinitionPriorityEnum, MeasureMetaSection>();

		/// <summary>
		/// Lookup from configuration category names to the app categories used in item category
		/// lists, built on first use by TransferConfigCategory.
		/// </summary>
		Dictionary<string, string> _mapCategories;
        /// <summary>
        /// Must be assigned before CacheAppSections runs, because the factory-default and
        /// user-defined levels ask it for their directories, and CategoriesOfItem returns empty
        /// while it is null.
        /// </summary>
        private readonly IMeasureService _measureServiceImpl ;
        private string _rootPath;
        /// <summary>
        /// Probe names from the space-separated "HighFrequencyProbes" setting, or an empty array
        /// when the setting is empty.
        /// </summary>
        private readonly string[] _highFrequencyProbes;

        /// <summary>
        /// Separator between ids in a folder's working-items attribute and between category names
        /// in an item's categories attribute.
        /// </summary>
        public const char StringSplitChar = ';';

        #endregion

        #region Construction

        public MeasureAppMetas(IMeasureService measureService, IProbeManager probeManager)
        {
            // Only the text "true", in any letter case, turns caching on; any other value,
            // including the default "false", leaves it off.
            _isCacheMeasureApplication = string.Equals(
                ResourceManager.GetValue<string>("FactoryDebug", "CacheMeasureApplication", "false"),
                "true", StringComparison.OrdinalIgnoreCase);

            _highFrequencyProbes = new string[] {};
            var probes = ResourceManager.AppSettings("Probes", "HighFrequencyProbes", "");
            if (!string.IsNullOrEmpty(probes))
            {
                // RemoveEmptyEntries keeps runs of spaces from producing empty probe names, so "A
                // B" yields exactly two entries.
                _highFrequencyProbes = probes.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            }

            // The configured measure folder is resolved against the service root, and every
            // Items.xml file and ItemCateoty.xml are looked up beneath this path.
            _rootPath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "MeasureFolder", @"..\etc\measure"));
			_measureServiceImpl = measureService;
            // Flattens every category's predefined applications into one dictionary keyed by Id.
            foreach (var category in probeManager.PreDefinedApplications)
            {
                foreach (var application in category.Applications)
                {
                    if (!application.IsReserved)
                    {
                        _predefinedProbeApplications[application.Id] = application;
                    }
                }
            }

            CacheGlobalSections(_rootPath);

            // CacheAppSections also creates Items.xml and ItemCateoty.xml when they are missing,
            // so constructing this class can write files to the measure folder.
            CacheAppSections(_rootPath);
        }

        #endregion

        /// <summary>
        /// Set once in the constructor from the FactoryDebug configuration and exposed read-only
        /// through IsCacheMeasureApplication.
        /// </summary>
        private readonly bool _isCacheMeasureApplication;
        public bool IsCacheMeasureApplication
        {
            get
            {
                return _isCacheMeasureApplication;
            }
        }

        #region Private
        /// <summary>
        /// Cache app sections
        /// 1. root app config
        /// 2. built-in app config
        /// 3. user app config
        /// </summary>
        /// <param name="rootPath"></param>
        void CacheAppSections(string rootPath)
        {
            // Without an existing measure folder nothing is cached, not even the base type metas,
            // so _cachedAppSections stays empty and later lookups by priority find no entries.
            if (String.IsNullOrEmpty(rootPath) || !System.IO.Directory.Exists(rootPath))
            {
                return;
            }

            // The null check means the base type metas are built only on the first call.
            if (_baseTypeMetas == null)
            {
                _baseTypeSections = MeasureTypes.CreateBaseTypeMetas();
                _baseTypeMetas = new Dictionary<BaseType, ItemMeta>();
                foreach (var typeSection in _baseTypeSections)
                {
                    ItemMeta itemMeta = null;
                    // UpdateItemMeta receives a null meta and is expected to create it from the
                    // section at Root priority; a null result is logged and left out rather than
                    // added.
                    UpdateItemMeta(ref itemMeta, typeSection.Value, DefinitionPriorityEnum.Root);

                    if (itemMeta != null)
                    {
                        _baseTypeMetas.Add(typeSection.Key, itemMeta);
                    }
                    else
                    {
                        Logger.WriteLineError("Failed create base type item meta:{0}", typeSection.Key.Id);
                    }
                }
            }

            // Levels load in the order Root, GlobalCategory, GlobalApp, FactoryDefault,
            // UserDefined, and each is skipped if it is already cached.
            var priority = DefinitionPriorityEnum.Root;
            if (!_cachedAppSections.ContainsKey(priority))
            {
                var sectionCache = new MeasureAppSections();

                var definatePath = Path.Combine(rootPath, PredefinedFile) + FileExt;
                if (File.Exists(definatePath))
                {
                    using (var fileStream = new FileStream(definatePath, FileMode.Open, FileAccess.Read))
                    {
                        // The root application is stored under the key "Root", with "Root" as its
                        // category.
                        sectionCache[RootApp] = LoadAppSection(fileStream, RootApp, RootApp);
                    }
                }
                else
                {
                    // With no Items.xml yet, the default root application is built and written so
                    // that the next start loads it from disk.
                    var rootSection = _itemsConfiguration.CreateRootApplication();
                    try
                    {
                        // FileMode.Create creates or truncates the file, and WriteThrough asks the
                        // OS to write it straight through its cache to disk.
                        using (var fs = new FileStream(definatePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536/*64K buffer*/, FileOptions.WriteThrough))
                        {
                            SaveMeasureMetaSection(rootSection, fs);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed write is only logged, and the in-memory default still becomes
                        // the root section for this run.
                        Logger.WriteLineError("SaveMeasureMetaSection save error {0}", e.Message);
                    }
                    
                    sectionCache[RootApp] = rootSection;
                }

                // The level is cached even when the write failed, so a later call does not retry
                // it.
                _cachedAppSections[priority] = sectionCache;
            }

            // Category level: each direct subfolder of the measure folder that holds an Items.xml
            // becomes one entry, keyed and categorised by the folder name; subfolders without that
            // file are skipped.
            priority = DefinitionPriorityEnum.GlobalCategory;
            if (!_cachedAppSections.ContainsKey(priority))
            {
                var sectionCache = new MeasureAppSections();
                if (Directory.Exists(rootPath))
                {
                    var dirInfo = new DirectoryInfo(rootPath);
                    foreach (var category in dirInfo.GetDirectories())
                    {
                        var categoryName = category.Name;

                        var definatePath = Path.Combine(category.FullName, PredefinedFile) + FileExt;
                        if (File.Exists(definatePath))
                        {
                            using (var fileStream = new FileStream(definatePath, FileMode.Open, FileAccess.Read))
                            {
                                sectionCache[categoryName] = LoadAppSection(
                                    fileStream, categoryName, categoryName);
                            }
                        }
                    }
                }

                // An empty level is still cached when nothing was found, so later calls skip it as
                // well.
                _cachedAppSections[priority] = sectionCache;
            }

            // Application level: each folder two deep, category/app/Items.xml, is keyed by the
            // application folder name alone, so when two categories contain an application folder
            // of the same name only the one enumerated last remains.
            priority = DefinitionPriorityEnum.GlobalApp;
            if (!_cachedAppSections.ContainsKey(priority))
            {
                var sectionCache = new MeasureAppSections();
                if (Directory.Exists(rootPath))
                {
                    var dirInfo = new DirectoryInfo(rootPath);
                    foreach (var category in dirInfo.GetDirectories())
                    {
                        var categoryName = category.Name;
                        foreach (var app in category.GetDirectories())
                        {
                            var appId = app.Name;

                            var definatePath = Path.Combine(app.FullName, PredefinedFile) + FileExt;
                            if (File.Exists(definatePath))
                            {
                                using (var fileStream = new FileStream(definatePath, FileMode.Open, FileAccess.Read))
                                {
                                    sectionCache[appId] = LoadAppSection(
                                        fileStream, appId, categoryName);
                                }
                            }
                        }
                    }
                }

                _cachedAppSections[priority] = sectionCache;
            }

            // Runs after the first three levels are cached and before the factory and user levels,
            // so a freshly built category map covers only Root, GlobalCategory and GlobalApp
            // definitions. It also reads the Root level, which is cached by this point.
            StatisticMeasureItemCategories();

            priority = DefinitionPriorityEnum.FactoryDefault;
            if (!_cachedAppSections.ContainsKey(priority))
            {
                var sectionCache = new MeasureAppSections();
                // GetPath(true) gives the factory-default directory, and only *.xml files directly
                // inside it are read.
                var productDirectory = _measureServiceImpl.GetPath(true);
                if (Directory.Exists(productDirectory))
                {
                    var dirInfo = new DirectoryInfo(productDirectory);
                    
                    foreach (var file in dirInfo.GetFiles("*.xml"))
                    {
                        // The base file name is split on '~': two parts are read as probe and
                        // application, and three as category, probe and application. For example,
                        // "C~P~A.xml" gives the key "C~P~A". Any other count leaves probe and
                        // application empty, so the file is skipped.
                        var fileBaseNames = Path.GetFileNameWithoutExtension(file.Name).Split('~');
                        string appId = string.Empty;
                        string category = string.Empty;
                        string probe = string.Empty;

                        string sectionKey = string.Empty;
                        if (fileBaseNames.Length == 2)
                        {
                            probe = fileBaseNames[0];
                            appId = fileBaseNames[1];
                            sectionKey = string.Format(UserDefinedAppKey, probe, appId);
                        }
                        else if (fileBaseNames.Length == 3)
                        {
                            category = fileBaseNames[0];
                            probe = fileBaseNames[1];
                            appId = fileBaseNames[2];
                            sectionKey = string.Format(ProbeAppKeyFormat, category, probe, appId);
                        }

                        // Also skips names with an empty part, such as "~A.xml". A later file with
                        // the same key overwrites an earlier one.
                        if (string.IsNullOrEmpty(probe) || string.IsNullOrEmpty(appId))
                        {
                            continue;
                        }
                        using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                        {
                            sectionCache[sectionKey] = LoadAppSection(fileStream, appId, probe, category);
                        }
                    }
                }
                _cachedAppSections[priority] = sectionCache;
            }

            // Uses the same file-name parsing as the factory level, applied to the user directory
            // from GetPath(false); user entries go into their own level rather than being merged
            // into the factory one.
            priority = DefinitionPriorityEnum.UserDefined;
            if (!_cachedAppSections.ContainsKey(priority))
            {
                var sectionCache = new MeasureAppSections();
                var userDirectory = _measureServiceImpl.GetPath(false);
                if (Directory.Exists(userDirectory))
                {
                    var dirInfo = new DirectoryInfo(userDirectory);

                    foreach (var file in dirInfo.GetFiles("*.xml"))
                    {
                        var fileBaseNames = Path.GetFileNameWithoutExtension(file.Name).Split('~');
                        string appId = string.Empty;
                        string category = string.Empty;
                        string probe = string.Empty;

                        string sectionKey = string.Empty;
                        if (fileBaseNames.Length == 2)
                        {
                            probe = fileBaseNames[0];
                            appId = fileBaseNames[1];
                            sectionKey = string.Format(UserDefinedAppKey, probe, appId);
                        }
                        else if (fileBaseNames.Length == 3)
                        {
                            category = fileBaseNames[0];
                            probe = fileBaseNames[1];
                            appId = fileBaseNames[2];
                            sectionKey = string.Format(ProbeAppKeyFormat, category, probe, appId);
                        }

                        if (string.IsNullOrEmpty(probe) || string.IsNullOrEmpty(appId))
                        {
                            continue;
                        }
                        using (var fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                        {
                            sectionCache[sectionKey] = LoadAppSection(fileStream, appId, probe, category);
                        }
                    }
                }

                _cachedAppSections[priority] = sectionCache;
            }
        }

        /// <summary>
        /// statistic measure item categories
        /// load ItemCateoty.xml. create it if not exist
        /// </summary>

        void StatisticMeasureItemCategories()
        {
            // ItemCateoty.xml in the measure folder holds the item-to-category map; when it exists
            // it is loaded as stored and nothing is rebuilt.
            var itemCategoryFile = Path.Combine(_rootPath, ItemCateotyFile) + FileExt;
            if (File.Exists(itemCategoryFile))
            {
                using (var fileStream = new FileStream(itemCategoryFile, FileMode.Open, FileAccess.Read))
                {
                    // Loaded like an application file under the id "Items" with an empty category;
                    // its mode children hold the per-item entries that CategoriesOfItem matches by
                    // id attribute.
                    _mapItemsToApplications = LoadAppSection(fileStream, "Items", string.Empty);
                }
            }
            else
            {
                // With no map file, the map is built by walking every cached level, application,
                // mode and folder, and recording for each item the app categories that use it.
                _mapItemsToApplications = new MeasureMetaSection("Items", MeasureSectionType.Application);
                foreach (var priority in _cachedAppSections)
                {
                    // Here category is an application section, app is a mode section and folder is
                    // a folder section, so the mode name and the application name are passed on.
                    foreach (var category in priority.Value.Values)
                    {
                        foreach (var app in category)
                        {
                            foreach (var folder in app)
                            {
                                try
                                {
                                    UpdateWokingItemSections(ref _mapItemsToApplications, priority.Key,
                                        folder, app.Name, category.Name);
                                }
                                catch (Exception e)
                                {
                                    // A failure in one folder is logged, and the walk continues
                                    // with the next folder.
                                    Logger.WriteLineError("UpdateWokingItemSections error: {0}", e.Message);
                                }
                            }
                        }
                    }
                }
            }

            // Each item of the root application gets its categories attribute from the map.
            // CategoriesOfItem also writes the normalised list back into the map entry, so the map
            // saved below holds the normalised values.
            foreach (var category in _cachedAppSections[DefinitionPriorityEnum.Root].Values)
            {
                foreach (var app in category)
                {
                    foreach (var folder in app)
                    {
                        foreach (var item in folder)
                        {
                            item.Attributes[MeasureParam.CategoriesKey] = CategoriesOfItem(
                                item.Name, app.Name);
                        }
                    }
                }
            }

            // The map is written only when it was built in this call, after the normalisation
            // above, together with a version attribute.
            if (!File.Exists(itemCategoryFile))
            {
                using (var fs = new FileStream(itemCategoryFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536/*64K buffer*/, FileOptions.WriteThrough))
                {
                    _mapItemsToApplications.Attributes["Version"] = "1.0.0.1";
                    SaveMeasureMetaSection(_mapItemsToApplications, fs);
                }
            }
        }

        /// <summary>
        /// find out where an item belong to
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="modeType"></param>
        /// <returns></returns>
        string CategoriesOfItem(string itemId, string modeType)
        {
            // Returns empty when the map or the measure service is missing, or when the mode or
            // the item has no map entry; otherwise it returns the normalised list, which is also
            // written back into the map entry.
            var categories = string.Empty;
            if (_mapItemsToApplications != null && _measureServiceImpl != null)
            {
                var modeSection = _mapItemsToApplications.FirstOrDefault(
                    x => x.Attributes[MeasureParam.IdKey] == modeType);
                if (modeSection != null)
                {
                    var folderSection = modeSection.FirstOrDefault(
                        x => x.Attributes[MeasureParam.IdKey] == itemId);
                    if (folderSection != null)
                    {
                        if (folderSection.Attributes.TryGetValue(MeasureParam.CategoriesKey, out categories))
                        {
                            // Items from the root application carry "Root" first, as in
                            // "Root;ABD;CARD", and removing "Root;" leaves "ABD;CARD".
                            categories = categories.Replace("Root;", string.Empty);
                            // The listed combinations, an empty list and a lone "Root" all
                            // collapse to "Common". For example, an item used in Root, ABD, CARD,
                            // GYN, OB and VAS yields "Root;ABD;CARD;GYN;OB;VAS", which becomes
                            // "ABD;CARD;GYN;OB;VAS" and then "Common", while "ABD;CARD" matches
                            // none of them and is kept as is.
                            if (categories == "ABD;CARD;GYN;OB;VAS" || categories == "ABD;GYN;OB;VAS" ||
                                categories == "ABD;CARD;GYN;REPRO;VAS" || categories == "ABD;GYN;REPRO;VAS" ||
                                categories == "ABD;CARD;GYN;REPRO" || string.IsNullOrEmpty(categories) ||
                                categories == "Root")
                            {
                                categories = "Common";
                            }
                        }
                        else
                        {
							// An entry with no categories attribute is logged and treated as
							// "Common".
							Logger.WriteLineError("CategoriesOfItem error: {0} does not belong any application.", itemId);
                            categories = "Common";
                        }

                        folderSection.Attributes[MeasureParam.CategoriesKey] = categories;
                    }
                }
            }

            return categories;
        }

        /// <summary>
        /// build mode-item section
        /// </summary>
        /// <param name="items"></param>
        /// <param name="priorityEnum"></param>
        /// <param name="folerSection"></param>
        /// <param name="mode"></param>
        /// <param name="appId"></param>
        bool UpdateWokingItemSections(ref MeasureMetaSection items, DefinitionPriorityEnum priorityEnum,
            MeasureMetaSection folerSection, string mode, string appId)
        {
            // Returns false only for a null folder; otherwise it updates the map and returns true.
            if (folerSection == null)
            {
                return false;
            }

            // Mode entries are matched by their id attribute and created on first sight, so each
            // mode appears once in the map.
            var modeSection = items.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == mode);
            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(mode, MeasureSectionType.MeasureMode);
                modeSection.Attributes[MeasureParam.IdKey] = mode;
                items.Add(modeSection);
            }

            // The application name is first mapped to an app category, and a name missing from the
            // table gives an empty category.
            var category = TransferConfigCategory(appId);
            // Root definitions list their items as child sections of type Item, so those children
            // are read directly.
            if (priorityEnum == DefinitionPriorityEnum.Root)
            {
                var existItems = folerSection.Where(x => x.SectionType == MeasureSectionType.Item);
                foreach (var item in existItems)
                {
                    var id = item.Name;

                    UpdateModeSectionForItemCategory(ref modeSection, id, category);
                }
            }
            else
            {
                // The other levels name their items in the working-items attribute as a
                // ';'-separated id list, so a folder without that attribute, or with an empty
                // value, adds nothing.
                var workingItems = string.Empty;
                if (folerSection.Attributes.TryGetValue(MeasureParam.WorkingItemsKey, out workingItems))
                {
                    if (!string.IsNullOrEmpty(workingItems))
                    {
                        var items1 = workingItems.Split(StringSplitChar);
                        foreach (var id in items1)
                        {
                            UpdateModeSectionForItemCategory(ref modeSection, id, category);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds categoryId to the item's entry under modeSection, creating the entry when it is
        /// missing. The category is appended only when the current list does not already contain it
        /// as a substring: "Root" then "ABD" gives "Root;ABD", and a second "ABD" leaves it
        /// unchanged. An existing entry with an empty list becomes ";X".
        /// </summary>
        void UpdateModeSectionForItemCategory(ref MeasureMetaSection modeSection, string itemId, string categoryId)
        {
	        // For an empty mode section the search is skipped, and the final block creates the
	        // entry; otherwise a matching entry is updated, or a new one with the id and this
	        // single category is added.
	        if (modeSection.Count > 0)
	        {
		        var itemSectoin = modeSection.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == itemId);
		        if (itemSectoin != null)
		        {
			        if (string.IsNullOrEmpty(itemSectoin.Attributes[MeasureParam.CategoriesKey]) ||
					    !itemSectoin.Attributes[MeasureParam.CategoriesKey].Contains(categoryId))
					{
						itemSectoin.Attributes[MeasureParam.CategoriesKey] += ";" + categoryId;
					}
			        return;
		        }

		        var  itemSectoinNew = new MeasureMetaSection(itemId, MeasureSectionType.Item);
		        itemSectoinNew.Attributes[MeasureParam.IdKey] = itemId;
		        itemSectoinNew.Attributes[MeasureParam.CategoriesKey] = categoryId;
		        modeSection.Add(itemSectoinNew);
				return;
			}

			{
				var	itemSectoin = new MeasureMetaSection(itemId, MeasureSectionType.Item);
				itemSectoin.Attributes[MeasureParam.IdKey] = itemId;
				itemSectoin.Attributes[MeasureParam.CategoriesKey] = categoryId;
				modeSection.Add(itemSectoin);
			}
        }

		/// <summary>
		/// transfer configuration category to app category
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		string TransferConfigCategory(string category)
		{
			// Null or empty names map to empty, as do names that are not in the table.
			if (string.IsNullOrEmpty(category))
			{
				return string.Empty;
			}

			// The table is built on first use and reused afterwards.
			if (_mapCategories == null || _mapCategories.Count <= 0)
			{
				_mapCategories = new Dictionary<string, string>
				{
					{ "Root", "Root" },
					{ "ABD", "ABD" },
					{ "Abdo", "ABD" },
					{ "Abdo Diff", "ABD" },
					{ "Kidney", "ABD" },
					{ "PED", "ABD" },
					{ "Neo Head", "ABD" },
					{ "Ped Hip", "ABD" },
					{ "UR", "ABD" },
					{ "Bladder", "ABD" },
					{ "Prostate", "ABD" },
					{ "CARD", "CARD" },
					{ "GYN", "GYN" },
					{ "Follicle", "GYN" },
					{ "Uterus", "GYN" },
					{ "OB", "OB" },
					{ "OB Early", "OB" },
					{ "OB Late", "OB" },
					{ "OB Mid", "OB" },
					{ "Fetal Heart", "CARD" },
					{ "VAS", "VAS" },
					{ "Carotid", "VAS" },
					{ "TCD", "VAS" },
					{ "SMP", "VAS" },
					{ "MuscSkel", "VAS" },
					{ "Testicle", "VAS" },
					{ "Thyroid", "VAS" }
				};

				// When ApplicableSceneMode is 1, "OB" is remapped to "REPRO" and further names are
				// added that map onto REPRO, GYN, VAS, CARD and ABD. The setting is read only when
				// the table is built, so a later change does not affect this instance.
				if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0) == 1)
				{
					_mapCategories["OB"] = "REPRO";
					_mapCategories.Add("REPRO", "REPRO");
					_mapCategories.Add("REPROCANINE", "REPRO");
					_mapCategories.Add("REPROFELINE", "REPRO");
					_mapCategories.Add("OVARY", "GYN");
					_mapCategories.Add("TENDONVET", "VAS");
					_mapCategories.Add("SMPCANINE", "VAS");
					_mapCategories.Add("SMPFELINE", "VAS");
					_mapCategories.Add("CARDVET", "CARD");
					_mapCategories.Add("CARDCANINE", "CARD");
					_mapCategories.Add("CARDFELINE", "CARD");
					_mapCategories.Add("ABDVET", "ABD");
					_mapCategories.Add("ABDCANINE", "ABD");
					_mapCategories.Add("ABDFELINE", "ABD");
					_mapCategories.Add("ReproBovine", "REPRO");
					_mapCategories.Add("ReproBigCanine", "REPRO");
					_mapCategories.Add("ReproNormalCanine", "REPRO");
					_mapCategories.Add("ReproSmallCanine", "REPRO");
					_mapCategories.Add("ReproEquine", "REPRO");
					_mapCategories.Add("ReproBigFeline", "REPRO");
					_mapCategories.Add("ReproNormalFeline", "REPRO");
					_mapCategories.Add("ReproSmallFeline", "REPRO");
					_mapCategories.Add("ReproOvine", "REPRO");
					_mapCategories.Add("ReproSwine", "REPRO");
					_mapCategories.Add("AbdBovine", "ABD");
					_mapCategories.Add("AbdBigCanine", "ABD");
					_mapCategories.Add("AbdNormalCanine", "ABD");
					_mapCategories.Add("AbdSmallCanine", "ABD");
					_mapCategories.Add("AbdEquine", "ABD");
					_mapCategories.Add("AbdBigFeline", "ABD");
					_mapCategories.Add("AbdNormalFeline", "ABD");
					_mapCategories.Add("AbdSmallFeline", "ABD");
					_mapCategories.Add("AbdOvine", "ABD");
					_mapCategories.Add("AbdSwine", "ABD");
					_mapCategories.Add("CardBovine", "CARD");
					_mapCategories.Add("CardBigCanine", "CARD");
					_mapCategories.Add("CardNormalCanine", "CARD");
					_mapCategories.Add("CardSmallCanine", "CARD");
					_mapCategories.Add("CardEquine", "CARD");
					_mapCategories.Add("CardBigFeline", "CARD");
					_mapCategories.Add("CardNormalFeline", "CARD");
					_mapCategories.Add("CardSmallFeline", "CARD");
					_mapCategories.Add("CardOvine", "CARD");
					_mapCategories.Add("CardSwine", "CARD");
				}
			}

			// Lookups are exact and case-sensitive: "Abdo Diff" gives "ABD", but "abdo diff" gives
			// empty.
			if (_mapCategories.ContainsKey(category))
			{
				return _mapCategories[category];
			}

			return string.Empty;
		}


        #endregion

        #region application section cache



        /// <summary>
        /// load appSection from xml use regular way
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="appId"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        MeasureMetaSection LoadAppSection(Stream stream, string appId, string category, string probe = "")
        {
            // Copies the root element's attributes onto the section, reads each child element with
            // a non-empty id as a mode, then stores the category and probe arguments as
            // attributes. Any exception is logged and the section built so far is returned,
            // possibly without those two attributes, so callers always receive a non-null section.
            var section = new MeasureMetaSection(appId, MeasureSectionType.Application);

            try
            {
                using (var reader = new StreamReader(stream))
                {
                    XmlDocument doc = new XmlDocument();
                    // Clearing the resolver stops the parser from fetching external resources,
                    // such as DTDs or entities, that the file refers to.
                    doc.XmlResolver = null;
                    doc.Load(reader);

                    XmlElement node = doc.DocumentElement;
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        section.Attributes[attr.Name] = attr.Value;
                    }

                    // Children that fail the id check, or that the section already contains, are
                    // dropped.
                    foreach (XmlElement modeNode in node.ChildNodes)
                    {
                        MeasureMetaSection modeSection = null;
                        if (LoadMeasureModeSection(modeNode, ref modeSection) && modeSection != null
                            && !section.Contains(modeSection))
                        {
                            section.Add(modeSection);
                        }
                    }

                    // These are set after the file's own attributes, so they override any
                    // attributes of the same name on the root element.
                    section.Attributes[MeasureMetaSection.AppCategoryKey] = category;
                    section.Attributes[MeasureMetaSection.AppProbeKey] = probe;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("App {1} Failed load application section: {0}", e.Message, appId);
            }

            return section;
        }

        /// <summary>
        /// load measure mode section from xml node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool LoadMeasureModeSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            // Reads one mode element by copying its attributes and reading each child element as a
            // folder; it returns false only for a null element or a missing id.
            if (node == null)
            {
                return false;
            }

            var modeName = node.GetAttribute(MeasureParam.IdKey);
            if (string.IsNullOrEmpty(modeName))
            {
                return false;
            }

            // A non-null section passed in would have this element merged into it; the callers
            // here pass null, so a new section is created.
            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(modeName, MeasureSectionType.MeasureMode);
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                modeSection.Attributes[attr.Name] = attr.Value;
            }

            foreach (XmlElement childNode in node.ChildNodes)
            {
                MeasureMetaSection childSection = null;
                if (LoadFolderSection(childNode, ref childSection) && childSection != null
                    && !modeSection.Contains(childSection))
                {
                    modeSection.Add(childSection);
                }
            }

            return true;
        }

        /// <summary>
        /// load folder section from xml no 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="modeSection"></param>
        /// <returns></returns>
        bool LoadFolderSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            // Follows the same pattern one level down: a folder with a non-empty id whose child
            // elements are read as items.
            if (node == null)
            {
                return false;
            }

            var name = node.GetAttribute(MeasureParam.IdKey);
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(name, MeasureSectionType.Folder);
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                modeSection.Attributes[attr.Name] = attr.Value;
            }

            foreach (XmlElement childNode in node.ChildNodes)
            {
                MeasureMetaSection childSection = null;
                if (LoadMeasureItemSection(childNode, ref childSection, MeasureSectionType.Item) && childSection != null
                   && !modeSection.Contains(childSection))
                {
                    modeSection.Add(childSection);
                }
            }

            return true;
        }

        /// <summary>
        /// load measure item section from node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="metaSection"></param>
        /// <returns></returns>
        bool LoadMeasureItemSection(XmlElement node, ref MeasureMetaSection metaSection, MeasureSectionType sectionType = MeasureSectionType.Item)
        {
            // Items with an empty id, or the id "EFW", are skipped together with everything nested
            // inside them.
            if (node == null)
            {
                return false;
            }

            var name = node.GetAttribute(MeasureParam.IdKey);
            if (string.IsNullOrEmpty(name) || name == "EFW")
            {
                return false;
            }

            if (metaSection == null)
            {
                metaSection = new MeasureMetaSection(name, sectionType);
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                metaSection.Attributes[attr.Name] = attr.Value;
            }

            // Only "Calculator" children and nested "Item" children are read, with nested items
            // recursing through this method; other element names are ignored.
            foreach (XmlElement childNode in node.ChildNodes)
            {
                MeasureMetaSection childSection = null;
                if (childNode.Name == "Calculator")
                {
                    if (LoadCalculatorSection(childNode, ref childSection) && childSection != null
                        && !metaSection.Contains(childSection))
                    {
                        metaSection.Add(childSection);
                    }

                }
                else if (childNode.Name == "Item")
                {
                    if (LoadMeasureItemSection(childNode, ref childSection, MeasureSectionType.Item)
                        && childSection != null && !metaSection.Contains(childSection))
                    {
                        metaSection.Add(childSection);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// load calculator section from xml node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="calculatorSection"></param>
        /// <returns></returns>
        bool LoadCalculatorSection(XmlElement node, ref MeasureMetaSection calculatorSection)
        {
            // Calculator sections are always named "Calculator", and only a null element returns
            // false.
            if (node == null)
            {
                return false;
            }

            if (calculatorSection == null)
            {
                calculatorSection = new MeasureMetaSection("Calculator",
                    MeasureSectionType.Calculator);
            }

            foreach (XmlAttribute attr in node.Attributes)
            {
                calculatorSection.Attributes[attr.Name] = attr.Value;
            }

            // Only "OutPut" and "Processor" children with a non-empty id are kept, each as a leaf
            // carrying its attributes; other children are ignored.
            foreach (XmlElement child in node.ChildNodes)
            {
                if (child.Name == "OutPut")
                {
                    var id = child.GetAttribute(MeasureParam.IdKey);
                    if (!string.IsNullOrEmpty(id))
                    {
                        var output = new MeasureMetaSection(id, MeasureSectionType.OutPut);
                        foreach (XmlAttribute attr in child.Attributes)
                        {
                            output.Attributes[attr.Name] = attr.Value;
                        }

                        if (!calculatorSection.Contains(output))
                        {
                            calculatorSection.Add(output);
                        }

                    }
                }
                else if (child.Name == "Processor")
                {
                    var id = child.GetAttribute(MeasureParam.IdKey);
                    if (!string.IsNullOrEmpty(id))
                    {
                        var processor = new MeasureMetaSection(id, MeasureSectionType.Processor);
                        foreach (XmlAttribute attr in child.Attributes)
                        {
                            processor.Attributes[attr.Name] = attr.Value;
                        }

                        if (!calculatorSection.Contains(processor))
                        {
                            calculatorSection.Add(processor);
                        }
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Serialises a section tree recursively: the element name comes from the section type, and
        /// the id attribute comes from the section name except for calculators, followed by all
        /// stored attributes and then the children. Loaded sections keep their id among their
        /// attributes, and XmlAttributeCollection.Append replaces an attribute of the same name, so
        /// the id appears once with the stored value.
        /// </summary>
        private XmlElement CreateMeasureMetaSectionNode(MeasureMetaSection section, XmlDocument xmlDocument)
        {
            var newNode = xmlDocument.CreateElement(section.SectionType.ConverterToString());

            if (section.SectionType != MeasureSectionType.Calculator)
            {
                var idAttr = xmlDocument.CreateAttribute(MeasureParam.IdKey);
                idAttr.Value = section.Name;
                newNode.Attributes.Append(idAttr);
            }

            foreach (var attribute in section.Attributes)
            {
                var attr = xmlDocument.CreateAttribute(attribute.Key);
                attr.Value = attribute.Value;
                newNode.Attributes.Append(attr);
            }

            foreach (var child in section)
            {
                newNode.AppendChild(CreateMeasureMetaSectionNode(child, xmlDocument));
            }

            return newNode;
        }        
    }
}
