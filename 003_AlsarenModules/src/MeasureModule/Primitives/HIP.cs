/*
 * Hip angle measurements built from rays. HipOneRay pairs a baseline with an alpha ray and reports
 * angle α as the sum of the two rays' absolute angles. HipTwoRay adds a beta ray and, while
 * running, moves the other rays' points onto each new logic point. It reports β as the beta ray's
 * absolute angle minus the baseline's. When the parent is a HipTwoAngle, α and β also choose a
 * growth type or fill the group's candidate list. Deactivating an unfinished top-level item that
 * has only its baseline deletes its feature and undoes its steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using System.Windows;
using Alsaren.Infrastructure.Extensions;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Item with a baseline and an alpha ray, created from the meta's BaseLine and Alpha child
    /// entries.
    /// </summary>
    class HipOneRay : ProtocolItem
    {
        internal static readonly string BaselineKey = "BaseLine";
        internal static readonly string AlphaKey = "Alpha";
        public Ray BaseLine { get; private set; }
        public Ray AlphaLine { get; private set; }

        internal HipOneRay(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // These are direct casts: a child meta that produces a non-Ray item throws here
            // instead of being skipped as with an as-cast.
            BaseLine = (Ray)meta.ChildItems[BaselineKey].CreateItem(this);
            AlphaLine = (Ray)meta.ChildItems[AlphaKey].CreateItem(this);

            ChildItems.Add(BaseLine);
            ChildItems.Add(AlphaLine);
        }

        /// <summary>
        /// A Cop on a finished item reopens it. The current child goes back to Waiting and the item
        /// to Running before the base step handles the same click.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if ((args != null) && (CurrentChildItem != null) && State == ItemStates.Finished && args.Action == PointAction.Cop)
            {
                CurrentChildItem.State = ItemStates.Waiting;
                State = ItemStates.Running;
            }
            return base.OnExecute(args);
        }

        /// <summary>
        /// True when no alpha geometry exists; HipTwoRay also requires that no beta geometry
        /// exists.
        /// </summary>
        protected virtual bool BaseLineOnly()
        {
            return (AlphaLine.GeoFeature == null);
        }
        /// <summary>
        /// An unfinished item with only its baseline is discarded on deactivation, but only when
        /// its feature has no parent feature. The feature is removed through the measure service
        /// and all steps are undone before the base deactivation runs.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            if (State != ItemStates.Finished && BaseLineOnly())
            {
                if (this.Feature != null && this.Feature.Parent == null)
                {
                    ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(this.Feature);
                    this.UnExecute(UnExecuteAction.AllSteps);
                }
            }
            base.OnDeActivate();
        }

        internal static HipOneRay CreateHipOneRay(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta or a base type other than HipOneRay is rejected with an
            // ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.HipOneRay)
            {
                throw new ArgumentException();
            }
            HipOneRay itemCreated = new HipOneRay(meta, parent);
            itemCreated.Calculator = new HipOneRayCal(itemCreated);
            return itemCreated;
        }

        internal class HipOneRayCal : Calculator<HipOneRay>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "HIP(α)", "Angle α" };
                }
            }
            public HipOneRayCal(HipOneRay item)
                : base(item)
            { }
            public HipOneRayCal()
            { }
            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    RefItem.Feature.Values.Clear();
                    Unit angleUnit = Unit.Angle;
                    OutputItem targetItem;
                    targetItem = this.Outputs.FirstOrDefault(x => string.Equals(this.PrimaryOutput.Name, "HIP(α)"));
                    if (targetItem != null)
                    {
                        RefItem.Feature.UpdateValue(targetItem, string.Empty);
                    }
                    foreach (OutputItem item in Outputs)
                    {
                        if (String.Equals(item.Name, "Angle α"))
                        {
                            // Angle α is written only when both rays have geometry; otherwise the
                            // cleared feature gets no α value.
                            if (RefItem.AlphaLine != null && RefItem.AlphaLine.GeoFeature != null && RefItem.BaseLine != null && RefItem.BaseLine.GeoFeature != null)
                            {
                                int angle;
                                // The result is the sum of the absolute ray angles, so signs are
                                // discarded. For example, an alpha ray at -35 and a baseline at 5
                                // give 40.
                                angle = Math.Abs(RefItem.AlphaLine.GeoFeature.Angle) + Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                                RefItem.Feature.UpdateValue(item, RoundValue(angle), angleUnit, true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two-ray variant that adds a beta ray from the meta's Beta entry. The beta ray is appended
    /// after the baseline and alpha rays, so it comes last in ChildItems.
    /// </summary>
    class HipTwoRay : HipOneRay
    {
        private const int DaysOfThreeMonth = 90;
        internal static readonly string BetaKey = "Beta";
        public Ray BetaLine { get; private set; }

        internal HipTwoRay(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent)
        {
            BetaLine = (Ray)meta.ChildItems[BetaKey].CreateItem(this);
            ChildItems.Add(BetaLine);
        }
        /// <summary>
        /// An item named Ungroup behaves exactly like HipOneRay. Otherwise, while running, the
        /// click goes only to the current child, and every other ray with geometry has its Point
        /// moved to the click's logic point, so all drawn rays share that point. Returning true
        /// here skips the base step for running items.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (Name == "Ungroup")
            {
                return base.OnExecute(args);
            }
            else if ((args != null) && (CurrentChildItem != null) && State == ItemStates.Running)
            {
                CurrentChildItem.Execute(args);
                if (BaseLine != null && BaseLine != CurrentChildItem && BaseLine.GeoFeature != null)
                {
                    BaseLine.GeoFeature.Point = args.LogicPoint;
                }
                if (AlphaLine != null && AlphaLine != CurrentChildItem && AlphaLine.GeoFeature != null)
                {
                    AlphaLine.GeoFeature.Point = args.LogicPoint;
                }
                if (BetaLine != null && BetaLine != CurrentChildItem && BetaLine.GeoFeature != null)
                {
                    BetaLine.GeoFeature.Point = args.LogicPoint;
                }
                return true;
            }
            return base.OnExecute(args);
        }
        /// <summary>
        /// Only the baseline counts as drawn when neither the alpha nor the beta ray has geometry.
        /// </summary>
        protected override bool BaseLineOnly()
        {
            return (BetaLine.GeoFeature == null && AlphaLine.GeoFeature == null);
        }

        internal static HipTwoRay CreateHipTwoRay(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.HipTwoRay)
            {
                throw new ArgumentException();
            }
            HipTwoRay itemCreated = new HipTwoRay(meta, parent);
            itemCreated.Calculator = new HipTwoRayCal(itemCreated);
            return itemCreated;
        }

        internal class HipTwoRayCal : Calculator<HipTwoRay>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "HIP(αβ)", "Angle α", "Angle β", "Type" };
                }
            }
            public HipTwoRayCal(HipTwoRay item)
                : base(item)
            { }
            public HipTwoRayCal()
            { }

            /// <summary>
            /// Maps α and β to a growth type and updates the parent HipTwoAngle's
            /// GrowthTypeCandidates; with any other parent, nothing is touched and the result is
            /// empty. α above 60 with β below 55 gives Type I. α from 43 to 60 with β from 55 to 77
            /// gives IIa or IIb by age. α below 43 with β above 77 offers IIIa, IIIb and IV without
            /// choosing one.
            /// </summary>
            private string UpdateGrowthType(float alphaAngle, float betaAngle)
            {
                string growthType = string.Empty;
                var group = RefItem.Parent as HipTwoAngle;
                if (group != null)
                {
                    if (alphaAngle > 60 && betaAngle < 55)
                    {
                        growthType = "Type I";
                    }
                    else if (alphaAngle >= 43 && alphaAngle <= 60 && betaAngle >= 55 && betaAngle <= 77)
                    {
                        // With a known birthday, an age of at most 90 days measured from the
                        // current UTC time gives Type IIa, and anything older gives IIb. For
                        // example, 89 days gives IIa and 91 days gives IIb.
                        var birthday = ServiceManager.Instance.GetService<IMeasureService>().Settings.GetCurrentPatientBirthday();

                        if (birthday != null)
                        {
                            TimeSpan timeSpan = (DateTime.UtcNow - birthday.Value);
                            if (timeSpan.TotalDays <= DaysOfThreeMonth)
                            {
                                growthType = "Type IIa";
                            }
                            else
                            {
                                growthType = "Type IIb";
                            }
                        }
                        else
                        {
                            // Without a birthday no type is chosen, and the group's candidates
                            // become IIa and IIb.
                            using (var holder = group.GrowthTypeCandidates.LockOnCollectionChanged())
                            {
                                group.GrowthTypeCandidates.Clear();
                                group.GrowthTypeCandidates.AddRange(new string[] { "Type IIa", "Type IIb" });
                            }
                        }
                    }
                    else if (alphaAngle < 43 && betaAngle > 77)
                    {
                        using (var holder = group.GrowthTypeCandidates.LockOnCollectionChanged())
                        {
                            group.GrowthTypeCandidates.Clear();
                            group.GrowthTypeCandidates.AddRange(new string[] { "Type IIIa", "Type IIIb", "Type IV" });
                        }
                    }
                    else
                    {
                        // Any other pair clears the candidates and returns empty. This includes
                        // gaps between the bands, such as α=62 with β=60, and NaN angles, whose
                        // comparisons are all false.
                        group.GrowthTypeCandidates.Clear();
                    }

                    // When a type was chosen, the candidate list ends up holding only that type.
                    if (growthType != string.Empty)
                    {
                        using (var holder = group.GrowthTypeCandidates.LockOnCollectionChanged())
                        {
                            group.GrowthTypeCandidates.Clear();
                            group.GrowthTypeCandidates.Add(growthType);
                        }
                    }
                }

                return growthType;
            }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    RefItem.Feature.Values.Clear();
                    float alphaAngle = float.NaN;
                    if (RefItem.AlphaLine.GeoFeature != null && RefItem.BaseLine.GeoFeature != null)
                    {
                        // α adds the absolute angles of the alpha ray and the baseline, while β
                        // subtracts the baseline's absolute angle from the beta ray's. For
                        // example, alpha 55, beta 65 and baseline 5 give α=60 and β=60, which
                        // falls in the IIa/IIb band. Each angle stays NaN when its ray or the
                        // baseline has no geometry.
                        alphaAngle = Math.Abs(RefItem.AlphaLine.GeoFeature.Angle) + Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                    }
                    float betaAngle = float.NaN;
                    if (RefItem.BetaLine.GeoFeature != null && RefItem.BaseLine.GeoFeature != null)
                    {
                        betaAngle = Math.Abs(RefItem.BetaLine.GeoFeature.Angle) - Math.Abs(RefItem.BaseLine.GeoFeature.Angle);
                    }

                    // The type is computed before the output loop, so the group's candidates are
                    // updated even when no Type output is configured.
                    string type = this.UpdateGrowthType(alphaAngle, betaAngle);
                    foreach (OutputItem item in Outputs)
                    {
                        if (item.Name == "HIP(αβ)")
                        {
                            RefItem.Feature.UpdateValue(item, string.Empty);
                        }
                        else if (item.Name == "Angle α")
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(alphaAngle), Unit.Angle, true);
                        }
                        else if (item.Name == "Angle β")
                        {
                            RefItem.Feature.UpdateValue(item, RoundValue(betaAngle), Unit.Angle, true);
                        }
                        else if (item.Name == "Type")
                        {
                            RefItem.Feature.UpdateValue(item, type);
                        }
                    }
                }
            }
        }
    }
}
