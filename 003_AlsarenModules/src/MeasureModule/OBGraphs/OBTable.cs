/*
 * Loads obstetric reference tables from XML files and answers lookups against them.
 * TableDataParser.Parse reads the Table element's attributes and the colon-separated rows under
 * Data into TableLine records and a per-column unit map, and returns the shared OBTable.Empty when
 * reading fails. OBTable.Load then attaches the OBTableDescription. Each row keys a measured value
 * to columns such as MEAN, MIN, MAX and SD, and the lookups turn a measurement into a gestational
 * age in weeks, either from the nearest row or by interpolating between neighbours.
 * GetFetalGrowthViewSource turns the same rows into Mean, Min and Max curves for a
 * FetalGrowthViewSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Mode.Interfaces;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasurementModule.Infrastructure.OBTables;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// Identifies a table file and its catalogue data; Description starts out equal to the
    /// nomenclature, and FilePath is the only property settable from outside.
    /// </summary>
    public class OBTableDescription
    {
        public string FilePath { get; set; }
        public string MeasureNomenclature { get; private set; }
        public OBTableCategory Category { get; private set; }
        public string Author { get; private set; }
        public string Description { get; private set; }
        public SpeciesType Species { get; private set; }
        public TablePriorityEnum Priority { get; private set; }
        /// <summary>
        /// Path.GetFileNameWithoutExtension returns null for a null path, so the check rejects a
        /// null filePath with ArgumentException; species defaults to Human and priority to Root.
        /// </summary>
        public OBTableDescription(string filePath, string author, string nomenclature, OBTableCategory category, SpeciesType species = SpeciesType.Human, TablePriorityEnum proirty=TablePriorityEnum.Root)
        {
            FilePath = filePath;
            Author = author;
            MeasureNomenclature = nomenclature;
            Category = category;
            if (System.IO.Path.GetFileNameWithoutExtension(filePath) == null)
            {
                throw new ArgumentException("Invalid file path.", "filePath");
            }
            Description = MeasureNomenclature;
            Species = species;
            Priority = proirty;
        }
    }

    /// <summary>
    /// Parsed rows of one reference table plus the unit of each column; rows keep file order, and
    /// the interpolation and growth-age lookups assume that order ascends by measured value and by
    /// MEAN.
    /// </summary>
    public class OBTable
    {
        /// <summary>
        /// One table row: the MEAS column becomes MeasuredValue and every other column becomes a
        /// FloatValue whose Description is its column name; copies of this struct share the same
        /// Datas list.
        /// </summary>
        public struct TableLine
        {
            public double MeasuredValue { get; set; }

            public List<FloatValue> Datas { get; set; }
        }

        private const string TableDataErrorMsg = "Table data not supported.";
        /// <summary>
        /// Rows in the order the file lists them, filled once in the constructor.
        /// </summary>
        private readonly List<TableLine> _tableData;
        /// <summary>
        /// Unit of each column keyed by its name from ValuePattern, as declared in TableUnit;
        /// WeekDay is kept here, unlike in the row values.
        /// </summary>
        private readonly Dictionary<string, Unit> _tableUnits;
        /// <summary>
        /// Shared result of Search for values outside the table's range; adding to it would change
        /// what every later caller receives.
        /// </summary>
        private static readonly List<FloatValue> EmptyTableValues = new List<FloatValue>();
        /// <summary>
        /// Returned by the parser when a file cannot be read; with no rows its min and max are NaN,
        /// so every range check fails, Search returns the empty list and interpolation returns
        /// null.
        /// </summary>
        internal static readonly OBTable Empty = new OBTable(Enumerable.Empty<TableLine>(), new Dictionary<string, Unit>());

        public OBTableDescription Description { get; private set; }

        /// <summary>
        /// Raw colon-separated column names from the file, for example MEAS:MEAN:SD, whose order
        /// matches TableFormat and TableUnit.
        /// </summary>
        public string ValuePattern { get; internal set; }
        public TableType TableType { get; internal set; }
        /// <summary>
        /// Smallest and largest MeasuredValue over all rows, or NaN for a table without rows.
        /// </summary>
        public double TableMinValue { get; internal set; }
        public double TableMaxValue { get; internal set; }
        public double Step { get; internal set; }
        /// <summary>
        /// Colon-separated numbers from the file, read only for tables whose type is not Mean and
        /// left empty otherwise.
        /// </summary>
        public List<double> TableRange { get; internal set; }
        public List<double> GraphRange { get; internal set; }
        public string TemplateName { get; internal set; }
        public string TableName { get; internal set; }
        public MeasureToolType ToolType { get; internal set; }
        public enum MeasureToolType
        {
            Distance = 0,
            Perimeter = 1,
            Area = 2
        }

        /// <summary>
        /// Both inputs are copied into new collections, so later changes to the caller's
        /// collections do not reach the table; the measured range is then derived from the rows.
        /// </summary>
        internal OBTable(IEnumerable<TableLine> data, IDictionary<string, Unit> targetUnits)
        {
            _tableData = new List<TableLine>(data);
            _tableUnits = new Dictionary<string, Unit>(targetUnits);
            if (_tableData.Count > 0)
            {
                TableMinValue = _tableData.Min(x => x.MeasuredValue);
                TableMaxValue = _tableData.Max(x => x.MeasuredValue);
            }
            else
            {
                TableMinValue = TableMaxValue = double.NaN;
            }
        }

        /// <summary>
        /// Parses the file named in the description and attaches the description to the result; a
        /// failed parse still returns a table, one without rows.
        /// </summary>
        public static OBTable Load(OBTableDescription tableDescription)
        {
            OBTable tableData = TableDataParser.Parse(tableDescription.FilePath);
            tableData.Description = tableDescription;
            return tableData;
        }

        /// <summary>
        /// Indexes the map directly, so a table without a MEAN column throws KeyNotFoundException,
        /// unlike the two lookups below that fall back to Unit.None.
        /// </summary>
        public Unit GetMeanValueUnit()
        {
            return _tableUnits["MEAN"];
        }

        public Unit GetValuePatternUnit(string patternName)
        {
            Unit unit;
            if (!_tableUnits.TryGetValue(patternName, out unit))
            {
                unit = Unit.None;
            }

            return unit;
        }

        /// <summary>
        /// Unit of the MEAS column, into which GetGestationalAgeRange converts each incoming
        /// measurement before lookup; Unit.None if the file declared none.
        /// </summary>
        public Unit GetMeasuredValueUnit()
        {
            Unit unit;
            if (!_tableUnits.TryGetValue("MEAS", out unit))
            {
                unit = Unit.None;
            }

            return unit;
        }

        /// <summary>
        /// Builds curves with gestational age in weeks on X and the measured value on Y: each row
        /// adds its MEAN age to the Mean curve, and MIN, MAX or SD add points to the Min and Max
        /// curves. A column in a unit other than the MEAS unit, days or weeks throws
        /// InvalidOperationException.
        /// </summary>
        public FetalGrowthViewSource GetFetalGrowthViewSource()
        {
            List<Point> means = new List<Point>();
            List<Point> maxs = new List<Point>();
            List<Point> mins = new List<Point>();

            foreach (TableLine line in _tableData)
            {
                double measuredValue = line.MeasuredValue;
                Unit units = GetMeasuredValueUnit();
                // Records whether MIN or MAX produced a point, so SD serves only as a fallback for
                // rows that lack both.
                bool hasMaxOrMin = false;

                FloatValue val = line.Datas.Find((x) => x.Description == "MEAN");
                float meanValue = GestationalAgeToWeekValue(val);
                means.Add(new Point(meanValue, measuredValue));

                val = line.Datas.Find((x) => x.Description == "MIN");
                if (val != null)
                {
                    // A bound in the MEAS unit is itself a measurement, so it is plotted at the
                    // row's own mean age with the bound as Y; MAX below follows the same rule.
                    if (val.Unit == units)
                    {
                        mins.Add(new Point(meanValue, val.Value));
                        hasMaxOrMin = true;
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        hasMaxOrMin = true;
                        maxs.Add(new Point(GestationalAgeToWeekValue(val), measuredValue));
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                val = line.Datas.Find((x) => x.Description == "MAX");
                if (val != null)
                {
                    if (val.Unit == units)
                    {
                        maxs.Add(new Point(meanValue, val.Value));
                        hasMaxOrMin = true;
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        hasMaxOrMin = true;
                        mins.Add(new Point(GestationalAgeToWeekValue(val), measuredValue));
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                val = line.Datas.Find((x) => x.Description == "SD");
                // SD widens the row only when MIN and MAX did not: in the MEAS unit it shifts Y,
                // so measured 50 with SD 3 gives Y values 47 and 53 at the same age; in days it is
                // first divided by 7, so 14 days becomes 2 weeks, and it shifts X instead.
                if (!hasMaxOrMin && val != null)
                {
                    if (val.Unit == units)
                    {
                        float sdValue = val.Value;
                        mins.Add(new Point(meanValue, measuredValue - sdValue));
                        maxs.Add(new Point(meanValue, measuredValue + sdValue));
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        float sdValue = val.Value;
                        if (val.Unit == Unit.Day)
                        {
                            sdValue /= 7;
                        }

                        mins.Add(new Point(meanValue + sdValue, measuredValue));
                        maxs.Add(new Point(meanValue - sdValue, measuredValue));
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }
            }

            // All three lists are stored even when empty, so GetLinePoints can be called for every
            // curve without a missing-key error.
            FetalGrowthViewSource source = new FetalGrowthViewSource();
            source.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Mean, means);
            source.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Max, maxs);
            source.UpdateGraphLinePoints(FetalGrowthViewSource.ValueSpec.Min, mins);
            return source;
        }

        //find the closest line.
        internal List<FloatValue> Search(double measureValue)
        {
            // Outside [TableMinValue, TableMaxValue], or when they are NaN, the shared empty list
            // is returned; inside, the result is the Datas list of the row whose MeasuredValue is
            // nearest, the first such row on a tie, returned as the row's own list and not a copy.
            // Example: rows at 10, 20 and 30 with value 14 give distances 4, 6 and 16, so row 10
            // wins; 15 ties and also picks row 10.
            if (TableMinValue <= measureValue && TableMaxValue >= measureValue)
            {
                List<double> diffs = _tableData.Select(x => Math.Abs(x.MeasuredValue - measureValue)).ToList();
                int index = diffs.IndexOf(diffs.Min());
                return _tableData[index].Datas;
            }

            return EmptyTableValues;
        }

        internal FloatValue GetGrowthAgeByLinearInterpolation(double measureValue)
        {
            // The exact maximum is handled first because the loop below needs measureValue
            // strictly below the next row; it takes the last row as the maximum, so rows must
            // ascend.
            if (TableMaxValue == measureValue)
            {
                return _tableData[_tableData.Count - 1].Datas.FirstOrDefault(x => x.Description == "MEAN");
            }

            if (TableMinValue <= measureValue && TableMaxValue > measureValue)
            {
                //linear interpolation: y2=y1 + (x-x1)*(y3 - y1)/(x3 - x1)
                for (int i = 0; i < _tableData.Count - 1; i++)
                {
                    if (_tableData[i].MeasuredValue <= measureValue)
                    {
                        if (measureValue < _tableData[i + 1].MeasuredValue)
                        {
                            FloatValue y1 = _tableData[i].Datas.FirstOrDefault(x => x.Description == "MEAN");
                            FloatValue y3 = _tableData[i + 1].Datas.FirstOrDefault(x => x.Description == "MEAN");
                            if (y1 != null && y3 != null)
                            {
                                // Example: between rows 10 (MEAN 20) and 20 (MEAN 24), value 15
                                // gives 20 + 5 × 4 / 10 = 22, returned in the lower row's unit.
                                double value = y1.Value + (measureValue - _tableData[i].MeasuredValue) * (y3.Value - y1.Value) / (_tableData[i + 1].MeasuredValue - _tableData[i].MeasuredValue);

                                return new FloatValue("MEAN") { Value = (float)value, Unit = y1.Unit };
                            }
                        }
                    }
                }
            }

            // Reached when the value is outside the range, the table has no rows, or the
            // bracketing rows lack MEAN.
            return null;
        }

        //find the closest line.
        internal TableLine SearchByGrowthAge(float gaInDays)
        {
            // Walks the rows from the start while the distance between each row's MEAN in weeks
            // and the target keeps shrinking, and returns the row before the first one that does
            // not shrink it. This finds the nearest row only when MEAN ascends down the table.
            // Example: 140 days is 20 weeks, and means 18, 19 and 21 give distances 2, 1 and 1, so
            // the walk stops at 21 and returns the 19-week row, the earlier of the tie. If every
            // step shrinks the distance, the last row is returned.
            double minGaValue = double.MaxValue;
            double expectWeekValue = gaInDays / 7d;
            int index = 0;
            for (; index < _tableData.Count; index++)
            {
                FloatValue meanValue = _tableData[index].Datas.Find((x) => x.Description == "MEAN");

                double gaValue = Math.Abs(GestationalAgeToWeekValue(meanValue) - expectWeekValue);
                if (!(gaValue < minGaValue))
                {
                    break;
                }

                minGaValue = gaValue;
            }

            return _tableData[index - 1];
        }

        /// <summary>
        /// Converts an age to weeks: days are divided by 7 and other units pass through unchanged.
        /// WeekDay throws NotSupportedException; row values never carry it, because the parser maps
        /// it to Day.
        /// </summary>
        private float GestationalAgeToWeekValue(FloatValue representation)
        {
            float value = representation.Value;
            if (representation.Unit == Unit.WeekDay)
            {
                throw new NotSupportedException();
            }

            if (representation.Unit == Unit.Day)
            {
                value /= 7;
            }

            return value;
        }

        /// <summary>
        /// Turns a measurement into a gestational-age range in weeks: it converts the value to the
        /// MEAS unit, finds the nearest row, and adds a Mean entry and then Min and Max entries
        /// named after FetalGrowthViewSource.ValueSpec. A failed conversion, a NaN result or a
        /// value outside the table leaves the list empty.
        /// </summary>
        public IReadableList<FloatValue> GetGestationalAgeRange(FloatValue measureValue)
        {
            NotificationList<FloatValue> gestationalAgeValues = new NotificationList<FloatValue>(null, 4);
            Unit tableUnits = GetMeasuredValueUnit();
            float measuredSearchValue;
            if (!UnitExtension.TryConvertUnit(measureValue.Value, measureValue.Unit, tableUnits, out measuredSearchValue)
                || float.IsNaN(measuredSearchValue))
            {
                return gestationalAgeValues;
            }

            List<FloatValue> searchValues = this.Search(measuredSearchValue);
            bool maxMinVaildFlag = false;
            if (searchValues.Count > 0)
            {
                // First throws InvalidOperationException when the row has no MEAN column, so every
                // row must carry one; meanValue keeps this age because tmpMeanValue is reused
                // below.
                FloatValue val = searchValues.First(x => x.Description == "MEAN");
                float tmpMeanValue = GestationalAgeToWeekValue(val);
                float meanValue = tmpMeanValue;
                gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Mean.ToString()) { Value = tmpMeanValue, Unit = Unit.Week });

                val = searchValues.FirstOrDefault(x => x.Description == "MIN");
                if (val != null)
                {
                    // A MIN in the MEAS unit is a measurement, so the reported age is the MEAN of
                    // the row nearest to it; if that value lies outside the table, no Min is added
                    // and the flag stays unset.
                    if (val.Unit == tableUnits)
                    {
                        List<FloatValue> minVaulue = this.Search(val.Value);
                        if (minVaulue.Count > 0)
                        {
                            maxMinVaildFlag = true;
                            val = minVaulue.First(x => x.Description == "MEAN");
                            tmpMeanValue = GestationalAgeToWeekValue(val);
                            gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString()) { Value = tmpMeanValue, Unit = Unit.Week });
                        }
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        // A MIN already given as an age in days or weeks is reported directly
                        // after conversion to weeks.
                        maxMinVaildFlag = true;
                        gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString()) { Value = GestationalAgeToWeekValue(val), Unit = Unit.Week });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                // MAX follows the same two cases as MIN, for the upper bound.
                val = searchValues.FirstOrDefault(x => x.Description == "MAX");
                if (val != null)
                {
                    if (val.Unit == tableUnits)
                    {
                        List<FloatValue> maxVaulue = this.Search(val.Value);
                        if (maxVaulue.Count > 0)
                        {
                            maxMinVaildFlag = true;
                            val = maxVaulue.First(x => x.Description == "MEAN");
                            tmpMeanValue = GestationalAgeToWeekValue(val);
                            gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString()) { Value = tmpMeanValue, Unit = Unit.Week });
                        }
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        maxMinVaildFlag = true;
                        gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString()) { Value = GestationalAgeToWeekValue(val), Unit = Unit.Week });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }

                val = searchValues.FirstOrDefault(x => x.Description == "SD");
                // SD is a fallback, used only when neither MIN nor MAX produced an entry.
                if (!maxMinVaildFlag && val != null)
                {
                    if (val.Unit == tableUnits)
                    {
                        // In the MEAS unit, SD offsets the measurement both ways and each offset
                        // value is looked up like MIN and MAX; an offset that leaves the table
                        // adds nothing for that side.
                        float sdValue = val.Value;
                        List<FloatValue> minVaulue = this.Search(measuredSearchValue - sdValue);
                        if (minVaulue.Count > 0)
                        {
                            val = minVaulue.First(x => x.Description == "MEAN");
                            tmpMeanValue = GestationalAgeToWeekValue(val);
                            gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString()) { Value = tmpMeanValue, Unit = Unit.Week });
                        }

                        List<FloatValue> maxVaulue = this.Search(measuredSearchValue + sdValue);
                        if (maxVaulue.Count > 0)
                        {
                            val = maxVaulue.First(x => x.Description == "MEAN");
                            tmpMeanValue = GestationalAgeToWeekValue(val);
                            gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString()) { Value = tmpMeanValue, Unit = Unit.Week });
                        }
                    }
                    else if (val.Unit == Unit.Day || val.Unit == Unit.Week)
                    {
                        // In days or weeks, SD offsets the mean age directly: a mean of 20 weeks
                        // with an SD of 7 days gives 1 week, so Max is 21 and Min is 19. Max is
                        // added before Min here, the reverse of the other branches.
                        float sdValue = val.Value;
                        if (val.Unit == Unit.Day)
                        {
                            sdValue /= 7;
                        }

                        gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Max.ToString()) { Value = meanValue + sdValue, Unit = Unit.Week });
                        gestationalAgeValues.Add(new FloatValue(FetalGrowthViewSource.ValueSpec.Min.ToString()) { Value = meanValue - sdValue, Unit = Unit.Week });
                    }
                    else
                    {
                        throw new InvalidOperationException(TableDataErrorMsg);
                    }
                }
            }

            return gestationalAgeValues;
        }
    }

    /// <summary>
    /// Reads one table file into an OBTable; row fields are separated by colons, and a field
    /// written as weeks+days becomes a count of days.
    /// </summary>
    internal class TableDataParser
    {
        public const int DaysOfWeek = 7;
        /// <summary>
        /// Each row field matches a run of these characters followed by a colon; Parse repeats this
        /// group once per column.
        /// </summary>
        private const string PartPattern = @"[0-9 | . | +]*"; //digit or + or .

        /// <summary>
        /// Reads a plain number with invariant culture, or a weeks+days pair as total days: 12+3
        /// gives 12 × 7 + 3 = 87; the day part is parsed as an integer.
        /// </summary>
        private static float StringToFloat(string valueRepresentation)
        {
            if (valueRepresentation.Contains('+'))
            {
                string[] array = valueRepresentation.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                return float.Parse(array[0], System.Globalization.CultureInfo.InvariantCulture) * DaysOfWeek + int.Parse(array[1]);
            }
            else
            {
                return float.Parse(valueRepresentation, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Splits on colons and parses each piece as an invariant-culture double; empty pieces are
        /// dropped, so 1:2::3 yields three values.
        /// </summary>
        private static List<double> StringToDoubleList(string valueRepresentation)
        {
            return valueRepresentation.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Parses the unit name without regard to case, and an unknown name throws
        /// ArgumentException, which Parse catches. With convertWeekDay set, WeekDay becomes Day,
        /// because StringToFloat has already turned week+day values into days.
        /// </summary>
        private static Unit StringToUnit(string unitRepresentation, bool convertWeekDay = true)
        {
            Unit unit = (Unit)Enum.Parse(typeof(Unit), unitRepresentation, true);
            if (convertWeekDay && unit == Unit.WeekDay)
            {
                unit = Unit.Day;
            }

            return unit;
        }
        /// <summary>
        /// Returns OBTable.Empty instead of throwing: any exception, such as one from a missing
        /// required attribute or an unparsable number, is logged, and data that fails the row
        /// pattern is logged as well.
        /// </summary>
        public static OBTable Parse(string tablePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(tablePath);
                // Selecting from the document node means Table must be the root element.
                XmlNode tableInfo = doc.SelectSingleNode("Table");
                if (tableInfo == null || tableInfo.Attributes == null)
                {
                    throw new InvalidOperationException("Invalid ob table file.");
                }

                //TableName
                XmlAttribute tableNameAttribute = tableInfo.Attributes["TableName"];
                string tableName = string.Empty;
                if (tableNameAttribute != null)
                {
                    tableName = tableNameAttribute.Value;
                }

                // ValuePattern, TableFormat, TableUnit and TableType are required: the indexer
                // returns null for an absent attribute, and reading its Value throws
                // NullReferenceException, which the catch below turns into an empty table.
                string valuePattern = tableInfo.Attributes["ValuePattern"].Value;
                string tableFormat = tableInfo.Attributes["TableFormat"].Value;
                string tableUnit = tableInfo.Attributes["TableUnit"].Value;
                XmlAttribute templateNameAttribute = tableInfo.Attributes["Template"];
                string firstValue = tableInfo.Attributes["First"] != null ? tableInfo.Attributes["First"].Value : string.Empty;
                string lastValue = tableInfo.Attributes["Last"] != null ? tableInfo.Attributes["Last"].Value : string.Empty;
                string step = tableInfo.Attributes["Step"] != null ? tableInfo.Attributes["Step"].Value : string.Empty;
                string templateName = null;
                if (templateNameAttribute != null)
                {
                    templateName = templateNameAttribute.Value;
                }

                // Defaults to Distance when the attribute is absent; a name that is not a member
                // throws.
                OBTable.MeasureToolType toolType = OBTable.MeasureToolType.Distance;
                XmlAttribute toolAttribute = tableInfo.Attributes["MeasureToolType"];
                if (toolAttribute != null)
                {
                    toolType = (OBTable.MeasureToolType)Enum.Parse(typeof(OBTable.MeasureToolType), toolAttribute.Value);
                }

                TableType tableType = (TableType)Enum.Parse(typeof(Alsaren.Modules.MeasurementModule.Infrastructure.OBTables.TableType), tableInfo.Attributes["TableType"].Value);

                List<double> tableRange = new List<double>();
                List<double> graphRange = new List<double>();
                // Mean tables carry no ranges; every other type must supply both TableRange and
                // GraphRange.
                if (tableType != TableType.Mean)
                {
                    tableRange = TableDataParser.StringToDoubleList(tableInfo.Attributes["TableRange"].Value);
                    graphRange = TableDataParser.StringToDoubleList(tableInfo.Attributes["GraphRange"].Value);
                }

                XmlNode dataNode = doc.SelectSingleNode("Table/Data");
                if (dataNode == null)
                {
                    throw new InvalidOperationException("Invalid ob table file.");
                }

                string tableData = dataNode.InnerText;
                // One field per column: a pattern with 2 colons, such as MEAS:MEAN:SD, repeats the
                // field-and-colon group 3 times, so a row only matches when each field, the last
                // included, ends with a colon.
                int stringCount = valuePattern.Count(x => x == ':');
                StringBuilder patternBuilder = new StringBuilder();
                for (int i = 0; i <= stringCount; i++)
                {
                    patternBuilder.Append(PartPattern).Append(':');
                }

                Regex valuePatternRegex = new Regex(patternBuilder.ToString());
                // Data that never matches is rejected, but empty data passes and yields a table
                // that has units and no rows.
                if (valuePatternRegex.IsMatch(tableData) || string.IsNullOrEmpty(tableData))
                {
                    string[] tableValuePatterns = valuePattern.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] tableFormatAttribute = tableFormat.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] tableUnitAttribute = tableUnit.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    Dictionary<string, Unit> tableUnitDict = new Dictionary<string, Unit>();
                    // Column x of ValuePattern takes its unit from entry x of TableUnit; WeekDay
                    // is not mapped to Day here, unlike the row values below.
                    for (int x = 0; x < tableValuePatterns.Length; x++)
                    {
                        tableUnitDict[tableValuePatterns[x]] = TableDataParser.StringToUnit(tableUnitAttribute[x], false);
                    }

                    List<OBTable.TableLine> datas = new List<OBTable.TableLine>();
                    if (!string.IsNullOrEmpty(tableData))
                    {
                        foreach (Match match in valuePatternRegex.Matches(tableData))
                        {
                            List<string> parts = match.Value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                            // The MEAS column becomes the row's MeasuredValue and is left out of
                            // Datas; a pattern without MEAS gives index -1, the lookup throws, and
                            // the file loads as empty.
                            int measIndex = Array.IndexOf(tableValuePatterns, "MEAS");
                            float measV = StringToFloat(parts[measIndex]);
                            datas.Add(new OBTable.TableLine { MeasuredValue = measV, Datas = new List<FloatValue>() });
                            for (int x = 0; x < tableValuePatterns.Length; x++)
                            {
                                if (x == measIndex)
                                {
                                    continue;
                                }

                                // Last returns a copy of the struct, but its Datas list is the one
                                // stored in datas, so the value is added to the stored row.
                                OBTable.TableLine tableLine = datas.Last();
                                // Each value takes its column's unit with WeekDay mapped to Day,
                                // which matches StringToFloat's conversion of weeks+days into
                                // days.
                                tableLine.Datas.Add(new FloatValue(tableFormatAttribute[x])
                                {
                                    Unit = StringToUnit(tableUnitAttribute[x]),
                                    Value = StringToFloat(parts[x]),
                                    Description = tableValuePatterns[x]
                                });
                            }
                        }
                    }

                    // Step stays NaN when it is absent, empty or written as NaN, and is otherwise
                    // parsed with invariant culture.
                    return new OBTable(datas, tableUnitDict)
                    {
                        ValuePattern = valuePattern,
                        TableType = tableType,
                        TableRange = tableRange,
                        GraphRange = graphRange,
                        TemplateName = templateName,
                        ToolType = toolType,
                        TableName = tableName,
                        Step = string.IsNullOrEmpty(step) ? double.NaN : step.Equals("NaN") ? double.NaN : double.Parse(step, System.Globalization.CultureInfo.InvariantCulture)
                    };
                }
                else
                {
                    Logger.WriteLineError("File data format error. table path:{0}.", tablePath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
            }

            return OBTable.Empty;
        }
    }
}
