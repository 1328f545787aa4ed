/*
 * Rectangle-based measurement item whose value comes from an automatic function run on the image
 * under the drawn rectangle. Create checks the meta and attaches AutoNTCal. Each calculation
 * passes the rectangle corners to the visual's "AutoNTFunction" and replaces the feature's
 * children with traced outlines from the returned geometries. It then stores the returned
 * "Distance" in millimeters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.ImtNt {
    internal class AutoNT:Rect {
        public AutoNT(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) 
        {
        }
        /// <summary>
        /// Throws ArgumentException for a null meta or for one whose BaseType is not AutoNT.
        /// </summary>
        internal static AutoNT Create(ItemMeta meta, IMeasureItem parent) {
            if(meta == null||meta.BaseType!=MeasureTypes.AutoNT) {
                throw new ArgumentException();
            }
            var item = new AutoNT(meta, parent);
            item.Calculator = new AutoNTCal(item);

            return item;
        }    
        internal sealed class AutoNTCal : Calculator<AutoNT> {
            public AutoNTCal(AutoNT item)
                : base(item) {
            }
            public AutoNTCal() {

            }

            protected override void OnCalculate() {
                if (RefItem != null && RefItem.GeoFeature != null) {
                    var feature = RefItem.GeoFeature;
                    // Stays NaN when the feature is not completed, lacks a host area or original
                    // visual, has no function available, or gets a result without a "Distance"
                    // entry. That NaN is still written below.
                    var value = double.NaN;
                    if (feature.IsCompleted && feature.HostArea != null && feature.HostArea.OriginalVisual != null) {
                        var function = feature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoNTFunction") as AutoNTFunction;
                        if (function != null) {
                            var placement = new AutoMeasurePlacement(feature.HostArea, RecordParams.AutoNT, feature.TopLeft, feature.BottomRight);
                            var result = function.Calculate(placement);
                            // A null result leaves both the child features and the stored value
                            // untouched, unlike the other failure cases, which write NaN.
                            if (result == null) {
                                return;
                            }
                            var children = new List<GeometryFeature>();                         
                            foreach(var geometry in result.Geometries) {
                                children.Add(new ManualTraceFeature(geometry.Points,feature.Creator, feature.XUnit, feature.YUnit));
                            }
                            // Each returned geometry becomes a ManualTraceFeature carrying the
                            // parent feature's creator and axis units, and these replace the
                            // previous children.
                            feature.UpdateChildFeatures(children);
                            var sizeInfo = result.Values.FirstOrDefault(x => x.Name == "Distance");
                            if (sizeInfo != null) {
                                value = sizeInfo.Value;
                            }
                        }
                    }

                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(value), Unit.millimeter);
                }
            }

            /// <summary>
            /// The only output key this calculator declares.
            /// </summary>
            protected internal override string[] SupportedOutputKeys {
                get {
                    return new string[] { "Distance" };
                }
            }
        }
    }    
}
