namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Modules.MeasurementModule.Infrastructure.OBTables;

    public class CsvFileParser
    {
        /// <summary>
        /// Joins the parts inside the Data text and inside the XML attribute lists, e.g.
        /// "MEAS:MIN:MEAN".
        /// </summary>
        internal static string PartSeparator = ":";
        /// <summary>
        /// Cell positions in the description row: category, measure item, author name, table range,
        /// measured value unit, GA unit and SD unit.
        /// </summary>
        private static int ColDescTableType = 0;

        private static int ColDescMeasureItem = 1;

        private static int ColDescAuthorName = 2;

        private static int ColDescTableRange = 3;

        private static int ColDescMeasuredValueUnit = 4;

        private static int ColDescGAUnit = 5;

        private static int ColDescSDUnit = 6;

        /// <summary>
        /// Cell positions in each data row; cell 0 holds the index and is never read.
        /// </summary>
        private static int ColIndex = 0;

        private static int ColGAorMeasuredValue = 1;

        private static int ColMin = 2;

        private static int ColMean = 3;

        private static int ColMax = 4;

        private static int ColSD = 5;

        private static int DescRowIndex = 2;

        /// <summary>
        /// Minimum cell count of the description row; cells past this count are ignored.
        /// </summary>
        private static int ColumnCount = 7;

        private static string XmlExtension = ".xml";

        /// <summary>
        /// Description cells after ParserDescription, with the three unit cells replaced by their
        /// canonical Unit names.
        /// </summary>
        private string[] _descriptions;

        /// <summary>
        /// Data rows flattened into one string in which every value, including the last of each
        /// row, is followed by PartSeparator.
        /// </summary>
        private string _tableData;

        private OBTableCategory _currentCategory;

        /// <summary>
        /// Set from the first data row only. Later rows must then fill the same optional columns,
        /// and any values they have in columns the first row left empty are dropped.
        /// </summary>
        private bool _hasMinValue = false;

        private bool _hasMaxValue = false;

        private bool _hasSDValue = false;

        /// <summary>
        /// XML document waiting for SaveToXml; set only when ToXml finds the target file already
        /// present in the user folder, and cleared after a save.
        /// </summary>
        private XmlDocument _xmlDocument = null;

        private string _userFilePath = null;

        /// <summary>
        /// Paths of written XML files. Filled by ToXml, and by SaveToXml when it writes a file.
        /// </summary>
        private List<string> _cachedFiles = new List<string>();

        /// <summary>
        /// Source CSV path, used only to fill in error messages.
        /// </summary>
        private string _filePath;

        /// <summary>
        /// Returns true only when the file was read, validated and written as XML. On false,
        /// errorMessage is either translated text or a bare resource key, depending on which check
        /// failed. Any exception, including number-parsing errors from ParseTableRange, is logged
        /// and turned into the FailToParserCsvFile message.
        /// </summary>
        public bool ParserFile(string filePath, out string errorMessage)
        {
            try
            {
                // Reset so that a second call on the same instance does not append to the previous
                // table's data.
                this._tableData = string.Empty;
                this._filePath = filePath;
                using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    // lineIndex counts physical lines from 1 and keeps counting in the second
                    // loop, because the first loop breaks on the first data line without
                    // incrementing.
                    int lineIndex = 1;
                    int tableDataBeginLineIndex = 0;
                    bool firstDataRowRead = false;
                    CsvRow row = new CsvRow();
                    // ReadRow returns false on an empty line, so a blank line before the first
                    // data row ends this loop and leads to the FillCSVFileByRules error.
                    while (this.ReadRow(streamReader, row))
                    {
                        // Check whether the given line is table description line.
                        if (lineIndex == DescRowIndex)
                        {
                            if (!this.ParserDescription(row, out errorMessage))
                            {
                                return false;
                            }
                        }

                        // Check whether the given line is data title line
                        if (this.IsDataTitle(row, lineIndex))
                        {
                            tableDataBeginLineIndex = lineIndex + 1;
                        }

                        // Check whether the given line is the first data line
                        if (tableDataBeginLineIndex == lineIndex)
                        {
                            // The first data row decides which optional columns all later rows
                            // must have.
                            if (!this.ValidateFirstRow(row, lineIndex, out errorMessage))
                            {
                                return false;
                            }

                            this.UpdateTableData(row);
                            firstDataRowRead = true;
                            // Leaves the rest of the file to the second loop, which only validates
                            // and appends rows.
                            break;
                        }

                        lineIndex++;
                        row = new CsvRow();
                    }

                    // Reached when no title row was found, when the title was the last line, or
                    // when a blank line came first.
                    if (!firstDataRowRead)
                    {
                        var message = TranslateHelper.Translate("FillCSVFileByRules");
                        errorMessage = string.Format(message, this._filePath);
                        return false;
                    }

                    row = new CsvRow();
                    // Reading also stops at the first blank line; rows after it are never read.
                    while (this.ReadRow(streamReader, row))
                    {
                        lineIndex++;
                        if (!this.ValidateRow(row, lineIndex, out errorMessage))
                        {
                            return false;
                        }

                        this.UpdateTableData(row);
                        row = new CsvRow();
                    }
                }

                // Runs only after all rows have passed. ToXml also returns false when the file
                // already exists in the user folder; in that case the document is kept for
                // SaveToXml.
                if (!this.ToXml(out errorMessage))
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                var message = TranslateHelper.Translate("FailToParserCsvFile");
                errorMessage = string.Format(message, exception.Message);
                Logger.WriteLineError(errorMessage);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes the document that ToXml held back because its user-folder file already existed,
        /// overwriting that file. Fails with the bare key FailToSaveOBTableFile when nothing is
        /// pending, which includes any call after a successful save, because the pending document
        /// is cleared on save.
        /// </summary>
        public bool SaveToXml(out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                if (this._xmlDocument != null && !string.IsNullOrEmpty(this._userFilePath))
                {
                    this._xmlDocument.Save(this._userFilePath);
                    this._cachedFiles.Add(this._userFilePath);
                    this._xmlDocument = null;
                    return true;
                }
                else
                {
                    errorMessage = "FailToSaveOBTableFile";
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("SaveToXml, exception = {0}", ex.Message);
                Logger.WriteLineError(errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so it reflects later saves and callers can
        /// change it.
        /// </summary>
        public List<string> GetParserSucceedFiles()
        {
            return this._cachedFiles;
        }

        /// <summary>
        /// Splits one line into cells, where a doubled quote inside a quoted cell stands for one
        /// quote. Returns false at end of file or on an empty line. Cells of a reused row are
        /// overwritten in place and surplus cells removed, so the row ends up with exactly the
        /// cells of this line.
        /// </summary>
        private bool ReadRow(StreamReader streamReader, CsvRow row)
        {
            row.LineText = streamReader.ReadLine();
            if (string.IsNullOrEmpty(row.LineText))
            {
                return false;
            }

            int pos = 0;
            int rows = 0;

            while (pos < row.LineText.Length)
            {
                string item;
                // "" is escape character
                if (row.LineText[pos] == '"')
                {
                    pos++;

                    int start = pos;
                    // Stops with pos on the closing quote; a quote followed by another quote is
                    // stepped over as an escaped pair. An unclosed quote runs to the end of the
                    // line.
                    while (pos < row.LineText.Length)
                    {
                        if (row.LineText[pos] == '"')
                        {
                            pos++;
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }

                    // Example: for the line a,"b""c", this takes b""c, which becomes b"c; the
                    // trailing comma then adds an empty third cell.
                    item = row.LineText.Substring(start, pos - start);
                    item = item.Replace("\"\"", "\"");
                }
                else
                {
                    int start = pos;
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    {
                        pos++;
                    }

                    item = row.LineText.Substring(start, pos - start);
                }

                if (rows < row.Count)
                {
                    row[rows] = item;
                }
                else
                {
                    row.Add(item);
                }

                rows++;

                // Skips to the next comma; for a quoted cell this also drops any text between the
                // closing quote and the comma. Unquoted cells keep their spaces, since nothing is
                // trimmed.
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                {
                    pos++;
                }

                if (pos < row.LineText.Length)
                {
                    pos++;
                    // A comma at the end of the line leaves one empty last cell.
                    if (pos == row.LineText.Length)
                    {
                        if (rows < row.Count)
                        {
                            row[rows] = string.Empty;
                        }
                        else
                        {
                            row.Add(string.Empty);
                        }

                        rows++;
                    }
                }
            }

            // Removes cells left over from a longer line when the row object is reused.
            while (row.Count > rows)
            {
                row.RemoveAt(rows);
            }

            // The line is non-empty, so the loop adds at least one cell and this is true here.
            return row.Count > 0;
        }

        private bool ParserDescription(CsvRow descripRow, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (descripRow == null)
            {
                errorMessage = "InvalidTableRowTwo";
                return false;
            }

            if (descripRow.Count < ColumnCount)
            {
                errorMessage = "InvalidTableColumnCount";
                return false;
            }

            this._descriptions = new string[ColumnCount];
            for (int columnIndex = 0; columnIndex < ColumnCount; columnIndex++)
            {
                // An empty description cell fails, but a cell of spaces passes.
                if (descripRow[columnIndex] == string.Empty)
                {
                    var message = TranslateHelper.Translate("FillCSVFileByRules");
                    errorMessage = string.Format(message, this._filePath);
                    return false;
                }

                this._descriptions[columnIndex] = descripRow[columnIndex];
            }

            if (this._descriptions[ColDescTableType] == OBTableCategory.FG.ToString())
            {
                this._currentCategory = OBTableCategory.FG;
            }
            else if (this._descriptions[ColDescTableType] == OBTableCategory.GA.ToString())
            {
                this._currentCategory = OBTableCategory.GA;
            }
            else
            {
                var message = TranslateHelper.Translate("InvalidTableCategory");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            // validate measured value unit
            Unit unit;
            if (!this.ValidateUnit(this._descriptions[ColDescMeasuredValueUnit], true, out unit))
            {
                var message = TranslateHelper.Translate("InvalidMeasuredValueUnit");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            this._descriptions[ColDescMeasuredValueUnit] = unit.ToString();

            // validate GA unit
            Unit gaUnit;
            if (!this.ValidateUnit(this._descriptions[ColDescGAUnit], false, out gaUnit))
            {
                var message = TranslateHelper.Translate("InvalidGAUnit");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            this._descriptions[ColDescGAUnit] = gaUnit.ToString();

            // validate SD
            Unit sdUnit;
            // For FG tables the SD unit must be a measured-value unit, and for GA tables a day,
            // week or month unit; the checks below then require it to match that unit exactly.
            var isSdUnitMeasuedValueUnit = this._currentCategory == OBTableCategory.FG;
            if (!this.ValidateUnit(this._descriptions[ColDescSDUnit], isSdUnitMeasuedValueUnit, out sdUnit))
            {
                var message = TranslateHelper.Translate("InvalidSDUnit");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            this._descriptions[ColDescSDUnit] = sdUnit.ToString();

            if (this._currentCategory == OBTableCategory.FG && sdUnit != unit)
            {
                var message = TranslateHelper.Translate("SDUnitSameAsMeasuredValueUnit");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            if (this._currentCategory == OBTableCategory.GA && sdUnit != gaUnit)
            {
                var message = TranslateHelper.Translate("SDUnitSameAsGAUnit");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The GA/measured value and the mean are required. Min, max and SD are optional, and
        /// whether they are filled here sets the flags used by ValidateRow, UpdateTableData and
        /// ToXml.
        /// </summary>
        private bool ValidateFirstRow(CsvRow csvRow, int rowIndex, out string errorMessage)
        {
            errorMessage = String.Empty;
            if (string.IsNullOrEmpty(csvRow[ColGAorMeasuredValue]))
            {
                var message = TranslateHelper.Translate("FillCSVFileByRules");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            if (string.IsNullOrEmpty(csvRow[ColMean]))
            {
                var message = TranslateHelper.Translate("FillCSVFileByRules");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            this._hasMinValue = string.IsNullOrEmpty(csvRow[ColMin]) ? false : true;
            this._hasMaxValue = string.IsNullOrEmpty(csvRow[ColMax]) ? false : true;
            this._hasSDValue = string.IsNullOrEmpty(csvRow[ColSD]) ? false : true;
            return true;
        }

        /// <summary>
        /// Requires the same cells as ValidateFirstRow, plus each optional cell the first row had
        /// filled. rowIndex is not used.
        /// </summary>
        private bool ValidateRow(CsvRow csvRow, int rowIndex, out string errorMessage)
        {
            errorMessage = String.Empty;
            if (string.IsNullOrEmpty(csvRow[ColGAorMeasuredValue]) || string.IsNullOrEmpty(csvRow[ColMean]) || (this._hasMinValue && string.IsNullOrEmpty(csvRow[ColMin])) || (this._hasMaxValue && string.IsNullOrEmpty(csvRow[ColMax])) || (this._hasSDValue && string.IsNullOrEmpty(csvRow[ColSD])))
            {
                var message = TranslateHelper.Translate("FillCSVFileByRules");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Case-sensitive substring match on the first cell, so "RowIndex" also counts but "index"
        /// does not.
        /// </summary>
        private bool IsDataTitle(CsvRow row, int rowIndex)
        {
            if (row[0].Contains("Index"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: with min and SD present but no max, the cells 20, 1.2, 1.5, an empty max and
        /// 0.1 give "20:1.2:1.5:0.1:". Values are copied as text, without any number checks.
        /// </summary>
        private void UpdateTableData(CsvRow row)
        {
            StringBuilder rowBuilder = new StringBuilder();
            rowBuilder.Append(row[ColGAorMeasuredValue]);
            rowBuilder.Append(PartSeparator);
            if (this._hasMinValue)
            {
                rowBuilder.Append(row[ColMin]);
                rowBuilder.Append(PartSeparator);
            }

            rowBuilder.Append(row[ColMean]);
            rowBuilder.Append(PartSeparator);
            if (this._hasMaxValue)
            {
                rowBuilder.Append(row[ColMax]);
                rowBuilder.Append(PartSeparator);
            }

            if (this._hasSDValue)
            {
                rowBuilder.Append(row[ColSD]);
                rowBuilder.Append(PartSeparator);
            }

            this._tableData += rowBuilder.ToString();
        }

        /// <summary>
        /// Maps "week day" in any case to "week_day", then parses the name without regard to case.
        /// When parsing throws, it returns false with unit set to HourPer24Hr. With
        /// isMeasuredValueUnit true, only Percentage, g_dL, mmol_L, mg_dL and HourPer24Hr pass;
        /// otherwise only DAY, WEEK and MONTH pass.
        /// </summary>
        private bool ValidateUnit(string unitRepresentation, bool isMeasuredValueUnit, out Unit unit)
        {
            bool success = false;
           
            try
            {
                if (string.Equals(unitRepresentation, "week day", StringComparison.OrdinalIgnoreCase))
                {
                    unitRepresentation = "week_day";
                }
                unit = (Unit)Enum.Parse(typeof(Unit), unitRepresentation, true);
            }
            catch (Exception)
            {
                unit = Unit.HourPer24Hr;
                return false;
            }

            if (isMeasuredValueUnit)
            {
                if (unit == Unit.Percentage || unit == Unit.g_dL || unit == Unit.mmol_L || unit == Unit.mg_dL || unit == Unit.HourPer24Hr)
                {
                    success = true;
                }
            }
            else
            {
                if (unit == Unit.DAY || unit == Unit.WEEK || unit == Unit.MONTH)
                {
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Turns the range cell into numbers joined by PartSeparator, skipping empty parts. A "~"
        /// range is read as percentages and divided by 100, so "3%~97%" gives "0.03:0.97". Numbers
        /// are parsed and printed with the current culture, and a malformed number throws, which
        /// ParserFile catches.
        /// </summary>
        private string ParseTableRange(string rangeRepresentation)
        {
            string tableRange = string.Empty;
            if (rangeRepresentation.Contains("~"))
            {
                List<String> rangeValueString = rangeRepresentation.Split('~').ToList();
                rangeValueString.RemoveAll(string.IsNullOrEmpty);
                for (int index = 0; index < rangeValueString.Count; index++)
                {
                    double rangeValue = double.Parse(rangeValueString[index].Replace("%", "")) / 100;
                    tableRange += rangeValue.ToString();
                    if (index != rangeValueString.Count - 1)
                    {
                        tableRange += PartSeparator;
                    }
                }
            }
            else if (rangeRepresentation.Contains(","))
            {
                // For example, "-2SD,2SD" gives "-2:2"; such a cell must be quoted in the CSV,
                // because ReadRow splits unquoted cells on commas.
                List<String> sdValueString = rangeRepresentation.Split(',').ToList();
                sdValueString.RemoveAll(string.IsNullOrEmpty);
                for (int index = 0; index < sdValueString.Count; index++)
                {
                    double sdValue = double.Parse(sdValueString[index].Replace("SD", ""));
                    tableRange += sdValue.ToString();
                    if (index != sdValueString.Count - 1)
                    {
                        tableRange += PartSeparator;
                    }
                }
            }
            else
            {
                // A single value such as "2SD" gives "2".
                tableRange = double.Parse(rangeRepresentation.Replace("SD", "")).ToString();
            }

            return tableRange;
        }

        /// <summary>
        /// Builds the Table element and saves it as the author-named file inside the measure-item
        /// folder under the user tables folder's category folder. Without saving, it returns false
        /// if the name escapes either base folder or if a file with that name exists in the
        /// built-in tables folder. If the file exists in the user folder, the document is kept for
        /// SaveToXml instead.
        /// </summary>
        private bool ToXml(out string errorMessage)
        {
            errorMessage = string.Empty;
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmldecl);

            XmlElement root = xmlDoc.CreateElement(string.Empty, "Table", string.Empty);
            xmlDoc.AppendChild(root);

            string oBTableCategory = this._currentCategory.ToString();
            StringBuilder tableFormat = new StringBuilder();
            StringBuilder pattern = new StringBuilder();
            StringBuilder tableUnit = new StringBuilder();
            // GA: ValuePattern and TableFormat are MEAS[:MIN]:MEAN[:MAX][:SD]. TableUnit lists the
            // measured-value unit first, the GA unit for min, mean and max, then the SD unit; with
            // min and max present this gives "MEAS:MIN:MEAN:MAX" and, e.g.,
            // "mg_dL:WEEK:WEEK:WEEK".
            if (this._currentCategory == OBTableCategory.GA)
            {
                pattern.Append("MEAS");
                tableUnit.Append(this._descriptions[ColDescMeasuredValueUnit]);
                if (this._hasMinValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("MIN");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescGAUnit]);
                }

                pattern.Append(PartSeparator);
                pattern.Append("MEAN");
                tableUnit.Append(PartSeparator);
                tableUnit.Append(this._descriptions[ColDescGAUnit]);
                if (this._hasMaxValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("MAX");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescGAUnit]);
                }

                if (this._hasSDValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("SD");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescSDUnit]);
                }

                tableFormat.Append(pattern);
            }
            else if (this._currentCategory == OBTableCategory.FG)
            {
                // FG: ValuePattern is MEAN[:MIN]:MEAS[:MAX][:SD], with the GA unit listed first.
                // TableFormat starts with AGE and has MEAN where the pattern has MEAS, e.g.
                // "AGE:MIN:MEAN:MAX".
                pattern.Append("MEAN");
                tableUnit.Append(this._descriptions[ColDescGAUnit]);
                tableFormat.Append("AGE");
                if (this._hasMinValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("MIN");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescMeasuredValueUnit]);
                    tableFormat.Append(PartSeparator);
                    tableFormat.Append("MIN");
                }

                pattern.Append(PartSeparator);
                pattern.Append("MEAS");
                tableUnit.Append(PartSeparator);
                tableUnit.Append(this._descriptions[ColDescMeasuredValueUnit]);
                tableFormat.Append(PartSeparator);
                tableFormat.Append("MEAN");
                if (this._hasMaxValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("MAX");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescMeasuredValueUnit]);
                    tableFormat.Append(PartSeparator);
                    tableFormat.Append("MAX");
                }

                if (this._hasSDValue)
                {
                    pattern.Append(PartSeparator);
                    pattern.Append("SD");
                    tableUnit.Append(PartSeparator);
                    tableUnit.Append(this._descriptions[ColDescSDUnit]);
                    tableFormat.Append(PartSeparator);
                    tableFormat.Append("SD");
                }
            }
            
            // Mean by default, SD when an SD column exists, and Percentage when both min and max
            // exist, which takes precedence over SD.
            string tableType = TableType.Mean.ToString();
            if (this._hasSDValue)
            {
                tableType = TableType.SD.ToString();
            }

            if (this._hasMinValue && this._hasMaxValue)
            {
                tableType = TableType.Percentage.ToString();
            }

            root.SetAttribute("Category", this._currentCategory.ToString());
            root.SetAttribute("TableFormat", tableFormat.ToString());
            root.SetAttribute("ValuePattern", pattern.ToString());
            root.SetAttribute("TableUnit", tableUnit.ToString());
            root.SetAttribute("TableType", tableType);

            // The same range string is written to both TableRange and GraphRange.
            string tableRange = this.ParseTableRange(this._descriptions[ColDescTableRange]);
            root.SetAttribute("TableRange", tableRange);
            root.SetAttribute("GraphRange", tableRange);

            XmlElement dataElement = xmlDoc.CreateElement("Data");
            dataElement.InnerText = this._tableData;
            root.AppendChild(dataElement);

            // Both paths end in the category folder, with the measure item as a subfolder and the
            // author name as the file name, so two CSV files with the same item and author target
            // the same XML file.
            string userDefinedOBTablePath = Path.Combine(ServiceManager.UserDefinedPath, ResourceManager.GetValue<string>("PathManager", "OBTableFolder", "OBTables"), oBTableCategory);
            string oBTablePath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "OBTableFolder", @"..\etc\OBTables"), oBTableCategory);
            string userFilePath = Path.Combine(userDefinedOBTablePath, this._descriptions[ColDescMeasureItem], this._descriptions[ColDescAuthorName] + CsvFileParser.XmlExtension);
            string filePath = Path.Combine(oBTablePath, this._descriptions[ColDescMeasureItem], this._descriptions[ColDescAuthorName] + CsvFileParser.XmlExtension);
            // Rejects description cells such as "..\.." that would place the file outside the
            // tables folders; this is reported with the general FillCSVFileByRules message.
            if (!IsInsideFolder(userDefinedOBTablePath, userFilePath) || !IsInsideFolder(oBTablePath, filePath))
            {
                var message = TranslateHelper.Translate("FillCSVFileByRules");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            var saveFileDir = Path.GetDirectoryName(userFilePath);

            // The folder is created before the existence checks, so it may remain even when
            // nothing is written.
            if (saveFileDir != null && !Directory.Exists(saveFileDir))
            {
                Directory.CreateDirectory(saveFileDir);
            }

            // Checked before the built-in folder, so a name present in both folders ends here. The
            // bare key lets a caller tell this case apart and then call SaveToXml.
            if (File.Exists(userFilePath))
            {
                errorMessage = "OBTableExistsInUserDefinedFolder";
                this._xmlDocument = xmlDoc;
                this._userFilePath = userFilePath;
                return false;
            }

            // A table of the same name in the built-in folder is never replaced from here.
            if (File.Exists(filePath))
            {
                var message = TranslateHelper.Translate("OBTableAlreadyExists");
                errorMessage = string.Format(message, this._filePath);
                return false;
            }

            xmlDoc.Save(userFilePath);

            this._cachedFiles.Add(userFilePath);
            return true;
        }

        /// <summary>
        /// True only when path resolves to a location below the base folder, comparing both
        /// absolute paths without regard to case. An empty base stands for the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling such as "...\FGX" from matching the base
            // "...\FG".
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
