/*
 * Implements a single-click ray measurement. The first accepted pointer event in a supported mode
 * creates a RayFeature, mouse moves drag its anchor point, and a left click fixes the point,
 * writes the angle output and marks the item finished. A later left click on a finished ray
 * restarts it, either keeping or dropping the old feature depending on AllowRepeatedlyMeasure.
 * Rotate changes the feature's angle and recalculates this item and its parent, and RayDepthCal,
 * attached by CreateRay, writes the rounded angle in degrees as its only output.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Ray : GeoItem<RayFeature>
    {
        /// <summary>
        /// Metadata argument key; without the argument the angle is 0, and each new RayFeature for
        /// this item starts with this angle.
        /// </summary>
        internal static readonly string InitializeAngleKey = "InitializeAngle";

        public int InitializeAngle { get; set; }

        public Ray(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            InitializeAngle = meta.GetArgValue(InitializeAngleKey, 0);
        }

        /// <summary>
        /// Does nothing without a feature or for a zero delta. The sum is reduced by 360 so the
        /// angle stays strictly between -360 and 360 and keeps its sign: 350 + 20 gives 370, stored
        /// as 10; -350 - 20 gives -370, stored as -10.
        /// </summary>
        internal void Rotate(int delta)
        {
            if (GeoFeature != null && delta != 0)
            {
                GeoFeature.Angle += delta;

                if (GeoFeature.Angle >= 360)
                {
                    GeoFeature.Angle = (GeoFeature.Angle % 360);
                }
                else if (GeoFeature.Angle <= -360)
                {
                    GeoFeature.Angle = -(Math.Abs(GeoFeature.Angle) % 360);
                }

                if (Calculator != null)
                {
                    Calculator.Calculate();
                }

                // The parent is recalculated as well, after this item's own outputs have been
                // updated.
                if (Parent != null && Parent.Calculator != null)
                {
                    Parent.Calculator.Calculate();
                }
            }
        }

        /// <summary>
        /// A feature with no host area is discarded and the ray waits for new input; the method
        /// returns true in every case.
        /// </summary>
        protected override bool OnInitialize(RayFeature measuredFeature)
        {
            GeoFeature = measuredFeature;

            if (GeoFeature != null && GeoFeature.HostArea == null)
            {
                GeoFeature = null;
                State = ItemStates.Waiting;
            }
            else
            {
                State = (GeoFeature == null) ? ItemStates.Waiting : ItemStates.Finished;
            }

            return true;
        }

        internal override MeasuredFeature CreateMeasureFeature(global::Alsaren.Infrastructure.Collections.IReadableDictionary<ValueBase> values)
        {

            // The feature starts at the default point with no units and takes its angle from
            // InitializeAngle; the given values are then copied by key, replacing any entry with
            // the same key.
            var result = new RayFeature(new System.Windows.Point(), this, Unit.None, Unit.None);

            foreach (var valuePair in values)
            {
                result.Values[valuePair.Key] = valuePair.Value;
            }

            return result;
        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {
                // On a finished ray, moves and right-button releases go unhandled (false), while a
                // left press restarts measuring and falls through into the waiting branch below in
                // the same call.
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.MouseMove:
                        case PointAction.RightButtonUp:
                            return false;

                        case PointAction.LeftButtonDown:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);//如果允许再次测量，保留上一次的测量结果
                            State = ItemStates.Waiting;
                            break;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    // Input from a visual area whose mode this measure type does not support is
                    // rejected.
                    if (!BaseType.SupportedModes.Contains(args.VisualArea.Mode.ModeType))
                    {
                        return false;
                    }

                    // The first accepted event creates the feature at the pointer, bound to that
                    // area; later events only move it.
                    if (GeoFeature == null)
                    {
                        GeoFeature = new RayFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                        GeoFeature.HostArea = args.VisualArea;
                    }

                    switch (args.Action)
                    {

                        case PointAction.MouseMove:
                            GeoFeature.Point = args.LogicPoint;
                            GeoFeature.Unit = args.YUnit;
                            break;
                        case PointAction.LeftButtonDown:
                            //如果不进行下面的赋值，会导致拖拽的能力失效
                            GeoFeature.Point = args.LogicPoint;
                            GeoFeature.Unit = args.YUnit;

                            //在此处文字标注值
                            ((IGeoCalculator)Calculator).Calculate(args);
                            break;
                    }
                }

                // A left press therefore places and finishes the ray in one event; because a
                // restart click first sets Waiting above, it also finishes at once at the new
                // point.
                if (args.Action == PointAction.LeftButtonDown && State == ItemStates.Waiting)
                {
                    State = ItemStates.Finished;
                }
                return true;
            }
            return false;

        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
            }

            GeoFeature = null;
            // If the ray is still the root's selected item it is ready for a new click; otherwise
            // it goes idle.
            State = ReferenceEquals(Root.SelectedItem, this) ? ItemStates.Waiting : ItemStates.Idle;
        }

        protected internal override void OnDeActivate()
        {
            // 当直尺未完成测量时（只有一个控制点），切换Mode，ItemStatus会被设为Idle
            if (State != ItemStates.Finished)
            {
                // Undoing one step removes the unfinished feature before the base deactivation
                // runs.
                OnUnExecute(UnExecuteAction.OneStep);
            }

            base.OnDeActivate();
        }

        internal class RayDepthCal : Calculator<Ray>, IGeoCalculator
        {
            public RayDepthCal(Ray item)
                : base(item)
            {

            }

            protected internal RayDepthCal()
            {

            }

            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Angle" }; }
            }

            protected override void OnCalculate()
            {
                RayFeature dFeature = RefItem.GeoFeature;

                foreach (var output in Outputs)
                {
                    if (string.Equals(output.Name, "Angle"))
                    {
                        dFeature.UpdateValue(output, this.RoundValue(dFeature.Angle), Unit.Degree);
                    }
                }
            }

            /// <summary>
            /// Produces the same output as OnCalculate and is the path OnExecute uses on a left
            /// click; both require RefItem.GeoFeature to be set.
            /// </summary>
            public void Calculate(PointInfo pointInfo)
            {
                RayFeature dFeature = RefItem.GeoFeature;

                foreach (var output in Outputs)
                {
                    if (string.Equals(output.Name, "Angle"))
                    {
                        dFeature.UpdateValue(output, this.RoundValue(dFeature.Angle), Unit.Degree);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects missing metadata and metadata whose base type is not Ray, then attaches
        /// RayDepthCal.
        /// </summary>
        internal static Ray CreateRay(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Ray)
            {
                throw new ArgumentException();
            }

            Ray ray = new Ray(meta, parent);
            ray.Calculator = new RayDepthCal(ray);

            return ray;
        }
    }
}
