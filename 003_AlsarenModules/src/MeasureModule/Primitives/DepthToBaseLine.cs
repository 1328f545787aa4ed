/*
 * Measures the signed distance from a depth point to a base line. The item owns a Ray child and a
 * Location child built from its meta. Its calculator rotates the depth point about the ray's point
 * until the ray lies along the x axis, then reports the y offset in pixels. Leaving the item
 * before the depth point exists deletes its unfinished top-level feature and undoes every step.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class DepthToBaseLine : ProtocolItem
    {
        internal DepthToBaseLine(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            this.SupportRetain = false;
            // Children come from the meta entries keyed Baseline and Depth; the as casts yield
            // null when a created item is of another type.
            BaseLine = meta.ChildItems["Baseline"].CreateItem(this) as Ray;
            Depth = meta.ChildItems["Depth"].CreateItem(this) as Location;

            this.ChildItems.Add(BaseLine);
            this.ChildItems.Add(Depth);
        }

        public Ray BaseLine { get; private set; }
        public Location Depth { get; private set; }

        internal static DepthToBaseLine CreateDepthToBaseLine(ItemMeta meta, IMeasureItem parent)
        {
            // Only a meta whose base type is DepthToBaseLine is accepted; anything else, including
            // null, throws ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.DepthToBaseLine)
                throw new ArgumentException();
            DepthToBaseLine item = new DepthToBaseLine(meta, parent);
            item.Calculator = new DistanceToRayCal(item);

            return item;
        }

        protected internal override void OnDeActivate()
        {
            if (State != ItemStates.Finished && Depth.GeoFeature == null && Feature != null && Feature.Parent == null)
            {
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }

            base.OnDeActivate();
        }

        internal class DistanceToRayCal : Calculator<DepthToBaseLine>
        {
            #region Overrides

            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Distance" }; }
            }

            #endregion


            public DistanceToRayCal(DepthToBaseLine item)
                : base(item)
            {
            }

            public DistanceToRayCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    double distance = double.NaN;
                    if (RefItem.Depth.GeoFeature != null && RefItem.BaseLine.GeoFeature != null)
                    {
                        var pt = RefItem.Depth.GeoFeature.Point;
                        var pt1 = RefItem.BaseLine.GeoFeature.Point;
                        var angle = RefItem.BaseLine.GeoFeature.Angle;
                        Matrix matrix = new Matrix();
                        // With a baseline angle of 0 the rotation does nothing, so a depth point
                        // (5,3) measured against a baseline point (0,0) gives 3; IsReverse flips
                        // the direction of rotation.
                        matrix.RotateAt((RefItem.BaseLine.GeoFeature.IsReverse ? 1 : -1) * angle, pt1.X, pt1.Y);
                        distance = matrix.Transform(pt).Y - pt1.Y;
                    }

                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(distance), Unit.Pixel, true);
                }
            }
        }
    }
}
