/*
 * Builds, merges and saves the measurement metadata tree: nested MeasureMetaSection objects for
 * the application, its modes, folders, items, calculators and outputs. CreateRootApplication
 * assembles the default root. The UpdateItemMetaSection family walks an ItemMeta tree, copies
 * dirty parameters into matching sections, and attaches a new child section only when something
 * was written into it. Global unit settings live in _globalSettings, a cache keyed by priority.
 * CacheGlobalSections fills it from XML files, and SaveGlobalSettings writes it back at
 * UserDefined level, or at FactoryDefault level in preset mode. UpdateBaseFolderMeta applies the
 * cached layers onto base item metas in a fixed sequence, and ReloadByGlobalSettingsChanged resets
 * units for the probe, reloads every cached mode, reapplies the probe unit as a default and saves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;
using Alsaren.Modules.MeasureModule.Applications;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            /// <summary>
            /// Returns a new root section with a Version attribute and seven MeasureMode sections:
            /// Tissue, Flow, TissueTM, Doppler, Undefined, Tissue3D and EI. Each mode holds the
            /// folder built by its own factory method and names GeneralFolderKey as both its
            /// working and its default folder key.
            /// </summary>
            public MeasureMetaSection CreateRootApplication()
            {
                MeasureMetaSection application = new MeasureMetaSection("Root", MeasureSectionType.Application)
                {
                    Attributes =
                    {
                        {"Version", "1.0.0.1"} 
                    }
                };

                // The modeSection variable is reassigned for each mode only after the previous
                // instance has been added to application, so every mode keeps its own section
                // object.
                MeasureMetaSection modeSection = new MeasureMetaSection("Tissue", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateTissueDefaultFolder());

                // Both keys hold GeneralFolderKey, the same folder name that UpdateBaseFolderMeta
                // looks up inside a mode of the global settings.
                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("Flow", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateFlowDefaultFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("TissueTM", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateTissueTMDefualtFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("Doppler", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateDopplerDefualtFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("Undefined", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateUnDefinedDefualtFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("Tissue3D", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateTissue3DDefualtFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                modeSection = new MeasureMetaSection("EI", MeasureSectionType.MeasureMode);
                modeSection.Add(CreateEIDefualtFolder());

                modeSection.Attributes[MeasureParam.WorkingFoldersKey] = GeneralFolderKey;
                modeSection.Attributes[MeasureParam.DefaultFolderKey] = GeneralFolderKey;

                application.Add(modeSection);

                return application;
            }
        }

        /// <summary>
        /// Name of the folder used inside global-settings mode sections. UpdateGlobalModeSection
        /// creates a folder with this name when a mode has no child yet, and UpdateBaseFolderMeta
        /// reads only the folder with this name.
        /// </summary>
        internal static readonly string GeneralFolderKey = "General";

        /// <summary>
        /// Copies changes from itemMeta into itemSection recursively and returns true if anything
        /// was written. Calculator values and child items go through sub-sections that are looked
        /// up first and attached only when their own update reports a change, so untouched parts of
        /// the tree never gain empty sections. A null itemMeta yields false and changes nothing.
        /// </summary>
        private bool UpdateItemMetaSection(MeasureMetaSection itemSection, ItemMeta itemMeta, MeasureMetaSection methodCalSection = null)
        {
            bool isUpdated = false;

            if (itemMeta == null)
            {
                return false;
            }

            // Item arguments are written whenever they are dirty, without comparing them against a
            // parent section, unlike the calculator and output arguments handled further down.
            foreach (MeasureParam meta in itemMeta.Args)
            {
                if (meta.Dirty)
                {
                    itemSection.Attributes[meta.Name] = meta.Value;
                    isUpdated = true;
                }
            }

            MeasureMetaSection calSection = null;

            if (itemMeta.Calculator != null)
            {
                // The calculator section is found by its type, not by name. A newly built one
                // stays detached and is attached below only if UpdateCalculatorMetaSection wrote
                // into it.
                calSection = itemSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator) ??
                    new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);

                if (UpdateCalculatorMetaSection(calSection, itemMeta.Calculator, methodCalSection))
                {
                    if (!itemSection.Contains(calSection))
                    {
                        itemSection.Add(calSection);
                    }

                    isUpdated = true;
                }
            }

            // For a multi-method item the children receive this item's calculator section, so they
            // store calculator and output values only where these differ from the parent's. For
            // other items, or when this item has no calculator, null is passed and children store
            // every dirty value.
            MeasureMetaSection childParentCalSection = itemMeta.BaseType.IsMultiMethod ? calSection : null;

            foreach (ItemMeta childItemMeta in itemMeta.ChildItems)
            {
                // Child sections are matched by name. A new child section is kept only if the
                // recursive call wrote something into it or into one of its descendants.
                MeasureMetaSection childItemSection = itemSection.FirstOrDefault(x => x.Name == childItemMeta.Name) ??
                    new MeasureMetaSection(childItemMeta.Name, MeasureSectionType.Item);

                if (UpdateItemMetaSection(childItemSection, childItemMeta, childParentCalSection))
                {
                    if (!itemSection.Contains(childItemSection))
                    {
                        itemSection.Add(childItemSection);
                    }

                    isUpdated = true;
                }
            }

            return isUpdated;
        }


        /// <summary>
        /// Writes the calculator's dirty arguments and dirty outputs into calSection and returns
        /// true if any value was stored. parentCalSection, when given, is the calculator section of
        /// a multi-method parent and works as a filter: a value equal to the parent's stored value
        /// is skipped.
        /// </summary>
        private bool UpdateCalculatorMetaSection(MeasureMetaSection calSection, CalculatorMeta calculatorMeta, MeasureMetaSection parentCalSection = null)
        {
            bool isUpdated = false;

            foreach (MeasureParam param in calculatorMeta.Args)
            {
                if (param.Dirty)
                {
                    string value;

                    // A value is stored when there is no parent section, when the parent lacks
                    // this attribute, or when the parent's text differs by ordinal comparison. For
                    // example, a parent attribute X=2 and a dirty param X=2 write nothing, while a
                    // dirty X=3 is written.
                    if (parentCalSection == null || !parentCalSection.Attributes.TryGetValue(param.Name, out value) ||
                        !string.Equals(value, param.Value))
                    {
                        calSection.Attributes[param.Name] = param.Value;
                        isUpdated = true;
                    }
                }
            }

            // Outputs are visited only when the list is non-empty. Each output is processed only
            // when it is marked dirty as a whole, and then its arguments are filtered one by one.
            if (calculatorMeta.AvailableOutputs.Count > 0)
            {
                foreach (OutputItemMeta outputItemMeta in calculatorMeta.AvailableOutputs)
                {
                    if (outputItemMeta.Dirty)
                    {
                        MeasureMetaSection parentOutputItemSection = null;

                        if (parentCalSection != null)
                        {
                            // The parent's output section with the same name, if there is one, is
                            // passed down so the output's arguments are filtered against it in the
                            // same way.
                            parentOutputItemSection = parentCalSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);                           
                        }

                        // A new output section is attached only when UpdateOutoutItemMetaSection
                        // reports that it wrote a value.
                        MeasureMetaSection outputItemSection = calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name) ??
                        new MeasureMetaSection(outputItemMeta.Name, MeasureSectionType.OutPut);

                        if (UpdateOutoutItemMetaSection(outputItemSection, outputItemMeta, parentOutputItemSection))
                        {
                            if (!calSection.Contains(outputItemSection))
                            {
                                calSection.Add(outputItemSection);
                            }

                            isUpdated = true;
                        }

                    }
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Writes dirty output arguments into outputItemSection, except the unit argument, and
        /// returns true if one was stored. A null output meta or a null Args list writes nothing
        /// and yields false.
        /// </summary>
        private bool UpdateOutoutItemMetaSection(MeasureMetaSection outputItemSection, 
            OutputItemMeta outputItemMeta, 
            MeasureMetaSection parentOutputItemSection = null)
        {
            bool isUpdated = false;

            if (outputItemMeta != null && outputItemMeta.Args != null)
            {
                foreach (MeasureParam param in outputItemMeta.Args)
                {
                    // Units are left out of this path. UpdateGlobalCalculatorSection stores them
                    // into the global settings instead.
                    if (param.Dirty && param.Name != MeasureParam.UnitKey)
                    {
                        string value;

                        // This is the same parent filter as in UpdateCalculatorMetaSection: a
                        // value equal to the attribute in the parent output section is not
                        // repeated in the child.
                        if (parentOutputItemSection == null || !parentOutputItemSection.Attributes.TryGetValue(param.Name, out value) ||
                            !string.Equals(value, param.Value))
                        {
                            outputItemSection.Attributes[param.Name] = param.Value;
                            isUpdated = true;
                        }

                    }
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Copies one named parameter into a plain attribute dictionary when the parameter exists,
        /// is dirty and differs from the current entry, and returns true only if the dictionary
        /// changed. A key missing from sourceParams, or a parameter that is not dirty, leaves
        /// targetAttributes untouched.
        /// </summary>
        private static bool UpdateArgToAttribute(INamedList<MeasureParam> sourceParams,
            System.Collections.Generic.Dictionary<string, string> targetAttributes,
            string key)
        {
            bool isUpdated = false;

            MeasureParam param = sourceParams.TryGetItem(key);

            if (param != null && param.Dirty)
            {
                string value;

                // A missing attribute counts as different, so a dirty parameter is always added
                // the first time it is seen.
                if (!targetAttributes.TryGetValue(key, out value) || !string.Equals(value, param.Value))
                {
                    targetAttributes[key] = param.Value;
                    isUpdated = true;
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Loads the global-settings files into _globalSettings for three priorities: GlobalApp
        /// from rootPath, FactoryDefault from the service's factory path and UserDefined from its
        /// user path. A priority that is already cached is not reloaded. A missing file caches
        /// nothing, so a later call tries that priority again.
        /// </summary>
        private void CacheGlobalSections(string rootPath)
        {
            // An empty or missing rootPath returns before any priority is looked at, so the
            // factory and user files are not loaded in that call either.
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath))
                return;
            DefinitionPriorityEnum priority = DefinitionPriorityEnum.GlobalApp;

            if (!_globalSettings.ContainsKey(priority))
            {
                // The extension is appended after Path.Combine, so the file inside rootPath is
                // named GlobalSettingsFile followed by FileExt.
                string filePath = Path.Combine(rootPath, GlobalSettingsFile) + FileExt;
                MeasureMetaSection s = LoadGlobalSettingSection(filePath);
                if (s != null)
                {
                    _globalSettings[priority] = s;
                }
            }

            priority = DefinitionPriorityEnum.FactoryDefault;

            if (!_globalSettings.ContainsKey(priority))
            {
                // GetPath(true) gives the folder used for FactoryDefault and GetPath(false) gives
                // the folder for UserDefined. SaveGlobalSettings chooses between the same two
                // folders when writing.
                string rootFolder = _measureServiceImpl.GetPath(true);

                if (Directory.Exists(rootFolder))
                {
                    string filePath = Path.Combine(rootFolder, GlobalSettingsFile) + FileExt;
                    MeasureMetaSection s = LoadGlobalSettingSection(filePath);
                    if (s != null)
                    {
                        _globalSettings[priority] = s;
                    }
                }
            }

            priority = DefinitionPriorityEnum.UserDefined;

            if (!_globalSettings.ContainsKey(priority))
            {
                string rootFolder = _measureServiceImpl.GetPath(false);

                if (Directory.Exists(rootFolder))
                {
                    string filePath = Path.Combine(rootFolder, GlobalSettingsFile) + FileExt;
                    MeasureMetaSection s = LoadGlobalSettingSection(filePath);
                    if (s != null)
                    {
                        _globalSettings[priority] = s;
                    }
                }
            }
        }

        /// <summary>
        /// Parses one global-settings XML file into an Application section named GlobalSettingName,
        /// or returns null if the file does not exist. The expected layout is root, then mode
        /// elements, then folder elements, then item elements. Modes and folders are named by their
        /// IdKey attribute, and all their XML attributes are copied as section attributes.
        /// </summary>
        private MeasureMetaSection LoadGlobalSettingSection(string fileName)
        {
            if (File.Exists(fileName))
            {
                // Only the parsing is inside the try below, so an exception raised while opening
                // the file leaves this method.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    MeasureMetaSection s = new MeasureMetaSection(GlobalSettingName, MeasureSectionType.Application);
                    
                    try
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver set, external entities and DTD references in the
                            // file are not fetched while the document loads.
                            doc.XmlResolver = null;
                            doc.Load(sr);
                            XmlElement root = doc.DocumentElement;

                            // Root attributes, such as the Version written by SaveGlobalSettings,
                            // are kept on the returned section.
                            foreach (XmlAttribute attribute in root.Attributes)
                            {
                                s.Attributes[attribute.Name] = attribute.Value;
                            }

                            foreach (XmlElement modeElem in root.ChildNodes)
                            {
                                MeasureMetaSection modeSection = null;
                                string modeName = modeElem.GetAttribute(MeasureParam.IdKey);

                                // A mode element without an IdKey attribute, or with an empty one,
                                // is skipped together with all of its folders.
                                if (!string.IsNullOrEmpty(modeName))
                                {
                                    modeSection = new MeasureMetaSection(modeName, MeasureSectionType.MeasureMode);
                                    foreach (XmlAttribute attribute in modeElem.Attributes)
                                    {
                                        modeSection.Attributes[attribute.Name] = attribute.Value;
                                    }

                                    foreach (XmlElement folderElem in modeElem.ChildNodes)
                                    {
                                        string folderName = folderElem.GetAttribute(MeasureParam.IdKey);

                                        // Folders without an IdKey are skipped in the same way,
                                        // and their items are dropped with them.
                                        if (!string.IsNullOrEmpty(folderName))
                                        {
                                            MeasureMetaSection folder = new MeasureMetaSection(folderName, MeasureSectionType.Folder);
                                            foreach (XmlAttribute attribute in folderElem.Attributes)
                                            {
                                                folder.Attributes[attribute.Name] = attribute.Value;
                                            }

                                            foreach (XmlElement itemElem in folderElem.ChildNodes)
                                            {
                                                MeasureMetaSection mItem = null;
                                                MeasureSectionType sectionType = MeasureSectionType.Item;

                                                // Item parsing is delegated to
                                                // LoadMeasureItemSection, which fills mItem through
                                                // the ref argument. An item is added only when the
                                                // call returns true, mItem is not null and the
                                                // folder does not already contain it.
                                                if (LoadMeasureItemSection(itemElem, ref mItem, sectionType))
                                                {
                                                    if (mItem != null && !folder.Contains(mItem))
                                                    {
                                                        folder.Add(mItem);
                                                    }
                                                }
                                            }

                                            if (!modeSection.Contains(folder))
                                            {
                                                modeSection.Add(folder);
                                            }
                                        }
                                    }

                                    if (!s.Contains(modeSection))
                                    {
                                        s.Add(modeSection);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On a parse error the message is logged and the sections read so far are
                        // still returned below, so callers get a partial tree rather than null.
                        Logger.WriteLineError("Failed load Global Setting Section: {0}", ex.Message);
                    }

                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the unit overrides held in _cachedBaseFolders into the global-settings tree for
        /// the active priority and saves it, returning true only when a section changed. The active
        /// priority is UserDefined, or FactoryDefault when the system parameter ParamsPresetMode is
        /// a BoolParameter set to true.
        /// </summary>
        private bool SaveGlobalSettings()
        {
            ISystemSettingManager systemSettingMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
            BoolParameter paramsPresetMode = systemSettingMgr.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;

            DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined;

            if (paramsPresetMode != null && paramsPresetMode.Value)
            {
                priority = DefinitionPriorityEnum.FactoryDefault;
            }

            // The cached section is taken by reference, so the edits below change the cached tree
            // directly. When nothing is cached for this priority, a new root is built.
            MeasureMetaSection rootSection = null;
            _globalSettings.TryGetValue(priority, out rootSection);
            if (rootSection == null)
                rootSection = new MeasureMetaSection(GlobalSettingName, MeasureSectionType.Application);

            bool isUpdated = false;

            foreach (KeyValuePair<string, IList<ItemMeta>> pair in _cachedBaseFolders)
            {
                // Only keys that GetModeTypeForUnit maps to themselves get a mode section, and
                // that section is named after the key.
                string globalSettingModeType = MeasureModeTypes.GetModeTypeForUnit(pair.Key);

                if (globalSettingModeType != pair.Key) // top level set to global setting
                {
                    continue;
                }

                MeasureMetaSection modeSection = rootSection.FirstOrDefault(ms => ms.Name == globalSettingModeType) ??
                    new MeasureMetaSection(globalSettingModeType, MeasureSectionType.MeasureMode);

                if (pair.Value != null && UpdateGlobalModeSection(modeSection, pair.Value, priority))
                {
                    // A mode left empty by the update is removed, so overrides that were cleared
                    // do not leave empty mode elements in the file.
                    if (modeSection.Count == 0)
                    {
                        rootSection.Remove(modeSection);
                    }
                    else if (!rootSection.Contains(modeSection))
                    {
                        rootSection.Add(modeSection);
                    }

                    isUpdated = true;
                }
            }

            if (isUpdated)
            {
                // A newly built root enters the cache only here, after at least one change, so a
                // save with no changes leaves the cache as it was.
                if (!_globalSettings.ContainsKey(priority))
                    _globalSettings[priority] = rootSection;
                    
                // The Version attribute is rewritten on every save in which something changed.
                rootSection.Attributes["Version"] = "1.0.0.1";

                // The target folder follows the priority: the factory path for FactoryDefault and
                // the user path otherwise, matching the folders that CacheGlobalSections reads.
                string rootFolder = _measureServiceImpl.GetPath(priority == DefinitionPriorityEnum.FactoryDefault);
                string filePath = Path.Combine(rootFolder, GlobalSettingsFile) + FileExt;

                // An empty root means every override was removed, so the file is deleted instead
                // of written. A failed delete is only logged, and the method still returns true.
                if (rootSection.Count == 0)
                {
                    // Delete application settings file if not any modified section
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch(Exception ex)
                        {
                            Logger.WriteLineError("Failed delete measure global setting file:{0}. ex:{1}", filePath, ex);
                        }
                    }
                }
                else
                {
                    // The folder is created on demand because the factory or user path may not
                    // exist before the first save.
                    if (!Directory.Exists(rootFolder))
                    {
                        Directory.CreateDirectory(rootFolder);
                    }

                    // Save setting into file
                    using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 64 * 1024, FileOptions.WriteThrough))
                    {
                        // FileMode.Create truncates any existing file, and WriteThrough sends the
                        // writes through to disk without intermediate caching, so the file holds
                        // exactly the current tree once the stream closes.
                        SaveMeasureMetaSection(rootSection, fs);
                    }
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Applies the unit overrides of the given top-level item metas to one mode section, adding
        /// or removing item sections as their content appears or disappears, and returns true if
        /// anything changed. The folder is taken as the first child of modeSection, whatever its
        /// name. A mode with no child gets a new folder named GeneralFolderKey.
        /// </summary>
        private bool UpdateGlobalModeSection(MeasureMetaSection modeSection, IList<ItemMeta> itemMetas, DefinitionPriorityEnum priority)
        {
            bool isUpdated = false;

            MeasureMetaSection generalFolder = modeSection.FirstOrDefault() ??
                    new MeasureMetaSection(GeneralFolderKey, MeasureSectionType.Folder);

            foreach (ItemMeta itemMeta in itemMetas)
            {
                MeasureMetaSection itemSection = generalFolder.FirstOrDefault(x => x.Name == itemMeta.Name) ??
                    new MeasureMetaSection(itemMeta.Name, MeasureSectionType.Item);
                
                if (UpdateGlobalItemSection(itemSection, itemMeta, priority))
                {
                    // An item section left with no children after the update is dropped, so an
                    // override that matches the lower level again leaves no empty element.
                    if (itemSection.Count == 0)
                    {
                        generalFolder.Remove(itemSection);
                    }
                    else if (!generalFolder.Contains(itemSection))
                    {
                        generalFolder.Add(itemSection);
                    }

                    isUpdated = true;
                }
            }

            // An empty folder is removed from the mode. A new folder is attached only when some
            // item in it changed.
            if (generalFolder.Count == 0)
            {
                modeSection.Remove(generalFolder);
            }
            else if (isUpdated && !modeSection.Contains(generalFolder))
            {
                modeSection.Add(generalFolder);
            }

            return isUpdated;
        }
      
        /// <summary>
        /// Recursive counterpart of UpdateItemMetaSection for global settings. Only calculator
        /// output units are stored, item arguments are ignored, and sections that end up empty are
        /// removed from their parent. methodCalSection is the calculator section of a multi-method
        /// parent and is used to skip units equal to the parent's.
        /// </summary>
        private bool UpdateGlobalItemSection(MeasureMetaSection itemSection, ItemMeta itemMeta, DefinitionPriorityEnum priority, 
            MeasureMetaSection methodCalSection = null)
        {
            bool isUpdated = false;

            MeasureMetaSection calSection = null;

            if (itemMeta.Calculator != null)
            {
                calSection = itemSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator) ??
                    new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);

                if (UpdateGlobalCalculatorSection(calSection, itemMeta.Calculator, priority, methodCalSection))
                {
                    // The calculator section is detached when its last output override was
                    // cleared, so the saved file holds only real overrides.
                    if (calSection.Count == 0)
                    {
                        itemSection.Remove(calSection);
                    }
                    else if (!itemSection.Contains(calSection))
                    {
                        itemSection.Add(calSection);
                    }

                    isUpdated = true;
                }
            }

            // For multi-method items the children compare their units against this calculator
            // section. It stays null when the item has no calculator, and the children then store
            // every changed unit.
            MeasureMetaSection childParentCalSection = itemMeta.BaseType.IsMultiMethod ? calSection : null;

            foreach (ItemMeta childItemMeta in itemMeta.ChildItems)
            {
                MeasureMetaSection childItemSection = itemSection.FirstOrDefault(x => x.Name == childItemMeta.Name) ??
                    new MeasureMetaSection(childItemMeta.Name, MeasureSectionType.Item);

                if (UpdateGlobalItemSection(childItemSection, childItemMeta, priority, childParentCalSection))
                {
                    if (childItemSection.Count == 0)
                    {
                        itemSection.Remove(childItemSection);
                    }
                    else if (!itemSection.Contains(childItemSection))
                    {
                        itemSection.Add(childItemSection);
                    }

                    isUpdated = true;
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Stores or clears the unit override of each available output in calSection and returns
        /// true when an output was added, changed or cleared. Outputs whose unit parameter is
        /// missing or not dirty are skipped.
        /// </summary>
        private bool UpdateGlobalCalculatorSection(MeasureMetaSection calSection, CalculatorMeta calculatorMeta,
            DefinitionPriorityEnum priority, MeasureMetaSection methodCalSection = null)
        {
            bool isUpdated = false;

            // A null calculator, a null outputs list or an empty one leaves calSection untouched
            // and returns false.
            if (calculatorMeta != null && calculatorMeta.AvailableOutputs != null && calculatorMeta.AvailableOutputs.Count > 0)
            {
                foreach (OutputItemMeta outputItemMeta in calculatorMeta.AvailableOutputs)
                {
                    MeasureParam param = outputItemMeta.Args.TryGetItem(MeasureParam.UnitKey);
                    if (param == null || !param.Dirty)
                        continue;

                    string previousValue;
                    DefinitionPriorityEnum itemPriority;

                    // When the unit was set at the level being saved and
                    // TryGetPreviousPriorityValue yields a value equal to the current one, the
                    // override is redundant. The output section with that name is then removed
                    // from calSection, along with any other attributes it holds, and the call
                    // reports an update even when no such section existed.
                    if (param.Priority == priority &&
                        param.TryGetPreviousPriorityValue(priority, out itemPriority, out previousValue) && param.Value == previousValue) // value not change
                    {
                        isUpdated = true;

                        MeasureMetaSection paramSection = calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);

                        if (calSection.Contains(paramSection))
                        {
                            calSection.Remove(paramSection);
                        }
                    }
                    else
                    {
                        string value;

                        // A child of a multi-method item only stores a unit that differs from the
                        // one on the parent method calculator, so the child keeps inheriting the
                        // parent value. When the parent calculator has no output section of the
                        // same name, the unit is stored.
                        MeasureMetaSection parentOutputSection = methodCalSection == null ? null :
                            methodCalSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);

                        if (parentOutputSection == null || !parentOutputSection.Attributes.TryGetValue(param.Name, out value) ||
                            !string.Equals(value, param.Value))
                        {
                            isUpdated = true;

                            // The output section is created on demand and is attached only after
                            // its unit attribute has been set.
                            MeasureMetaSection paramSection = calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name) ??
                                new MeasureMetaSection(outputItemMeta.Name, MeasureSectionType.OutPut);

                            paramSection.Attributes[param.Name] = param.Value;

                            if (!calSection.Contains(paramSection))
                            {
                                calSection.Add(paramSection);
                            }
                        }
                    }
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Applies the cached global-settings layers to the base item metas of one mode in a fixed
        /// sequence: Root, then the probe-dependent length unit, then GlobalApp, FactoryDefault and
        /// finally UserDefined. Each layer passes its own priority to the parameters it touches,
        /// and layers with no cached section are skipped.
        /// </summary>
        private void UpdateBaseFolderMeta(NamedList<ItemMeta> itemMetas, string modeType, string probeName)
        {
            MeasureMetaSection globalSettingsSection = null;

            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.Root, out globalSettingsSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSettingsSection, DefinitionPriorityEnum.Root);
            }
           
            // update measure length according to probe
            UpdateBaseItemMetaUnitFromGlobalSettings(itemMetas, probeName);

            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.GlobalApp, out globalSettingsSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSettingsSection, DefinitionPriorityEnum.GlobalApp);
            }

            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.FactoryDefault, out globalSettingsSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSettingsSection, DefinitionPriorityEnum.FactoryDefault);
            }

            ISystemSettingManager systemSettingMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
            BoolParameter paramsPresetMode = systemSettingMgr.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;

            // When ParamsPresetMode is on, the user layer is not applied. This matches
            // SaveGlobalSettings, which writes to FactoryDefault in that mode.
            if (paramsPresetMode == null || !paramsPresetMode.Value)
            {
                if (_globalSettings.TryGetValue(DefinitionPriorityEnum.UserDefined, out globalSettingsSection))
                {
                    UpdateBaseFolderMeta(itemMetas, modeType, globalSettingsSection, DefinitionPriorityEnum.UserDefined);
                }
            }
        }

        /// <summary>
        /// Applies one cached layer. The mode is mapped through GetModeTypeForUnit to its top-level
        /// mode name, and only the folder named GeneralFolderKey inside that mode is read. Item
        /// sections whose name has no matching entry in itemMetas are ignored, and so is a layer
        /// with no such mode or folder.
        /// </summary>
        private void UpdateBaseFolderMeta(NamedList<ItemMeta> itemMetas, string modeType, MeasureMetaSection globalSection, 
            DefinitionPriorityEnum priority)
        {
            string globalModeType = MeasureModeTypes.GetModeTypeForUnit(modeType);

            MeasureMetaSection modeSection = globalSection.FirstOrDefault(x => x.Name == globalModeType);

            if (modeSection == null)
            {
                return ;
            }

            MeasureMetaSection generalFolder = modeSection.FirstOrDefault(x => x.Name == GeneralFolderKey);

            if (generalFolder == null)
            {
                return;
            }

            foreach (MeasureMetaSection itemSection in generalFolder)
            {
                ItemMeta itemMeta = itemMetas.TryGetItem(itemSection.Name);

                if (itemMeta != null)
                {
                    UpdateBaseItemMeta(itemMeta, itemSection, priority);
                }
            }
        }

        /// <summary>
        /// Pushes one layer's stored units into an item meta tree. A child item section recurses
        /// into the child meta with the same name. Each output section with a unit attribute
        /// becomes the default of the matching output's unit parameter at the given priority.
        /// Sections of other types, and sections with no matching meta, are ignored.
        /// </summary>
        private void UpdateBaseItemMeta(ItemMeta itemMeta, MeasureMetaSection itemSection, DefinitionPriorityEnum priority)
        {
            foreach (MeasureMetaSection section in itemSection)
            {
                if (section.SectionType == MeasureSectionType.Item)
                {
                    ItemMeta childItemMeta = itemMeta.ChildItems.TryGetItem(section.Name);

                    if (childItemMeta != null)
                    {
                        UpdateBaseItemMeta(childItemMeta, section, priority);
                    }
                }
                else if (section.SectionType == MeasureSectionType.Calculator)
                {
                    CalculatorMeta calculatorMeta = itemMeta.Calculator;

                    if (calculatorMeta != null)
                    {
	                    foreach (MeasureMetaSection s in section)
	                    {
	                        string unit;
	
	                        if (s.SectionType == MeasureSectionType.OutPut && s.Attributes.TryGetValue(MeasureParam.UnitKey, out unit))
	                        {
	                            OutputItemMeta item = calculatorMeta.AvailableOutputs.TryGetItem(s.Name);
	
	                            if (item != null)
	                            {
	                                MeasureParam param = item.Args.TryGetItem(MeasureParam.UnitKey);
	
	                                if (param != null)
	                                {
	                                    param.UpdateDefaultValue(unit, priority, isPriorityMode: false); 
	                                }
	                            }
	                        }
	                    }
	                }
                }
            }

            // For multi-method items, each output unit of the parent calculator is then copied
            // through UpdateArg to the child output with the same name, carrying the parent's
            // priority. This runs after every section of this item has been applied, so it copies
            // the parent's values as this layer left them.
            if (itemMeta.BaseType.IsMultiMethod)
            {
                foreach (ItemMeta childMeta in itemMeta.ChildItems)
                {
                    CalculatorMeta childCalculatorMeta = childMeta.Calculator;

                    foreach (OutputItemMeta meta in itemMeta.Calculator.AvailableOutputs)
                    {
                        OutputItemMeta childItemMeta = childCalculatorMeta.AvailableOutputs.TryGetItem(meta.Name);

                        MeasureParam param = meta.Args.TryGetItem(MeasureParam.UnitKey);

                        if (childItemMeta != null && param != null)
                        {
                            UpdateArg(childItemMeta.Args, param.Name, param.Value, param.Priority);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the length unit for probeName once and applies it to every item meta in the
        /// list and to their descendants. With isUpdateAsDefaultValue true the unit becomes the
        /// Global-priority default; with false it is assigned as the current value.
        /// </summary>
        private void UpdateBaseItemMetaUnitFromGlobalSettings(IList<ItemMeta> itemMetas, string probeName, bool isUpdateAsDefaultValue = true)
        {
            string globalUnit = GetGlobalUnitByProbe(probeName);
            foreach (ItemMeta itemMeta in itemMetas)
            {
                UpdateBaseItemMetaUnitFromGlobalSettings(itemMeta, globalUnit, isUpdateAsDefaultValue);
            }
        }

        private void UpdateBaseItemMetaUnitFromGlobalSettings(ItemMeta itemMeta, string globalUnit, bool isUpdateAsDefaultValue = true)
        {
            CalculatorMeta calculatorMeta = itemMeta.Calculator;

            if (calculatorMeta != null)
            {
                foreach (OutputItemMeta meta in calculatorMeta.AvailableOutputs)
                {
                    MeasureParam param = meta.Args.TryGetItem(MeasureParam.UnitKey);
                    // Only unit parameters whose current value IsLengthTypeUnit accepts are
                    // touched. Other units on the same output list keep their values.
                    if (param != null && IsLengthTypeUnit(param))
                    {
                        if (isUpdateAsDefaultValue)
                        {
                            param.UpdateDefaultValue(globalUnit, DefinitionPriorityEnum.Global, isPriorityMode: true);
                        }
                        else if (!param.Priority.IsHigherPriority(DefinitionPriorityEnum.Global))
                        {
                            // Direct assignment happens only when the parameter's priority is not
                            // higher than Global, so a value set at a higher priority is kept.
                            param.Value = globalUnit;
                        }
                    }
                }
            }

            foreach (ItemMeta childItemMeta in itemMeta.ChildItems)
            {
                UpdateBaseItemMetaUnitFromGlobalSettings(childItemMeta, globalUnit, isUpdateAsDefaultValue);
            }
        }

        /// <summary>
        /// Treats a unit as a length unit when its text parses as a Unit name and its convertible
        /// units include CENTIMETER. A null parameter gives false, and so does a value that does
        /// not parse; this Enum.TryParse overload is case-sensitive.
        /// </summary>
        private static bool IsLengthTypeUnit(MeasureParam unitParam)
        {
            if (unitParam == null)
                return false;
            Unit unit;

            return Enum.TryParse(unitParam.Value, out unit) &&
                   unit.GetConvertibleUnits().Contains(Unit.CENTIMETER);
        }

        /// <summary>
        /// Called after a global unit setting changes. The four numbered steps below must run in
        /// this order, because the reload in step 2 uses the values that step 1 sets.
        /// </summary>
        internal void ReloadByGlobalSettingsChanged(string probeName)
        {
            // step 1: Firstly update all item measured length according to probe.
            foreach (KeyValuePair<string, IList<ItemMeta>> pair in _cachedBaseFolders)
            {
                // only update top unit folder
                if (MeasureModeTypes.GetModeTypeForUnit(pair.Key) == pair.Key)
                {
                    // Passing false assigns the probe unit as the current value of each length
                    // unit whose priority is not higher than Global, before the modes reload.
                    UpdateBaseItemMetaUnitFromGlobalSettings(pair.Value, probeName, false); // set value to globale default value
                }
            }

            // step 2: Load measure application but not update measure unit from settings'.
            foreach (MeasureApplication app in _cachedApplications)
            {
                foreach (MeasureMode mode in app.Modes)
                {
                    // Each mode of every cached application is reloaded while the base metas hold
                    // the values set in step 1.
                    mode.Reload();
                }
            }

            // step 3: Update settings as user value which has be saved by apply in above step.
            foreach (KeyValuePair<string, IList<ItemMeta>> pair in _cachedBaseFolders)
            {
                // only update top unit folder
                if (MeasureModeTypes.GetModeTypeForUnit(pair.Key) == pair.Key)
                {
                    // With the default true, the same unit is now recorded as the Global-priority
                    // default rather than only as the current value.
                    UpdateBaseItemMetaUnitFromGlobalSettings(pair.Value, probeName);
                }
            }

            // step 4: Save measure settings into files.
             SaveGlobalSettings();
        }

        /// <summary>
        /// A probe counts as high frequency only when its name is non-empty and is present in
        /// _highFrequencyProbes.
        /// </summary>
        bool IsHighFrequencyProbe(string probe)
        {
            if (string.IsNullOrEmpty(probe))
                return false;

            if (_highFrequencyProbes.Contains(probe))
                return true;

            return false;
        }
        
        /// <summary>
        /// Returns the configured length unit as its enum name: HighFrequencyProbeLengthUnit for
        /// high-frequency probes and LengthTypeUnit for all others, including a null or empty probe
        /// name.
        /// </summary>
        private string GetGlobalUnitByProbe(string probe)
        {
            if (IsHighFrequencyProbe(probe))
            {
                return _measureServiceImpl.Settings.HighFrequencyProbeLengthUnit.ToString();
            }
            
            return _measureServiceImpl.Settings.LengthTypeUnit.ToString();
        }

    }
}
