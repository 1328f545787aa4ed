/*
 * Serves as the shared base for modal dialogs that add content sections to a report template
 * document. Subclasses build elements through the protected helpers: GenerateLayoutTable makes a
 * borderless grid, GetNewLine makes a paragraph holding a line, and the undo helpers snapshot
 * elements with their indexes and push one operation to the UndoRedoManager instance. IsInHeader
 * and the caller-supplied GetParentIndex tell a subclass whether new content goes in the body,
 * header or footer, and after which block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public abstract class AddCommonSectionViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Obtained from UndoRedoManager.Instance in the constructor; every operation built by
        /// AddUndo is pushed here.
        /// </summary>
        readonly UndoRedoManager _undoredoManager;
        /// <summary>
        /// Assigned by the owner of the dialog, and must be set before a subclass invokes it at
        /// submit time; it returns the block index after which new content is placed, and
        /// subclasses treat a negative result as "append at the end".
        /// </summary>
        public Func<int> GetParentIndex;

        protected ReportTemplateDocument ReportTemplateDocument { get; }

        /// <summary>
        /// 指定聚焦位置在页眉还是页脚。true -> header, false -> footer, null -> ''
        /// </summary>
        protected bool? IsInHeader { get; set; }

        protected AddCommonSectionViewModel(ReportTemplateDocument reportTemplateDocument, bool? isInHeader = null)
        {
            ReportTemplateDocument = reportTemplateDocument;
            SubmitCommand.Description = "OK";
            _undoredoManager = UndoRedoManager.Instance;
            this.IsInHeader = isInHeader;
        }

        /// <summary>
        /// Creates a row-by-column table on the document, then sets all four borders of each cell
        /// to None, so the table arranges content without drawn grid lines.
        /// </summary>
        protected RTTable GenerateLayoutTable(int row, int column)
        {
            var table = ReportTemplateDocument.CreateElement<RTTable>(ReportTemplateDocument);
            table.SetCells(row, column);

            foreach (var cell in table.Cells.Values)
            {
                SetCellBordersToNone(cell);
            }

            return table;
        }


        private void SetCellBordersToNone(ICell cell)
        {
            cell.Borders.Left.BorderStyle = RTBorderStyle.None;
            cell.Borders.Top.BorderStyle = RTBorderStyle.None;
            cell.Borders.Right.BorderStyle = RTBorderStyle.None;
            cell.Borders.Bottom.BorderStyle = RTBorderStyle.None;
        }

        protected Paragraph GetNewLine()
        {
            var p = ReportTemplateDocument.CreateElement<Paragraph>(ReportTemplateDocument);
            var line = ReportTemplateDocument.CreateElement<Line>(p);
            p.AddElement(line);
            return p;
        }

        /// <summary>
        /// Pairs each element with its Index as read at call time, so call it after insertion to
        /// capture the placed positions.
        /// </summary>
        protected List<UndoRedoElement> CreateUndoReDoValue(List<IElement> elements)
        {
            var originalValue = new List<UndoRedoElement>();
            foreach (var element in elements)
            {
                originalValue.Add(new UndoRedoElement(element, element.Index));
            }
            return originalValue;
        }

        protected List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement>() { new UndoRedoElement(element, element.Index) };
        }

        /// <summary>
        /// Pushes one operation holding the before and after snapshots; subclasses pass null as the
        /// original value when the elements are newly added.
        /// </summary>
        protected void AddUndo(List<UndoRedoElement> originalValue, List<UndoRedoElement> newValue)
        {
            var undoRedoOperation = new UndoRedoOperation(originalValue, newValue);
            _undoredoManager.AddUndoStack(undoRedoOperation);
        }

    }
}
