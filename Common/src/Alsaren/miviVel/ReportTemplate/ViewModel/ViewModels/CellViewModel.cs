using System;
using System.Collections.ObjectModel;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// The view model of a table or grid cell: its blocks, alignment, sizing and borders. Its undo
    /// steps snapshot the whole table.
    /// </summary>
    public class CellViewModel : ReportElementViewModel
    {
        /// <summary>
        /// Wraps the cell and its blocks.
        /// </summary>
        public CellViewModel(ICell cell, IElementViewModel parent) : base(cell, parent)
        {
            Blocks = new ObservableCollection<IBlockViewModel>();
            foreach (var block in cell.Blocks)
            {
                if (ElementViewModelFactory.Create(block, this) is IBlockViewModel viewModel)
                {
                    Blocks.Add(viewModel);
                }
            }
            LeftBorder = new BorderViewModel(cell.Borders.Left);
            TopBorder = new BorderViewModel(cell.Borders.Top);
            RightBorder = new BorderViewModel(cell.Borders.Right);
            BottomBorder = new BorderViewModel(cell.Borders.Bottom);
        }

        /// <summary>
        /// The cell.
        /// </summary>
        public ICell Cell => (ICell)Element;

        /// <summary>
        /// The view models of the cell's blocks.
        /// </summary>
        public ObservableCollection<IBlockViewModel> Blocks { get; }

        /// <summary>
        /// Text the cell shows while it has no blocks, or null.
        /// </summary>
        public string DefaultTextValue { get; set; }

        /// <summary>
        /// The vertical alignment of the cell's content.
        /// </summary>
        public VerticalLayout VerticalAlignment
        {
            get => Cell.VerticalAlignment;
            set
            {
                if (Cell.VerticalAlignment != value)
                {
                    Change(() => Cell.VerticalAlignment = value);
                }
            }
        }

        /// <summary>
        /// Whether the row height is fixed or fits the content (set without an undo step; callers
        /// record one for the whole row).
        /// </summary>
        public WidthTypeEnum HeightType
        {
            get => Cell.HeightType;
            set
            {
                Cell.HeightType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the column width is fixed or fits the content (set without an undo step).
        /// </summary>
        public WidthTypeEnum WidthType
        {
            get => Cell.WidthType;
            set
            {
                Cell.WidthType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The background colour.
        /// </summary>
        public RTColor Background
        {
            get => Cell.Background;
            set => Change(() => Cell.Background = value);
        }

        /// <summary>
        /// The left border.
        /// </summary>
        public BorderViewModel LeftBorder { get; }

        /// <summary>
        /// The top border.
        /// </summary>
        public BorderViewModel TopBorder { get; }

        /// <summary>
        /// The right border.
        /// </summary>
        public BorderViewModel RightBorder { get; }

        /// <summary>
        /// The bottom border.
        /// </summary>
        public BorderViewModel BottomBorder { get; }

        /// <summary>
        /// The table or grid holding the cell.
        /// </summary>
        protected override IElement UndoTarget => Element.Parent as IElement;

        /// <summary>
        /// Sets all four borders (without an undo step; callers record one).
        /// </summary>
        public void UpdateBorders(RTColor brush, RTBorderStyle style, float thickness)
        {
            foreach (var border in new[] { LeftBorder, TopBorder, RightBorder, BottomBorder })
            {
                border.BorderBrush = brush;
                border.BorderStyle = style;
                border.Thickness = thickness;
            }
        }

        /// <summary>
        /// The text selected in the view (what cut and copy take).
        /// </summary>
        public string SelectionText { get; set; }

        /// <summary>
        /// Asks the view to remove the selected text (cut).
        /// </summary>
        public event EventHandler RemoveSelectedText;

        /// <summary>
        /// Asks the view to insert text (paste); the text is the sender.
        /// </summary>
        public event EventHandler InsertCopyText;

        /// <summary>
        /// Removes the selected text.
        /// </summary>
        public void CutSelectedText()
        {
            RemoveSelectedText?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts the text at the caret, replacing the selection.
        /// </summary>
        public void PasteText(string text)
        {
            InsertCopyText?.Invoke(text, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the default text into the cell as a paragraph of its own, so it can be formatted;
        /// with addUndo, as one undo step on the table.
        /// </summary>
        public void CreateParagraphForDefaultText(bool addUndo = false)
        {
            var before = addUndo ? UndoTarget.Clone() : null;
            var paragraph = new Paragraph(Cell);
            paragraph.AddElement(new StaticText(paragraph) { Text = DefaultTextValue });
            Cell.AddBlock(paragraph);
            Blocks.Add(new ParagraphViewModel(paragraph, this));
            DefaultTextValue = null;
            if (addUndo)
            {
                RecordUpdate(before);
            }
        }
    }
}
