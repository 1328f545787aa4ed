/*
 * Builds the static registry of measurement base types the first time the class is touched. Field
 * initializers run first and create the default Doppler output list, the None entry, two NamedList
 * collections and the unit dictionary. The static constructor then assigns each measure member
 * through CreateBaseType, usually passing a name, a new calculator instance, a boolean flag, a
 * creation method passed as a delegate (or null), and the imaging modes the type applies to. Once
 * every entry is made, UpdateOptionalBaseTypes runs exactly once at the end.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using Alsaren.Modules.MeasureModule.Items;
using static Alsaren.Modules.MeasureModule.Primitives.Afi;
using static Alsaren.Modules.MeasureModule.Primitives.Angle;
using static Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine;
using static Alsaren.Modules.MeasureModule.Primitives.AutoOB.AutoBladder;
using static Alsaren.Modules.MeasureModule.Primitives.Bnd;
using static Alsaren.Modules.MeasureModule.Primitives.CardiacAxis;
using static Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile.FlowVelocityLocation;
using static Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile.FlowVelocityProfileLine;
using static Alsaren.Modules.MeasureModule.Primitives.Circle;
using static Alsaren.Modules.MeasureModule.Primitives.DepthToBaseLine;
using static Alsaren.Modules.MeasureModule.Primitives.DopplerTraceBase;
using static Alsaren.Modules.MeasureModule.Primitives.Ellipse;
using static Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI;
using static Alsaren.Modules.MeasureModule.Primitives.FlowVolume;
using static Alsaren.Modules.MeasureModule.Primitives.HeartRate;
using static Alsaren.Modules.MeasureModule.Primitives.HipOneRay;
using static Alsaren.Modules.MeasureModule.Primitives.HipTwoRay;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoNT;
using static Alsaren.Modules.MeasureModule.Primitives.LWHStraightLine;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyLineSegmentsGroup;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyMultiAreaDistacne;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimple;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySimpson;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySinglePlane;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudySingleSimpson;
using static Alsaren.Modules.MeasureModule.Primitives.LvStudy.SimpsonPath;
using static Alsaren.Modules.MeasureModule.Primitives.Location;
using static Alsaren.Modules.MeasureModule.Primitives.ManualTrace;
using static Alsaren.Modules.MeasureModule.Primitives.MultiMethod.Ef;
using static Alsaren.Modules.MeasureModule.Primitives.MultiMethod.Gs;
using static Alsaren.Modules.MeasureModule.Primitives.Pisa;
using static Alsaren.Modules.MeasureModule.Primitives.Polyline;
using static Alsaren.Modules.MeasureModule.Primitives.PSAD;
using static Alsaren.Modules.MeasureModule.Primitives.Ray;
using static Alsaren.Modules.MeasureModule.Primitives.Rect;
using static Alsaren.Modules.MeasureModule.Primitives.SV;
using static Alsaren.Modules.MeasureModule.Primitives.StraightLine;
using static Alsaren.Modules.MeasureModule.Primitives.StrainRatio;
using static Alsaren.Modules.MeasureModule.Primitives.TwoLocation;
using static Alsaren.Modules.MeasureModule.Primitives.TwoManualTrace;
using static Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques.VasPlaqueSplitter;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques.VasPlaqueLines;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        /// <summary>
        /// Element 0 is MeasureParam.PlaceholderKey and the twelve Doppler output names follow it,
        /// so the array holds 13 entries. Code that reads the real outputs by position starts at
        /// index 1. The field is public, static and not readonly, so any caller can replace or edit
        /// the shared array.
        /// </summary>
        public static string[] DefaultDopplerTraceWorkingOutputs = new[]
        {
            MeasureParam.PlaceholderKey,
            "PS",
            "ED",
            "PS/ED",
            "ED/PS",
            "PI",
            "RI",
            "Max PG",
            "Vmax",
            "Peak PG",
            "VTI",
            "MPG",
            "Ti Env"
        };

        /// <summary>
        /// Built with the four-argument BaseType constructor directly instead of CreateBaseType,
        /// and all three trailing arguments are null. This makes it the only base type in this file
        /// that is not set up in the static constructor.
        /// </summary>
        public static BaseType None = new BaseType("None", null, null, null);
        /// <summary>
        /// A field initializer, so it already exists when the static constructor body starts. The
        /// CreateBaseType calls below can therefore rely on it not being null.
        /// </summary>
        private static NamedList<BaseType> _baseTypes = new NamedList<BaseType>();
        /// <summary>
        /// Kept apart from _baseTypes, and also initialized before the constructor body runs. The
        /// existing Chinese comment marks it as holding invalidated BaseType entries.
        /// </summary>
        private static NamedList<BaseType> _disabledBaseTypes = new NamedList<BaseType>();//失效的BaseType;

        /// <summary>
        /// C# runs static field initializers before the static constructor body, so the units are
        /// loaded before any base type is created. Initializers declared in other files of this
        /// partial class have no defined order relative to this one. No initializer should
        /// therefore depend on a field assigned in another file.
        /// </summary>
        private static Dictionary<string, Unit> _units = InitializeDefaultUnits();
        /// <summary>
        /// C# runs this once per process, before the first access to any static member of
        /// MeasureTypes. Each assignment below sets a static member and depends only on objects it
        /// creates itself. The order mainly matters for whatever CreateBaseType records and for the
        /// final UpdateOptionalBaseTypes call.
        /// </summary>
        static MeasureTypes()
        {
            #region BasicType
            //---BasicType
            Depth = CreateBaseType("Depth", new TissueDepthCal(), false, null, ModeTypeEnum.B);
            // Same shape as Depth but uses MDepthCal and lists M instead of B as its mode. This
            // separates depth in M mode from tissue depth in B mode.
            MDepth = CreateBaseType("MDepth", new MDepthCal(), false,null, ModeTypeEnum.M);
            // The only basic type that gets a creation delegate (CreateVelocity), and the only one
            // registered for the D mode.
            Velocity = CreateBaseType("Velocity", new DopplerVelocityCal(), false,CreateVelocity, ModeTypeEnum.D);
            Angle = CreateBaseType("Angle", new AngleCal(), false, null, ModeTypeEnum.B);
            //---HIP
            HipTwoAngle = CreateBaseType("HipTwoAngle", new HipTwoRayCal(), true, CreateHIP, ModeTypeEnum.B);
            // HipOneRay and HipTwoRay share the CreateHIP delegate with HipTwoAngle above.
            // HipTwoRay and HipTwoAngle even use the same calculator type, so the name and the
            // flag are what tell these entries apart.
            HipOneRay = CreateBaseType("HipOneRay", new HipOneRayCal(), false, CreateHIP, ModeTypeEnum.B);
            HipTwoRay = CreateBaseType("HipTwoRay", new HipTwoRayCal(), false, CreateHIP, ModeTypeEnum.B);
            //---Ray
            Ray = CreateBaseType("Ray", new RayDepthCal(), false, null, ModeTypeEnum.B);
            //---StraightLine

            /* 双测 */
            Distance = CreateBaseType("Distance", new DistanceCal(), false, null, ModeTypeEnum.B, default(ModeTypeEnum));
            // The three curve-length variants (spline, polyline, trace) share CurveLengthCal, have
            // no creation delegate and are set to false. CurveLength right after them is set to
            // true and is the only one with a delegate.
            CurveLengthSpline = CreateBaseType("CurveLengthSpline", new CurveLengthCal(), false, null, ModeTypeEnum.B);
            CurveLengthPolyline = CreateBaseType("CurveLengthPolyline", new CurveLengthCal(), false, null, ModeTypeEnum.B);
            CurveLengthTrace = CreateBaseType("CurveLengthTrace", new CurveLengthCal(), false, null, ModeTypeEnum.B);
            CurveLength = CreateBaseType("CurveLength", new CurveLengthCal(),true, CreateCurveLength, ModeTypeEnum.B);
            // Reuses DistanceCal from Distance but is registered for M mode only. So the
            // calculator type alone does not tell you the mode.
            VerticalDistance = CreateBaseType("VerticalDistance", new DistanceCal(), false, null, ModeTypeEnum.M);
            // Pairs DistanceToRayCal with CreateDepthToBaseLine, which comes in through the static
            // import of the DepthToBaseLine primitive.
            DepthToBaseLine = CreateBaseType("DepthToBaseLine", new DistanceToRayCal(), false, CreateDepthToBaseLine, ModeTypeEnum.B);

            /* 横测 */
            AreaPerimeterEllipse = CreateBaseType("AreaPerimeterEllipse", new Primitives.Ellipse.AreaPerimeterCal(), false, null, ModeTypeEnum.B);
            // Spline, polyline and trace all use the Polyline AreaPerimeterCal, while the ellipse
            // variant above uses the Ellipse one. The namespaces are written out because several
            // primitives define a class named AreaPerimeterCal.
            AreaPerimeterSpline = CreateBaseType("AreaPerimeterSpline", new Primitives.Polyline.AreaPerimeterCal(), false, null, ModeTypeEnum.B);
            AreaPerimeterPolyline = CreateBaseType("AreaPerimeterPolyline", new Primitives.Polyline.AreaPerimeterCal(), false, null, ModeTypeEnum.B);
            AreaPerimeterTrace = CreateBaseType("AreaPerimeterTrace", new Primitives.Polyline.AreaPerimeterCal(), false, null, ModeTypeEnum.B);
            // The TwoStraightLine AreaPerimeterCal is paired with the generic
            // CreateTwoStraightLine delegate. The same delegate is reused below for many ratio,
            // stenosis, EF and Doppler entries.
            AreaPerimeterTwoDistance = CreateBaseType("AreaPerimeterTwoDistance", new Primitives.TwoStraightLine.AreaPerimeterCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            // Like CurveLength, this is the true entry that closes its group of variants. It uses
            // the Polyline calculator and the CreateAreaPerimeter delegate.
            AreaPerimeter = CreateBaseType("AreaPerimeter", new Primitives.Polyline.AreaPerimeterCal(), true, CreateAreaPerimeter, ModeTypeEnum.B);

            /* 双测C类 */

            Pht = CreateBaseType("Pht", new PhtCal(), false, null, ModeTypeEnum.D);

            /* 纵横测 */
            VolumeOneDistance = CreateBaseType("VolumeOneDistance", new VolumeOneDistanceCal(), false, null, ModeTypeEnum.B);
            VolumeEllipse = CreateBaseType("VolumeEllipse", new VolumeEllipseCal(), false, null, ModeTypeEnum.B);

            // VolumeCal here comes from TwoStraightLine, while AreaStraightLine and Volume below
            // use the AreaStraightLine VolumeCal. The namespace prefix picks which one.
            VolumeTwoDistance = CreateBaseType("VolumeTwoDistance", new Primitives.TwoStraightLine.VolumeCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            // Three-distance volume uses CreateLWHStraightLine, the same delegate
            // ThreeDistanceMean and ThreeDistanceMax use further down.
            VolumeThreeDistance = CreateBaseType("VolumeThreeDistance", new VolumeThreeDistanceCal(), false, CreateLWHStraightLine, ModeTypeEnum.B);

            AreaStraightLine = CreateBaseType("AreaStraightLine", new Primitives.AreaStraightLine.VolumeCal(), false, CreateAreaStraightLine, ModeTypeEnum.B);
            // Shares its calculator type with AreaStraightLine but is set to true and builds
            // through CreateVolume instead.
            Volume = CreateBaseType("Volume", new Primitives.AreaStraightLine.VolumeCal(),true, CreateVolume, ModeTypeEnum.B);
            #region Auto OB
            //--- Auto Bladder
            AutoBladder = CreateBaseType("AutoBladder", new AutoBladderCal(), false, CreatAutoBladder, ModeTypeEnum.B);
            Bladder = CreateBaseType("Bladder", new AutoBladderCal(), true, CreatBladder, ModeTypeEnum.B);
            #endregion
            #endregion
            #region 测量区
            //---CalculatorTypes

            AbRatioTwoDepth = CreateBaseType("AbRatioTwoDepth", new AbRatioCal(), false, CreateTwoLocation, ModeTypeEnum.B);
            AbRatioTwoVelocity = CreateBaseType("AbRatioTwoVelocity", new AbRatioCal(), false, CreateTwoLocation, ModeTypeEnum.D);
            AbRatioTwoArea = CreateBaseType("AbRatioTwoArea", new AbRatioCal(), false, CreateTwoArea, ModeTypeEnum.B);
            AbRatioTwoDistance = CreateBaseType("AbRatioTwoDistance", new AbRatioCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            AbRatioTwoVerticalDistance = CreateBaseType("AbRatioTwoVerticalDistance", new AbRatioCal(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            // Time span and slope ratios are the only AbRatio variants that list two modes, M and
            // D.
            AbRatioTwoTimeSpan = CreateBaseType("AbRatioTwoTimeSpan", new AbRatioCal(), false, CreateTwoStraightLine, ModeTypeEnum.M, ModeTypeEnum.D);
            AbRatioTwoSlope = CreateBaseType("AbRatioTwoSlope", new AbRatioCal(), false, CreateTwoStraightLine, ModeTypeEnum.M, ModeTypeEnum.D);
            AbRatio = CreateBaseType("AbRatio", new AbRatioCal(), true, CreateAbRatio, ModeTypeEnum.B);

            // The stenosis variants mirror the AbRatio layout with StenosisCal: area, distance and
            // vertical distance. Stenosis is the true entry at the end.
            StenosisTwoArea = CreateBaseType("StenosisTwoArea", new StenosisCal(), false, CreateTwoArea, ModeTypeEnum.B);
            StenosisTwoDistance = CreateBaseType("StenosisTwoDistance", new StenosisCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            StenosisTwoVerticalDistance = CreateBaseType("StenosisTwoVerticalDistance", new StenosisCal(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            Stenosis = CreateBaseType("Stenosis", new StenosisCal(), true, CreateStenosis, ModeTypeEnum.B);
            #endregion

            #region IMT/NT/BND
            //--- IMT/NT
            ManualTrace = CreateBaseType("ManualTrace", new ManualTraceCal(), false, null, ModeTypeEnum.B);
            // The two-trace variant uses CreateIMTManualTrace, while the single ManualTrace above
            // has no delegate.
            TwoManualTrace = CreateBaseType("TwoManualTrace", new TwoManualTraceCal(), false, CreateIMTManualTrace, ModeTypeEnum.B);
            AutoIMT = CreateBaseType("AutoIMT", new AutoIMTCal(), false, CreateAutoIMT, ModeTypeEnum.B);
            AutoIMTBilateral = CreateBaseType("AutoIMTBilateral", new AutoIMTCalBilateral(), false, CreateAutoIMTBilateral, ModeTypeEnum.B);
            ManualIMT = CreateBaseType("ManualIMT", new ManualIMTCal(), false, CreateManualIMT, ModeTypeEnum.B);
            // IMT reuses AutoIMTCal from AutoIMT, sets the flag to true and builds through
            // CreateIMT.
            IMT = CreateBaseType("IMT", new AutoIMTCal(), true, CreateIMT, ModeTypeEnum.B);
            /* 关于自动NT */
            AutoNT = CreateBaseType("AutoNT", new AutoNTCal(), false, CreateSpecialDistance, ModeTypeEnum.B);
            NT = CreateBaseType("NT", new AutoNTCal(), true, CreateNT, ModeTypeEnum.B);
            // Bnd pairs SubtractTowDepthCal, spelled as declared, with CreateBnd.
            Bnd = CreateBaseType("Bnd", new SubtractTowDepthCal(), false, CreateBnd, ModeTypeEnum.B);
            #endregion

            #region HC And OB
            //---HCandOB
            HcBpdOfd = CreateBaseType("HcBpdOfd", new HCCalculator(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            Afi = CreateBaseType("Afi", new AfiSumCal(), false, CreateAfi, ModeTypeEnum.B);
            #region Auto OB

            /* 自动OB  */
            AutoOBDistance = CreateBaseType("AutoOB", new AutoDistanceCal(), false, null, ModeTypeEnum.B);
            AutoPerimeter = CreateBaseType("AutoPerimeter", new AutoPerimeterCal(), false, null, ModeTypeEnum.B);
            #endregion
            OBDistance = CreateBaseType("OBDistance", new DistanceCal(), true, CreateOBDistance, ModeTypeEnum.B);
            GS = CreateBaseType("GS", new GsCal(), true, CreateGs, ModeTypeEnum.B);
            HC = CreateBaseType("HC", new HCCalculator(), true, CreateHC, ModeTypeEnum.B);
            // AC reuses AutoPerimeterCal from AutoPerimeter but adds CreateAC and the true flag.
            AC = CreateBaseType("AC", new AutoPerimeterCal(), true, CreateAC, ModeTypeEnum.B);
            //---Item_OBRatio
            OBRatioFLAC = CreateBaseType("OBRatioFLAC", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            OBRatioFLHC = CreateBaseType("OBRatioFLHC", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            OBRatioHCAC = CreateBaseType("OBRatioHCAC", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            OBRatioFLBPD = CreateBaseType("OBRatioFLBPD", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            OBRatioBPDOFD = CreateBaseType("OBRatioBPDOFD", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            OBRatioTCDAC = CreateBaseType("OBRatiooTCDAC", new AbRatioCal(), false, CreateOBRatio, ModeTypeEnum.B);
            #endregion

            #region Cardiac
            //---L-v
            CardiacAxis = CreateBaseType("CardiacAxis", new CardiacAxisCal(), false, null, ModeTypeEnum.B);

                    /* 心脏 */
            LvStudy = CreateBaseType("LvStudy", new LvStudyCal<ProtocolItem>(), false, CreateLvStudy, ModeTypeEnum.B);
            // The member name spells "Seqments", matching the creation delegate it uses.
            LvStudyLineSeqments = CreateBaseType("LvStudyLineSeqments", new DistancesCal(), false, CreateLvStudyLineSeqments, ModeTypeEnum.M);
            LvStudyByLineGroup = CreateBaseType("LvStudyByLineGroup", new LvStudyCal<ProtocolItem>(), false, CreateLvStudyByLineGroup, ModeTypeEnum.M);
            /* 心脏M型*/
            LvSimpleTissue = CreateBaseType("LvSimpleTissue", new LvStudySimpleCal(), false, CreateLvSimpleTissue, ModeTypeEnum.B,ModeTypeEnum.M);
            LvSimpleTissueTm = CreateBaseType("LvSimpleTissueTm", new LvStudySimpleCal(), false, CreateLvSimpleTissue, ModeTypeEnum.M);
            LvSinglePlane = CreateBaseType("LvSinglePlane", new LvSinglePlaneCal(), false, CreateLvSinglePlane, ModeTypeEnum.B);
            LvMultiAreaDistacne = CreateBaseType("LvMultiAreaDistacne", new LvMultiAreaDistacneCal(), false, CreateLvMultiAreaDistacne, ModeTypeEnum.B);
            LvSimpson = CreateBaseType("LvSimpson", new LvSimpsonCal(), false, CreateLvSimpson, ModeTypeEnum.B);
            LvSingleSimpson = CreateBaseType("LvSingleSimpson", new LvSingleSimpsonCal(), false, CreateLvSingleSimpson, ModeTypeEnum.B);

            // The four Simpson entries share SimpsonPathCal and CreateSimpsonPath. Only
            // MultiSimpsonPath sets the flag to true.
            SimpsonPath = CreateBaseType("SimpsonPath", new SimpsonPathCal(), false, CreateSimpsonPath, ModeTypeEnum.B);
            SimpsonTrace = CreateBaseType("SimpsonTrace", new SimpsonPathCal(), false, CreateSimpsonPath, ModeTypeEnum.B);
            SimpsonAutoTrace = CreateBaseType("SimpsonAutoTrace", new SimpsonPathCal(), false, CreateSimpsonPath, ModeTypeEnum.B);
            MultiSimpsonPath = CreateBaseType("MultiSimpsonPath", new SimpsonPathCal(), true, CreateSimpsonPath, ModeTypeEnum.B);
            #endregion

            #region Doppler
            //---Doppler
            /* 测量用参数 */
            TimeSpan = CreateBaseType("TimeSpan", new TimeSpanCal(), false, null, ModeTypeEnum.M, ModeTypeEnum.D);
            Slope = CreateBaseType("Slope", new SlopeCal(), false, null, ModeTypeEnum.M);
            SlopeDoppler = CreateBaseType("SlopeDoppler", new SlopeDopplerCal(), false, null, ModeTypeEnum.D);


            // TwoDistanceBase and TwoVerticalDistance share TwoDistanceCalBase and the two-line
            // delegate, and differ only in mode (B versus M).
            TwoDistanceBase = CreateBaseType("TwoDistanceBase", new TwoDistanceCalBase(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            TwoVerticalDistance = CreateBaseType("TwoVerticalDistance", new TwoDistanceCalBase(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            ResidualUrine = CreateBaseType("ResidualUrine", new ResidualUrineCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);

            // EfCube, EfTeich and MVcf are M-mode two-line entries, each with its own calculator.
            // IvsThck is the B-mode one among them.
            EfCube = CreateBaseType("EfCube", new EfCubeCal(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            EfTeich = CreateBaseType("EfTeich", new EfTeichCal(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            IvsThck = CreateBaseType("IvsThck", new IvsThckCal(), false, CreateTwoStraightLine, ModeTypeEnum.B);
            // Created from a name alone, like the fetal weight entries below, so it gets no
            // calculator, delegate or mode here.
            TwoDistanceAverage = CreateBaseType("TwoDistanceAverage");
            MVcf = CreateBaseType("MVcf", new MeanVcfCal(), false, CreateTwoStraightLine, ModeTypeEnum.M);
            // Ef is the true, M-mode entry that follows the EF-related two-line variants. It
            // builds through CreateEf from the statically imported MultiMethod.Ef class.
            Ef = CreateBaseType("Ef", new EfCal(), true, CreateEf, ModeTypeEnum.M);
            //---MultiMethod

            TeiIndex = CreateBaseType("TeiIndex", new TeiIndexCal(), false, CreateTwoStraightLine, ModeTypeEnum.D);
            ThreeDistanceMean = CreateBaseType("ThreeDistanceMean", new ThreeDistMeanCalculator(), false, CreateLWHStraightLine, ModeTypeEnum.B);
            ThreeDistanceMax = CreateBaseType("ThreeDistanceMax", new ThreeDistMaxCalculator(), false, CreateLWHStraightLine, ModeTypeEnum.B);
            //---Vas
            VasPlaqueSplitter = CreateBaseType("VasPlaqueSplitter", new VasPlaqueSplitterCal(), false, null, ModeTypeEnum.B);
            // The plaque line uses CreateSpecialDistance, while the plaque splitter above has no
            // delegate. VasPlaques uses CreateVasPlaques.
            VasPlaqueLine = CreateBaseType("VasPlaqueLine", new VasPlaqueLineCal(), false, CreateSpecialDistance, ModeTypeEnum.B);
            VasPlaques = CreateBaseType("VasPlaques", new VasPlaquesCal(), false, CreateVasPlaques, ModeTypeEnum.B);
            //---PSAD
            PSAD = CreateBaseType("PSAD", new PsadCal(), false, CreatePsad, ModeTypeEnum.B);

            #endregion

            #region CFVelocityProfile
            // The two flow velocity entries are the first here to use the U mode. The profile
            // entry adds CreateFlowVelocityProfile.
            FlowVelocity = CreateBaseType("FlowVelocity", new FlowVelocityCal(), false, null, ModeTypeEnum.U);
            FlowVelocityProfile = CreateBaseType("FlowVelocityProfile", new VelocityProfileCal(), false, CreateFlowVelocityProfile, ModeTypeEnum.U);
            #region CFVP血流

            // Uses a different CreateBaseType overload: two nulls come before the true flag, so no
            // calculator instance is passed for CFVP.
            CFVP = CreateBaseType("CFVP", null, null, true, CreateCFVP, ModeTypeEnum.U);
            #endregion
            #endregion

            #region 胎儿计算部分
            // Every fetal weight entry is created from its name alone. None gets a calculator,
            // delegate or mode list in this constructor.
            Efw = CreateBaseType("Efw");
            EfwByHadlock1 = CreateBaseType("EfwByHadlock1");
            EfwByHadlock2 = CreateBaseType("EfwByHadlock2");
            EfwByHadlock3 = CreateBaseType("EfwByHadlock3");
            EfwByHadlock4 = CreateBaseType("EfwByHadlock4");
            EfwByHadlock5 = CreateBaseType("EfwByHadlock5");
            EfwByCampbell = CreateBaseType("EfwByCampbell");
            EfwByShepard = CreateBaseType("EfwByShepard");
            EfwByShepard_Warsof = CreateBaseType("EfwByShepard_Warsof");
            EfwByMerz1 = CreateBaseType("EfwByMerz1");
            EfwByMerz2 = CreateBaseType("EfwByMerz2");
            EfwByHansmann1 = CreateBaseType("EfwByHansmann1");
            EfwByHansmann2 = CreateBaseType("EfwByHansmann2");
            EfwByShinozuka1 = CreateBaseType("EfwByShinozuka1");
            EfwByShinozuka2 = CreateBaseType("EfwByShinozuka2");
            EfwByShinozuka3 = CreateBaseType("EfwByShinozuka3");
            EfwByTokyo = CreateBaseType("EfwByTokyo");
            EfwByOsaka = CreateBaseType("EfwByOsaka");
            EfwByRichards_Berkowitz = CreateBaseType("EfwByRichards_Berkowitz");
            EfwByJSUM = CreateBaseType("EfwByJSUM");
            #endregion

            #region 多普勒测量区
            // The ByEd and ByMd variants share ResistivityIndexCal and CreateTwoLocation, and only
            // their names differ. ResistivityIndex further down is their true counterpart, with
            // CreateResistivityIndex.
            ResistivityIndexTwoLocationByEd = CreateBaseType("ResistivityIndexTwoLocationByEd", new ResistivityIndexCal(), false, CreateTwoLocation, ModeTypeEnum.D);
            ResistivityIndexTwoLocationByMd = CreateBaseType("ResistivityIndexTwoLocationByMd", new ResistivityIndexCal(), false, CreateTwoLocation, ModeTypeEnum.D);
            MaxPgTwoLocation = CreateBaseType("MaxPgTwoLocation", new MaxPGCal(), false, CreateTwoLocation, ModeTypeEnum.D);
            // The heart rate entry is registered for D and M, in that order.
            Hr = CreateBaseType("Hr", new HeartRateCalculator(), false, CreateHR, ModeTypeEnum.D, ModeTypeEnum.M);
            // Strain has no delegate and StrainRatio uses CreateStrainRatio, both in U mode.
            Strain = CreateBaseType("Strain", new StrainCal(), false, null, ModeTypeEnum.U);
            StrainRatio = CreateBaseType("StrainRatio", new StrainRatioCal(), false, CreateStrainRatio, ModeTypeEnum.U);

            Rect = CreateBaseType("Rect", new RectCal(),false,null,ModeTypeEnum.B);
            // QpQs and MultiQpQs both use AbRatioCal in D mode. Only MultiQpQs is true, and each
            // has its own creation delegate.
            QpQs = CreateBaseType("QpQs", new AbRatioCal(), false, CreateQpQs, ModeTypeEnum.D);
            MultiQpQs = CreateBaseType("MultiQpQs", new AbRatioCal(), true, CreateMultiQpQs, ModeTypeEnum.D);
            FlowAreaByVTI = CreateBaseType("FlowAreaByVTI", new FlowAreaByVtiCal(), false, CreateFlowAreaByVTI, ModeTypeEnum.D);
            ResistivityIndex = CreateBaseType("ResistivityIndex", new ResistivityIndexCal(), true, CreateResistivityIndex, ModeTypeEnum.D);
            FlowVol = CreateBaseType("FlowVol", new FlowVolumeCal(), false, CreateFlowVol,ModeTypeEnum.D);
            Sv = CreateBaseType("Sv", new SVCal(), false, CreateSv, ModeTypeEnum.D);

            // All five trace entries use DopplerTraceCalBase and CreateDopplerTrace in D mode. The
            // automatic and semi-automatic ones are false, and the two SemiManual entries are
            // true.
            DopplerTrace = CreateBaseType("DopplerTrace", new DopplerTraceCalBase(), false, CreateDopplerTrace, ModeTypeEnum.D);
            SemiautoTrace = CreateBaseType("SemiautoTrace", new DopplerTraceCalBase(), false, CreateDopplerTrace, ModeTypeEnum.D);
            AutoDopplerTrace = CreateBaseType("AutoDopplerTrace", new DopplerTraceCalBase(), false, CreateDopplerTrace, ModeTypeEnum.D);
            SemiManualTrace = CreateBaseType("SemiManualTrace", new DopplerTraceCalBase(), true, CreateDopplerTrace, ModeTypeEnum.D);
            SemiManualTraceByFlowVol = CreateBaseType("SemiManualTraceByFlowVol", new DopplerTraceCalBase(), true, CreateDopplerTrace, ModeTypeEnum.D);
            // PISA is registered for D mode here, even though it is a flow convergence
            // measurement.
            PISA = CreateBaseType("PISA", new PisaCal(), false, CreatePisa, ModeTypeEnum.D);
            #endregion

            // Runs after every CreateBaseType call in this constructor, so it sees all entries
            // registered in this file. Moving any registration below this line would leave that
            // entry out of whatever this call computes.
            UpdateOptionalBaseTypes();
        }
    }
}
