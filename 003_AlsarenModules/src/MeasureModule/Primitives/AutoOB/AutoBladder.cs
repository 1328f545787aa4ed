/*
 * Measures bladder volume from two image selections. Each of two rectangle child items marks an
 * image, and an automatic bladder function finds straight lines in that image. The line lengths
 * are stored on the rectangle's feature: L for the first rectangle, W and H for the second. The
 * calculator works on whichever rectangle is current, updating its child line features and values.
 * Once both rectangles are finished, it combines L, W and H with a coefficient into a volume on
 * the parent's feature. The constructor builds both children and reads the coefficient before
 * Create attaches the calculator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
    internal class AutoBladder : ProtocolItem
    {
        /// <summary>
        /// Keys into meta.ChildItems for the two rectangle children; the constructor indexes them
        /// directly, so metadata lacking either key makes construction throw.
        /// </summary>
        internal static readonly string Image1Key = "Image1";
        internal static readonly string Image2Key = "Image2";

        /// <summary>
        /// Value keys shared by the child features and the volume step: L comes from the first
        /// image, W and H from the second.
        /// </summary>
        public static readonly string LineLKey = "L";
        public static readonly string LineWKey = "W";
        public static readonly string LineHKey = "H";

        public Rect Image1 { get; private set; }
        public Rect Image2 { get; private set; }

        /// <summary>
        /// Stays 0 unless the metadata supplies a parsable coefficient; the volume step uses it
        /// only when it is greater than 0 and otherwise falls back to the default formula
        /// coefficient.
        /// </summary>
        public double Coefficient { get; private set; }

        public AutoBladder(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // The selector flag is added to the child metadata before CreateItem, so each
            // rectangle is created with it.
            meta.ChildItems[Image1Key].Args.Add(new MeasureParam("IsImageSelector", "true", DefinitionPriorityEnum.Root));
            meta.ChildItems[Image2Key].Args.Add(new MeasureParam("IsImageSelector", "true", DefinitionPriorityEnum.Root));

            Image1 = meta.ChildItems[Image1Key].CreateItem(this) as Rect;
            Image2 = meta.ChildItems[Image2Key].CreateItem(this) as Rect;

            ChildItems.Add(Image1);
            ChildItems.Add(Image2);

            // Parsing uses the invariant culture, so "1.5" reads as 1.5 in any locale; a missing
            // or unparsable value leaves Coefficient at 0.
            if (meta.Args.ContainsKey(MeasureParam.CoefficientKey))
            {
                double coefficient = 0;
                if (double.TryParse(meta.Args[MeasureParam.CoefficientKey].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out coefficient))
                {
                    Coefficient = coefficient;
                }
            }
        }

        /// <summary>
        /// Rejects null metadata or metadata of another base type with ArgumentException before
        /// construction, then attaches the calculator that fills L, W, H and Volume.
        /// </summary>
        internal static AutoBladder Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.AutoBladder)
            {
                throw new ArgumentException();
            }
            AutoBladder rslt = new AutoBladder(meta, parent);
            rslt.Calculator = new AutoBladderCal(rslt);
            return rslt;
        }
        sealed internal class AutoBladderCal : Calculator<AutoBladder>
        {
            public AutoBladderCal(AutoBladder item) : base(item) { }
            public AutoBladderCal() { }
            protected internal override string[] SupportedOutputKeys => new[] { "Volume" };

            protected override void OnCalculate()
            {
                if (RefItem != null)
                {
                    float volumeValue = float.NaN;
                    // Only the current child rectangle is measured. A finished rectangle keeps its
                    // earlier lines and values, and a rectangle whose geometry is not yet complete
                    // is skipped, leaving only the volume step below.
                    var rect = RefItem.CurrentChildItem as Rect;
                    if (rect != null && rect.GeoFeature != null && rect.GeoFeature.IsCompleted && rect.State != ItemStates.Finished)
                    {
                        var feature = rect.GeoFeature;

                        if (feature.HostArea != null && feature.HostArea.OriginalVisual != null)
                        {
                            var bladderFunction = feature.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoBladderFunction") as AutoBladderFunction;
                            if (bladderFunction != null)
                            {
                                var area = feature.HostArea.ViewPort.ImageBoundary;
                                // The detection placement spans the whole image boundary, given by
                                // its top-left and bottom-right corners, not the rectangle itself.
                                var placement = new AutoMeasurePlacement(feature.HostArea, RecordParams.FreehandROISixPtPoint, new[] { area.TopLeft, area.BottomRight });

                                var result = bladderFunction.Calculate(placement);
                                // With no usable detection result, the parent volume is written as
                                // NaN and the method returns before the rectangle's child features
                                // or values change.
                                if (result == null || result.Values == null || result.Geometries == null)
                                {
                                    if (RefItem.Feature != null)
                                    {
                                        RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(volumeValue), Infrastructure.Enums.Unit.MilliM, true);
                                    }
                                    return;
                                }

                                var lengths = new List<float>();
                                var geometryFeatures = new List<Results.GeometryFeature>();
                                foreach (var geometry in result.Geometries)
                                {
                                    try
                                    {
                                        var geoType = geometry.GeometryType;
                                        switch (geoType)
                                        {
                                            case AutoMeasureGeometryType.StraightLine:
                                                var key = "";
                                                // Lines are keyed by rectangle and order: the first
                                                // line of Image1 is L, the first of Image2 is W and
                                                // its second is H. Further lines in Image1 are
                                                // dropped, while further lines in Image2 are kept as
                                                // child features with an empty key but never become
                                                // values. For example, lines of 40 and 25 in Image2
                                                // give W=40 and H=25.
                                                if (rect == RefItem.Image1 && lengths.Count == 0)
                                                {
                                                    key = LineLKey;
                                                }
                                                else if (rect == RefItem.Image2 && lengths.Count == 0)
                                                {
                                                    key = LineWKey;
                                                }
                                                else if (rect == RefItem.Image2 && lengths.Count == 1)
                                                {
                                                    key = LineHKey;
                                                }

                                                if ((rect == RefItem.Image1 && lengths.Count == 0) || rect == RefItem.Image2)
                                                {
                                                    var lineFeature = new StraightLineFeature(geometry.Points[0], geometry.Points[1], feature.Creator, feature.XUnit, feature.YUnit, key);
                                                    geometryFeatures.Add(lineFeature);
                                                    // Only lines that were added contribute a length, so
                                                    // lengths[0] and lengths[1] line up with the keys
                                                    // chosen above.
                                                    lengths.Add((float)lineFeature.Length);
                                                }
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A malformed geometry is logged and skipped; the
                                        // remaining geometries are still processed.
                                        Logger.ForceWriteLine("Faild create geometry.ex:{0}", ex);
                                    }
                                }
                                // The collected line features are passed on even when the list is
                                // empty, and in that case no L, W or H value is updated.
                                feature.UpdateChildFeatures(geometryFeatures);
                                if (lengths.Count >= 1)
                                {
                                    if (rect == RefItem.Image1)
                                    {
                                        feature.UpdateValue(LineLKey, LineLKey, lengths[0], feature.XUnit);
                                    }
                                    else
                                    {
                                        feature.UpdateValue(LineWKey, LineWKey, lengths[0], feature.XUnit);
                                        if (lengths.Count >= 2)
                                        {
                                            feature.UpdateValue(LineHKey, LineHKey, lengths[1], feature.XUnit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The volume needs both rectangles finished with features; otherwise
                    // volumeValue stays NaN and NaN is written as the volume.
                    if (RefItem.Image1.State == ItemStates.Finished && RefItem.Image1.Feature != null &&
                        RefItem.Image2.State == ItemStates.Finished && RefItem.Image2.Feature != null)
                    {
                        try
                        {
                            // A missing key or a value that is not a FloatValue throws here, and
                            // the catch turns that into a NaN volume.
                            float L = (RefItem.Image1.Feature.Values[LineLKey] as FloatValue).Value;
                            float W = (RefItem.Image2.Feature.Values[LineWKey] as FloatValue).Value;
                            float H = (RefItem.Image2.Feature.Values[LineHKey] as FloatValue).Value;
                            var coefficient = GeneralFormulas.VolumeCofficient;
                            if (RefItem != null && RefItem.Coefficient > 0)
                            {
                                coefficient = RefItem.Coefficient;
                            }
                            volumeValue = RoundValue(GeneralFormulas.Volume(L, W, H, coefficient), GetResultDigits(PrimaryOutput));
                        }
                        catch (Exception)
                        {
                            volumeValue = float.NaN;
                        }
                    }
                    if (RefItem.Feature != null)
                    {
                        // The volume is written in MilliM units to the parent's feature on every
                        // path that reaches this point.
                        RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(volumeValue), Infrastructure.Enums.Unit.MilliM, true);
                    }
                }
            }
        }
    }
}
