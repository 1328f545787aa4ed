/*
 * Holds measurement term keys as public const strings. C# copies const values into every
 * referencing assembly at compile time, so a changed value only reaches callers once they are
 * rebuilt. Values can contain spaces, slashes, parentheses, periods, percent signs and Greek
 * letters, and some differ from their identifiers. Code matching these terms should therefore use
 * the constant, not the identifier text.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static class MeasureTerms
    {
        public const string AC = "AC";

        public const string APTD = "APTD";

        public const string APAD = "APAD";

        public const string AxT = "AxT";

        public const string BD = "BD";

        public const string BPD = "BPD";

        public const string CLAV = "CLAV";

        public const string CRL = "CRL";

        public const string FIB = "FIB";

        public const string FL = "FL";

        public const string Ft = "Ft";

        public const string FTA = "FTA";

        public const string GS = "GS";

        public const string HC = "HC";

        public const string HL = "HL";

        public const string IOD = "IOD";

        public const string MAD = "MAD";

        public const string OFD = "OFD";

        public const string OOD = "OOD";

        public const string RAD = "RAD";

        public const string SL = "SL";

        public const string TAD = "TAD";

        public const string TCD = "TCD";

        public const string THD = "THD";

        public const string TIB = "TIB";

        public const string TTD = "TTD";

        public const string ULNA = "ULNA";

        public const string AFI = "AFI";

        public const string Baseline = "Baseline";

        public const string Depth = "Depth";

        public const string Distance = "Distance";

        public const string Perimeter = "Perimeter";

        public const string Area = "Area";

        public const string Volume = "Volume";

        public const string Angle = "Angle";

        /// <summary>
        /// The value begins with a percent sign that the identifier lacks.
        /// </summary>
        public const string Stenosis = "%Stenosis";

        /// <summary>
        /// The value is "A/B Ratio" with a slash and a space, not the identifier text.
        /// </summary>
        public const string AbRatio = "A/B Ratio";

        public const string Ratio = "Ratio";

        public const string Time = "Time";

        public const string Timespan = "Timespan";

        public const string Slope = "Slope";

        /// <summary>
        /// The value is only "Avg"; the identifier's Distance part does not appear in the string.
        /// </summary>
        public const string AvgDistance = "Avg";

        /// <summary>
        /// The value holds a space between its two parts.
        /// </summary>
        public const string TiEnv = "Ti Env";

        public const string Velocity = "Velocity";

        /// <summary>
        /// The value is the short form "Vmax", not "VelocityMax"; the same pattern holds for
        /// VelocityMean below.
        /// </summary>
        public const string VelocityMax = "Vmax";

        public const string VelocityMean = "Vmean";

        public const string HeartRate = "HR";

        public const string Acceleration = "Acceleration";

        public const string AT = "AT";

        public const string DT = "DT";

        public const string PS = "PS";

        public const string ED = "ED";

        /// <summary>
        /// PSED and EDPS are distinct keys whose values have the same two parts in opposite order.
        /// </summary>
        public const string PSED = "PS/ED";

        public const string EDPS = "ED/PS";

        public const string MD = "MD";

        public const string TAMAX = "TAMAX";

        public const string TAMEAN = "TAMEAN";

        public const string TAMIN = "TAMIN";

        public const string PI = "PI";

        /// <summary>
        /// The suffix sits in parentheses with no space, as in RIMD below.
        /// </summary>
        public const string PIMD = "PI(MD)";

        public const string RI = "RI";

        public const string RIMD = "RI(MD)";

        /// <summary>
        /// The value is upper case with a space, unlike most other values here.
        /// </summary>
        public const string FlowVol = "FLOW VOL";

        /// <summary>
        /// The value ends in "(MAX)", so the TAMAX in the identifier does not appear in the string.
        /// </summary>
        public const string FlowVolTAMAX = "FLOW VOL(MAX)";

        public const string FlowArea = "Flow Area";

        /// <summary>
        /// Max PG, Mean PG, MPG, MMPG, Peak PG and the plain PG further down are six separate
        /// strings; "Mean PG" and "MPG" do not match each other.
        /// </summary>
        public const string MaxPG = "Max PG";

        public const string MeanPG = "Mean PG";

        public const string MPG = "MPG";

        public const string MMPG = "MMPG";

        public const string PeakPG = "Peak PG";

        public const string Bladder = "Bladder";

        /// <summary>
        /// The value ends with a period, which must be kept for an exact match.
        /// </summary>
        public const string BladderVolume = "Bladder Vol.";

        public const string Renal = "Renal";

        /// <summary>
        /// The renal volume keys differ only in their parenthesised side suffix.
        /// </summary>
        public const string LeftRenalVolume = "Renal Vol.(L)";

        public const string RightRenalVolume = "Renal Vol.(R)";

        public const string Prostate = "Prostate";

        public const string BNR = "BNR";

        public const string BNS = "BNS";

        public const string BND = "BND";

        public const string DWT = "DWT";

        public const string RUV = "RUV";

        public const string UTDMAX = "UTDMAX";

        public const string RADMAX = "RADMAX";

        public const string Rectocele = "Rectocele";

        public const string LevatorHiatusStress = "Levator Hiatus Stress";

        /// <summary>
        /// Spelled out in full, unlike the "Vol." used in the bladder and renal volume values.
        /// </summary>
        public const string ProstateVolume = "Prostate Volume";

        public const string PSAD = "PSAD";

        public const string PSA = "PSA";

        public const string PPSA = "PPSA";

        /// <summary>
        /// The value has a space between PPSA and Coefficient.
        /// </summary>
        public const string PPSACoefficient = "PPSA Coefficient";

        /// <summary>
        /// The value is upper-case "LV" with a space, unlike the identifier.
        /// </summary>
        public const string LvStudy = "LV Study";

        public const string BSA = "BSA";

        public const string EDV = "EDV";

        public const string ESV = "ESV";

        public const string SI = "SI";

        public const string SV = "SV";

        public const string EF = "EF";

        public const string CO = "CO";

        public const string CI = "CI";

        public const string IVSd = "IVSd";

        public const string LVIDd = "LVIDd";

        public const string LVPWd = "LVPWd";

        public const string IVSs = "IVSs";

        public const string LVIDs = "LVIDs";

        public const string LVPWs = "LVPWs";

        public const string LVEDV = "LVEDV";

        public const string LVESV = "LVESV";

        /// <summary>
        /// The index and mass values use a space before "Index", and the ASE variants add a
        /// parenthesised suffix with no space.
        /// </summary>
        public const string LVIDdIndex = "LVIDd Index";

        public const string LVdMass = "LVd Mass";

        public const string LVdMassIndex = "LVd Mass Index";

        public const string LVdMassASE = "LVd Mass(ASE)";

        public const string LVdMassIndexASE = "LVd Mass Index(ASE)";

        public const string LVIDsIndex = "LVIDs Index";

        public const string LVsMass = "LVs Mass";

        public const string LVsMassIndex = "LVs Mass Index";

        public const string LVsMassASE = "LVs Mass(ASE)";

        public const string LVsMassIndexASE = "LVs Mass Index(ASE)";

        /// <summary>
        /// The percent sign is part of the value here and in the next two terms.
        /// </summary>
        public const string FS = "%FS";

        public const string PercentIVS = "%IVS";

        public const string PercentLVPW = "%LVPW";

        public const string LVET = "LVET";

        public const string RWT = "RWT";

        public const string MVcf = "MVcf";

        public const string Strain = "Strain";

        public const string EFW = "EFW";

        public const string Percentile = "Percentile";

        public const string GA = "GA";

        public const string EDD = "EDD";

        public const string TeiIndex = "Tei Index";

        public const string PG = "PG";

        public const string VTI = "VTI";

        /// <summary>
        /// The value puts Mean in parentheses after VTI.
        /// </summary>
        public const string VTIMean = "VTI(Mean)";

        /// <summary>
        /// The identifier itself holds a Greek letter, so the source file must keep an encoding
        /// that preserves it; the value prefixes the letter with "Angle ".
        /// </summary>
        public const string HIPα = "Angle α";

        public const string HIPβ = "Angle β";

        public const string PISA = "PISA";

        /// <summary>
        /// The value contains a period inside it.
        /// </summary>
        public const string MRAlsVel = "MR Als.Vel";

        public const string MRVmax = "MR Vmax";

        public const string MRRV = "MR RV";

        public const string MRFlowRate = "MR Flow Rate";

        public const string MRFraction = "MR Fraction";

        public const string MREROA = "MR EROA";
    }
}
