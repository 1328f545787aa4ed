/*
 * Builds a protocol item from a diameter line and a semi-manual trace, both created from child
 * metadata, and derives SV, SI, CO and CI from them. SVCal converts the line length to centimetres
 * and takes the trace's auto-measured VTI value. It combines these with the exam BSA from the
 * measure service settings and a heart rate located through ValueReferenceProcessor. Pointer input
 * is forwarded to the current child, so this item itself only calculates.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// SV and CO(reference to <see cref="CardiacFormulas.CO"/>) measurement
    /// </summary>
    public class SV : ProtocolItem
    {
        internal static readonly string ItemDiamKey = "SV Diam";
        internal static readonly string ItemTraceKey = "TA";
        public StraightLine Diam { get; private set; }
        public SemiManualTrace TA { get; private set; }

        protected SV(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // Both children are created from the metadata entries under the two keys above and
            // added in this order, diameter first.
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TA = meta.ChildItems[ItemTraceKey].CreateItem(this) as SemiManualTrace;
            ChildItems.Add(Diam);
            ChildItems.Add(TA);

        }

        internal static SV Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Sv)
            {
                throw new ArgumentException();
            }
            SV sv = new SV(meta, parent);
            sv.Calculator = new SVCal(sv);
            return sv;
        }

        protected override bool OnExecute(PointInfo args)
        {
            // The item takes no input itself; with no current child the event is reported as
            // unhandled.
            return CurrentChildItem != null && CurrentChildItem.Execute(args);
        }

        internal class SVCal : Calculator<SV>
        {
            public SVCal(SV item)
                : base(item)
            {

            }

            public SVCal()
            {

            }

            protected override void OnCalculate()
            {

                if (RefItem.Feature == null)
                {
                    return;
                }

                float vti;

                DopplerTraceFeature tafeat = RefItem.TA.Feature as DopplerTraceFeature;
                StraightLineFeature diam = RefItem.Diam.GeoFeature;

                RefItem.Feature.Values.Clear();

                // The diameter length is converted from the line's X unit to centimetres into vti;
                // a missing line, a missing trace feature or a failed conversion leaves only a NaN
                // primary output.
                if (diam == null || tafeat == null || (!((float)diam.Length).TryConvertUnit(diam.XUnit, Unit.CentiMeter, out vti)))
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.MeterPerSecond);  // use m/s for now.
                    return;
                }


                // VTI comes from the trace's automatic measurements; without it SV and every value
                // derived from it stay NaN.
                var vs = tafeat.AutoMeasureValues.TryGetItem("VTI");

                FloatValue hr = ValueReferenceProcessor.FindHeartRateValue(RefItem, diam.HostArea);
                float sv = float.NaN, co = float.NaN, si = float.NaN, ci = float.NaN, bsa = float.NaN;

                IMeasureService meanSevice = ServiceManager.Instance.GetService<IMeasureService>();

                if (meanSevice != null)
                {
                    // BSA stays NaN when the service is unavailable, which leaves SI and CI as
                    // NaN.
                    bsa = meanSevice.Settings.GetCurrentExamBSA();
                }
                if (!float.IsNaN(vti) && vs != null && !float.IsNaN(vs.Value))
                {
                    sv = GeneralFormulas.SV_Diam(vti, vs.Value);

                    if (!float.IsNaN(bsa))
                    {
                        si = CardiacFormulas.SI(sv, bsa);
                    }
                }
                // CO needs SV and a heart rate that is not NaN, and CI needs BSA as well; for
                // example, a valid VTI with no heart-rate value gives SV (and SI when BSA is
                // known) while CO and CI stay NaN.
                if (hr != null && !float.IsNaN(hr.Value) && !float.IsNaN(sv))
                {
                    co = CardiacFormulas.CO(sv, hr.Value);
                    if (!float.IsNaN(bsa))
                    {
                        ci = CardiacFormulas.CI(sv, bsa, hr.Value);
                    }

                }

                // SV and SI are always written, possibly as NaN, while CO and CI are written only
                // when computed, so after the Clear above those two outputs are absent rather than
                // NaN.
                foreach (OutputItem output in Outputs)
                {
                    if (string.Equals(output.Name, "SV"))
                    {
                        RefItem.Feature.UpdateValue(output, this.RoundValue(sv), Unit.MilliLiter);
                    }
                    else if (string.Equals(output.Name, "CO") && !float.IsNaN(co))
                    {

                        RefItem.Feature.UpdateValue(output, this.RoundValue(co), Unit.LiterPerMin);
                    }
                    else if (string.Equals(output.Name, "SI"))
                    {
                        RefItem.Feature.UpdateValue(output, this.RoundValue(si), Unit.MilliLiterPerMSquare);
                    }
                    else if (string.Equals(output.Name, "CI") && !float.IsNaN(ci))
                    {
                        RefItem.Feature.UpdateValue(output, this.RoundValue(ci), Unit.LiterPerMinPerMSquare);
                    }
                }
                return;
            }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "SV", "SI", "CO", "CI" };
                }
            }
        }
    }
}
