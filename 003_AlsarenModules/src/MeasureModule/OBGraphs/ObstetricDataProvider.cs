/*
 * Supplies obstetric reference data to measurement code: gestational-age, fetal-growth and EFW
 * table descriptions loaded from XML folders, percentile and gestational-age lookups against
 * loaded tables, fetal BPS scoring methods, and the fetus count and selected-fetus index of the
 * current exam. The constructor loads factory GA and FG tables, keeps copies of them, and merges
 * user-defined tables on top through UpdateOBTables, which can be called again later to re-merge.
 * Initialize must be called before the fetus state is live: it hooks the running exam's
 * CurrentExamChanged and the measure service's WorkingAppplicationChanged. From then on every exam
 * switch or FetusNumber change resets TotalFetuses and the selected index, which raise their own
 * change events. Loaded OBTable objects are cached by their description instance, so repeated
 * lookups of the same item reuse one table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasurementModule.Infrastructure.OBTables;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Mode.Interfaces;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    internal class ObstetricDataProvider : IObstetricDataProvider 
    {
        #region Private fields
        /// <summary>
        /// Measure service whose WorkingApplication decides whether a fetus is selected; its change
        /// event is subscribed in Initialize.
        /// </summary>
        private readonly IMeasureService _measureServiceImpl;
        private readonly MeasureServiceImpl.MeasuredResults _measureResults;
        private IRunningExam _runningExam;
        private ExamInfo _currentExam;
        /// <summary>
        /// -1 when the working application is not obstetric, otherwise the zero-based fetus index;
        /// changed only through the SelectedFetusIndex setter so the event fires.
        /// </summary>
        private int _selectedFetusIndex;
        /// <summary>
        /// Tables already loaded by GetOBTable, searched by reference identity of their Description
        /// before any file is read again.
        /// </summary>
        private readonly List<OBTable> _cachedOBTables;

        /// <summary>
        /// Starts as an empty dictionary so EFW lookups still work, finding nothing, when the
        /// product turns EFW support off and the constructor skips loading.
        /// </summary>
        private readonly Dictionary<string, List<OBTableDescription>> _efwTables = new Dictionary<string, List<OBTableDescription>>();
        /// <summary>
        /// Current GA and FG maps, rebuilt by UpdateOBTables as the factory tables plus any
        /// user-defined additions.
        /// </summary>
        private Dictionary<string, List<OBTableDescription>> _gaTables;
        private Dictionary<string, List<OBTableDescription>> _fgTables;

        /// <summary>
        /// Factory-only GA and FG maps, kept unchanged as the base that every UpdateOBTables call
        /// starts from.
        /// </summary>
        private readonly Dictionary<string, List<OBTableDescription>> _gaRootTables;
        private readonly Dictionary<string, List<OBTableDescription>> _fgRootTables;

        /// <summary>
        /// Static, so one list is shared by all instances; filled once by the static constructor.
        /// </summary>
        private static readonly NamedList<StringParameter> _obSpecificItems;
        private int _totalFetuses;
        #endregion 

        #region Constructors
        /// <summary>
        /// Builds the shared specific-item list in two passes. First it takes every string
        /// parameter of the system settings in section "GATableForSpecificItem". Then it adds each
        /// OBTableRedirect app-setting pair only when no parameter of that name exists yet, so a
        /// system-setting entry wins over a redirect of the same key. When the system setting
        /// service is missing, only the redirect entries end up in the list.
        /// </summary>
        static ObstetricDataProvider()
        {
            // Load setting items from system setting
            _obSpecificItems = new NamedList<StringParameter>(4);
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSetting != null)
            {
                foreach (var parameter in systemSetting.Parameters)
                {
                    var stringParam = parameter as StringParameter;
                    if ((stringParam != null) && (stringParam.Meta.Section == "GATableForSpecificItem"))
                    {
                        _obSpecificItems.Add(stringParam);
                    }
                }
            }

            // Load OB table redirecting setting from app settings
            var redirectDic = ResourceManager.AppSetting("OBTableRedirect");
            foreach (var kvp in redirectDic)
            {
                var stringParm = _obSpecificItems.TryGetItem(kvp.Key);
                if (stringParm == null)
                {
                    stringParm = new StringParameter(new StringMeta(kvp.Key)) { Name = kvp.Key, Value = kvp.Value };
                    _obSpecificItems.Add(stringParm);
                }
            }
        }

        /// <summary>
        /// Order matters here: the root copies must exist before UpdateOBTables reads them, and
        /// _bpsMethodParsers must be set before LoadBPSMethods looks up parsers by name. A null
        /// measure service is not checked here but is used later by Initialize and
        /// UpdateSelectedFetusIndex.
        /// </summary>
        internal ObstetricDataProvider(IMeasureService measureServiceImpl, MeasureServiceImpl.MeasuredResults results)
        {
            if (results == null) throw new ArgumentNullException("results");

            _measureServiceImpl = measureServiceImpl;
            _measureResults = results;

            //load OB tables in root path
            var tableFolder = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "OBTableFolder", @"..\etc\OBTables"));

            _gaTables = LoadOBTables(OBTableCategory.GA, tableFolder, TablePriorityEnum.Root);
            _fgTables = LoadOBTables(OBTableCategory.FG, tableFolder, TablePriorityEnum.Root);
            // These are shallow copies of the factory dictionaries. UpdateOBTables rebuilds from
            // them each time, so user tables can be merged again without reloading the factory
            // files.
            _gaRootTables = _gaTables.ToDictionary(x => x.Key, x => x.Value);
            _fgRootTables = _fgTables.ToDictionary(x => x.Key, x => x.Value);
            UpdateOBTables();

            //Check whether it support EFW
            if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEFW", 1) != 0)
            {
                _efwTables = LoadOBTables(OBTableCategory.EFW, tableFolder, TablePriorityEnum.Root);
            }
            
            _cachedOBTables = new List<OBTable>();

            // Load BPS methods
            var methods = new NamedList<IFetalBPSMethodParser>(4) { new SingleWithConditionFetalBPSMethodParser() };
            _bpsMethodParsers = methods;
            _bpsMethods = new NamedList<IFetalBPSMethod>(LoadBPSMethods(Path.Combine(tableFolder, "BPS")));
        }
        #endregion Constructors

        #region IObstetricDataProvider Members
        public EFW EFW { get; internal set; }


        /// <summary>
        /// Selected fuchs index
        /// <remarks>-1 for ob beyond fetus number</remarks>
        /// </summary>
        public int SelectedFetusIndex
        {
            // The setter raises SelectedFetusIndexChanged only on a real change, so assigning the
            // same index twice fires one event.
            get { return _selectedFetusIndex; }
            set
            {
                if (_selectedFetusIndex != value)
                {
                    _selectedFetusIndex = value;
                    OnSelectedFetusIndexChanged();
                }
            }
        }

        /// <summary>
        /// OB 
        /// </summary>
        public int TotalFetuses
        {
            get { return _totalFetuses; }
            // Set only from OnObInfoPropertyChanged; like the selected index, it raises its event
            // only when the value differs.
            private set
            {
                if (_totalFetuses != value)
                {
                    _totalFetuses = value;
                    OnTotalFetusesChanged();
                }
            }
        }

        public static INamedList<StringParameter> ObSpecificItems
        {
            get { return _obSpecificItems; }
        }

        public event EventHandler SelectedFetusIndexChanged;
        public event EventHandler TotalFetusesChanged;

        protected virtual void OnTotalFetusesChanged()
        {
            var handler = TotalFetusesChanged;
            if (handler != null)  handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// return table authors by category
        /// </summary>
        public IReadableList<string> GetTableAuthors(OBTableCategory category)
        {
            var result = new NotificationList<string>();
            switch (category)
            {
                case OBTableCategory.GA:
                    result.AddRange(_gaTables.Keys);
                    break;
                case OBTableCategory.FG:
                    result.AddRange(_fgTables.Keys);
                    break;
                case OBTableCategory.EFW:
                    result.AddRange(_efwTables.Keys);
                    break;
                default:
                    throw new NotSupportedException();
            }

            return result;
        }

        /// <summary>
        /// return table authors by category and author
        /// </summary>
        public IReadableList<OBTableDescription> GetTableDescriptions(OBTableCategory category, string author)
        {
            // A trailing "*" on the author is dropped before lookup, so "Abc*" finds the tables
            // stored under "Abc"; the same trim appears in TableExists, TablePriority and
            // GetOBTable.
            if (author.EndsWith("*"))
            {
                author = author.Substring(0, author.Length - 1);
            }
            // An unknown author yields an empty list rather than null.
            var result = new NotificationList<OBTableDescription>(4);
            List<OBTableDescription> tables;
            switch (category)
            {
                case OBTableCategory.GA:
                    if (_gaTables.TryGetValue(author, out tables))
                        result.AddRange(tables);
                    break;
                case OBTableCategory.FG:
                    if (_fgTables.TryGetValue(author, out tables))
                        result.AddRange(tables);
                    break;
                case OBTableCategory.EFW:
                    if (_efwTables.TryGetValue(author, out tables))
                        result.AddRange(tables);
                    break;
                default:
                    throw new NotSupportedException();
            }
            return result;
        }

        /// <summary>
        /// Runs the exam-change handler once by hand so fetus count and selection reflect the exam
        /// already open, not just later changes.
        /// </summary>
        public void Initialize(IRunningExam runningExam)
        {
            if (runningExam == null) throw new ArgumentNullException("runningExam");

            _runningExam = runningExam;
            // Important: listen CurrentExamChanged event to refresh fetus number and selected index,
            // It is importance to measured value and item calculation
            _runningExam.CurrentExamChanged += RunningExamOnCurrentExamChanged;
            RunningExamOnCurrentExamChanged(null, null);

            _measureServiceImpl.WorkingAppplicationChanged += OnWorkingAppplicationChanged;
        }

        /// <summary>
        /// Switching applications resets the selection: index 0 in an obstetric application, -1
        /// otherwise.
        /// </summary>
        private void OnWorkingAppplicationChanged(object sender, EventArgs e)
        {
            UpdateSelectedFetusIndex();
        }

        private void UpdateSelectedFetusIndex()
        {
            // Not an OB application: no fetus is selected.
            if (!MeasureApplication.IsOBApplication(_measureServiceImpl.WorkingApplication))
            {
                SelectedFetusIndex = -1;
                return;
            }

            // Select the first fetus
            SelectedFetusIndex = 0;
        }

        /// <summary>
        /// Returns false for a null or empty author. For EFW the author must have at least one
        /// description and its name must appear as a substring of measureItem, for example author
        /// "Abc" matches item "EFW Abc"; the description's own nomenclature is not checked. For GA
        /// and FG a description must match measureItem exactly. Any other category leaves tables
        /// null and returns false.
        /// </summary>
        public bool TableExists(OBTableCategory category, string author, string measureItem)
        {
            if (string.IsNullOrEmpty(author)) return false;
            if (author.EndsWith("*"))
            {
                author = author.Substring(0, author.Length - 1);
            }
            List<OBTableDescription> tables = null;
            if (category == OBTableCategory.EFW)
            {
                if (_efwTables.TryGetValue(author, out tables) && tables.Count > 0 
                    && measureItem.Contains(author) )
                {
                    return true;
                }
                return false;
            }
            switch (category)
            {
                case OBTableCategory.GA:
                    _gaTables.TryGetValue(author, out tables);
                    break;
                case OBTableCategory.FG:
                    _fgTables.TryGetValue(author, out tables);
                    break;
            }

            return ((tables != null) && (tables.Count > 0) && tables.Any(x => x.MeasureNomenclature == measureItem));
        }
        //若找不到则设置为TablePriorityEnum.NotSet，去查找ob文件夹默认值
        //若Table存在，则按照表更新优先级处理
        /// <summary>
        /// 判断表的优先级
        /// </summary>
        /// <param name="category">OBTableCategory</param>
        /// <param name="author">用户定义名称</param>
        /// <param name="measureItem">测量指标名称</param>
        /// <returns>NotSet为无此表，UserDefined为用户表，Root为出厂表</returns>
        public TablePriorityEnum TablePriority(OBTableCategory category, string author, string measureItem)
        {
            // The "*" trim runs before the empty check, so the author must not be null here.
            if(author.EndsWith("*"))
            {
               author=author.Substring(0, author.Length - 1);
            }
            TablePriorityEnum priority = TablePriorityEnum.NotSet;
            if (string.IsNullOrEmpty(author))
            {
                return priority;
            }
            List<OBTableDescription> tableDescription = null;
            // EFW tables are only loaded from the factory folder, so an existing EFW table always
            // reports Root.
            if (category == OBTableCategory.EFW)
            {
                if (TableExists(category, author, measureItem))
                {
                    return TablePriorityEnum.Root;
                }
                return priority;
            }
            switch (category)
            {
                case OBTableCategory.GA:
                    _gaTables.TryGetValue(author, out tableDescription);
                    break;
                case OBTableCategory.FG:
                    _fgTables.TryGetValue(author, out tableDescription);
                    break;
            }

            if ((tableDescription != null) && (tableDescription.Count > 0))
            {
                // The description's Priority was stamped at load time: Root for factory files,
                // UserDefined for user files added by UpdateOBTables, so a factory entry for the
                // same item always wins.
                var result = tableDescription.Find(x => x.MeasureNomenclature == measureItem);
                if(result != null)
                {
                    return result.Priority;
                }
            }
            return priority;
        }

        /// <summary>
        /// Computes the percentile of a measurement at a gestational age. Status stays Failed, with
        /// NaN outputs, when the table type is neither kind handled, when the table's
        /// measured-value unit differs from the unit of its SD or MIN column, or when the
        /// measurement cannot be converted into that unit. Otherwise the percentile is always
        /// written, and limitation holds the table bound it crossed when the status is
        /// OutOfTableRange.
        /// </summary>
        public GrowthIndexValueStatus TryLookupPercentileFromTable(OBTable table, float measureValue, Unit measureValueUnit, float gaInDays, out float percentile, out float limitation)
        {
            var enableStatus = GrowthIndexValueStatus.Failed;
            percentile = float.NaN;
            limitation = float.NaN;
            if (table.TableType == TableType.NormalDistribution)
            {
                var tableUnit = table.GetMeasuredValueUnit();
                var tableValue = 0f;
                if (tableUnit == table.GetValuePatternUnit("SD") 
                    && UnitExtension.TryConvertUnit(measureValue, measureValueUnit, tableUnit, out tableValue))
                {
                    // Normal Distribution
                    var matchTableLine = table.SearchByGrowthAge(gaInDays);
                    var measuredValue = (double)matchTableLine.MeasuredValue;
                    var sd = matchTableLine.Datas.Find(x => x.Description == "SD").Value;
                    // A zero SD would make the CDF meaningless, so the lookup fails outright.
                    if (sd == 0)
                    {
                        return GrowthIndexValueStatus.Failed;
                    }
                    // Set before the range test so that only a percentile inside 0.05 to 0.95 is
                    // upgraded to Success.
                    enableStatus = GrowthIndexValueStatus.OutOfTableRange;
                    percentile = ((float)NormalDistribution.CDF(measuredValue, sd, tableValue));
                    if (percentile < 0.05)
                    {
                        limitation = 0.05f;
                    }
                    else if (percentile > 0.95)
                    {
                        limitation = 0.95f;
                    }
                    else
                    {
                        enableStatus = GrowthIndexValueStatus.Success;
                    }
                }
            }
            else if (table.TableType == TableType.Percentage)
            {
                // Percentage tables give values at fixed percentiles; an SD is estimated from them
                // and a normal distribution is assumed around the row's measured value.
                var tableUnit = table.GetMeasuredValueUnit();
                var tableValue = 0f;
                if ((tableUnit == table.GetValuePatternUnit("MIN")) && UnitExtension.TryConvertUnit(measureValue, measureValueUnit, tableUnit, out tableValue))
                {
                    var matchTableLine = table.SearchByGrowthAge(gaInDays);
                    // The row must hold exactly one entry more than there are percentile points in
                    // TableRange; otherwise the status stays Failed.
                    if (matchTableLine.Datas.Count - 1 == table.TableRange.Count)
                    {

                        var estimatedSd = new double[table.TableRange.Count];
                        double measuredValue = matchTableLine.MeasuredValue;
						int sdNumIndex = 0;
                        
                        // Each entry in the table's unit is paired, in order, with the next
                        // TableRange percentile. Its SD estimate is the distance from the mean
                        // divided by that percentile's standard z-score. Example: mean 50 and a
                        // 10th-percentile value of 45 give (45 - 50) / -1.2816, about 3.90.
                        foreach (var floatValue in matchTableLine.Datas)
                        {
                            if (floatValue.Unit == tableUnit)
                            {
                                var sdOfPercentage = NormalDistribution.InvCDF(0, 1, table.TableRange[sdNumIndex]);
                                estimatedSd[sdNumIndex] = (floatValue.Value - measuredValue) / sdOfPercentage;
								sdNumIndex += 1;
                            }
                        }
                        double finalSd;
                        if (estimatedSd.Length == 1)
                        {
                            finalSd = estimatedSd[0];
                        }
                        else
                        {
                            // Below the mean the SD is the average of the lower half of the
                            // estimates; with two estimates that is just the first.
                            finalSd = estimatedSd.Take(estimatedSd.Length/2).Average();
                        }
                        if (tableValue > measuredValue)
                        {
                            // Above the mean the SD is mirrored about the overall average. With
                            // estimates 4 and 6: the lower half gives 4, and 5 * 2 - 4 gives 6,
                            // the upper estimate.
                            finalSd = estimatedSd.Average()*2 - finalSd;
                        }
                        var lowerRange = table.TableRange[0];
                        double upperRange;
                        // With a single percentile point there is no upper table value, so the
                        // median 0.5 serves as the upper bound.
                        if (table.TableRange.Count == 1)
                        {
                            upperRange = 0.5;
                        }
                        else
                        {
                            upperRange = table.TableRange[table.TableRange.Count - 1];
                        }
                        enableStatus = GrowthIndexValueStatus.OutOfTableRange;
                        percentile = (float) NormalDistribution.CDF(measuredValue, finalSd, tableValue);
                        if (percentile < lowerRange)
                        {
                            limitation = (float) lowerRange;
                        }
                        else if (percentile > upperRange)
                        {
                            limitation = (float) upperRange;
                        }
                        else
                        {
                            enableStatus = GrowthIndexValueStatus.Success;
                        }
                    }
                }
            }
            return enableStatus;
        }

        /// <summary>
        /// Converts the measurement into the table's unit and interpolates the matching age. A
        /// conversion failure leaves Failed; no interpolated age (the value lies outside the table)
        /// gives OutOfTableRange. The age is converted to days and rounded to a whole day.
        /// Math.Round rounds midpoints to even by default, so 73.5 days becomes 74 and 72.5 becomes
        /// 72. A failed day conversion also leaves Failed.
        /// </summary>
        public GrowthIndexValueStatus TryLookupGestationalAgeFromTable(OBTable table, float measureValue,
            Unit measureValueUnit, out float growthAge)
        {
            growthAge = float.NaN;
            var enableStatus = GrowthIndexValueStatus.Failed;
            var tableValue = 0f;
            var measureItemUnit = table.GetMeasuredValueUnit();
            if (UnitExtension.TryConvertUnit(measureValue, measureValueUnit, measureItemUnit, out tableValue))
            {
                var ageOfFloatValue = table.GetGrowthAgeByLinearInterpolation(tableValue);
                if (ageOfFloatValue != null)
                {
                    float growthAgeInDays;
                    if (UnitExtension.TryConvertUnit(ageOfFloatValue.Value, ageOfFloatValue.Unit, Unit.Day,
                        out growthAgeInDays))
                    {
                        growthAge = (float)Math.Round(growthAgeInDays, 0);
                        enableStatus = GrowthIndexValueStatus.Success;
                    }
                }
                else
                {
                    enableStatus = GrowthIndexValueStatus.OutOfTableRange;
                }
            }
            return enableStatus;
        }
        #endregion IObstetricDataProvider Members

        #region RunningExam
        /// <summary>
        /// current exam has changed, reset data sources
        /// </summary>
        private void RunningExamOnCurrentExamChanged(object sender, EventArgs e)
        {
            // Unsubscribe PropertyChange event of old OBInfo instance
            if (_currentExam != null)
            {
                // The old OBInfo handler must be detached first, or a previous exam's fetus-number
                // edits would keep changing this provider's state.
                _currentExam.OBInfo.PropertyChanged -= OnObInfoPropertyChanged;
            }

            _currentExam = _runningExam.CurrentExam;

            // Subscribe PropertyChanged event of new OBInfo instance
            if (_currentExam != null)
            {
                _currentExam.OBInfo.PropertyChanged += OnObInfoPropertyChanged;
            }

            // Manually refresh fetus number because OBInfo of new current exam may has.
            OnObInfoPropertyChanged(null, new PropertyChangedEventArgs("FetusNumber"));
        }

        private void OnObInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FetusNumber matters; other OBInfo properties are ignored.
            if (e.PropertyName == "FetusNumber")
            {
                if ((_currentExam != null) && (_currentExam.OBInfo.FetusNumber.HasValue))
                {
                    TotalFetuses = _currentExam.OBInfo.FetusNumber.Value;
                }
                else
                {
                    // With no exam or no fetus number recorded, one fetus is assumed.
                    TotalFetuses = 1;
                }

                // Any fetus-count refresh also resets the selection to the first fetus, or to -1
                // outside an obstetric application.
                UpdateSelectedFetusIndex();
            }
        }

        #endregion RunningExam

        #region GA ---GestationAge and FG ---FetusGrowth

        /// <summary>
        /// Replaces the GA and FG maps with fresh merges of the factory copies and whatever user
        /// files exist now, so it picks up user tables added or removed since the last call.
        /// </summary>
        public void UpdateOBTables()
        {

            _gaTables = UpdateOBTables(OBTableCategory.GA, _gaRootTables);
            _fgTables = UpdateOBTables(OBTableCategory.FG, _fgRootTables);
        }

        private Dictionary<string, List<OBTableDescription>> UpdateOBTables(OBTableCategory category,Dictionary<string, List<OBTableDescription>> rootTablesDict)
        {
            // The dictionary and its lists are copied, so the Add calls below leave the root lists
            // as loaded.
            var result = rootTablesDict.ToDictionary(x => x.Key, x => new List<OBTableDescription>(x.Value)); //copy root tables

            // User tables live under the user-defined path; if that resolved folder has no GA or
            // FG subfolder, LoadOBTables returns an empty map and the result equals the factory
            // tables.
            var userDefineRoot =
                Path.Combine(ServiceManager.UserDefinedPath,
                    ResourceManager.GetValue<string>("PathManager", "OBTableFolder", "OBTables"));
            var userDefineTables = LoadOBTables(category, userDefineRoot, TablePriorityEnum.UserDefined);
            //userdefine tables first
            foreach (var table in userDefineTables)
            {
                // For an author the factory already has, only user items with a nomenclature the
                // factory lacks are added; a factory item with the same name is kept. An author
                // unknown to the factory is added with its whole user list.
                if (result.ContainsKey(table.Key))
                    //先根据表名字找，然后去查具体检查项，若厂家表中没有该检查项则添加用户表中的数据，若查不到表名则添加新表
                {
                    foreach (var tableDescription in table.Value)//检查用户表中具体的检查，若厂家表中没有则添加
                    {
                        if (!result[table.Key].Exists(x => x.MeasureNomenclature == tableDescription.MeasureNomenclature))
                        {
                            result[table.Key].Add(tableDescription);
                        }
                    }
                }
                else
                    //if not exists add it
                {
                    result.Add(table.Key, table.Value);
                }                
            }
            return result;
        }

        /// <summary>
        /// category, OBTables root path
        /// /// <return>return  author and measureItem structure</return>
        /// </summary>
        public static Dictionary<string, List<OBTableDescription>> LoadOBTables(OBTableCategory category, string OBTablesFolder, TablePriorityEnum priorityEnum)
        {
            var obTables = new Dictionary<string, List<OBTableDescription>>();

            #region Find OBTables path
            //OBTables/GA | OBTables/FG | OBTables/EFW
            OBTablesFolder = Path.Combine(OBTablesFolder, category.ToString());
            if (!Directory.Exists(OBTablesFolder))
            {
                return obTables;   // return a empty dictionary meaning no OBTables exists.
            }

            #endregion

            // Under the National scene every table is Human. Under International the species is
            // the SpeciesMap entry whose value equals the author name, ignoring case, else Human.
            // For any other scene value the author key is created with an empty list, which
            // TableExists treats as no table.
            var applicableSceneMode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            foreach (var xmlFile in Directory.EnumerateFiles(OBTablesFolder, "*.xml", SearchOption.AllDirectories))
            {
                var dirName = Path.GetFileName(Path.GetDirectoryName(xmlFile));
                var authorName = Path.GetFileNameWithoutExtension(xmlFile);
                if (!obTables.ContainsKey(authorName))
                {
                    obTables[authorName] = new List<OBTableDescription>();
                }

                if (applicableSceneMode == (int) Scenes.National)
                {
                    obTables[authorName].Add(new OBTableDescription(xmlFile, authorName, dirName, category, SpeciesType.Human, priorityEnum));
                }
                else if (applicableSceneMode == (int)Scenes.International)
                {
                    SpeciesType species = SpeciesType.Human;
                    foreach (var specie in ApplicationInfo.SpeciesMap)
                    {
                        if (authorName.ToUpper().Equals(specie.Value.ToUpper()))
                        {
                            species = specie.Key;
                            break;
                        }
                    }
                    obTables[authorName].Add(new OBTableDescription(xmlFile, authorName, dirName, category, species, priorityEnum));
                }
            }
            return obTables;
        }

        /// <summary>
        /// Picks the description and returns its loaded table, loading and caching it on first use.
        /// EFW takes the author's first description whatever the nomenclature; GA and FG need an
        /// exact nomenclature match. When nothing matches, an error is logged and null is returned,
        /// so callers must handle null.
        /// </summary>
        public OBTable GetOBTable(OBTableCategory category, string author, string measureNomenclature)
        {
            if (author.EndsWith("*"))
            {
                author = author.Substring(0, author.Length - 1);
            }

            Dictionary<string, List<OBTableDescription>> obTables = null;
            switch (category)
            {
                case OBTableCategory.EFW: obTables = _efwTables; break;
                case OBTableCategory.GA: obTables = _gaTables; break;
                case OBTableCategory.FG: obTables = _fgTables; break;
            }

            if (obTables != null)
            {
                OBTableDescription obTableDescription = null;
                List<OBTableDescription> descriptions;
                if (obTables.TryGetValue(author, out descriptions))
                {
                    if (obTables == _efwTables)
                    {
                        obTableDescription = descriptions.FirstOrDefault();
                    }
                    else
                    {
                        obTableDescription = descriptions.FirstOrDefault(x => x.MeasureNomenclature == measureNomenclature);    
                    }
                    
                }

                if (obTableDescription != null)
                {
                    // The cache matches by reference, not by value. Factory descriptions survive
                    // UpdateOBTables as the same instances, so their tables stay cached. User
                    // descriptions are new instances after each merge, so their tables are loaded
                    // again.
                    foreach (var cachedTable in _cachedOBTables)
                    {
                        if (ReferenceEquals(cachedTable.Description, obTableDescription))
                        {
                            return cachedTable;
                        }
                    }

                    var newObTable = OBTable.Load(obTableDescription);
                    _cachedOBTables.Add(newObTable);
                    return newObTable;
                }
            }
            
            Alsaren.Infrastructure.Logger.WriteLineError("OB table {0} for measure item {1} not found.", author, measureNomenclature);
            
            
            return null;
        }
        #endregion

        #region SelectedFetusIndex

        protected virtual void OnSelectedFetusIndexChanged()
        {
            EventHandler handler = SelectedFetusIndexChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion SelectedFetusIndex

        #region Fetal BPS Methods

        private void OnCurrentMethodChanged()
        {
        }

        private IFetalBPSMethod _currentMethod;
        private readonly NamedList<IFetalBPSMethod> _bpsMethods;
        private readonly NamedList<IFetalBPSMethodParser> _bpsMethodParsers;

        public INamedList<IFetalBPSMethod> BPSMethods
        {
            get { return _bpsMethods; }
        }

        public IFetalBPSMethod CurrentMethod
        {
            get
            {
                return _currentMethod;
            }
            private set
            {
                if (_currentMethod != value)
                {
                    _currentMethod = value;
                    OnCurrentMethodChanged();
                }
            }
        }

        /// <summary>
        /// Load fetal bps method template from files.
        /// </summary>
        private IEnumerable<IFetalBPSMethod> LoadBPSMethods(string bpsFolder)
        {
            var result = new NamedList<IFetalBPSMethod>(4);
            if (!string.IsNullOrEmpty(bpsFolder) && Directory.Exists(bpsFolder))
            {
                foreach (var file in Directory.EnumerateFiles(bpsFolder, "*.xml", SearchOption.AllDirectories))
                {
                    try
                    {
                        var rootNode = new XmlDocument();
                        rootNode.Load(file);
                        var rootElement = rootNode.SelectSingleNode("BPS") as XmlElement;
                        // A file whose root element is not "BPS" is rejected here and reaches the
                        // catch below.
                        if (rootElement == null) throw new InvalidOperationException("Invalid BPS table file.");

                        var methodType = SerializeHelper.ParseAttributeValue(rootElement, "MethodType", "SingleWithCondition");
                        var parser = _bpsMethodParsers.TryGetItem(methodType);
                        if (parser != null)
                        {
                            var bpsMethod = parser.Parse(rootElement);
                            if (bpsMethod != null)
                            {
                                result.Add(bpsMethod);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed load BPS meta from file: {0}", ex.Message, file);
                    }
                }
            }
            return result;
        }
        

        #endregion Fetal BPS Methods

        #region Static helpers

        /// <summary>
        /// Static entry points that route BPS point and result serialization to the private nested
        /// types, so outside code can convert them without seeing those types.
        /// </summary>
        public static XmlElement BPSPointToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return FetalBPSPoint.ToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSPoint(object context, XmlElement xmlElement)
        {
            return FetalBPSPoint.ToObject(context, xmlElement);
        }


        public static XmlElement BPSResultToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return FetalBPSResult.ToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSResult(object context, XmlElement xmlElement)
        {
            return FetalBPSResult.ToObject(context, xmlElement);
        }

        #endregion Static helpers

        #region Nested types

        /// <summary>
        /// A score of one BPS item: its name, the points it gives and a description. Equality is by
        /// value over all three fields.
        /// </summary>
        private class FetalBPSPoint : IFetalBPSPoint, ISerializableData, IEquatable<IFetalBPSPoint>, IEquatable<FetalBPSPoint>
        {
            public string ItemName { get; private set; }
            public int Point { get; private set; }
            public string Description { get; private set; }

            string ISerializableData.TypeName { get { return TypeName; } }

            #region Constructor

            public FetalBPSPoint(string itemName, int point, string description)
            {
                Point = point;
                Description = description;
                ItemName = itemName;
            }

            private FetalBPSPoint() { }

            #endregion Constructor

            #region Compare

            public bool Equals(FetalBPSPoint other)
            {
                if (other == null) return false;
                if (ReferenceEquals(this, other)) return true;

                // ItemName, Point and Description must all match; two points with the same score
                // but different descriptions differ.
                return other.Point == Point && other.ItemName == ItemName && other.Description == Description;
            }

            public bool Equals(IFetalBPSPoint other)
            {
                return Equals(other as FetalBPSPoint);
            }

            /// <summary>
            /// Requires exactly this type, so an object of another IFetalBPSPoint implementation
            /// never compares equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != typeof (FetalBPSPoint)) return false;
                return Equals((FetalBPSPoint) obj);
            }

            /// <summary>
            /// XOR of the same three fields used by Equals keeps equal points at equal hash codes.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    return (ItemName.GetHashCode() ^ Point.GetHashCode() ^ Description.GetHashCode());
                }
            }

            public static bool operator ==(FetalBPSPoint left, FetalBPSPoint right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(FetalBPSPoint left, FetalBPSPoint right)
            {
                return !Equals(left, right);
            }

            /// <summary>
            /// These calls go to object.Equals, which checks for the same reference or two nulls
            /// and then uses the Equals(object) override; mixing in another IFetalBPSPoint
            /// implementation therefore gives false.
            /// </summary>
            public static bool operator ==(IFetalBPSPoint left, FetalBPSPoint right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(IFetalBPSPoint left, FetalBPSPoint right)
            {
                return !Equals(left, right);
            }

            public static bool operator ==(FetalBPSPoint left, IFetalBPSPoint right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(FetalBPSPoint left, IFetalBPSPoint right)
            {
                return !Equals(left, right);
            }

            #endregion Compare

            #region Serializable

            private const string TypeName = "Measure.FetalBPSPoint";

            /// <summary>
            /// Returns null for any object that is not a FetalBPSPoint instead of throwing.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
            {
                var instance = obj as FetalBPSPoint;
                if (instance != null)
                {
                    return instance.Serialize(xmlDoc);
                }

                return null;
            }

            /// <summary>
            /// A null element gives null; otherwise missing attributes fall back to empty strings
            /// and a 0 point.
            /// </summary>
            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    var result = new FetalBPSPoint();
                    result.Initailize(xmlElement, null);
                    return result;
                }

                return null;
            }

            /// <summary>
            /// this object's serialize data
            /// </summary>
            public XmlElement Serialize(XmlDocument xmlDoc)
            {
                // The attributes written here are the ones Initailize reads back, plus TypeName.
                var result = xmlDoc.CreateElement("BPSPoint");
                result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
                result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ItemName", ItemName));
                result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Point", Point));
                result.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", Description));
                return result;
            }

            /// <summary>
            /// Initailize by xml element
            /// </summary>
            public void Initailize(XmlElement xmlElement, object context)
            {
                ItemName = SerializeHelper.ParseAttributeValue(xmlElement, "ItemName", string.Empty);
                Point = SerializeHelper.ParseAttributeValue(xmlElement, "Point", 0);
                Description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
            }

            #endregion Serializable
        }

        /// <summary>
        /// One BPS criterion with its possible scores; the same list is exposed mutable to the
        /// parser and read-only through the interface.
        /// </summary>
        private class FetalBPSItem : IFetalBPSItem, INamedObject<string>
        {
            private readonly NotificationList<IFetalBPSPoint> _points;

            public string Name { get; private set; }

            public NotificationList<IFetalBPSPoint> Points { get { return _points; } }

            IReadableList<IFetalBPSPoint> IFetalBPSItem.Points { get { return _points; } }
            public string Description { get; private set; }
            public string Observation { get; private set; }

            public FetalBPSItem(string name, string description, string observation)
            {
                Name = name;
                Description = description;
                _points = new NotificationList<IFetalBPSPoint>();
                Observation = observation;
            }
        }

        /// <summary>
        /// A BPS scoring method: items to score, results keyed by name, and an optional condition
        /// item whose own score can select a more specific result.
        /// </summary>
        private class FetalBPSMethod : IFetalBPSMethod, INamedObject<string>
        {
            private readonly NamedList<IFetalBPSItem> _parameters;
            private readonly NamedList<IFetalBPSResult> _results;
            private readonly string _additionalCondition;

            public string Author { get; private set; }

            string INamedObject<string>.Name { get { return Author; } }

            public string Description { get; private set; }
            public INamedList<IFetalBPSItem> Parameters { get { return _parameters; } }
            public INamedList<IFetalBPSResult> Results { get { return _results; } }

            public FetalBPSMethod(string author, string description, string condition, IEnumerable<IFetalBPSItem> parameters, IEnumerable<IFetalBPSResult> results)
            {
                Author = author;
                Description = description;
                _parameters = new NamedList<IFetalBPSItem>(parameters ?? new List<IFetalBPSItem>());
                _results = new NamedList<IFetalBPSResult>(results ?? new List<IFetalBPSResult>());
                _additionalCondition = condition;
                // A condition that names no parameter is cleared, so FindResult then matches on
                // the total score alone.
                if (!_parameters.ContainsKey(_additionalCondition))
                {
                    _additionalCondition = string.Empty;
                }
            }

            /// <summary>
            /// Every parameter needs a point whose ItemName matches, the first such one in the
            /// list; one missing item makes the whole result null. Example: items A and B scored 2
            /// and 0 with condition B try result "2(B:0)" first, then "2". Keys use the invariant
            /// culture so the number format never depends on the locale.
            /// </summary>
            public IFetalBPSResult FindResult(IList<IFetalBPSPoint> points)
            {
                IFetalBPSResult result = null;
                if (points != null)
                {
                    int sum = 0;
                    IFetalBPSPoint conditionPoint = null;
                    foreach (var fetalBpsItem in _parameters)
                    {
                        var item = fetalBpsItem;
                        var point = points.FirstOrDefault(x => x != null && x.ItemName == item.Name);
                        if (point != null)
                        {
                            sum += point.Point;

                            if (string.Equals(point.ItemName, _additionalCondition))
                            {
                                conditionPoint = point;
                            }
                        }
                        else
                        {
                            // Found result for each item failed.
                            // A bps item is checked but value is empty. It will failed.
                            return null;
                        }
                    }

                    if (conditionPoint != null)
                    {
                        var resultExp = string.Format(CultureInfo.InvariantCulture, "{0}({1}:{2})", sum, _additionalCondition, conditionPoint.Point);
                        result = _results.TryGetItem(resultExp);
                    }

                    if (result == null)
                    {
                        var resultExp = string.Format(CultureInfo.InvariantCulture, "{0}", sum);
                        result = _results.TryGetItem(resultExp);
                    }
                }

                return result;
            }
        }

        private interface IFetalBPSMethodParser : INamedObject<string>
        {
            IFetalBPSMethod Parse(XmlElement rootElement);
        }


        private class SingleWithConditionFetalBPSMethodParser : IFetalBPSMethodParser
        {
            public string Name { get; private set; }

            public SingleWithConditionFetalBPSMethodParser()
            {
                Name = "SingleWithCondition";
            }

            /// <summary>
            /// Any exception, including a missing Author, Parameters or Results element, or a
            /// negative or missing result Value, is logged and makes the method return null, so
            /// LoadBPSMethods skips that file.
            /// </summary>
            public IFetalBPSMethod Parse(XmlElement rootElement)
            {
                IFetalBPSMethod item = null;
                try
                {
                    // Method name
                    var author = SerializeHelper.ParseAttributeValue(rootElement, "Author", string.Empty);
                    if (string.IsNullOrEmpty(author)) throw new ArgumentNullException("Author");

                    var description = SerializeHelper.ParseAttributeValue(rootElement, "Description", string.Empty);

                    // Method condition
                    var condition = SerializeHelper.ParseAttributeValue(rootElement, "Condition", string.Empty);

                    // Parameter list
                    var paramNode = rootElement.SelectSingleNode("Parameters");
                    if (paramNode == null) throw new ArgumentNullException("Parameters");

                    var parameters = new List<IFetalBPSItem>();
                    foreach (XmlElement parameterNode in paramNode.ChildNodes)
                    {
                        parameters.Add(ParseBPSItem(parameterNode));
                    }

                    // Result list
                    var resultNode = rootElement.SelectSingleNode("Results");
                    if (resultNode == null) throw new ArgumentNullException("Results");
                    var results = new List<IFetalBPSResult>();
                    foreach (XmlElement result in resultNode.ChildNodes)
                    {
                        // Value defaults to -1 when absent, so a result without Value is rejected
                        // by the check below.
                        var value = SerializeHelper.ParseAttributeValue(result, "Value", -1);
                        if (value < 0) throw new ArgumentOutOfRangeException("Point");
                        var resultDescription = SerializeHelper.ParseAttributeValue(result, "Description", string.Empty);

                        var conditionPoint = -1;
                        // Each result reads the condition item's score from an attribute named
                        // after the condition; -1 means there is no condition, or the attribute is
                        // absent.
                        if (!string.IsNullOrEmpty(condition))
                        {
                            conditionPoint = SerializeHelper.ParseAttributeValue(result, condition, -1);
                        }

                        results.Add(new FetalBPSResult(value, resultDescription, condition, conditionPoint));
                    }

                    item = new FetalBPSMethod(author, description, condition, parameters, results);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed parse BPS meta .ex: {0}", ex);
                }

                return item;
            }

            /// <summary>
            /// The element's own name becomes the item name and also the default description.
            /// </summary>
            private FetalBPSItem ParseBPSItem(XmlElement parameterNode)
            {
                var itemName = parameterNode.Name;
                var description = SerializeHelper.ParseAttributeValue(parameterNode, "Description", itemName);
                var observation = SerializeHelper.ParseAttributeValue(parameterNode, "Observation", string.Empty);

                int time = SerializeHelper.ParseAttributeValue(parameterNode, "ObservationTime", 0);
                string timeUnit = SerializeHelper.ParseAttributeValue(parameterNode, "TimeUnit", "min");
                // The time is appended to the observation with no separator. Example: Observation
                // "Within " with ObservationTime 30 and the default unit gives "Within 30 min"; a
                // time of 0 leaves the text as it is.
                if (time > 0 && !string.IsNullOrEmpty(timeUnit))
                {
                    observation += string.Format("{0} {1}", time, timeUnit);
                }

                var item = new FetalBPSItem(itemName, description, observation);

                // Point list
                var pointsNode = parameterNode.SelectSingleNode("Points");
                // An item without a Points element throws, and Parse then fails for the whole
                // file.
                if (pointsNode == null) throw new ArgumentNullException("Points");
                foreach (XmlElement pointNode in pointsNode.ChildNodes)
                {
                    // A point without a Value attribute scores 0.
                    var point = SerializeHelper.ParseAttributeValue(pointNode, "Value", 0);
                    var pointDescription = SerializeHelper.ParseAttributeValue(pointNode, "Description", string.Empty);
                    var bpsPoint = new FetalBPSPoint(itemName, point, pointDescription);
                    item.Points.Add(bpsPoint);
                }

                return item;
            }
        }
        #endregion Nested types
    }
}
