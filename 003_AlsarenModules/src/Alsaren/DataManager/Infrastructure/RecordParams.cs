namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>
    /// The scanner's imaging and calculation parameters, by which a mode's values are read and set
    /// and the scanner's own calculations are asked for.
    /// </summary>
    public enum RecordParams
    {
        /// <summary>Angle</summary>
        Angle,

        /// <summary>ApexBaseSeg</summary>
        ApexBaseSeg,

        /// <summary>AutoNT</summary>
        AutoNT,

        /// <summary>DATA_BIOMETRY_BPD</summary>
        DATA_BIOMETRY_BPD,

        /// <summary>DATA_BIOMETRY_FL</summary>
        DATA_BIOMETRY_FL,

        /// <summary>DATA_BIOMETRY_GA</summary>
        DATA_BIOMETRY_GA,

        /// <summary>DATA_BIOMETRY_OFD</summary>
        DATA_BIOMETRY_OFD,

        /// <summary>DATA_BIOMETRY_PERIMETER_AC</summary>
        DATA_BIOMETRY_PERIMETER_AC,

        /// <summary>DATA_BIOMETRY_PERIMETER_CA</summary>
        DATA_BIOMETRY_PERIMETER_CA,

        /// <summary>DEPTH</summary>
        DEPTH,

        /// <summary>FlowEnhance</summary>
        FlowEnhance,

        /// <summary>FlowLineProfile</summary>
        FlowLineProfile,

        /// <summary>FreehandROISixPtPoint</summary>
        FreehandROISixPtPoint,

        /// <summary>HEARTRATEVALUECANBESET</summary>
        HEARTRATEVALUECANBESET,

        /// <summary>ImagingParams_OrientationFlipHorizontal</summary>
        ImagingParams_OrientationFlipHorizontal,

        /// <summary>ImagingParams_OrientationFlipVertical</summary>
        ImagingParams_OrientationFlipVertical,

        /// <summary>OpenMeasure</summary>
        OpenMeasure,

        /// <summary>TissueFlowFlipUd</summary>
        TissueFlowFlipUd,
    }
}
