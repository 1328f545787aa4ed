/*
 * Estimates fetal weight for the selected fetus from a chosen formula group and method, and writes
 * the weight, growth age and due date back onto the measured features. Static setup wraps every
 * candidate method of each registered group and collects the union of their dependent item names.
 * Each instance follows two measurement settings: one picks the group and the other picks
 * automatic or manual method choice. In automatic mode it watches the selected fetus's folders and
 * lets the group match a method to the item names present. In manual mode it uses the group's
 * preferred method and saves user choices to an XML file. Any change of working method, measure
 * state or selected fetus recomputes the existing results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    public class EFW
    {
        /// <summary>
        /// Pairs a group with one of its methods. Its Name is method.ToString(), which is the key
        /// UpdateExistingResults uses to look it up from WorkingMethod.
        /// </summary>
        private class EFWMethod : IEFWMethod, INamedObject<string>
        {
            private readonly IEFWMethodGroup _methodGroup;
            private readonly BaseType _method;
            public IReadableList<string> DependentItems { get; private set; }
            public string Name { get; private set; }
            public string AuthorName { get { return _methodGroup.AuthorName; } }
            public string Description { get; private set; }

            internal EFWMethod(IEFWMethodGroup methodGroup, BaseType method)
            {
                _methodGroup = methodGroup;
                _method = method;
                DependentItems = new NotificationList<string>(_methodGroup.GetDependentItems(method), null);
                var sbDescription = new StringBuilder(_methodGroup.AuthorName);
                sbDescription.Append("(");
                foreach (var d in DependentItems)
                    sbDescription.Append(d).Append(",");
                // Drops the trailing comma, so author "X" with items AC and BPD gives the
                // description "X(AC,BPD)".
                sbDescription.Remove(sbDescription.Length - 1, 1);
                sbDescription.Append(")");
                Description = sbDescription.ToString();
                Name = method.ToString();
            }

            public FloatValue EstimateFetalWeight(IEnumerable<FloatValue> parameters)
            {
                // The group returns a weight in its own unit; the result is always normalised to
                // grams here.
                return ConvertToGram(_methodGroup.EstimateFetalWeight(_method, parameters));
            }

            private static FloatValue ConvertToGram(FloatValue efwValue)
            {
                float valueInGram;
                // A failed conversion yields NaN but still labels the value as grams. TargetUnit
                // carries the group's OutputUnit so display can convert back.
                if (!UnitExtension.TryConvertUnit(efwValue.Value, efwValue.Unit, Unit.G, out valueInGram))
                    valueInGram = Single.NaN;
                return new FloatValue("EFW") { Value = valueInGram, Unit = Unit.G, TargetUnit = efwValue.OutputUnit };
            }

            public override string ToString()
            {
                return Description;
            }
        }

        /// <summary>
        /// Written with the saved preference list and compared on load; a file with any other
        /// version is ignored.
        /// </summary>
        private static readonly Version Version = new Version(1, 0);
        private const string PreferMethodConfigFileName = "EFWPrefer.xml";
        private readonly IMeasureService _measureService;
        private readonly MeasureServiceImpl.MeasuredResults _measuredResults;
        private readonly string _userPreferMethodConfig;
        private bool _autoMethod;
        public event EventHandler WorkingMethodChanged;
        public event EventHandler MethodGroupChanged;
        public event EventHandler AutoMethodChanged;

        /// <summary>
        /// The field is assigned before the branches run, so any working-method change they trigger
        /// is handled under the new mode.
        /// </summary>
        public bool AutoMethod
        {
            get
            {
                return _autoMethod;
            }
            set
            {
                if (_autoMethod != value)
                {
                    _autoMethod = value;

                    if (_autoMethod)
                    {
                        // Listening for fetus nodes being added or removed lets a fetus that
                        // appears later still be bound. The immediate call binds the currently
                        // selected fetus.
                        _measuredResults.ChildNodesChanged += OnObstetricDataProviderSelectedFetusIndexChanged;
                        OnObstetricDataProviderSelectedFetusIndexChanged(null, null);
                    }
                    else
                    {
                        // Restores the group's preferred method. Because AutoMethod is already
                        // false, any resulting WorkingMethod change is treated as a manual choice
                        // and saved.
                        MethodGroup.WorkingMethod = ((EFWMethodGroup)MethodGroup).PreferMethod;
                        _measuredResults.ChildNodesChanged -= OnObstetricDataProviderSelectedFetusIndexChanged;
                        // Clearing the node unsubscribes from the fetus and from all of its
                        // folders.
                        FetusNode = null;
                    }
                    OnAutoMethodChanged();
                }
            }
        }

        private FetusNode _fetusNode;
        /// <summary>
        /// Replacing the node replays the old node's folders as removed, which unsubscribes them.
        /// It then replays the new node's folders as added, which subscribes them and runs a match
        /// for each one. In automatic mode the last folder enumerated sets the method.
        /// </summary>
        private FetusNode FetusNode
        {
            get { return _fetusNode; }
            set
            {
                if (_fetusNode != value)
                {
                    if (_fetusNode != null)
                    {
                        _fetusNode.ChildNodesChanged -= OnFetusNodeChildNodesChanged;
                        OnFetusNodeChildNodesChanged(null, new CollectionChangedArgs<FolderNode>(_fetusNode.ToList(), null));
                    }

                    _fetusNode = value;

                    if (_fetusNode != null)
                    {
                        _fetusNode.ChildNodesChanged += OnFetusNodeChildNodesChanged;
                        OnFetusNodeChildNodesChanged(null, new CollectionChangedArgs<FolderNode>(null, _fetusNode.ToList()));
                    }
                }
            }
        }

        private IEFWMethodGroup _methodGroup;
        /// <summary>
        /// Moves the WorkingMethodChanged subscription to the new group and applies its preferred
        /// method in manual mode. It raises MethodGroupChanged and then syncs WorkingMethod
        /// directly, because the new group may already hold a different method without raising
        /// anything.
        /// </summary>
        public IEFWMethodGroup MethodGroup
        {
            get { return _methodGroup; }
            private set
            {
                if (_methodGroup != value)
                {
                    if (_methodGroup != null)
                        _methodGroup.WorkingMethodChanged -= OnMethodGroupWorkingMethodChanged;
                    _methodGroup = value;
                    if (_methodGroup != null)
                    {
                        _methodGroup.WorkingMethodChanged += OnMethodGroupWorkingMethodChanged;
                        if (!AutoMethod)
                            _methodGroup.WorkingMethod = ((EFWMethodGroup)_methodGroup).PreferMethod;
                    }
                    OnMethodGroupChanged();
                    OnMethodGroupWorkingMethodChanged(null, null);
                }
            }
        }

        private BaseType _workingMethod;
        /// <summary>
        /// Only set through OnMethodGroupWorkingMethodChanged. On a manual change to a real method
        /// it records that method as the group's user-defined preference. It then rewrites the
        /// whole user file with every group that has one.
        /// </summary>
        public BaseType WorkingMethod
        {
            get { return _workingMethod; }
            private set
            {
                if (_workingMethod != value)
                {
                    _workingMethod = value;
                    UpdateExistingResults();
                    if (!AutoMethod && _workingMethod != null && _workingMethod != MeasureTypes.None)
                    {
                        ((EFWMethodGroup)MethodGroup).DefaultPreferMethod.SetPriorityValue(ParameterMetaPriorities.UserDefined, WorkingMethod);
                        try
                        {
                            // Each entry is "AuthorName:PreferMethod", the colon-separated form
                            // UpdateDefaultPreferMethod splits when loading.
                            SerializeHelper.XmlSerialize(AvailableMethodGroup.Cast<EFWMethodGroup>().Where(x => x.HasUserDefinePrefer).Select(x => string.Format("{0}:{1}", x.AuthorName, x.PreferMethod)).ToList(),
                                _userPreferMethodConfig, Version);
                        }
                        catch (Exception ex)
                        {
                            // A failed save is only logged; the in-memory preference still applies
                            // for this session.
                            Logger.WriteLineError("Failed to save EFW prefer method. Error:{0}.", ex);
                        }
                    }
                    OnWorkingMethodChanged();
                }
            }
        }

        /// <summary>
        /// Shared by all instances; this order fixes the order of AvailableMethods and
        /// DependentItems.
        /// </summary>
        private static readonly NotificationList<IEFWMethodGroup> _availableMethodGroup = new NotificationList<IEFWMethodGroup>()
                {
                    new EFWbyCampbell(),
                    new EFWbyHadlock(),
                    new EFWbyHansmann(),
                    new EFWbyJSUM(),
                    new EFWbyMerz(),
                    new EFWbyOsaka(),
                    new EFWbyRichards_Berkowitz(),
                    new EFWbyShepard(),
                    new EFWbyShepard_Warsof(),
                    new EFWbyShinozuka(),
                    new EFWbyTokyo()
                };
        public IReadableList<IEFWMethodGroup> AvailableMethodGroup { get { return _availableMethodGroup; } }

        public IReadableList<string> AvailableGrowthAgeTables { get; private set; }
        public IReadableList<string> AvailableGrowthPercentileTables { get; private set; }

        private static readonly NamedList<IEFWMethod> _availableMethods = new NamedList<IEFWMethod>();
        private static readonly NotificationList<string> _dependentItems = new NotificationList<string>();
        public static IReadableList<string> DependentItems { get { return _dependentItems; } }
        public static INamedList<IEFWMethod> AvailableMethods { get { return _availableMethods; } }
        /// <summary>
        /// Dictionary keys for the extra values stored on a feature beside "EFW".
        /// </summary>
        private const string GA = "GA(EFW)";
        private const string EDD = "EDD(EFW)";

        /// <summary>
        /// Runs once per process. An item name used by several methods, such as "AC", is added to
        /// DependentItems only once.
        /// </summary>
        static EFW()
        {
            foreach (var group in _availableMethodGroup)
            {
                foreach (var method in group.CandidateMethods)
                {
                    _availableMethods.Add(new EFWMethod(group, method));
                    foreach (var depItem in group.GetDependentItems(method))
                    {
                        if (!_dependentItems.Contains(depItem))
                            _dependentItems.Add(depItem);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters. Preferences are loaded system-wide at Root priority, then per user at
        /// UserDefined priority so the user's choice can take precedence. The two setting handlers
        /// then run "EFWTable" before "AutoEFWCalculator", so a group exists before automatic mode
        /// touches MethodGroup.
        /// </summary>
        internal EFW(IMeasureService measureService, MeasureServiceImpl.MeasuredResults measuredResults)
        {
            if (measureService == null)
                throw new ArgumentNullException("measureService");
            if (measuredResults == null)
                throw new ArgumentNullException("measuredResults");

            _measureService = measureService;
            _measuredResults = measuredResults;
            AvailableGrowthAgeTables = new NotificationList<string>()
                                       {
                                           "Brenner", "Hadlock", "JSUM", "Osaka", "Shinozuka", "Williams"
                                       };
            // With no allowed-list every growth-age table also serves for percentiles; otherwise
            // only names found in both lists are offered.
            if (FetalGrowthIndex.AllowedPercentileTables == null)
                AvailableGrowthPercentileTables = AvailableGrowthAgeTables;
            else
                AvailableGrowthPercentileTables = new NotificationList<string>(FetalGrowthIndex.AllowedPercentileTables.Intersect(AvailableGrowthAgeTables), null);

            // The measure folder comes from resource configuration with a relative default and is
            // resolved against the service root path.
            var sysPreferMethodConfigPath = ResourceManager.GetValue("PathManager", "MeasureFolder", @"..\etc\measure");
            var sysPreferMathodConfig = Path.Combine(ServiceManager.RootPath, sysPreferMethodConfigPath, PreferMethodConfigFileName);
            _userPreferMethodConfig = Path.Combine(measureService.GetPath(false), PreferMethodConfigFileName);
            UpdateDefaultPreferMethod(sysPreferMathodConfig, ParameterMetaPriorities.Root);
            UpdateDefaultPreferMethod(_userPreferMethodConfig, ParameterMetaPriorities.UserDefined);
            _measureService.StateChanged += MeasureServiceOnStateChanged;
            _measureService.Settings.SettingChanged += OnMeasureSettingChanged;
            _measureService.ObstetricDataProvider.SelectedFetusIndexChanged += OnObstetricDataProviderSelectedFetusIndexChanged;
            OnMeasureSettingChanged(null, new NotifyEventArgs<string>("EFWTable"));
            OnMeasureSettingChanged(null, new NotifyEventArgs<string>("AutoEFWCalculator"));
        }

        private void MeasureServiceOnStateChanged(object sender, NotifyEventArgs<BaseState> e)
        {
            UpdateExistingResults();
        }

        /// <summary>
        /// Does nothing when the file is missing, unreadable, of another version or empty. Only
        /// groups with more than one candidate method are considered. An entry "A:M" splits into
        /// ["A","M"]: the group is matched by author "A" and the method by Id "M". An entry without
        /// a second part throws on prefer[1]; the exception is logged and the remaining groups are
        /// skipped.
        /// </summary>
        private void UpdateDefaultPreferMethod(string filePath, ParameterMetaPriority priority)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    List<string> prefers;
                    Version version;
                    if (SerializeHelper.XmlDeserialize(filePath, out prefers, out version) && version == Version && prefers != null && prefers.Count > 0)
                    {
                        var preferMethods = prefers.Select(x => x.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries)).ToList();
                        foreach (EFWMethodGroup group in AvailableMethodGroup.Where(x => x.CandidateMethods.Count > 1))
                        {
                            var prefer = preferMethods.Find(x => x[0] == group.AuthorName);
                            if (prefer != null)
                            {
                                var method = group.CandidateMethods.FirstOrDefault(x => x.Id == prefer[1]);
                                if (method != null)
                                    group.DefaultPreferMethod.SetPriorityValue(priority, method);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteLineError("EFW.UpdatePreferMethod failed. error:{0}.", ex);
                }
            }
        }

        protected virtual void OnAutoMethodChanged()
        {
            EventHandler handler = AutoMethodChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnMethodGroupChanged()
        {
            EventHandler handler = MethodGroupChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Acts only while an open exam exists and measuring is Running. Features are filtered
        /// against the static union of dependent items; UpdateEFWValues then narrows them to the
        /// current method's items. Replayed features are left unchanged.
        /// </summary>
        private void UpdateExistingResults()
        {
            var currentExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (currentExam != null && currentExam.CurrentExam != null && !currentExam.CurrentExam.IsClosed)
            {
                if (_measureService.State == MeasurementStatus.Running)
                {
                    var fetus = _measuredResults.TryGetFetusNode(_measureService.ObstetricDataProvider.SelectedFetusIndex);
                    var scan = _measureService.GetScanNode();
                    if (fetus != null && scan != null)
                    {
                        // Scan children are keyed by the fetus index written as an
                        // invariant-culture string.
                        var scanFetus = scan.TryGetItem(_measureService.ObstetricDataProvider.SelectedFetusIndex.ToString(CultureInfo.InvariantCulture));
                        if (scanFetus != null && WorkingMethod != null)
                        {
                            // The lookup is by WorkingMethod.ToString(), the same key used for
                            // EFWMethod.Name.
                            var efwMethod = _availableMethods.TryGetItem(WorkingMethod.ToString());
                            scanFetus.AvgUsOBInfo.EFWMethod = efwMethod;
                        }

                        foreach (var folder in fetus)
                        {
                            foreach (var feature in folder.OfType<MeasuredFeature>())
                            {
                                if (!feature.IsReplayed && DependentItems.Contains(feature.Name))
                                {
                                    foreach (var kvp in RepresentationToFeatureValues(UpdateEFWValues(feature,
                                                                                                      folder,
                                                                                                      scan.ExamDate,
                                                                                                      scan.GestationalAge), _measureService.Settings))
                                    {
                                        // A null entry means that value no longer applies, so it
                                        // is removed rather than left stale from an earlier
                                        // method.
                                        if (kvp.Value == null)
                                            feature.Values.Remove(kvp.Key);
                                        else
                                            feature.UpdateValue(kvp.Key, kvp.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by fetus-index changes and by the results' ChildNodesChanged event; sender and
        /// arguments are ignored.
        /// </summary>
        private void OnObstetricDataProviderSelectedFetusIndexChanged(object sender, EventArgs e)
        {
            if (AutoMethod)
            {
                FetusNode = _measuredResults.TryGetFetusNode(_measureService.ObstetricDataProvider.SelectedFetusIndex);
            }
            UpdateExistingResults();
        }

        private void OnFetusNodeChildNodesChanged(object sender, CollectionChangedArgs<FolderNode> e)
        {
            foreach (var oldFolder in e.RemovedItems)
            {
                oldFolder.ChildNodesChanged -= OnFoldNodeChildNodesChanged;
            }
            foreach (var newFolder in e.AddedItems)
            {
                newFolder.ChildNodesChanged += OnFoldNodeChildNodesChanged;
                OnFoldNodeChildNodesChanged(newFolder, null);
            }
        }

        /// <summary>
        /// The group matches a method against every item name in the changed folder. With the
        /// AC-only group, a folder holding AC yields that method and any other folder yields None.
        /// The sender must be a FolderNode.
        /// </summary>
        private void OnFoldNodeChildNodesChanged(object sender, CollectionChangedArgs<IMeasuredFeature> e)
        {
            if (AutoMethod)
            {
                var items = ((FolderNode)sender).Select(x => x.Name);
                MethodGroup.WorkingMethod = MethodGroup.GetMatchedMethod(items);
            }
        }

        private void OnMeasureSettingChanged(object sender, NotifyEventArgs<string> e)
        {
            if (e.Instance == "EFWTable")
            {
                // First throws if no registered group has an AuthorName equal to the setting.
                MethodGroup = AvailableMethodGroup.First(x => x.AuthorName == _measureService.Settings.EFWTable);
            }
            else if (e.Instance == "AutoEFWCalculator")
            {
                AutoMethod = _measureService.Settings.AutoEFWCalculator;
            }
        }

        private void OnMethodGroupWorkingMethodChanged(object sender, EventArgs e)
        {
            // With no group, WorkingMethod falls back to None, which makes UpdateEFWValues return
            // null.
            WorkingMethod = MethodGroup != null ? MethodGroup.WorkingMethod : MeasureTypes.None;
        }

        protected virtual void OnWorkingMethodChanged()
        {
            EventHandler handler = WorkingMethodChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the centimetre value when the unit converts to centimetres. Otherwise it returns
        /// the metre value when the unit converts to metres. For any other unit it returns NaN.
        /// </summary>
        internal static double GetMeasuredValueInCm(FloatValue measureValue)
        {
            float convertedValue;
            if (UnitExtension.GetConvertibleUnits(Unit.CM).Contains(measureValue.Unit)
                && UnitExtension.TryConvertUnit(measureValue.Value, measureValue.Unit, Unit.CM, out convertedValue))
                return convertedValue;
            if (UnitExtension.GetConvertibleUnits(Unit.M).Contains(measureValue.Unit)
                && UnitExtension.TryConvertUnit(measureValue.Value, measureValue.Unit, Unit.M, out convertedValue))
                return convertedValue;
            return Double.NaN;
        }

        /// <summary>
        /// Returns null when the working method is None, when the feature is not one of its inputs,
        /// or when the estimate is NaN. Input values are gathered from the same folder. The EFW
        /// table setting serves as the table name for both growth age and percentile.
        /// </summary>
        internal EFWRepresentation UpdateEFWValues(IMeasuredFeature feature, FolderNode folder, DateTime examDate, int? gaInDaysByLMP)
        {
            EFWRepresentation efw = null;
            if (WorkingMethod != MeasureTypes.None)
            {
                var depItems = MethodGroup.GetDependentItems(WorkingMethod);
                if (depItems.Contains(feature.Name))
                {
                    var paramValues = ValueReferenceProcessor.FindReferenceValues(folder, feature, depItems);
                    var efwValue = MethodGroup.EstimateFetalWeight(WorkingMethod, paramValues);

                    if (!Single.IsNaN(efwValue.Value))
                    {
                        efw = new EFWRepresentation(efwValue, _measureService.Settings.EFWTable);
                        efw.FetalGrowthIndex = new FetalGrowthIndex(OBTableCategory.EFW, efw, "EFW", _measureService.Settings.EFWTable, _measureService.Settings.EFWTable, examDate, gaInDaysByLMP);
                    }
                }
            }
            return efw;
        }

        /// <summary>
        /// The result always holds all three keys, and a null value tells UpdateExistingResults to
        /// remove that value. GA is set only when shown and the growth age did not fail. It is
        /// stored in days and displayed in the configured GA unit.
        /// </summary>
        internal static IReadableDictionary<ValueBase> RepresentationToFeatureValues(EFWRepresentation representation, IMeasurementSettings setting)
        {
            var representations = new NotifyDictionary<ValueBase>()
                           {
                               {"EFW", null},
                               {GA, null},
                               {EDD, null}
                           };
            if (representation != null)
            {
                representations["EFW"] = representation;
                var index = representation.FetalGrowthIndex;
                if (setting.ShowGA && index.GrowthAge.Status != GrowthIndexValueStatus.Failed)
                {
                    representations[GA] = new FloatValue(GA)
                    {
                        WorksheetAffinity = false,
                        Description = GA,
                        Unit = Unit.DAY,
                        TargetUnit = setting.GAUnit,
                        Value = index.GrowthAge.Days,
                    };
                }
                if (setting.ShowEDD)
                {
                    if (index.EstimateDueDate.HasValue)
                    {
                        // The due date is stored as its tick count, with ticks as both stored and
                        // display unit.
                        representations[EDD] = new FloatValue(EDD)
                        {
                            WorksheetAffinity = false,
                            Description = EDD,
                            Value = index.EstimateDueDate.Value.Ticks,
                            Unit = Unit.TICKS,
                            TargetUnit = Unit.TICKS,
                        };
                    }
                }
            }
            return representations;
        }
    }

}
