/*
 * Settings view model for a table element. It mirrors two table flags, applies border changes, and
 * merges a rectangular block of cells. Row and column bounds are entered 1-based and converted to
 * the table's 0-based cell keys. Border updates and merges are recorded for undo in the same
 * order: an undo entry is created from the element before the change, the change is applied, a
 * clone of the element is stored as the new value, and the entry is pushed onto the undo stack.
 * The six table borders are passed to the base class's InitializeBorders.
 */
using System.Collections.Generic;
using System.Linq;
using ReportTemplateDesigner.Interfaces;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Enums;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using BorderStyle = Alsaren.miviVel.Report.Enums.BorderStyle;
using BorderViewModel = Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels.BorderViewModel;
using OperationType = Alsaren.miviVel.ReportTemplate.ViewModel.Enums.OperationType;

namespace ReportTemplateDesigner.ViewModel
{
    public class TableElementSettingViewModel : BorderElementSettingViewModel
    {
        /// <summary>
        /// Source of the mirrored flags and target of every change made through this view model.
        /// </summary>
        private TableViewModel _tableViewModel;
        private readonly IUiManager _uiManager;

        private bool _isAverageColumnWidth;

        public bool IsAverageColumnWidth
        {
            get => _isAverageColumnWidth;
            set
            {
                if (_isAverageColumnWidth != value)
                {
                    // The table is written before the backing field and the notification; this
                    // flag change is not recorded for undo.
                    _tableViewModel.IsAverageColumnWidth = value;
                    _isAverageColumnWidth = value;
                    OnPropertyChanged(() => IsAverageColumnWidth);
                }
            }
        }
        private bool _allowBreakAcrossPages;

        public bool AllowBreakAcrossPages
        {
            get => _allowBreakAcrossPages;
            set
            {
                if (_allowBreakAcrossPages != value)
                {
                    _tableViewModel.AllowBreakAcrossPages = value;
                    _allowBreakAcrossPages = value;
                    OnPropertyChanged(() => AllowBreakAcrossPages);
                }
            }
        }

        public ButtonCommand MergeCellCommand { get; }

        /// <summary>
        /// 1-based bounds; the defaults describe the first cell alone, which passes the merge check
        /// as a single-cell block.
        /// </summary>
        private int _startRow = 1;
        private int _endRow = 1;
        private int _startColumn = 1;
        private int _endColumn = 1;

        public int StartRow
        {
            get => _startRow;
            set
            {
                if (_startRow != value)
                {
                    _startRow = value;
                    OnPropertyChanged(() => StartRow);
                }
            }
        }

        public int EndRow
        {
            get => _endRow;
            set
            {
                if (_endRow != value)
                {
                    _endRow = value;
                    OnPropertyChanged(() => EndRow);
                }
            }
        }

        public int StartColumn
        {
            get => _startColumn;
            set
            {
                if (_startColumn != value)
                {
                    _startColumn = value;
                    OnPropertyChanged(() => StartColumn);
                }
            }
        }

        public int EndColumn
        {
            get => _endColumn;
            set
            {
                if (_endColumn != value)
                {
                    _endColumn = value;
                    OnPropertyChanged(() => EndColumn);
                }
            }
        }

        public TableElementSettingViewModel(TableViewModel tableViewModel) : base(tableViewModel)
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _tableViewModel = tableViewModel;
            // Backing fields are set directly, so construction neither writes back to the table
            // nor raises notifications.
            _isAverageColumnWidth = tableViewModel.IsAverageColumnWidth;
            _allowBreakAcrossPages = tableViewModel.AllowBreakAcrossPages;
            List<BorderViewModel> borders = new List<BorderViewModel>
            {
                _tableViewModel.LeftBorder,
                _tableViewModel.TopBorder,
                _tableViewModel.RightBorder,
                _tableViewModel.BottomBorder,
                _tableViewModel.VerticalBorder,
                _tableViewModel.HorizontalBorder
            };
            InitializeBorders(borders);
            MergeCellCommand = new ButtonCommand(OnMergeCell, "MergeCell");
        }

        protected override void UpdateBorders()
        {
            // Created from the element before the borders change, while NewValue below is taken
            // after it, so the entry spans exactly this update.
            var undoRedo = CreateUpdateElementUndoRedo(_tableViewModel.Element);
            
            _tableViewModel.UpdateBorders(BorderBrush, BorderStyle, Thickness);
            undoRedo.NewValue = CreateUndoReDoValue(_tableViewModel.Element.Clone());
            _undoredoManager.AddUndoStack(undoRedo);
        }

        private void OnMergeCell(object obj)
        {
            // The block's top-left corner must match a cell key exactly; for example, StartRow 2
            // and StartColumn 3 look for Row 1, Column 2.
            var startCell = _tableViewModel.Cells.Keys.FirstOrDefault(a => a.Row == StartRow - 1 && a.Column == StartColumn - 1);
            if (startCell != null)
            {
                // Refuses the merge when any cell whose origin lies inside the block extends past
                // its edges. Origins are 0-based and the ends 1-based, so Column + ColumnSpan >
                // EndColumn means crossing the right edge. With EndColumn 3, a cell at Column 1
                // spanning 2 ends at 3 and passes, while spanning 3 reaches 4 and fails.
                if (_tableViewModel.Cells.ToList().Where(c => c.Key.Row >= StartRow - 1 && c.Key.Row <= EndRow - 1 && c.Key.Column >= StartColumn - 1
                && c.Key.Column <= EndColumn - 1).Any(a => a.Key.Column + a.Key.ColumnSpan > EndColumn || a.Key.Row + a.Key.RowSpan > EndRow))
                {
                    _uiManager.ShowHintMessage("CannotMergeCellMsg");
                    return;
                }
                
                // Created before MergeCell so the undo entry starts from the unmerged table.
                var undoRedo = CreateUpdateElementUndoRedo(_tableViewModel.Element);
                // All four bounds are converted to 0-based here, matching the keys checked above.
                _tableViewModel.MergeCell(StartRow - 1, EndRow - 1, StartColumn - 1, EndColumn - 1);
                undoRedo.NewValue = CreateUndoReDoValue(_tableViewModel.Element.Clone());
                _undoredoManager.AddUndoStack(undoRedo);
            }
            else
            {
                // Also reached when StartRow or StartColumn point at no existing key, for example
                // zero or past the table's size.
                _uiManager.ShowHintMessage("CannotMergeCellMsg");
            }
        }
    }
}
