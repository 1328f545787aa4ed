/*
 * Builds measurement items from their metadata by dispatching on ItemMeta.BaseType to a registered
 * creator delegate. The static constructor fills a lookup table once, before CreateMeasureItem can
 * run, so every call reads a complete table. CreateMeasureItem throws on a null meta and returns
 * null when the BaseType has no creator. Otherwise it passes the meta and the optional parent
 * straight to the creator. Many MeasureTypes keys share one creator, so the meta itself must carry
 * whatever tells those cases apart.
 */
using System;
using System.Collections.Generic;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    /// Measure Item的构建工厂
    /// </summary>
    internal static class MeasureItemFactory
    {
        /// <summary>
        /// Maps each MeasureTypes key to the delegate that builds its item from (meta, parent). It
        /// is assigned and filled only in RegisterItemCreators and is only read afterwards. Several
        /// keys point at the same method, for example DopplerTrace, SemiautoTrace and
        /// AutoDopplerTrace.
        /// </summary>
        private static Dictionary<BaseType, Func<ItemMeta, IMeasureItem, MeasureItem>> _itemCreatorMap;

        /// <summary>
        /// The runtime runs a static constructor once, before the first access to any static
        /// member. That guarantees the map exists before CreateMeasureItem reads it. If
        /// registration throws, for instance on a duplicate key, the type fails to initialize and
        /// every later use of the factory throws TypeInitializationException.
        /// </summary>
        static MeasureItemFactory()
        {
            // The only place the table is built; nothing adds or removes entries at run time.
            RegisterItemCreators();
        }

        /// <summary>
        /// 根据ItemMeta创建测量对象
        /// </summary>
        /// <param name="meta"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static MeasureItem CreateMeasureItem(ItemMeta meta, IMeasureItem parent = null)
        {
            // A null meta fails fast with an ArgumentException that carries no message, rather
            // than failing later inside a creator.
            if (null == meta)
                throw new ArgumentException();

            // Receives the creator found for meta.BaseType; it stays null when the lookup fails.
            Func<ItemMeta, IMeasureItem, MeasureItem> createFunc;
            // An unregistered BaseType, or a key registered with a null delegate, yields null
            // instead of an exception. Callers must check the result: a meta whose BaseType was
            // never added below produces no item at all.
            if (!_itemCreatorMap.TryGetValue(meta.BaseType, out createFunc) || null == createFunc)
                return null;

            // The parent is passed through unchanged and is null by default for a top-level item.
            // Whether and how it is linked to the new item is up to the individual creator.
            return createFunc(meta, parent);
        }

        /// <summary>
        /// 注册测量对象的构建方法
        /// </summary>
        private static void RegisterItemCreators()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each MeasureTypes
            // value may appear only once below. A new measure type needs its own line here, or
            // CreateMeasureItem returns null for it. The order of the Add calls does not affect
            // lookup; the grouping only aids reading.
            _itemCreatorMap = new Dictionary<BaseType, Func<ItemMeta, IMeasureItem, MeasureItem>>();
            //Distance&&VolumetricMeasures
            _itemCreatorMap.Add(MeasureTypes.Depth, Primitives.Location.CreateTissueDepth);
            // Location supplies three creators for Depth, MDepth and Velocity; each key picks a
            // different factory method on the same primitive.
            _itemCreatorMap.Add(MeasureTypes.MDepth, Primitives.Location.CreateMDepth);
            _itemCreatorMap.Add(MeasureTypes.Velocity, Primitives.Location.CreateDopplerVelocity);
            // The creator lives on a class nested in CFVelocityProfile, the same primitive that
            // later also serves FlowVelocityProfile and CFVP.
            _itemCreatorMap.Add(MeasureTypes.FlowVelocity, Primitives.CFVelocityProfile.FlowVelocityLocation.CreateFlowVelocity);
            _itemCreatorMap.Add(MeasureTypes.DepthToBaseLine, Primitives.DepthToBaseLine.CreateDepthToBaseLine);
            // StraightLine backs seven keys here, from Distance to Pht, each through its own
            // factory method. ManualIMT later joins them.
            _itemCreatorMap.Add(MeasureTypes.Distance, Primitives.StraightLine.CreateDistance);
            _itemCreatorMap.Add(MeasureTypes.VolumeOneDistance, Primitives.StraightLine.CreateVolume);
            _itemCreatorMap.Add(MeasureTypes.VerticalDistance, Primitives.StraightLine.CreateVerticalDistance);
            _itemCreatorMap.Add(MeasureTypes.TimeSpan, Primitives.StraightLine.CreateTimeSpan);
            _itemCreatorMap.Add(MeasureTypes.Slope, Primitives.StraightLine.CreateSlope);
            _itemCreatorMap.Add(MeasureTypes.SlopeDoppler, Primitives.StraightLine.CreateSlopeDoppler);
            _itemCreatorMap.Add(MeasureTypes.Pht, Primitives.StraightLine.CreatePht);
            // Ray, Ellipse, Polyline and Trace each register one or two single-shape creators in
            // this block.
            _itemCreatorMap.Add(MeasureTypes.Ray, Primitives.Ray.CreateRay);
            _itemCreatorMap.Add(MeasureTypes.VolumeEllipse, Primitives.Ellipse.CreateVolume);
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeterEllipse, Primitives.Ellipse.CreateAreaPerimeter);
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeterPolyline, Primitives.Polyline.CreateAreaPerimeter);
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeterTrace, Primitives.Trace.CreateAreaPerimeter);
            // 角度
            _itemCreatorMap.Add(MeasureTypes.Angle, Primitives.Angle.Create);

            // These three trace keys share CreateDopplerTraceItem. The delegate receives only meta
            // and parent, so any difference between the three items must come from the meta passed
            // in.
            _itemCreatorMap.Add(MeasureTypes.DopplerTrace, Primitives.DopplerTraceBase.CreateDopplerTraceItem);
            _itemCreatorMap.Add(MeasureTypes.SemiautoTrace, Primitives.DopplerTraceBase.CreateDopplerTraceItem);
            _itemCreatorMap.Add(MeasureTypes.AutoDopplerTrace, Primitives.DopplerTraceBase.CreateDopplerTraceItem);

            // The spline area uses Polyline, the same primitive as the polyline area, through a
            // separate method.
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeterSpline, Primitives.Polyline.CreateAreaPerimeterSpline);

            ////Ratio
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoDepth, Primitives.TwoLocation.CreateAbRatio);
            // TwoLocation backs five ratio and index keys, each through a distinct factory method.
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoVelocity, Primitives.TwoLocation.CreateAbRatioVelocity);
            _itemCreatorMap.Add(MeasureTypes.MaxPgTwoLocation, Primitives.TwoLocation.CreateMaxPg);
            _itemCreatorMap.Add(MeasureTypes.ResistivityIndexTwoLocationByEd, Primitives.TwoLocation.CreateResistivityIndexByEd);
            _itemCreatorMap.Add(MeasureTypes.ResistivityIndexTwoLocationByMd, Primitives.TwoLocation.CreateResistivityIndexByMd);
            // ResistivityIndex, with no suffix, goes to the MultiMethod creator. The two-location
            // variants above have their own keys.
            _itemCreatorMap.Add(MeasureTypes.ResistivityIndex, Primitives.MultiMethod.ResistivityIndex.Create);
            _itemCreatorMap.Add(MeasureTypes.FlowVelocityProfile, Primitives.CFVelocityProfile.FlowVelocityProfileLine.CreateVelocityProfile);
            // The creator names begin with "Crate" as declared on TwoArea. AbRatioTwoArea's
            // creator is reused later for OBRatioHCAC.
            _itemCreatorMap.Add(MeasureTypes.StenosisTwoArea, Primitives.TwoArea.CrateStenosis);
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoArea, Primitives.TwoArea.CrateAbRatio);


            ////TwoStraightLine
            _itemCreatorMap.Add(MeasureTypes.TwoDistanceBase, Primitives.TwoStraightLine.CreateTwoDistanceBase);
            // TwoStraightLine backs seventeen keys in this block and two more later: TeiIndex and
            // the OB distance ratios.
            _itemCreatorMap.Add(MeasureTypes.StenosisTwoDistance, Primitives.TwoStraightLine.CreateStenosisTwoDistance);
            _itemCreatorMap.Add(MeasureTypes.StenosisTwoVerticalDistance, Primitives.TwoStraightLine.CreateStenosisTwoVerticalDistance);
            _itemCreatorMap.Add(MeasureTypes.TwoVerticalDistance, Primitives.TwoStraightLine.CreateTwoVerticalDistance);
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoDistance, Primitives.TwoStraightLine.CreateAbRatioDistance);
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoVerticalDistance, Primitives.TwoStraightLine.CreateAbRatioVerticalDistance);
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoTimeSpan, Primitives.TwoStraightLine.CreateAbRatioTimeSpan);
            _itemCreatorMap.Add(MeasureTypes.AbRatioTwoSlope, Primitives.TwoStraightLine.CreateAbRatioSlope);
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeterTwoDistance, Primitives.TwoStraightLine.CreateAreaPerimeter);
            _itemCreatorMap.Add(MeasureTypes.HcBpdOfd, Primitives.TwoStraightLine.CreateHC);
            _itemCreatorMap.Add(MeasureTypes.VolumeTwoDistance, Primitives.TwoStraightLine.CreateVolume);
            _itemCreatorMap.Add(MeasureTypes.ResidualUrine, Primitives.TwoStraightLine.CreateResidualUrine);
            _itemCreatorMap.Add(MeasureTypes.EfCube, Primitives.TwoStraightLine.CreateEfCube);
            _itemCreatorMap.Add(MeasureTypes.EfTeich, Primitives.TwoStraightLine.CreateEfTeich);
            _itemCreatorMap.Add(MeasureTypes.IvsThck, Primitives.TwoStraightLine.CreateIvsThck);
            _itemCreatorMap.Add(MeasureTypes.TwoDistanceAverage, Primitives.TwoStraightLine.CreateTwoDistanceAverage);
            _itemCreatorMap.Add(MeasureTypes.MVcf, Primitives.TwoStraightLine.CreateMVcf);

            ////LWHStraightLine
            _itemCreatorMap.Add(MeasureTypes.VolumeThreeDistance, Primitives.LWHStraightLine.CreateVolume);
            _itemCreatorMap.Add(MeasureTypes.ThreeDistanceMean, Primitives.LWHStraightLine.CreateMean);
            _itemCreatorMap.Add(MeasureTypes.ThreeDistanceMax, Primitives.LWHStraightLine.CreateMax);

            // AreaStraightLine is registered here for area-based volume, and later for three OB
            // ratio keys through CreateOBRatio.
            _itemCreatorMap.Add(MeasureTypes.AreaStraightLine, Primitives.AreaStraightLine.CreateVolume);

            // 曲线长
            _itemCreatorMap.Add(MeasureTypes.CurveLengthSpline, Primitives.Polyline.CreateCurveLengthSpline);

            // Polyline and Trace also provide curve length; the spline variant is registered just
            // above.
            _itemCreatorMap.Add(MeasureTypes.CurveLengthPolyline, Primitives.Polyline.CreateCurveLength);
            _itemCreatorMap.Add(MeasureTypes.CurveLengthTrace, Primitives.Trace.CreateCurveLength);

            ////AFI
            _itemCreatorMap.Add(MeasureTypes.Afi, Primitives.Afi.CreateAfi);

            ////BND
            _itemCreatorMap.Add(MeasureTypes.Bnd, Primitives.Bnd.CreateBnd);

            ////PSAD
            _itemCreatorMap.Add(MeasureTypes.PSAD, Primitives.PSAD.CreatePsad);

            ////HipOneRay
            _itemCreatorMap.Add(MeasureTypes.HipOneRay, Primitives.HipOneRay.CreateHipOneRay);

            //HipTwoRay
            _itemCreatorMap.Add(MeasureTypes.HipTwoRay, Primitives.HipTwoRay.CreateHipTwoRay);

            //VasPlaqueSplitter
            _itemCreatorMap.Add(MeasureTypes.VasPlaqueSplitter, Primitives.VasPlaques.VasPlaqueSplitter.CreateVasPlaqueSplitter);

            //VasPlaqueLine
            _itemCreatorMap.Add(MeasureTypes.VasPlaqueLine, Primitives.VasPlaques.VasPlaqueLines.CreateVasPlaqueLine);

            //VasPlaques
            _itemCreatorMap.Add(MeasureTypes.VasPlaques, Primitives.VasPlaques.CreateVasPlaque);

            //Hr
            _itemCreatorMap.Add(MeasureTypes.Hr, Primitives.HeartRate.Create);

            // LV
            _itemCreatorMap.Add(MeasureTypes.LvSimpleTissue, Primitives.LvStudy.LvStudySimple.CreateLvSimpleTissue);
            // The LvStudy group maps its keys to separate classes, mostly through a method named
            // Create. LvStudy.Creat and LvStudyByLineGroup.Creat use the spelling "Creat".
            _itemCreatorMap.Add(MeasureTypes.LvSimpleTissueTm, Primitives.LvStudy.LvStudySimple.CreateLvSimpleTissueTm);
            _itemCreatorMap.Add(MeasureTypes.LvSinglePlane, Primitives.LvStudy.LvStudySinglePlane.Create);
            _itemCreatorMap.Add(MeasureTypes.LvMultiAreaDistacne, Primitives.LvStudy.LvStudyMultiAreaDistacne.Create);
            _itemCreatorMap.Add(MeasureTypes.LvSimpson, Primitives.LvStudy.LvStudySimpson.Create);
            _itemCreatorMap.Add(MeasureTypes.LvSingleSimpson, Primitives.LvStudy.LvStudySingleSimpson.Create);
            //SimpsonPath
            _itemCreatorMap.Add(MeasureTypes.SimpsonPath, Primitives.LvStudy.SimpsonPath.Create);

            //SimpsonTrace
            _itemCreatorMap.Add(MeasureTypes.SimpsonTrace, Primitives.LvStudy.SimpsonTrace.Create);

            //SimpsonAutoTrace
            _itemCreatorMap.Add(MeasureTypes.SimpsonAutoTrace, Primitives.LvStudy.SimpsonAutoTrace.Create);
            // MultiSimpsonPath has its own class, distinct from SimpsonPath.
            _itemCreatorMap.Add(MeasureTypes.MultiSimpsonPath, Primitives.LvStudy.MultiSimpsonPath.Create);

            // Rectangle
            _itemCreatorMap.Add(MeasureTypes.Rect, Primitives.Rect.Creat);

            // LV Study
            _itemCreatorMap.Add(MeasureTypes.LvStudy, Primitives.LvStudy.LvStudy.Creat);

            // LV 分段线段组
            _itemCreatorMap.Add(MeasureTypes.LvStudyLineSeqments, Primitives.LvStudy.LvStudyLineSegmentsGroup.Create);

            // LV 按 线段组
            _itemCreatorMap.Add(MeasureTypes.LvStudyByLineGroup, Primitives.LvStudy.LvStudyByLineGroup.Creat);

            // Ef
            _itemCreatorMap.Add(MeasureTypes.Sv, Primitives.SV.Create);

            // FlowVol and TwoManualTrace each map one key to one creator.
            _itemCreatorMap.Add(MeasureTypes.FlowVol, Primitives.FlowVolume.Create);

            _itemCreatorMap.Add(MeasureTypes.TwoManualTrace, Primitives.TwoManualTrace.Create);

            // Auto Measure
            #region Auto Measure

            _itemCreatorMap.Add(MeasureTypes.ManualTrace, Primitives.ManualTrace.Create);

            // IMT NT
            _itemCreatorMap.Add(MeasureTypes.AutoIMT, Primitives.ImtNt.AutoIMT.Create);
            // AutoIMT and AutoIMTBilateral share AutoIMT.Create, so the two are told apart only
            // through the meta.
            _itemCreatorMap.Add(MeasureTypes.AutoIMTBilateral, Primitives.ImtNt.AutoIMT.Create);
            _itemCreatorMap.Add(MeasureTypes.AutoNT, Primitives.ImtNt.AutoNT.Create);
            // ManualIMT reuses the StraightLine primitive rather than the ImtNt classes.
            _itemCreatorMap.Add(MeasureTypes.ManualIMT, Primitives.StraightLine.CreateManualIMT);

            // Auto OB
            _itemCreatorMap.Add(MeasureTypes.AutoOBDistance, Primitives.Rect.CreateAutoDistance);
            // Rect backs Rect, AutoOBDistance and AutoPerimeter through three different factory
            // methods.
            _itemCreatorMap.Add(MeasureTypes.AutoPerimeter, Primitives.Rect.CreateAutoPerimeter);
            _itemCreatorMap.Add(MeasureTypes.AutoBladder, Primitives.AutoOB.AutoBladder.Create);

            // AreaPerimeter, HC and AC all go to MultiMethod.AreaPerimeter.Create; only the meta
            // differs between them.
            _itemCreatorMap.Add(MeasureTypes.AreaPerimeter, Primitives.MultiMethod.AreaPerimeter.Create);
            _itemCreatorMap.Add(MeasureTypes.HC, Primitives.MultiMethod.AreaPerimeter.Create);
            _itemCreatorMap.Add(MeasureTypes.AC, Primitives.MultiMethod.AreaPerimeter.Create);
            _itemCreatorMap.Add(MeasureTypes.Volume, Primitives.MultiMethod.Volume.Create);
            _itemCreatorMap.Add(MeasureTypes.Stenosis, Primitives.MultiMethod.Stenosis.Create);
            _itemCreatorMap.Add(MeasureTypes.AbRatio, Primitives.MultiMethod.AbRatio.Create);
            _itemCreatorMap.Add(MeasureTypes.HipTwoAngle, Primitives.MultiMethod.HipTwoAngle.Create);
            _itemCreatorMap.Add(MeasureTypes.GS, Primitives.MultiMethod.Gs.Create);
            _itemCreatorMap.Add(MeasureTypes.IMT, Primitives.ImtNt.IMT.Create);
            _itemCreatorMap.Add(MeasureTypes.NT, Primitives.ImtNt.NT.Create);
            _itemCreatorMap.Add(MeasureTypes.Ef, Primitives.MultiMethod.Ef.Create);
            _itemCreatorMap.Add(MeasureTypes.CFVP, Primitives.CFVelocityProfile.CFVP.Create);

            // Strain is built on Circle, while StrainRatio has its own creator.
            _itemCreatorMap.Add(MeasureTypes.Strain, Primitives.Circle.CreateStrain);
            _itemCreatorMap.Add(MeasureTypes.StrainRatio, Primitives.StrainRatio.Create);
            // The OB ratio keys reuse creators registered earlier. AreaStraightLine.CreateOBRatio
            // serves three of them. TwoArea.CrateAbRatio and TwoStraightLine.CreateAbRatioDistance
            // also serve the generic AbRatio keys, so these items are built exactly like those
            // ratios, apart from their meta.
            _itemCreatorMap.Add(MeasureTypes.OBRatioFLAC, Primitives.AreaStraightLine.CreateOBRatio);
            _itemCreatorMap.Add(MeasureTypes.OBRatioFLHC, Primitives.AreaStraightLine.CreateOBRatio);
            _itemCreatorMap.Add(MeasureTypes.OBRatioHCAC, Primitives.TwoArea.CrateAbRatio);
            _itemCreatorMap.Add(MeasureTypes.OBRatioFLBPD, Primitives.TwoStraightLine.CreateAbRatioDistance);
            _itemCreatorMap.Add(MeasureTypes.OBRatioBPDOFD, Primitives.TwoStraightLine.CreateAbRatioDistance);
            _itemCreatorMap.Add(MeasureTypes.OBRatioTCDAC, Primitives.AreaStraightLine.CreateOBRatio);
            // TeiIndex is another TwoStraightLine creator, registered apart from that group.
            _itemCreatorMap.Add(MeasureTypes.TeiIndex, Primitives.TwoStraightLine.CreateTeiIndex);
            _itemCreatorMap.Add(MeasureTypes.OBDistance, Primitives.AutoOB.OBDistance.Create);
            _itemCreatorMap.Add(MeasureTypes.Bladder, Primitives.AutoOB.Bladder.Create);
            _itemCreatorMap.Add(MeasureTypes.FlowAreaByVTI, Primitives.FlowAreaByVTI.Create);
            // Both semi-manual trace keys share one MultiMethod creator.
            _itemCreatorMap.Add(MeasureTypes.SemiManualTrace, Primitives.MultiMethod.SemiManualTrace.Create);
            _itemCreatorMap.Add(MeasureTypes.SemiManualTraceByFlowVol, Primitives.MultiMethod.SemiManualTrace.Create);

            // QpQs comes from TwoSV, while MultiQpQs has its own class.
            _itemCreatorMap.Add(MeasureTypes.QpQs, Primitives.TwoSV.CreateQpQs);
            _itemCreatorMap.Add(MeasureTypes.MultiQpQs, Primitives.MultiQpQs.Create);

            // The generic CurveLength key goes to MultiMethod. The shape-specific curve length
            // keys above keep their own creators.
            _itemCreatorMap.Add(MeasureTypes.CurveLength, Primitives.MultiMethod.CurveLength.Create);

            _itemCreatorMap.Add(MeasureTypes.PISA, Primitives.Pisa.Create);

            // The last registration. Any MeasureTypes value not added by this point makes
            // CreateMeasureItem return null.
            _itemCreatorMap.Add(MeasureTypes.CardiacAxis, Primitives.CardiacAxis.Create);

            #endregion
        }
    }
}
