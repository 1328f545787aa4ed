/*
 * Adds a title block to a report template. On submit it builds a layout table holding any mix of
 * three parts: a default logo image, a translated hospital name and a translated report name, each
 * chosen by one of the three flags. The flags decide the grid size, which cell each part goes
 * into, whether a cell merge happens and the column widths. The table is then appended or inserted
 * into the body, header or footer and recorded for redo. After that the base submit runs and
 * ScrollToElement is raised with the table.
 */
using System;

using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Utilities;

using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;

using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.Report.Interfaces;

using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.Interfaces;

namespace ReportTemplateDesigner.ViewModel
{
    public class AddReportTitlePageViewModel : AddCommonSectionViewModel, IAddReportTitlePageViewModel
    {
        private bool _isHospitalNameSelected;
        /// <summary>
        /// Each of the three flags raises change notification only when its value actually changes,
        /// and the constructor sets all of them to true.
        /// </summary>
        public bool IsHospitalNameSelected
        {
            get => _isHospitalNameSelected;
            set
            {
                if (_isHospitalNameSelected != value)
                {
                    _isHospitalNameSelected = value;
                    OnPropertyChanged(() => IsHospitalNameSelected);
                }
            }
        }

        private bool _isReportNameSelected;
        public bool IsReportNameSelected
        {
            get => _isReportNameSelected;
            set
            {
                if (_isReportNameSelected != value)
                {
                    _isReportNameSelected = value;
                    OnPropertyChanged(() => IsReportNameSelected);
                }
            }
        }

        private bool _isLogoSelected;
        public bool IsLogoSelected
        {
            get => _isLogoSelected;
            set
            {
                if (_isLogoSelected != value)
                {
                    _isLogoSelected = value;
                    OnPropertyChanged(() => IsLogoSelected);
                }
            }
        }
        /// <summary>
        /// Raised last in a submit that built a table, carrying that table, so a listener can bring
        /// it into view.
        /// </summary>
        public event EventHandler<IElement> ScrollToElement;

        /// <summary>
        /// isHeaderEdit is passed to the base class. The submit path later reads IsInHeader, where
        /// null means body, true means header and false means footer.
        /// </summary>
        public AddReportTitlePageViewModel(ReportTemplateDocument reportTemplateDocument, bool? isHeaderEdit = default(bool?)) : base(reportTemplateDocument, isHeaderEdit)
        {
            _isLogoSelected = true;
            _isHospitalNameSelected = true;
            _isReportNameSelected = true;
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            // With nothing selected, no table is built and no undo entry is added; only the base
            // submit runs.
            if(!IsLogoSelected && !IsHospitalNameSelected && !IsReportNameSelected)
            {
                base.OnExecuteSubmitCommand(o);
                return;
            }

            Paragraph logoParagraph = null, hospitalNameParagraph = null, reportNameParagraph = null;
            // Grid sizes traced through the blocks below: any single part gives 1x1, logo plus
            // hospital name 1x2, logo plus report name 1x2, hospital name plus report name 2x1,
            // and all three 2x2.
            int rows = 0, columns = 0;

            if (IsLogoSelected)
            {
                rows = 1;
                columns = 1;
                logoParagraph = ReportTemplateDocument.CreateElement<Paragraph>();
                var image = ReportTemplateDocument.CreateElement<StaticImage>(logoParagraph);
                image.Source = LoadImageHelper.LoadImageBytes("DefaultLogo");
                image.Stretch = ImageStretch.Uniform;
                // The logo is a 13 mm square, converted to points.
                image.Width = UnitTransformHelper.ConvertMMToPt(13);
                image.Height = UnitTransformHelper.ConvertMMToPt(13);
                logoParagraph.AddElement(image);
                logoParagraph.HorizontalAlignment = HorizontalLayout.Center;
            }
            if (IsHospitalNameSelected)
            {
                if(rows == 0)
                {
                    rows += 1;
                }
                columns += 1;
                hospitalNameParagraph = ReportTemplateDocument.CreateElement<Paragraph>();
                var head = ReportTemplateDocument.CreateElement<StaticText>(hospitalNameParagraph);
                head.Text = TranslateHelper.Translate("HospitalNameText");
                head.FontSize = 24;
                hospitalNameParagraph.AddElement(head);
                hospitalNameParagraph.HorizontalAlignment = HorizontalLayout.Center;
            }

            if(IsReportNameSelected)
            {
                // The report name opens a new row when it is the only part or when a hospital name
                // already fills row 0. Next to a lone logo it shares row 0 instead.
                if(rows == 0 || IsHospitalNameSelected)
                {
                    rows += 1;
                }
                // Under a hospital name the report name reuses the existing columns; otherwise it
                // needs a column of its own.
                if(!IsHospitalNameSelected)
                {
                    columns += 1;
                }
                reportNameParagraph = ReportTemplateDocument.CreateElement<Paragraph>(ReportTemplateDocument);
                var head2 = ReportTemplateDocument.CreateElement<StaticText>(reportNameParagraph);
                head2.Text = TranslateHelper.Translate("ReportNameText");
                if(IsLogoSelected && !IsHospitalNameSelected)
                {
                    head2.Text = TranslateHelper.Translate("ReportNameText");
                }
                head2.FontSize = 15;
                reportNameParagraph.AddElement(head2);
                reportNameParagraph.HorizontalAlignment = HorizontalLayout.Center;
            }

            var areaTable = GenerateLayoutTable(rows, columns);

            areaTable.HorizontalAlignment = HorizontalLayout.Center;

            // Only the all-three 2x2 case passes this test. The bottom row is merged from column 0
            // to the last column, so the report name spans under both the logo and the hospital
            // name.
            if (rows > 1 && columns > 1)
            {//如果存在文字需要合并   
                areaTable.MergeCell(rows - 1, rows - 1, 0, columns - 1);
            }

            if (logoParagraph != null)
            {
                var cell = areaTable.GetCell(0, 0);
                logoParagraph.Parent = cell;
                cell.AddBlock(logoParagraph);
                cell.VerticalAlignment = VerticalLayout.Center;
            }

            if (hospitalNameParagraph != null)
            {
                // columns - 1 is column 0 when the hospital name stands alone and column 1 when it
                // follows the logo.
                Alsaren.miviVel.Report.Interfaces.ICell cell = areaTable.GetCell(0, columns - 1);
                cell.VerticalAlignment = VerticalLayout.Center;
                hospitalNameParagraph.Parent = cell;
                cell.AddBlock(hospitalNameParagraph);
                if (logoParagraph != null)
                {
                    // With the logo and hospital name side by side, the logo is aligned right and
                    // the name left, so they meet at the column boundary. The columns split
                    // roughly 40/60 of the page client width less 6; for example, a client width
                    // of 506 gives 200 and 300.
                    logoParagraph.HorizontalAlignment = HorizontalLayout.Right;
                    hospitalNameParagraph.HorizontalAlignment = HorizontalLayout.Left;
                    var totalWidth = ReportTemplateDocument.GetPageClientWidth() - 6;
                    areaTable.ColumnDefinitions[0].Width = Math.Round(totalWidth * 4 / 10);
                    areaTable.ColumnDefinitions[1].Width = Math.Round(totalWidth - areaTable.ColumnDefinitions[0].Width);
                }
            }

            if (reportNameParagraph != null)
            {
                // The report name goes to column 0 of the last row. The exception is when it
                // shares row 0 with a lone logo: then it takes column 1, with the same right/left
                // alignment and 40/60 split.
                var columnIndex = 0;

                if(logoParagraph != null && hospitalNameParagraph == null)
                {
                    columnIndex = 1;
                    logoParagraph.HorizontalAlignment = HorizontalLayout.Right;
                    reportNameParagraph.HorizontalAlignment = HorizontalLayout.Left;
                    var totalWidth = ReportTemplateDocument.GetPageClientWidth() - 6;
                    areaTable.ColumnDefinitions[0].Width = Math.Round(totalWidth * 4 / 10);
                    areaTable.ColumnDefinitions[1].Width = totalWidth - areaTable.ColumnDefinitions[0].Width;
                }

                var cell = areaTable.GetCell(rows - 1, columnIndex);
                reportNameParagraph.Parent = cell;
                cell.AddBlock(reportNameParagraph);
                cell.VerticalAlignment = VerticalLayout.Center;
            }

            // A negative parent index appends the table at the end of the chosen area; otherwise
            // the table is inserted right after that index.
            var parentIndex = GetParentIndex();
            if (parentIndex < 0)
            {
                if (IsInHeader == null)
                {
                    ReportTemplateDocument.AddBlock(areaTable);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.AddHeaderBlock(areaTable);
                }
                else
                {
                    ReportTemplateDocument.AddFooterBlock(areaTable);
                }
            }
            else
            {
                if (IsInHeader == null)
                {
                    ReportTemplateDocument.InsertBlock(areaTable, parentIndex + 1);
                }
                else if (IsInHeader.Value)
                {
                    ReportTemplateDocument.InsertHeaderBlock(areaTable, parentIndex + 1);
                }
                else
                {
                    ReportTemplateDocument.InsertFooterBlock(areaTable, parentIndex + 1);
                }
            }

            // Only a redo value built from the table is recorded; the undo value is null.
            var reDoValue = CreateUndoReDoValue(areaTable);
            AddUndo(null, reDoValue);

            base.OnExecuteSubmitCommand(o);

            ScrollToElement?.Invoke(this, areaTable);
        }
    }
}
