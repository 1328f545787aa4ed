/*
 * Builds left-ventricle study items from six wall and cavity measurements and passes them to a
 * shared LV calculator through TryGetParameters. LvStudy creates six straight-line children from
 * its meta and reads their drawn lengths. LvStudyByLineGroup creates a systolic and a diastolic
 * line-segment group and reads named float values from each group's results. Both Creat methods
 * validate the meta's base type, construct the item and attach the matching calculator, which
 * reports false whenever any of the six inputs is unavailable.
 */
using System;
using System.Linq;

using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;


namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudy : ProtocolItem
    {
        internal static readonly string LineIVSdKey = "IVSd";
        internal static readonly string LineLviDdKey = "LVIDd";
        internal static readonly string LineLvpWdKey = "LVPWd";
        internal static readonly string LineIVSsKey = "IVSs";
        internal static readonly string LineLVIDsKey = "LVIDs";
        internal static readonly string LineLvpWsKey = "LVPWs";

        public StraightLine IVSd { get; private set;}
        public StraightLine LviDd { get; private set;}
        public StraightLine LvpWd { get; private set;}
        public StraightLine IVSs { get; private set;}
        public StraightLine LVIDs { get; private set;}        
        public StraightLine LvpWs { get; private set;}

        public LvStudy(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // Every key must exist in the meta's child items. Each created item is converted with
            // as, so a child of another type becomes null instead of throwing.
            IVSd = meta.ChildItems[LineIVSdKey].CreateItem(this) as  StraightLine;
            LviDd = meta.ChildItems[LineLviDdKey].CreateItem(this) as StraightLine;
            LvpWd = meta.ChildItems[LineLvpWdKey].CreateItem(this) as StraightLine;
            IVSs = meta.ChildItems[LineIVSsKey].CreateItem(this) as StraightLine;
            LVIDs = meta.ChildItems[LineLVIDsKey].CreateItem(this) as StraightLine;            
            LvpWs = meta.ChildItems[LineLvpWsKey].CreateItem(this) as StraightLine;            

            // Children are registered only when all six lines were created; if any one is missing,
            // none of them is added to ChildItems.
            if (IVSd != null && LviDd != null && LvpWd != null && IVSs != null && LVIDs != null && LvpWs != null)
            {
                ChildItems.Add(IVSd);
                ChildItems.Add(LviDd);
                ChildItems.Add(LvpWd);
                ChildItems.Add(IVSs);
                ChildItems.Add(LVIDs);
                ChildItems.Add(LvpWs);
            }

        }

        internal static LvStudy Creat(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvStudy)
            {
                throw new System.ArgumentException();
            }

            var study = new LvStudy(meta, parent);
            // The calculator is attached after construction, so it receives the fully built study
            // with all its line properties set.
            study.Calculator = new LvStudyCal(study);
            return study;
        }

        class LvStudyCal : Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyCal<LvStudy>
        {
            public LvStudyCal(LvStudy item)
                : base(item)
            {
            }

            /// <summary>
            /// All six outputs start as NaN and stay NaN unless every line has geometry. In that
            /// case each output is its line's length passed through RoundValue, and the method
            /// returns true.
            /// </summary>
            protected override bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd, out float lvidd, out float lvpwd)
            {
                ivss = float.NaN;
                lvids = float.NaN;
                lvpws = float.NaN;

                ivsd = float.NaN;
                lvidd = float.NaN;
                lvpwd = float.NaN;

                if (RefItem.IVSs.GeoFeature != null && RefItem.LVIDs.GeoFeature != null && RefItem.LvpWs.GeoFeature != null
                     && RefItem.IVSd.GeoFeature != null && RefItem.LviDd.GeoFeature != null && RefItem.LvpWd.GeoFeature != null)
                {
                    ivss = RoundValue(RefItem.IVSs.GeoFeature.Length);
                    lvids = RoundValue(RefItem.LVIDs.GeoFeature.Length);
                    lvpws = RoundValue(RefItem.LvpWs.GeoFeature.Length);
                    ivsd = RoundValue(RefItem.IVSd.GeoFeature.Length);
                    lvidd = RoundValue(RefItem.LviDd.GeoFeature.Length);
                    lvpwd = RoundValue(RefItem.LvpWd.GeoFeature.Length);

                    return true;
                }

                return false;
            }
        }

    }


    public class LvStudyByLineGroup : ProtocolItem
    {
        internal static readonly string SystolicLineKey = "Systolic";
        internal static readonly string DiastolicLineKey = "Diastolic";

        public LvStudyLineSegmentsGroup SystolicDistance { get; private set; }
        public LvStudyLineSegmentsGroup DiastolicDistance { get; private set; }

        public LvStudyByLineGroup(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // These are direct casts, so a child created as another type throws
            // InvalidCastException here rather than becoming null.
            SystolicDistance = (LvStudyLineSegmentsGroup)meta.ChildItems[SystolicLineKey].CreateItem(this);
            DiastolicDistance = (LvStudyLineSegmentsGroup)meta.ChildItems[DiastolicLineKey].CreateItem(this);

            // Diastolic is registered before systolic in ChildItems.
            ChildItems.Add(DiastolicDistance);
            ChildItems.Add(SystolicDistance);
        }

        internal static LvStudyByLineGroup Creat(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvStudyByLineGroup)
            {
                throw new System.ArgumentException();
            }

            var study = new LvStudyByLineGroup(meta, parent);
            study.Calculator = new LvStudyByLineGroupCal(study);
            return study;
        }

        class LvStudyByLineGroupCal : LvStudyCal<LvStudyByLineGroup>
        {
            public LvStudyByLineGroupCal(LvStudyByLineGroup item)
                : base(item)
            {
            }

            /// <summary>
            /// Reads IVS, LVID and LVPW from each group's float values: the systolic group fills
            /// the s outputs and the diastolic group fills the d outputs.
            /// </summary>
            protected override bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd, out float lvidd, out float lvpwd)
            {
                ivss = float.NaN;
                lvids = float.NaN;
                lvpws = float.NaN;

                ivsd = float.NaN;
                lvidd = float.NaN;
                lvpwd = float.NaN;

                if (RefItem.SystolicDistance.Feature != null && RefItem.DiastolicDistance.Feature != null)
                {
                    // Values are filtered to FloatValue and matched by name. If a name appears
                    // more than once, the first match is used.
                    var feas = RefItem.SystolicDistance.Feature.Values.Values.OfType<FloatValue>().ToList();
                    var val = feas.FirstOrDefault(x => x.Name == "IVS");
                    if (val != null)
                    {
                        // Unlike LvStudy, these values are passed on as stored, without
                        // RoundValue.
                        ivss = val.Value;
                    }
                    else
                    {
                        // Returns false at the first missing name and keeps any outputs already
                        // filled. For example, a systolic group with IVS and LVID but no LVPW
                        // leaves ivss and lvids set, and all diastolic outputs NaN.
                        return false;
                    }
                    val = feas.FirstOrDefault(x => x.Name == "LVID");
                    if (val !=  null)
                    {
                        lvids = val.Value;
                    }
                    else
                    {
                        return false;
                    }
                    val =  feas.FirstOrDefault(x => x.Name == "LVPW");
                    if ( val != null)
                    {
                        lvpws = val.Value;
                    }
                    else
                    {
                        return false;
                    }


                    // The same three names are then looked up in the diastolic group's values,
                    // with the same early return on the first one missing.
                    feas = RefItem.DiastolicDistance.Feature.Values.Values.OfType<FloatValue>().ToList();
                    val = feas.FirstOrDefault(x => x.Name == "IVS");
                    if (val != null)
                    {
                        ivsd = val.Value;
                    }
                    else
                    {
                        return false;
                    }
                    val = feas.FirstOrDefault(x => x.Name == "LVID");
                    if (val != null)
                    {
                        lvidd = val.Value;
                    }
                    else
                    {
                        return false;
                    }
                    val = feas.FirstOrDefault(x => x.Name == "LVPW");
                    if (val != null)
                    {
                        lvpwd = val.Value;
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }



        }
    }




}
