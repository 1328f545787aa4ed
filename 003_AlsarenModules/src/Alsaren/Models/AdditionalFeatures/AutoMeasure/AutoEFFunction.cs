/*
 * Encodes a two-point placement on a tissue viewport for the native EF computation. Result parsing
 * is inherited from the double-array handling in AutoOBFunction. It differs from the OB encoding
 * in two ways: it needs two placement points, and it appends them, converted with ConvertBack,
 * after the geometry fields.
 */
using System;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public class AutoEFFunction:AutoOBFunction
    {
        public const string Id = "AutoEFFunction";

        public AutoEFFunction(IVisual visual)
            : base(visual, Id)
        {
        }

        /// <summary>
        /// Returns false with a null array when the placement, its host area or its two points are
        /// missing, or when the viewport is not a TissueViewPort. roi is never set here, so
        /// ParseResult receives Rect.Empty.
        /// </summary>
        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool ret = false;
            nativePlacement = null;
            roi = Rect.Empty;
            try
            {
                if (placement != null && placement.HostArea != null && placement.Points.Count>=2)
                {
                    TissueViewPort tissueViewPort = placement.HostArea.ViewPort as TissueViewPort;
                    if (tissueViewPort != null)
                    {
                        Point p1 = tissueViewPort.ConvertBack(placement.Points[0]);
                        Point p2 = tissueViewPort.ConvertBack(placement.Points[1]);
                        // Layout: [0] viewport height, [1] physical width, [2..4] convex radius
                        // and converted origin (zeros otherwise), [5] the constant 2, [6..9] the
                        // two converted points. The order differs from AutoOBFunction, where the
                        // width sits at [2].
                        nativePlacement = new double[10];
                        nativePlacement[0] = GetViewportHeightInMeter(tissueViewPort);
                        nativePlacement[1] = tissueViewPort.Physical.Width;
                        ConvexTissuePhysicalCoordinate convexPhysicalCoordinate = tissueViewPort.Physical as ConvexTissuePhysicalCoordinate;
                        if (convexPhysicalCoordinate != null)
                        {
                            nativePlacement[2] = convexPhysicalCoordinate.ZeroRadius / 100;
                            Point p;
                            // ConvertBack of (0, -ZeroRadius) gives the values sent in [3] and
                            // [4], in the same space as the converted placement points.
                            p = new Point(0, -convexPhysicalCoordinate.ZeroRadius);
                            p = tissueViewPort.ConvertBack(p);
                            nativePlacement[3] = p.X;
                            nativePlacement[4] = p.Y;
                        }
                        else
                        {
                            nativePlacement[2] = 0;
                            nativePlacement[3] = 0;
                            nativePlacement[4] = 0;
                        }
                        nativePlacement[5] = 2;
                        nativePlacement[6] = p1.X;
                        nativePlacement[7] = p1.Y;
                        nativePlacement[8] = p2.X;
                        nativePlacement[9] = p2.Y;
                        ret = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);
                ret = false;
                nativePlacement = null;
            }
            return ret;
        }
    }
}
