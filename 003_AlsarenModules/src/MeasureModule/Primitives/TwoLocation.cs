/*
 * A measurement item made of two Location children, taken from the metadata's child entries and
 * exposed as parameters A and B. Each factory checks the metadata's base type and then attaches a
 * calculator. The nested calculators read each location's point Y value, round it, pass both to a
 * formula and write the rounded result into the item's feature as the primary output. When both
 * children are velocity locations, finishing re-selects the current item through the measure
 * service. Deactivating such a pair before both points exist deletes its top-level feature and
 * undoes every step.
 */
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using System;


namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class TwoLocation : ProtocolItem, IParameterAb
    {
        #region Sub-Class

        /// <summary>
        /// Resistivity index calculator, reporting under the "RI" key with an undefined unit.
        /// </summary>
        internal class ResistivityIndexCal : Calculator<TwoLocation>
        {
            internal static readonly string ResistivityIndexKey = "RI";            
            protected internal override string[] SupportedOutputKeys { get { return new string[] { ResistivityIndexKey }; } }
            public ResistivityIndexCal(TwoLocation twoStuff) : base(twoStuff) { }
            internal ResistivityIndexCal() { }

            protected override void OnCalculate()
            {                
                // Without a feature there is nothing to write to, so the calculation does nothing.
                if (RefItem.Feature != null)
                {
                    // Stays NaN unless both locations have a geo feature, so a half-placed pair
                    // still writes NaN to the output.
                    float resistivityIndex = float.NaN;
                    if (RefItem.Location1.GeoFeature != null && RefItem.Location2.GeoFeature != null)
                    {
                        // Only the Y coordinate is used, rounded before the formula, so the result
                        // comes from rounded inputs and is rounded once more.
                        double a = RoundValue(RefItem.Location1.GeoFeature.Point.Y);
                        double b = RoundValue(RefItem.Location2.GeoFeature.Point.Y);
                        resistivityIndex = GeneralFormulas.RI(a, b);
                    }
                    RefItem.Feature.UpdateValue(
                        PrimaryOutput,
                        RoundValue(resistivityIndex),
                        Infrastructure.Enums.Unit.Undefined,
                        true);
                }
            }
        }

        /// <summary>
        /// Same flow as the resistivity index calculator, but it uses the MaxPG formula and reports
        /// in mmHg.
        /// </summary>
        internal class MaxPGCal : Calculator<TwoLocation>
        {
            internal static readonly string MaxPGKey = "Max PG";            
            protected internal override string[] SupportedOutputKeys { get { return new string[] { MaxPGKey }; } }
            public MaxPGCal(TwoLocation twoStuff) : base(twoStuff) { }
            internal MaxPGCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    float maxPG = float.NaN;
                    if (RefItem.Location1.GeoFeature != null && RefItem.Location2.GeoFeature != null)
                    {
                        double a = RoundValue(RefItem.Location1.GeoFeature.Point.Y);
                        double b = RoundValue(RefItem.Location2.GeoFeature.Point.Y);
                        maxPG = GeneralFormulas.MaxPG(a, b);
                    }
                    RefItem.Feature.UpdateValue(
                        PrimaryOutput,
                        RoundValue(maxPG),
                        Infrastructure.Enums.Unit.mmHg,
                        true);
                }
            }            
        }
        #endregion

        internal static readonly string Location1Key = "Location1";
        internal static readonly string Location2Key = "Location2";
        public Location Location1 { get; private set; }
        public Location Location2 { get; private set; }

      
        /// <summary>
        /// Explicit interface members: ParamA is always Location1 and ParamB is always Location2,
        /// so swapping the children swaps the calculator's inputs.
        /// </summary>
        IMeasureItem IParameterAb.ParamA
        {
            get { return Location1; }
        }

        IMeasureItem IParameterAb.ParamB
        {
            get { return Location2; }
        }

        public TwoLocation(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // Both keys must be present in the metadata's child items, and Location1 is added to
            // ChildItems before Location2.
            Location1 = meta.ChildItems[Location1Key].CreateItem(this) as Location;
            Location2 = meta.ChildItems[Location2Key].CreateItem(this) as Location;
            ChildItems.Add(Location1);
            ChildItems.Add(Location2);
        }

        protected override void OnExecuted(PointInfo args)
        {
            // The base call runs first so State reflects this step before it is checked for
            // Finished.
            base.OnExecuted(args);
            if (IsDualVelocityItems() && State == ItemStates.Finished)
            {
                ServiceManager.Instance.GetService<IMeasureService>().ReselectCurrentItem();
            }
        }

        private bool IsFinished()
        {
            // True once the state is Finished or both locations already hold a geo feature.
            return this.State == ItemStates.Finished || (Location1.GeoFeature != null && Location2.GeoFeature != null);
        }

        private bool IsDualVelocityItems()
        {
            return Location1.BaseType == MeasureTypes.Velocity && Location2.BaseType == MeasureTypes.Velocity;
        }

        protected internal override void OnDeActivate()
        {
            // Cleanup applies only to velocity pairs that are still incomplete and whose feature
            // has no parent.
            if (IsDualVelocityItems() && !IsFinished() && Feature != null && Feature.Parent == null)
            {
                // The feature is removed through the service before all steps are undone; base
                // deactivation runs in every case.
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                UnExecute(UnExecuteAction.AllSteps);
            }
            base.OnDeActivate();
        }

        internal static TwoLocation CreateAbRatio(ItemMeta meta, IMeasureItem parent)
        {
            // A metadata base type that does not match throws ArgumentException, and the same
            // check pattern is used by every factory.
            if (meta.BaseType != MeasureTypes.AbRatioTwoDepth)
                throw new ArgumentException();

            var result = new TwoLocation(meta, parent);

            result.Calculator = new AbRatioCal(result, null);

            return result;
        }

        internal static TwoLocation CreateAbRatioVelocity(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.AbRatioTwoVelocity)
                throw new ArgumentException();

            var result = new TwoLocation(meta, parent);

            // The depth and velocity ratio variants differ only in the required base type and
            // share the same calculator setup.
            result.Calculator = new AbRatioCal(result, null);

            return result;
        }

        internal static TwoLocation CreateResistivityIndexByEd(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.ResistivityIndexTwoLocationByEd)
                throw new ArgumentException();

            // The Ed and Md variants build identical items; only the base type they accept
            // differs.
            var result = new TwoLocation(meta,parent);

            result.Calculator = new ResistivityIndexCal(result);

            return result;
        }

        internal static TwoLocation CreateResistivityIndexByMd(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.ResistivityIndexTwoLocationByMd)
                throw new ArgumentException();

            var result = new TwoLocation(meta, parent);

            result.Calculator = new ResistivityIndexCal(result);

            return result;
        }

        internal static TwoLocation CreateMaxPg(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.MaxPgTwoLocation)
                throw new ArgumentException();

            var result = new TwoLocation(meta, parent);

            // Max PG uses the two-argument calculator constructor, unlike the ratio factories.
            result.Calculator = new MaxPGCal(result);

            return result;
        }
    }
}
