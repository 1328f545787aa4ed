/*
 * Drives an interactive angle measurement between two lines placed with touch events. The first
 * TouchDown starts a baseline as two identical points, TouchMove drags the second one, and a
 * second TouchDown fixes it. A third TouchDown adds two identical axis points, TouchMove drags the
 * last one, and a fourth TouchDown finishes. The item's State and the private step field advance
 * together, and GeoFeature holds the points that the nested calculator reads to produce the
 * absolute angle. Create is the factory that attaches that calculator, so items built directly
 * through the constructor have none.
 */
using System;
using System.Windows;
using Alsaren.Mode.Interfaces;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class CardiacAxis : GeoItem<CardiacAxisFeature>
    {
        enum CardiacAxisStep
        {
            None,
            Baseline,
            CardiacAxisBegin,
            CardiacAxisEnd,
            Done
        }

        /// <summary>
        /// Sub-step within the Running state; it selects which point TouchMove drags and what the
        /// next TouchDown does.
        /// </summary>
        private CardiacAxisStep _cardiacAxisStep;

        public CardiacAxis(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {

        }

        protected override bool OnInitialize(CardiacAxisFeature measuredFeature)
        {
            // A non-null feature means an earlier result is being restored, so the item starts
            // Finished; with null it waits for the first TouchDown.
            GeoFeature = measuredFeature;
            _cardiacAxisStep = CardiacAxisStep.None;

            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            return true;
        }

        /// <summary>
        /// Builds a feature with two points at the origin and no units, then copies every value in
        /// by key; a later entry with the same key overwrites an earlier one. The points are not
        /// rebuilt from the values.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var measurement = new CardiacAxisFeature(new Point(), this, Unit.None, Unit.None);
            foreach (var item in values)
            {
                measurement.Values[item.Key] = item.Value;
            }
            return measurement;
        }

        /// <summary>
        /// Throws ArgumentException when meta is null or its BaseType is not CardiacAxis.
        /// </summary>
        internal static CardiacAxis Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.CardiacAxis)
            {
                throw new ArgumentException();
            }

            var cardiacAxis = new CardiacAxis(meta, parent);
            // The calculator needs a reference back to the item because it reads GeoFeature.Points
            // on every calculation.
            cardiacAxis.Calculator = new CardiacAxisCal(cardiacAxis);

            return cardiacAxis;
        }

        /// <summary>
        /// Returns true when the event was consumed and false for null args, for ignored moves, and
        /// for events from a visual area other than the one the drawing started in.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {
                // ItemStates are shared instances, not constants, so they are compared in turn.
                var state = State;
                if (state == ItemStates.Finished)
                {
                        switch (args.Action)
                        {
                            case PointAction.TouchMove:
                            case PointAction.MouseMove:
                                return false;

                            case PointAction.TouchDown:
                                // With AllowRepeatedlyMeasure the existing feature is passed on so
                                // its points can be reused; otherwise null is passed and the next
                                // TouchDown creates a fresh feature.
                                Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                                State = ItemStates.Waiting;
                                _cardiacAxisStep = CardiacAxisStep.None;
                                break;
                        }
                    // The local copy is forced to Waiting so this same event falls into the
                    // Waiting branch below. A TouchDown on a finished item therefore resets it and
                    // starts a new baseline in a single call.
                    state = ItemStates.Waiting;
                }

                if (state == ItemStates.Waiting)
                {
                        switch (args.Action)
                        {
                            case PointAction.TouchMove:
                                return false;

                            case PointAction.TouchDown:
                                // A new feature is created when none exists or when the touch
                                // carries different X or Y units. Otherwise the feature is reused,
                                // and AddBaselinePoints clears it back to two points.
                                if (GeoFeature == null ||
                                    GeoFeature.XUnit != args.XUnit ||
                                    GeoFeature.YUnit != args.YUnit)
                                {
                                    GeoFeature = new CardiacAxisFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                                }
                                else
                                {
                                    GeoFeature.AddBaselinePoints(args.LogicPoint);
                                }

                                // Index 1 is the baseline end that the following TouchMove events
                                // drag.
                                GeoFeature.ActivePointIndex = 1;
                                CaliperExtension.HideCaliper();

                                State = ItemStates.Running;
                                // Records the area the drawing started in; the Running branch
                                // ignores events coming from any other area.
                                GeoFeature.HostArea = args.VisualArea;
                                _cardiacAxisStep = CardiacAxisStep.Baseline;
                                break;

                            case PointAction.MouseMove:
                                return false;
                        }
                }

                else if (state == ItemStates.Running)
                {
                        if (GeoFeature.HostArea != args.VisualArea)
                        {
                            return false;
                        }
                        switch (args.Action)
                        {
                            case PointAction.TouchMove:
                                // In the CardiacAxisBegin step, moves change nothing because the
                                // axis points do not exist yet.
                                switch (_cardiacAxisStep)
                                {
                                    case CardiacAxisStep.Baseline:
                                        GeoFeature.AdjustBaselinePoint(args.LogicPoint);
                                        break;
                                    case CardiacAxisStep.CardiacAxisEnd:
                                        GeoFeature.AdjustCardiacAxisPoint(args.LogicPoint);
                                        break;
                                }
                                break;

                            case PointAction.TouchDown:
                                switch (_cardiacAxisStep)
                                {
                                    // The second TouchDown fixes the baseline end at the touch
                                    // point. The step then waits for the axis start, and the
                                    // caliper is shown again for that placement.
                                    case CardiacAxisStep.Baseline:
                                        GeoFeature.AdjustBaselinePoint(args.LogicPoint);
                                        GeoFeature.ActivePointIndex = 2;
                                        _cardiacAxisStep = CardiacAxisStep.CardiacAxisBegin;
                                        GeoFeature.Points[1].SynchToMainMonitorScreen(args.VisualArea);
                                        CaliperExtension.ShowCaliper();
                                        break;
                                    case CardiacAxisStep.CardiacAxisBegin:
                                        CaliperExtension.HideCaliper();
                                        // Appends points 2 and 3 at the same spot; from here on,
                                        // moves drag point 3.
                                        GeoFeature.AddCardiacAxisPoints(args.LogicPoint);
                                        _cardiacAxisStep = CardiacAxisStep.CardiacAxisEnd;
                                        GeoFeature.ActivePointIndex = 3;
                                        break;
                                    case CardiacAxisStep.CardiacAxisEnd:
                                        GeoFeature.AdjustCardiacAxisPoint(args.LogicPoint);
                                        // An index of -1 leaves no point active once the shape is
                                        // complete.
                                        GeoFeature.ActivePointIndex = -1;

                                        State = ItemStates.Finished;
                                        _cardiacAxisStep = CardiacAxisStep.Done;
                                        CaliperExtension.ShowCaliper();
                                        break;
                                }
                                break;

                            case PointAction.MouseMove:
                                return false;
                        }
                }

                else
                {
                        // Any state other than Finished, Waiting or Running (Idle, for example)
                        // trips a debug-build assertion, and the event is still reported as
                        // handled.
                        System.Diagnostics.Debug.Assert(false);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Discards the whole feature rather than only the last point. The item returns to Waiting
        /// if it is still the root's selected item, otherwise to Idle.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                _cardiacAxisStep = CardiacAxisStep.None;
            }
        }

        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null)
            {
                // Clears the active point so no point stays marked active after the item loses
                // activation.
                GeoFeature.ActivePointIndex = -1;
            }
        }

        /// <summary>
        /// Computes the item's single output from the feature's four points: the angle between the
        /// baseline and the axis, in degrees.
        /// </summary>
        internal class CardiacAxisCal : Calculators.Calculator<CardiacAxis>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Angle" }; }
            }

            public CardiacAxisCal(CardiacAxis refItem)
                : base(refItem)
            {
            }

            internal CardiacAxisCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature == null)
                    return;
                // Vector.AngleBetween returns a signed angle in (-180, 180], so the absolute value
                // falls in 0..180. For example, p0=(0,0), p1=(10,0), p2=(0,0), p3=(0,10) gives
                // A=(-10,0) and B=(0,-10), which yields 90. Reversing the drawing direction of one
                // line turns 0 into 180.
                if (RefItem.GeoFeature.Points.Count == 4)
                {
                    var points = RefItem.GeoFeature.Points;
                    var vecotorA = points[0] - points[1];
                    var vecotorB = points[2] - points[3];
                    const Unit unit = Unit.Degree;

                    var angle = Math.Abs(Vector.AngleBetween(vecotorA, vecotorB));
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(angle), unit, true);
                }
                else
                {
                    // With fewer or more than four points, the output is published as NaN in
                    // degrees.
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, float.NaN,
                        Unit.Degree, true);
                }
            }
        }
    }
}
