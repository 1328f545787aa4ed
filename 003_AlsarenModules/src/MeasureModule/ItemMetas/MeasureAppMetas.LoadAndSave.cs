using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Infrastructure;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        #region Members

        /// <summary>
        /// Loads the application meta from presets file.
        /// </summary>
        /// <param name="measureApp">The measure application.</param>
        /// <param name="probeName">Micro Probe Id or MacroProbe Name</param>
        public void LoadApplicationMeta(MeasureApplication measureApp, String probeName)
        {
            //The Measure Application is not new, no need to reload default value from preset
            if (_cachedApplications.Contains(measureApp))
            {
                // An application already in _cachedApplications keeps whatever values it holds,
                // and no layer is merged into it again. That holds until ClearCachedApplications
                // empties the list or a later load clears it.
                return;
            }

            //Adjust with new probe for micro probe
            if (measureApp != null)
            {
                // The Performance object is disposed when the block ends, so it spans the whole
                // layered merge for this application. Each layer below passes its own priority
                // down to every UpdateDefaultValue call and to every new param it creates.
                using (new Performance("LoadApplicationMeta {0}", measureApp.Description))
                {
                    //We must Apply Root Level first, Because of this problem
                    //In preset file, adding new a item to "B" mode, after updating, the B mode in Application will loss the new item.
                    MeasureMetaSection appRootMetaSection;
                    if (_cachedAppSections[DefinitionPriorityEnum.Root].TryGetValue(RootApp, out appRootMetaSection))
                    {
                        UpdateAppMeta(measureApp, appRootMetaSection, DefinitionPriorityEnum.Root, probeName);
                    }

                    // reCategory selects the GlobalCategory section and reId the GlobalApp
                    // section, while reKey selects both the FactoryDefault and the UserDefined
                    // sections. All three start from the application's own Category and Id.
                    String reCategory = measureApp.Category;

                    String reId = measureApp.Id;

                    var reKey = String.Format(UserDefinedAppKey, reCategory, reId);

                    if (!String.IsNullOrEmpty(measureApp.ReferenceId))
                    {
                        //measure app from appinfo
                        ApplicationInfo reAppInfo;
                        // The global lookups switch to the referenced category and id only when
                        // ReferenceId resolves to a non-null ApplicationInfo. An unknown
                        // ReferenceId leaves all three values as they were.
                        if (_predefinedProbeApplications.TryGetValue(measureApp.ReferenceId, out reAppInfo) && reAppInfo != null)
                        {
                            reCategory = reAppInfo.CategoryName;

                            reId = reAppInfo.Id;

                            // The per-probe key is built from the application's own Probe,
                            // Category and Id, not from the referenced info. SaveMeasureAppMetas
                            // builds the same key, so the files it writes are found here under the
                            // same layer.
                            reKey = String.Format(ProbeAppKeyFormat, measureApp.Probe, measureApp.Category, measureApp.Id);
                        }
                    }

                    MeasureMetaSection appGCMetaSection;
                    MeasureMetaSection appGAMetaSection;
                    MeasureMetaSection appFDMetaSection;

                    if (_cachedAppSections[DefinitionPriorityEnum.GlobalCategory].TryGetValue(reCategory, out appGCMetaSection))
                    {
                        UpdateAppMeta(measureApp, appGCMetaSection, DefinitionPriorityEnum.GlobalCategory, probeName);
                    }

                    if (_cachedAppSections[DefinitionPriorityEnum.GlobalApp].TryGetValue(reId, out appGAMetaSection))
                    {
                        UpdateAppMeta(measureApp, appGAMetaSection, DefinitionPriorityEnum.GlobalApp, probeName);
                    }

                    if (_cachedAppSections[DefinitionPriorityEnum.FactoryDefault].TryGetValue(reKey, out appFDMetaSection))
                    {
                        String id;

                        // The stored reference id must equal the application's ReferenceId
                        // exactly, so a section whose stored id differs is skipped even when the
                        // key matches. A missing attribute counts as empty and then matches only
                        // an application whose ReferenceId is the empty string.
                        appFDMetaSection.Attributes.TryGetValue(MeasureMetaSection.AppRefIdKey, out id);

                        id = id ?? String.Empty;

                        if (String.Equals(measureApp.ReferenceId, id))
                        {
                            UpdateAppMeta(measureApp, appFDMetaSection, DefinitionPriorityEnum.FactoryDefault, probeName);
                        }
                    }

                    // A missing setting, or one that is not a BoolParameter, yields null and
                    // counts as false. In that case the user-defined layer is merged.
                    var presetModeParam =
                        ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.
                                       TryGetItem("ParamsPresetMode") as BoolParameter;

                    if (presetModeParam == null || !presetModeParam.Value)
                    {
                        MeasureMetaSection appUserDefinedMetaSection;
                        if (_cachedAppSections[DefinitionPriorityEnum.UserDefined].TryGetValue(reKey, out appUserDefinedMetaSection))
                        {
                            String id;

                            appUserDefinedMetaSection.Attributes.TryGetValue(MeasureMetaSection.AppRefIdKey, out id);

                            id = id ?? String.Empty;

                            if (String.Equals(measureApp.ReferenceId, id))
                            {
                                UpdateAppMeta(measureApp, appUserDefinedMetaSection, DefinitionPriorityEnum.UserDefined, probeName);
                            }
                        }
                    }

                    // With caching off, the list is emptied before the add, so it holds only the
                    // most recently loaded application. Any other application is merged again from
                    // its presets on its next load.
                    if (!_isCacheMeasureApplication)
                    {
                        _cachedApplications.Clear();
                    }

                    _cachedApplications.Add(measureApp);
                }
            }
        }

        /// <summary>
        /// Clears the cached applications.
        /// </summary>
        public void ClearCachedApplications()
        {
            _cachedApplications.Clear();
        }

        /// <summary>
        /// Each child of an application section is a mode section, matched by name against the
        /// application's existing modes. Modes are never created here, so a preset mode the
        /// application lacks is logged and skipped.
        /// </summary>
        private void UpdateAppMeta(MeasureApplication measureApp, MeasureMetaSection section, DefinitionPriorityEnum priority, String probeName)
        {
            foreach (MeasureMetaSection modeMetaSection in section)
            {
                //We don't need to check Support uss here ,Because in applications there is now measuremode which is not in preset file.

                var modeMeta = measureApp.Modes.TryGetItem(modeMetaSection.Name);

                if (modeMeta != null)
                {
                    UpdateModeMeta(modeMeta, modeMetaSection, priority, probeName);
                }
                else
                {
                    Logger.WriteLineError("Can't find mode:{0}, igore update.", modeMetaSection.Name);
                }
            }
        }


        /// <summary>
        /// Merges one mode section. Each folder section is matched by name, and a missing folder is
        /// created at this layer's priority and seeded with base items. The mode's params then take
        /// values from matching section attributes. The whole pass runs inside
        /// LockOnAvailableFoldersChanging, which is released when the using block ends.
        /// </summary>
        private void UpdateModeMeta(MeasureMode modeMeta, MeasureMetaSection modeSection,
                                    DefinitionPriorityEnum priority, String microProbe)
        {
            using (modeMeta.LockOnAvailableFoldersChanging())
            {
                foreach (MeasureMetaSection folderSection in modeSection)
                {
                    bool isUpdated = false;

                    var folderMeta = modeMeta.AvailableFolders.TryGetItem(folderSection.Name);

                    // A folder first seen in, for example, a UserDefined section is created with
                    // UserDefined priority, because the current layer's priority is passed to the
                    // constructor.
                    if (folderMeta == null)
                    {
                        folderMeta = new MeasureFolder(folderSection.Name, modeMeta, priority);

                        modeMeta.AddFolder(folderMeta);


                        IList<ItemMeta> cachedBaseFolderItems;

                        // The first new folder built for a mode type fills _cachedBaseFolders for
                        // that type. Later new folders of the same type skip the root lookup: they
                        // receive Clone(true) copies of the cached items, not the cached
                        // instances, and then get the single merge of their own section below.
                        if (_cachedBaseFolders.TryGetValue(modeMeta.ModeType, out cachedBaseFolderItems) &&
                            cachedBaseFolderItems != null)
                        {

                            var refItems = cachedBaseFolderItems.Select(availableItemMeta => availableItemMeta.Clone(true)).ToList();

                            folderMeta.AvailableItemMetas.AddRange(refItems);
                        }
                        else
                        {
                            MeasureMetaSection appRootSection;

                            //UpdateModeTypeMeta
                            if (_cachedAppSections[DefinitionPriorityEnum.Root].TryGetValue(RootApp, out appRootSection))
                            {
                                {
                                    // Within the Root application section, the child whose name is
                                    // the mode type's ToString form holds that type's base
                                    // folders, and its GeneralFolderKey child holds the base
                                    // items. If either is missing, isUpdated stays false and the
                                    // folder gets only its own section.
                                    MeasureMetaSection currentModeTypeSection =
                                        appRootSection.FirstOrDefault(x => String.Equals(x.Name, modeMeta.ModeType.ToString()));

                                    if (currentModeTypeSection != null)
                                    {
                                        MeasureMetaSection generalSection =
                                            currentModeTypeSection.FirstOrDefault(
                                                x => String.Equals(x.Name, GeneralFolderKey));

                                        if (generalSection != null)
                                        {
                                            // GetModeTypeForUnit can map this mode type to another
                                            // one. In that case the other type's cached items
                                            // become the reference list, and same-named General
                                            // items start as clones of them. When the type maps to
                                            // itself, the list is still null from the failed
                                            // lookup above, so General is merged with no
                                            // reference.
                                            var targetModeType = MeasureModeTypes.GetModeTypeForUnit(modeMeta.ModeType);

                                            if (targetModeType != modeMeta.ModeType)
                                            {
                                                _cachedBaseFolders.TryGetValue(targetModeType, out cachedBaseFolderItems);
                                            }

                                            // The root "General" section is merged here first. The
                                            // folder's own section is merged after the base cache
                                            // has been filled.
                                            UpdateFolderMeta(folderMeta, generalSection, priority, cachedBaseFolderItems);

                                            if (targetModeType == modeMeta.ModeType)
                                            {
                                                // UpdateBaseFolderMeta runs only when the type maps
                                                // to itself. It runs before the snapshot, so the
                                                // cached base items include its result as well as
                                                // the General merge.
                                                UpdateBaseFolderMeta(folderMeta.AvailableItemMetas, modeMeta.ModeType, microProbe);
                                            }

                                            // The snapshot is taken after General but before the
                                            // folder's own section. Folder-specific values
                                            // therefore never reach the cache shared by later
                                            // folders of this mode type.
                                            _cachedBaseFolders[modeMeta.ModeType] = folderMeta.CloneItemMetas();

                                            UpdateFolderMeta(folderMeta, folderSection, priority);

                                            isUpdated = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A folder seeded from the root General section has already merged its own
                    // section above, so it is not merged again here.
                    if (!isUpdated)
                    {
                        UpdateFolderMeta(folderMeta, folderSection, priority);
                    }
                }

                // Mode params take only the attributes whose names match existing params, and any
                // other mode-section attributes are ignored. Item attributes behave differently:
                // UpdateArg adds them as new params.
                foreach (MeasureParam param in modeMeta.Params)
                {
                    String attVal;
                    if (modeSection.Attributes.TryGetValue(param.Name, out attVal))
                    {
                        param.UpdateDefaultValue(attVal, priority, false);
                    }
                }
            }
        }

        /// <summary>
        /// Merges item sections into a folder's items and then sets folder params.
        /// cachedBaseFolderItems is an optional reference list: a same-named item in it is cloned
        /// and becomes the starting point for the merge. Items are merged inside
        /// LockOnCollectionChanged on the item list, and the param pass runs after that block has
        /// been left.
        /// </summary>
        private void UpdateFolderMeta(MeasureFolder folderMeta, MeasureMetaSection folderSection, DefinitionPriorityEnum priority, IList<ItemMeta> cachedBaseFolderItems = null)
        {
            using (folderMeta.AvailableItemMetas.LockOnCollectionChanged())
            {
                foreach (MeasureMetaSection itemSection in folderSection)
                {
                    var itemMeta = folderMeta.AvailableItemMetas.TryGetItem(itemSection.Name);

                    // needAdd is decided from the folder's own list before a reference clone
                    // replaces itemMeta. As a result, only names the folder lacked are appended.
                    bool needAdd = itemMeta == null;

                    if (cachedBaseFolderItems != null)
                    {
                        //Check is contain child item
                        var reference = cachedBaseFolderItems.FirstOrDefault(x => x.Name == itemSection.Name);
                        if (reference != null)
                        {
                            itemMeta = reference.Clone(true);
                        }
                    }


                    // UpdateItemMeta may create the item through the ref parameter. It leaves the
                    // item null when the section names no parseable base type, and a null result
                    // is neither prefixed nor added.
                    UpdateItemMeta(ref itemMeta, itemSection, priority);


                    if (itemMeta != null)
                    {
                        // The item's own Prefix arg, if it has one, is written into every
                        // descendant with the same value and priority. An item without one leaves
                        // its children untouched.
                        MeasureParam parentPrefixParam = itemMeta.Args.TryGetItem(MeasureParam.PrefixKey);

                        UpdatePrefix(itemMeta, parentPrefixParam);
                    }

                    if (needAdd && itemMeta != null)
                    {

                        folderMeta.AvailableItemMetas.Add(itemMeta);
                    }
                }
            }

            // Folder params follow the same rule as mode params: only attributes with a matching
            // param name are applied, at this layer's priority.
            foreach (MeasureParam param in folderMeta.Params)
            {
                String attrVal;
                if (folderSection.Attributes.TryGetValue(param.Name, out attrVal))
                {
                    param.UpdateDefaultValue(attrVal, priority, false);
                }
            }
        }

        /// <summary>
        /// Merges one item section into itemMeta, creating the item through ref when it is null. A
        /// BaseTypeKey attribute that TryParseBaseType accepts sets or changes the base type. The
        /// item then takes defaults from a template: a ready meta in _baseTypeMetas, or failing
        /// that the template section in _baseTypeSections merged recursively at Root priority. Only
        /// after that is this section's own content applied, so its values come after the
        /// template's.
        /// </summary>
        private void UpdateItemMeta(ref ItemMeta itemMeta, MeasureMetaSection itemSection, DefinitionPriorityEnum priority)
        {
            String baseTypeAttr;

            BaseType baseType = null;

            if (itemSection.Attributes.TryGetValue(MeasureParam.BaseTypeKey, out baseTypeAttr))
            {
                baseType = MeasureTypes.TryParseBaseType(baseTypeAttr, false);
            }

            //Update ItemMeta BaseType
            if (itemMeta == null)
            {
                // A new item needs a parseable base type. Without one the method returns with
                // itemMeta still null, so the section's children and attributes are dropped as
                // well.
                if (baseType != null)
                {
                    itemMeta = new ItemMeta(itemSection.Name, baseType, priority);

                    ItemMeta refMeta;
                    if (_baseTypeMetas.TryGetValue(baseType, out refMeta) && refMeta != null)
                    {
                        itemMeta.UpdateBaseType(baseType, priority, refMeta);
                    }
                    else
                    {
                        MeasureMetaSection refSection;
                        if (_baseTypeSections.TryGetValue(baseType, out refSection) && refSection != null)
                        {
                            // The template section is merged into the new item at Root priority,
                            // whatever the current layer is. This section's children and
                            // attributes are applied afterwards at the current priority.
                            UpdateItemMeta(ref itemMeta, refSection, DefinitionPriorityEnum.Root);
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else if (baseType != null && baseType != itemMeta.BaseType)
            {
                //Find reference by BaseType
                ItemMeta refMeta;
                // An existing item whose section names a different base type is re-based.
                // UpdateBaseType receives the template meta when one exists and null otherwise; in
                // the null case the template section is merged, as for a new item.
                if (_baseTypeMetas.TryGetValue(baseType, out refMeta) && refMeta != null)
                {
                    itemMeta.UpdateBaseType(baseType, priority, refMeta);
                }
                else
                {
                    itemMeta.UpdateBaseType(baseType, priority, null);

                    MeasureMetaSection refSection;
                    if (_baseTypeSections.TryGetValue(baseType, out refSection) && refSection != null)
                    {
                        UpdateItemMeta(ref itemMeta, refSection, DefinitionPriorityEnum.Root);
                    }
                }
            }

            // Child sections of type Item become child items, matched by name and added only when
            // the recursive call produces one. A Calculator section merges into the item's
            // existing Calculator, and sections of any other type are ignored.
            foreach (MeasureMetaSection childSection in itemSection)
            {
                if (childSection.SectionType == MeasureSectionType.Item)
                {
                    //Update existed ChildItemMeta or Create new
                    var childItemMeta = itemMeta.ChildItems.TryGetItem(childSection.Name);

                    bool needAdd = childItemMeta == null;

                    UpdateItemMeta(ref childItemMeta, childSection, priority);

                    if (needAdd && childItemMeta != null)
                    {
                        itemMeta.ChildItems.Add(childItemMeta);
                    }
                }
                else if (childSection.SectionType == MeasureSectionType.Calculator)
                {
                    CalculatorMeta calcMeta = itemMeta.Calculator;

                    UpdateCalculatorMeta(calcMeta, childSection, priority);
                }
            }

            // Every attribute except the base type becomes an item arg through UpdateArg. It
            // updates a same-named arg or adds a new one at this layer's priority.
            foreach (var attribute in itemSection.Attributes)
            {
                if (!String.Equals(attribute.Key, MeasureParam.BaseTypeKey))
                {
                    UpdateArg(itemMeta.Args, attribute.Key, attribute.Value, priority);
                }
            }

            // Without a BaseTypeKey attribute, the item's current base type decides whether the
            // multi-method step below runs.
            if (baseType == null)
            {
                baseType = itemMeta.BaseType;
            }

            // For a multi-method base type, the parent's calculator is copied into each child
            // after all merges. Every parent calculator arg is set on the child. Output args are
            // copied only into outputs the child already has, and processors the child lacks are
            // added as clones. Each copied value keeps the parent param's own priority: a parent
            // arg at GlobalApp is written to the child at GlobalApp even during a UserDefined
            // pass.
            if (baseType.IsMultiMethod)
            {
                //Clone Items metas
                foreach (var childMeta in itemMeta.ChildItems)
                {
                    CalculatorMeta childCalcMeta = childMeta.Calculator;

                    //Clone calc Args
                    foreach (var param in itemMeta.Calculator.Args)
                    {
                        UpdateArg(childCalcMeta.Args, param.Name, param.Value, param.Priority);
                    }

                    //Clone calc Outputs
                    foreach (var output in itemMeta.Calculator.AvailableOutputs)
                    {
                        var findOutput = childCalcMeta.AvailableOutputs.TryGetItem(output.Name);

                        if (findOutput != null)
                        {
                            foreach (var param in output.Args)
                            {
                                UpdateArg(findOutput.Args, param.Name, param.Value, param.Priority);
                            }
                        }
                    }
                    //Clone calc Processors
                    foreach (var processor in itemMeta.Calculator.AvailableProcessors)
                    {
                        var findProcessor = childCalcMeta.AvailableProcessors.TryGetItem(processor.Name);

                        if (findProcessor != null)
                        {
                            foreach (var param in processor.Args)
                            {
                                UpdateArg(findProcessor.Args, param.Name, param.Value, param.Priority);
                            }
                        }
                        else
                        {
                            childCalcMeta.AvailableProcessors.Add(processor.Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges a calculator section. OutPut, Formular and Processor children are matched by name
        /// or created empty, and each attribute updates a same-named param or adds one at this
        /// priority. The section's own attributes then do the same for the calculator args. Child
        /// sections of any other type are ignored.
        /// </summary>
        private void UpdateCalculatorMeta(CalculatorMeta calculatorMeta, MeasureMetaSection calculatorSection, DefinitionPriorityEnum priority)
        {
            foreach (MeasureMetaSection childSection in calculatorSection)
            {
                if (childSection.SectionType == MeasureSectionType.OutPut)
                {
                    var outputMeta = calculatorMeta.AvailableOutputs.TryGetItem(childSection.Name);
                    if (outputMeta == null)
                    {
                        outputMeta = new OutputItemMeta(childSection.Name);

                        calculatorMeta.AvailableOutputs.Add(outputMeta);
                    }
                    foreach (var attribute in childSection.Attributes)
                    {
                        var parameter = outputMeta.Args.TryGetItem(attribute.Key);
                        if (parameter != null)
                        {
                            // A Unit param is overwritten only when IsHigherPriority says its
                            // current priority is not higher than this layer's. A unit already
                            // recorded at a higher layer therefore survives the merge of a lower
                            // one, while every other output param takes the new value
                            // unconditionally.
                            if (parameter.Name == MeasureParam.UnitKey)
                            {
                                if (!parameter.Priority.IsHigherPriority(priority))
                                {
                                    parameter.UpdateDefaultValue(attribute.Value, priority, false);
                                }
                            }
                            else
                            {
                                parameter.UpdateDefaultValue(attribute.Value, priority, false);
                            }
                        }
                        else
                        {
                            outputMeta.Args.Add(new MeasureParam(attribute.Key, attribute.Value, priority));
                        }
                    }
                }
                else if (childSection.SectionType == MeasureSectionType.Formular)
                {
                    var formularMeta = calculatorMeta.AvailableFormulars.TryGetItem(childSection.Name);
                    if (formularMeta == null)
                    {
                        formularMeta = new FormularMeta(childSection.Name);

                        calculatorMeta.AvailableFormulars.Add(formularMeta);
                    }
                    foreach (var attribute in childSection.Attributes)
                    {
                        var parameter = formularMeta.Args.TryGetItem(attribute.Key);
                        if (parameter != null)
                        {
                            parameter.UpdateDefaultValue(attribute.Value, priority, false);
                        }
                        else
                        {
                            formularMeta.Args.Add(new MeasureParam(attribute.Key, attribute.Value, priority));
                        }
                    }
                }
                else if (childSection.SectionType == MeasureSectionType.Processor)
                {
                    var processorMeta = calculatorMeta.AvailableProcessors.TryGetItem(childSection.Name);
                    if (processorMeta == null)
                    {
                        processorMeta = new CalculatorProcessorMeta(childSection.Name);

                        calculatorMeta.AvailableProcessors.Add(processorMeta);
                    }
                    foreach (var attribute in childSection.Attributes)
                    {
                        var parameter = processorMeta.Args.TryGetItem(attribute.Key);
                        if (parameter != null)
                        {
                            parameter.UpdateDefaultValue(attribute.Value, priority, false);
                        }
                        else
                        {
                            processorMeta.Args.Add(new MeasureParam(attribute.Key, attribute.Value, priority));
                        }
                    }
                }
            }

            foreach (var attribute in calculatorSection.Attributes)
            {
                var argument = calculatorMeta.Args.TryGetItem(attribute.Key);

                if (argument != null)
                {
                    argument.UpdateDefaultValue(attribute.Value, priority, false);
                }
                else
                {
                    calculatorMeta.Args.Add(new MeasureParam(attribute.Key, attribute.Value, priority));
                }
            }
        }


        /// <summary>
        /// Looks up the param by name. An existing param gets the value through UpdateDefaultValue
        /// at the given priority; a missing one is added as a new MeasureParam carrying that value
        /// and priority. Item args, prefixes and the multi-method copies all go through this
        /// method.
        /// </summary>
        private static void UpdateArg(NamedList<MeasureParam> args, String name, String value, DefinitionPriorityEnum priority)
        {
            var argument = args.TryGetItem(name);

            if (argument != null)
            {
                argument.UpdateDefaultValue(value, priority, false);
            }
            else
            {
                args.Add(new MeasureParam(name, value, priority));
            }
        }


        /// <summary>
        /// Recursively writes parentPrefix's value and priority into the Prefix arg of item and of
        /// each descendant, adding the arg where it is absent. Nothing happens when either argument
        /// is null. For the top item the param passed in is its own, so it is rewritten with its
        /// own value.
        /// </summary>
        private static void UpdatePrefix(ItemMeta item, MeasureParam parentPrefix)
        {
            if (item != null && parentPrefix != null)
            {
                UpdateArg(item.Args, MeasureParam.PrefixKey, parentPrefix.Value, parentPrefix.Priority);

                foreach (ItemMeta childItemMeta in item.ChildItems)
                {
                    UpdatePrefix(childItemMeta, parentPrefix);
                }
            }
        }

        /// <summary>
        /// Saves the measure application metas.
        /// </summary>
        /// <param name="measureApp">The measure application.</param>
        public bool SaveMeasureAppMetas(MeasureApplication measureApp)
        {
            // Every failure is logged, and the method then returns false.
            try
            {
                bool isModified = false;

                MeasureAppSections appSection = null;

                MeasureMetaSection measureAppMetaSection = null;

                var sysSettings = ServiceManager.Instance.GetService<ISystemSettingManager>();

                // The write target mirrors the load side. With ParamsPresetMode on, edits go into
                // the FactoryDefault sections, use FactoryDefault priority and are written to the
                // factory path; otherwise they go to UserDefined.
                DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined;

                var presetModeParam =
                        sysSettings.Parameters.
                                       TryGetItem("ParamsPresetMode") as BoolParameter;

                if (presetModeParam != null && presetModeParam.Value)
                {
                    priority = DefinitionPriorityEnum.FactoryDefault;

                    appSection = _cachedAppSections[DefinitionPriorityEnum.FactoryDefault];
                }
                else
                {
                    appSection = _cachedAppSections[DefinitionPriorityEnum.UserDefined];
                }

                // The key is derived as in LoadApplicationMeta, so the file written here is read
                // back under the same layer. reAppInfo is kept so its id can be stamped on the
                // section.
                var key = String.Format(UserDefinedAppKey, measureApp.Category, measureApp.Id);

                ApplicationInfo reAppInfo = null;

                if (!String.IsNullOrEmpty(measureApp.ReferenceId))
                {
                    //measure app from appinfo

                    if (_predefinedProbeApplications.TryGetValue(measureApp.ReferenceId, out reAppInfo) && reAppInfo != null)
                    {
                        key = String.Format(ProbeAppKeyFormat, measureApp.Probe, measureApp.Category, measureApp.Id);
                    }
                }

                // A missing application section is created and registered in the cached sections
                // right away, before any change is known. It stays in the cache even if no file is
                // written.
                if (!appSection.TryGetValue(key, out measureAppMetaSection))
                {
                    measureAppMetaSection = new MeasureMetaSection(measureApp.Id, MeasureSectionType.Application);

                    appSection.Add(key, measureAppMetaSection);
                }


                foreach (MeasureMode measureMode in measureApp.Modes)
                {
                    // Existing mode sections are reused by name. A new one is attached only if
                    // UpdateModeMetaSection reports a change, so unchanged modes leave no empty
                    // sections behind.
                    MeasureMetaSection modeSection =
                        measureAppMetaSection.FirstOrDefault(ms => ms.Name == measureMode.ModeType) ??
                        new MeasureMetaSection(measureMode.ModeType, MeasureSectionType.MeasureMode);

                    if (UpdateModeMetaSection(modeSection, measureMode))
                    {
                        if (!measureAppMetaSection.Contains(modeSection))
                        {
                            measureAppMetaSection.Add(modeSection);
                        }

                        isModified = true;
                    }

                }

                // SaveGlobalSettings runs on every save, whether or not the application changed.
                // Its result alone can trigger the synchronization below.
                var isGlobalSettingsModified = SaveGlobalSettings();

                if (measureAppMetaSection != null && isModified)
                {
                    // The Version attribute and the reference id are written only when the
                    // application itself changed. LoadApplicationMeta later compares this stored
                    // reference id with the application's ReferenceId before it applies the
                    // section.
                    measureAppMetaSection.Attributes["Version"] = "1.0.0.1";

                    if (reAppInfo != null)
                    {
                        measureAppMetaSection.Attributes[MeasureMetaSection.AppRefIdKey] = reAppInfo.Id;
                    }

                    // GetPath receives true for the factory layer, and the directory is created if
                    // it does not exist yet.
                    var path = _measureServiceImpl.GetPath(priority == DefinitionPriorityEnum.FactoryDefault);

                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // FileMode.Create truncates any earlier file for this key, and the whole
                    // section is written, not just the changes. The file name is the key plus
                    // FileExt, and WriteThrough asks the system to write through its cache.
                    using (FileStream settingFileStream = new FileStream(Path.Combine(path, key) + FileExt,

                                                              FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 64 * 1024, FileOptions.WriteThrough))
                    {
                        SaveMeasureMetaSection(measureAppMetaSection, settingFileStream);
                    }
                }


                // Synchronization turns the edited values into defaults at the save priority. It
                // runs when either the application or the global settings changed.
                if (isGlobalSettingsModified | isModified)
                {
                    SynchronizeAppMeta(measureApp, false, priority);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Changes made to the cached sections before
                // the failure remain in memory.
                Logger.WriteLineError("UpdateMeasureAppMetas error: {0}", ex.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Discards unsaved edits: in cancel mode SynchronizeAppMeta rewrites each dirty value from
        /// its DefaultValue at the owning object's priority. Nothing is written to disk.
        /// </summary>
        public void ResetMeasureAppMetas(MeasureApplication measureApp)
        {
            DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined;

            var sysSettings = ServiceManager.Instance.GetService<ISystemSettingManager>();

            var presetModeParam = sysSettings.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;

            if (presetModeParam != null && presetModeParam.Value)
            {
                priority = DefinitionPriorityEnum.FactoryDefault;
            }

            SynchronizeAppMeta(measureApp, true, priority);
        }

        /// <summary>
        /// Serializes the tree built by CreateMeasureMetaSectionNode as the document's root element
        /// into the stream. The stream is left open; the caller owns it and disposes it.
        /// </summary>
        private void SaveMeasureMetaSection(MeasureMetaSection measureMetaSection, Stream stream)
        {
            var settingNode = new XmlDocument();

            XmlElement element = CreateMeasureMetaSectionNode(measureMetaSection, settingNode);

            settingNode.AppendChild(element);

            settingNode.Save(stream);
        }


        /// <summary>
        /// Applies the commit or cancel pass to each mode. On commit, every dirty value becomes the
        /// new default at the given priority. On cancel, each mode's own priority replaces the
        /// given one and values are reset from their DefaultValue.
        /// </summary>
        private void SynchronizeAppMeta(MeasureApplication measureApplication, bool cancelled = false, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined)
        {
            if (measureApplication != null)
            {
                foreach (var measureMode in measureApplication.Modes)
                {
                    SynchronizeSectionModeMeta(measureMode, cancelled ? measureMode.Priority : priority, cancelled);
                }
            }
        }

        /// <summary>
        /// Visits each folder's items first, then the folder's WorkingItems and DefaultItem params,
        /// then the mode's WorkingFolders and DefaultFolder params. Only Dirty params are
        /// rewritten, so untouched ones keep their existing priority, and mode params that are
        /// absent are skipped.
        /// </summary>
        private void SynchronizeSectionModeMeta(MeasureMode mode, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            if (mode != null)
            {
                //Synchronize folders
                foreach (var measureFolder in mode.AvailableFolders)
                {
                    //Synchronize Items
                    foreach (var itemMeta in measureFolder.AvailableItemMetas)
                    {
                        SynchronizeItemMeta(itemMeta, cancelled ? itemMeta.Priority : priority, cancelled);
                    }

                    //Synchronize folder relative params (it is no need to synchronse available itemmetas because default valus was updated already 'application mode updation' )
                    if (measureFolder.WorkingItemsParam.Dirty)
                    {
                        measureFolder.WorkingItemsParam.UpdateDefaultValue(cancelled ? measureFolder.WorkingItemsParam.DefaultValue : measureFolder.WorkingItemsParam.Value, cancelled ? measureFolder.Priority : priority, false);
                    }
                    if (measureFolder.DefaultItemParam.Dirty)
                    {
                        measureFolder.DefaultItemParam.UpdateDefaultValue(cancelled ? measureFolder.DefaultItemParam.DefaultValue : measureFolder.DefaultItemParam.Value, cancelled ? measureFolder.Priority : priority, false);
                    }
                }

                //Synchronize Mode relative params
                var workingFoldersParam = mode.Params.TryGetItem(MeasureParam.WorkingFoldersKey);
                
                if (workingFoldersParam != null && workingFoldersParam.Dirty)
                {
                    workingFoldersParam.UpdateDefaultValue(cancelled ? workingFoldersParam.DefaultValue : workingFoldersParam.Value, cancelled ? mode.Priority : priority, false);
                }

                var defaultFolderParam = mode.Params.TryGetItem(MeasureParam.DefaultFolderKey);

                if (defaultFolderParam != null && defaultFolderParam.Dirty)
                {
                    defaultFolderParam.UpdateDefaultValue(cancelled ? defaultFolderParam.DefaultValue : defaultFolderParam.Value, cancelled ? mode.Priority : priority, false);
                }
            }
        }

        private void SynchronizeItemMeta(ItemMeta itemMeta, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            // A clean item is skipped as a whole, including its calculator and its child items.
            // Child items are therefore reached only when their parent reports Dirty.
            if (itemMeta.Dirty)
            {
                //Synchronize args
                foreach (var arg in itemMeta.Args)
                {
                    if (arg.Dirty)
                    {
                        // In cancel mode the current item's own priority replaces the one passed
                        // in, so each level of the recursion restores values at its own item's
                        // priority.
                        arg.UpdateDefaultValue(cancelled ? arg.DefaultValue : arg.Value, cancelled ? itemMeta.Priority : priority, false);
                    }
                }

                //Synchronize calculator args
                foreach (var arg in itemMeta.Calculator.Args)
                {
                    if (arg.Dirty)
                    {
                        arg.UpdateDefaultValue(cancelled ? arg.DefaultValue : arg.Value, cancelled ? itemMeta.Priority : priority, false);
                    }
                }

                //Synchronize output args
                foreach (var output in itemMeta.Calculator.AvailableOutputs)
                {
                    SynchronizeOutputItemMeta(output, cancelled ? itemMeta.Priority : priority, cancelled);
                }
                //Synchronize childitems 
                foreach (var childItem in itemMeta.ChildItems)
                {
                    SynchronizeItemMeta(childItem, cancelled ? itemMeta.Priority : priority, cancelled);
                }
            }
        }

        private void SynchronizeOutputItemMeta(OutputItemMeta outputItemMeta, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            foreach (var arg in outputItemMeta.Args)
            {
                if (arg.Dirty)
                {
                    //User save arg which without desired profile
                    if (arg.Name == MeasureParam.UnitKey && !cancelled && arg.Priority == priority)
                    {
                        String defaultVal;

                        DefinitionPriorityEnum defaultPrority;

                        // This branch applies only on commit, and only to a Unit arg that already
                        // carries the save priority. If its Value equals the value
                        // TryGetPreviousPriorityValue returns, it is recorded at the returned
                        // priority instead of the save priority. Example: saving at UserDefined
                        // with Value "mm", when the call yields FactoryDefault and "mm", stores
                        // "mm" at FactoryDefault, whereas a Value of "cm" is stored at
                        // UserDefined. The recorded priority then feeds the Unit guard in
                        // UpdateCalculatorMeta on the next load.
                        if (arg.TryGetPreviousPriorityValue(priority, out defaultPrority, out defaultVal) && arg.Value == defaultVal)
                        {
                            arg.UpdateDefaultValue(arg.Value, defaultPrority, false);
                        }
                        else
                        {
                            arg.UpdateDefaultValue(arg.Value, priority, false);
                        }
                    }
                    else
                    {
                        // Outside that case, a dirty output arg takes its Value at the save
                        // priority. On cancel it takes its DefaultValue at the arg's own priority,
                        // unlike item args, which use the item's priority.
                        arg.UpdateDefaultValue(cancelled ? arg.DefaultValue : arg.Value, cancelled ? arg.Priority : priority, false);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the mode's WorkingFolders and DefaultFolder params and each of its folders into
        /// modeSection, and returns true if anything changed. Both param copies always run, because
        /// the second result is checked on its own, not short-circuited. Folder sections are reused
        /// by name, and new ones are attached only when something changed.
        /// </summary>
        private bool UpdateModeMetaSection(MeasureMetaSection modeSection, MeasureMode measureMode)
        {
            bool isModified = UpdateArgToAttribute(measureMode.Params, modeSection.Attributes, MeasureParam.WorkingFoldersKey);

            if (UpdateArgToAttribute(measureMode.Params, modeSection.Attributes, MeasureParam.DefaultFolderKey))
            {
                isModified = true;
            }

            foreach (var folder in measureMode.AvailableFolders)
            {
                MeasureMetaSection folderSection =
                modeSection.FirstOrDefault(ms => ms.Name == folder.Name) ?? new MeasureMetaSection(folder.Name, MeasureSectionType.Folder);

                if (UpdateFolderMetaSection(folderSection, folder))
                {
                    if (!modeSection.Contains(folderSection))
                    {
                        modeSection.Add(folderSection);
                    }

                    isModified = true;
                }
            }

            return isModified;
        }

        /// <summary>
        /// The same pattern one level down: the WorkingItems and DefaultItem params, then each item
        /// through UpdateItemMetaSection with a null third argument. The result is true if any of
        /// them changed, and unchanged new item sections are discarded.
        /// </summary>
        private bool UpdateFolderMetaSection(MeasureMetaSection folderSection, MeasureFolder folder)
        {
            bool isModified = UpdateArgToAttribute(folder.Params, folderSection.Attributes, MeasureParam.WorkingItemsKey);

            if (UpdateArgToAttribute(folder.Params, folderSection.Attributes, MeasureParam.DefaultItemKey))
            {
                isModified = true;
            }

            foreach (var item in folder.AvailableItemMetas)
            {
                MeasureMetaSection itemSection =
                              folderSection.FirstOrDefault(ms => ms.Name == item.Name) ?? new MeasureMetaSection(item.Name, MeasureSectionType.Item);

                if (UpdateItemMetaSection(itemSection, item, null))
                {
                    if (!folderSection.Contains(itemSection))
                    {
                        folderSection.Add(itemSection);
                    }

                    isModified = true;
                }
            }

            return isModified;
        }

        #endregion
    }
}
