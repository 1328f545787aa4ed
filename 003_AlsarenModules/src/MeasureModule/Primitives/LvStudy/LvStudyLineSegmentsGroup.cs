/*
 * Measures septum, cavity and posterior wall in M-mode as an open polyline of up to four points,
 * taking the vertical distance between each consecutive pair. OnExecute ignores input outside
 * M-mode areas. While the item is running it pins each point's x to the first point's x, so the
 * segments stack vertically. It locks the caliper when the first point arrives in the waiting
 * state, and unlocks it on initialization, finish, deactivation and undo back to waiting. Create
 * attaches DistancesCal, which turns the Y differences into the IVS, LVID and LVPW values.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudyLineSegmentsGroup : Polyline
    {
        #region Constructors
        public LvStudyLineSegmentsGroup(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // 在EVB任务书中该item为特殊折线，最多可以有4个点
            this.IsClosed = false;
            // Four points give three consecutive segments: IVS between points 0 and 1, LVID
            // between 1 and 2, and LVPW between 2 and 3.
            this.MaxPointsCount = 4;
            this.SplineTension = 0;
        }
        #endregion
        internal static LvStudyLineSegmentsGroup Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new LvStudyLineSegmentsGroup(meta, parent);
            item.Calculator = new DistancesCal(item);
            return item;
        }
        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            // The unlock runs before base initialization, so the item starts with the caliper
            // unlocked.
            CaliperExtension.UnlockCaliper();
            return base.OnInitialize(measuredFeature);
        }

        protected override bool OnExecute(PointInfo args)
        {
            // A null argument or a non-M area returns false without reaching base.OnExecute, so
            // nothing is recorded.
            if (args != null && args.VisualArea.VisualAreaType == VisualAreaTypeEnum.M)
            {
                // 当前状态位running时，屏蔽掉当前鼠标位置的横坐标,x-axis
                if (State == ItemStates.Running)
                {
                    // Only the logic point is replaced; PhyPoint and the other fields are passed
                    // through unchanged. For example, with the first point at x 120 and the mouse
                    // at (135, 80), the logic point becomes (120, 80).
                    args = new PointInfo(
                        args.VisualArea
                        , args.Action
                        , new System.Windows.Point(GeoFeature.Points[0].X, args.LogicPoint.Y)
                        , args.PhyPoint
                        , args.ContainerBound
                        , args.XUnit
                        , args.YUnit
                        , args.OriginalSource
                        , args.DragItem);
                }

                if (args.Action == PointAction.FirstPoint && State == ItemStates.Waiting)
                {
                    // 测量测某项，Measure按键开始闪烁，启动单双卡尺
                    CaliperExtension.LockCaliper(false, true);
                }

                // The state checks after this call see the state as updated by the base handling
                // of this point.
                var result = base.OnExecute(args);

                // After the base step, a middle point syncs the active point and a first point
                // syncs the last stored point to the main monitor.
                if (State == ItemStates.Running)
                {
                    switch (args.Action)
                    {
                        case PointAction.MiddlePoint:
                            GeoFeature.ActivePoint.SynchToMainMonitorScreen(args.VisualArea);
                            break;

                        case PointAction.FirstPoint:
                            GeoFeature.Points.Last().SynchToMainMonitorScreen(args.VisualArea);
                            break;
                    }
                }

                if (State == ItemStates.Finished)
                {
                    // 进入测量、编辑状态后，F1键启动单双卡尺
                    CaliperExtension.UnlockCaliper();
                }

                return result;
            }
            return false;
        }

        protected internal override void OnDeActivate()
        {
            // 平时稳定状态操作单双卡尺，避免F1键直接启动而在item未绘制成功
            base.OnDeActivate();
            CaliperExtension.UnlockCaliper();
        }

        /// <summary>
        /// The caliper is unlocked only when undoing returns the item to the waiting state; an undo
        /// that leaves it running keeps the lock.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            base.OnUnExecuteOneStep();

            if (State == ItemStates.Waiting)
            {
                CaliperExtension.UnlockCaliper();
            }
        }

        #region DistancesCal
        internal class DistancesCal : Calculator<LvStudyLineSegmentsGroup>
        {

            /// <summary>
            /// "LineSegments" has no branch in OnCalculate, so no value is written for it.
            /// </summary>
            private static readonly string[] OutputKeys = new[]
                                                              {
                                                                  "LineSegments", "IVS", "LVID", "LVPW"
                                                              };
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return OutputKeys;
                }
            }

            internal DistancesCal(LvStudyLineSegmentsGroup refItem)
                : base(refItem)
            { }

            internal DistancesCal()
            {

            }

            protected override void OnCalculate()
            {
                var group = this.RefItem.GeoFeature;
                if (group != null)
                {
                    group.Values.Clear();
                    // Each distance needs enough points and is null otherwise, which is written as
                    // NaN. For Y values 10, 18, 60 and 70, IVS is 8, LVID is 42 and LVPW is 10,
                    // all in group.YUnit.
                    var ivs = group.Points.Count > 1 ? (float?)Math.Abs(group.Points[0].Y - group.Points[1].Y) : null;
                    var lvid = group.Points.Count > 2 ? (float?)Math.Abs(group.Points[1].Y - group.Points[2].Y) : null;
                    var lvpw = group.Points.Count > 3 ? (float?)Math.Abs(group.Points[2].Y - group.Points[3].Y) : null;
                    foreach (var item in this.Outputs)
                    {
                        if (item.Name == "IVS")
                        {
                            group.UpdateValue(item, this.RoundValue(ivs ?? float.NaN), group.YUnit, true);
                        }
                        else if (item.Name == "LVID")
                        {
                            group.UpdateValue(item, this.RoundValue(lvid ?? float.NaN), group.YUnit, true);
                        }
                        else if (item.Name == "LVPW")
                        {
                            group.UpdateValue(item, this.RoundValue(lvpw ?? float.NaN), group.YUnit, true);
                        }
                    }
                }
            }
        }

        #endregion

    }
}
