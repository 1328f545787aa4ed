namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// Units of measured values. The callers spell one unit in several ways (cm, Cm, CM, Centimeter ...);
    /// every spelling of one unit shares its value. Quantity names (Distance, Velocity ...) are units of
    /// their own.
    /// </summary>
    public enum Unit
    {
        /// <summary>Empty</summary>
        Empty = 0,
        /// <summary>Same as Empty.</summary>
        None = Empty,
        /// <summary>Same as Empty.</summary>
        Null = Empty,
        /// <summary>Same as Empty.</summary>
        Undefine = Empty,
        /// <summary>Same as Empty.</summary>
        Undefined = Empty,
        /// <summary>Same as Empty.</summary>
        Unknown = Empty,
        /// <summary>Same as Empty.</summary>
        UNKNOWN = Empty,
        /// <summary>Same as Empty.</summary>
        Normal = Empty,

        /// <summary>Percent</summary>
        Percent = 1,
        /// <summary>Same as Percent.</summary>
        Percentage = Percent,

        /// <summary>Percentile</summary>
        Percentile = 2,

        /// <summary>Ratio</summary>
        Ratio = 3,
        /// <summary>Same as Ratio.</summary>
        MillimetrePerMillimetre = Ratio,

        /// <summary>Order</summary>
        Order = 4,

        /// <summary>Pixel</summary>
        Pixel = 5,

        /// <summary>SquarePixel</summary>
        SquarePixel = 6,

        /// <summary>Centimeter</summary>
        Centimeter = 7,
        /// <summary>Same as Centimeter.</summary>
        Cm = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        CM = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        cm = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        CentiMeter = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        CENTIMETER = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        DistanceCM = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        DisplacementCm = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        VelocityCm = Centimeter,
        /// <summary>Same as Centimeter.</summary>
        IDENT_UNIT_cm_10 = Centimeter,

        /// <summary>Millimeter</summary>
        Millimeter = 8,
        /// <summary>Same as Millimeter.</summary>
        Mm = Millimeter,
        /// <summary>Same as Millimeter.</summary>
        mm = Millimeter,
        /// <summary>Same as Millimeter.</summary>
        MilliM = Millimeter,
        /// <summary>Same as Millimeter.</summary>
        MilliMeter = Millimeter,
        /// <summary>Same as Millimeter.</summary>
        millimeter = Millimeter,
        /// <summary>Same as Millimeter.</summary>
        LengthMm = Millimeter,

        /// <summary>M</summary>
        M = 9,

        /// <summary>Inch</summary>
        Inch = 10,

        /// <summary>Foot</summary>
        Foot = 11,

        /// <summary>Second</summary>
        Second = 12,
        /// <summary>Same as Second.</summary>
        sec = Second,

        /// <summary>Minute</summary>
        Minute = 13,

        /// <summary>Hour</summary>
        Hour = 14,

        /// <summary>Millisecond</summary>
        Millisecond = 15,
        /// <summary>Same as Millisecond.</summary>
        MS = Millisecond,

        /// <summary>Day</summary>
        Day = 16,
        /// <summary>Same as Day.</summary>
        DAY = Day,
        /// <summary>Same as Day.</summary>
        GestationalAge_Days = Day,

        /// <summary>Week</summary>
        Week = 17,
        /// <summary>Same as Week.</summary>
        WEEK = Week,

        /// <summary>WeekDay</summary>
        WeekDay = 18,
        /// <summary>Same as WeekDay.</summary>
        WeekPlusDay = WeekDay,

        /// <summary>Same as WeekDay.</summary>
        week_day = WeekDay,

        /// <summary>MONTH</summary>
        MONTH = 19,

        /// <summary>Tick</summary>
        Tick = 20,
        /// <summary>Same as Tick.</summary>
        TICKS = Tick,

        /// <summary>Degree</summary>
        Degree = 21,
        /// <summary>Same as Degree.</summary>
        deg = Degree,
        /// <summary>Same as Degree.</summary>
        IDENT_UNIT_deg_30 = Degree,

        /// <summary>Radian</summary>
        Radian = 22,

        /// <summary>Gram</summary>
        Gram = 23,
        /// <summary>Same as Gram.</summary>
        G = Gram,
        /// <summary>Same as Gram.</summary>
        g = Gram,
        /// <summary>Same as Gram.</summary>
        gram = Gram,

        /// <summary>Milligram</summary>
        Milligram = 24,

        /// <summary>Microgram</summary>
        Microgram = 25,

        /// <summary>Nanogram</summary>
        Nanogram = 26,

        /// <summary>Kilogram</summary>
        Kilogram = 27,
        /// <summary>Same as Kilogram.</summary>
        KG = Kilogram,
        /// <summary>Same as Kilogram.</summary>
        kilograms = Kilogram,

        /// <summary>Pound</summary>
        Pound = 28,

        /// <summary>Ounce</summary>
        Ounce = 29,
        /// <summary>Same as Ounce.</summary>
        OunceUS = Ounce,

        /// <summary>SquarecentiMeter</summary>
        SquarecentiMeter = 30,
        /// <summary>Same as SquarecentiMeter.</summary>
        SquareCentimeter = SquarecentiMeter,
        /// <summary>Same as SquarecentiMeter.</summary>
        SquareCentiMeter = SquarecentiMeter,
        /// <summary>Same as SquarecentiMeter.</summary>
        cm2 = SquarecentiMeter,
        /// <summary>Same as SquarecentiMeter.</summary>
        CM2 = SquarecentiMeter,
        /// <summary>Same as SquarecentiMeter.</summary>
        Centimeter2 = SquarecentiMeter,
        /// <summary>Same as SquarecentiMeter.</summary>
        IDENT_UNIT_cm2_50 = SquarecentiMeter,

        /// <summary>SquaremilliMeter</summary>
        SquaremilliMeter = 31,
        /// <summary>Same as SquaremilliMeter.</summary>
        SquareMilliMeter = SquaremilliMeter,
        /// <summary>Same as SquaremilliMeter.</summary>
        AreaMm2 = SquaremilliMeter,

        /// <summary>SquareMeter</summary>
        SquareMeter = 32,
        /// <summary>Same as SquareMeter.</summary>
        m2 = SquareMeter,

        /// <summary>CubiccentiMeter</summary>
        CubiccentiMeter = 33,
        /// <summary>Same as CubiccentiMeter.</summary>
        CubicCentiMeter = CubiccentiMeter,
        /// <summary>Same as CubiccentiMeter.</summary>
        cm3 = CubiccentiMeter,
        /// <summary>Same as CubiccentiMeter.</summary>
        CM3 = CubiccentiMeter,
        /// <summary>Same as CubiccentiMeter.</summary>
        Centimeter3 = CubiccentiMeter,
        /// <summary>Same as CubiccentiMeter.</summary>
        CentimeterCube = CubiccentiMeter,

        /// <summary>CubicmilliMeter</summary>
        CubicmilliMeter = 34,

        /// <summary>milliLiter</summary>
        milliLiter = 35,
        /// <summary>Same as milliLiter.</summary>
        MilliLiter = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        Milliliter = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        Millilitre = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        ml = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        mL = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        ML = milliLiter,
        /// <summary>Same as milliLiter.</summary>
        IDENT_UNIT_ml_62 = milliLiter,

        /// <summary>Liter</summary>
        Liter = 36,

        /// <summary>CentimeterPerSecond</summary>
        CentimeterPerSecond = 37,
        /// <summary>Same as CentimeterPerSecond.</summary>
        cmPers = CentimeterPerSecond,
        /// <summary>Same as CentimeterPerSecond.</summary>
        CM_S = CentimeterPerSecond,
        /// <summary>Same as CentimeterPerSecond.</summary>
        IDENT_UNIT_cms_70 = CentimeterPerSecond,

        /// <summary>MilliMeterPerSecond</summary>
        MilliMeterPerSecond = 38,

        /// <summary>MeterPerSecond</summary>
        MeterPerSecond = 39,
        /// <summary>Same as MeterPerSecond.</summary>
        M_S = MeterPerSecond,

        /// <summary>CentimeterPerSquareSecond</summary>
        CentimeterPerSquareSecond = 40,
        /// <summary>Same as CentimeterPerSquareSecond.</summary>
        CentimeterPerSecondPower2 = CentimeterPerSquareSecond,
        /// <summary>Same as CentimeterPerSquareSecond.</summary>
        cmPers2 = CentimeterPerSquareSecond,

        /// <summary>MilliMeterPerSquareSecond</summary>
        MilliMeterPerSquareSecond = 41,

        /// <summary>CubicCentiMeterPerSecond</summary>
        CubicCentiMeterPerSecond = 42,

        /// <summary>milliLiterPerSecond</summary>
        milliLiterPerSecond = 43,
        /// <summary>Same as milliLiterPerSecond.</summary>
        IDENT_UNIT_mL_s_91 = milliLiterPerSecond,

        /// <summary>milliLiterPerMinute</summary>
        milliLiterPerMinute = 44,
        /// <summary>Same as milliLiterPerMinute.</summary>
        mlPermin = milliLiterPerMinute,

        /// <summary>LiterPerMinute</summary>
        LiterPerMinute = 45,
        /// <summary>Same as LiterPerMinute.</summary>
        LiterPerMin = LiterPerMinute,
        /// <summary>Same as LiterPerMinute.</summary>
        LPerMin = LiterPerMinute,

        /// <summary>GramPerCubicCentimeter</summary>
        GramPerCubicCentimeter = 46,

        /// <summary>GramPerMilliLiter</summary>
        GramPerMilliLiter = 47,

        /// <summary>GramPerMLPerML</summary>
        GramPerMLPerML = 48,

        /// <summary>NanogramPerMilliLiter</summary>
        NanogramPerMilliLiter = 49,
        /// <summary>Same as NanogramPerMilliLiter.</summary>
        ngPerML = NanogramPerMilliLiter,

        /// <summary>ngPerMLPerCM3</summary>
        ngPerMLPerCM3 = 50,

        /// <summary>g_dL</summary>
        g_dL = 51,

        /// <summary>mg_dL</summary>
        mg_dL = 52,

        /// <summary>mmol_L</summary>
        mmol_L = 53,

        /// <summary>mmHg</summary>
        mmHg = 54,
        /// <summary>Same as mmHg.</summary>
        MMHG = mmHg,
        /// <summary>Same as mmHg.</summary>
        Millimeter_Hg = mmHg,

        /// <summary>mV</summary>
        mV = 55,

        /// <summary>Hz</summary>
        Hz = 56,

        /// <summary>KHz</summary>
        KHz = 57,

        /// <summary>bpm</summary>
        bpm = 58,
        /// <summary>Same as bpm.</summary>
        BPM = bpm,

        /// <summary>CubiccentiMeterPerSquareMeter</summary>
        CubiccentiMeterPerSquareMeter = 59,

        /// <summary>milliLiterPerSquareMeter</summary>
        milliLiterPerSquareMeter = 60,
        /// <summary>Same as milliLiterPerSquareMeter.</summary>
        MilliLiterPerMSquare = milliLiterPerSquareMeter,
        /// <summary>Same as milliLiterPerSquareMeter.</summary>
        MillilitrePerSquareMeter = milliLiterPerSquareMeter,
        /// <summary>Same as milliLiterPerSquareMeter.</summary>
        mlPerm2 = milliLiterPerSquareMeter,

        /// <summary>CubiccentiMeterPerSecondPerSquareMeter</summary>
        CubiccentiMeterPerSecondPerSquareMeter = 61,

        /// <summary>milliLiterPerSecondPerSquareMeter</summary>
        milliLiterPerSecondPerSquareMeter = 62,

        /// <summary>CubiccentiMeterPerMinutePerSquareMeter</summary>
        CubiccentiMeterPerMinutePerSquareMeter = 63,

        /// <summary>milliLiterPerMinutePerSquareMeter</summary>
        milliLiterPerMinutePerSquareMeter = 64,

        /// <summary>LiterPerMinutePerSquareMeter</summary>
        LiterPerMinutePerSquareMeter = 65,
        /// <summary>Same as LiterPerMinutePerSquareMeter.</summary>
        LiterPerMinPerMSquare = LiterPerMinutePerSquareMeter,
        /// <summary>Same as LiterPerMinutePerSquareMeter.</summary>
        LiterPerMinuteSquareMeter = LiterPerMinutePerSquareMeter,
        /// <summary>Same as LiterPerMinutePerSquareMeter.</summary>
        LPerMinLPerM2 = LiterPerMinutePerSquareMeter,

        /// <summary>RevolutionPerSecond</summary>
        RevolutionPerSecond = 66,
        /// <summary>Same as RevolutionPerSecond.</summary>
        circumferencePers = RevolutionPerSecond,
        /// <summary>Same as RevolutionPerSecond.</summary>
        MeanVcf = RevolutionPerSecond,

        /// <summary>milliLiterPerBeat</summary>
        milliLiterPerBeat = 67,

        /// <summary>HourPer24Hr</summary>
        HourPer24Hr = 68,

        /// <summary>Vcs</summary>
        Vcs = 69,

        /// <summary>Vcm3</summary>
        Vcm3 = 70,

        /// <summary>Acceleration</summary>
        Acceleration = 71,

        /// <summary>Angle</summary>
        Angle = 72,

        /// <summary>Area</summary>
        Area = 73,

        /// <summary>Distance</summary>
        Distance = 74,

        /// <summary>DistanceArea</summary>
        DistanceArea = 75,

        /// <summary>Frequency</summary>
        Frequency = 76,

        /// <summary>HeartRate</summary>
        HeartRate = 77,

        /// <summary>Pressure</summary>
        Pressure = 78,

        /// <summary>Time</summary>
        Time = 79,

        /// <summary>UltrasoundTime</summary>
        UltrasoundTime = 80,

        /// <summary>Velocity</summary>
        Velocity = 81,

        /// <summary>VolumeTime</summary>
        VolumeTime = 82,

        /// <summary>Volume</summary>
        Volume = 83,

        /// <summary>CubicPixel</summary>
        CubicPixel = 84,
    }
}
