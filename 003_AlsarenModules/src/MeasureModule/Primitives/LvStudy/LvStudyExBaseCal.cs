/*
 * Base calculator for left-ventricle studies whose volumes, indices and shortening come from
 * overridable hooks instead of wall dimensions. OnCalculate clears the feature values and writes
 * the primary output as a StringValue carrying its name and descriptions. It then gets EDV and ESV
 * from Lvedv and Lvesv and derives SV, SI and EF from them, plus CO and CI when a heart rate is
 * found through the first child geometry's host area. LVIDd Index, LVIDs Index and %FS come
 * straight from their own hooks. Every hook returns NaN unless overridden.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// EVB8.0以前计算公式基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class LvStudyExBaseCal<T> : Calculator<T>
            where T : ProtocolItem
    {
        /// <summary>
        /// OnCalculate also looks up "LVIDd Index", "LVIDs Index" and "%FS", which are not listed
        /// here. Those three are written only if Outputs happens to contain them.
        /// </summary>
        protected internal override string[] SupportedOutputKeys
        {
            get
            {
                return new[] 
                {
                    "LV Study"
                    , "LVEDV", "LVESV", "SV", "EF", "CO", "SI", "CI",
                };
            }
        }

        protected LvStudyExBaseCal(T item)
            : base(item)
        { }

        protected LvStudyExBaseCal()
        { }


        #region EventHandler

        #region Overrides of Calculator

        protected override void OnCalculate()
        {
            if (RefItem.Feature == null) { return; }
            RefItem.Feature.Values.Clear();
            // PrimaryOutput may be null here, and the guard skips the primary value in that case.
            if (this.PrimaryOutput != null)
            {
                this.RefItem.Feature.UpdateValue(this.PrimaryOutput.Name
                    , new StringValue(this.PrimaryOutput.Name)
                        {
                            Description = this.PrimaryOutput.Description,
                            BriefDescription = this.PrimaryOutput.BriefDescription
                        });
            }
            var edv = this.Lvedv();
            var esv = this.Lvesv();
            // SV and EF take the hook results as returned. Rounding of EDV and ESV themselves
            // happens only when they are written below.
            var sv = RoundValue(CardiacFormulas.SV(edv, esv));


            var bsa = ServiceManager.Instance.GetService<IMeasureService>().Settings.GetCurrentExamBSA();
            var si = RoundValue(CardiacFormulas.SI(sv, bsa));
            var ef = RoundValue(CardiacFormulas.EF(edv, esv));

            var co = float.NaN;
            var ci = float.NaN;
            Alsaren.Models.Base.VisualAreas.IVisualArea heartRateHost = null;
            // As in LvStudyCal, the first child GeometryFeature that has a host area decides where
            // the heart rate is looked up. If there is none, null is passed.
            foreach (var item in this.RefItem.Feature.ChildFeatures)
            {
                var geoFeature = item.Value as GeometryFeature;
                if (geoFeature != null && geoFeature.HostArea != null)
                {
                    heartRateHost = geoFeature.HostArea;
                    break;
                }
            }

            var heartRateValue = ValueReferenceProcessor.FindHeartRateValue(this.RefItem, heartRateHost);
            if (heartRateValue != null && !float.IsNaN(heartRateValue.Value))
            {
                co = RoundValue(CardiacFormulas.CO(sv, heartRateValue.Value));
                ci = RoundValue(CardiacFormulas.CI(sv, bsa, heartRateValue.Value));
            }

            var lvDdIndex = this.LVIDdIndex();
            var lvsIndex = this.LVIDsIndex();
            var msFs = this.Fs();


            // TryGetItem returns null for an output that is not configured, so each block writes
            // only outputs that exist. The write order has no effect on the results.
            var o = this.Outputs.TryGetItem("LVEDV");
            if (o != null)
            {
                // RoundValue is applied again at write time, including to SV, SI, EF, CO and CI,
                // which were already rounded when computed.
                this.RefItem.Feature.UpdateValue(o, RoundValue(edv), Unit.Millilitre, true);
            }
            o = this.Outputs.TryGetItem("LVESV");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(esv), Unit.Millilitre, true);
            }
            o = this.Outputs.TryGetItem("SV");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(sv), Unit.Millilitre, true);
            }
            o = this.Outputs.TryGetItem("EF");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(ef), Unit.Percentage, true);
            }

            o = this.Outputs.TryGetItem("CO");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(co), Unit.LiterPerMinute, true);
            }
            o = this.Outputs.TryGetItem("SI");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(si), Unit.MillilitrePerSquareMeter, true);
            }
            o = this.Outputs.TryGetItem("CI");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(ci), Unit.LiterPerMinuteSquareMeter, true);
            }

            o = this.Outputs.TryGetItem("LVIDd Index");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(lvDdIndex), Unit.None, true);
            }

            o = this.Outputs.TryGetItem("LVIDs Index");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(lvsIndex), Unit.None, true);
            }

            o = this.Outputs.TryGetItem("%FS");
            if (o != null)
            {
                this.RefItem.Feature.UpdateValue(o, RoundValue(msFs), Unit.Percentage, true);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The default hooks return NaN. A subclass overrides only the hooks it can compute, and
        /// the outputs fed by the rest are written as NaN.
        /// </summary>
        protected virtual float Lvedv()
        {
            return float.NaN;
        }

        protected virtual float Lvesv()
        {
            return float.NaN;
        }

        protected virtual float LVIDdIndex()
        {
            return float.NaN;
        }
        protected virtual float LVIDsIndex()
        {
            return float.NaN;
        }
        protected virtual float Fs()
        {
            return float.NaN;
        }
    }
}
