/*
 * Implements a single-point measurement item in three variants: tissue depth, M-mode depth and
 * Doppler velocity. Each variant has its own factory that pairs the item with a matching
 * calculator. Pointer events reach OnExecute, which moves the item between Waiting and Finished
 * and calls UpdateFeature to place or move the one-point LocationFeature. UpdateFeature then runs
 * the calculator, which writes results into the feature's values. The tissue-depth and Doppler
 * variants also follow the mouse before the fixing click, and OnDeActivate removes such a feature
 * if the item is left unfinished.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// 含有一个Point，长度为0.
    /// </summary>
    public class Location : GeoItem<LocationFeature>
    {
        #region private fields

        /// <summary>
        /// Set to true only by the tissue-depth and Doppler velocity factories; when true, mouse
        /// moves drag the point before a click fixes it.
        /// </summary>
        private readonly bool _updateFeatureOnMouseMove;

        #endregion


        #region Constructor and Factory
        internal Location(ItemMeta meta, IMeasureItem parent = null, bool updateFeatureOnMouseMouse = false)
            : base(meta, parent)
        {
            _updateFeatureOnMouseMove = updateFeatureOnMouseMouse;
        }

        #endregion

        protected override bool OnInitialize(LocationFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            // A supplied feature is treated as a completed measurement; null means the item waits
            // for its first point.
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            return true;
        }

        /// <summary>
        /// Builds a feature that carries the given values but no placed point: the point is the
        /// default (0,0) and both units are None, so only the copied values hold data.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var result = new LocationFeature(new Point(), this, Unit.None, Unit.None);
            // put related measure values into measured feature's value structure.
            foreach (var kvp in values)
            {
                result.Values[kvp.Key] = kvp.Value;
            }


            return result;
        }

        /// <summary>
        /// Returns true when the event changed the measurement. Example with mouse tracking on:
        /// moves while Waiting drag the point, the first click fixes it and sets Finished, and a
        /// later click from Finished starts a new placement at the click point and returns to
        /// Waiting.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
            {
                return false;
            }
            PointAction action = args.Action;

            switch (action)
            {
                case PointAction.MouseMove:
                    // Items built without mouse tracking ignore moves and return false.
                    if (_updateFeatureOnMouseMove)
                    {
                        if (State == ItemStates.Waiting)
                        {
                            UpdateFeature(args);
                            if (GeoFeature != null)
                            {
                                // Marks the value as still following the pointer; the fixing click
                                // clears the flag again.
                                GeoFeature.MeasureDepthOnMove = true;
                            }
                            return true;
                        }
                        else if (State == ItemStates.Finished && !AllowRepeatedlyMeasure)
                        {
                            // With repeated measuring off, a move after completion resets the item
                            // with no feature, so UpdateFeature creates a new one at the pointer;
                            // this path falls through to the break and returns false.
                            Initialize(null);
                            UpdateFeature(args);
                        }
                    }
                    break;
                case PointAction.Click:
                    {
                        if (State == ItemStates.Finished)
                        {
                            // With repeated measuring allowed, the existing feature is kept and
                            // moved; otherwise a new feature is created. State is forced to
                            // Waiting afterwards, so the next click fixes the point.
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            UpdateFeature(args);
                            return true;
                        }
                        else if (State == ItemStates.Waiting)
                        {
                            // Second stage of a placement: the point moves to the click position
                            // and stops following the pointer.
                            UpdateFeature(args);
                            if (GeoFeature != null)
                            {
                                GeoFeature.MeasureDepthOnMove = false;
                            }
                            State = ItemStates.Finished;
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        protected internal override void OnDeActivate()
        {
            // Only an unfinished, mouse-tracking item whose feature has no parent is cleaned up.
            // The feature is removed from the measure service's top-level features and every undo
            // step is run, so a pointer-following point is not left behind when the item is
            // deactivated.
            if (State != ItemStates.Finished && _updateFeatureOnMouseMove && Feature != null && Feature.Parent == null)
            {
                var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                measureService.DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }
            base.OnDeActivate();
        }

        private void UpdateFeature(PointInfo args)
        {
            // Does nothing unless the event carries a visual area that has a mode.
            if (args != null && args.VisualArea != null && args.VisualArea.Mode != null)
            {
                IMode mode = args.VisualArea.Mode;
                // Measurement proceeds when the mode is active, or when it is inactive but its
                // flow's OpenMeasure parameter reads true, with false as the fallback.
                if (mode.Active || (!mode.Active && mode.Visual != null && mode.Visual.Flow != null &&
                    mode.Visual.Flow.GetParameterValue<bool>(Alsaren.DataManager.Infrastructure.RecordParams.OpenMeasure, false)))
                {
                    if (GeoFeature == null)
                    {
                        // The first point creates the feature with the event's axis units; later
                        // points only move it, so the units stay those of the first event.
                        GeoFeature = new LocationFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                    }
                    else
                    {
                        GeoFeature.Point = args.LogicPoint;
                    }
                    GeoFeature.HostArea = args.VisualArea;
                    // TissueDepthCal needs the raw event to convert the point itself; MDepthCal
                    // and DopplerVelocityCal are reached through the parameterless Calculate and
                    // read the stored point instead.
                    if (Calculator as IGeoCalculator != null)
                    {
                        (Calculator as IGeoCalculator).Calculate(args);
                    }
                    else
                    {
                        Calculator.Calculate();
                    }
                }

            }
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                // Undo removes the single point at once; the item returns to Waiting only if it is
                // still the root's selected item, otherwise it goes to Idle.
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
            }
        }

        #region Calculator
        /// <summary>
        /// Shared base for the three calculators; it declares the single output key Depth, which
        /// DopplerVelocityCal replaces.
        /// </summary>
        internal abstract class LocationCal : Calculator<Location>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "Depth" };
                }
            }

            protected LocationCal(Location item)
                : base(item) { }

            protected internal LocationCal() { }

        }

        /// <summary>
        /// Computes depth from the event rather than from the stored point, so its OnCalculate is
        /// empty and it works only through IGeoCalculator.
        /// </summary>
        internal class TissueDepthCal : LocationCal, IGeoCalculator
        {
            public TissueDepthCal(Location item)
                : base(item) { }

            protected internal TissueDepthCal() { }

            protected override void OnCalculate()
            {
            }

            public void Calculate(PointInfo pointInfo)
            {
                if (RefItem.GeoFeature != null && pointInfo != null &&
                    pointInfo.VisualArea != null && pointInfo.VisualArea.Mode != null)
                {
                    IMode mode = pointInfo.VisualArea.Mode;
                    if (mode.Active || (!mode.Active && mode.Visual != null && mode.Visual.Flow != null &&
                    mode.Visual.Flow.GetParameterValue<bool>(Alsaren.DataManager.Infrastructure.RecordParams.OpenMeasure, false)))
                    {
                        // The logic point is mapped through the view port's physical conversion;
                        // only a positive physical Y counts as a depth, so a Y of 0 or below, for
                        // example -2, is stored as NaN.
                        Point point = pointInfo.VisualArea.ViewPort.Physical.Convert(pointInfo.LogicPoint);
                        float value = (float)(point.Y > 0 ? point.Y : Single.NaN);
                        RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(value), pointInfo.YUnit, true);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the stored point's Y directly as depth, in the feature's Y unit, with no coordinate
        /// conversion.
        /// </summary>
        internal class MDepthCal : LocationCal
        {
            public MDepthCal(Location item)
                : base(item) { }

            internal MDepthCal() { }

            protected override void OnCalculate()
            {
                // The Points.Count check guards the Point getter, which reads index 0.
                if (RefItem.GeoFeature != null && RefItem.GeoFeature.Points.Count > 0)
                {
                    var depth = RefItem.GeoFeature.Point.Y;
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(depth), RefItem.GeoFeature.YUnit, true);
                }
            }          
        }

        /// <summary>
        /// Reuses the M-depth construction but replaces both the output keys and the calculation:
        /// the stored Y is taken as a velocity, and a pressure gradient is derived from it.
        /// </summary>
        internal class DopplerVelocityCal : MDepthCal
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "Velocity", "PG" };
                }
            }

            public DopplerVelocityCal(Location item)
                : base(item) { }

            internal DopplerVelocityCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null && RefItem.GeoFeature.Points.Count > 0)
                {
                    // Values are cleared first, so only the current outputs remain after each
                    // recalculation.
                    RefItem.GeoFeature.Values.Clear();

                    var velocity = RefItem.GeoFeature.Point.Y;

                    var pg = GeneralFormulas.Pressure(velocity);

                    // Each configured output is matched by its exact name; outputs with any other
                    // name are skipped.
                    foreach (var output in Outputs)
                    {
                        if (String.Equals(output.Name, "Velocity"))
                        {
                            RefItem.GeoFeature.UpdateValue(output, RoundValue(velocity), RefItem.GeoFeature.YUnit, true);
                        }
                        else if (String.Equals(output.Name, "PG"))
                        {
                            // The gradient is stored in mmHg, while the velocity keeps the
                            // feature's Y unit.
                            RefItem.GeoFeature.UpdateValue(output, RoundValue(pg), Unit.MMHG, true);
                        }
                    }
                }
            }
        }
        #endregion

        #region internal members
        /// <summary>
        /// Each factory rejects a null meta, or a meta of another base type, with
        /// ArgumentException, then attaches the calculator for that base type.
        /// </summary>
        internal static Location CreateTissueDepth(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Depth)
            {
                throw new ArgumentException();
            }
            var measureItem = new Location(meta, parent, updateFeatureOnMouseMouse: true);
            measureItem.Calculator = new TissueDepthCal(measureItem);
            return measureItem;
        }

        internal static Location CreateMDepth(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.MDepth)
            {
                throw new ArgumentException();
            }
            // M-depth points are placed only by clicks; mouse moves are ignored.
            var measureItem = new Location(meta, parent);
            measureItem.Calculator = new MDepthCal(measureItem);
            return measureItem;
        }

        internal static Location CreateDopplerVelocity(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Velocity)
            {
                throw new ArgumentException();
            }
            var measureItem = new Location(meta, parent, updateFeatureOnMouseMouse: true);
            measureItem.Calculator = new DopplerVelocityCal(measureItem);
            return measureItem;
        }
        #endregion
    }
}
