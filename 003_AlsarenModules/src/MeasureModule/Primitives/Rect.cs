/*
 * A rectangle measure item that the user draws with pointer input, with three ways to build it.
 * Creat gives a plain rectangle whose RectCal only recalculates the parent item.
 * CreateAutoPerimeter and CreateAutoDistance build it in image-selector mode. Their calculators
 * pass the rectangle's corners to an "AutoOBFunction" taken from the host area's visual, and the
 * returned ellipses or polylines become child features of the RectFeature. They then write a
 * perimeter or distance value. Pointer events go through OnExecute to the handler chosen in the
 * constructor, which moves State from Waiting through Running to Finished and recalculates after
 * each handled event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class Rect : GeoItem<RectFeature>
    {
        /// <summary>
        /// Calculator for rectangles made by Creat: the rectangle yields no value of its own, so a
        /// recalculation is handed to the parent item's calculator.
        /// </summary>
        internal class RectCal : Calculator<Rect>
        {
            /// <summary>
            /// Empty on purpose: RectCal writes no output and leaves values to the parent.
            /// </summary>
            protected internal override string[] SupportedOutputKeys => new string[] { };

            public RectCal(Rect item)
                : base(item)
            { }
            public RectCal() { }

            protected override void OnCalculate()
            {
                RefItem.Parent.Calculator.Calculate();
            }
        }

        #region AutoPerimeter
        /// <summary>
        /// Runs the automatic perimeter measurement inside the drawn rectangle and stores the
        /// length under the "Perimeter" key.
        /// </summary>
        internal class AutoPerimeterCal : Calculator<Rect>
        {
            protected internal override string[] SupportedOutputKeys => new[] { "Perimeter" };

            public AutoPerimeterCal(Rect item)
                : base(item)
            { }
            public AutoPerimeterCal() { }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.GeoFeature != null)
                {
                    // Stays NaN, and NaN is written, when the feature is not completed, has no
                    // host area or visual, the visual offers no AutoOBFunction, or no geometry of
                    // a handled kind comes back.
                    var perimeter = float.NaN;

                    var geoFeature = RefItem.GeoFeature;
                    if (geoFeature.IsCompleted && geoFeature.HostArea != null && geoFeature.HostArea.OriginalVisual != null)
                    {
                        var autoFunc = geoFeature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoOBFunction") as Models.AdditionalFeatures.AutoMeasure.AutoOBFunction;
                        if (autoFunc != null)
                        {
                            var type = DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_PERIMETER_CA;
                            // The record parameter comes from the parent's name: a name ending in
                            // "AC" selects the AC perimeter, any other name selects CA, and CA is
                            // also kept when there is no parent.
                            if (RefItem.Parent != null)
                                type = RefItem.Parent.Name.EndsWith("AC") ? DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_PERIMETER_AC : DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_PERIMETER_CA;
                            // The request carries the host area, the chosen parameter and the
                            // rectangle's two stored corners, so the search is limited to the
                            // drawn box.
                            var parameter = new Models.AdditionalFeatures.AutoMeasure.AutoMeasurePlacement(geoFeature.HostArea, type, geoFeature.TopLeft, geoFeature.BottomRight);
                            var result = autoFunc.Calculate(parameter);

                            if (result == null || result.Values == null || result.Geometries == null)
                            {
                                // Writes NaN and returns before UpdateChildFeatures, so child
                                // geometries from an earlier run stay attached.
                                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(perimeter));
                                return; // 没有找到匹配的自动测量结果
                            }

                            var childFeatures = new List<GeometryFeature>();

                            // Each handled geometry overwrites perimeter, so the last one wins; a
                            // Lines result followed by an Ellipse result leaves the ellipse
                            // circumference.
                            foreach (var geometry in result.Geometries)
                            {
                                switch (geometry.GeometryType)
                                {
                                    case Models.AdditionalFeatures.AutoMeasure.AutoMeasureGeometryType.Lines:
                                        {
                                            var lineFeature = new TraceLineFeature(geometry.Points,
                                                                                 geoFeature.Creator,
                                                                                 geoFeature.XUnit,
                                                                                 geoFeature.YUnit);
                                            childFeatures.Add(lineFeature);
                                            // Polyline length as the sum of its segments, e.g.
                                            // (0,0),(3,4),(3,10) gives 5 + 6 = 11.
                                            perimeter = Perimeter(geometry.Points);
                                        }
                                        break;
                                    case Models.AdditionalFeatures.AutoMeasure.AutoMeasureGeometryType.Ellipse:
                                        var points = geometry.Points;
                                        // Only a four-point ellipse is turned into a feature; any
                                        // other count is skipped and leaves perimeter as it was.
                                        if (points.Length == 4)
                                        {
                                            var ellipseFeature = new EllipseFeature(points[0], points[1], points[2], points[3], geoFeature.Creator, geoFeature.XUnit, geoFeature.YUnit);
                                            childFeatures.Add(ellipseFeature);
                                            perimeter = (float)ellipseFeature.Circumference;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // Replaces the previous children even when the list is empty, which
                            // clears old overlays when no usable geometry was found.
                            geoFeature.UpdateChildFeatures(childFeatures);
                        }
                    }
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(perimeter));
                }
            }
        }
        #endregion

        #region AUTO Distance
        /// <summary>
        /// Runs the automatic distance measurement inside the drawn rectangle and stores it under
        /// the "Distance" key.
        /// </summary>
        internal sealed class AutoDistanceCal : Calculator<Rect>
        {
            protected internal override string[] SupportedOutputKeys => new[] { "Distance" };

            public AutoDistanceCal(Rect item)
                : base(item)
            { }
            public AutoDistanceCal() { }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.GeoFeature != null)
                {
                    var distance = float.NaN;

                    // GA is the default record parameter; only the exact parent names FL, BPD and
                    // OFD pick another one below.
                    var key = DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_GA;
                    var geoFeature = RefItem.GeoFeature;
                    if (geoFeature.IsCompleted && geoFeature.HostArea != null && geoFeature.HostArea.OriginalVisual != null)
                    {
                        var autoFunc = geoFeature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoOBFunction") as Models.AdditionalFeatures.AutoMeasure.AutoOBFunction;
                        // Without a parent with a non-empty name no request is made, and NaN is
                        // written.
                        if (autoFunc != null && RefItem.Parent != null && !string.IsNullOrEmpty(RefItem.Parent.Name))
                        {
                            switch (RefItem.Parent.Name)
                            {
                                case "FL":
                                    key = DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_FL;
                                    break;
                                case "BPD":
                                    key = DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_BPD;
                                    break;
                                case "OFD":
                                    key = DataManager.Infrastructure.RecordParams.DATA_BIOMETRY_OFD;
                                    break;
                                default:
                                    break;
                            }

                            var parameter = new Models.AdditionalFeatures.AutoMeasure.AutoMeasurePlacement(geoFeature.HostArea, key, geoFeature.TopLeft, geoFeature.BottomRight);
                            var result = autoFunc.Calculate(parameter);

                            if (result == null || result.Values == null || result.Geometries == null)
                            {
                                // As in the perimeter case, NaN is written and the earlier
                                // children are left untouched.
                                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(distance));
                                return; // 没有找到匹配的自动测量结果
                            }

                            var childFeatures = new List<GeometryFeature>();
                            foreach (var geometry in result.Geometries)
                            {
                                switch (geometry.GeometryType)
                                {
                                    case Models.AdditionalFeatures.AutoMeasure.AutoMeasureGeometryType.Ellipse:
                                        var points = geometry.Points;
                                        // The first four points define the ellipse, but the
                                        // distance is not taken from the ellipse itself; it is the
                                        // first value of the result, if any.
                                        var ellipseFeature = new EllipseFeature(points[0], points[1], points[2], points[3], geoFeature.Creator, geoFeature.XUnit, geoFeature.YUnit);
                                        childFeatures.Add(ellipseFeature);
                                        if (result.Values.Count > 0)
                                        {
                                            distance = result.Values[0].Value;
                                        }
                                        break;
                                    case Models.AdditionalFeatures.AutoMeasure.AutoMeasureGeometryType.Lines:
                                        var values = geometry.Points;
                                        // Only five-point polylines are converted through the
                                        // viewport; other lengths are used as returned. The
                                        // conversion writes back into the result's own points
                                        // array.
                                        if (values.Length == 5)
                                        {
                                            for (int i = 0; i < values.Length; i++)
                                            {
                                                values[i] = geoFeature.HostArea.ViewPort.Convert(values[i]);
                                            }
                                        }
                                        var lineFeature = new TraceLineFeature(values, geoFeature.Creator, geoFeature.XUnit, geoFeature.YUnit);
                                        childFeatures.Add(lineFeature);
                                        // The distance is the total length of the possibly
                                        // converted polyline and overrides any value set by an
                                        // earlier ellipse.
                                        distance = Perimeter(values);
                                        break;
                                }
                            }
                            geoFeature.UpdateChildFeatures(childFeatures);
                        }
                    }
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(distance));
                }
            }
        }
        #endregion

        /// <summary>
        /// True for image-selector mode: one click completes the rectangle, and the root feature is
        /// created with ShowRootFeature off.
        /// </summary>
        private readonly bool _imageSelector;
        /// <summary>
        /// Chosen once in the constructor, so a Rect never switches between the drag and
        /// single-click handlers.
        /// </summary>
        private Func<PointInfo, bool> _onExecute;

        public Rect(ItemMeta meta, IMeasureItem parent = null, bool imageSelector = false)
            : base(meta, parent)
        {
            _onExecute = ROIOnExecute;
            // The mode is on when the factory asks for it or the meta's "IsImageSelector" argument
            // is true, which defaults to false.
            _imageSelector = imageSelector || meta.GetArgValue("IsImageSelector", false);
            if (_imageSelector)
                _onExecute = ImageSelectorOnExecute;
        }

        /// <summary>
        /// Builds a feature that holds only the given values: all four corners at the default
        /// Point, both units Unit.Null, and ShowRootFeature following the mode.
        /// </summary>
        internal override Alsaren.Modules.MeasureModule.Results.MeasuredFeature CreateMeasureFeature(IReadableDictionary<Alsaren.Modules.MeasureModule.Results.ValueBase> values)
        {
            var geoFeature = new RectFeature(default(Point), this, Unit.Null, Unit.Null, !_imageSelector);
            foreach (var value in values)
            {
                geoFeature.Values[value.Key] = value.Value;
            }
            return geoFeature;
        }

        protected override bool OnInitialize(RectFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            // A given feature means the item already has a result and is Finished; null puts it
            // back to Waiting for new input. Always reports success.
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            return _onExecute(args);
        }
        /// <summary>
        /// Drag mode: a click starts the rectangle, moves stretch it, and a second click completes
        /// it. Null args or any state besides Waiting, Running or Finished return false.
        /// </summary>
        private bool ROIOnExecute(PointInfo args)
        {
            if (args != null && (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished))
            {
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.LeftUp:
                            // The current feature is kept only when repeated measuring is allowed,
                            // so the Waiting branch below can reuse it with Edit when the units
                            // match.
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            break;
                        case PointAction.LeftMove:
                        case PointAction.RightDown:
                            return false;
                        default:
                            break;
                    }
                }
                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.LeftUp:
                            // A new feature is made when none exists or the event's axis units
                            // differ from the stored ones; otherwise the existing one is reset to
                            // the click point.
                            if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                            {
                                GeoFeature = new RectFeature(args.LogicPoint, this, args.XUnit, args.YUnit, !_imageSelector);
                            }
                            else
                            {
                                GeoFeature.Edit(args.LogicPoint);
                            }
                            // The host area is taken from every starting click, so the rectangle
                            // belongs to the area that was clicked last.
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                        case PointAction.LeftMove:
                        case PointAction.RightDown:
                            return false;
                        default:
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // While dragging, events from another visual area are refused, so the
                    // rectangle cannot span two areas.
                    if (GeoFeature.HostArea != args.VisualArea)
                        return false;
                    switch (args.Action)
                    {
                        case PointAction.LeftMove:
                            GeoFeature.AdjustPoints(args.LogicPoint);
                            break;
                        case PointAction.LeftUp:
                            GeoFeature.IsCompleted = true;
                            break;
                        default:
                            break;
                    }
                }

                // Recalculation runs after every handled event, including each move during the
                // drag.
                if (GeoFeature != null)
                    Calculator.Calculate();

                // First click: Waiting becomes Running, and IsCompleted is still false, so it
                // stays Running. Second click: IsCompleted was just set in the Running branch, so
                // it moves on to Finished.
                if (args.Action == PointAction.LeftUp)
                {
                    if (State == ItemStates.Waiting || State == ItemStates.Finished)
                    {
                        State = ItemStates.Running;
                    }
                    if (State == ItemStates.Running && GeoFeature != null && GeoFeature.IsCompleted)
                    {
                        State = ItemStates.Finished;
                        // -1 leaves no point of the finished rectangle active.
                        GeoFeature.ActivePointIndex = -1;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Single-click mode: one LeftUp creates the rectangle at the click point and completes it
        /// at once, and it is never Running.
        /// </summary>
        private bool ImageSelectorOnExecute(PointInfo args)
        {
            if (args != null && (State == ItemStates.Waiting || State == ItemStates.Running || State == ItemStates.Finished))
            {
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.LeftUp:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            break;
                        case PointAction.LeftMove:
                        case PointAction.RightDown:
                            return false;
                        default:
                            break;
                    }
                }
                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.LeftUp:
                            {
                                if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                                {
                                    GeoFeature = new RectFeature(args.LogicPoint, this, args.XUnit, args.YUnit, !_imageSelector);
                                }
                                else
                                {
                                    GeoFeature.Edit(args.LogicPoint);
                                }
                                // Set before Calculate so the auto calculators, which need
                                // IsCompleted, run on this same click.
                                GeoFeature.IsCompleted = true;
                                GeoFeature.HostArea = args.VisualArea;
                            }
                            break;
                        case PointAction.LeftMove:
                        case PointAction.RightDown:
                            return false;
                        default:
                            break;
                    }
                }

                if (GeoFeature != null)
                    Calculator.Calculate();

                // Goes straight to Finished once the click has produced a completed feature.
                if (args.Action == PointAction.LeftUp && GeoFeature != null && GeoFeature.IsCompleted)
                {
                    State = ItemStates.Finished;
                    GeoFeature.ActivePointIndex = -1;
                }

                return true;
            }
            return false;
        }

        protected override void OnExecuted(PointInfo args)
        {

        }

        /// <summary>
        /// Undo drops the whole rectangle. The item waits for new input only if it is still the
        /// root's selected item, and goes Idle otherwise.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = (Root.SelectedItem == this) ? ItemStates.Waiting : ItemStates.Idle;
            }
        }

        /// <summary>
        /// Each factory checks the meta's BaseType and throws ArgumentException on null or on a
        /// different type. Creat uses drag mode unless the meta sets IsImageSelector.
        /// </summary>
        internal static Rect Creat(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Rect)
                throw new ArgumentException();

            var rect = new Rect(meta, parent);
            rect.Calculator = new RectCal(rect);
            return rect;
        }

        /// <summary>
        /// Image-selector rectangle whose single click starts an automatic perimeter measurement.
        /// </summary>
        internal static Rect CreateAutoPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.AutoPerimeter)
                throw new ArgumentException();

            var rect = new Rect(meta, parent, true);
            rect.Calculator = new AutoPerimeterCal(rect);
            return rect;
        }

        /// <summary>
        /// Image-selector rectangle whose single click starts an automatic distance measurement.
        /// </summary>
        internal static Rect CreateAutoDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.AutoOBDistance)
                throw new ArgumentException();

            var rect = new Rect(meta, parent, true);
            rect.Calculator = new AutoDistanceCal(rect);
            return rect;
        }

        /// <summary>
        /// 计算折线各段欧式距离之和
        /// </summary>
        private static float Perimeter(IList<Point> points)
        {
            // An empty list or a single point has no segments and gives 0.
            if (points.Count < 2)
                return 0f;
            double perimeter = 0;
            for (int i = 1; i < points.Count; i++)
            {
                // Euclidean length of each segment, added up in double and cast to float at the
                // end.
                perimeter += (points[i] - points[i - 1]).Length;
            }
            return (float)perimeter;
        }
    }
}
