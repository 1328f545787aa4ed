/*
 * Mouse-driven tool that draws a freehand perimeter trace. A press starts a DicomTraceLineFeature,
 * each move while running appends the cursor point to its InnerPoints so the feature re-measures,
 * and a second press ends it. With auto-snap enabled in the measure settings, a trace that has
 * first moved more than twice the threshold from its start is closed and finished once the cursor
 * comes back within the threshold.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using System;
using System.Linq;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public class DicomTraceLineToolItem : DicomTraceToolItemBase
    {
        /// <summary>
        /// 智能吸附移动
        /// 当前点与开始点距离大于 AutoSnap的两倍时为true
        /// </summary>
        private bool _isSmartMove;
        /// <summary>
        /// 开始点
        /// </summary>
        private MeasureDicomPoint _firstPoint;

        /// <summary>
        /// Drives the trace from Finished through Waiting and Running to Finished, one mouse event per call.
        /// Returns false for a null argument and for moves or releases before the first press, so
        /// the caller can treat those events as unhandled.
        /// </summary>
        public override bool Execute(MouseActionArgs args)
        {
            if (args == null)
            {
                return false;
            }
            // Marks that this call should end the trace; it is applied only at the end, and only
            // while the status is still Running.
            bool theEnd = false;
            // 绘制开始
            if (Status == MeasureDrawingStatus.Finished)
            {
                switch (args.MouseActionEnum)
                {
                    // The Waiting block below is a plain if, so after this sets Waiting the same
                    // press creates the feature and moves on to Running, raising two status
                    // changes.
                    case MouseActionEnum.MouseDown:
                        Feature = null;
                        // 记录第一个点，防止MouseUp时Update，消除MouseUp时的StrokeThickness误差
                        _firstPoint = args.MeasureDicomPoint;
                        Status = MeasureDrawingStatus.Waiting;
                        break;
                    case MouseActionEnum.MouseUp:
                    case MouseActionEnum.MouseMove:
                        return false;
                    default:
                        break;
                }
            }
            // 初始化背景板
            if (Status == MeasureDrawingStatus.Waiting)
            {
                switch (args.MouseActionEnum)
                {
                    case MouseActionEnum.MouseDown:
                        if (Feature == null)
                        {
                            // Start and end are the same point, so the trace begins with two
                            // identical points and the first move adds the third.
                            Feature = new DicomTraceLineFeature(args.MeasureDicomPoint, args.MeasureDicomPoint);
                        }
                        ((DicomTraceLineFeature)Feature).ActivePointIndex = 1;
                        Status = MeasureDrawingStatus.Running;
                        break;
                    case MouseActionEnum.MouseUp:
                    case MouseActionEnum.MouseMove:
                        return false;
                    default:
                        break;
                }
            }
            // 绘制进行时
            else if (Status == MeasureDrawingStatus.Running)
            {
                switch (args.MouseActionEnum)
                {
                    case MouseActionEnum.MouseMove:
                        MeasureDicomPoint dicomPoint = args.MeasureDicomPoint;
                        if (Feature != null)
                        {
                            // The manager is looked up on every move, so a settings change takes
                            // effect in the middle of a trace.
                            IDicomMeasureManager dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();


                            if (dicomMeasureManager.MeasurDicomSettings.IsAutoSnap && dicomMeasureManager.MeasurDicomSettings.AutoSnapThreshold > 0 && _firstPoint != null)
                            {
                                var threshold = dicomMeasureManager.MeasurDicomSettings.AutoSnapThreshold;
                                // Distance from the trace start to the cursor, in the same point
                                // units as the threshold.
                                var length = (_firstPoint - dicomPoint).Length;

                                //更新是否应该是智能吸附移动
                                //只有已经有了前三个点（第二次调用了MouseMove)才更新
                                if (((DicomTraceLineFeature)Feature).InnerPoints.Count < 3)
                                {
                                    // On the first move of a trace this clears any armed state
                                    // left from an earlier trace, before the arming test below
                                    // runs.
                                    _isSmartMove = false;
                                }
                                //如果当前点与开始点距离大于  两倍的 AutoSnap时
                                //开始移动模式变化
                                if (length > threshold * 2 && !_isSmartMove)
                                {
                                    // For example, with a threshold of 5 the cursor must first get
                                    // more than 10 from the start to arm snapping.
                                    _isSmartMove = true;

                                }

                                //根据当前是否该进行智能吸附移动来判断
                                //当前与初始点接近时
                                if (length < threshold && _isSmartMove)
                                {
                                    // Coming back within 5 replaces the cursor point with the
                                    // start point, so the appended point closes the trace exactly
                                    // and the trace ends.
                                    dicomPoint = _firstPoint;
                                    _isSmartMove = false;
                                    theEnd = true;
                                }

                            }


                            // Each Add raises CollectionChanged, so the perimeter is recomputed as
                            // the point is appended.
                            if (((DicomTraceLineFeature)Feature).InnerPoints.Count > 0)
                            {
                                ((DicomTraceLineFeature)Feature).InnerPoints.Add(dicomPoint);
                            }
                        }
                        break;
                    case MouseActionEnum.MouseDown:
                        // A second press ends the trace without adding a point.
                        theEnd = true;
                        break;
                    // A release does not end the trace; only a press or a snap does.
                    case MouseActionEnum.MouseUp:
                    default:
                        break;
                }
            }
            // 数据最后的更新工作
            if (Status == MeasureDrawingStatus.Running && theEnd)
            {
                Status = MeasureDrawingStatus.Finished;
            }
            // Every event that reaches this point counts as handled, including releases ignored
            // while running.
            return true;
        }

    }
}
