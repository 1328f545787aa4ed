namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    /// <summary>
    /// The base types that the static constructor in MeasureTypes.Registration.cs creates,
    /// declared as the first copy's field block (in MeasureTypes.cs, left out of the build)
    /// declares them, without its initializers.
    /// </summary>
    public static partial class MeasureTypes
    {
        /// <summary>The Depth base type.</summary>
        public static readonly BaseType Depth;

        /// <summary>The MDepth base type.</summary>
        public static readonly BaseType MDepth;

        /// <summary>The Velocity base type.</summary>
        public static readonly BaseType Velocity;

        /// <summary>The Angle base type.</summary>
        public static readonly BaseType Angle;

        /// <summary>The HipTwoAngle base type.</summary>
        public static readonly BaseType HipTwoAngle;

        /// <summary>The HipOneRay base type.</summary>
        public static readonly BaseType HipOneRay;

        /// <summary>The HipTwoRay base type.</summary>
        public static readonly BaseType HipTwoRay;

        /// <summary>The Ray base type.</summary>
        public static readonly BaseType Ray;

        /// <summary>The Distance base type.</summary>
        public static readonly BaseType Distance;

        /// <summary>The CurveLengthSpline base type.</summary>
        public static readonly BaseType CurveLengthSpline;

        /// <summary>The CurveLengthPolyline base type.</summary>
        public static readonly BaseType CurveLengthPolyline;

        /// <summary>The CurveLengthTrace base type.</summary>
        public static readonly BaseType CurveLengthTrace;

        /// <summary>The CurveLength base type.</summary>
        public static readonly BaseType CurveLength;

        /// <summary>The VerticalDistance base type.</summary>
        public static readonly BaseType VerticalDistance;

        /// <summary>The DepthToBaseLine base type.</summary>
        public static readonly BaseType DepthToBaseLine;

        /// <summary>The AreaPerimeterEllipse base type.</summary>
        public static readonly BaseType AreaPerimeterEllipse;

        /// <summary>The AreaPerimeterSpline base type.</summary>
        public static readonly BaseType AreaPerimeterSpline;

        /// <summary>The AreaPerimeterPolyline base type.</summary>
        public static readonly BaseType AreaPerimeterPolyline;

        /// <summary>The AreaPerimeterTrace base type.</summary>
        public static readonly BaseType AreaPerimeterTrace;

        /// <summary>The AreaPerimeterTwoDistance base type.</summary>
        public static readonly BaseType AreaPerimeterTwoDistance;

        /// <summary>The AreaPerimeter base type.</summary>
        public static readonly BaseType AreaPerimeter;

        /// <summary>The Pht base type.</summary>
        public static readonly BaseType Pht;

        /// <summary>The VolumeOneDistance base type.</summary>
        public static readonly BaseType VolumeOneDistance;

        /// <summary>The VolumeEllipse base type.</summary>
        public static readonly BaseType VolumeEllipse;

        /// <summary>The VolumeTwoDistance base type.</summary>
        public static readonly BaseType VolumeTwoDistance;

        /// <summary>The VolumeThreeDistance base type.</summary>
        public static readonly BaseType VolumeThreeDistance;

        /// <summary>The AreaStraightLine base type.</summary>
        public static readonly BaseType AreaStraightLine;

        /// <summary>The Volume base type.</summary>
        public static readonly BaseType Volume;

        /// <summary>The AutoBladder base type.</summary>
        public static readonly BaseType AutoBladder;

        /// <summary>The Bladder base type.</summary>
        public static readonly BaseType Bladder;

        /// <summary>The AbRatioTwoDepth base type.</summary>
        public static readonly BaseType AbRatioTwoDepth;

        /// <summary>The AbRatioTwoVelocity base type.</summary>
        public static readonly BaseType AbRatioTwoVelocity;

        /// <summary>The AbRatioTwoArea base type.</summary>
        public static readonly BaseType AbRatioTwoArea;

        /// <summary>The AbRatioTwoDistance base type.</summary>
        public static readonly BaseType AbRatioTwoDistance;

        /// <summary>The AbRatioTwoVerticalDistance base type.</summary>
        public static readonly BaseType AbRatioTwoVerticalDistance;

        /// <summary>The AbRatioTwoTimeSpan base type.</summary>
        public static readonly BaseType AbRatioTwoTimeSpan;

        /// <summary>The AbRatioTwoSlope base type.</summary>
        public static readonly BaseType AbRatioTwoSlope;

        /// <summary>The AbRatio base type.</summary>
        public static readonly BaseType AbRatio;

        /// <summary>The StenosisTwoArea base type.</summary>
        public static readonly BaseType StenosisTwoArea;

        /// <summary>The StenosisTwoDistance base type.</summary>
        public static readonly BaseType StenosisTwoDistance;

        /// <summary>The StenosisTwoVerticalDistance base type.</summary>
        public static readonly BaseType StenosisTwoVerticalDistance;

        /// <summary>The Stenosis base type.</summary>
        public static readonly BaseType Stenosis;

        /// <summary>The ManualTrace base type.</summary>
        public static readonly BaseType ManualTrace;

        /// <summary>The TwoManualTrace base type.</summary>
        public static readonly BaseType TwoManualTrace;

        /// <summary>The AutoIMT base type.</summary>
        public static readonly BaseType AutoIMT;

        /// <summary>The AutoIMTBilateral base type.</summary>
        public static readonly BaseType AutoIMTBilateral;

        /// <summary>The SemiAutoIMT base type.</summary>
        public static readonly BaseType SemiAutoIMT;

        /// <summary>The ManualIMT base type.</summary>
        public static readonly BaseType ManualIMT;

        /// <summary>The IMT base type.</summary>
        public static readonly BaseType IMT;

        /// <summary>The AutoNT base type.</summary>
        public static readonly BaseType AutoNT;

        /// <summary>The SemiAutoNT base type.</summary>
        public static readonly BaseType SemiAutoNT;

        /// <summary>The NT base type.</summary>
        public static readonly BaseType NT;

        /// <summary>The Bnd base type.</summary>
        public static readonly BaseType Bnd;

        /// <summary>The HcBpdOfd base type.</summary>
        public static readonly BaseType HcBpdOfd;

        /// <summary>The Afi base type.</summary>
        public static readonly BaseType Afi;

        /// <summary>The AutoOBDistance base type.</summary>
        public static readonly BaseType AutoOBDistance;

        /// <summary>The AutoPerimeter base type.</summary>
        public static readonly BaseType AutoPerimeter;

        /// <summary>The OBDistance base type.</summary>
        public static readonly BaseType OBDistance;

        /// <summary>The GS base type.</summary>
        public static readonly BaseType GS;

        /// <summary>The HC base type.</summary>
        public static readonly BaseType HC;

        /// <summary>The AC base type.</summary>
        public static readonly BaseType AC;

        /// <summary>The OBRatioFLAC base type.</summary>
        public static readonly BaseType OBRatioFLAC;

        /// <summary>The OBRatioFLHC base type.</summary>
        public static readonly BaseType OBRatioFLHC;

        /// <summary>The OBRatioHCAC base type.</summary>
        public static readonly BaseType OBRatioHCAC;

        /// <summary>The OBRatioFLBPD base type.</summary>
        public static readonly BaseType OBRatioFLBPD;

        /// <summary>The OBRatioBPDOFD base type.</summary>
        public static readonly BaseType OBRatioBPDOFD;

        /// <summary>The OBRatioTCDAC base type.</summary>
        public static readonly BaseType OBRatioTCDAC;

        /// <summary>The CardiacAxis base type.</summary>
        public static readonly BaseType CardiacAxis;

        /// <summary>The LvStudy base type.</summary>
        public static readonly BaseType LvStudy;

        /// <summary>The LvStudyLineSeqments base type.</summary>
        public static readonly BaseType LvStudyLineSeqments;

        /// <summary>The LvStudyByLineGroup base type.</summary>
        public static readonly BaseType LvStudyByLineGroup;

        /// <summary>The LvSimpleTissue base type.</summary>
        public static readonly BaseType LvSimpleTissue;

        /// <summary>The LvSimpleTissueTm base type.</summary>
        public static readonly BaseType LvSimpleTissueTm;

        /// <summary>The LvSinglePlane base type.</summary>
        public static readonly BaseType LvSinglePlane;

        /// <summary>The LvMultiAreaDistacne base type.</summary>
        public static readonly BaseType LvMultiAreaDistacne;

        /// <summary>The LvSimpson base type.</summary>
        public static readonly BaseType LvSimpson;

        /// <summary>The LvSingleSimpson base type.</summary>
        public static readonly BaseType LvSingleSimpson;

        /// <summary>The SimpsonPath base type.</summary>
        public static readonly BaseType SimpsonPath;

        /// <summary>The SimpsonTrace base type.</summary>
        public static readonly BaseType SimpsonTrace;

        /// <summary>The SimpsonAutoTrace base type.</summary>
        public static readonly BaseType SimpsonAutoTrace;

        /// <summary>The MultiSimpsonPath base type.</summary>
        public static readonly BaseType MultiSimpsonPath;

        /// <summary>The TimeSpan base type.</summary>
        public static readonly BaseType TimeSpan;

        /// <summary>The Slope base type.</summary>
        public static readonly BaseType Slope;

        /// <summary>The SlopeDoppler base type.</summary>
        public static readonly BaseType SlopeDoppler;

        /// <summary>The TwoDistanceBase base type.</summary>
        public static readonly BaseType TwoDistanceBase;

        /// <summary>The TwoVerticalDistance base type.</summary>
        public static readonly BaseType TwoVerticalDistance;

        /// <summary>The ResidualUrine base type.</summary>
        public static readonly BaseType ResidualUrine;

        /// <summary>The EfCube base type.</summary>
        public static readonly BaseType EfCube;

        /// <summary>The EfTeich base type.</summary>
        public static readonly BaseType EfTeich;

        /// <summary>The IvsThck base type.</summary>
        public static readonly BaseType IvsThck;

        /// <summary>The TwoDistanceAverage base type.</summary>
        public static readonly BaseType TwoDistanceAverage;

        /// <summary>The MVcf base type.</summary>
        public static readonly BaseType MVcf;

        /// <summary>The Ef base type.</summary>
        public static readonly BaseType Ef;

        /// <summary>The FS base type.</summary>
        public static readonly BaseType FS;

        /// <summary>The ThreeDistanceMean base type.</summary>
        public static readonly BaseType ThreeDistanceMean;

        /// <summary>The ThreeDistanceMax base type.</summary>
        public static readonly BaseType ThreeDistanceMax;

        /// <summary>The VasPlaqueSplitter base type.</summary>
        public static readonly BaseType VasPlaqueSplitter;

        /// <summary>The VasPlaqueLine base type.</summary>
        public static readonly BaseType VasPlaqueLine;

        /// <summary>The VasPlaques base type.</summary>
        public static readonly BaseType VasPlaques;

        /// <summary>The PSAD base type.</summary>
        public static readonly BaseType PSAD;

        /// <summary>The FlowVelocity base type.</summary>
        public static readonly BaseType FlowVelocity;

        /// <summary>The FlowVelocityProfile base type.</summary>
        public static readonly BaseType FlowVelocityProfile;

        /// <summary>The CFVP base type.</summary>
        public static readonly BaseType CFVP;

        /// <summary>The Efw base type.</summary>
        public static readonly BaseType Efw;

        /// <summary>The EfwByHadlock1 base type.</summary>
        public static readonly BaseType EfwByHadlock1;

        /// <summary>The EfwByHadlock2 base type.</summary>
        public static readonly BaseType EfwByHadlock2;

        /// <summary>The EfwByHadlock3 base type.</summary>
        public static readonly BaseType EfwByHadlock3;

        /// <summary>The EfwByHadlock4 base type.</summary>
        public static readonly BaseType EfwByHadlock4;

        /// <summary>The EfwByHadlock5 base type.</summary>
        public static readonly BaseType EfwByHadlock5;

        /// <summary>The EfwByCampbell base type.</summary>
        public static readonly BaseType EfwByCampbell;

        /// <summary>The EfwByShepard base type.</summary>
        public static readonly BaseType EfwByShepard;

        /// <summary>The EfwByShepard_Warsof base type.</summary>
        public static readonly BaseType EfwByShepard_Warsof;

        /// <summary>The EfwByMerz1 base type.</summary>
        public static readonly BaseType EfwByMerz1;

        /// <summary>The EfwByMerz2 base type.</summary>
        public static readonly BaseType EfwByMerz2;

        /// <summary>The EfwByHansmann1 base type.</summary>
        public static readonly BaseType EfwByHansmann1;

        /// <summary>The EfwByHansmann2 base type.</summary>
        public static readonly BaseType EfwByHansmann2;

        /// <summary>The EfwByShinozuka1 base type.</summary>
        public static readonly BaseType EfwByShinozuka1;

        /// <summary>The EfwByShinozuka2 base type.</summary>
        public static readonly BaseType EfwByShinozuka2;

        /// <summary>The EfwByShinozuka3 base type.</summary>
        public static readonly BaseType EfwByShinozuka3;

        /// <summary>The EfwByTokyo base type.</summary>
        public static readonly BaseType EfwByTokyo;

        /// <summary>The EfwByOsaka base type.</summary>
        public static readonly BaseType EfwByOsaka;

        /// <summary>The EfwByRichards_Berkowitz base type.</summary>
        public static readonly BaseType EfwByRichards_Berkowitz;

        /// <summary>The EfwByJSUM base type.</summary>
        public static readonly BaseType EfwByJSUM;

        /// <summary>The ResistivityIndexTwoLocationByEd base type.</summary>
        public static readonly BaseType ResistivityIndexTwoLocationByEd;

        /// <summary>The ResistivityIndexTwoLocationByMd base type.</summary>
        public static readonly BaseType ResistivityIndexTwoLocationByMd;

        /// <summary>The ResistivityIndexByPSED base type.</summary>
        public static readonly BaseType ResistivityIndexByPSED;

        /// <summary>The MaxPgTwoLocation base type.</summary>
        public static readonly BaseType MaxPgTwoLocation;

        /// <summary>The TeiIndex base type.</summary>
        public static readonly BaseType TeiIndex;

        /// <summary>The Hr base type.</summary>
        public static readonly BaseType Hr;

        /// <summary>The QpQs base type.</summary>
        public static readonly BaseType QpQs;

        /// <summary>The MultiQpQs base type.</summary>
        public static readonly BaseType MultiQpQs;

        /// <summary>The FlowAreaByVTI base type.</summary>
        public static readonly BaseType FlowAreaByVTI;

        /// <summary>The ResistivityIndex base type.</summary>
        public static readonly BaseType ResistivityIndex;

        /// <summary>The FlowVol base type.</summary>
        public static readonly BaseType FlowVol;

        /// <summary>The Sv base type.</summary>
        public static readonly BaseType Sv;

        /// <summary>The DopplerTrace base type.</summary>
        public static readonly BaseType DopplerTrace;

        /// <summary>The SemiautoTrace base type.</summary>
        public static readonly BaseType SemiautoTrace;

        /// <summary>The AutoDopplerTrace base type.</summary>
        public static readonly BaseType AutoDopplerTrace;

        /// <summary>The SemiManualTrace base type.</summary>
        public static readonly BaseType SemiManualTrace;

        /// <summary>The SemiManualTraceByFlowVol base type.</summary>
        public static readonly BaseType SemiManualTraceByFlowVol;

        /// <summary>The PISA base type.</summary>
        public static readonly BaseType PISA;

        /// <summary>The Strain base type.</summary>
        public static readonly BaseType Strain;

        /// <summary>The StrainRatio base type.</summary>
        public static readonly BaseType StrainRatio;

        /// <summary>The Rect base type.</summary>
        public static readonly BaseType Rect;
    }
}
