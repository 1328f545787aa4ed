/*
 * Encodes a tissue viewport's geometry, with no placed points, for the native OB computation. It
 * decodes the double-array result through the base ParserData, mapping points back with the
 * viewport. The protected constructor lets subclasses such as AutoBladderFunction and
 * AutoEFFunction share this behaviour under their own names.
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
    public class AutoOBFunction : AutoMeasureFunctionBase<AutoMeasurePlacement>
    {
        public const string Id = "AutoOBFunction";

        public AutoOBFunction(IVisual visual)
            : base(visual, Id)
        {
        }

        protected AutoOBFunction(IVisual visual, string name)
            : base(visual, name)
        {

        }

        /// <summary>
        /// Only a host area with a TissueViewPort is needed. Placement points are ignored, and roi
        /// stays Rect.Empty.
        /// </summary>
        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool ret = false;
            nativePlacement = null;
            roi = Rect.Empty;
            try
            {
                if (placement != null && placement.HostArea != null)
                {
                    TissueViewPort tissueViewPort = placement.HostArea.ViewPort as TissueViewPort;
                    if (tissueViewPort != null)
                    {
                        // Layout: [0] viewport height, [1] 0, [2] physical width, [3] the convex
                        // ZeroRadius divided by 100, [4..5] the ConvertBack of (0, -ZeroRadius).
                        // Non-convex coordinates send zeros in [3..5].
                        nativePlacement = new double[6];
                        nativePlacement[0] = GetViewportHeightInMeter(tissueViewPort);
                        nativePlacement[1] = 0;
                        nativePlacement[2] = tissueViewPort.Physical.Width;
                        ConvexTissuePhysicalCoordinate convexPhysicalCoordinate = tissueViewPort.Physical as ConvexTissuePhysicalCoordinate;
                        if (convexPhysicalCoordinate != null)
                        {
                            nativePlacement[3] = convexPhysicalCoordinate.ZeroRadius / 100;
                            Point p1,p2;
                            // (0, -ZeroRadius) is mapped with ConvertBack before being sent, the
                            // same mapping the other functions apply to placement points.
                            p1 = new Point(0, -convexPhysicalCoordinate.ZeroRadius);
                            p2 = tissueViewPort.ConvertBack(p1);
                            nativePlacement[4] = p2.X;
                            nativePlacement[5] = p2.Y;
                        }
                        else
                        {
                            nativePlacement[3] = 0;
                            nativePlacement[4] = 0;
                            nativePlacement[5] = 0;
                        }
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

        protected override AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort)
        {
            double[] natives = nativeResults as double[];
            // A non-double[] or empty result returns null. Otherwise ParserData returns an empty
            // result rather than null if decoding throws.
            if (natives != null && natives.Length > 0)
            {
                return ParserData(natives, viewPort);
            }
            return null;
        }
    }
}
