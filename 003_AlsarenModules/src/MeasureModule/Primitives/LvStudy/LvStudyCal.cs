/*
 * Computes the left-ventricle study outputs from six wall and cavity dimensions, using one of two
 * volume formulas. OnCalculate first clears the item's feature values and writes an empty primary
 * value. It then asks TryGetParameters for the systolic and diastolic dimensions; the base version
 * returns false, so nothing more is computed unless a subclass overrides it. The volumes feed SV,
 * SI and EF, and also CO and CI when a heart rate is found; the mass, index, shortening and
 * wall-thickness results use the same dimensions and the exam BSA. Each result is written only to
 * an output whose name matches.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    internal class LvStudyCal<T> : Calculator<T>
            where T : ProtocolItem
    {
        #region Constants

        /// <summary>
        /// Formula names exposed through SupportedFormulars. OnCalculate compares the working
        /// formula only against Cube, so any other value, including null, uses the Teichholz
        /// volumes.
        /// </summary>
        private const string Teichholz = "Teichholz";
        private const string Cube = "Cube";

        #endregion

        #region Properties

        #region Overrides of Calculator

        protected internal override string[] SupportedFormulars
        {
            get
            {
                return new[] { Teichholz, Cube };
            }
        }
        /// <summary>
        /// "LV Study" has no case in the switch in OnCalculate, so it never receives a number
        /// there; the other keys each map to one computed value.
        /// </summary>
        protected internal override string[] SupportedOutputKeys
        {
            get
            {
                return new[] 
                {
                    "LV Study"
                    , "LVEDV", "LVESV", "SV", "EF", "CO", "SI", "CI", "LVIDd Index", "LVd Mass", "LVd Mass Index", "LVd Mass(ASE)"
                    , "LVd Mass Index(ASE)", "LVIDs Index", "LVs Mass", "LVs Mass Index", "LVs Mass(ASE)", "LVs Mass Index(ASE)"
                    , "%FS", "%IVS", "%LVPW", "RWT" 
                };
            }
        }

        #endregion

        #endregion

        #region Constructors

        protected LvStudyCal(T item)
            : base(item)
        { }

        internal LvStudyCal()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Hook that subclasses override to supply the six dimensions. It must return true for
        /// OnCalculate to go past the empty primary value. The base version sets every dimension to
        /// NaN and returns false.
        /// </summary>
        protected virtual bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd, out float lvidd, out float lvpwd)
        {
            ivss = float.NaN;
            lvids = float.NaN;
            lvpws = float.NaN;
            ivsd = float.NaN;
            lvidd = float.NaN;
            lvpwd = float.NaN;
            return false;
        }

        #endregion

        #region EventHandler

        #region Overrides of Calculator

        protected override void OnCalculate()
        {
            // Without a feature there is nowhere to store results, so the calculation is skipped
            // entirely.
            if (RefItem.Feature == null) { return; }
            // Clearing happens before the parameter check. An early return therefore leaves only
            // the empty primary value, not stale numbers from an earlier run.
            RefItem.Feature.Values.Clear();
            this.RefItem.Feature.UpdateValue(this.PrimaryOutput, string.Empty);

            float ivss, lvids, lvpws, ivsd, lvidd, lvpwd;
            if (!this.TryGetParameters(out ivss, out lvids, out lvpws, out ivsd, out lvidd, out lvpwd)) { return; }

            var bsa = ServiceManager.Instance.GetService<IMeasureService>().Settings.GetCurrentExamBSA();
            // This is an exact, case-sensitive comparison. The same choice selects the formula for
            // both EDV and ESV.
            var isCube = string.Equals(this.WorkingFormular, Cube);

            var edv = RoundValue(isCube ? CardiacFormulas.EDV_Cube(lvidd) : CardiacFormulas.EDV_Teichholz(lvidd));
            var esv = RoundValue(isCube ? CardiacFormulas.ESV_Cube(lvids) : CardiacFormulas.ESV_Teichholz(lvids));
            // SV, SI and EF are built from the already rounded EDV and ESV, so rounding carries
            // into every value derived from them.
            var sv = RoundValue(CardiacFormulas.SV(edv, esv));
            var si = RoundValue(CardiacFormulas.SI(sv, bsa));
            var ef = RoundValue(CardiacFormulas.EF(edv, esv));

            // CO and CI stay NaN and are written as NaN unless a heart rate with a real value is
            // found below.
            var co = float.NaN;
            var ci = float.NaN;
            Alsaren.Models.Base.VisualAreas.IVisualArea heartRateHost = null;
            // The heart-rate host is the host area of the first child that is a GeometryFeature
            // and has one. If no child qualifies, null is passed to FindHeartRateValue.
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

            var msFs = RoundValue(CardiacFormulas.PercentFS(lvidd, lvids));
            var msIvs = RoundValue(CardiacFormulas.PercentIVS(ivss, ivsd));
            var msLvpw = RoundValue(CardiacFormulas.PercentLVPW(lvpws, lvpwd));

            var lvDdIndex = RoundValue(CardiacFormulas.LVIDdIndex(lvidd, bsa));
            // The four mass values are rounded with an extra argument of 5. Each mass index is
            // then computed from the rounded mass, not from the raw formula result.
            var lvDMass = RoundValue(CardiacFormulas.LVdMass(ivsd, lvidd, lvpwd), 5);
            var lvDMassIndex = RoundValue(CardiacFormulas.LVdMassIndex(lvDMass, bsa));
            var lvDMassAse = RoundValue(CardiacFormulas.LVdMass_ASE(ivsd, lvidd, lvpwd), 5);
            var lvDMassIndexAse = RoundValue(CardiacFormulas.LVdMassIndex_ASE(lvDMassAse, bsa));

            var lvsIndex = RoundValue(CardiacFormulas.LVIDsIndex(lvids, bsa));
            var lvsMass = RoundValue(CardiacFormulas.LVsMass(ivss, lvids, lvpws), 5);
            var lvsMassIndex = RoundValue(CardiacFormulas.LVsMassIndex(lvsMass, bsa));
            var lvsMassAse = RoundValue(CardiacFormulas.LVsMass_ASE(ivss, lvids, lvpws), 5);
            var lvsMassIndexAse = RoundValue(CardiacFormulas.LVsMassIndex_ASE(lvsMassAse, bsa));

            var rwt = RoundValue(CardiacFormulas.RWT(lvpwd, lvidd));

            // Only configured outputs are written, so a value computed above with no matching
            // output is discarded. Names must match the case labels exactly.
            foreach (var output in this.Outputs)
            {
                switch (output.Name)
                {
                    case "LVEDV":
                        this.RefItem.Feature.UpdateValue(output, edv, Unit.Millilitre, true);
                        break;

                    case "LVESV":
                        this.RefItem.Feature.UpdateValue(output, esv, Unit.Millilitre, true);
                        break;

                    case "SV":
                        this.RefItem.Feature.UpdateValue(output, sv, Unit.Millilitre, true);
                        break;

                    case "EF":
                        this.RefItem.Feature.UpdateValue(output, ef, Unit.Percentage, true);
                        break;

                    case "%FS":
                        this.RefItem.Feature.UpdateValue(output, msFs, Unit.Percentage, true);
                        break;

                    case "%IVS":
                        this.RefItem.Feature.UpdateValue(output, msIvs, Unit.Percentage, true);
                        break;

                    case "%LVPW":
                        this.RefItem.Feature.UpdateValue(output, msLvpw, Unit.Percentage, true);
                        break;

                    case "CO":
                        this.RefItem.Feature.UpdateValue(output, co, Unit.LiterPerMinute, true);
                        break;

                    case "SI":
                        this.RefItem.Feature.UpdateValue(output, si, Unit.MillilitrePerSquareMeter, true);
                        break;

                    case "CI":
                        this.RefItem.Feature.UpdateValue(output, ci, Unit.LiterPerMinuteSquareMeter, true);
                        break;

                    // Every BSA index result, for both dimensions and masses, is stored with
                    // Unit.None rather than a derived unit.
                    case "LVIDd Index":
                        this.RefItem.Feature.UpdateValue(output, lvDdIndex, Unit.None, true);
                        break;

                    case "LVd Mass":
                        this.RefItem.Feature.UpdateValue(output, lvDMass, Unit.Gram, true);
                        break;

                    case "LVd Mass Index":
                        this.RefItem.Feature.UpdateValue(output, lvDMassIndex, Unit.None, true);
                        break;

                    case "LVd Mass(ASE)":
                        this.RefItem.Feature.UpdateValue(output, lvDMassAse, Unit.Gram, true);
                        break;

                    case "LVd Mass Index(ASE)":
                        this.RefItem.Feature.UpdateValue(output, lvDMassIndexAse, Unit.None, true);
                        break;

                    case "LVIDs Index":
                        this.RefItem.Feature.UpdateValue(output, lvsIndex, Unit.None, true);
                        break;

                    case "LVs Mass":
                        this.RefItem.Feature.UpdateValue(output, lvsMass, Unit.Gram, true);
                        break;

                    case "LVs Mass Index":
                        this.RefItem.Feature.UpdateValue(output, lvsMassIndex, Unit.None, true);
                        break;

                    case "LVs Mass(ASE)":
                        this.RefItem.Feature.UpdateValue(output, lvsMassAse, Unit.Gram, true);
                        break;

                    case "LVs Mass Index(ASE)":
                        this.RefItem.Feature.UpdateValue(output, lvsMassIndexAse, Unit.None, true);
                        break;

                    case "RWT":
                        this.RefItem.Feature.UpdateValue(output, rwt, Unit.MillimetrePerMillimetre, true);
                        break;
                }
            }
        }

        #endregion

        #endregion
    }
}
