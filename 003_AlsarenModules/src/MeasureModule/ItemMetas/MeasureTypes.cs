using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Models.Adorners.DopplerTraces;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
	public static partial class MeasureTypes
	{
		// The base types are built by the static constructor in MeasureTypes.Registration.cs (declared in
		// MeasureTypes.BaseTypes.cs); these initializers call a constructor that exists nowhere.
#if MEASURETYPES_FIRST_COPY_FIELDS
		public static readonly BaseType Depth = new BaseType
			(
			"Depth",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Depth),
			MeasureType.BMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType MDepth = new BaseType
			(
			"MDepth",
			typeof(Alsaren.Modules.MeasureModule.Primitives.MDepth),
			MeasureType.MMeasure,
			true,
			AnnotationType.MFilter
			);

		public static readonly BaseType Velocity = new BaseType
			(
			"Velocity",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Velocity),
			MeasureType.DMeasure,
			true
			);

		public static readonly BaseType Angle = new BaseType
			(
			"Angle",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Angle),
			MeasureType.BMeasure,
			false,
			AnnotationType.Angle
			);

		public static readonly BaseType HipTwoAngle = new BaseType
			(
			"HipTwoAngle",
			typeof(Alsaren.Modules.MeasureModule.Primitives.HipTwoAngle),
			MeasureType.HMeasure,
			false,
			AnnotationType.Angle
			);

		public static readonly BaseType HipOneRay = new BaseType
			(
			"HipOneRay",
			typeof(Alsaren.Modules.MeasureModule.Primitives.HipOneRay),
			MeasureType.HMeasure,
			false,
			AnnotationType.Angle
			);

		public static readonly BaseType HipTwoRay = new BaseType
			(
			"HipTwoRay",
			typeof(Alsaren.Modules.MeasureModule.Primitives.HipTwoRay),
			MeasureType.HMeasure,
			false,
			AnnotationType.Angle
			);

		public static readonly BaseType Ray = new BaseType
			(
			"Ray",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Ray),
			MeasureType.BMeasure,
			false,
			AnnotationType.Angle
			);

		public static readonly BaseType Distance = new BaseType
			(
			"Distance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Distance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType CurveLengthSpline = new BaseType
			(
			"CurveLengthSpline",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CurveLengthSpline),
			MeasureType.BMeasure,
			false,
			AnnotationType.Spline
			);

		public static readonly BaseType CurveLengthPolyline = new BaseType
			(
			"CurveLengthPolyline",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CurveLengthPolyline),
			MeasureType.BMeasure,
			false,
			AnnotationType.Polyline
			);

		public static readonly BaseType CurveLengthTrace = new BaseType
			(
			"CurveLengthTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CurveLengthTrace),
			MeasureType.BMeasure,
			false,
			AnnotationType.Trace
			);

		/// <summary>
		/// Multi-method types like this one have no annotation of their own. The annotation comes
		/// from whichever method is picked.
		/// </summary>
		public static readonly BaseType CurveLength = new BaseType
			(
			"CurveLength",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CurveLength),
			MeasureType.BMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType VerticalDistance = new BaseType
			(
			"VerticalDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VerticalDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType DepthToBaseLine = new BaseType
			(
			"DepthToBaseLine",
			typeof(Alsaren.Modules.MeasureModule.Primitives.DepthToBaseLine),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AreaPerimeterEllipse = new BaseType
			(
			"AreaPerimeterEllipse",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeterEllipse),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType AreaPerimeterSpline = new BaseType
			(
			"AreaPerimeterSpline",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeterSpline),
			MeasureType.BMeasure,
			false,
			AnnotationType.Spline
			);

		public static readonly BaseType AreaPerimeterPolyline = new BaseType
			(
			"AreaPerimeterPolyline",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeterPolyline),
			MeasureType.BMeasure,
			false,
			AnnotationType.Polyline
			);

		public static readonly BaseType AreaPerimeterTrace = new BaseType
			(
			"AreaPerimeterTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeterTrace),
			MeasureType.BMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType AreaPerimeterTwoDistance = new BaseType
			(
			"AreaPerimeterTwoDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeterTwoDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType AreaPerimeter = new BaseType
			(
			"AreaPerimeter",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaPerimeter),
			MeasureType.BMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType Pht = new BaseType
			(
			"Pht",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Pht),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType VolumeOneDistance = new BaseType
			(
			"VolumeOneDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VolumeOneDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType VolumeEllipse = new BaseType
			(
			"VolumeEllipse",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VolumeEllipse),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType VolumeTwoDistance = new BaseType
			(
			"VolumeTwoDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VolumeTwoDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType VolumeThreeDistance = new BaseType
			(
			"VolumeThreeDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VolumeThreeDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType AreaStraightLine = new BaseType
			(
			"AreaStraightLine",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine),
			MeasureType.BMeasure,
			false,
			AnnotationType.LineArea
			);

		public static readonly BaseType Volume = new BaseType
			(
			"Volume",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Volume),
			MeasureType.BMeasure,
			false
            );

		public static readonly BaseType AutoBladder = new BaseType
			(
			"AutoBladder",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoBladder),
			MeasureType.BMeasure,
			true
			);

		public static readonly BaseType Bladder = new BaseType
			(
			"Bladder",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Bladder),
			MeasureType.BMeasure,
			true
			);

		public static readonly BaseType AbRatioTwoDepth = new BaseType
			(
			"AbRatioTwoDepth",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoDepth),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoVelocity = new BaseType
			(
			"AbRatioTwoVelocity",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoVelocity),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoArea = new BaseType
			(
			"AbRatioTwoArea",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoArea),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoDistance = new BaseType
			(
			"AbRatioTwoDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoVerticalDistance = new BaseType
			(
			"AbRatioTwoVerticalDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoVerticalDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoTimeSpan = new BaseType
			(
			"AbRatioTwoTimeSpan",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoTimeSpan),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AbRatioTwoSlope = new BaseType
			(
			"AbRatioTwoSlope",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatioTwoSlope),
			MeasureType.BMeasure,
			false,
			AnnotationType.Ray
			);

		public static readonly BaseType AbRatio = new BaseType
			(
			"AbRatio",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AbRatio),
			MeasureType.BMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType StenosisTwoArea = new BaseType
			(
			"StenosisTwoArea",
			typeof(Alsaren.Modules.MeasureModule.Primitives.StenosisTwoArea),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType StenosisTwoDistance = new BaseType
			(
			"StenosisTwoDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.StenosisTwoDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType StenosisTwoVerticalDistance = new BaseType
			(
			"StenosisTwoVerticalDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.StenosisTwoVerticalDistance),
			MeasureType.BMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType Stenosis = new BaseType
			(
			"Stenosis",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Stenosis),
			MeasureType.BMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType ManualTrace = new BaseType
			(
			"ManualTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ManualTrace),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType TwoManualTrace = new BaseType
			(
			"TwoManualTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TwoManualTrace),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType AutoIMT = new BaseType
			(
			"AutoIMT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoIMT),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType AutoIMTBilateral = new BaseType
			(
			"AutoIMTBilateral",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoIMTBilateral),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType SemiAutoIMT = new BaseType
			(
			"SemiAutoIMT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SemiAutoIMT),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType ManualIMT = new BaseType
			(
			"ManualIMT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ManualIMT),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType IMT = new BaseType
			(
			"IMT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.IMT),
			MeasureType.FMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType AutoNT = new BaseType
			(
			"AutoNT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoNT),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType SemiAutoNT = new BaseType
			(
			"SemiAutoNT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SemiAutoNT),
			MeasureType.FMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType NT = new BaseType
			(
			"NT",
			typeof(Alsaren.Modules.MeasureModule.Primitives.NT),
			MeasureType.FMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType Bnd = new BaseType
			(
			"Bnd",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Bnd),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType HcBpdOfd = new BaseType
			(
			"HcBpdOfd",
			typeof(Alsaren.Modules.MeasureModule.Primitives.HcBpdOfd),
			MeasureType.FMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType Afi = new BaseType
			(
			"Afi",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Afi),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType AutoOBDistance = new BaseType
			(
			"AutoOBDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoOBDistance),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);
		public static readonly BaseType AutoPerimeter = new BaseType
			(
			"AutoPerimeter",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoPerimeter),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType OBDistance = new BaseType
			(
			"OBDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBDistance),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);
        public static readonly BaseType GS = new BaseType
            (
            "GS",
            typeof(Alsaren.Modules.MeasureModule.Primitives.GS),
            MeasureType.FMeasure,
            false,
            AnnotationType.Distance
            );


		public static readonly BaseType HC = new BaseType
			(
			"HC",
			typeof(Alsaren.Modules.MeasureModule.Primitives.HC),
			MeasureType.FMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType AC = new BaseType
			(
			"AC",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AC),
			MeasureType.FMeasure,
			false,
			AnnotationType.Ellipse
			);

		public static readonly BaseType OBRatioFLAC = new BaseType
			(
			"OBRatioFLAC",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioFLAC),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType OBRatioFLHC = new BaseType
			(
			"OBRatioFLHC",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioFLHC),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType OBRatioHCAC = new BaseType
			(
			"OBRatioHCAC",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioHCAC),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType OBRatioFLBPD = new BaseType
			(
			"OBRatioFLBPD",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioFLBPD),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType OBRatioBPDOFD = new BaseType
			(
			"OBRatioBPDOFD",
			typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioBPDOFD),
			MeasureType.FMeasure,
			false,
			AnnotationType.Distance
			);
        public static readonly BaseType OBRatioTCDAC = new BaseType
           (
           "OBRatioTCDAC",
           typeof(Alsaren.Modules.MeasureModule.Primitives.OBRatioTCDAC),
           MeasureType.FMeasure,
           false,
           AnnotationType.Distance
           );

		public static readonly BaseType CardiacAxis = new BaseType
			(
			"CardiacAxis",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CardiacAxis),
			MeasureType.CMeasure,
			false,
			AnnotationType.Spline
			);

        public static readonly BaseType LvStudy = new BaseType
            (
            "LvStudy",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvStudy),
            MeasureType.CMeasure,
            false,
			AnnotationType.Multiple,
            isMultiMethod: true
            );

        public static readonly BaseType LvStudyLineSeqments = new BaseType
            (
            "LvStudyLineSeqments",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvStudyLineSeqments),
            MeasureType.CMeasure,
            false,
            AnnotationType.Multiple
            );

        public static readonly BaseType LvStudyByLineGroup = new BaseType
            (
            "LvStudyByLineGroup",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvStudyByLineGroup),
            MeasureType.CMeasure,
            false
            );

        public static readonly BaseType LvSimpleTissue = new BaseType
            (
            "LvSimpleTissue",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvSimpleTissue),
            MeasureType.CMeasure,
            false,
            AnnotationType.Multiple
            );

        public static readonly BaseType LvSimpleTissueTm = new BaseType
            (
            "LvSimpleTissueTm",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvSimpleTissueTm),
            MeasureType.CMeasure,
            false,
            AnnotationType.Multiple
            );

		public static readonly BaseType LvSinglePlane = new BaseType
			(
			"LvSinglePlane",
			typeof(Alsaren.Modules.MeasureModule.Primitives.LvSinglePlane),
			MeasureType.CMeasure,
			false
			);

        public static readonly BaseType LvMultiAreaDistacne = new BaseType
            (
            "LvMultiAreaDistacne",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvMultiAreaDistacne),
            MeasureType.CMeasure,
            false
            );

        public static readonly BaseType LvSimpson = new BaseType
            (
            "LvSimpson",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvSimpson),
            MeasureType.CMeasure,
            false,
            isMultiMethod: true
            );

        public static readonly BaseType LvSingleSimpson = new BaseType
            (
            "LvSingleSimpson",
            typeof(Alsaren.Modules.MeasureModule.Primitives.LvSingleSimpson),
            MeasureType.CMeasure,
            false
            );

        public static readonly BaseType SimpsonPath = new BaseType
            (
            "Simpson Path",
            typeof(Alsaren.Modules.MeasureModule.Primitives.SimpsonPath),
            MeasureType.CMeasure,
            false
            );

        public static readonly BaseType SimpsonTrace = new BaseType
            (
            "Simpson Trace",
            typeof(Alsaren.Modules.MeasureModule.Primitives.SimpsonTrace),
            MeasureType.CMeasure,
            false,
			AnnotationType.Trace
            );

        public static readonly BaseType SimpsonAutoTrace = new BaseType
            (
            "SimpsonAuto",
            typeof(Alsaren.Modules.MeasureModule.Primitives.SimpsonAutoTrace),
            MeasureType.CMeasure,
            false,
			AnnotationType.Trace
            );

        /// <summary>
        /// Its name is taken from SimpsonPath.Name, so SimpsonPath must be initialised first.
        /// Static fields initialise in the order they are written, so moving this one above
        /// SimpsonPath would read null.
        /// </summary>
        public static readonly BaseType MultiSimpsonPath = new BaseType
            (
            string.Format("{0}Multi", SimpsonPath.Name),
            typeof(Alsaren.Modules.MeasureModule.Primitives.MultiSimpsonPath),
            MeasureType.CMeasure,
            false,
            isMultiMethod: true
            );

		public static readonly BaseType TimeSpan = new BaseType
			(
			"TimeSpan",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TimeSpan),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType Slope = new BaseType
			(
			"Slope",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Slope),
			MeasureType.CMeasure,
			false,
			AnnotationType.Ray
			);

        public static readonly BaseType SlopeDoppler = new BaseType
           (
           "SlopeDoppler",
           typeof(Alsaren.Modules.MeasureModule.Primitives.SlopeDoppler),
           MeasureType.CMeasure,
           false,
           AnnotationType.Ray
           );

		public static readonly BaseType TwoDistanceBase = new BaseType
			(
			"TwoDistanceBase",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TwoDistanceBase),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType TwoVerticalDistance = new BaseType
			(
			"TwoVerticalDistance",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TwoVerticalDistance),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType ResidualUrine = new BaseType
			(
			"ResidualUrine",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ResidualUrine),
			MeasureType.CMeasure,
			false,
			AnnotationType.Volume
			);

		public static readonly BaseType EfCube = new BaseType
			(
			"EfCube",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfCube),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType EfTeich = new BaseType
			(
			"EfTeich",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfTeich),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType IvsThck = new BaseType
			(
			"IvsThck",
			typeof(Alsaren.Modules.MeasureModule.Primitives.IvsThck),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType TwoDistanceAverage = new BaseType
			(
			"TwoDistanceAverage",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TwoDistanceAverage),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType MVcf = new BaseType
			(
			"MVcf",
			typeof(Alsaren.Modules.MeasureModule.Primitives.MVcf),
			MeasureType.CMeasure,
			false
			);

		public static readonly BaseType Ef = new BaseType
			(
			"Ef",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Ef),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType FS = new BaseType
			(
			"FS",
			typeof(Alsaren.Modules.MeasureModule.Primitives.FS),
			MeasureType.CMeasure,
			false
			);

		public static readonly BaseType ThreeDistanceMean = new BaseType
			(
			"ThreeDistanceMean",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ThreeDistanceMean),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);
		public static readonly BaseType ThreeDistanceMax = new BaseType
			(
			"ThreeDistanceMax",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ThreeDistanceMax),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);
		public static readonly BaseType VasPlaqueSplitter = new BaseType
			(
			"VasPlaqueSplitter",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VasPlaqueSplitter),
			MeasureType.CMeasure,
			false,
			AnnotationType.Distance
			);
        public static readonly BaseType VasPlaqueLine = new BaseType
			(
			"VasPlaqueLine",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VasPlaqueLine),
			MeasureType.CMeasure,
			false,
			AnnotationType.Spline
			);
        public static readonly BaseType VasPlaques = new BaseType
            (
            "VasPlaques",
			typeof(Alsaren.Modules.MeasureModule.Primitives.VasPlaques),
			MeasureType.CMeasure,
            false,
            AnnotationType.Spline
            );
		

		public static readonly BaseType PSAD = new BaseType
			(
			"PSAD",
			typeof(Alsaren.Modules.MeasureModule.Primitives.PSAD),
			MeasureType.CMeasure,
			false
			);

		public static readonly BaseType FlowVelocity = new BaseType
			(
			"FlowVelocity",
			typeof(Alsaren.Modules.MeasureModule.Primitives.FlowVelocity),
			MeasureType.DMeasure,
			false,
			AnnotationType.TraceVelocity
			);

		public static readonly BaseType FlowVelocityProfile = new BaseType
			(
			"FlowVelocityProfile",
			typeof(Alsaren.Modules.MeasureModule.Primitives.FlowVelocityProfile),
			MeasureType.DMeasure,
			false,
			AnnotationType.TraceVelocity
			);

		public static readonly BaseType CFVP = new BaseType
			(
			"CFVP",
			typeof(Alsaren.Modules.MeasureModule.Primitives.CFVP),
			MeasureType.DMeasure,
			false,
			AnnotationType.TraceVelocity
			);

		public static readonly BaseType Efw = new BaseType
			(
			"Efw",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Efw),
			MeasureType.FMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType EfwByHadlock1 = new BaseType
			(
			"EfwByHadlock1",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHadlock1),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHadlock2 = new BaseType
			(
			"EfwByHadlock2",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHadlock2),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHadlock3 = new BaseType
			(
			"EfwByHadlock3",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHadlock3),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHadlock4 = new BaseType
			(
			"EfwByHadlock4",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHadlock4),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHadlock5 = new BaseType
			(
			"EfwByHadlock5",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHadlock5),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByCampbell = new BaseType
			(
			"EfwByCampbell",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByCampbell),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByShepard = new BaseType
			(
			"EfwByShepard",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByShepard),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByShepard_Warsof = new BaseType
			(
			"EfwByShepard_Warsof",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByShepard_Warsof),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByMerz1 = new BaseType
			(
			"EfwByMerz1",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByMerz1),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByMerz2 = new BaseType
			(
			"EfwByMerz2",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByMerz2),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHansmann1 = new BaseType
			(
			"EfwByHansmann1",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHansmann1),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByHansmann2 = new BaseType
			(
			"EfwByHansmann2",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByHansmann2),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByShinozuka1 = new BaseType
			(
			"EfwByShinozuka1",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByShinozuka1),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByShinozuka2 = new BaseType
			(
			"EfwByShinozuka2",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByShinozuka2),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByShinozuka3 = new BaseType
			(
			"EfwByShinozuka3",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByShinozuka3),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByTokyo = new BaseType
			(
			"EfwByTokyo",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByTokyo),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByOsaka = new BaseType
			(
			"EfwByOsaka",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByOsaka),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByRichards_Berkowitz = new BaseType
			(
			"EfwByRichards_Berkowitz",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByRichards_Berkowitz),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		public static readonly BaseType EfwByJSUM = new BaseType
			(
			"EfwByJSUM",
			typeof(Alsaren.Modules.MeasureModule.Primitives.EfwByJSUM),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);
		public static readonly BaseType ResistivityIndexTwoLocationByEd = new BaseType
			(
			"ResistivityIndexTwoLocationByEd",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ResistivityIndexTwoLocationByEd),
			MeasureType.DMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType ResistivityIndexTwoLocationByMd = new BaseType
			(
			"ResistivityIndexTwoLocationByMd",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ResistivityIndexTwoLocationByMd),
			MeasureType.DMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType ResistivityIndexByPSED = new BaseType
			(
			"ResistivityIndexByPSED",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ResistivityIndexByPSED),
			MeasureType.DMeasure,
			false
			);

		public static readonly BaseType MaxPgTwoLocation = new BaseType
			(
			"MaxPgTwoLocation",
			typeof(Alsaren.Modules.MeasureModule.Primitives.MaxPgTwoLocation),
			MeasureType.DMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType TeiIndex = new BaseType
			(
			"TeiIndex",
			typeof(Alsaren.Modules.MeasureModule.Primitives.TeiIndex),
			MeasureType.DMeasure,
			false,
			AnnotationType.Distance
			);

		public static readonly BaseType Hr = new BaseType
			(
			"Hr",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Hr),
			MeasureType.DMeasure,
			true,
			AnnotationType.Distance
			);
		
		/// <summary>
		/// These are the outputs a top-level Doppler trace offers by default. CreateSv disables the
		/// same names one by one.
		/// </summary>
		private static readonly string[] DefaultDopplerTraceWorkingOutputs = 
		{
			"PS", "ED", "MD", "HR", "Acceleration", "AT", "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)"
		};

		public static readonly BaseType QpQs = new BaseType
			(
			"QpQs",
			typeof(Alsaren.Modules.MeasureModule.Primitives.QpQs),
			MeasureType.DMeasure,
			false,
			AnnotationType.Multiple
			);

		public static readonly BaseType MultiQpQs = new BaseType
			(
			"MultiQpQs",
			typeof(Alsaren.Modules.MeasureModule.Primitives.MultiQpQs),
			MeasureType.DMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType FlowAreaByVTI = new BaseType
			(
			"FlowAreaByVTI",
			typeof(Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI),
			MeasureType.DMeasure,
			false,
			AnnotationType.Multiple
			);

		public static readonly BaseType ResistivityIndex = new BaseType
			(
			"ResistivityIndex",
			typeof(Alsaren.Modules.MeasureModule.Primitives.ResistivityIndex),
			MeasureType.DMeasure,
			false,
			isMultiMethod: true
			);

		public static readonly BaseType FlowVol = new BaseType
			(
			"FlowVol",
			typeof(Alsaren.Modules.MeasureModule.Primitives.FlowVolume),
			MeasureType.DMeasure,
			false,
			AnnotationType.Multiple
			);

		public static readonly BaseType Sv = new BaseType
			(
			"Sv",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SV),
			MeasureType.DMeasure,
			false,
			AnnotationType.Multiple
			);

		/// <summary>
		/// The type's name is "DpTrace", which differs from its field name, so lookups by name must
		/// use "DpTrace".
		/// </summary>
		public static readonly BaseType DopplerTrace = new BaseType
			(
			"DpTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.DopplerTrace),
			MeasureType.DMeasure,
			false,
			AnnotationType.Trace,
			isMultiMethod: true
			);

		public static readonly BaseType SemiautoTrace = new BaseType
			(
			"SemiautoTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SemiautoTrace),
			MeasureType.DMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType AutoDopplerTrace = new BaseType
			(
			"AutoDopplerTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.AutoDopplerTrace),
			MeasureType.DMeasure,
			false,
			AnnotationType.Trace
			);

		public static readonly BaseType SemiManualTrace = new BaseType
			(
			"SemiManualTrace",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SemiManualTrace),
			MeasureType.DMeasure,
			false,
			AnnotationType.Trace,
			isMultiMethod: true
			);

		public static readonly BaseType SemiManualTraceByFlowVol = new BaseType
			(
			"SemiManualTraceByFlowVol",
			typeof(Alsaren.Modules.MeasureModule.Primitives.SemiManualTraceByFlowVol),
			MeasureType.DMeasure,
			false,
			AnnotationType.Trace,
			isMultiMethod: true
			);

		public static readonly BaseType PISA = new BaseType
			(
			"PISA",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Pisa),
			MeasureType.DMeasure,
			false,
			AnnotationType.Multiple
			);

		public static readonly BaseType Strain = new BaseType
			(
			"Strain",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Strain),
			MeasureType.DMeasure,
			false
			);

		public static readonly BaseType StrainRatio = new BaseType
			(
			"StrainRatio",
			typeof(Alsaren.Modules.MeasureModule.Primitives.StrainRatio),
			MeasureType.DMeasure,
			false
			);

		public static readonly BaseType Rect = new BaseType
			(
			"Rect",
			typeof(Alsaren.Modules.MeasureModule.Primitives.Rect),
			MeasureType.FMeasure,
			false,
			AnnotationType.Filter
			);

		/// <summary>
		/// A type with no primitive, meant as the empty choice.
		/// </summary>
		public static readonly BaseType None = new BaseType
			(
			"None",
			null
			);

		private static readonly NamedList<BaseType> _baseTypes;
		private static readonly NamedList<BaseType> _disabledBaseTypes;
		private static readonly Dictionary<string, Unit> _units;
#endif
		
		/// <summary>
		/// The area-perimeter methods, with Trace as the default. The order of the list is the
		/// order in which the methods are offered.
		/// </summary>
		private static MeasureMetaSection CreateAreaPerimeter(BaseType baseType)
		{
			var measures = new List<MeasureMetaSection>
			{
				CreateItemMetaSection(AreaPerimeterTwoDistance, "LW", "L&W", true),
				CreateItemMetaSection(AreaPerimeterEllipse, "Ellipse", null, true),
				CreateItemMetaSection(AreaPerimeterPolyline, "Polygon", null, true),
				CreateItemMetaSection(AreaPerimeterSpline, "Spline", null, true),
				CreateItemMetaSection(AreaPerimeterTrace, "Trace", null, true)
			};

			return CreateItemMetaSection(baseType, null, null, false, measures, "Trace");
		}

		/// <summary>
		/// Builds one stroke volume child of a Qp/Qs pair, made of a diameter Distance and a
		/// SemiManualTrace VTI. diam and vti are the labels shown for each.
		/// </summary>
		private static MeasureMetaSection CreateSV(string id, string description, string diam, string vti)
		{
			var subMeasures = new List<MeasureMetaSection>
			{
				CreateItemMetaSection(Distance, SV.ItemDiamKey, diam, true),
				CreateItemMetaSection(SemiManualTrace, SV.ItemTraceKey, vti, true)
			};

			MeasureMetaSection measure = CreateItemMetaSection(Sv, id, description, true, null, null, "SV");
			measure.AddRange(subMeasures);
			return measure;
		}

		private static MeasureMetaSection CreateQpQs(BaseType baseType)
		{
			return CreateQpQs(baseType, null, "RVOT", "LVOT");
		}

		/// <summary>
		/// The labels come from qp and qs. For example, "RVOT" gives "RVOT Diam" and "RVOT VTI".
		/// When id is null or empty the section is top level.
		/// </summary>
		private static MeasureMetaSection CreateQpQs(BaseType baseType, string id, string qp, string qs)
		{
			var subMeasures = new List<MeasureMetaSection>
			{
				CreateSV
				(
					TwoSV.QpKey,
					"Qp",
					string.Format("{0} Diam", qp),
					string.Format("{0} VTI", qp)
				),
				CreateSV
				(
					TwoSV.QsKey,
					"Qs",
					string.Format("{0} Diam", qs),
					string.Format("{0} VTI", qs)
				)
			};

            return CreateItemMetaSectionFull(baseType, id, null, string.IsNullOrEmpty(id), null, null, subMeasures);
        }

		/// <summary>
		/// Offers two named Qp/Qs pairs, RVOT/LVOT and Pulmonic/Systemic, as methods of one
		/// multi-method measure.
		/// </summary>
		private static MeasureMetaSection CreateMultiQpQs(BaseType baseType)
        {
            var subMeasures =  new List<MeasureMetaSection>
            {
                CreateQpQs(QpQs, "RVOT/LVOT", "RVOT", "LVOT"),
                CreateQpQs(QpQs, "Pulmonic/Systemic", "Pulmonic", "Systemic")
            };

            return CreateItemMetaSection(baseType, null, null, false, subMeasures);
        }

        /// <summary>
        /// Stroke volume built from an outflow diameter and a semi-manual VTI trace. The trace
        /// exposes only VTI and marks it indispensable. The placeholder and all the usual Doppler
        /// outputs are disabled, so only VTI is offered.
        /// </summary>
        private static MeasureMetaSection CreateSv(BaseType baseType)
		{
			List<KeyValuePair<string, string>> vtiMeta = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "VTI"),
				CreateAvailableArg(MeasureParam.AvailableMethodsKey, new[] {"Semiauto", "Manual"}),
				new KeyValuePair<string, string>(MeasureParam.ValidHeartCycleNeededKey, false.ToString(CultureInfo.InvariantCulture))
			};

			var vtiOutputMeta = new List<KeyValuePair<string, string>>
			{
				CreateAvailableArg(MeasureParam.OutputsKey, new[] {"VTI"})
			};

			var vtiOutputParamMeta = new Dictionary<string, List<KeyValuePair<string, string>>>();
			vtiOutputParamMeta[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>>
			{
				CreatePlaceHoldArg(false),
				new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
			};
			vtiOutputParamMeta["VTI"] = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture))
			};
			// This list must stay in step with DefaultDopplerTraceWorkingOutputs so that every
			// default output gets disabled.
			foreach (var name in new[] {"PS", "ED", "MD", "HR", "Acceleration", "AT", "PS/ED", "ED/PS", "PI", "PI(MD)", "RI", "RI(MD)"})
            {
				vtiOutputParamMeta[name] = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture))
				};
            }

			var subMeasures = new List<MeasureMetaSection>
			{
				CreateItemMetaSectionFull(Distance, SV.ItemDiamKey,
					new List<KeyValuePair<string, string>>
					{
						new KeyValuePair<string, string>(MeasureParam.DescriptionKey, SV.ItemDiamKey)
					}, true, null, null, null),
				CreateItemMetaSectionFull(SemiManualTrace, SV.ItemTraceKey, vtiMeta, false, vtiOutputMeta, vtiOutputParamMeta, null)
			};

			return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subMeasures);
		}

		/// <summary>
		/// Flow area by VTI uses an outflow diameter and two VTI traces. Each trace's only
		/// indispensable output is VTI.
		/// </summary>
		private static MeasureMetaSection CreateFlowAreaByVTI(BaseType baseType)
		{
			var subMeasures = new List<MeasureMetaSection>();
			subMeasures.Add(CreateItemMetaSectionFull(Distance, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTDiamKey,
				new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>(MeasureParam.DescriptionKey, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTDiamKey)
				}, true, null, null, null));
			subMeasures.Add(CreateDopplerTraceMeta(SemiManualTrace, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemOTTraceKey,
				null, false, null, null, null, null, "VTI"));
			subMeasures.Add(CreateDopplerTraceMeta(SemiManualTrace, Alsaren.Modules.MeasureModule.Primitives.FlowAreaByVTI.ItemVTITraceKey,
				null, false, null, null, null, null, "VTI"));
			return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subMeasures);
		}

		/// <summary>
		/// Flow volume uses a vessel diameter and a time-averaged trace. TAMEAN is the primary
		/// output, and TAMAX is offered as well.
		/// </summary>
		private static MeasureMetaSection CreateFlowVol(BaseType baseType)
		{
			var subMeasures = new List<MeasureMetaSection>();
			subMeasures.Add(CreateItemMetaSectionFull(Distance, FlowVolume.ItemDiamKey,
				new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>(MeasureParam.DescriptionKey, FlowVolume.ItemDiamKey)
				}, true, null, null, null));
			subMeasures.Add(CreateDopplerTraceMeta(SemiManualTraceByFlowVol, FlowVolume.ItemTATraceKey,
				"TAMEAN", false, null, null, null, null, new[] { "TAMEAN", "TAMAX" }));
			return CreateItemMetaSectionFull(baseType, null, null, true, null, null, subMeasures);
		}

		/// <summary>
		/// PISA uses a radius and a VTI trace. The fixed units for the derived values (Vmax, RV,
		/// EROA and flow rate) are set through argsMeta.
		/// </summary>
		private static MeasureMetaSection CreatePisa(BaseType baseType)
		{
            var argsMeta = new Dictionary<string, List<KeyValuePair<string, string>>>();
            argsMeta[Pisa.PlaceholderKey] = new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(true) };
            argsMeta[Pisa.VmaxKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.Velocity) };
            argsMeta[Pisa.RVKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.Volume) };
            argsMeta[Pisa.EROAKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.DistanceArea) };
            argsMeta[Pisa.FlowRateKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.VolumeTime) };
            var subMeasures = new List<MeasureMetaSection>();
            subMeasures.Add(CreateItemMetaSectionFull(Distance, Pisa.RadiusKey,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey, Pisa.RadiusKey)
                }, true, null, null, null));
            subMeasures.Add(CreateDopplerTraceMeta(SemiManualTrace, Pisa.VTIKey, null, false, null, null, null, null, "VTI"));
            return CreateItemMetaSectionFull(baseType, null, null, true, null, argsMeta, subMeasures);
		}

		/// <summary>
		/// Only the five trace types are handled. Any other BaseType throws
		/// InvalidOperationException.
		/// </summary>
		private static MeasureMetaSection CreateDopplerTrace(BaseType baseType)
		{
			if (baseType == SemiautoTrace || baseType == AutoDopplerTrace || baseType == DopplerTrace)
			{
				return CreateDopplerTraceMeta(baseType);
			}
			// SemiManualTrace lets the user pick Auto, Semiauto or Manual as child methods.
			// Semiauto is the default.
			if (baseType == SemiManualTrace)
			{
				var subMeasures = new List<MeasureMetaSection>();

				subMeasures.Add(CreateDopplerTraceMeta(AutoDopplerTrace, "Auto", "Auto", true));
				subMeasures.Add(CreateDopplerTraceMeta(SemiautoTrace, "Semiauto", "Semiauto", true));
				subMeasures.Add(CreateDopplerTraceMeta(DopplerTrace, "Manual", "Manual", true));

				return CreateDopplerTraceMeta(baseType, supportedMethods: subMeasures,
					defaultMethod: "Semiauto");
			}
			// Under SemiManualTraceByFlowVol, every child offers only SemiManual as its trace
			// mode. Auto and Semiauto default to "SemiManual;Manual", and Manual defaults to the
			// same single mode it offers.
			if (baseType == SemiManualTraceByFlowVol)
			{
				// traceMethods fills the defaultTraceMethod slot and traceDefaultMethod fills the
				// traceMethods slot, because the two are passed positionally.
				string traceMethods = DopplerTraceEnums.ConvertToString(ASEType.SemiManual);
				string traceDefaultMethod = string.Format("{0};{1}",
					DopplerTraceEnums.ConvertToString(ASEType.SemiManual),
					DopplerTraceEnums.ConvertToString(ASEType.Manual));
				var subMeasures = new List<MeasureMetaSection>();

				subMeasures.Add(CreateDopplerTraceMeta(AutoDopplerTrace, "Auto", "Auto"
					, true, null, null, traceMethods, traceDefaultMethod));
				subMeasures.Add(CreateDopplerTraceMeta(SemiautoTrace, "Semiauto",
					"Semiauto", true, null, null, traceMethods, traceDefaultMethod));
				subMeasures.Add(CreateDopplerTraceMeta(DopplerTrace, "Manual", "Manual",
					true, null, null, traceMethods, traceMethods));

				return CreateDopplerTraceMeta(baseType, supportedMethods: subMeasures,
					defaultMethod: "Semiauto");
			}
			throw new InvalidOperationException();
			
		}

		/// <summary>
		/// Builds the settings for one Doppler trace measure. Trace mode options apply only to
		/// SemiautoTrace, AutoDopplerTrace and DopplerTrace, direction and heart-cycle options only
		/// to AutoDopplerTrace, and method lists only to multi-method types.
		/// </summary>
		private static MeasureMetaSection CreateDopplerTraceMeta(BaseType baseType, string id = null,
			string description = null, bool isChildMethod = false, List<MeasureMetaSection> supportedMethods = null,
			string defaultMethod = null, string defaultTraceMethod = null, string traceMethods = null, 
			params string[] workingOutputs)
		{
			var allArgsMeta = new List<KeyValuePair<string, string>>();
			if (baseType == SemiautoTrace || baseType == AutoDopplerTrace || baseType == DopplerTrace)
			{
                // With no default given, the trace mode starts as SemiIntegral.
                if (string.IsNullOrEmpty(defaultTraceMethod))
                    defaultTraceMethod = DopplerTraceEnums.ConvertToString(ASEType.SemiIntegral);

				// The mode list is a semicolon-joined string. SemiautoTrace and AutoDopplerTrace
				// list three modes (SemiIntegral;SemiManual;Manual), while DopplerTrace lists only
				// the first two.
				if (string.IsNullOrEmpty(traceMethods))
				{
					traceMethods = string.Format("{0};{1}", DopplerTraceEnums.ConvertToString(ASEType.SemiIntegral),
						DopplerTraceEnums.ConvertToString(ASEType.SemiManual));
					if (baseType == SemiautoTrace || baseType == AutoDopplerTrace)
					{
						traceMethods += ";" + DopplerTraceEnums.ConvertToString(ASEType.Manual);
					}
				}
				allArgsMeta.AddRange(CreateConfigurableArg(MeasureParam.DopplerTraceModeKey, defaultTraceMethod, traceMethods));
			}
			
			if (baseType == AutoDopplerTrace)
            {
				string traceDirectionDefaultMethod = DopplerTraceEnums.ConvertToString(ASEOrientation.Positive);
				string traceDirectionMethods = string.Format("{0};{1};{2}",
					DopplerTraceEnums.ConvertToString(ASEOrientation.Positive),
					DopplerTraceEnums.ConvertToString(ASEOrientation.Negative),
					DopplerTraceEnums.ConvertToString(ASEOrientation.Both));
				allArgsMeta.AddRange(CreateConfigurableArg(MeasureParam.DopplerTraceDirectionKey, traceDirectionDefaultMethod, traceDirectionMethods));

				// Two heart cycles is the default, chosen from the "1;2;3;4;5" options below. The
				// default must be one of those options.
				string waveDefaultMethod = 2.ToString(CultureInfo.InvariantCulture);
				string waveMethods = "1;2;3;4;5";
				allArgsMeta.AddRange(CreateConfigurableArg(MeasureParam.HeartCycleKey, waveDefaultMethod, waveMethods));
			}

			if (!string.IsNullOrEmpty(description))
			{
				allArgsMeta.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
			}

			// Method lists and the working method are written only for multi-method types, so for
			// other types supportedMethods and defaultMethod add no settings here.
			if (baseType.IsMultiMethod)
			{
				if (supportedMethods != null && supportedMethods.Count > 0)
				{
					string supportedMethodValues = string.Empty;
					// Each sub-measure's Name is joined with ';'. With no default given, the first
					// Name becomes the default. For example, Auto, Semiauto and Manual give
					// "Auto;Semiauto;Manual" with default "Auto".
					foreach (var subMeasure in supportedMethods)
					{
						supportedMethodValues += subMeasure.Name + ";";
						if (string.IsNullOrEmpty(defaultMethod))
						{
							defaultMethod = subMeasure.Name;
						}
					}
					// Drops the trailing separator left by the loop, turning "A;B;" into "A;B".
					supportedMethodValues = supportedMethodValues.TrimEnd(new[] {';'});
					allArgsMeta.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey,
						supportedMethodValues));
				}

				if (!string.IsNullOrEmpty(defaultMethod))
				{
					allArgsMeta.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, defaultMethod));
				}
			}
			
			var workingArgsMeta = (Dictionary<string, List<KeyValuePair<string, string>>>)null;
			var workingOutputMeta = (List<KeyValuePair<string, string>>)null;
            // A top-level trace gets an enabled placeholder as its primary output and offers the
            // full list of default Doppler outputs. Child methods get none of this unless
            // workingOutputs is given.
            if (!isChildMethod)
			{
				workingArgsMeta = new Dictionary<string, List<KeyValuePair<string, string>>>();
				workingArgsMeta[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(true) };
				workingOutputMeta = new List<KeyValuePair<string, string>>();
				workingOutputMeta.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, MeasureParam.PlaceholderKey));
				workingOutputMeta.Add(CreateAvailableArg(MeasureParam.OutputsKey, DefaultDopplerTraceWorkingOutputs));
			}

			// Explicit working outputs take priority. They replace the placeholder with a disabled
			// one and make the first entry both the primary output and an indispensable one. A
			// list that contains the placeholder key is ignored.
			if (workingOutputs != null && workingOutputs.Length > 0 && !workingOutputs.Contains(MeasureParam.PlaceholderKey))
			{
				if (workingArgsMeta == null)
					workingArgsMeta = new Dictionary<string, List<KeyValuePair<string, string>>>();
				workingArgsMeta[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>> { CreatePlaceHoldArg(false), new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture)) };
				var output = workingOutputs[0];
				workingArgsMeta[output] = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture)) };
				if (workingOutputMeta == null)
					workingOutputMeta = new List<KeyValuePair<string, string>>();
				// On a top-level trace this adds a second PrimaryOutputKey and OutputsKey pair
				// after the placeholder pair, so both pairs end up in the list.
				workingOutputMeta.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, output));
				workingOutputMeta.Add(CreateAvailableArg(MeasureParam.OutputsKey, workingOutputs));
			}
			
			return CreateItemMetaSectionFull(baseType, id, allArgsMeta, !isChildMethod, workingOutputMeta, workingArgsMeta,
				supportedMethods);
		}

		
		/// <summary>
		/// Builds an area sub-measure whose only indispensable output is Area, with Perimeter
		/// disabled, plus a straight line. A calculator section is added when the area section has
		/// none, so that those output settings always have a place to go.
		/// </summary>
		private static MeasureMetaSection CreateAreaStraightLine(BaseType baseType, string id, string description,
			BaseType areaBaseType, string area, string line)
		{
			var subSubMeasures = CreateItemMetaSection(areaBaseType, Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.AreaKey, area, true, null, null, "Area");
			var calculatorSection = subSubMeasures.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
			if (calculatorSection == null)
			{
				calculatorSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
				subSubMeasures.Add(calculatorSection);
			}

            // This check is always true after the block above. The update still needs the
            // reference passed in.
            if (calculatorSection != null)
            {
                var paramArgs = new Dictionary<string, List<KeyValuePair<string, string>>>();
                paramArgs["Area"] = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(MeasureParam.DescriptionKey, area), new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(CultureInfo.InvariantCulture)) };
                paramArgs["Perimeter"] = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(CultureInfo.InvariantCulture)) } ;
                UpdateCalculatorSection(ref calculatorSection, null, paramArgs);
            }
            var subMeasures = new List<MeasureMetaSection>();
            subMeasures.Add(subSubMeasures);
			subMeasures.Add(CreateItemMetaSection(Distance, Alsaren.Modules.MeasureModule.Primitives.AreaStraightLine.LineKey, line, true));
            var argsMeta = new List<KeyValuePair<string, string>> ();
            if (!string.IsNullOrEmpty(description))
			{
				argsMeta.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
			}

			// Top level only when id is null or empty.
			return CreateItemMetaSectionFull(baseType, id, argsMeta, string.IsNullOrEmpty(id), null, null, subMeasures);
		}

		/// <summary>
		/// The default uses a traced area and a line labelled "H".
		/// </summary>
		private static MeasureMetaSection CreateAreaStraightLine(BaseType baseType)
		{
			return CreateAreaStraightLine(baseType, null, null, AreaPerimeterTrace, "Trace", "H");
		}
	}
}
