/*
 * Keeps a registry of measurement units and uses it to convert and format values. The static
 * constructor fills a map from each Unit to an entry that holds its display text, its base unit
 * and its scale. It then groups the units by base unit, so values convert only within a group,
 * through the ratio of the two scales. Most units format as a number plus unit text. Time units
 * override formatting to print days, a weeks-and-days string or a date read from tick counts. Each
 * formatter returns a two-element array: the value text, then the unit text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Documents;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule
{
    public static class UnitExtension
    {
        /// <summary>
        /// One registry entry. Scale is how many BaseUnit one Unit equals, so Inch has Scale 2.54
        /// against Centimeter. The two-argument constructor makes a unit its own base with Scale 1,
        /// which puts it into its own conversion group.
        /// </summary>
        private class UnitEx
        {
            public Unit Unit { get; private set; }

            public Unit BaseUnit { get; private set; }

            public float Scale { get; private set; }

            public string Description { get; private set; }

            public UnitEx(Unit unit, string description, Unit baseUnit, float scale)
            {
                Unit = unit;
                Description = description;
                Scale = scale;
                BaseUnit = baseUnit;
            }

            public UnitEx(Unit unit, string description)
                : this(unit, description, unit, 1)
            {
            }

            /// <summary>
            /// Returns the value text and the unit text. NaN or infinity gives two empty strings.
            /// Otherwise the digit count is read from the measure service settings on every call,
            /// so a settings change applies at once. For example, 12.3 cm with 2 digits gives
            /// "12.30" and "cm", with the current culture's decimal separator.
            /// </summary>
            public virtual string[] FormatedValue(float value, bool isNeedTranslate = false)
            {
                if (float.IsNaN(value) || float.IsInfinity(value))
                {
                    return new[] { string.Empty, string.Empty, };
                }

                var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                var digits = measureService.Settings.ResultDigits;
                // This binds to the ToString(float, int) extension below, because float has no
                // instance ToString that takes an int.
                return new[] { value.ToString(digits), Description };
            }
        }

        #region TimeUnit 
        /// <summary>
        /// Days print as whole numbers. Invalid input shows InvalidTimeSpanRepresentation instead
        /// of an empty string.
        /// </summary>
        private class Day : UnitEx
        {
            public Day()
                : base(Unit.Day, "Days")
            {
            }

            public override string[] FormatedValue(float value, bool isNeedTranslate = false)
            {
                if (float.IsNaN(value) || float.IsInfinity(value))
                {
                    return new[] { InvalidTimeSpanRepresentation, string.Empty, };
                }
                // Zero digits means the F0 format, which rounds rather than truncates, so 2.6 days
                // prints "3".
                return new[] { value.ToString(0), Description };
            }
        }

        /// <summary>
        /// The value is in weeks. The whole part gives the weeks, and the fraction times Scale (7)
        /// gives the days; both are truncated.
        /// </summary>
        private class Week : UnitEx
        {
            public Week()
                : base(Unit.Week, "Wks", Unit.Day, 7)
            {
            }

            public override string[] FormatedValue(float value, bool isNeedTranslate = false)
            {
                string fmtValue = InvalidTimeSpanRepresentation;
                if (!float.IsNaN(value) && !float.IsInfinity(value))
                {
                    var theValue = System.Math.Abs(value);
                    var wks = (int)System.Math.Truncate(theValue);
                    // For example, 3.5 gives wks = 3 and days = trunc(0.5 × 7) = 3, so the result
                    // is "3w3d". Abs drops the sign, and 0 gives an empty string because zero
                    // parts are left out.
                    var days = (int)System.Math.Truncate((theValue - wks) * Scale);

                    string wkTextInLanguage = "w";
                    string dayTextInLanguage = "d";
                    // With isNeedTranslate, the markers become the translated words for Weeks and
                    // Days instead of single letters.
                    if (isNeedTranslate == true)
                    {
                        wkTextInLanguage = TranslateHelper.Translate("Weeks", true, false);
                        dayTextInLanguage = TranslateHelper.Translate("Days", true, false);
                    }
                    var fmtWks = (wks > 0) ? string.Format("{0}{1}", wks, wkTextInLanguage) : string.Empty;
                    var fmtDays = (days > 0) ? string.Format("{0}{1}", days, dayTextInLanguage) : string.Empty;
                    fmtValue = string.Format("{0}{1}", fmtWks, fmtDays);
                }
                // The second element is empty because the week and day markers are already inside
                // the first.
                return new[] { fmtValue, string.Empty };

            }
        }

        /// <summary>
        /// Works like Week, except that days are rounded instead of truncated and a space follows
        /// the week part.
        /// </summary>
        private class WeekDay : UnitEx
        {
            public WeekDay()
                : base(Unit.WeekDay, "Wks", Unit.Day, 7)
            {
            }

            public override string[] FormatedValue(float value, bool isNeedTranslate = false)
            {
                string fmtValue = InvalidTimeSpanRepresentation;
                if (!float.IsNaN(value) && !float.IsInfinity(value))
                {
                    var theValue = System.Math.Abs(value);
                    var wks = (int)System.Math.Truncate(theValue);
                    // Math.Round rounds halves to even. So 1.5 weeks gives days = round(3.5) = 4
                    // and prints "1w 4d", while Week prints "1w3d".
                    var days = (int)System.Math.Round((theValue - wks) * Scale);
                    // Rounding can reach 7. For example, 3.99 gives round(6.93) = 7, and carrying
                    // it into the weeks prints "4w " instead of "3w 7d".
                    if (days >= 7)
                    {
                        days -= 7;
                        wks++;
                    }

                    string wkTextInLanguage = "w";
                    string dayTextInLanguage = "d";
                    if (isNeedTranslate == true)
                    {
                        wkTextInLanguage = TranslateHelper.Translate("Weeks", true, false);
                        dayTextInLanguage = TranslateHelper.Translate("Days", true, false);
                    }
                    var fmtWks = (wks > 0) ? string.Format("{0}{1} ", wks, wkTextInLanguage) : string.Empty;
                    var fmtDays = (days > 0) ? string.Format("{0}{1}", days, dayTextInLanguage) : string.Empty;
                    fmtValue = string.Format("{0}{1}", fmtWks, fmtDays);
                }
                return new[] { fmtValue, string.Empty };

            }
        }

        /// <summary>
        /// Reads the value as DateTime ticks and prints only the date, in the format taken from the
        /// Dateformat system parameter.
        /// </summary>
        private class Tick : UnitEx
        {
            public Tick()
                : base(Unit.Tick, string.Empty)
            { }

            public override string[] FormatedValue(float value, bool isNeedTranslate = false)
            {
                string ticks = string.Empty;
                if (!float.IsNaN(value) && !float.IsInfinity(value))
                {
                    // The DateTime constructor throws for tick counts outside its range, such as
                    // negative values.
                    var datetime = new System.DateTime((long)value);

                    var systemParam = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem("Dateformat");
                    string valueOfGivenKey = systemParam.GetAsString();

                    string dateFormat = valueOfGivenKey;
                    // If the setting gives null, the format falls back to month-day-year order.
                    dateFormat = dateFormat ?? "MM-dd-yyyy";
                    // ToLocalTime treats the Unspecified kind made here as UTC. The date is
                    // therefore shifted into the local time zone and can differ by a day.
                    ticks = datetime.ToLocalTime().ToString(dateFormat, CultureInfo.CurrentUICulture);
                }
                return new[] { ticks, string.Empty };
            }
        }
        #endregion

        /// <summary>
        /// _units maps each Unit to its entry. _unitGroups maps each base unit to every unit that
        /// converts through it, the base unit included.
        /// </summary>
        private static readonly Dictionary<Unit, UnitEx> _units;
        private static readonly Dictionary<Unit, List<Unit>> _unitGroups;

        /// <summary>
        /// Runs once, before the class is first used. A duplicate key in Initialize makes
        /// Dictionary.Add throw, and that shows up as a TypeInitializationException on every later
        /// use of the class.
        /// </summary>
        static UnitExtension()
        {
            // Read once here, so the invalid-time text used by Day, Week and WeekDay does not
            // change afterwards.
            InvalidTimeSpanRepresentation = ResourceManager.GetValue<string>("FactoryDebug", "InvalidTimeSpanRepresentation", "---");
            _units = new Dictionary<Unit, UnitEx>();
            _unitGroups = new Dictionary<Unit, List<Unit>>();
            Initialize();
        }

        private static void Initialize()
        {
            // Each Unit may be added only once. Entries built with two arguments are base units.
            // The others name a base unit and how many base units one of them equals.
            _units.Add(Unit.Empty, new UnitEx(Unit.Empty, string.Empty));
            _units.Add(Unit.Percent, new UnitEx(Unit.Percent, "%"));

            _units.Add(Unit.Centimeter, new UnitEx(Unit.Centimeter, "cm"));
            _units.Add(Unit.Millimeter, new UnitEx(Unit.Millimeter, "mm", Unit.Centimeter, 0.1f));
            _units.Add(Unit.Inch, new UnitEx(Unit.Inch, "in", Unit.Centimeter, 2.54f));
            _units.Add(Unit.Foot, new UnitEx(Unit.Foot, "ft", Unit.Centimeter, 30.48f));

            _units.Add(Unit.Second, new UnitEx(Unit.Second, "s"));
            _units.Add(Unit.Minute, new UnitEx(Unit.Minute, "min", Unit.Second, 60f));
            _units.Add(Unit.Hour, new UnitEx(Unit.Hour, "h", Unit.Second, 60f * 60));
            _units.Add(Unit.Millisecond, new UnitEx(Unit.Millisecond, "ms", Unit.Second, 0.001f));
            _units.Add(Unit.Day, new Day());
            _units.Add(Unit.Week, new Week());
            _units.Add(Unit.WeekDay, new WeekDay());
            _units.Add(Unit.Tick, new Tick());

            _units.Add(Unit.Degree, new UnitEx(Unit.Degree, "°"));
            _units.Add(Unit.Radian, new UnitEx(Unit.Radian, "rad", Unit.Degree, 57.29578f));

            _units.Add(Unit.Gram, new UnitEx(Unit.Gram, "g"));
            _units.Add(Unit.Milligram, new UnitEx(Unit.Milligram, "mg", Unit.Gram, 0.001f));
            _units.Add(Unit.Nanogram, new UnitEx(Unit.Nanogram, "ng", Unit.Gram, 1e-9f));
            _units.Add(Unit.Kilogram, new UnitEx(Unit.Kilogram, "kg", Unit.Gram, 1000f));
            _units.Add(Unit.Pound, new UnitEx(Unit.Pound, "lb", Unit.Gram, 453.59238f));
            _units.Add(Unit.Ounce, new UnitEx(Unit.Ounce, "oz", Unit.Gram, 28.349524f));

            _units.Add(Unit.SquarecentiMeter, new UnitEx(Unit.SquarecentiMeter, "cm²"));
            _units.Add(Unit.SquaremilliMeter, new UnitEx(Unit.SquaremilliMeter, "mm²", Unit.SquarecentiMeter, 1e-2f));
            _units.Add(Unit.SquareMeter, new UnitEx(Unit.SquareMeter, "m²", Unit.SquarecentiMeter, 10000f));

            _units.Add(Unit.CubiccentiMeter, new UnitEx(Unit.CubiccentiMeter, "cm³"));
            _units.Add(Unit.CubicmilliMeter, new UnitEx(Unit.CubicmilliMeter, "mm³", Unit.CubiccentiMeter, 1e-3f));
            _units.Add(Unit.milliLiter, new UnitEx(Unit.milliLiter, "ml", Unit.CubiccentiMeter, 1f));
            _units.Add(Unit.Liter, new UnitEx(Unit.Liter, "L", Unit.CubiccentiMeter, 1000f));

            _units.Add(Unit.CentimeterPerSecond, new UnitEx(Unit.CentimeterPerSecond, "cm/s"));
            _units.Add(Unit.MilliMeterPerSecond, new UnitEx(Unit.MilliMeterPerSecond, "mm/s", Unit.CentimeterPerSecond, 0.1f));
            _units.Add(Unit.MeterPerSecond, new UnitEx(Unit.MeterPerSecond, "m/s", Unit.CentimeterPerSecond, 100f));

            _units.Add(Unit.CentimeterPerSquareSecond, new UnitEx(Unit.CentimeterPerSquareSecond, "cm/s²"));
            _units.Add(Unit.MilliMeterPerSquareSecond, new UnitEx(Unit.MilliMeterPerSquareSecond, "mm/s²", Unit.CentimeterPerSquareSecond, 0.1f));

            _units.Add(Unit.CubicCentiMeterPerSecond, new UnitEx(Unit.CubicCentiMeterPerSecond, "cm³/s"));
            _units.Add(Unit.milliLiterPerSecond, new UnitEx(Unit.milliLiterPerSecond, "ml/s", Unit.CubicCentiMeterPerSecond, 1f));
            // A scale of 1f / 60f makes one ml/min worth 1/60 cm³/s, so 60 ml/min converts to 1
            // cm³/s.
            _units.Add(Unit.milliLiterPerMinute, new UnitEx(Unit.milliLiterPerMinute, "ml/min", Unit.CubicCentiMeterPerSecond, 1f / 60f));
            _units.Add(Unit.LiterPerMinute, new UnitEx(Unit.LiterPerMinute, "L/min", Unit.CubicCentiMeterPerSecond, 1000f / 60f));

            _units.Add(Unit.GramPerCubicCentimeter, new UnitEx(Unit.GramPerCubicCentimeter, "g/cm³"));
            _units.Add(Unit.GramPerMilliLiter, new UnitEx(Unit.GramPerMilliLiter, "g/ml", Unit.GramPerCubicCentimeter, 1.0f));
            _units.Add(Unit.NanogramPerMilliLiter, new UnitEx(Unit.NanogramPerMilliLiter, "ng/ml", Unit.GramPerCubicCentimeter, 1e-9f));

            _units.Add(Unit.mmHg, new UnitEx(Unit.mmHg, "mmHg"));
            _units.Add(Unit.mV, new UnitEx(Unit.mV, "mV"));
            _units.Add(Unit.Hz, new UnitEx(Unit.Hz, "Hz"));
            _units.Add(Unit.KHz, new UnitEx(Unit.KHz, "KHz", Unit.Hz, 1000f));
            _units.Add(Unit.bpm, new UnitEx(Unit.bpm, "bpm"));

            _units.Add(Unit.CubiccentiMeterPerSquareMeter, new UnitEx(Unit.CubiccentiMeterPerSquareMeter, "cm³/m²"));
            _units.Add(Unit.milliLiterPerSquareMeter, new UnitEx(Unit.milliLiterPerSquareMeter, "ml/m²", Unit.CubiccentiMeterPerSquareMeter, 1));

            _units.Add(Unit.CubiccentiMeterPerSecondPerSquareMeter, new UnitEx(Unit.CubiccentiMeterPerSecondPerSquareMeter, "cm³/s.m²"));
            _units.Add(Unit.milliLiterPerSecondPerSquareMeter, new UnitEx(Unit.milliLiterPerSecondPerSquareMeter, "ml/s.m²", Unit.CubiccentiMeterPerSecondPerSquareMeter, 1));
            _units.Add(Unit.CubiccentiMeterPerMinutePerSquareMeter, new UnitEx(Unit.CubiccentiMeterPerMinutePerSquareMeter, "cm³/min.m²", Unit.CubiccentiMeterPerSecondPerSquareMeter, 1f / 60f));
            _units.Add(Unit.milliLiterPerMinutePerSquareMeter, new UnitEx(Unit.milliLiterPerMinutePerSquareMeter, "ml/min.m²", Unit.CubiccentiMeterPerSecondPerSquareMeter, 1f / 60f));
            _units.Add(Unit.LiterPerMinutePerSquareMeter, new UnitEx(Unit.LiterPerMinutePerSquareMeter, "L/min.m²", Unit.CubiccentiMeterPerSecondPerSquareMeter, 1000f / 60f));

            _units.Add(Unit.RevolutionPerSecond, new UnitEx(Unit.RevolutionPerSecond, "circ/s"));

            _units.Add(Unit.milliLiterPerBeat, new UnitEx(Unit.milliLiterPerBeat, "ml/beat"));

            // Groups are built only after every entry exists. For example, Centimeter's group ends
            // up with Centimeter, Millimeter, Inch and Foot. The Contains check keeps a unit from
            // appearing twice in a group.
            foreach (var unitEx in _units.Values)
            {
                List<Unit> unitGroup;
                if (!_unitGroups.TryGetValue(unitEx.BaseUnit, out unitGroup) || unitGroup == null)
                {
                    unitGroup = new List<Unit>();
                    _unitGroups[unitEx.BaseUnit] = unitGroup;
                }
                if (!unitGroup.Contains(unitEx.Unit))
                {
                    unitGroup.Add(unitEx.Unit);
                }
            }
        }

        /// <summary>
        /// Returns a new list, so callers may change it without touching the shared group. A
        /// registered unit gives its whole group, so Inch gives the four length units. An
        /// unregistered unit gives a list that holds only itself.
        /// </summary>
        public static List<Unit> GetConvertibleUnits(this Unit unit)
        {
            var units = new List<Unit>();
            UnitEx unitEx;
            if (_units.TryGetValue(unit, out unitEx) && unitEx != null)
            {
                // This indexer cannot miss, because Initialize created a group for every entry's
                // BaseUnit.
                units.AddRange(_unitGroups[unitEx.BaseUnit]);
            }
            else
            {
                units.Add(unit);
            }
            return units;
        }

        /// <summary>
        /// Unregistered units give an empty string.
        /// </summary>
        public static string GetDescription(this Unit unit)
        {
            UnitEx unitEx;
            if (_units.TryGetValue(unit, out unitEx) && unitEx != null)
            {
                return unitEx.Description;
            }
            return string.Empty;
        }

        private static readonly string InvalidTimeSpanRepresentation;

        /// <summary>
        /// Identical units succeed at once and return the value unchanged, even for unregistered
        /// units or NaN. Otherwise both units must be registered and share a base unit.
        /// </summary>
        public static bool TryConvertUnit(this float value, Unit srcUnit, Unit destUnit, out float result)
        {
            if (srcUnit == destUnit)
            {
                result = value;
                return true;
            }

            result = float.NaN;
            UnitEx srcUnitEx;
            UnitEx destUnitEx;
            if (_units.TryGetValue(srcUnit, out srcUnitEx) && srcUnitEx != null
                && _units.TryGetValue(destUnit, out destUnitEx) && destUnitEx != null
                && srcUnitEx.BaseUnit == destUnitEx.BaseUnit)
            {
                if (float.IsNaN(value))
                {
                    result = value;
                }
                else
                {
                    // Both scales are in base units, so their ratio converts directly. For
                    // example, 2 in to mm is 2 × (2.54 / 0.1) = 50.8, give or take float rounding
                    // in the last digits.
                    result = value * (srcUnitEx.Scale / destUnitEx.Scale);
                }
                return true;
            }

            // When the units cannot convert, such as cm to kg, the result stays NaN and the method
            // returns false after logging.
            Logger.WriteLineError("Can't convert value from unit:{0} to unit:{1}", srcUnit, destUnit);
            return false;
        }

        /// <summary>
        /// Calls the unit's own entry, so overrides such as Week and Tick apply. Unregistered units
        /// give two empty strings.
        /// </summary>
        public static string[] FormatedValue(this Unit unit, float value, bool isNeedTranslate = false)
        {
            UnitEx unitEx;
            if (_units.TryGetValue(unit, out unitEx) && unitEx != null)
            {
                return unitEx.FormatedValue(value, isNeedTranslate);
            }
            return new[] { string.Empty, string.Empty };
        }

        #region To String
        /// <summary>
        /// Fixed-point formatting in the current culture: 3.14159 with 2 digits gives "3.14". NaN
        /// gives an empty string, and negative digit counts are treated as 0.
        /// </summary>
        public static string ToString(this float value, int digits)
        {
            if (float.IsNaN(value)) // NaN
            {
                return string.Empty;
            }

            if (digits < 0)
            {
                digits = 0;
            }

            var exp = string.Format("F{0}", digits);
            return value.ToString(exp);
        }
        #endregion
    }

}
