/*
 * Implements Doppler trace measurement items in three nested variants (semi-automatic, automatic
 * and manual), each built through a static factory keyed by the meta's base type. Each variant
 * turns pointer actions into a state machine over Waiting, Running and Finished, keeping its start
 * and end points or drawn point list in a DopplerTraceFeature. Each factory pairs the item with
 * its own calculator derived from DopplerTraceCalBase. The calculator's Calculate(PointInfo) first
 * runs the variant's hook, which asks the visual's Doppler trace function for a trace line or
 * builds one from the drawn points. It then runs the shared OnCalculate, which computes the named
 * outputs over the horizontal span between start and end. Undo steps detach the feature's geometry
 * and fall back to Waiting or Idle, depending on whether the item is still the root's selected
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Interfaces;


using Alsaren.DataManager.Infrastructure;

using Alsaren.Models.Adorners.DopplerTraces;

using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Functions;

using Alsaren.Modules.RenderModule;

using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Calculators;


namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Abstract base whose only constructor is private, so only the nested variants declared inside
    /// it can derive from it; callers obtain instances through CreateDopplerTraceItem.
    /// </summary>
    public abstract class DopplerTraceBase : GeoItem<DopplerTraceFeature>      
    {
        /// <summary>
        /// Maps a measure base type to the creation function of the matching nested variant; it is
        /// filled once in the static constructor and read by CreateDopplerTraceItem.
        /// </summary>
        private static readonly Dictionary<BaseType, Func<ItemMeta, IMeasureItem, DopplerTraceBase>> Factory;


        /// <summary>
        /// Decides whether a valid cardiac cycle is required. The semi-auto calculator uses it to
        /// enable cycle snapping on the finishing click, and the manual calculator uses it to build
        /// a cardiac cycle from the drawn points.
        /// </summary>
        protected bool ValidHeartCycleNeeded { get; private set; }

        /// <summary>
        /// Resolves ValidHeartCycleNeeded in three layers: default true, then the parent's meta,
        /// then this item's meta. For example, if the parent sets false and this meta lacks the key
        /// the result is false, and if this meta sets true the result is true.
        /// </summary>
        private DopplerTraceBase(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
        {
            this.ValidHeartCycleNeeded = true;
            if (this.Parent != null)
            {
                this.ValidHeartCycleNeeded = this.Parent.Meta.GetArgValue<bool>(MeasureParam.ValidHeartCycleNeededKey, this.ValidHeartCycleNeeded);
            }
            // The item's own meta is read last and uses the parent-derived value as its default,
            // so a value set on the item overrides one set on the parent.
            this.ValidHeartCycleNeeded = this.Meta.GetArgValue<bool>(MeasureParam.ValidHeartCycleNeededKey, this.ValidHeartCycleNeeded);
        }

        /// <summary>
        /// Registers the three variants. Each CreateDopplerTrace re-checks the base type itself and
        /// throws on a mismatch, so a wrong entry here fails at creation time instead of producing
        /// the wrong variant.
        /// </summary>
        static DopplerTraceBase()
        {
            Factory = new Dictionary<BaseType, Func<ItemMeta, IMeasureItem, DopplerTraceBase>>()
            {
                {MeasureTypes.SemiautoTrace,    SemiautoDopplerTrace.CreateDopplerTrace},
                {MeasureTypes.AutoDopplerTrace, AutoDopplerTrace.CreateDopplerTrace},
                {MeasureTypes.DopplerTrace,     ManualDopplerTrace.CreateDopplerTrace},
            };
        }

        /// <summary>
        /// Creates the measure feature.
        /// </summary>
        /// <param name="values">The values cached before being changed.</param>
        /// <returns>The geo feature that wraps the necessary information for drawings.</returns>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // Builds a carrier feature with an empty origin and Unit.ML on both axes just to hold
            // the cached values; each entry is copied by key, so a later duplicate key overwrites
            // an earlier one.
            DopplerTraceFeature result = new DopplerTraceFeature(this, new Point(), Unit.ML, Unit.ML);
            foreach (KeyValuePair<string, ValueBase> item in values)
            {
                result.Values[item.Key] = item.Value;
            }
            return result;
        }

        /// <summary>
        /// Initializes the item with a specified measure feature.
        /// </summary>
        /// <param name="measuredFeature">The measure feature.</param>
        protected override bool OnInitialize(DopplerTraceFeature measuredFeature)
        {
            // A non-null feature means an existing measurement is being restored, so the item
            // starts as Finished; with null the item waits for its first click.
            this.GeoFeature = measuredFeature;
            //Initial state
            //In fact, the state must be waiting or finished.
            this.State = this.GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        /// <summary>
        /// Dispatches to the registered variant. It throws ArgumentException when the base type has
        /// no entry or its delegate is null, and a null meta throws on the BaseType access before
        /// the lookup.
        /// </summary>
        internal static DopplerTraceBase CreateDopplerTraceItem(ItemMeta meta, IMeasureItem parent)
        {
            if (!Factory.TryGetValue(meta.BaseType, out Func<ItemMeta, IMeasureItem, DopplerTraceBase> factory) || factory == null)
            {
                throw new ArgumentException();
            }
            return factory(meta, parent);
        }

        /// <summary>
        /// Shared calculator for every variant; Calculate(PointInfo) satisfies IGeoCalculator and
        /// chains the variant hook with the common output computation.
        /// </summary>
        internal class DopplerTraceCalBase : Calculator<DopplerTraceBase>, IGeoCalculator
        {
            /// <summary>
            /// Defines the unique keys of all possible items in the outptus
            /// </summary>
            protected internal override string[] SupportedOutputKeys => new string[]
            { MeasureParam.PlaceholderKey,
              "TAMAX", "TAMEAN", "PS", "ED", "MD", "HR", "Acceleration", "AT", "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)",
              "Max PG", "Vmax", "Peak PG", "VTI", "VTI(Mean)","MPG","MMPG", "Ti Env" };

            /// <summary>
            /// Binds the calculator to the trace item that RefItem refers to in every calculation
            /// below.
            /// </summary>
            internal DopplerTraceCalBase(DopplerTraceBase item) : base(item)
            {
            }

            internal DopplerTraceCalBase()
            {
            }

            /// <summary>
            /// Computes outputs only when the feature has non-empty start and end points with
            /// different X values. In every other case, a Finished item that still holds a feature
            /// is reset to Waiting and its geometry is detached, so a degenerate trace does not
            /// stay on screen as a finished result.
            /// </summary>
            protected override void OnCalculate()
            {
                var feature = RefItem.Feature as DopplerTraceFeature;
                if (feature != null && feature.StartPoint.IsEmpty() == false && feature.EndPoint.IsEmpty() == false)
                {
                    // A zero-width span (for example, start X 0.4 and end X 0.4) has no time range
                    // to analyse and falls to the reset branch below.
                    if (Math.Abs(feature.StartPoint.X - feature.EndPoint.X) > 0)
                    {
                        //Clear the cache of values in the feature.
                        feature.Values.Clear();

                        //Calculate Results
                        //1, a placeholder that would not be updated
                        OutputItem outputForPlaceholder = this.Outputs.TryGetItem(MeasureParam.PlaceholderKey) ?? this.PrimaryOutput;
                        // The placeholder output is looked up by PlaceholderKey, with
                        // PrimaryOutput as the fallback. It is written as a string holding its own
                        // name and descriptions, so it shows a label and is not recomputed from
                        // trace values.
                        if (outputForPlaceholder != null)
                        {
                            feature.UpdateValue(outputForPlaceholder.Name, new StringValue(outputForPlaceholder.Name)
                            {
                                Description = outputForPlaceholder.Description,
                                BriefDescription = outputForPlaceholder.BriefDescription,
                            });
                        }

                        //2, other outputs that would be updated
                        double startX = Math.Min(feature.StartPoint.X, feature.EndPoint.X);
                        // Normalising the span makes a right-to-left trace behave like a
                        // left-to-right one: start 1.2 and end 0.5 give startX 0.5 and endX 1.2.
                        double endX = Math.Max(feature.StartPoint.X, feature.EndPoint.X);

                        // The provider computes the named float values for the span from the
                        // feature. The feature receives the returned list as is, before the null
                        // and empty check below.
                        INamedList<FloatValue> values = AutoMeasureProvider.CalculateDopplerTrace(feature, startX, endX);
                        feature.UpdateAutoMeasureValues(values);

                        if (values != null && values.Count > 0)
                        {
                            #region 更新结果
                            // Each output is matched by name against the computed values and
                            // stored after RoundValue. Because Values was cleared above, an output
                            // with no matching value is left with no value in this pass.
                            foreach (OutputItem item in this.Outputs)
                            {
                                if (item != null)
                                {
                                    FloatValue itemValue = values.TryGetItem(item.Name);
                                    if (itemValue != null)
                                    {
                                        feature.UpdateValue(item, RoundValue(itemValue.Value), itemValue.Unit, true);
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Zero-width span: a finished trace is discarded and the item returns to
                        // Waiting so the next click starts a new one.
                        if (RefItem.State == ItemStates.Finished && RefItem.GeoFeature != null)
                        {
                            RefItem.GeoFeature.DetachGeometry();
                            RefItem.GeoFeature = null;
                            RefItem.State = ItemStates.Waiting;
                        }
                    }
                }
                else
                {
                    // Missing start or end point, or a feature of another type: the same
                    // discard-and-wait reset as for a zero-width span.
                    if (RefItem.State == ItemStates.Finished && RefItem.GeoFeature != null)
                    {
                        RefItem.GeoFeature.DetachGeometry();
                        RefItem.GeoFeature = null;
                        RefItem.State = ItemStates.Waiting;
                    }
                }
            }

            /// <summary>
            /// Entry point used by the measurement pipeline. A null pointInfo does nothing. The
            /// variant hook runs first so that the trace line it updates on the feature is already
            /// in place when the shared OnCalculate reads the feature to compute outputs.
            /// </summary>
            public void Calculate(PointInfo pointInfo)
            {
                if (pointInfo != null)
                {
                    this.OnCalculate(pointInfo);
                    this.OnCalculate();
                }
            }

            /// <summary>
            /// Default hook with no work; each variant overrides it to fetch or build its trace
            /// line.
            /// </summary>
            protected virtual void OnCalculate(PointInfo pointInfo)
            {
            }

            /// <summary>
            /// Reads the trace direction string from the item's meta and converts it with Positive
            /// as the default argument; the semi-auto calculator replaces this with a direction
            /// taken from the point signs, and the auto calculator flips it.
            /// </summary>
            protected virtual ASEOrientation ParseTraceDirection(IMode dopplerMode)
            {
                return DopplerTraceEnums.ToTraceDirection(RefItem.Meta.GetArgValue(MeasureParam.DopplerTraceDirectionKey, string.Empty), ASEOrientation.Positive);
            }


            /// <summary>
            /// Reads the trace method (inner or outer envelope) from the item's meta and converts
            /// it with Outer as the default argument.
            /// </summary>
            protected ASEType ParseTraceMethod()
            {
                return DopplerTraceEnums.ToTraceMethod(RefItem.Meta.GetArgValue(MeasureParam.DopplerTraceModeKey, string.Empty), ASEType.Outer);
            }

        }

        /// <summary>
        /// The semi-auto doppler trace.
        /// </summary>
        class SemiautoDopplerTrace : DopplerTraceBase
        {
            private SemiautoDopplerTrace(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
            {
            }

            /// <summary>
            /// Two-click state machine: a first left-button-up anchors start and end at the click,
            /// moves drag the end point, and a second left-button-up finishes. It returns false for
            /// actions it ignores, such as moves or right-button-ups outside Running, so callers
            /// can tell that an event was not consumed.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                if (args == null)
                {
                    return false;
                }

                if (this.State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.RightButtonUp:
                        case PointAction.Move:
                            return false;
                        case PointAction.LeftButtonUp:
                            // A left-button-up on a finished trace reinitialises the item, keeping
                            // the feature only when repeated measuring is allowed. Because the
                            // Waiting block below is not behind an else, the same click then
                            // anchors the new trace.
                            this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                            this.State = ItemStates.Waiting;
                            break;
                    }
                }

                if (this.State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.LeftButtonUp:
                            // A new feature is created when there is none or when the clicked
                            // area's units differ from the feature's. Otherwise the feature is
                            // reused and only its start point moves.
                            if (this.GeoFeature == null ||
                                this.GeoFeature.XUnit != args.XUnit ||
                                this.GeoFeature.YUnit != args.YUnit)
                            {
                                //Before measuring
                                this.GeoFeature = new DopplerTraceFeature(this, args.LogicPoint, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                //Initialize an existed trace line with its pre-calculated setting, and replays it in a special process,
                                //so we have to reuse trace line.
                                this.GeoFeature.StartPoint = args.LogicPoint;
                            }
                            this.GeoFeature.EndPoint = args.LogicPoint;
                            // The semi-auto hook fetches a trace line only while InnerDopplerTrace
                            // is null, so clearing it here makes the next calculation request a
                            // fresh one.
                            this.GeoFeature.InnerDopplerTrace = null;
                            this.GeoFeature.HostArea = args.VisualArea;
                            this.State = ItemStates.Running;
                            break;
                        case PointAction.Move:
                        case PointAction.RightButtonUp:
                            return false;
                    }
                }
                else
                if (this.State == ItemStates.Running)
                {
                    // While running, events from any visual area other than the one where the
                    // trace started are rejected.
                    if (this.GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

                    switch (args.Action)
                    {
                        case PointAction.RightButtonUp:
                            break;
                        case PointAction.Move:
                            // A negative product means the old end point and the cursor lie on
                            // opposite sides of the zero baseline. For example, 0.3 × -0.2 =
                            // -0.06, which drops the trace so it is re-fetched with a direction
                            // that reflects the crossing.
                            if (this.GeoFeature.EndPoint.Y * args.LogicPoint.Y < 0)
                            {
                                this.GeoFeature.InnerDopplerTrace = null;
                            }
                            //track multi-monitor screen
                            this.GeoFeature.EndPoint = args.LogicPoint;
                            this.GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                            break;
                        case PointAction.LeftButtonUp:
                            // The finishing click fixes the end point and clears the trace, so the
                            // hook rebuilds the trace line once more in the Finished state, where
                            // cycle snapping can apply.
                            this.GeoFeature.EndPoint = args.LogicPoint;
                            this.GeoFeature.InnerDopplerTrace = null;
                            this.State = ItemStates.Finished;
                            break;
                    }
                }
                return true;
            }

            /// <summary>
            /// After the base post-execution step, a finishing left click re-syncs the final end
            /// point to the main monitor when one exists.
            /// </summary>
            protected override void OnExecuted(PointInfo args)
            {
                base.OnExecuted(args);

                if (this.State == ItemStates.Finished
                    && args != null && args.Action == PointAction.LeftButtonUp
                    && this.GeoFeature != null && this.GeoFeature.EndPoint.IsEmpty() == false)
                {
                    //track multi-monitor screen
                    this.GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                }
            }

            /// <summary>
            /// Undoes one step. A finished trace is discarded entirely. A running trace steps its
            /// end point back 10 entries in the feature's Points list, or is discarded when it has
            /// 10 or fewer points. After discarding, the item waits for a new click if it is still
            /// the root's selected item and goes Idle otherwise.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (this.GeoFeature != null)
                {
                    if (this.State == ItemStates.Finished)
                    {
                        this.GeoFeature.DetachGeometry();
                        this.GeoFeature = null;
                        this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    }
                    else
                    if (this.State == ItemStates.Running)
                    {
                        int num = this.GeoFeature.Points.Count;
                        int delta = 10;
                        if (num <= delta)
                        {
                            this.GeoFeature.DetachGeometry();
                            this.GeoFeature = null;
                            this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                        }
                        else
                        {
                            // With 25 points, the end point moves to Points[15]; the point list
                            // itself is not shortened here.
                            Point lastPoint = this.GeoFeature.Points[num - delta];
                            this.GeoFeature.EndPoint = lastPoint;
                            if (this.GeoFeature.HostArea != null)
                            {
                                lastPoint.SynchToMainMonitorScreen(this.GeoFeature.HostArea);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Rejects metas of any other base type with ArgumentException, and attaches the
            /// semi-auto calculator before returning the item.
            /// </summary>
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                if (meta.BaseType != MeasureTypes.SemiautoTrace)
                {
                    throw new ArgumentException();
                }
                var obj = new SemiautoDopplerTrace(meta, parent);
                obj.Calculator = new DopplerTraceCal(obj);
                return obj;
            }

            /// <summary>
            /// Semi-auto calculator: fetches the trace line from the visual's Doppler trace
            /// function between the user's start and end points.
            /// </summary>
            private class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(SemiautoDopplerTrace item) : base(item)
                {
                }

                /// <summary>
                /// Works only in DopplerTime areas. It asks for a trace line only while
                /// InnerDopplerTrace is null, inside an update transaction. Cycle snapping
                /// (TryToCycleStartEnd) is requested only on the finishing click when
                /// ValidHeartCycleNeeded is set; drags use NoNeedSync.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    // Because && binds tighter than ||, this reads as (Finished and
                    // left-button-up) or (Running and move); all other combinations do nothing.
                    if (RefItem.State == ItemStates.Finished && pointInfo.Action == PointAction.LeftButtonUp ||
                        RefItem.State == ItemStates.Running && pointInfo.Action == PointAction.Move)
                    {
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        IVisualArea visualArea = pointInfo.VisualArea;
                        if (feature != null && visualArea != null && visualArea.Mode != null && visualArea.Mode.ModeType == ModeTypeEnum.DopplerTime)
                        {
                            //Cardiac Cycle Snap
                            TraceLineStartEndSycnMethods methodsToCycle = TraceLineStartEndSycnMethods.NoNeedSync;
                            if (RefItem.ValidHeartCycleNeeded && RefItem.State == ItemStates.Finished)
                            {
                                methodsToCycle = TraceLineStartEndSycnMethods.TryToCycleStartEnd;
                            }

                            using (feature.CreateUpdateTraceLineTransaction(methodsToCycle))
                            {
                                if (feature.InnerDopplerTrace == null)
                                {
                                    // The trace function is looked up by name among the original
                                    // visual's supported functions. If it is absent or not an
                                    // IDopplerTraceFunction, no trace line is produced.
                                    var dopplerFunction = visualArea.OriginalVisual.SupportedFunctions.TryGetItem("DopplerTraceFunction") as IDopplerTraceFunction;
                                    if (dopplerFunction != null)
                                    {
                                        feature.TraceType = ParseTraceMethod();
                                        // The semi-auto trace averages over a single heart cycle,
                                        // unlike the auto variant, which reads the count from
                                        // meta.
                                        feature.AvgHeartCycle = 1;
                                        var dopplerTraceDirection = ParseTraceDirection(visualArea.Mode);

                                        if (feature.StartPoint.IsEmpty() == false && feature.EndPoint.IsEmpty() == false)
                                        {
                                            dopplerFunction.GetTraceLine(dopplerTraceDirection, feature);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                /// <summary>
                /// Derives the direction from the signs of the start and end Y values and ignores
                /// the meta setting. For example, start 0.5 and end -0.3 give Both; start 0 and end
                /// -0.2 give Negative; with both Y values 0, or either point empty, the result is
                /// Positive.
                /// </summary>
                protected override ASEOrientation ParseTraceDirection(IMode dopplerMode)
                {
                    var feature = RefItem.Feature as DopplerTraceFeature;
                    if (feature != null && feature.StartPoint.IsEmpty() == false && feature.EndPoint.IsEmpty() == false)
                    {
                        // Opposite signs mean the user spanned both sides of the baseline, so both
                        // halves are traced.
                        if (feature.StartPoint.Y * feature.EndPoint.Y < 0)
                        {
                            return ASEOrientation.Both;
                        }

                        if (feature.StartPoint.Y > 0 || feature.EndPoint.Y > 0)
                        {
                            return ASEOrientation.Positive;
                        }

                        if (feature.StartPoint.Y < 0 || feature.EndPoint.Y < 0)
                        {
                            return ASEOrientation.Negative;
                        }
                    }

                    return ASEOrientation.Positive;
                }
            }
        }

        /// <summary>
        /// The auto doppler trace.
        /// </summary>
        class AutoDopplerTrace : DopplerTraceBase
        {
            private AutoDopplerTrace(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
            {
            }

            /// <summary>
            /// When there is no feature and the probe manager service is available, this completes
            /// the trace without any click. It takes the first area of the active visual whose mode
            /// is IDopplerTimeMotion, creates a feature with empty points in that viewport's units,
            /// marks the item Finished, and runs OnExecuted with a PointInfo for that area.
            /// </summary>
            public override void DownloadValueFromPreviousItem()
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                if (probeManager != null &&
                    this.GeoFeature == null)
                {
                    var activateVisual = probeManager.ScanImage.ActiveVisual as IVrdVisual;
                    if (activateVisual != null)
                    {
                        IVisualArea visualArea = activateVisual.VisualAreas.FirstOrDefault(x => x.Mode is IDopplerTimeMotion);
                        if (visualArea != null && visualArea.ViewPort != null)
                        {
                            this.GeoFeature = new DopplerTraceFeature(this, PointExtension.Empty, visualArea.ViewPort.XUnit, visualArea.ViewPort.YUnit);

                            this.GeoFeature.HostArea = visualArea;
                            this.State = ItemStates.Finished;
                            this.OnExecuted(new PointInfo(visualArea));

                            // Removing and then re-adding moves this item to the end of the root's
                            // SortedSelectedItems, or adds it if it was not present.
                            this.Root.SortedSelectedItems.Remove(this);
                            this.Root.SortedSelectedItems.Add(this);
                        }
                    }
                }
            }

            /// <summary>
            /// Single-click state machine with no point capture, because the trace line comes
            /// entirely from the trace function. A left-button-up in Waiting creates or reuses the
            /// feature and goes to Running, and the check below turns the same click into Finished.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                if (args != null &&
                    (this.State == ItemStates.Waiting ||
                     this.State == ItemStates.Running ||
                     this.State == ItemStates.Finished))
                {
                    if (this.State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.RightButtonUp:
                            case PointAction.Move:
                                return false;
                            case PointAction.LeftButtonUp:
                                // Reinitialising here drops the finished item back to Waiting, so
                                // the same click runs through the Waiting block below and ends
                                // Finished again with a fresh computation.
                                this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                                this.State = ItemStates.Waiting;
                                break;
                        }
                    }

                    if (this.State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.LeftButtonUp:
                                if (this.GeoFeature == null ||
                                    this.GeoFeature.XUnit != args.XUnit ||
                                    this.GeoFeature.YUnit != args.YUnit)
                                {
                                    //Before measuring
                                    this.GeoFeature = new DopplerTraceFeature(this, PointExtension.Empty, args.XUnit, args.YUnit);
                                }
                                // Binds the trace to the clicked area, where the auto hook later
                                // looks for the Doppler trace function.
                                this.GeoFeature.HostArea = args.VisualArea;
                                this.State = ItemStates.Running;
                                break;
                            case PointAction.Move:
                            case PointAction.RightButtonUp:
                                return false;
                        }
                    }

                    // Any left-button-up that reaches this point finishes the item. For example,
                    // Waiting becomes Running above and then Finished here, within one call.
                    if (args.Action == PointAction.LeftButtonUp)
                    {
                        this.State = ItemStates.Finished;
                    }

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only a finished auto trace can be undone; it is discarded and the item returns to
            /// Waiting if still selected, or Idle otherwise.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (this.GeoFeature != null)
                {
                    if (this.State == ItemStates.Finished)
                    {
                        this.GeoFeature.DetachGeometry();
                        this.GeoFeature = null;
                        this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    }
                }
            }

            /// <summary>
            /// Rejects metas of any other base type with ArgumentException, and attaches the auto
            /// calculator.
            /// </summary>
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                if (meta.BaseType != MeasureTypes.AutoDopplerTrace)
                {
                    throw new ArgumentException();
                }
                var obj = new AutoDopplerTrace(meta, parent);
                obj.Calculator = new DopplerTraceCal(obj);
                return obj;
            }

            private class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(AutoDopplerTrace item) : base(item)
                {
                }

                /// <summary>
                /// On each calculation in a DopplerTime area, this reads the requested cycle count
                /// from meta (default 2) and sets the trace type and cycle count on the feature. It
                /// then fetches the trace line inside a transaction that forces snapping to cycle
                /// start and end. A failed trace is reported only through the status text and does
                /// not change the item's state.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    base.OnCalculate(pointInfo);

                    var feature = RefItem.Feature as DopplerTraceFeature;
                    IVisualArea visualArea = pointInfo.VisualArea;
                    if (feature != null && visualArea != null && visualArea.Mode != null && visualArea.Mode.ModeType == ModeTypeEnum.DopplerTime)
                    {
                        var dopplerFunction = visualArea.OriginalVisual.SupportedFunctions.TryGetItem("DopplerTraceFunction") as IDopplerTraceFunction;
                        if (dopplerFunction != null)
                        {
                            int AvgHeartCycle = 2;
                            // A meta value under HeartCycleKey overrides the default of two
                            // averaged cycles.
                            AvgHeartCycle = RefItem.Meta.GetArgValue<int>(MeasureParam.HeartCycleKey, AvgHeartCycle);
                            feature.TraceType = ParseTraceMethod();
                            feature.AvgHeartCycle = AvgHeartCycle;
                            var dopplerTraceDirection = ParseTraceDirection(visualArea.Mode);

                            //Cardiac Cycle Snap
                            TraceLineStartEndSycnMethods methodsToCycle = TraceLineStartEndSycnMethods.ForceToCycleStartEnd;

                            using (feature.CreateUpdateTraceLineTransaction(methodsToCycle))
                            {
                                dopplerFunction.GetTraceLine(dopplerTraceDirection, feature);
                            }

                            // If the function found fewer cycles than requested, a translated
                            // message formatted with the requested count is shown; for example, a
                            // request for 3 with only 2 cycles found posts the message with 3.
                            if (feature.CardiacCycles.Count < feature.AvgHeartCycle)
                            {
                                var statusMgr = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                                if (statusMgr != null)
                                {
                                    statusMgr.StatusText = string.Format(TranslateHelper.Translate("Measurement_AutoTraceFailed_ValidCycle"), AvgHeartCycle);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Starts from the meta-configured direction and swaps Positive and Negative when
                /// the mode's TissueFlowFlipUd bool parameter is true; Both is left unchanged.
                /// </summary>
                protected override ASEOrientation ParseTraceDirection(IMode dopplerMode)
                {
                    ASEOrientation result = base.ParseTraceDirection(dopplerMode);
                    if (dopplerMode.Parameters.GetItem<BoolParameter>(RecordParams.TissueFlowFlipUd).Value)
                    {
                        if (result == ASEOrientation.Positive)
                        {
                            result = ASEOrientation.Negative;
                        }
                        else
                        if (result == ASEOrientation.Negative)
                        {
                            result = ASEOrientation.Positive;
                        }

                    }

                    return result;
                }
            }
        }
        /// <summary>
        /// The Manual Doppler trace.
        /// </summary>
        class ManualDopplerTrace : DopplerTraceBase
        {
            private ManualDopplerTrace(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
            {
            }

            /// <summary>
            /// The caliper is shown before the base initialisation, which puts the item in Finished
            /// or Waiting.
            /// </summary>
            protected override bool OnInitialize(DopplerTraceFeature measuredFeature)
            {
                CaliperExtension.ShowCaliper();
                return base.OnInitialize(measuredFeature);
            }

            /// <summary>
            /// Free-hand drawing. The first left-button-up in Waiting seeds two identical points,
            /// hides the caliper, and becomes Running through the block at the end. Moves while
            /// Running extend or trim the point list, and a second left-button-up finishes the
            /// trace and shows the caliper again.
            /// </summary>
            protected override bool OnExecute(PointInfo args)
            {
                if (args != null &&
                    (this.State == ItemStates.Waiting ||
                     this.State == ItemStates.Running ||
                     this.State == ItemStates.Finished))
                {
                    // Set only by a left-button-up received while already Running, so it separates
                    // the click that starts drawing from the click that ends it.
                    bool leftUpReceived = false;
                    if (this.State == ItemStates.Finished)
                    {
                        switch (args.Action)
                        {
                            case PointAction.RightButtonUp:
                            case PointAction.Move:
                                return false;
                            case PointAction.LeftButtonUp:
                                this.Initialize(this.AllowRepeatedlyMeasure ? this.GeoFeature : null);
                                this.State = ItemStates.Waiting;
                                break;
                        }
                    }

                    if (this.State == ItemStates.Waiting)
                    {
                        switch (args.Action)
                        {
                            case PointAction.LeftButtonUp:
                                if (this.GeoFeature == null ||
                                    this.GeoFeature.XUnit != args.XUnit ||
                                    this.GeoFeature.YUnit != args.YUnit)
                                {
                                    //Before measuring
                                    this.GeoFeature = new DopplerTraceFeature(this, args.LogicPoint, args.XUnit, args.YUnit);
                                }
                                else
                                {
                                    //Initialize an existed trace line with its pre-calculated setting, and replays it in a special process,
                                    //so we have to reuse the first point and remove the rest.
                                    this.GeoFeature.ClearPoints();
                                    // A reused feature loses its earlier points and has its active
                                    // point index reset before the new anchor is added.
                                    this.GeoFeature.ActivePointIndex = -1;
                                }
                                // The anchor is added twice so the list holds two points before
                                // any move. The first move that differs is appended as the third
                                // point, and its X relative to the first fixes the drawing
                                // direction.
                                this.GeoFeature.AddPoint(args.LogicPoint);
                                this.GeoFeature.AddPoint(args.LogicPoint);
                                this.GeoFeature.HostArea = args.VisualArea;

                                // Hide Caliper before measurement execution
                                CaliperExtension.HideCaliper();
                                break;
                            case PointAction.Move:
                            case PointAction.RightButtonUp:
                                return false;
                        }
                    }
                    else
                    if (this.State == ItemStates.Running)
                    {
                        if (this.GeoFeature.HostArea != args.VisualArea)
                        {
                            return false;
                        }
                        switch (args.Action)
                        {
                            case PointAction.Move:
                                // Moves that land on the last point (per AlmostEquals) are
                                // ignored, so repeated events at the same spot add nothing.
                                if (this.GeoFeature.Points.Count > 0)
                                {
                                    Point lastPoint = this.GeoFeature.Points[this.GeoFeature.Points.Count - 1];
                                    if (lastPoint.AlmostEquals(args.LogicPoint) == false)
                                    {
                                        //track multi-monitor screen
                                        if (this.GeoFeature.Points.Count > 2)
                                        {
                                            // The direction is fixed by the third point. For
                                            // example, Points[0].X 1.0 and Points[2].X 0.8 mean
                                            // backward (right to left) drawing for the rest of the
                                            // trace.
                                            bool isBackward = this.GeoFeature.Points[2].X < this.GeoFeature.Points[0].X;
                                            // Remove the last point for backward or forward
                                            if ((args.LogicPoint.X < lastPoint.X) != isBackward)
                                            {
                                                // Moving against the drawing direction erases: the
                                                // last points are removed while the cursor is on the
                                                // wrong side of them, keeping at least two. For
                                                // example, with forward X values 1.0, 1.0, 1.2, 1.4,
                                                // 1.6 and the cursor at 1.3, the points 1.6 and 1.4
                                                // are removed and nothing is added.
                                                while ((args.LogicPoint.X < lastPoint.X) != isBackward && this.GeoFeature.Points.Count > 2)
                                                {
                                                    this.GeoFeature.RemoveLastPoint();
                                                    lastPoint = this.GeoFeature.Points[this.GeoFeature.Points.Count - 1];
                                                }
                                            }
                                            else
                                            {
                                                // Otherwise, add a point
                                                this.GeoFeature.AddPoint(args.LogicPoint);
                                            }

                                            //track multi-monitor screen
                                            lastPoint = this.GeoFeature.Points[this.GeoFeature.Points.Count - 1];
                                            lastPoint.SynchToMainMonitorScreen(args.VisualArea);
                                        }
                                        else
                                        {
                                            // With only the two seed points, the first differing
                                            // move is appended as is, which sets the direction
                                            // used by later moves.
                                            this.GeoFeature.AddPoint(args.LogicPoint);
                                        }
                                    }
                                }
                                break;
                            case PointAction.LeftButtonUp:
                                leftUpReceived = true;
                                break;
                        }
                    }

                    //Waiting is not sufficient because it is initial state.
                    if (args.Action == PointAction.LeftButtonUp)
                    {
                        // Waits for drawing, and starts measuring on right direction
                        if (this.State == ItemStates.Waiting ||
                            this.State == ItemStates.Finished)
                        {
                            // The starting click moves Waiting, or a reinitialised Finished, into
                            // Running; leftUpReceived is still false here, so the block below does
                            // not finish it.
                            this.State = ItemStates.Running;
                        }
                        // Started measure on right direction
                        // Confirms measuring
                        if (this.State == ItemStates.Running && leftUpReceived)
                        {
                            // Only the second click, received while Running, finishes the trace.
                            this.State = ItemStates.Finished;

                            if (this.GeoFeature != null)
                            {
                                // The active point index is reset to -1, the same value used when
                                // a reused feature is cleared.
                                this.GeoFeature.ActivePointIndex = -1;
                            }

                            // Show Caliper after measurement execution, if exists(observer mode)
                            CaliperExtension.ShowCaliper();
                        }

                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Undoes one step. A finished trace is discarded and the caliper shown. While running,
            /// a trace of exactly 10 points is discarded. Otherwise 10 points are removed when the
            /// active point index is at least 10, and the trace is discarded when it is below 10.
            /// Each discard returns the item to Waiting if still selected, or Idle otherwise.
            /// </summary>
            protected override void OnUnExecuteOneStep()
            {
                if (this.GeoFeature != null)
                {
                    if (this.State == ItemStates.Finished)
                    {
                        this.GeoFeature.DetachGeometry();
                        this.GeoFeature = null;
                        this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;

                        // Show Caliper after measurement deleted, if exists(observer mode)
                        CaliperExtension.ShowCaliper();
                    }
                    else
                    if (this.State == ItemStates.Running)
                    {
                        if (this.GeoFeature.Points.Count == 10)
                        {
                            this.GeoFeature.DetachGeometry();
                            this.GeoFeature = null;
                            this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;

                            // Show Caliper after measurement deleted, if exists(observer mode)
                            CaliperExtension.ShowCaliper();
                        }
                        else
                        {
                            // For example, ActivePointIndex 14 with 30 points removes the last 10,
                            // leaving 20, and re-syncs the new last point to the host area.
                            if (this.GeoFeature.ActivePointIndex >= 10)
                            {
                                for (int num = 10; num > 0; num--)
                                {
                                    this.GeoFeature.RemoveLastPoint();
                                }
                                //track multi-monitor screen
                                this.GeoFeature.Points.Last().SynchToMainMonitorScreen(this.GeoFeature.HostArea);
                            }
                            else
                            {
                                this.GeoFeature.DetachGeometry();
                                this.GeoFeature = null;
                                this.State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;

                                // Show Caliper after measurement deleted, if exists(observer mode)
                                CaliperExtension.ShowCaliper();
                            }

                        }
                    }
                }
            }

            /// <summary>
            /// Rejects metas of any other base type with ArgumentException, and attaches the manual
            /// calculator.
            /// </summary>
            public static DopplerTraceBase CreateDopplerTrace(ItemMeta meta, IMeasureItem parent)
            {
                if (meta.BaseType != MeasureTypes.DopplerTrace)
                {
                    throw new ArgumentException();
                }
                var obj = new ManualDopplerTrace(meta, parent);
                obj.Calculator = new DopplerTraceCal(obj);
                return obj;
            }

            /// <summary>
            /// The caliper is shown again when the item is deactivated, so a caliper hidden at the
            /// start of drawing is restored.
            /// </summary>
            protected internal override void OnDeActivate()
            {
                base.OnDeActivate();
                CaliperExtension.ShowCaliper();
            }

            /// <summary>
            /// The caliper is also shown again when the item is unselected.
            /// </summary>
            protected internal override void OnUnSelected()
            {
                base.OnUnSelected();
                CaliperExtension.ShowCaliper();
            }

            /// <summary>
            /// Manual calculator: turns the user's free-hand points into a trace geometry, with an
            /// optional single cardiac cycle.
            /// </summary>
            class DopplerTraceCal : DopplerTraceCalBase
            {
                public DopplerTraceCal(ManualDopplerTrace traceLine) : base(traceLine)
                {
                }

                /// <summary>
                /// On the finishing click, the feature's points are cleared. On every other action,
                /// a trace with more than two points in a DopplerTime area is normalised and
                /// filtered, wrapped as an inner or outer wave, and installed inside an update
                /// transaction before the shared output step runs.
                /// </summary>
                protected override void OnCalculate(PointInfo pointInfo)
                {
                    if (RefItem.State == ItemStates.Finished && pointInfo.Action == PointAction.LeftButtonUp)
                    {
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        if (feature != null)
                        {
                            feature.ClearPoints();
                        }
                    }
                    else
                    {
                        var feature = RefItem.Feature as DopplerTraceFeature;
                        IVisualArea visualArea = pointInfo.VisualArea;
                        if (feature != null && visualArea != null && feature.Points.Count > 2 && visualArea.Mode != null && visualArea.Mode.ModeType == ModeTypeEnum.DopplerTime)
                        {
                            //Process the Baseline
                            var points = new List<Point>(feature.Points);
                            // Backward drawings are reversed so X increases. For example, X values
                            // 2.0, 1.5, 1.0 become 1.0, 1.5, 2.0.
                            if (points[0].X > points[points.Count - 1].X)
                            {
                                points.Reverse();
                            }

                            //Process the points less than activeThreshold
                            Point lastPoint = points[0];
                            // Filtering keeps a point only when its X is, per AlmostNotLessThan,
                            // not less than the last kept X. For example, X values 1.0, 1.2, 1.1,
                            // 1.3 keep 1.0, 1.2, 1.3.
                            var newPoints = new List<Point>(points.Count) { lastPoint };
                            for (int i = 1; i < points.Count; i++)
                            {
                                //remove the point that X equals to the previous one
                                Point currentPoint = points[i];
                                if (currentPoint.X.AlmostNotLessThan(lastPoint.X))
                                {
                                    lastPoint = currentPoint;
                                    newPoints.Add(currentPoint);
                                }
                            }

                            //Recalculate the Doppler Trace
                            const int pointNumOfDopplerTrace = 2;
                            // At least three increasing points must remain after filtering;
                            // otherwise no trace is built in this pass.
                            if (newPoints.Count > pointNumOfDopplerTrace)
                            {
                                TraceLineStartEndSycnMethods methodsToCycle = TraceLineStartEndSycnMethods.NoNeedSync;
                                var cardiacCycles = new List<CardiacCycle>();

                                //Add a heart cycle for the duration when necessary
                                if (RefItem.ValidHeartCycleNeeded)
                                {
                                    //Create Cardiac Cycle;
                                    methodsToCycle = TraceLineStartEndSycnMethods.ForceToCycleStartEnd;

                                    //Capture the local peas
                                    int startPointIndex = 1;
                                    // Finds the index of the largest absolute Y, starting from
                                    // index 1 as the candidate; a strict comparison keeps the
                                    // first of equal peaks. For example, Y values 0, 0.2, 0.9,
                                    // 0.5, 0.1 give 2.
                                    for (int i = 0; i < newPoints.Count; i++)
                                    {
                                        if (Math.Abs(newPoints[startPointIndex].Y) < Math.Abs(newPoints[i].Y))
                                        {
                                            startPointIndex = i;
                                        }
                                    }

                                    //Capture the min points
                                    int endPointIndex = startPointIndex;
                                    // From that peak onward, finds the first index with the
                                    // smallest absolute Y; in the same example it is 4.
                                    for (int i = startPointIndex; i < newPoints.Count; i++)
                                    {
                                        if (Math.Abs(newPoints[endPointIndex].Y) > Math.Abs(newPoints[i].Y))
                                        {
                                            endPointIndex = i;
                                        }
                                    }
                                    Point systolicStartPoint = newPoints[0];
                                    Point systolicEndPoint = newPoints[startPointIndex];
                                    Point diastoleStartPoint = newPoints[endPointIndex];
                                    Point diastoleEndPoint = newPoints[newPoints.Count - 1];

                                    // The cycle treats the first point to the peak as systole and
                                    // the post-peak minimum to the last point as diastole. In the
                                    // example, the systolic end is newPoints[2], and the diastole
                                    // both starts and ends at newPoints[4].
                                    var cardiacCycle = new CardiacCycle(systolicStartPoint, diastoleEndPoint, systolicEndPoint, diastoleStartPoint, 0);

                                    cardiacCycles.Add(cardiacCycle);
                                }

                                // Only Inner and Outer populate a wave list; any other trace
                                // method leaves both lists null.
                                ASEType expectedTypeOfDopplerTrace = DopplerTraceEnums.ToTraceMethod(RefItem.Meta.GetArgValue(MeasureParam.DopplerTraceModeKey, string.Empty), ASEType.Outer);
                                List<Point> outerWave = null;
                                List<Point> innerWave = null;
                                switch (expectedTypeOfDopplerTrace)
                                {
                                    case ASEType.Inner:
                                        innerWave = newPoints;
                                        break;
                                    case ASEType.Outer:
                                        outerWave = newPoints;
                                        break;
                                }

                                feature.TraceType = expectedTypeOfDopplerTrace;
                                feature.AvgHeartCycle = 1;


                                // Cycle start and end are forced only when a cardiac cycle was
                                // built above; otherwise the transaction runs with NoNeedSync.
                                using (feature.CreateUpdateTraceLineTransaction(methodsToCycle))
                                {
                                    feature.InnerDopplerTrace = new DopplerTraceGeometry(expectedTypeOfDopplerTrace,
                                        1, outerWave, innerWave, cardiacCycles, false);

                                }
                                // The geometry is assigned only while the transaction is open and
                                // cleared right after it closes, so the feature keeps no
                                // InnerDopplerTrace between calculations.
                                feature.InnerDopplerTrace = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
