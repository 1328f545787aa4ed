/*
 * Implements a two-point line measurement. StraightLine is a state machine driven by pointer
 * events: the first New action places the start point and moves from Waiting to Running, mouse
 * moves drag the end point, and the next New action fixes it as Finished. Along the way it locks,
 * hides or shows the caliper depending on the measure type. Each Create* factory checks the meta's
 * base type and attaches one nested calculator. The calculator reads the start and end points of
 * the shared GeoFeature and writes rounded values back into it under output names. Undo either
 * removes the feature or pulls the end point back to the start, and the feature's end-point setter
 * keeps one axis fixed for vertical-distance and time-span lines.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.RenderModule;
using System.Windows;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    //线测量
    public class StraightLine : GeoItem<StraightLineFeature>
    {
        /// <summary>
        /// Computes the Euclidean length between the feature's two points, in the feature's Y unit;
        /// points (0,0) and (3,4) give 5 before rounding.
        /// </summary>
        internal class DistanceCal : Calculator<StraightLine>
        {
            /// <summary>
            /// Output name used by this calculator and inherited, together with its key list, by
            /// VerticalDistanceCal.
            /// </summary>
            internal static readonly string DistanceKey = "Distance";
            protected internal override string[] SupportedOutputKeys
            {
                get { return new [] { DistanceKey }; }
            }

            public DistanceCal(StraightLine refItem) : base(refItem)
            {
            }

            internal DistanceCal() { }

            protected override void OnCalculate()
            {
                // No value is written while the feature is null, which is the case before the
                // first point is placed and after a full undo.
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    // The length comes from the vector difference of the points, narrowed to float
                    // and then rounded to the digits configured for the primary output.
                    var distance = (float)(geoFeature.EndPoint - geoFeature.StartPoint).Length;
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(distance, GetResultDigits(PrimaryOutput)), geoFeature.YUnit);
                }
            }
        }

        /// <summary>
        /// Derives a volume from the line length with GeneralFormulas.Volume. The unit is cubic
        /// centimetres only when the Y unit is centimetres, and Undefine otherwise.
        /// </summary>
        internal class VolumeOneDistanceCal : VolumeCalBase<StraightLine>
        {
            public VolumeOneDistanceCal(StraightLine straightLine) : base(straightLine)
            {
            }

            public VolumeOneDistanceCal()
            {
            }

            protected override void OnCalculate()
            {
                if(RefItem.GeoFeature != null)
                {
                    // The length is rounded with RoundValue's default digits before the formula,
                    // and the volume is rounded again with the primary output's digits.
                    var volume = GeneralFormulas.Volume(RoundValue(RefItem.GeoFeature.Length));
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, 
                        RoundValue(volume, GetResultDigits(PrimaryOutput)), 
                        RefItem.GeoFeature.YUnit == Unit.Centimeter ? 
                        Unit.CentimeterCube : 
                        Unit.Undefine);
                }
            }
        }

        /// <summary>
        /// Keeps DistanceCal's output keys but measures only the absolute Y difference; (1,2) to
        /// (5,7) gives 5.
        /// </summary>
        private class VerticalDistanceCal : DistanceCal
        {
            public VerticalDistanceCal(StraightLine straightLine) : base(straightLine)
            {
            }

            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    var distance = (float)Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y);
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(distance, GetResultDigits(PrimaryOutput)), geoFeature.YUnit);
                }
            }
        }

        /// <summary>
        /// Reports the absolute X difference under the name Timespan in the feature's X unit; X
        /// from 0.3 to 0.8 gives 0.5.
        /// </summary>
        internal class TimeSpanCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new [] { "Timespan" }; }
            }

            public TimeSpanCal(StraightLine straightLine) : base(straightLine)
            {
            }

            internal TimeSpanCal() { }


            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    var distance = (float)Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X);
                    // Unlike the distance calculators, this uses RoundValue's default digits
                    // rather than the primary output's configured digits.
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(distance), geoFeature.XUnit);
                }
            }
        }

        /// <summary>
        /// Fills several outputs in one pass: Distance as the absolute Y difference, Timespan as
        /// the absolute X difference, and Slope from GeneralFormulas.Slope of the two points,
        /// labelled in cm/s.
        /// </summary>
        internal class SlopeCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Slope", "Timespan", "Distance" }; }
            }

            public SlopeCal(StraightLine straightLine) : base(straightLine)
            {
            }

            internal SlopeCal() { }


            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    // Earlier values are cleared first, so only the outputs written in this pass
                    // remain on the feature.
                    geoFeature.Values.Clear();
                    // Outputs are matched by exact, case-sensitive name, and an output that
                    // matches no branch gets no value.
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "Distance"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y)), geoFeature.YUnit);
                        }
                        else if (string.Equals(output.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)), geoFeature.XUnit);
                        }
                        else if (string.Equals(output.Name, "Slope"))
                        {
                            var slope = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(output, RoundValue(slope), Unit.CentimeterPerSecond);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doppler variant of SlopeCal: the Y difference becomes Velocity, the X difference
        /// Timespan, and the slope Acceleration in cm/s². Its own OnCalculate replaces SlopeCal's
        /// entirely.
        /// </summary>
        internal class SlopeDopplerCal : SlopeCal
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Acceleration", "Timespan", "Velocity" }; }
            }

            public SlopeDopplerCal(StraightLine straightLine) : base(straightLine)
            {
            }

            internal SlopeDopplerCal() { }


            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    geoFeature.Values.Clear();
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "Velocity"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y)), geoFeature.YUnit);
                        }
                        else if (string.Equals(output.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)), geoFeature.XUnit);
                        }
                        else if (string.Equals(output.Name, "Acceleration"))
                        {
                            var slope = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(output, RoundValue(slope), Unit.CentimeterPerSecondPower2);//应该对应的单位是cm/s2
                        }
                        else if (string.Equals(output.Name, "PHT"))
                        {
                            // PHT treats the X span as a deceleration time and converts it with
                            // CardiacFormulas.PhtByDecT, reporting the result in the X unit.
                            var pht = CardiacFormulas.PhtByDecT((float)Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            geoFeature.UpdateValue(output, RoundValue(pht), geoFeature.XUnit);
                        }
                        else if (string.Equals(output.Name, "Vmax"))
                        {
                            // Vmax is the start point's Y value itself, not a difference between
                            // the points.
                            geoFeature.UpdateValue(output, RoundValue(geoFeature.StartPoint.Y), geoFeature.YUnit);
                        }
                        else if (string.Equals(output.Name, "MVA"))
                        {
                            // MVA stays 0 unless the derived PHT is positive, so MvaByPht is only
                            // called with a positive PHT.
                            float mva=0;
                            var pht = CardiacFormulas.PhtByDecT((float)Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            if (pht > 0)
                            {

                                mva = CardiacFormulas.MvaByPht(pht);
                            }

                            geoFeature.UpdateValue(output, RoundValue(mva), Unit.SquareCentimeter);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Derives from DistanceCal but replaces its keys. Average holds the point-to-point length
        /// in millimetres, and IMT is given an empty string.
        /// </summary>
        internal class ManualIMTCal : DistanceCal
        {
            internal static readonly string IMTKey = "IMT";
            internal static readonly string AverageKey = "Average";


            protected internal override string[] SupportedOutputKeys
            {
                get { return new [] { IMTKey, AverageKey }; }
            }

            public ManualIMTCal(StraightLine refItem)
                : base(refItem)
            {
            }

            internal ManualIMTCal() { }

            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    geoFeature.Values.Clear();
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, AverageKey))
                        {
                            float distance;
                            // The length is converted from the Y unit to millimetres and stored
                            // with millimetre as its unit; a 0.5 cm line gives 5 mm.
                            var distanceRet = UnitExtension.TryConvertUnit((float)(geoFeature.EndPoint - geoFeature.StartPoint).Length,
                                geoFeature.YUnit,
                                Unit.Millimeter,
                                out distance);
                            geoFeature.UpdateValue(output, RoundValue(distance), Unit.Millimeter);
                        }
                        else if (string.Equals(output.Name, IMTKey))
                        {
                            // IMT receives an empty string value rather than a number.
                            geoFeature.UpdateValue(output, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pressure-half-time calculator. It uses the X span as the PHT and the start point's Y as
        /// the peak velocity to fill Timespan, Area, Vmax, Max PG, Slope and DT.
        /// </summary>
        internal class PhtCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Timespan", "Area", "Vmax", "Max PG", "Slope", "DT" }; }
            }

            public PhtCal(StraightLine straightLine) : base(straightLine)
            {
            }

            internal PhtCal() { }


            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    geoFeature.Values.Clear();
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)), geoFeature.XUnit);
                        }
                        else if (string.Equals(output.Name, "Area"))
                        {
                            float area = 0;
                            // Area uses the rounded X span directly as the PHT, unlike
                            // SlopeDopplerCal, which first converts the span with PhtByDecT. A
                            // zero span leaves the area at 0.
                            var pht = RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            if (pht > 0)
                            {
                                area = CardiacFormulas.MvaByPht(pht);
                            }

                            geoFeature.UpdateValue(output, RoundValue(area), Unit.SquareCentimeter);
                        }
                        else if (string.Equals(output.Name, "Vmax"))
                        {
                            geoFeature.UpdateValue(output, RoundValue(geoFeature.StartPoint.Y), geoFeature.YUnit);
                        }
                        else if (string.Equals(output.Name, "Max PG"))
                        {
                            // Max PG comes from the start Y (the peak velocity) through
                            // GeneralFormulas.Pressure and is labelled in mmHg.
                            var maxpg = GeneralFormulas.Pressure(geoFeature.StartPoint.Y);
                            geoFeature.UpdateValue(output, RoundValue(maxpg), Unit.Millimeter_Hg);
                        }
                        else if (string.Equals(output.Name, "Slope"))
                        {
                            var slope = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(output, RoundValue(slope), Unit.CentimeterPerSecondPower2);
                        }
                        else if (string.Equals(output.Name, "DT"))
                        {
                            float dt = 0;
                            // DT is derived back from the span with DecTByPht, again only for a
                            // positive span, and is reported in the X unit.
                            var pht = RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            if (pht > 0)
                            {
                                dt = CardiacFormulas.DecTByPht(pht);
                            }

                            geoFeature.UpdateValue(output, RoundValue(dt), geoFeature.XUnit);
                        }
                    }
                }
            }
        }

        #region Ctor

        /// <summary>
        /// Creates a line with no calculator; the Create* factories below attach one.
        /// </summary>
        public StraightLine(ItemMeta meta, IMeasureItem parent = null)
                : base(meta, parent)
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Adopts an already measured feature or none. With a feature the item starts Finished, and
        /// without one it waits for the first point; in both cases the caliper is unlocked and
        /// shown.
        /// </summary>
        protected override bool OnInitialize(StraightLineFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            return true;
        }

        /// <summary>
        /// Rebuilds a feature from stored values only. Both points are default (0,0) and both units
        /// Undefine, so only the Values dictionary carries data, and a repeated key overwrites the
        /// earlier entry.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(Infrastructure.Collections.IReadableDictionary<ValueBase> values)
        {
            var result = new StraightLineFeature(new Point(), new Point(), this, Unit.Undefine, Unit.Undefine);
            foreach (var value in values)
            {
                result.Values[value.Key] = value.Value;
            }
            return result;
        }
        /// <summary>
        /// Advances the drawing state machine by one pointer event and returns whether the event
        /// was consumed.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {

                // From Finished, a New action restarts the item and then falls through to the
                // Waiting branch in the same call, so one click both closes the old line and
                // starts the new one. The old feature is kept only when AllowRepeatedlyMeasure is
                // set.
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Mouse_Move:
                        case PointAction.Mouse_LeftUp:
                            // Moves and button releases return false here, reporting the event as
                            // not consumed.
                            return false;
                        case PointAction.New:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            // OnInitialize sets Finished when it is given a feature, so State is
                            // reset to Waiting here to let the Waiting branch below run.
                            State = ItemStates.Waiting;
                            break;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Mouse_Move:
                        case PointAction.Mouse_LeftUp:
                            return false;
                        case PointAction.New:
                            // A new feature is created when none exists or the event's axis units
                            // differ from the current ones; otherwise the existing feature is
                            // reused with both points moved to the click.
                            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                            {
                                GeoFeature = new StraightLineFeature(args.LogicPoint, args.LogicPoint, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                GeoFeature.StartPoint = args.LogicPoint;
                                GeoFeature.EndPoint = args.LogicPoint;
                            }

                            // Index 1, the end point, becomes active while drawing; it is reset to
                            // -1 when the line is finished.
                            GeoFeature.ActivePointIndex = 1;
                            GeoFeature.HostArea = args.VisualArea;
                            // Vertical distance and time span lock the caliper with opposite flag
                            // pairs, Pht leaves the caliper as it is and sets an initial end
                            // point, and every other type hides it.
                            if (BaseType == MeasureTypes.VerticalDistance)
                            {
                                CaliperExtension.LockCaliper(false, true);
                            }
                            else if (BaseType == MeasureTypes.TimeSpan)
                            {
                                CaliperExtension.LockCaliper(true, false);
                            }
                            else if (BaseType == MeasureTypes.Pht)
                            {
                                // The Pht end point starts 0.2 units to the right, at the start
                                // velocity divided by √2; a start Y of 100 gives an end Y of about
                                // 70.71.
                                GeoFeature.EndPoint = new Point(args.LogicPoint.X + 0.2f, FixHalfPressVelocity(args.LogicPoint.Y));
                                GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                            }
                            else
                            {
                                CaliperExtension.HideCaliper();
                            }

                            State = ItemStates.Running;
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // While drawing, events from a visual area other than the one the line was
                    // started in are not consumed.
                    if (GeoFeature.HostArea != args.VisualArea)
                        return false;
                    switch (args.Action)
                    {
                        // A button release is consumed but changes nothing; the line is finished
                        // by the next New action, not by the release.
                        case PointAction.Mouse_LeftUp:
                            break;

                        case PointAction.Mouse_Move:
                            // In Pht mode only X follows the pointer, and the end Y stays at the
                            // value set when the line was started.
                            if (BaseType == MeasureTypes.Pht)
                            {
                                var y = GeoFeature.EndPoint.Y;
                                GeoFeature.EndPoint = new Point(args.LogicPoint.X, y);
                                GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                            }
                            else
                            {
                                GeoFeature.EndPoint = args.LogicPoint;
                                // For these two types the EndPoint setter has forced one axis, so
                                // the adjusted point is synced with SynchToMainMonitorScreen.
                                if (BaseType == MeasureTypes.VerticalDistance || BaseType == MeasureTypes.TimeSpan)
                                {
                                    GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                                }
                            }

                            break;
                        case PointAction.New:
                            // The second New action fixes the end point, keeps the Pht Y, and
                            // clears the active point index.
                            GeoFeature.EndPoint = BaseType == MeasureTypes.Pht ? new Point(args.LogicPoint.X, GeoFeature.EndPoint.Y) : args.LogicPoint;
                            GeoFeature.ActivePointIndex = -1;
                            State = ItemStates.Finished;
                            // Types that locked the caliper, or set a Pht end point, unlock it;
                            // the other types hid the caliper and show it again.
                            if (BaseType == MeasureTypes.VerticalDistance || BaseType == MeasureTypes.TimeSpan || BaseType == MeasureTypes.Pht)
                            {
                                CaliperExtension.UnlockCaliper();
                                GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                            }
                            else
                            {
                                CaliperExtension.ShowCaliper();
                            }

                            break;
                    }
                }

                // Any non-null event that reaches this point is reported as consumed.
                return true;
            }

            // A null event is never consumed.
            return false;
        }

        /// <summary>
        /// Returns the velocity divided by √2 with its sign kept, computed as sign(v)·sqrt(v²/2);
        /// -100 gives about -70.71.
        /// </summary>
        private double FixHalfPressVelocity(double velocity)
        {
            var extraVelocity = Math.Abs(velocity);
            return velocity / Math.Abs(velocity) * Math.Sqrt(extraVelocity * extraVelocity / 2);
        }

        /// <summary>
        /// Undoes one drawing step.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            // A finished line is removed entirely, and the item returns to Waiting if the root
            // still has it selected, or to Idle otherwise.
            if (State == ItemStates.Finished)
            {
                if (GeoFeature != null)
                    GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
            }
            else if (State == ItemStates.Running && GeoFeature != null)
            {
                // A running line that is almost zero length (0.001 or less), or any Pht line, is
                // discarded the same way as a finished one.
                if (GeoFeature.Length <= 0.001 || BaseType==MeasureTypes.Pht)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    CaliperExtension.ShowCaliper();
                }
                else
                {
                    // Otherwise only the end point is pulled back to the start, and drawing
                    // resumes with the end point active and the caliper unlocked.
                    GeoFeature.EndPoint = GeoFeature.StartPoint;
                    GeoFeature.EndPoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                    CaliperExtension.UnlockCaliper();
                    GeoFeature.ActivePointIndex = 1;
                }
            }
        }

        #endregion

        #region Other Methods
        /// <summary>
        /// Unlocks and shows the caliper and clears the active point, undoing whatever OnExecute
        /// set for an unfinished line.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null) GeoFeature.ActivePointIndex = -1;
        }
        /// <summary>
        /// Same caliper and active-point reset as OnDeActivate, run when the item loses selection.
        /// </summary>
        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null) GeoFeature.ActivePointIndex = -1;
        }

        /// <summary>
        /// While drawing, a change of active index swaps the start and end points, so the point
        /// that follows the pointer is still EndPoint. The new end point is synced only when a host
        /// area is known.
        /// </summary>
        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();

            if (State == ItemStates.Running)
            {
                var pt = GeoFeature.EndPoint;
                GeoFeature.EndPoint = GeoFeature.StartPoint;
                GeoFeature.StartPoint = pt;

                if (GeoFeature.HostArea != null)
                    GeoFeature.EndPoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
            }
        }

        //两点距离
        internal static StraightLine CreateDistance(ItemMeta meta, IMeasureItem parent)
        {
            // Throws ArgumentException for a null meta or one whose base type is not Distance;
            // each factory below follows the same pattern with its own type and calculator.
            if (meta == null || meta.BaseType != MeasureTypes.Distance)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            result.Calculator = new DistanceCal(result);
            return result;
        }
        //垂直方向距离
        internal static StraightLine CreateVerticalDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.VerticalDistance)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            // VerticalDistanceCal is private, so only code inside StraightLine, such as this
            // factory, can attach it.
            result.Calculator = new VerticalDistanceCal(result);
            return result;
        }
        internal static StraightLine CreateTimeSpan(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.TimeSpan)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            result.Calculator = new TimeSpanCal(result);
            return result;
        }
        //斜率
        internal static StraightLine CreateSlope(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Slope)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            result.Calculator = new SlopeCal(result);
            return result;
        }

        //多普勒斜率计算点
        internal static StraightLine CreateSlopeDoppler(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SlopeDoppler)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            result.Calculator = new SlopeDopplerCal(result);
            return result;
        }
        //Volume Method
        internal static StraightLine CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.VolumeOneDistance)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            // The volume calculator reads the line length from the feature, so it depends on both
            // points being set.
            result.Calculator = new VolumeOneDistanceCal(result);
            return result;
        }
        internal static StraightLine CreateManualIMT(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.ManualIMT)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            result.Calculator = new ManualIMTCal(result);
            return result;
        }

        //计算PHT
        internal static StraightLine CreatePht(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Pht)
                throw new ArgumentException();
            var result = new StraightLine(meta, parent);
            // Pht lines also get their own point handling in OnExecute and in undo, keyed on the
            // same base type.
            result.Calculator = new PhtCal(result);
            return result;
        }
        #endregion
    }
}
