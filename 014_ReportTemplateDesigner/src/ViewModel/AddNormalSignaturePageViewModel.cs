/*
 * Builds a one-row signature table for a report template from up to four selectable items (report
 * time, inspection physician, report physician and a digital signature image), then inserts it
 * into the document body, header or footer with a blank paragraph in front of it. The four flags
 * are plain notifying properties. On submit, OnExecuteSubmitCommand gives each selected item the
 * next free column, creates a table with that many columns and fills each cell through the private
 * helpers. It then appends both blocks or places them right after the focused block, records them
 * as one undo entry and raises ScrollToElement with the table, before the base submit handler
 * runs.
 */
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using System.Xaml;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// Holds the selection state for the signature row and writes the row into
    /// ReportTemplateDocument when the submit command executes.
    /// </summary>
    public class AddNormalSignaturePageViewModel : AddCommonSectionViewModel, IAddNormalSignaturePageViewModel
    {
        #region Property
        /// <summary>
        /// Raised with the newly inserted table at the end of a submit that produced one; it is not
        /// raised when no item is selected.
        /// </summary>
        public event EventHandler<IElement> ScrollToElement;

        private bool _isReportTimeSelected;

        /// <summary>
        /// Each selection setter stores the value and raises change notification only when the
        /// value actually differs, so assigning the same value raises nothing.
        /// </summary>
        public bool IsReportTimeSelected
        {
            get { return _isReportTimeSelected; }
            set
            {
                if (_isReportTimeSelected != value)
                {
                    _isReportTimeSelected = value;
                    OnPropertyChanged(() => IsReportTimeSelected);
                }
            }
        }

        private bool _isInspectionPhysicianSelected;

        public bool IsInspectionPhysicianSelected
        {
            get { return _isInspectionPhysicianSelected; }
            set
            {
                if (_isInspectionPhysicianSelected != value)
                {
                    _isInspectionPhysicianSelected = value;
                    OnPropertyChanged(() => IsInspectionPhysicianSelected);
                }
            }
        }

        private bool _isReportPhysicianSelected;
        public bool IsReportPhysicianSelected
        {
            get { return _isReportPhysicianSelected; }
            set
            {
                if (_isReportPhysicianSelected != value)
                {
                    _isReportPhysicianSelected = value;
                    OnPropertyChanged(() => IsReportPhysicianSelected);
                }
            }
        }

        private bool _isReportPhysicianDigitalSignatureSelected;
        public bool IsReportPhysicianDigitalSignatureSelected
        {
            get { return _isReportPhysicianDigitalSignatureSelected; }
            set
            {
                if (_isReportPhysicianDigitalSignatureSelected != value)
                {
                    _isReportPhysicianDigitalSignatureSelected = value;
                    OnPropertyChanged(() => IsReportPhysicianDigitalSignatureSelected);
                }
            }
        }
        /// <summary>
        /// 20 millimetres converted to points by UnitTransformHelper, used as the line width of
        /// both physician input fields.
        /// </summary>
        private double _defaultLength = UnitTransformHelper.ConvertMMToPt(20);
        #endregion Property

        #region Ctor
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="reportTemplateDocument"></param>
        /// <param name="isHeaderEdit"></param>
        public AddNormalSignaturePageViewModel(ReportTemplateDocument reportTemplateDocument, bool? isHeaderEdit = null)
            : base(reportTemplateDocument, isHeaderEdit)
        {
            // The first three items start selected and the digital signature starts unselected;
            // the fields are set directly, so no change notification is raised during
            // construction.
            _isReportTimeSelected = true;
            _isInspectionPhysicianSelected = true;
            _isReportPhysicianSelected = true;
        }
        #endregion Ctor

       
        #region Methods

        /// <summary>
        /// 提交/创建平铺式签名
        /// </summary>
        /// <param name="o"></param>
        protected override void OnExecuteSubmitCommand(object o)
        {
            // Each selected item takes the next column in a fixed order, so unselected items leave
            // no gap. Example: with only inspection physician and signature selected,
            // inspectionPhysicianIndex is 0, the signature index is 1, count is 2 and the other
            // two indexes stay -1.
            int count = 0;
            int reportTimeIndex = -1;
            int inspectionPhysicianIndex = -1;
            int reportPhysicianIndex = -1;
            int reportPhysicianDigitalSignatureIndex = -1;
            if (IsReportTimeSelected)
            {
                reportTimeIndex = count;
                count++;
            }
            if (IsInspectionPhysicianSelected)
            {
                inspectionPhysicianIndex = count;
                count++;
            }
            if (IsReportPhysicianSelected)
            {
                reportPhysicianIndex = count;
                count++;
            }
            if (IsReportPhysicianDigitalSignatureSelected)
            {
                reportPhysicianDigitalSignatureIndex = count;
                count++;
            }
            // With nothing selected, no table, paragraph, undo entry or scroll event is produced,
            // and only the base submit runs.
            if (count > 0)
            {
                var table = GenerateLayoutTable(1, count);
                // Only when all four items are selected is the last column, which holds the
                // signature image, fixed to 80 wide; other layouts keep the widths produced by
                // GenerateLayoutTable.
                if (count == 4)
                {
                    table.ColumnDefinitions[3].Width = 80;
                }
                // Each block re-checks the same flag that assigned its index, so GetCell is never
                // reached with an index of -1.
                if (IsReportTimeSelected)
                {
                    var cell1 = table.GetCell(0, reportTimeIndex);
                    cell1.VerticalAlignment = VerticalLayout.Center;
                    AddReportTime(cell1);
                }
                if (IsInspectionPhysicianSelected)
                {
                    var cell2 = table.GetCell(0, inspectionPhysicianIndex);
                    cell2.VerticalAlignment = VerticalLayout.Center;
                    AddInspectionPhysician(cell2);
                }
                if (IsReportPhysicianSelected)
                {
                    var cell3 = table.GetCell(0, reportPhysicianIndex);
                    cell3.VerticalAlignment = VerticalLayout.Center;
                    AddReportPhysician(cell3);
                }
                if (IsReportPhysicianDigitalSignatureSelected)
                {
                    var cell4 = table.GetCell(0, reportPhysicianDigitalSignatureIndex);
                    cell4.VerticalAlignment = VerticalLayout.Center;
                    // The signature cell gets one paragraph holding an image loaded by the name
                    // "DefaultDigitalSignature", stretched with Fill to a fixed 50 by 17.05 size.
                    var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(cell4);
                    var image = ReportTemplateDocument.CreateElement<StaticImage>(paragraph);
                    image.Source = LoadImageHelper.LoadImageBytes("DefaultDigitalSignature");
                    image.Stretch = ImageStretch.Fill;
                    image.Width = 50;
                    image.Height = 17.05;
                    paragraph.AddElement(image);
                    cell4.AddBlock(paragraph);
                }

                //新建一个空白段落。
                var changedElements = new List<IElement>();
                // GetNewLine supplies the paragraph that is placed immediately before the table,
                // and the two are tracked together for undo.
                var paragraph2 = GetNewLine();

                //当前聚焦在行尾的元素位置
                var curTextIndex = GetParentIndex.Invoke();
                // A negative index from GetParentIndex sends both blocks to the end of the target
                // area instead of after a focused block.
                if (curTextIndex < 0)
                {
                    // A null IsInHeader targets the document body, true targets the header and
                    // false the footer; the insert branch below repeats the same three-way choice.
                    if (IsInHeader == null)
                    {
                        ReportTemplateDocument.AddBlock(paragraph2);
                        ReportTemplateDocument.AddBlock(table);
                    }
                    else
                    {
                        if (IsInHeader == true)
                        {
                            ReportTemplateDocument.AddHeaderBlock(paragraph2);
                            ReportTemplateDocument.AddHeaderBlock(table);
                        }
                        else
                        {
                            ReportTemplateDocument.AddFooterBlock(paragraph2);
                            ReportTemplateDocument.AddFooterBlock(table);
                        }
                    }
                }
                else
                {
                    if (IsInHeader == null)
                    {
                        // The paragraph goes right after the focused block and the table right
                        // after the paragraph. Example: curTextIndex 3 puts the paragraph at 4 and
                        // the table at 5. The call order matters because the table index assumes
                        // the paragraph is already in place.
                        ReportTemplateDocument.InsertBlock(paragraph2, curTextIndex + 1);
                        ReportTemplateDocument.InsertBlock(table, curTextIndex + 2);
                    }
                    else
                    {
                        if (IsInHeader == true)
                        {
                            ReportTemplateDocument.InsertHeaderBlock(paragraph2, curTextIndex + 1);
                            ReportTemplateDocument.InsertHeaderBlock(table, curTextIndex + 2);
                        }
                        else
                        {
                            ReportTemplateDocument.InsertFooterBlock(paragraph2, curTextIndex + 1);
                            ReportTemplateDocument.InsertFooterBlock(table, curTextIndex + 2);
                        }
                    }
                }

                changedElements.Add(paragraph2);
                changedElements.Add(table);

                // Both new blocks go into a single undo entry, with the paragraph listed before
                // the table.
                AddUndo(null, CreateUndoReDoValue(changedElements));

                ScrollToElement?.Invoke(this, table);
            }
            // Runs whether or not a table was added.
            base.OnExecuteSubmitCommand(o);
        }

        /// <summary>
        /// Fills the cell with one paragraph: a translated "ReportTime" label, followed by a
        /// read-only date element tagged ReportTime with IsRealTime set and the format string "d".
        /// </summary>
        private void AddReportTime(ICell cell)
        {
            //新建段落
            var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(cell);
            var sTxtReportTime = ReportTemplateDocument.CreateElement<StaticText>(paragraph);
            // The label ends in a full-width colon when the current language is "Chinese" and in
            // an ASCII colon otherwise; both physician labels follow the same rule.
            sTxtReportTime.Text = TranslateHelper.CurrentLanguage == "Chinese" ? TranslateHelper.Translate("ReportTime") + "：" : TranslateHelper.Translate("ReportTime") + ":";//Language
            paragraph.AddElement(sTxtReportTime);

            //新增时间元素
            var teReportTime = ReportTemplateDocument.CreateElement<DateTimeElement>(paragraph);
            teReportTime.Tag = ElementTag.ReportTime;
            teReportTime.IsRealTime = true;
            teReportTime.IsReadOnly = true;
            teReportTime.DateTimeFormat = "d";
            paragraph.AddElement(teReportTime);
            cell.AddBlock(paragraph);
        }

        /// <summary>
        /// Adds a label and an input field tagged InspectionPhysician whose line width is
        /// _defaultLength. Unlike the report physician field, this input is not marked read-only.
        /// </summary>
        private void AddInspectionPhysician(ICell cell)
        {
            var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(cell);
            var sTxtInspectinPhysician = ReportTemplateDocument.CreateElement<StaticText>(paragraph);
            sTxtInspectinPhysician.Text = TranslateHelper.CurrentLanguage == "Chinese" ? TranslateHelper.Translate("InspectionPhysician") + "：" : TranslateHelper.Translate("InspectionPhysician") + ":";//Language
            var inTextInspectinPhysician = ReportTemplateDocument.CreateElement<InputText>(paragraph);
            inTextInspectinPhysician.Tag = ElementTag.InspectionPhysician;
            inTextInspectinPhysician.LineWidth = _defaultLength;
            // The paragraph is right-aligned only when the parent is an RTTable with exactly four
            // columns, which is the case when all items are selected; otherwise the default
            // alignment stays.
            var table = cell.Parent as RTTable;
            if (table != null)
            {
                if (table.ColumnDefinitions.Count == 4)
                {
                    paragraph.HorizontalAlignment = HorizontalLayout.Right;
                }
            };
            paragraph.AddElement(sTxtInspectinPhysician);
            paragraph.AddElement(inTextInspectinPhysician);
            cell.AddBlock(paragraph);
        }

        /// <summary>
        /// Builds the same label-plus-input layout as AddInspectionPhysician, but the input is
        /// tagged ReportPhysician and set read-only. It returns the paragraph, which the submit
        /// path does not use.
        /// </summary>
        private Paragraph AddReportPhysician(ICell cell)
        {
            var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(cell);
            var sTxtReportPhysician = ReportTemplateDocument.CreateElement<StaticText>(paragraph);
            sTxtReportPhysician.Text = TranslateHelper.CurrentLanguage == "Chinese" ? TranslateHelper.Translate("ReportPhysician") + "：" : TranslateHelper.Translate("ReportPhysician") + ":";//Language
            var inTextReportPhysician = ReportTemplateDocument.CreateElement<InputText>(paragraph);
            inTextReportPhysician.Tag = ElementTag.ReportPhysician;
            inTextReportPhysician.LineWidth = _defaultLength;
            inTextReportPhysician.IsReadOnly = true;
            // Same four-column check as the inspection physician cell, so both physician cells
            // align to the right together in the full layout.
            var table = cell.Parent as RTTable;
            if (table != null)
            {
                if (table.ColumnDefinitions.Count == 4)
                {
                    paragraph.HorizontalAlignment = HorizontalLayout.Right;
                }
            };
            paragraph.AddElement(sTxtReportPhysician);
            paragraph.AddElement(inTextReportPhysician);
            cell.AddBlock(paragraph);
            return paragraph;
        }
        #endregion
    }
}
