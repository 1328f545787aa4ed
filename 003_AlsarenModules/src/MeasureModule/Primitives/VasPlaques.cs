/*
 * Measures user-drawn distance lines that are grouped into zones by a rotatable set of divider
 * lines placed over an image, and reports per-zone and global statistics. VasPlaques owns two
 * child items: the splitter, whose geometry holds the zone count and the divider line equations,
 * and the lines item, whose geometry keeps lines in a dictionary of per-zone lists keyed from 1.
 * Changing the zone count, clicking the splitter, undoing a line or editing the critical thickness
 * triggers the parent's calculator, VasPlaquesCal. That calculator rebuilds Max, Mean, Std and
 * over-critical counts on the parent's measured feature. The splitter must be placed before the
 * first line, because the lines geometry reads the splitter geometry's zone count when it is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;


namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Parent measurement item. Its calculator is attached only by CreateVasPlaque, so an instance
    /// built directly has no Calculator, and OnInputValueChanged then skips recalculation.
    /// </summary>
    public class VasPlaques : ProtocolItem
    {
        /// <summary>
        /// Keys into meta.ChildItems for the two children. LineKey also prefixes every distance
        /// value name, such as "Distance_4", and is the lines calculator's only output key.
        /// </summary>
        internal static readonly string LineKey = "Distance";
        internal static readonly string SplitterKey = "ZoneSplitter";
        internal static readonly string ThicknessKey = "Thickness";


        // 临界厚度
        public FloatValue CriticalThickness { get; protected set; }

        // 绘制距离线
        public VasPlaqueLines DistanceLines { get; private set; }

        // 分区控制线
        public VasPlaqueSplitter Splitter { get; private set; }

        /// <summary>
        /// Creates the splitter before the lines item and adds them to ChildItems in that order.
        /// Both keys must exist in meta.ChildItems, and a child whose CreateItem returns another
        /// type becomes null through the as cast.
        /// </summary>
        internal VasPlaques(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            SupportRetain = false;
            Splitter = meta.ChildItems[SplitterKey].CreateItem(this) as VasPlaqueSplitter;
            DistanceLines = meta.ChildItems[LineKey].CreateItem(this) as VasPlaqueLines;
            ChildItems.Add(Splitter);
            ChildItems.Add(DistanceLines);

            // 临界厚度默认值
            CriticalThickness = new FloatValue(ThicknessKey)
            {
                Value = 0.1f,
                Description = "Critical Thickness",
                Unit = Unit.Cm,
                TargetUnit = Unit.Mm
            };
            // The default is 0.1 with Unit.Cm and Mm as its target unit. Any later change
            // recalculates everything, so over-critical counts follow edits at once.
            CriticalThickness.ValueChanged += OnInputValueChanged;
        }

        private void OnInputValueChanged(object sender, EventArgs args)
        {
            if (Calculator != null)
            {
                Calculator.Calculate();
            }
        }

        /// <summary>
        /// Rejects a null meta, or one whose BaseType is not MeasureTypes.VasPlaques, with an
        /// ArgumentException, then attaches VasPlaquesCal. The two child factories further down
        /// follow the same pattern for their own types.
        /// </summary>
        internal static VasPlaques CreateVasPlaque(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.VasPlaques)
                throw new ArgumentException();
            var vasPlaquesMeasureItem = new VasPlaques(meta, parent);
            vasPlaquesMeasureItem.Calculator = new VasPlaquesCal(vasPlaquesMeasureItem);
            return vasPlaquesMeasureItem;
        }

        /// <summary>
        /// Runs three independent cleanup steps when the tool is left, then the base deactivation
        /// last.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            // A splitter that is the active child and was never finished is rolled back one step.
            if (CurrentChildItem is VasPlaqueSplitter && CurrentChildItem.State != ItemStates.Finished)
            {
                CurrentChildItem.OnUnExecute(UnExecuteAction.OneStep);
            }

            // Because && binds tighter than ||, a null lines geometry alone is enough to delete
            // the top feature and undo all steps. The zero-lines case also needs a Feature whose
            // Parent is null.
            if (DistanceLines.GeoFeature == null || DistanceLines.GeoFeature.LinesCount == 0 && Feature != null && Feature.Parent == null)
            {
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }

            // The splitter is only hidden here. Its geometry and zone data stay in place.
            if (Splitter != null && Splitter.GeoFeature != null)
            {
                Splitter.GeoFeature.IsVisible = false;
            }

            base.OnDeActivate();
        }

        /// <summary>
        /// Computes every result for the parent from the lines geometry. The lines item's own
        /// calculator has an empty OnCalculate, so all numbers come from here.
        /// </summary>
        internal class VasPlaquesCal : Calculator<VasPlaques>
        {
            //结果集名称
            internal static readonly string VasPlaqueKey = "Vas Plaque";
            /// <summary>
            /// Output names are matched with string.Equals against each entry in Outputs. An output
            /// with any other name is left untouched by both the per-zone and the global loops.
            /// </summary>
            internal static readonly string MaxKey = "Max";
            internal static readonly string MeanKey = "Mean";
            internal static readonly string OverCriticalKey = "Over Critical";
            internal static readonly string StdKey = "Std.";
            /// <summary>
            /// ZoneFeatureKey plus the zone index forms a child-feature key, such as
            /// "ZoneFeature2", and ZoneKey plus the index forms its description, such as "Zone2".
            /// Stale-child cleanup matches on that prefix, so any other child key starting with
            /// "ZoneFeature" is removed as well.
            /// </summary>
            private static readonly string ZoneFeatureKey = "ZoneFeature";
            private static readonly string ZoneKey = "Zone";
            /// <summary>
            /// Id and description of the aggregate over all zones. This aggregate is written onto
            /// the top feature and never stored as a child feature.
            /// </summary>
            private static readonly string GlobalPrefix = "Global";

            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { VasPlaqueKey, MaxKey, MeanKey, StdKey, OverCriticalKey }; }
            }

            public VasPlaquesCal(VasPlaques item) : base(item)
            {
            }

            public VasPlaquesCal()
            {
            }

            /// <summary>
            /// Rebuilds everything on each call. It collects distance values per zone, prunes child
            /// features of zones that no longer exist, and writes per-zone statistics. It then
            /// writes the global statistics, the zone count and the threshold onto the top feature.
            /// Without a top Feature nothing happens.
            /// </summary>
            protected override void OnCalculate()
            {
                // 测量分区内距离线的信息
                if (RefItem != null && RefItem.Feature != null)
                {
                    List<VasZoneValues> vasZoneValues = new List<VasZoneValues>();
                    // 全局最大最小值
                    List<FloatValue> globleDistancesInZone = new List<FloatValue>();
                    // 临界厚度
                    float criticalThickness;
                    // 换算厚度单位
                    if (!UnitExtension.TryConvertUnit(RefItem.CriticalThickness.Value,
                        RefItem.CriticalThickness.Unit, Unit.Cm, out criticalThickness))
                        criticalThickness = 0.1f;
                    // 分区内距离线信息
                    if (RefItem.DistanceLines != null && RefItem.DistanceLines.GeoFeature != null)
                    {
                        // Every key in FeaturesInZones yields a zone entry, including zones with
                        // no lines. The lines geometry pre-creates keys 1..CurrentZoneCount, so an
                        // empty zone still gets a child feature whose statistics are NaN.
                        foreach (KeyValuePair<int, IList<VasPlaqueLineFeature>> kp in RefItem.DistanceLines.GeoFeature.FeaturesInZones)
                        {
                            int zoneIndex = kp.Key;
                            IList<VasPlaqueLineFeature> zoneFeatures = kp.Value;

                            string zoneFeatureID = string.Format("{0}{1}", ZoneFeatureKey, zoneIndex);
                            string zoneID = string.Format("{0}{1}", ZoneKey, zoneIndex);
                            List<FloatValue> disInZone = new List<FloatValue>();

                            // 获取各分区内各距离线长度
                            if (zoneFeatures != null && zoneFeatures.Count > 0)
                            {
                                // The target unit of each distance follows the lines calculator's
                                // primary output. It is read only when the zone has at least one
                                // line.
                                OutputItem output = RefItem.DistanceLines.Calculator.PrimaryOutput;

                                foreach (var zoneFeature in zoneFeatures.Where(x => x != null))
                                {
                                    // value需要先除以单位转换系数再换算分区的临界厚度、上层赋值时记得 “*单位关系系数” 赋值给measurefeature
                                    FloatValue distance = new FloatValue(string.Format("{0}_{1}", LineKey, zoneFeature.SequenceIndex))
                                    {
                                        Description = string.Format("  {0}{1}", LineKey, zoneFeature.SequenceIndex),
                                        Value = RoundValue(zoneFeature.Length),
                                        Unit = zoneFeature.XUnit,
                                        TargetUnit = output.Unit,
                                    };
                                    disInZone.Add(distance);
                                }
                            }
                            // 将分区名称、距离线值 传入分区值
                            vasZoneValues.Add(new VasZoneValues(zoneFeatureID, zoneID, disInZone, criticalThickness));
                            // 添加到全局量中，便于获取最大最小值
                            globleDistancesInZone.AddRange(disInZone);

                        }

                        #region - 清除不存在的分区信息 -

                        // 从当前结果集中获得分区
                        var currentFeatureIDs = vasZoneValues.Select(x => x.ZoneId).ToList();

                        // Keys are gathered first and removed in a second loop, so ChildFeatures
                        // is not changed while being enumerated. Example: going from 3 zones to 2
                        // leaves "ZoneFeature3" with no current entry, so it is removed.
                        var features = RefItem.Feature.ChildFeatures;
                        List<string> keysToRemove = new List<string>();
                        foreach (var kv in features)
                        {
                            if (kv.Key.StartsWith(ZoneFeatureKey) && !currentFeatureIDs.Contains(kv.Key))
                            {
                                keysToRemove.Add(kv.Key);
                            }
                        }
                        foreach (var removeKey in keysToRemove)
                        {
                            RefItem.Feature.ChildFeatures.Remove(removeKey);
                        }
                        #endregion - 清除不存在的分区信息 -


                        // 添加或更新结果集ZoneKey" Distancemax" "Distancemean" "Distancestd"
                        foreach (var item in vasZoneValues)
                        {
                            IMeasuredFeature zoneFeature;
                            // A missing or null child is replaced by a new MeasuredFeature stored
                            // under the zone key. An existing one is reused, so repeated
                            // calculations update it in place.
                            if (!RefItem.Feature.ChildFeatures.TryGetValue(item.ZoneId, out zoneFeature) || zoneFeature == null)
                            {
                                zoneFeature = new MeasuredFeature(item.ZoneId, item.ZoneDescription);
                                RefItem.Feature.ChildFeatures[item.ZoneId] = zoneFeature;
                            }

                            // A child of some other IMeasuredFeature type is kept but not updated.
                            var feature = zoneFeature as MeasuredFeature;
                            if (feature != null)
                            {
                                feature.UpdateValue(item.ZoneId, item.ZoneDescription, string.Empty);

                                // Each zone gets the same statistics as the top feature: Max and
                                // Mean with Unit.Cm, Std with Unit.None, and Over Critical as a
                                // count. Example with threshold 0.1: lengths 0.05 and 0.15 give
                                // Max 0.15, Mean 0.1, Std 0.05 and one over-critical line.
                                foreach (var @out in Outputs)
                                {
                                    if (string.Equals(@out.Name, MaxKey))
                                    {
                                        feature.UpdateValue(@out, RoundValue(item.Max), Unit.Cm, true);
                                    }
                                    else if (string.Equals(@out.Name, MeanKey))
                                    {
                                        feature.UpdateValue(@out, RoundValue(item.Mean), Unit.Cm, true);
                                    }
                                    else if (string.Equals(@out.Name, StdKey))
                                    {
                                        feature.UpdateValue(@out, RoundValue(item.Std), Unit.None, true);
                                    }
                                    else if (string.Equals(@out.Name, OverCriticalKey))
                                    {
                                        // Only lines strictly above the threshold count. A length
                                        // exactly equal to the threshold is not over critical.
                                        feature.UpdateValue(@out, RoundValue(item.OverCriticalDistances.Count), Unit.None, true);
                                        var overCiriticalDistKeys = item.OverCriticalDistances.Select(x => x.Name).ToList();
                                        #region - 清除不存在的超临界厚度线 -
                                        // Earlier over-critical entries are stored under keys
                                        // starting with "Distance". Any such key missing from this
                                        // pass's list is removed, so "Distance_2" disappears once
                                        // that line falls to or below the threshold. ToList
                                        // materialises the keys before removal.
                                        foreach (var removeKey in feature.Values.Keys
                                                                .Where(x => x.StartsWith("Distance") && !overCiriticalDistKeys.Contains(x))
                                                                .ToList())
                                        {
                                            feature.Values.Remove(removeKey);
                                        }

                                        #endregion - 清除不存在的超临界厚度线 -

                                        // 将超临界的distance写入特征，注意FloatValue每次新生成的需要重新写入Feature
                                        foreach (var d in item.OverCriticalDistances)
                                        {
                                            // Only over-critical distances are stored on a zone.
                                            // Lines at or below the threshold appear only through
                                            // the zone's statistics.
                                            feature.UpdateValue(d.Name, d.Description, d.Value, d.Unit, d.TargetUnit);
                                        }

                                    }
                                }
                            }
                        }

                    }


                    // 将全局最大最小值计算之后赋值
                    var globalItem = new VasZoneValues(GlobalPrefix, GlobalPrefix, globleDistancesInZone, criticalThickness);

                    // 计算全局最大值最小值时有问题
                    if (globalItem.IsEmpty)
                    {
                        // When no zone has any distance, all values are cleared and only the
                        // primary output is reset. The method returns before Zones and the
                        // critical thickness are written, so an empty measurement carries neither.
                        RefItem.Feature.Values.Clear();
                        RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);
                        return;
                    }
                    else
                    {
                        // Global statistics use the same formulas over every distance from every
                        // zone. Std here is the spread across all lines, not an average of the
                        // zone values. Example: zone 1 with 0.05 and zone 2 with 0.15 give global
                        // Mean 0.1 and Std 0.05.
                        RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);
                        foreach (var @out in Outputs)
                        {
                            if (string.Equals(@out.Name, MaxKey))
                            {
                                RefItem.Feature.UpdateValue(@out, RoundValue(globalItem.Max), Unit.Cm, true);
                            }
                            else if (string.Equals(@out.Name, MeanKey))
                            {
                                RefItem.Feature.UpdateValue(@out, RoundValue(globalItem.Mean), Unit.Cm, true);
                            }
                            else if (string.Equals(@out.Name, StdKey))
                            {
                                RefItem.Feature.UpdateValue(@out, RoundValue(globalItem.Std), Unit.None, true);
                            }
                            else if (string.Equals(@out.Name, OverCriticalKey))
                            {
                                RefItem.Feature.UpdateValue(@out, RoundValue(globalItem.OverCriticalDistances.Count), Unit.None, true);
                            }
                        }
                    }

                    // The zone count is taken from the splitter's Zones parameter, not from its
                    // geometry. OnZonesChanged keeps the two equal. This line and the next need a
                    // non-null Splitter and write fresh copies on every pass.
                    RefItem.Feature.UpdateValue("Zones", new FloatValue("Zones") { Description = "Zone#", Value = RoundValue(RefItem.Splitter.Zones.Value) });


                    // 将临界厚度写入结果集中
                    RefItem.Feature.UpdateValue(RefItem.CriticalThickness.Name, RefItem.CriticalThickness.Clone());
                }


            }
        }


        #region - Internal Classes -

        /// <summary>
        /// 将VasPlaquesFeature的距离线结果转换为值类型的对象
        /// </summary>
        private class VasZoneValues
        {
            public string ZoneId { get; private set; }
            public string ZoneDescription { get; private set; }
            public float Max { get; private set; }
            public float Mean { get; private set; }
            public float Std { get; private set; }
            public List<FloatValue> DistancesInZone { get; private set; }
            public List<FloatValue> OverCriticalDistances { get; private set; }
            public bool IsEmpty { get; private set; }
            /// <summary>
            /// All statistics are computed once here, and the properties are read-only afterwards.
            /// A null list is replaced by an empty one, so IsEmpty is the test for missing data.
            /// </summary>
            public VasZoneValues(string zoneID, string zoneDescription, List<FloatValue> distancesInZone, float criticalThickness)
            {
                ZoneId = zoneID;
                ZoneDescription = zoneDescription;
                DistancesInZone = distancesInZone ?? new List<FloatValue>();

                if (DistancesInZone.Count > 0)
                {
                    // Std holds the population standard deviation (the square root of the mean
                    // squared deviation). Example: values 1 and 3 give a mean of 2 and sqrt((1+1)/2) = 1.
                    Max = DistancesInZone.Max(x => x.Value);
                    Mean = DistancesInZone.Average(x => x.Value);
                    Std = (float)Math.Sqrt(DistancesInZone.Average(x => Math.Pow(x.Value - Mean, 2)));

                    IsEmpty = false;
                }
                else
                {
                    // With no distances, every statistic is NaN and IsEmpty is true. Per-zone
                    // results still pass these NaN values through RoundValue, but the global
                    // branch checks IsEmpty first.
                    Max = float.NaN;
                    Mean = float.NaN;
                    Std = float.NaN;
                    IsEmpty = true;
                }


                // This runs for empty lists too, so OverCriticalDistances is empty rather than
                // null. The comparison is strict and uses raw values, so the threshold and the
                // distances must share a unit.
                OverCriticalDistances = DistancesInZone.Where(x => x.Value > criticalThickness).ToList();

            }
        }

        /// <summary>
        /// Child item that collects distance lines over two clicks each. The first click starts a
        /// zero-length line, mouse movement drags its end point, and the second click fixes it and
        /// returns the item to Waiting for the next line.
        /// </summary>
        public class VasPlaqueLines : GeoItem<VasPlaqueLinesFeature>
        {

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="parent"></param>
            public VasPlaqueLines(ItemMeta meta, IMeasureItem parent = null)
                : base(meta, parent)
            {

            }

            /// <summary>
            /// A supplied feature, as when restoring, marks the item Finished. Without one, the
            /// item waits for its first click.
            /// </summary>
            protected override bool OnInitialize(VasPlaqueLinesFeature measuredFeature)
            {
                GeoFeature = measuredFeature;

                State = (GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting);

                return true;
            }

            /// <summary>
            /// The lines feature cannot be built from a plain value dictionary. It is created only
            /// in OnExecute or by deserialising XML.
            /// </summary>
            internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
            {
                throw new NotSupportedException();
            }

            protected override bool OnExecute(PointInfo args)
            {
                if (args != null)
                {
                    // Input from another visual area is ignored once geometry exists, and also
                    // when the parent's splitter lives on a different area. This keeps lines and
                    // splitter on one area.
                    if (GeoFeature != null && GeoFeature.HostArea != null && GeoFeature.HostArea != args.VisualArea)
                        return false;

                    if (Parent != null && Parent is VasPlaques && (Parent as VasPlaques).Splitter != null && (Parent as VasPlaques).Splitter.GeoFeature != null && (Parent as VasPlaques).Splitter.GeoFeature.HostArea != args.VisualArea)
                        return false;

                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            // Mouse moves and one-step removal before a line has begun are not
                            // consumed.
                            case PointAction.Free:
                            case PointAction.RemoveOneStep:
                                return false;

                            case PointAction.FirstActiveClick:
                                // The lines geometry is created lazily on the first click. Its
                                // constructor reads the splitter geometry's CurrentZoneCount, so
                                // the splitter must already be placed, and the parent must be a
                                // VasPlaques with a Splitter.
                                if (GeoFeature == null)
                                {
                                    GeoFeature = new VasPlaqueLinesFeature(this, args.XUnit, args.YUnit) { HostArea = args.VisualArea };
                                }
                                // The zone is decided from the start point, both here and whenever
                                // zones are rebuilt, so dragging the end point never changes it.
                                // The sequence number is the current total plus one: with two
                                // lines already drawn, the new one gets 3. Undo relies on this.
                                int currentLineZoneIndex = (Parent as VasPlaques).Splitter.GetCurrentLineZoneIndex(args.LogicPoint);
                                VasPlaqueLineFeature newLine = new VasPlaqueLineFeature(args.LogicPoint, args.LogicPoint, currentLineZoneIndex, GeoFeature.LinesCount + 1, this, args.XUnit, args.YUnit);
                                GeoFeature.AddFeature(currentLineZoneIndex, newLine);
                                newLine.HostArea = args.VisualArea;
                                break;
                        }
                    }
                    else if (State == ItemStates.Running)
                    {
                        // While dragging, both Free and a click move the current line's end point.
                        // RemoveOneStep changes nothing here but still reaches the calculation and
                        // returns true.
                        if (GeoFeature.HostArea != args.VisualArea)
                            return false;

                        switch (args.Action)
                        {
                            case PointAction.RemoveOneStep:
                                break;
                            case PointAction.Free:
                                GeoFeature.CurrentVasPlaqueLine.EndPoint = args.LogicPoint;
                                break;
                            case PointAction.FirstActiveClick:
                                GeoFeature.CurrentVasPlaqueLine.EndPoint = args.LogicPoint;
                                break;
                        }
                    }

                    // Calls this item's own calculator, whose OnCalculate is empty.
                    if (GeoFeature != null)
                    {
                        Calculator.Calculate();
                    }




                    // Two-click cycle. The first click sets ActivePointIndex to 1 so the end point
                    // follows the mouse. The second click briefly sets Finished, clears the active
                    // point with -1 and drops back to Waiting for the next line.
                    if (args.Action == PointAction.FirstActiveClick)
                    {
                        if (State == ItemStates.Waiting)
                        {
                            State = ItemStates.Running;
                            if (GeoFeature != null)
                                GeoFeature.CurrentVasPlaqueLine.ActivePointIndex = 1;
                        }
                        else if (State == ItemStates.Running)
                        {
                            State = ItemStates.Finished;
                            if (GeoFeature != null)
                                GeoFeature.CurrentVasPlaqueLine.ActivePointIndex = -1;
                            State = ItemStates.Waiting;
                        }
                    }



                    return true;
                }

                // A null args is not handled and returns false.
                return false;
            }

            /// <summary>
            /// AllSteps and GeometryOnly both detach the geometry. Only AllSteps also sets Feature
            /// to null.
            /// </summary>
            internal override void OnUnExecute(UnExecuteAction action)
            {
                switch (action)
                {
                    case UnExecuteAction.OneStep:
                        OnUnExecuteOneStep();
                        break;

                    case UnExecuteAction.AllSteps:
                        if (GeoFeature != null)
                        {
                            GeoFeature.DetachGeometry();
                        }
                        Feature = null;
                        break;

                    case UnExecuteAction.GeometryOnly:
                        if (GeoFeature != null)
                        {
                            GeoFeature.DetachGeometry();
                        }
                        break;
                }
            }

            protected override void OnUnExecuteOneStep()
            {
                // 如果有几何图形
                if (GeoFeature != null)
                {
                    // 取得所有距离线的序列和
                    int sumOfIndex = GeoFeature.FeaturesInZones.Sum((zoneLines => zoneLines.Value.Count));

                    // 找到最大序列距离线
                    if (sumOfIndex > 0)
                    {
                        VasPlaqueLineFeature vasPlaqueLineFeature = null;
                        int zoneIndex = -1;
                        // 跳出条件: 找到了最后一个创建的距离线
                        foreach (var pair in GeoFeature.FeaturesInZones)
                        {
                            foreach (var lineFeature in pair.Value)
                            {
                                // 序号为最大值
                                if (lineFeature.SequenceIndex == sumOfIndex)
                                {
                                    vasPlaqueLineFeature = lineFeature;
                                    break;
                                }
                            }
                            if (vasPlaqueLineFeature != null)
                            {
                                zoneIndex = pair.Key;
                                break;
                            }
                        }

                        // 将该分区距离线中删除最后一个距离线
                        IList<VasPlaqueLineFeature> zoneFeatures;
                        // 先判断是否存在该对应zoneIndex分区的集合，存在才能删除feature
                        if (vasPlaqueLineFeature != null && GeoFeature.FeaturesInZones.TryGetValue(zoneIndex, out zoneFeatures) &&
                            zoneFeatures != null && GeoFeature.FeaturesInZones[zoneIndex].Contains(vasPlaqueLineFeature))
                        {
                            // After removal, a line still being dragged is abandoned by returning
                            // to Waiting and clearing CurrentVasPlaqueLine. The parent is
                            // recalculated so its results drop the line, and only then is the
                            // line's drawing detached.
                            GeoFeature.FeaturesInZones[zoneIndex].Remove(vasPlaqueLineFeature);

                            // 重置当前操作对象
                            if (State == ItemStates.Running)
                            {

                                State = ItemStates.Waiting;
                                GeoFeature.CurrentVasPlaqueLine = null;
                            }

                            // 重新计算，更新结果集
                            if (Parent != null && Parent.Calculator != null)
                            {
                                Parent.Calculator.Calculate();
                            }
                            vasPlaqueLineFeature.DetachGeometry();
                        }
                    }


                    // 判断是否整个VasPlaqueLines都没有几何图形了
                    if (sumOfIndex == 0)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                    }



                }
            }

            internal static VasPlaqueLines CreateVasPlaqueLine(ItemMeta meta, IMeasureItem parent)
            {
                if (meta == null || meta.BaseType != MeasureTypes.VasPlaqueLine)
                    throw new ArgumentException();
                var plaqueLineMeasureItem = new VasPlaqueLines(meta, parent);
                plaqueLineMeasureItem.Calculator = new VasPlaqueLineCal(plaqueLineMeasureItem);
                return plaqueLineMeasureItem;
            }

            /// <summary>
            /// Declares LineKey as its only output. OnCalculate is empty, and all numbers come from
            /// VasPlaquesCal.
            /// </summary>
            internal class VasPlaqueLineCal : Calculator<VasPlaqueLines>
            {
                protected internal override string[] SupportedOutputKeys
                {
                    get { return new[] { LineKey }; }
                }

                public VasPlaqueLineCal(VasPlaqueLines item)
                    : base(item)
                {
                }

                public VasPlaqueLineCal()
                {
                }

                protected override void OnCalculate()
                {
                    // 交由外层 VasPlaquesCal 即测量工具类计算
                }
            }
        }

        /// <summary>
        /// Straight line that also records the zone it was filed under and its creation order.
        /// </summary>
        public class VasPlaqueLineFeature : StraightLineFeature
        {
            private static readonly string _typeName = "Measure.VasPlaqueLineFeature";
            private int _sequenceIndex;


            protected override string TypeName
            {
                get { return _typeName; }
            }

            /// <summary>
            /// 距离线所在的分区序号
            /// </summary>
            public int ZoneIndex { get; set; }

            /// <summary>
            /// 距离线在总体距离线中的序列号
            /// </summary>
            public int SequenceIndex
            {
                get { return _sequenceIndex; }
                set
                {
                    if (_sequenceIndex != value)
                    {
                        _sequenceIndex = value;
                    }
                }
            }

            /// <summary>
            /// The sequence number is appended to both annotations once, here: sequence 4 adds "
            /// 4". Changing SequenceIndex later does not change the annotations.
            /// </summary>
            public VasPlaqueLineFeature(Point startPoint, Point endPoint, int zoneIndex, int sequenceIndex, IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(startPoint, endPoint, refItem, xUnit, yUnit, "")
            {

                ZoneIndex = zoneIndex;
                SequenceIndex = sequenceIndex;
                Annotation += string.Format(" {0}", _sequenceIndex);
                BriefAnnotation += string.Format(" {0}", _sequenceIndex);
            }
            protected VasPlaqueLineFeature()
            {
            }

            #region - Serialize implement -

            /// <summary>
            /// Static serialisation hooks. ToXml returns null when obj is not this type, and
            /// ToObject returns null for a null element.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var feature = obj as VasPlaqueLineFeature;
                return feature == null ? null : feature.Serialize(xmlDocument);
            }

            /// <summary>
            /// Adds SequenceIndex and ZoneIndex as attributes on the element from the base line
            /// serialisation. Nothing is added if the base returns null.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement geoFeatureElement = base.Serialize(xmlDoc);
                if (geoFeatureElement != null)
                {
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "SequenceIndex", SequenceIndex));
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ZoneIndex", ZoneIndex));
                }
                return geoFeatureElement;
            }
            /// <summary>
            /// Missing attributes default to 0. On load, the zone a line is filed under comes from
            /// the enclosing Zone element, not from this ZoneIndex.
            /// </summary>
            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                SequenceIndex = SerializeHelper.ParseAttributeValue(xmlElement, "SequenceIndex", 0);
                ZoneIndex = SerializeHelper.ParseAttributeValue(xmlElement, "ZoneIndex", 0);

            }

            /// <summary>
            /// Builds an empty feature through the protected constructor and fills it from the
            /// element with a null context.
            /// </summary>
            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    var feature = new VasPlaqueLineFeature();
                    feature.Initailize(xmlElement, null);
                    return feature;
                }

                return null;
            }
            #endregion - Serialize implement -
        }

        /// <summary>
        /// 定义分区绘制距离线的结果集，继承自GeometryFeature，便于保存各分区内距离线的信息
        /// </summary>
        public class VasPlaqueLinesFeature : GeometryFeature
        {
            private static readonly string _typeName = "Measure.VasPlaqueLinesFeature";

            /// <summary>
            /// 存放所有分区内已创建的距离线集合
            /// </summary>
            public Dictionary<int, IList<VasPlaqueLineFeature>> FeaturesInZones { get; private set; }

            protected override string TypeName
            {
                get { return _typeName; }
            }

            /// <summary>
            /// The most recently added line. The drawing code moves its end point, and undo clears
            /// it when removing a line still being drawn.
            /// </summary>
            public VasPlaqueLineFeature CurrentVasPlaqueLine { get; internal set; }

            /// <summary>
            /// Counts lines across all zones, treating a null zone list as empty, and returns 0 for
            /// a null map. New lines take this plus one as their sequence number.
            /// </summary>
            internal int LinesCount
            {
                get
                {
                    if (FeaturesInZones == null)
                        return 0;
                    return FeaturesInZones.Values.Where(x => x != null).Sum(x => x.Count);
                }
            }




            /// <summary>
            /// 在VasPlaqueLines的几何图形层级上修改分区个数时调用，用来实时重构分区内的距离线存储集合
            /// </summary>
            public void ReCreatFeaturesInZonesByCurrentZoneChanged()
            {
                // Builds a fresh map with empty lists for zones 1..new count, then refiles every
                // existing line by testing its start point against the splitter's current dividers
                // and updating its ZoneIndex. A line classified into a zone outside that range
                // gets a new list under that key. Example: going from 3 zones to 2, a former
                // zone-3 line lands in zone 1 or 2.
                Dictionary<int, IList<VasPlaqueLineFeature>> newFeaturesInZones = new Dictionary<int, IList<VasPlaqueLineFeature>>();
                // 重构分区集合FeaturesInZones
                if (Creator != null && Creator.Parent is VasPlaques)
                {
                    // Requires the splitter geometry to exist. OnZonesChanged has already updated
                    // its CurrentZoneCount and dividers before calling this method.
                    int currentZoneCount = (Creator.Parent as VasPlaques).Splitter.GeoFeature.CurrentZoneCount;

                    for (int i = 1; i <= currentZoneCount; i++)
                    {
                        newFeaturesInZones.Add(i, new List<VasPlaqueLineFeature>());
                    }
                }

                // 将原分区中的距离线进行处理，重新放置
                foreach (var pair in FeaturesInZones)
                {
                    // When the creator's parent is not a VasPlaques, neither loop adds anything
                    // and the map ends up empty. Otherwise every line is refiled, so the total and
                    // the sequence numbers stay unchanged.
                    if (Creator != null && Creator.Parent is VasPlaques)
                    {
                        VasPlaques mainMeasureItem = Creator.Parent as VasPlaques;
                        if (mainMeasureItem != null)
                        {
                            var splitter = mainMeasureItem.Splitter;
                            if (splitter != null)
                            {
                                foreach (var feature in pair.Value)
                                {
                                    // 获取线应该存在的分区
                                    var newZoneIndex = splitter.GetCurrentLineZoneIndex(feature.StartPoint);
                                    feature.ZoneIndex = newZoneIndex;
                                    // 将线重置到新集合的分区中
                                    if (newFeaturesInZones.ContainsKey(newZoneIndex) && newFeaturesInZones[newZoneIndex] != null)
                                    {
                                        newFeaturesInZones[newZoneIndex].Add(feature);
                                    }
                                    else
                                    {
                                        newFeaturesInZones[newZoneIndex] = new List<VasPlaqueLineFeature>() { feature };
                                    }

                                }
                            }

                        }

                    }

                }

                // 赋值新集合
                FeaturesInZones = newFeaturesInZones;
            }


            /// <summary>
            /// Appends to the zone's list, creating it when the key is missing or its list is null.
            /// It then sets the line's IndexInResults to match, makes this feature its Parent, and
            /// makes it CurrentVasPlaqueLine. Loading from XML also goes through here, so
            /// afterwards the current line is the last one read.
            /// </summary>
            internal void AddFeature(int zoneIndex, VasPlaqueLineFeature feature)
            {
                if (FeaturesInZones.ContainsKey(zoneIndex) && FeaturesInZones[zoneIndex] != null)
                {
                    FeaturesInZones[zoneIndex].Add(feature);
                }
                else
                {
                    FeaturesInZones[zoneIndex] = new List<VasPlaqueLineFeature>() { feature };
                }

                feature.IndexInResults = IndexInResults;
                feature.Parent = this;
                CurrentVasPlaqueLine = feature;
            }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="refItem"></param>
            /// <param name="xUnit"></param>
            /// <param name="yUnit"></param>
            public VasPlaqueLinesFeature(IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(refItem, xUnit, yUnit)
            {
                // Pre-creates an empty list for each zone 1..CurrentZoneCount of the splitter
                // geometry, so empty zones still produce result entries. refItem must not be null,
                // and when its parent is a VasPlaques, that splitter's geometry must exist.
                FeaturesInZones = new Dictionary<int, IList<VasPlaqueLineFeature>>();

                if(refItem.Parent is VasPlaques)
                {
                    int currentZoneCount = ((VasPlaques)refItem.Parent).Splitter.GeoFeature.CurrentZoneCount;

                    for (int i = 1; i <= currentZoneCount; i++)
                    {
                        FeaturesInZones.Add(i,new List<VasPlaqueLineFeature>());
                    }
                }
            }

            public VasPlaqueLinesFeature() 
            {
                // Used by ToObject. The map starts empty, and Initailize fills it only with zones
                // that had lines when saved.
                FeaturesInZones = new Dictionary<int, IList<VasPlaqueLineFeature>>();
            }

            /// <summary>
            /// Detaches every line's drawing, then empties the map, before the base detaches this
            /// feature.
            /// </summary>
            protected override void OnDetachGeometry()
            {
                foreach (var pair in FeaturesInZones)
                {
                    foreach (var zoneFeature in pair.Value)
                    {
                        zoneFeature.DetachGeometry();
                    }
                }
                FeaturesInZones.Clear();
                base.OnDetachGeometry();
            }

            #region - Serialize implement -
            /// <summary>
            /// Writes one FeaturesInZone element holding a Zone element per non-empty zone, with
            /// its index in a zoneIndex attribute and its lines serialised inside. Empty zones are
            /// not written, so after a reload they have no key until the map is rebuilt.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement geoFeatureElement = base.Serialize(xmlDoc);
                if (geoFeatureElement != null)
                {
                    XmlElement zoneFeaturesElement = xmlDoc.CreateElement("FeaturesInZone");
                    foreach (var item in FeaturesInZones)
                    {
                        if (item.Value != null && item.Value.Count > 0)
                        {
                            XmlElement zoneFeatureElement = xmlDoc.CreateElement("Zone");
                            zoneFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "zoneIndex", item.Key));
                            foreach (var zoneFeature in item.Value)
                            {
                                zoneFeatureElement.AppendChild(SerializeHelper.Serialize(zoneFeature, xmlDoc));
                            }
                            zoneFeaturesElement.AppendChild(zoneFeatureElement);
                        }
                    }
                    geoFeatureElement.AppendChild(zoneFeaturesElement);
                }
                return geoFeatureElement;
            }
            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                XmlNode zoneLinesNode = xmlElement.SelectSingleNode("FeaturesInZone");
                if (zoneLinesNode != null)
                {
                    foreach (XmlElement zoneNode in zoneLinesNode.ChildNodes)
                    {
                        // A Zone element without a readable zoneIndex gets -1 and is skipped along
                        // with its lines. Each child is deserialised with this feature as context,
                        // and children that do not yield a VasPlaqueLineFeature are skipped.
                        int zoneIndex = SerializeHelper.ParseAttributeValue(zoneNode, "zoneIndex", -1);
                        if (zoneIndex >= 0)
                        {
                            foreach (XmlElement zoneFeatureNode in zoneNode.ChildNodes)
                            {
                                var zoneFeature = SerializeHelper.DeSerialize(this, zoneFeatureNode) as VasPlaqueLineFeature;
                                if (zoneFeature != null)
                                {
                                    AddFeature(zoneIndex, zoneFeature);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Static hooks matching those of the line feature: null for a wrong type or a null
            /// element.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var feature = obj as VasPlaqueLinesFeature;
                return feature == null ? null : feature.Serialize(xmlDocument);
            }

            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    var feature = new VasPlaqueLinesFeature();
                    feature.Initailize(xmlElement, null);
                    return feature;
                }

                return null;
            }

            /// <summary>
            /// Replays this feature first, then each line, zone by zone in the dictionary's order.
            /// </summary>
            internal override void ReplayOnVisualArea(IVisualArea visualArea)
            {
                base.ReplayOnVisualArea(visualArea);

                foreach (var perZone in FeaturesInZones)
                {
                    if (perZone.Value != null)
                    {
                        foreach (var zoneFeature in perZone.Value)
                        {
                            zoneFeature.ReplayOnVisualArea(visualArea);
                        }
                    }
                }
                
            }
            /// <summary>
            /// Keeps every line's IndexInResults equal to this feature's, matching what AddFeature
            /// sets for new lines.
            /// </summary>
            protected override void OnIndexInResultsChanged()
            {
                foreach (var perZone in FeaturesInZones)
                {
                    if (perZone.Value != null)
                    {
                        foreach (var zoneFeature in perZone.Value)
                        {
                            zoneFeature.IndexInResults = IndexInResults;
                        }
                    }
                }
                base.OnIndexInResultsChanged();
            }
            #endregion - Serialize implement -
        }


        /// <summary>
        /// 分区控制线类,利用类似GeoItem的绘图流程（主要区别是，确认分区线之后可以继续用鼠标滚动拉伸分区线调整分区）
        /// </summary>
        public class VasPlaqueSplitter : GeoItem<VasPlaqueSplitterFeature>
        {
            /// <summary>
            /// Option list and default count used when meta lacks a "ZonesMeta" or "Zones"
            /// argument, or when the argument is empty.
            /// </summary>
            private const string ZonesMeta = "[1 2 3 4 5 6 7 8 9 10]";
            private const string ZonesDefaultValue = "3";

            // 分区个数数值
            public FloatParameter Zones { get; private set; }

            /// <summary>
            /// Rejects a step that would take Angle outside -60..60 degrees instead of clamping it.
            /// Example: at 55, a delta of 10 would reach 65, so the angle stays 55, while a delta
            /// of 5 reaches exactly 60 and is accepted. A zero delta or missing geometry does
            /// nothing.
            /// </summary>
            internal void Rotate(int delta)
            {
                if (GeoFeature != null && delta != 0)
                {
                    if (GeoFeature.Angle + delta > 60 || GeoFeature.Angle + delta < -60)
                    {
                        return;
                    }

                    GeoFeature.Angle += delta;
                }
            }

            /// <summary>
            /// 构造，同GeoItem<VasPlaqueSplitterFeature>类似
            /// </summary>
            /// <param name="meta"></param>
            /// <param name="parent"></param>
            public VasPlaqueSplitter(ItemMeta meta, IMeasureItem parent)
                : base(meta, parent)
            {
                // Zone options and the default count come from the meta's arguments, with the
                // constants as fallback. The resulting Zones parameter drives the count used by
                // the geometry, by zone classification and by the results.
                string zonesMeta;
                if (!meta.TryGetArgValue("ZonesMeta", out zonesMeta) || string.IsNullOrEmpty(zonesMeta))
                {
                    zonesMeta = ZonesMeta;
                }

                var zonesStr = "";
                if (!meta.TryGetArgValue("Zones", out zonesStr) || string.IsNullOrEmpty(zonesStr))
                {
                    zonesStr = ZonesDefaultValue;
                }
                // 根据默认值先初始化分区个数
                Zones = CreateArrayFloatParam("Zone#", zonesMeta, zonesStr);
                // 注册分区改变事件
                Zones.ValueChanged += OnZonesChanged;
            }

            /// <summary>
            /// Order matters. The geometry count is set first, so the divider equations are
            /// rebuilt; then the lines are refiled against those dividers; only then is the parent
            /// recalculated. The float value is truncated to int.
            /// </summary>
            private void OnZonesChanged(object sender, EventArgs e)
            {
                // 当手动更改结果集中分区个数时，发生分区个数改变事件，更改几何图形的分区个数
                if (GeoFeature != null)
                {
                    GeoFeature.CurrentZoneCount = (int)Zones.Value;
                }

                // 当分区个数改变时，需要重新构建距离线的ZoneFeatures的分区数量
                var vasPlaques = Parent as VasPlaques;
                if (vasPlaques != null && vasPlaques.DistanceLines != null && vasPlaques.DistanceLines.GeoFeature != null)
                {
                    vasPlaques.DistanceLines.GeoFeature.ReCreatFeaturesInZonesByCurrentZoneChanged();
                }

                // 重新计算，更新结果集
                if (Parent != null && Parent.Calculator != null)
                {
                    Parent.Calculator.Calculate();
                }
            }

            /// <summary>
            /// 根据第一个端点的坐标计算，当前线所在的分区
            /// </summary>
            /// <returns></returns>
            public int GetCurrentLineZoneIndex(Point startPoint)
            {
                // Walks the dividers in LineIndex order. A point on or at the non-positive side of
                // divider i is in zone i, and a point on the positive side of every divider is in
                // the last zone. With one zone there are no dividers, so the result is 1. Example:
                // 3 zones, Angle 0, width 300 and a positive bottom Y put dividers at x = -50 and
                // 50; then x = -80 is zone 1, 0 is zone 2, 100 is zone 3.
                if (GeoFeature != null && GeoFeature.SplitterLinesEuqation != null)
                {
                    foreach (var lineEquation in GeoFeature.SplitterLinesEuqation)
                    {
                        var ret = lineEquation.JudgeDeeply(startPoint);
                        // A divider with an unset coefficient ends the search with zone 1.
                        if (ret == null)
                            return 1;

                        if (lineEquation.JudgeDeeply(startPoint) <= 0)
                        {
                            return lineEquation.LineIndex;
                        }

                        if (lineEquation.JudgeDeeply(startPoint) > 0)
                        {
                            // The last-zone test uses the Zones parameter rather than the
                            // geometry's count.
                            int currentCount = (int)Zones.Value;
                            if (lineEquation.LineIndex == currentCount - 1)
                            {
                                return currentCount;
                            }
                        }
                    }
                }

                return 1;
            }

            protected override bool OnInitialize(VasPlaqueSplitterFeature measuredFeature)
            {
                GeoFeature = measuredFeature;
                State = (GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting);

                return true;
            }

            /// <summary>
            /// One step back discards the whole splitter: its geometry is detached and both feature
            /// references are cleared. The item returns to Waiting if it is still the root's
            /// selected item, otherwise to Idle.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (GeoFeature != null)
                {
                    GeoFeature.DetachGeometry();
                }
                GeoFeature = null;
                Feature = null;

                State = ((Root.SelectedItem != this) ? ItemStates.Idle : ItemStates.Waiting);
            }

            /// <summary>
            /// Each entry of values is copied by key into the new feature's Values, replacing any
            /// entry with the same key.
            /// </summary>
            internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
            {
                // 在保存视频的时候，会生成这个bean，并且拷贝传递进来的values，将拷贝的值代入seconary feature，保存的是字符串
                var ret = new VasPlaqueSplitterFeature(default(Point), 10, 3, this, Unit.None, Unit.None);
                foreach (var pair in values)
                {
                    ret.Values[pair.Key] = pair.Value;
                }
                return ret;
            }

            /// <summary>
            /// Placement follows mouse movement rather than drags. The first Free move creates the
            /// geometry, later moves carry its center along, and a click fixes it as Finished.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                if (args != null)
                {
                    if (State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.Free:
                            case PointAction.RemoveOneStep:
                                return false;
                            case PointAction.FirstActiveClick:
                                // A click on a finished splitter restarts placement, keeping the
                                // existing geometry only when AllowRepeatedlyMeasure is set. This
                                // branch sets Waiting and falls through, so the same click is then
                                // handled by the Waiting branch below.
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                                State = ItemStates.Waiting;
                                break;
                        }
                    }


                    if (State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.Free:
                                // Moves on areas whose mode is not in this item's supported modes
                                // are ignored.
                                if (!BaseType.SupportedModes.Contains(args.VisualArea.Mode.ModeType))
                                {
                                    return false;
                                }

                                // 每个可视化物体中只有一个此类型的测量工具
                                if (GeoFeature == null)
                                {
                                    GeoFeature = new VasPlaqueSplitterFeature(args.LogicPoint, (int)Zones.Value,
                                        (int)((ArrayMeta)Zones.Meta).Values.Max(), this, args.XUnit, args.YUnit)
                                    { HostArea = args.VisualArea };
                                    // HostArea is already set by the initializer, and the boundary
                                    // rectangle is stored before UpdateLineEquation, which
                                    // computes the dividers from that rectangle. The count comes
                                    // from Zones, and the maximum is the largest option in its
                                    // ArrayMeta.
                                    SetBoundary(args.VisualArea, GeoFeature);
                                    GeoFeature.UpdateLineEquation();
                                }

                                // Every move re-centres the tilted line through the new point.
                                GeoFeature.Point = args.LogicPoint;

                                break;
                            case PointAction.FirstActiveClick:
                                if (GeoFeature != null)
                                {
                                    // The click sets the final center and calls the point-based
                                    // calculator overload, which recalculates the parent.
                                    GeoFeature.Point = args.LogicPoint;

                                    ((IGeoCalculator)Calculator).Calculate(args);
                                }
                                break;
                            case PointAction.RemoveOneStep:
                                return false;
                        }
                    }

                    // A Waiting click finishes placement only when geometry exists, that is, after
                    // at least one mouse move has created it.
                    if (args.Action == PointAction.FirstActiveClick && State == ItemStates.Waiting)
                    {
                        if (GeoFeature != null)
                        {
                            State = ItemStates.Finished;
                        }
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// While the zoom function is running, the boundary comes from the original area
            /// returned by GetVisualAreas rather than the zoomed one. Otherwise it comes from the
            /// current area.
            /// </summary>
            private void SetBoundary(IVisualArea currentVisualArea, VasPlaqueSplitterFeature geoFeature)
            {
                var zoomFunction = ServiceManager.Instance.GetService<IProbeManager>()
                    .ScanImage.ActiveVisual.SupportedFunctions.TryGetItem("ZoomFunction") as IZoomFunction;
                if (zoomFunction != null && zoomFunction.Running)
                {
                    IVisualArea origVisual;
                    IVisualArea newVisual;
                    zoomFunction.GetVisualAreas(currentVisualArea, out origVisual, out newVisual);
                    if (geoFeature != null)
                    {
                        geoFeature.SwitchBoundaryType(origVisual);
                    }
                }
                else
                {
                    // 防止在计算边界时，Zoom功能没有启动的情况，导致后面计算线的边界时出错
                    geoFeature.SwitchBoundaryType(currentVisualArea);
                }
            }


            internal static VasPlaqueSplitter CreateVasPlaqueSplitter(ItemMeta meta, IMeasureItem parent)
            {
                if (meta == null || meta.BaseType != MeasureTypes.VasPlaqueSplitter)
                    throw new ArgumentException();
                var plaqueLineMeasureItem = new VasPlaqueSplitter(meta, parent);
                plaqueLineMeasureItem.Calculator = new VasPlaqueSplitterCal(plaqueLineMeasureItem);

                return plaqueLineMeasureItem;
            }

            /// <summary>
            /// OnCalculate is empty. The point-based overload, used on a click, only triggers the
            /// parent's calculator.
            /// </summary>
            internal class VasPlaqueSplitterCal : Calculator<VasPlaqueSplitter>, IGeoCalculator
            {
                protected internal override string[] SupportedOutputKeys
                {
                    get { return new[] { "Zones" }; }
                }

                public VasPlaqueSplitterCal(VasPlaqueSplitter item)
                    : base(item)
                {
                }

                public VasPlaqueSplitterCal()
                {
                }

                protected override void OnCalculate()
                {
                    // 目前只考虑用来画线，不考虑超声图像拉伸的影响
                }

                public void Calculate(PointInfo pointInfo)
                {
                    // 如果是调节分区个数，进行重新计算Vas ValueFeature
                    if (RefItem != null && RefItem.Parent != null && RefItem.Parent.Calculator != null)
                    {
                        RefItem.Parent.Calculator.Calculate();
                    }
                }
            }
        }

        // Internal classes



        #region - Custom Classes -

        /// <summary>
        /// 用于保存绘制的几何图形结果集的类？
        /// </summary>
        public class VasPlaqueSplitterFeature : GeometryFeature
        {
            
            private static readonly string _typeName = "Measure.VasPlaqueSplitterFeature";

            /// <summary>
            /// The first field is the line through the center at Angle, used for the two extra
            /// inner points. The second holds count - 1 dividers with LineIndex 1, 2, ... in order,
            /// which GetCurrentLineZoneIndex depends on.
            /// </summary>
            internal LineEquation HorizontalLineEuqation = new LineEquation();
            internal List<LineEquation> SplitterLinesEuqation = new List<LineEquation>();
            internal Dictionary<string, LineEquation> RectangleLinesEquation = new Dictionary<string, LineEquation>(); 
            private int _currentZoneCount;
            /// <summary>
            /// Holds two intersection points per divider that crosses the rectangle.
            /// </summary>
            private NotificationList<Point> _splitterLinesPoints; //分区控制线的点集合
            /// <summary>
            /// Corners of the rectangle set by SwitchBoundaryType. All divider and center-line
            /// geometry is computed within it.
            /// </summary>
            private Point _splitterAreaTopLef;
            private Point _splitterAreaBottomRight;


            public EventHandler CurrentZoneCountChanged;
            public EventHandler AngleChanged;
            public EventHandler SplitterLinesPointsChanged;

            private int _angle;

            /// <summary>
            /// 分区内控制线坐标集合
            /// </summary>
            public IReadableList<Point> SplitterLinesPoints
            {
                get { return _splitterLinesPoints; }
            }

            protected override string TypeName
            {
                get { return _typeName; }

            }

            /// <summary>
            /// 当前的分区数量
            /// </summary>
            public int CurrentZoneCount
            {
                get { return _currentZoneCount; }
                // A new count rebuilds the divider equations and points before
                // CurrentZoneCountChanged fires. Setting the same value does nothing.
                set
                {
                    if (_currentZoneCount != value)
                    {
                        _currentZoneCount = value;
                        UpdateLineEquation();
                        var handler = CurrentZoneCountChanged;
                        if (handler != null)
                            handler(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// 分区数量可选范围[1-10]
            /// </summary>
            public int MaxZoneCount { get; protected set; }

            /// <summary>
            /// 线相对于水平线向上的倾斜角度
            /// </summary>
            public int Angle
            {
                get { return _angle; }
                // A changed angle rebuilds the dividers and re-solves the center line before
                // AngleChanged fires, so handlers see consistent geometry.
                set
                {
                    if (_angle != value)
                    {
                        _angle = value;
                        UpdateLineEquation();

                        UpdateHorizontalLinePoints();

                        var angleChanged = AngleChanged;
                        if (angleChanged != null)
                            angleChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// InnerPoints[0] is the center. The setter recomputes the center-line points even when
            /// the value is unchanged.
            /// </summary>
            public Point Point
            {
                get { return InnerPoints[0]; }
                set
                {
                    if (InnerPoints[0] != value)
                    {
                        InnerPoints[0] = value;
                    }

                    UpdateHorizontalLinePoints();
                }
            }

            /// <summary>
            /// Uses the image boundary when the viewport has a LinearBoundary, otherwise the whole
            /// viewport region. It does nothing while HostArea is null.
            /// </summary>
            internal void SwitchBoundaryType(IVisualArea visualArea)
            {
                if (HostArea != null)
                {
                    var imageBoundary = visualArea.ViewPort.ImageBoundary as LinearBoundary;
                    if (imageBoundary != null)
                    {
                        _splitterAreaTopLef = imageBoundary.TopLeft;
                        _splitterAreaBottomRight = imageBoundary.BottomRight;
                    }
                    else
                    {
                        _splitterAreaTopLef = visualArea.ViewPort.Region.TopLeft;
                        _splitterAreaBottomRight = visualArea.ViewPort.Region.BottomRight;
                    }
                }
            }

            /// <summary>
            /// 修改中心点或角度时更新水平方程，计算出水平线与矩形的交点坐标
            /// </summary>
            internal void UpdateHorizontalLinePoints()
            {
                if (InnerPoints != null && HostArea != null)
                {


                    // 计算水平线
                    Point point1 = new Point(_splitterAreaTopLef.X, InnerPoints[0].Y);
                    Point point2 = new Point(_splitterAreaBottomRight.X, InnerPoints[0].Y);

                    // Slope-intercept form rearranged as A·x - y + C = 0, with A = tan(Angle) and
                    // C = y0 - A·x0, so the line passes through the center (x0, y0). Example:
                    // Angle 0 gives A = 0 and C = y0, which is the line y = y0.
                    double angle = Angle * Math.PI / 180;
                    HorizontalLineEuqation.A = Math.Tan(angle);
                    HorizontalLineEuqation.B = -1f;
                    HorizontalLineEuqation.C = InnerPoints[0].Y - (HorizontalLineEuqation.A * InnerPoints[0].X);

                    // 格式确定之后，会有Inner的3个点集合依次为：中心点、左边与显示矩形区域的交点、右边与显示矩形区域的交点
                    if (InnerPoints.Count == 1)
                    {
                        // On the first call, only the center exists, so two edge points are
                        // appended at the center's height, ignoring the angle. Later calls with
                        // three points replace them with the rectangle intersections, or with that
                        // flat pair when the solver finds no two intersections.
                        InnerPoints.Add(point1);
                        InnerPoints.Add(point2);
                    }
                    else if (InnerPoints.Count == 3)
                    {
                        var pointCollection = SplitterLinesPointsCalculator.GetIntersectionPointsInRectArea(_splitterAreaTopLef, _splitterAreaBottomRight, HorizontalLineEuqation);
                        if (pointCollection != null)
                        {
                            InnerPoints[1] = pointCollection[0];
                            InnerPoints[2] = pointCollection[1];
                        }
                        else
                        {
                            InnerPoints[1] = point1;
                            InnerPoints[2] = point2;
                        }
                    }
                }
            }

            /// <summary>
            /// 根据角度、个数、矩形边界更新直线方程以及分区控制点
            /// </summary>
            internal void UpdateLineEquation()
            {
                // Skipped until HostArea is set, which is why the constructor's CurrentZoneCount
                // assignment computes nothing.
                if (HostArea != null && SplitterLinesEuqation != null)
                {
                    // 相对于中心点计算
                    var valueByY = _splitterAreaBottomRight.Y;
                    var centerX = (_splitterAreaTopLef.X + _splitterAreaBottomRight.X) / 2;
                    var centerY = (_splitterAreaTopLef.Y + _splitterAreaBottomRight.Y) / 2;

                    // diffX equals the rectangle width when the left edge is at or below x = 0 and
                    // the right edge at or above it. Divider i of n sits at diffX·i/n - diffX/2;
                    // for example, width 300 with 3 zones gives x = -50 and x = 50.
                    var diffX = Math.Abs(_splitterAreaBottomRight.X) + Math.Abs(_splitterAreaTopLef.X);
                    SplitterLinesEuqation.Clear();
                    for (int i = 1; i < CurrentZoneCount; i++)
                    {
                        double valueX = diffX / (double)CurrentZoneCount * i;
                        // 此时分区线的x值还是绝对的，应该转换为相对于中心点的方程
                        Point point1 = new Point(valueX - (diffX / 2), 0);
                        Point point2 = new Point(valueX - (diffX / 2), valueByY);

                        LineEquation newLineEquation = new LineEquation();

                        // Through (x, 0) and (x, valueByY), this gives A = valueByY, B = 0 and C =
                        // -x·valueByY: a vertical line whose side test is valueByY·(px - x).
                        newLineEquation.A = point2.Y - point1.Y;
                        newLineEquation.B = point1.X - point2.X;
                        newLineEquation.C = (point1.Y) * (point2.X) - (point1.X) * (point2.Y);

                        // 将直线的方程旋转指定角度偏移量angle aboutPoint 
                        LineEquation rotateLineEquation = SplitterLinesPointsCalculator.GetRotateLineEquation(Angle * Math.PI / 180, centerX, centerY, newLineEquation);
                        // Rotation is about the rectangle center, not the splitter's Point, so
                        // moving the center point does not shift the dividers. At Angle 0,
                        // LineIndex 1 is the leftmost divider.
                        rotateLineEquation.LineIndex = i;
                        SplitterLinesEuqation.Add(rotateLineEquation);
                    }

                    UpdateSplitterLinePoints();

                }
            }

            /// <summary>
            /// 更新控制分区线的点集合
            /// </summary>
            private void UpdateSplitterLinePoints()
            {
                // Clears the list, then adds two points for each divider that crosses the
                // rectangle edges exactly twice. A divider with any other count adds none, so the
                // list can hold fewer than 2·(count - 1) points, and its pairs then no longer line
                // up with LineIndex.
                _splitterLinesPoints.Clear();
                var topLeft = _splitterAreaTopLef;
                var bottomRight = _splitterAreaBottomRight;
                foreach (var t in SplitterLinesEuqation)
                {
                    var intesectPoints =
                        SplitterLinesPointsCalculator.GetIntersectionPointsInRectArea(topLeft, bottomRight, t);
                    if (intesectPoints != null)
                    {
                        _splitterLinesPoints.AddRange(intesectPoints);

                    }
                }
            }

            /// <summary>
            /// Passed to the points list when the list is created, and re-raises its changes as
            /// SplitterLinesPointsChanged without the change details.
            /// </summary>
            private void OnSplitterLinesPointsChanged(object sender, CollectionChangedArgs<Point> e)
            {
                var handler = SplitterLinesPointsChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            /// <summary>
            /// Only a VasPlaqueSplitter refItem sets the counts, creates the points list and adds
            /// the center point. The CurrentZoneCount assignment computes nothing yet, because
            /// HostArea is null until the caller's initializer runs, so the list created after it
            /// is not touched.
            /// </summary>
            public VasPlaqueSplitterFeature(Point point, int currentZoneCount, int maxZoneCount, IMeasureItem refItem, Unit xUnit, Unit yUnit)
                : base(refItem, xUnit, yUnit)
            {
                if (refItem is VasPlaqueSplitter)
                {
                    MaxZoneCount = maxZoneCount;
                    CurrentZoneCount = currentZoneCount;
                    _splitterLinesPoints = new NotificationList<Point>(OnSplitterLinesPointsChanged, 4);

                    InnerPoints.Add(point);
                }
            }





            /// <summary>
            /// Used by ToObject. It creates the points list so Initailize can append saved points.
            /// </summary>
            protected VasPlaqueSplitterFeature()
            {
                _splitterLinesPoints = new NotificationList<Point>(OnSplitterLinesPointsChanged, 4);
            }


            #region - Serialize implement -
            /// <summary>
            /// Stores the angle, visibility, both counts and the current divider points, so a
            /// reload can redraw the dividers from saved points.
            /// </summary>
            public override XmlElement Serialize(XmlDocument xmlDoc)
            {
                XmlElement geoFeatureElement = base.Serialize(xmlDoc);
                if (geoFeatureElement != null)
                {
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Angle", Angle));
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsVisible", IsVisible));
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "CurrentZoneCount", CurrentZoneCount));
                    geoFeatureElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MaxZoneCount", MaxZoneCount));

                    // 保存分区控制线的坐标点信息
                    XmlElement splitterLinesPointsElements = xmlDoc.CreateElement("SplitterLinesPoints");
                    foreach (var item in SplitterLinesPoints)
                    {
                        XmlElement splitterPointElement = xmlDoc.CreateElement("SplitterPoint");
                        splitterPointElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", item.X));
                        splitterPointElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", item.Y));
                        splitterLinesPointsElements.AppendChild(splitterPointElement);
                    }

                    geoFeatureElement.AppendChild(splitterLinesPointsElements);

                }
                return geoFeatureElement;
            }

            /// <summary>
            /// Missing attributes fall back to angle 0, visible, 3 zones and a maximum of 10. Saved
            /// points are appended in the order read, and a point element without coordinates
            /// becomes (0, 0).
            /// </summary>
            public override void Initailize(XmlElement xmlElement, object context)
            {
                base.Initailize(xmlElement, context);
                Angle = SerializeHelper.ParseAttributeValue(xmlElement, "Angle", 0);
                IsVisible = SerializeHelper.ParseAttributeValue(xmlElement, "IsVisible", true);
                CurrentZoneCount = SerializeHelper.ParseAttributeValue(xmlElement, "CurrentZoneCount", 3);
                MaxZoneCount = SerializeHelper.ParseAttributeValue(xmlElement, "MaxZoneCount", 10);

                // 绘制相应的分区控制线点
                XmlNode splitterLinesPointsNode = xmlElement.SelectSingleNode("SplitterLinesPoints");
                if (splitterLinesPointsNode != null)
                {
                    foreach (XmlElement pointEle in splitterLinesPointsNode.ChildNodes)
                    {
                        Point point = new Point(SerializeHelper.ParseAttributeValue(pointEle, "x", 0d),
                                    SerializeHelper.ParseAttributeValue(pointEle, "y", 0d));

                        _splitterLinesPoints.Add(point);
                    }
                }
            }

            /// <summary>
            /// Static hooks: null for a wrong type or a null element.
            /// </summary>
            public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
            {
                var geoFeature = obj as VasPlaqueSplitterFeature;
                return geoFeature == null ? null : geoFeature.Serialize(xmlDocument);
            }

            public static ISerializableData ToObject(object context, XmlElement xmlElement)
            {
                if (xmlElement != null)
                {
                    var measureFeature = new VasPlaqueSplitterFeature();
                    measureFeature.Initailize(xmlElement, null);
                    return measureFeature;
                }

                return null;
            }
            #endregion - Serialize implement -
        }

        #endregion - Custom Classes -
        #endregion - Internal Classes -



        /// <summary>
        /// Stateless geometry helpers for lines of the form A·x + B·y + C = 0 against an
        /// axis-aligned rectangle whose top Y is smaller than its bottom Y.
        /// </summary>
        internal class SplitterLinesPointsCalculator
        {
            #region - Internal Methods -
            /// <summary>
            /// 计算控制分区线的集合
            /// </summary>
            /// <param name="topleft"></param>
            /// <param name="bottomright"></param>
            /// <param name="lineEquation"></param>
            /// <returns></returns>
            internal static IList<Point> GetIntersectionPointsInRectArea(Point topleft, Point bottomright, LineEquation lineEquation)
            {

                // Solves the line for x on the top and bottom edges and for y on the left and
                // right edges, keeping hits inside the rectangle in the order top, bottom, left,
                // right. Dividing by a zero A or B gives infinity or NaN, which fails IsInRect, so
                // edges parallel to the line drop out. All three coefficients must be set.
                var topY = topleft.Y;
                var leftX = topleft.X;
                var rightX = bottomright.X;
                var botY = bottomright.Y;
                List<Point> intesectPoints = new List<Point>();
                //  计算与上下左右边界的交点是否在区域内
                var tmpTopX = (-((lineEquation.B * topY + lineEquation.C) / lineEquation.A)).Value;
                var tmpTopY = topY;
                var topPoint = new Point(tmpTopX, tmpTopY);
                if (IsInRect(topPoint, topleft, bottomright))
                {
                    intesectPoints.Add(topPoint);

                }

                var tmpBotX = (-((lineEquation.B * botY + lineEquation.C) / lineEquation.A)).Value;
                var tmpBotY = botY;
                var botPoint = new Point(tmpBotX, tmpBotY);
                if (IsInRect(botPoint, topleft, bottomright))
                {
                    intesectPoints.Add(botPoint);
                }

                var tmpLeftX = leftX;
                var tmpLeftY = (-((lineEquation.A * leftX + lineEquation.C) / lineEquation.B)).Value;
                var leftPoint = new Point(tmpLeftX, tmpLeftY);
                if (IsInRect(leftPoint, topleft, bottomright))
                {
                    intesectPoints.Add(leftPoint);
                }

                var tmpRightX = rightX;
                var tmpRightY = (-((lineEquation.A * rightX + lineEquation.C) / lineEquation.B)).Value;
                var rightPoint = new Point(tmpRightX, tmpRightY);
                if (IsInRect(rightPoint, topleft, bottomright))
                {
                    intesectPoints.Add(rightPoint);
                }

                // Exactly two hits are required. A miss returns null, and so does a line through a
                // corner, because that corner is counted on two edges.
                if (intesectPoints.Count == 2)
                {
                    return intesectPoints;
                }

                return null;
            }

            /// <summary>
            /// 角度旋转计算方程
            /// </summary>
            /// <param name="angle"></param>
            /// <param name="rotateX"></param>
            /// <param name="rotateY"></param>
            /// <param name="oldLineEquation"></param>
            /// <returns></returns>
            internal static LineEquation GetRotateLineEquation(double angle, double rotateX, double rotateY, LineEquation oldLineEquation)
            {
                // With B = 0, as UpdateLineEquation always passes, the result is the old line
                // rotated by angle radians about (rotateX, rotateY). The normal (A, 0) becomes
                // (A·cos, A·sin), and C is set so the rotated images of the old line's points
                // satisfy the new equation. Angle 0 returns the same A, B and C.
                if (oldLineEquation != null)
                {
                    var tmpLineEquation = new LineEquation();

                    //B方程不变，新的A,B,C的算法
                    tmpLineEquation.A = (oldLineEquation.A + oldLineEquation.B) * Math.Cos(angle);
                    tmpLineEquation.B = (oldLineEquation.A + oldLineEquation.B) * Math.Sin(angle);
                    tmpLineEquation.C = -(oldLineEquation.A + oldLineEquation.B) * (rotateX * Math.Cos(angle) + rotateY * Math.Sin(angle)) + oldLineEquation.A * rotateX + oldLineEquation.B * rotateY + oldLineEquation.C;

                    return tmpLineEquation;

                }

                return null;

            }

            /// <summary>
            /// 判断点是否在矩形区域内
            /// </summary>
            /// <param name="judgepoint"></param>
            /// <param name="topleft"></param>
            /// <param name="bottomright"></param>
            /// <returns></returns>
            private static bool IsInRect(Point judgepoint, Point topleft, Point bottomright)
            {
                // Inclusive on all four edges, so points exactly on the boundary count as inside.
                var topY = topleft.Y;
                var leftX = topleft.X;
                var rightX = bottomright.X;
                var botY = bottomright.Y;

                if (judgepoint.X >= leftX && judgepoint.X <= rightX && judgepoint.Y >= topY && judgepoint.Y <= botY)
                {
                    return true;
                }

                return false;
            }
            #endregion - Internal Methods -
        }

        #region - Custom Classes -

        /// <summary>
        /// 直线方程数据结构，为了计算出相交的点以进行绘画，同时据此获取可以画其中间点即分区控制线的方程
        /// </summary>
        internal class LineEquation
        {

            //相同方向直线有且仅有一个方程
            //斜率确定，但是A,B,C绝对值大小可以确定
            public int LineIndex;
            /// <summary>
            /// These coefficients stay null until assigned. JudgeDeeply and the intersection solver
            /// both need all three set.
            /// </summary>
            public double? A;
            public double? B;
            public double? C;

            /// <summary>
            /// Returns A·x + B·y + C for the point: 0 on the line, with the sign telling which side
            /// the point is on. It is a signed side test, and a true distance only when A² + B² =
            /// 1. It returns null when any coefficient is null.
            /// </summary>
            public double? JudgeDeeply(Point point)
            {
                if (A == null || B == null || C == null)
                {
                    return null;
                }

                var AxMultBy = A * point.X;
                var ByMultBy = B * point.Y;

                var DfromtheBasis = AxMultBy + ByMultBy;
                var JudgeValue = DfromtheBasis + C;

                return JudgeValue;
            }
        }



        #endregion - Custom Classes -

    }
}
