/*
 * Drives the dialog that puts a table of patient information items into a report template
 * document. The constructor inspects the current element: if it is a table tagged as the patient
 * table, its elements and column count are captured and the column choice is locked; otherwise a
 * new table will be made. On submit, the selected PatientInfoType values are laid out row by row
 * in a grid of the chosen column count. Each cell holds a translated label and an input, selection
 * or date element built by the Create* helpers. An existing table is either rebuilt in place or
 * extended with only the missing items; a new table is placed in the body, header or footer
 * between two new-line paragraphs, recorded for undo and scrolled into view.
 */
using ReportTemplateDesigner.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// 增加患者信息界面 viewmodel
    /// </summary>
    public class AddPatientInfoPageViewModel : AddCommonSectionViewModel, IAddPatientInfoPageViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for SelectedDisplayType; the constructor writes it directly, so that first
        /// choice raises no change notification.
        /// </summary>
        private PatientInfoDisplayType _selectedDisplayType;

        /// <summary>
        /// Backing field for IsEnable; the constructor sets it to false once an existing patient
        /// table is found, because that table's column count is then fixed.
        /// </summary>
        private bool _isEnable;

        #endregion

        #region Properties

        /// <summary>
        /// 获取或设置选中的患者信息项
        /// </summary>
        public List<PatientInfoType> SelectedPatientInfoTypes { get; set; }

        /// <summary>
        /// 获取或设置显示类别
        /// </summary>
        public IEnumerable<PatientInfoDisplayType> DisplayTypes { get; }

        /// <summary>
        /// 滚动到指定元素事件
        /// </summary>
        public event EventHandler<IElement> ScrollToElement;

        /// <summary>
        /// 获取或设置已经添加的患者信息项
        /// </summary>
        public List<IElement> RTtableElements { get; set; }

        #region Private Properties

        /// <summary>
        /// The patient table found from the current element; it is set only together with
        /// RTtableElements, so it is non-null whenever that list is.
        /// </summary>
        private RTTable RtTable { get; set; }

        #endregion

        /// <summary>
        /// 获取或设置选中的显示类别
        /// </summary>
        public PatientInfoDisplayType SelectedDisplayType
        {
            get => _selectedDisplayType;
            set
            {
                // Notifies only on a real change, so assigning the same entry again raises no
                // PropertyChanged.
                if (_selectedDisplayType != value)
                {
                    _selectedDisplayType = value;
                    OnPropertyChanged(() => SelectedDisplayType);
                }
            }
        }

        /// <summary>
        /// 获取或设置显示类别下拉列表是否可改
        /// </summary>
        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged(() => IsEnable);
                }
            }
        }

        #endregion



        /// <summary>
        /// Width in points given to input and selection elements. It starts at 32 mm, the
        /// constructor lowers it to 27 mm outside Chinese, and a four-column submit lowers it
        /// further; as a field, a lowered value stays for later submissions from the same instance.
        /// </summary>
        private double _defaultLength = UnitTransformHelper.ConvertMMToPt(32);

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddPatientInfoPageViewModel"/> class.
        /// </summary>
        /// <param name="reportTemplateDocument">报告模版文档</param>
        /// <param name="currentElement">当前选中的元素</param>
        /// <param name="isHeaderEdit">是否是页眉编辑，如果为null，则在报告最后添加</param>
        public AddPatientInfoPageViewModel(ReportTemplateDocument reportTemplateDocument, IElement currentElement,bool? isHeaderEdit = null) : base(reportTemplateDocument, isHeaderEdit)
        {
            SelectedPatientInfoTypes = new List<PatientInfoType>();
            // Entries are built in order of column count 1 to 4; the constructor depends on that
            // order when it picks an entry with ElementAt.
            DisplayTypes = new List<PatientInfoDisplayType>
            {
                new PatientInfoDisplayType(1, TranslateHelper.Translate("OneColumnPerLine")),
                new PatientInfoDisplayType(2, TranslateHelper.Translate("TwoColumnPerLine")),
                new PatientInfoDisplayType(3, TranslateHelper.Translate("ThreeColumnPerLine")),
                new PatientInfoDisplayType(4, TranslateHelper.Translate("FourColumnPerLine"))
            };

            // Index 2 is the three-column entry, the default layout for a new table.
            _selectedDisplayType = DisplayTypes.ElementAt(2);

            // Languages other than Chinese get a narrower 27 mm field by default.
            if(TranslateHelper.CurrentLanguage != "Chinese")
            {
                _defaultLength = UnitTransformHelper.ConvertMMToPt(27);
            }

            _isEnable = true;
            // Sets RTtableElements and RtTable when the current element is a patient table; both
            // stay null otherwise.
            GetRTtableElements(currentElement);
            if (RTtableElements != null)
            {
                // Because the list holds the 1- to 4-column entries in order, a table with N
                // column definitions selects entry N-1, the one whose Column is N; ElementAt needs
                // N to be between 1 and 4.
                _selectedDisplayType = DisplayTypes.ElementAt(RtTable.ColumnDefinitions.Count-1);//如果已经添加了患者信息表，禁用修改列类型的选项
                _isEnable = false;
            }

        }

        private void GetRTtableElements(IElement currentElement)
        {
            List<IElement> elements = null;
            // Only a table whose tag name equals the patient table tag counts; any other element,
            // or null, leaves RTtableElements null, which OnExecuteSubmitCommand takes to mean a
            // new table must be created.
            if (currentElement is RTTable table
                    && currentElement.Tag != null
                    && currentElement.Tag.Name == ElementTag.PatientTable.Name)
            {

                // ToList takes a snapshot of the table's elements as they are when the dialog
                // opens.
                elements = table.Elements.ToList();
                RtTable = table;
            }
            RTtableElements = elements;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// 执行提交命令
        /// </summary>
        /// <param name="o">命令参数</param>
        protected override void OnExecuteSubmitCommand(object o)
        {
            // With nothing selected the command does nothing, not even the base submit.
            if (!SelectedPatientInfoTypes.Any())
            {
                return;
            }

            int column = SelectedDisplayType.Column;

            // Four columns leave less width per cell, so fields shrink to 18 mm in Chinese or 13
            // mm otherwise.
            if (column >= 4)
            {
                if (TranslateHelper.CurrentLanguage == "Chinese")
                {
                    _defaultLength = UnitTransformHelper.ConvertMMToPt(18);
                }
                else
                {
                    _defaultLength = UnitTransformHelper.ConvertMMToPt(13);
                }
            }

            var selectedInfoCount = SelectedPatientInfoTypes.Count;
            // The row count is the ceiling of items over columns: 7 items in 3 columns give 7 / 3
            // = 2, plus 1 for the remainder, so 3 rows.
            var row = selectedInfoCount / column;
            if (selectedInfoCount%column>0)
            {
                row++;
            }

            if (RTtableElements != null) //如果已经存在，则添加
            {
                var elementCount = RTtableElements.Count;
                var isChangePatientTable = false;//是否改变了患者信息表，因为如果是患者年龄，性别,体位，frame列宽不同
                // Looks for a tagged element of the existing table that matches none of the
                // selected types. One such element means an item was deselected, so the table must
                // be rebuilt rather than extended.
                for (int i = 0; i < elementCount; i++)
                {
                    var elementInfo = RTtableElements[i];
                    if(elementInfo.Tag !=null)
                    {
                        // Matching is by substring: a selected type matches when its enum name
                        // contains the element's tag name.
                        var searchPatient = SelectedPatientInfoTypes.Where((p) => p.ToString().Contains(elementInfo.Tag.Name));
                        if (searchPatient != null && searchPatient.ToList().Count == 0)
                        {
                            //已经存在患者信息列表
                            // 1. 把现有的患者信息列表修改为选择的格式
                            // 2. 如果表格布局改变，则重新建表格，删除原有的表格，添加新的表格。
                            //  2.2 如果性别/年龄/体位，则需要添加新的表格，这是因为Frame/性别/年龄两列与另外的内容列宽不同
                            isChangePatientTable = true;
                            break;
                        }
                    }
                }

                if (isChangePatientTable)
                {
                    // For a rebuild, the old table is removed and a fresh one with the new layout
                    // is inserted at the index read from RtTable after the removal.
                    ReportTemplateDocument.RemoveBlock(RtTable);
                    var patientTable = CreatePatientTable(row, column, selectedInfoCount);
                    ReportTemplateDocument.InsertBlock(patientTable, RtTable.Index);
                }
                else
                { 
                    //找出原有的所有患者信息，筛选出新添加的，添加到表格中
                    for (int j = 0; j < selectedInfoCount; j++)
                    {
                        var selectedInfo = SelectedPatientInfoTypes[j];
                        // This is the reverse substring test: an item counts as present when some
                        // tag name contains the type name, and only absent items are appended.
                        var selected = RTtableElements.Where(e => e.Tag != null && e.Tag.Name.Contains(selectedInfo.ToString()));
                        if (selected != null && selected.ToList().Count == 0)
                        {
                            //如果不存在，则在表格最后添加
                            var lastCell = RtTable.Cells.LastOrDefault();
                            // Cells yields pairs whose Key is the cell position. An empty table
                            // gives a default pair with a null Key, and the method then returns
                            // without the base submit.
                            var lastPos = lastCell.Key;
                            if (lastPos == null) return;
                            // Each placed item is counted as two elements, so elementCount / 2
                            // items fill cells row by row. For example, with 6 elements and 3
                            // columns, 3 items fill row 0 and the next item goes to row 1, column
                            // 0.
                            var lastrow = elementCount / 2 / column;
                            var remainder = elementCount / 2 % column;
                            var lastRow = lastrow;
                            var lastColumn = remainder;
                            // A zero remainder with every cell already used means the grid is
                            // full, so a row is inserted after the last cell before writing into
                            // it.
                            if (remainder == 0 && RtTable.Cells.Count == elementCount / 2)
                            {
                                RtTable.InsertRow(lastPos);
                            }
                            var lastCells = RtTable.GetCell(lastRow, lastColumn);
                            AddPatientInfoToCell(lastCells, selectedInfo);
                            // Counts the two elements just added, so the next missing item goes to
                            // the following cell.
                            elementCount = elementCount + 2;

                        }
                    }
                }
                // Both the rebuild path and the append path end in the base submit.
                base.OnExecuteSubmitCommand(o);
            }
            else//如果没有，则新创建
            {
                //创建患者信息项
                var patientTable = CreatePatientTable(row, column, selectedInfoCount);
                //创建一个新行
                var elementList = new List<IElement>();
                //创建后的表格会放在最后，如果选中了某个block, 则插入到该block的下一个.
                var parentIndex = GetParentIndex();
                // The table is framed by two new-line paragraphs; the second one is the element
                // scrolled to at the end.
                var paragraph = GetNewLine();
                var paragraph2 = GetNewLine();

                // A negative parent index appends the blocks at the end of the target area;
                // otherwise the three blocks go directly after that block, at +1, +2 and +3.
                // IsInHeader null targets the body, true the header, and false the footer.
                if (parentIndex < 0)
                {
                    if (!IsInHeader.HasValue)
                    {
                        ReportTemplateDocument.AddBlock(paragraph);
                        ReportTemplateDocument.AddBlock(patientTable);
                        ReportTemplateDocument.AddBlock(paragraph2);
                    }
                    else if(IsInHeader.Value)
                    {
                        ReportTemplateDocument.AddHeaderBlock(paragraph);
                        ReportTemplateDocument.AddHeaderBlock(patientTable);
                        ReportTemplateDocument.AddHeaderBlock(paragraph2);
                    }
                    else
                    {
                        ReportTemplateDocument.AddFooterBlock(paragraph);
                        ReportTemplateDocument.AddFooterBlock(patientTable);
                        ReportTemplateDocument.AddFooterBlock(paragraph2);
                    }
                }
                else
                {
                    if (!IsInHeader.HasValue)
                    {
                        ReportTemplateDocument.InsertBlock(paragraph, parentIndex + 1);
                        ReportTemplateDocument.InsertBlock(patientTable, parentIndex + 2);
                        ReportTemplateDocument.InsertBlock(paragraph2, parentIndex + 3);
                    }
                    else if (IsInHeader.Value)
                    {
                        ReportTemplateDocument.InsertHeaderBlock(paragraph, parentIndex + 1);
                        ReportTemplateDocument.InsertHeaderBlock(patientTable, parentIndex + 2);
                        ReportTemplateDocument.InsertHeaderBlock(paragraph2, parentIndex + 3);
                    }
                    else
                    {
                        ReportTemplateDocument.InsertFooterBlock(paragraph, parentIndex + 1);
                        ReportTemplateDocument.InsertFooterBlock(patientTable, parentIndex + 2);
                        ReportTemplateDocument.InsertFooterBlock(paragraph2, parentIndex + 3);
                    }
                }

                elementList.Add(paragraph);
                elementList.Add(patientTable);
                elementList.Add(paragraph2);
                // The three inserted blocks form one undo entry, with null as the old value.
                AddUndo(null, CreateUndoReDoValue(elementList));

                // Submit operations
                base.OnExecuteSubmitCommand(o);

                // Raised after the base submit, with the paragraph that follows the new table.
                ScrollToElement?.Invoke(this, paragraph2);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 自定义创建患者信息项
        /// </summary>
        /// <param name="row">患者信息项布局行数</param>
        /// <param name="selectedColumn">患者信息项布局列数</param>
        /// <param name="selectedPatientInfosCount">患者信息项个数</param>
        /// <returns>创建的患者信息表格</returns>
        private RTTable CreatePatientTable(int row, int selectedColumn, int selectedPatientInfosCount)
        {
            // GenerateLayoutTable comes from the base class. The PatientTable tag set next is what
            // GetRTtableElements later uses to recognise this table.
            var table = GenerateLayoutTable(row, selectedColumn);
            table.Tag = ElementTag.PatientTable;
            for (int i = 0; i < selectedPatientInfosCount; i++)
            {
                var info = SelectedPatientInfoTypes[i];
                // Items fill the grid row-major: with 3 columns, item 4 goes to row 1, column 1.
                var rowIndex = i / selectedColumn;
                var column = i % selectedColumn;
                var cell = table.GetCell(rowIndex, column);
                AddPatientInfoToCell(cell, info);
            }

            return table;
        }

        /// <summary>
        /// 将患者信息项添加到单元格中
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="patientInfoType"></param>
        private void AddPatientInfoToCell(ICell cell, PatientInfoType patientInfoType)
        {
            // 2. add end paragraph
            var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(cell);

            // 1. add content such as "姓名："
            var str = ReportTemplateDocument.CreateElement<StaticText>(paragraph);

            // The label is the translated enum name followed by a full-width colon in Chinese or
            // an ASCII colon otherwise.
            str.Text = TranslateHelper.CurrentLanguage == "Chinese" ? TranslateHelper.Translate(patientInfoType.ToString()) + "：" : TranslateHelper.Translate(patientInfoType.ToString()) + ":";
            paragraph.AddElement(str);

            // Only inline results are appended to the paragraph; a null result from an unmapped
            // type leaves a cell holding the label alone.
            var el = CreateElementForPatientInfoType(patientInfoType, paragraph);
            if (el != null)
            {
                if (el is InlineElement inline)
                {
                    paragraph.AddElement(inline);
                }
            }

            // The paragraph was created with the cell as its parent but is placed in the cell only
            // here, once its content is complete.
            cell.AddBlock(paragraph);

        }

        /// <summary>
        /// 将患者信息类型转成相应报告列模型对象
        /// </summary>
        /// <param name="patientInfoType">患者信息类型</param>
        /// <param name="paragraph">报告段落对象</param>
        /// <returns>创建的报告列模型对象</returns>
        private IElement CreateElementForPatientInfoType(PatientInfoType patientInfoType, Paragraph paragraph)
        {
            // Maps each type to its value element: free text uses InputText, fixed choice lists
            // use SingleSelected, lists of several choices use MultiSelected, and dates use
            // DateTimeElement, each with the matching ElementTag.
            switch (patientInfoType)
            {
                case PatientInfoType.PatientName:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientName);
                case PatientInfoType.PatientAge:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientAge);
                case PatientInfoType.PatientCheckNumber:
                    // Check number and patient id inputs are read-only and do not wrap.
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientCheckNumber, false, true);
                case PatientInfoType.PatientId:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientId, false, true);
                case PatientInfoType.PatientOutpatientNumber:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientOutpatientNumber);
                case PatientInfoType.PaitentPerfPhysician:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientPerfPhysician);
                case PatientInfoType.PatientGA:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientGA);
                case PatientInfoType.PatientUltrasonicNumber:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientUltrasonicNumber);
                case PatientInfoType.PatientPhoneNumber:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PatientPhoneNumber);
                case PatientInfoType.ScanPhysician:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.ScanPhysician);
                case PatientInfoType.PatientGender:
                    var genders = new List<string>
                    {
                        TranslateHelper.Translate("Unassigned"),
                        TranslateHelper.Translate("Male"),
                        TranslateHelper.Translate("Female")
                    };
                    return CreateSingleSelected(paragraph, genders, ElementTag.PatientGender);
                case PatientInfoType.PatientExaminationWay:
                    var examinationWays = new List<string>
                    {
                        TranslateHelper.Translate("BodySurface"),
                        TranslateHelper.Translate("Transabdominal"),
                        TranslateHelper.Translate("Transvaginal")
                    };
                    return CreateSingleSelected(paragraph, examinationWays, ElementTag.PatientExaminationWay);
                case PatientInfoType.PatientApplicationDepartment:
                    var types = new List<string>
                    {
                        TranslateHelper.Translate("ObstetricsDepartment"),
                        TranslateHelper.Translate("OutpatientDepartment"),
                    };
                    return CreateSingleSelected(paragraph, types, ElementTag.PatientApplicationDepartment);
                case PatientInfoType.PatientInspectionItems:
                    var inspectionItems = new List<string>
                      {
                          TranslateHelper.Translate("ObstetricRoutine"),
                          TranslateHelper.Translate("GynecologicalRoutine"),
                          TranslateHelper.Translate("AbdominalRoutine"),
                          TranslateHelper.Translate("FemaleUrologicalRoutine"),
                          TranslateHelper.Translate("MaleUrologicalRoutine")
                      };
                    return CreateMultiSelected(paragraph, inspectionItems, ElementTag.PatientInspectionItems);
                case PatientInfoType.PatientInspectionSite:
                    var inspectionSites = new List<string>
                    {
                        TranslateHelper.Translate("Fetu"),
                        TranslateHelper.Translate("Uterus"),
                        TranslateHelper.Translate("Appendages"),
                        TranslateHelper.Translate("PelvicCavity"),
                        TranslateHelper.Translate("Liver"),
                        TranslateHelper.Translate("GB"),
                        TranslateHelper.Translate("BileDuct"),
                        TranslateHelper.Translate("Pancreas"),
                        TranslateHelper.Translate("Spleen"),
                        TranslateHelper.Translate("DoubleKidney"),
                        TranslateHelper.Translate("Ureter"),
                        TranslateHelper.Translate("Bladder"),
                        TranslateHelper.Translate("Prostate"),
                        TranslateHelper.Translate("Breast"),
                        TranslateHelper.Translate("MesentericLymphNode"),
                        TranslateHelper.Translate("Thyroid"),
                        TranslateHelper.Translate("Cardiac"),
                        TranslateHelper.Translate("PeripheralSuperficial"),
                    };
                    return CreateMultiSelected(paragraph, inspectionSites, ElementTag.PatientInspectionSite);
                case PatientInfoType.PatientDeviceNumber:
                    // Device model names are fixed strings and are not passed through translation.
                    var deviceNumbers = new List<string>
                    {
                        "Alsaren M80",
                        "Alsaren E35"
                    };
                    return CreateSingleSelected(paragraph, deviceNumbers, ElementTag.PatientDeviceNumber);
                case PatientInfoType.PatientExamDate:
                    // The exam date is read-only, not real-time, and has ShowEnabled cleared.
                    var examDate = CreateDatetimeElement(paragraph, true, false, ElementTag.PatientExamDate);
                    examDate.ShowEnabled = false;
                    return examDate;
                case PatientInfoType.PatientLMP:
                    // LMP and EDD are the real-time dates; the birthday is neither read-only nor
                    // real-time.
                    return CreateDatetimeElement(paragraph, false, true, ElementTag.PatientLMP);
                case PatientInfoType.PatientBirthday:
                    return CreateDatetimeElement(paragraph, false, false, ElementTag.PatientBirthday);
                case PatientInfoType.PatientEDD:
                    return CreateDatetimeElement(paragraph, false, true, ElementTag.PatientEDD);
                case PatientInfoType.ReferringPhysician:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.ReferringPhysician);
                case PatientInfoType.PerformingPhysician:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.PerformingPhysician);
                case PatientInfoType.InspectionPhysician:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.InspectionPhysician);
                case PatientInfoType.Owner:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.Owner);
                case PatientInfoType.Species:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.Species);
                case PatientInfoType.Breed:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.Breed);
                case PatientInfoType.Operator:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.Operator);
                case PatientInfoType.DescriptionOfRemoteConsultationPatients:
                    return CreateInputText(paragraph, _defaultLength, ElementTag.DescriptionOfRemoteConsultationPatients);
                // Types not listed return null, which AddPatientInfoToCell tolerates.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Date elements get no line width, unlike the elements from the text and selection
        /// helpers.
        /// </summary>
        private DateTimeElement CreateDatetimeElement(Paragraph paragraph, bool isReadOnly, bool isRealTime, ElementTag tag)
        {
            var DateTimeElement = ReportTemplateDocument.CreateElement<DateTimeElement>(paragraph);
            DateTimeElement.IsReadOnly = isReadOnly;
            DateTimeElement.IsRealTime = isRealTime;
            DateTimeElement.Tag = tag;
            return DateTimeElement;
        }

        /// <summary>
        /// Selection elements take the current _defaultLength as their line width, so their width
        /// follows the language and column count in force when they are created.
        /// </summary>
        private SingleSelected CreateSingleSelected(Paragraph paragraph, List<string> items, ElementTag tag)
        {
            var indicationType = ReportTemplateDocument.CreateElement<SingleSelected>(paragraph);
            indicationType.Items = items;
            indicationType.Tag = tag;
            indicationType.LineWidth = _defaultLength;
            return indicationType;
        }

        /// <summary>
        /// Same setup as CreateSingleSelected, applied to a MultiSelected element.
        /// </summary>
        private MultiSelected CreateMultiSelected(Paragraph paragraph, List<string> items, ElementTag tag)
        {
            var multiSelected = ReportTemplateDocument.CreateElement<MultiSelected>(paragraph);
            multiSelected.Items = items;
            multiSelected.Tag = tag;
            multiSelected.LineWidth = _defaultLength;
            return multiSelected;
        }

        /// <summary>
        /// textWrap and isReadOnly default to false; only the check number and patient id pass true
        /// for isReadOnly.
        /// </summary>
        private InputText CreateInputText(Paragraph paragraph, double length, 
            ElementTag tag,
            bool textWrap = false,
            bool isReadOnly = false)
        {
            var inputText = ReportTemplateDocument.CreateElement<InputText>(paragraph);
            inputText.IsReadOnly = isReadOnly;
            inputText.LineWidth = length;
            inputText.TextWrap = textWrap;
            inputText.Tag = tag;
            return inputText;
        }
        #endregion
    }

    /// <summary>
    /// 患者信息显示类别
    /// </summary>
    public class PatientInfoDisplayType
    {
        #region Properties

        /// <summary>
        /// 获取列数
        /// </summary>
        public int Column { get; }

        /// <summary>
        /// 获取描述信息
        /// </summary>
        public string Description { get; }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientInfoDisplayType"/> class.
        /// </summary>
        /// <param name="column">列数</param>
        /// <param name="description">描述信息</param>
        public PatientInfoDisplayType(int column, string description)
        {
            // Column is the layout column count that submit divides the items by; Description is
            // the translated text for that choice.
            Column = column;
            Description = description;
        }
        #endregion
    }
}
