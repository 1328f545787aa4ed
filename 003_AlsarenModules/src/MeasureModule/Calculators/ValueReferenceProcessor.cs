/*
 * Supplies a calculator with a value taken from another measurement in the same result folder. It
 * also holds static helpers that find that folder, collect named reference values and choose a
 * heart rate. The folder is located in the measure service's results tree by the selected fetus
 * index and the calculator's reference item. Execute copies the latest matching measurement under
 * the output key chosen in the constructor. FindHeartRateValue ranks a folder HR measurement
 * first, then an ECG trace rate, then a Doppler auto-measured HR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;
using IObstetricDataProvider = Alsaren.Modules.MeasureModule.OBGraphs.IObstetricDataProvider;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 用于CalculatorProcessorMeta中的ValueReferenceProcessor绑定引用的测量项。
    /// 新建一个参考值的处理器用于满足当参考值为HR时，可以使用ＥＣＧ的心率值。
    /// </summary>
    class ValueReferenceProcessor:ICalculatorProcessor
    {
        public const string Id = "ValueReferenceProcessor";

        public string Name { get; private set; }

        private readonly ICalculator _calculator;
        private readonly INamedList<FetusNode> _measureResults;
        private readonly IObstetricDataProvider _obstetricDataProvider;
        private readonly string _measureItemName;
        private readonly OutputItem _targetOutputItem;

        public ValueReferenceProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            if (meta == null)
            { throw new ArgumentNullException("meta"); }
            if (calculator == null)
            { throw new ArgumentNullException("calculator"); }

            Name = meta.Name;
            _calculator = calculator;
            _measureItemName = meta.Args.GetItem(MeasureParam.ReferenceMeasureItemKey).Value;
            // The target output is first matched by the referenced item's name; a non-empty target
            // output id arg takes precedence over that match.
            _targetOutputItem = (OutputItem)_calculator.AvailableOutputs.TryGetItem(_measureItemName);
            var outputIdMeta = meta.Args.TryGetItem(MeasureParam.ReferenceTargetOutputIdKey);
            if (outputIdMeta != null && !string.IsNullOrEmpty(outputIdMeta.Value))
            {
                _targetOutputItem = (OutputItem)_calculator.AvailableOutputs.TryGetItem(outputIdMeta.Value);
            }
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            _measureResults = measureService.Results;
            _obstetricDataProvider = measureService.ObstetricDataProvider;
        }

        /// <summary>
        /// 在folder内name对应的itemNames中包含的测量特征集合中，找到测量值的实体集合
        /// </summary>
        /// <param name="folder">文件夹</param>
        /// <param name="itemNames">测量特征name集合</param>
        /// <returns>测量值的实体集合</returns>
        internal static IEnumerable<FloatValue> FindReferenceValues(FolderNode folder
            , IMeasuredFeature feature, IReadableList<string> itemNames)
        {
            List<FloatValue> results = new List<FloatValue>();
            // The names are copied so that each one can be removed once it is found; the first,
            // nearest match of a name wins and later matches are ignored.
            var names = itemNames.ToList();
            FilterFeatureValue(feature, names, results);//本面第一个特征的对应项
            if (folder != null && names.Count > 0)
            {
                // The search starts just before the feature's position, or from the last entry
                // when the feature is not in the folder. Example: with names A and B, feature A =
                // 5 and folder [B = 1, X, B = 2, feature], A comes from the feature and B = 2 from
                // index 2, and the loop stops there.
                int find = folder.IndexOf(feature);
                if (find == -1)
                {
                    find = folder.Count;
                }
                for (var index = find - 1; index >= 0; index--)//再从文件夹中倒叙查找之前文件夹内的对应项
                {
                    FilterFeatureValue(folder[index], names, results);
                    if (names.Count == 0)
                    { break; }
                }
            }
            return results;
        }

        private static void FilterFeatureValue(IMeasuredFeature feature, List<string> names, List<FloatValue> results)
        {
            if (feature != null)
            {
                var fValue = feature.Value as FloatValue;
                if (fValue != null)
                {
                    // Only the first occurrence of a name is consumed, so a name listed twice
                    // needs two matching features. Results carry the feature's name, value and
                    // unit, in the order they were found.
                    var find = names.IndexOf(feature.Name);
                    if (find != -1)
                    {
                        names.RemoveAt(find);
                        var item = new FloatValue(feature.Name) { Value = fValue.Value, Unit = fValue.Unit };
                        results.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 在给定的结果树类中根据胎儿序号和给定的测量项查找对应的文件夹。
        /// </summary>
        internal static FolderNode FindMeasureItemFolder(IEnumerable<FetusNode> results, int fetusIndex, IMeasureItem item)
        {
            FolderNode measureFolder = null;
            var fetus = results.FirstOrDefault(x => x.FetusIndex == fetusIndex);
            if (fetus != null)
            {
                // The folder key is built from the item's root folder: its application id, its
                // worksheet mode name and its folder name. A null result means no fetus has the
                // index, or that fetus has no folder under that key.
                var folder = item.Root.Folder;
                var application = folder.Mode.Application.Id;
                var modeName = MeasureModeTypes.GetModeNameForWorkSheet(folder.Mode);
                var folderName = folder.Name;
                var folderKeyName = FolderNode.FormateName(application, modeName, folderName);
                measureFolder = fetus.TryGetItem(folderKeyName);
            }
            return measureFolder;
        }

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            //默认名称为当前自身的名称
            var dict = new NotifyDictionary<ValueBase>();
            var itemName = _measureItemName;
            if (_targetOutputItem != null)
            {
                itemName = _targetOutputItem.Name;
            }
            // A value already present on the feature under the output key is left alone, and the
            // returned dictionary is then empty.
            if (feature == null || !feature.Values.ContainsKey(itemName))
            {
                // The folder is looked up afresh on each call, so it follows the currently
                // selected fetus.
                FolderNode folder = FindMeasureItemFolder(_measureResults, _obstetricDataProvider.SelectedFetusIndex, _calculator.RefItem);
                if (folder != null)
                {
                    foreach (var f in folder)
                    {
                        // Each match overwrites the entry, so the latest match at or before the
                        // given feature wins. The feature itself is checked before the break, and
                        // when it is not in the folder the whole folder is scanned.
                        if (f.Name == _measureItemName)
                        {
                            dict[itemName] = f.Value.Clone();
                            if (_targetOutputItem != null)
                            {
                                dict[itemName].Description = _targetOutputItem.Description;
                                dict[itemName].AdditinalDescription = _targetOutputItem.AdditionalDescription;
                            }
                        }
                        if (ReferenceEquals(f, feature))
                        {
                            break;
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Nothing is subscribed or released here; registration has no effect for this processor.
        /// </summary>
        public void Register(bool isRegister)
        {
        }


        internal static FloatValue FindHeartRateValue(IMeasureItem item, IVisualArea visualArea)
        {
            FloatValue fValue = null;
            FloatValue acousValue = null;
            FloatValue valueFromECGTrace = null;
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            if (measureService != null)
            {
                if (item != null)
                {
                    FolderNode folder = FindMeasureItemFolder(measureService.Results, measureService.ObstetricDataProvider.SelectedFetusIndex, item);
                    if (folder != null)
                    {
                        // Scanning from the newest entry, the first HR-type measurement ends the
                        // loop. The first Doppler trace met sets the acoustic value, unless its HR
                        // lookup gave null, in which case the next trace is tried.
                        for (int i = folder.Count - 1; i >= 0; i--)
                        {
                            var mf = folder[i];
                            if (mf != null)
                            {
                                var taceFeature = mf as DopplerTraceFeature;
                                if (taceFeature != null)
                                {
                                    if (acousValue == null)
                                    {
                                        acousValue = taceFeature.AutoMeasureValues.TryGetItem("HR");
                                    }
                                }
                                else if (mf.Creator != null && mf.Creator.BaseType == MeasureTypes.Hr)
                                {
                                    fValue = mf.Value as FloatValue;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (visualArea != null && visualArea.Mode != null)
            {
                // The ECG rate counts only when the mode's ECG area and its ECG trace adorner are
                // both visible and the rate is positive; it is stored in BPM.
                var ecgVisualArea = visualArea.Mode.Visual.VisualAreas.FirstOrDefault(x => x.VisualAreaType == Infrastructure.Enums.VisualAreaTypeEnum.ECG);
                if (ecgVisualArea != null && ecgVisualArea.IsVisible)
                {
                    var ecgTrace = ecgVisualArea.Accessories.FirstOrDefault(x => x is IECGTraceAdorner) as IECGTraceAdorner;
                    if (ecgTrace != null && ecgTrace.IsVisible && ecgTrace.HeartRate > 0)
                    {
                        valueFromECGTrace = new FloatValue("HR") { Value = (float)ecgTrace.HeartRate, Unit = Infrastructure.Enums.Unit.BPM };
                    }
                }
            }

            // The priority is the folder HR measurement, then the ECG trace rate, then the Doppler
            // auto-measured HR; the result is null when none of them was found.
            if (fValue != null)
            {
                return fValue;
            }
            if (valueFromECGTrace != null)
            {
                return valueFromECGTrace;
            }
            else
            {
                return acousValue;
            }
        }
    }
}
