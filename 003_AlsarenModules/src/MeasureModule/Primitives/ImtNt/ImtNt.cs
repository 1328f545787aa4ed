/*
 * Defines measurement items for IMT and NT, plus an automatic IMT rectangle whose calculator hands
 * the measurement to a tool found on the image's visual. IMT and NT are multi-method containers
 * that only check their meta's base type. AutoIMT takes its IMT type from its IMT parent's meta
 * when it has one, and Create picks a single-sided or bilateral calculator from the base type. On
 * calculation the calculator clears earlier values and runs the tool over the rectangle's two
 * corners. It then attaches the traced geometries as child features and copies each same-named
 * result value into an output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using System.Globalization;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
namespace Alsaren.Modules.MeasureModule.Primitives.ImtNt
{
    internal class IMT : MultiMethodItem
    {
        internal IMT(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // The same check appears in Create, so a null or non-IMT meta throws ArgumentException
            // on either construction path.
            if (meta == null || meta.BaseType != MeasureTypes.IMT)
            {
                throw new System.ArgumentException();
            }
        }

        public static IMT Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.IMT)
            {
                throw new System.ArgumentException();
            }

            return new IMT(meta, parent);
        }

    }
    class AutoIMT : Rect
    {
        public IMTType ImtType { get; private set; }

        public AutoIMT(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent, false) 
        {
            // The IMT type is read from the parent's meta when the parent is an IMT, so every
            // AutoIMT under one IMT shares that setting; otherwise the item's own meta is used.
            var parentItemMeta = meta;
            if (parent is IMT)
            {
                parentItemMeta = parent.Meta;
            }

            string stype;
            IMTType ttype;
            // A missing, empty or unparsable value falls back to Ant. Parsing ignores case, so
            // "ANT" and "ant" both give IMTType.Ant.
            if (!parentItemMeta.TryGetArgValue(MeasureParam.IMTTypeKey, out stype) || string.IsNullOrEmpty(stype) || !Enum.TryParse(stype, true, out ttype))
            {
                ttype = IMTType.Ant;
            }
            ImtType = ttype;
        }

        internal static AutoIMT Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || (meta.BaseType != MeasureTypes.AutoIMT && meta.BaseType != MeasureTypes.AutoIMTBilateral))
            {
                throw new System.ArgumentException();
            }

            var t = new AutoIMT(meta,parent);
            
            // A single-sided calculator is always set first and then replaced for AutoIMTBilateral
            // metas, so the item ends with one calculator matching its base type.
            t.Calculator = new AutoIMTCal(t);

            if (meta.BaseType == MeasureTypes.AutoIMTBilateral)
            {
                t.Calculator = new AutoIMTCalBilateral(t);
            }
            return t;
        }

        internal class AutoIMTCal : Calculator<AutoIMT>
        {
            /// <summary>
            /// These keys form the supported output set. OnCalculate fills an output only when a
            /// tool result value has exactly the same Name as that output.
            /// </summary>
            internal static readonly string IMTKey = "IMT";
            internal static readonly string MaxKey = "Max";
            internal static readonly string MinKey = "Min";
            internal static readonly string AverageKey = "Average";
            internal static readonly string SDKey = "SD";
            internal static readonly string SuccessfulPointsKey = "Successful Points";

            public AutoIMTCal(AutoIMT item)
                : base(item)
            {

            }

            public AutoIMTCal()
            {

            }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { IMTKey, MaxKey, MinKey, AverageKey, SDKey, SuccessfulPointsKey };
                }
            }

            /// <summary>
            /// Returns without a reference item or geometry. Otherwise it wipes previous values
            /// first, so a skipped or failed run leaves the primary output empty instead of keeping
            /// old results.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem == null || RefItem.GeoFeature == null)
                {
                    return;
                }

                RefItem.Feature.Values.Clear();
                RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);

                var feature = RefItem.GeoFeature;
                // Needs a completed rectangle on an area with an original visual. The tool is
                // looked up by name among that visual's supported functions, and nothing more
                // happens if it is absent.
                if (feature.IsCompleted && feature.HostArea != null && feature.HostArea.OriginalVisual != null)
                {
                    var visual = feature.HostArea.OriginalVisual;
                    var autoIMTTool =
                        visual.SupportedFunctions.TryGetItem("AutoIMTFunction") as AutoIMTFunction;
                    if (autoIMTTool != null)
                    {
                        var type = RefItem.ImtType;
                        AutoMeasureResult result = null;
                        // An Invalid type skips the tool call, which leaves result null, so the
                        // method returns with the values already cleared.
                        if (type != IMTType.Invalid)
                        {
                            // The rectangle's top-left and bottom-right corners are passed as the
                            // region to measure.
                            var placement = new AutoIMTPlacement(feature.HostArea, (RecordParams)3040, type, new[] { feature.TopLeft, feature.BottomRight });
                            result = autoIMTTool.Calculate(placement);
                        }

                        if (result == null)
                            return;

                        var geoes = new List<GeometryFeature>();
                        // Each returned geometry becomes a manual trace feature with the
                        // rectangle's creator and axis units. The whole list then replaces the
                        // rectangle's child features.
                        foreach (var geo in result.Geometries)
                        {
                            geoes.Add(new ManualTraceFeature(geo.Points, feature.Creator, feature.XUnit, feature.YUnit));
                        }

                        feature.UpdateChildFeatures(geoes);

                        // An output with no same-named result value is left empty. Matched values
                        // are rounded before they are stored, together with their unit.
                        foreach (var outputItem in Outputs)
                        {
                            var formula =
                                result.Values.FirstOrDefault(x => x.Name == outputItem.Name);
                            if (formula != null)
                            {
                                RefItem.Feature.UpdateValue(outputItem, RoundValue(formula.Value), formula.Unit, true);
                            }
                        }
                    }
                }


            }
        }

        internal sealed class AutoIMTCalBilateral : AutoIMT.AutoIMTCal
        {
            private string[] _supportedOutputKeys;

            public AutoIMTCalBilateral(AutoIMT item)
                : base(item)
            {

            }

            public AutoIMTCalBilateral()
            {

            }

            /// <summary>
            /// Builds the bilateral key list: IMT first, then the five statistics prefixed with
            /// each side. This gives 11 keys, from "Post.Max" to "Ant.Successful Points".
            /// </summary>
            private static string[] CreateSupportedOutputs()
            {
                var types = new List<string>()
                                {
                                    "Post",
                                    "Ant",
                                };
                var tempres = new List<string>()
                                {
                                    IMTKey
                                };

                foreach (var type in types)
                {
                    tempres.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type, MaxKey));
                    tempres.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type, MinKey));
                    tempres.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type, AverageKey));
                    tempres.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type, SDKey));
                    tempres.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type, SuccessfulPointsKey));
                }

                return tempres.ToArray();
            }

            protected internal override string[] SupportedOutputKeys
            {
                // The list is built on first access and cached in the field for later calls.
                get { return _supportedOutputKeys ?? (_supportedOutputKeys = CreateSupportedOutputs()); }
            }
        }


    }
    public class NT : MultiMethodItem
    {
        internal NT(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // Mirrors IMT for NT metas. The constructor and Create both reject a null meta or one
            // whose base type is not NT.
            if (meta == null || meta.BaseType != MeasureTypes.NT)
            {
                throw new System.ArgumentException();
            }
        }

        public static NT Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.NT)
            {
                throw new System.ArgumentException();
            }

            return new NT(meta, parent);
        }
    }
}
