/*
 * Edits a report template document's page size, margins, header and footer heights and header and
 * footer distances in a modal page. The constructor copies the document's point values into
 * millimetre fields, and bindable properties let the view change them. The submit command converts
 * them back to points, writes them to the document, raises its change events and records one undo
 * step. The constructor's mode decides which of the four visibility flags are set. Fields are
 * filled directly in the constructor, so no change notifications fire for them until a setter
 * runs.
 */
using ReportTemplateDesigner.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.Utilities;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class PageSizeSettingPageViewModel : ModalPageViewModel, IPageSizeSettingPageViewModel
    {
        /// <summary>
        /// Read in the constructor and written on submit; submit casts it to both
        /// ReportTemplateDocument and IReportElement, so any other implementation makes the submit
        /// throw an InvalidCastException.
        /// </summary>
        private readonly IReportTemplateDocument _reportTemplateDocument;
        /// <summary>
        /// Taken from the shared UndoRedoManager.Instance, so this view model does not own its undo
        /// stack and only pushes entries to it.
        /// </summary>
        private readonly UndoRedoManager _undoredoManager;

        /// <summary>
        /// Fixed list of an A4 and a B5 entry, built once in the constructor.
        /// </summary>
        public List<PageSizeViewModel> PageSizes { get; }

        private PageSizeViewModel _selectedPageSize;

        /// <summary>
        /// Stays null when the document's page size matches neither entry; submit then leaves the
        /// document's page size as it was.
        /// </summary>
        public PageSizeViewModel SelectedPageSize
        {
            get
            {
                return _selectedPageSize;
            }
            set
            {
                if (_selectedPageSize != value)
                {
                    _selectedPageSize = value;
                    OnPropertyChanged(() => SelectedPageSize);
                }
            }
        }

        #region Report design padding

        /// <summary>
        /// Padding setters ignore changes of this size or less: setting LeftPadding from 10 to
        /// 10.00005 keeps 10 and raises no notification.
        /// </summary>
        private const double Tolerance = 0.0001;


        private double _leftPadding;
        private double _topPadding;
        private double _rightPadding;
        private double _bottomPadding;

        /// <summary>
        /// Millimetre values; null means no header or footer height, and submit passes null on to
        /// the document.
        /// </summary>
        private double? _headerHeight;
        private double? _footerHeight;

        public double? HeaderHeight
        {
            get
            {
                return _headerHeight;
            }
            set
            {
                if (_headerHeight != value)
                {
                    // Zero is stored as null, so entering 0 clears the height and submit writes
                    // null to the document instead of 0. The comparison above treats null and 0 as
                    // different, so setting 0 while the field is already null still raises a
                    // notification.
                    if (value != null && value == 0)
                    {
                        _headerHeight = null;
                    }
                    else
                    {
                        _headerHeight = value;
                    }
                    OnPropertyChanged(() => HeaderHeight);
                }
            }
        }

        public double? FooterHeight
        {
            get
            {
                return _footerHeight;
            }
            set
            {
                if (_footerHeight != value)
                {
                    // Same zero-to-null rule as HeaderHeight.
                    if (value != null && value == 0)
                    {
                        _footerHeight = null;
                    }
                    else
                    {
                        _footerHeight = value;
                    }
                    OnPropertyChanged(() => FooterHeight);
                }
            }
        }

        public double LeftPadding
        {
            get { return _leftPadding; }
            set
            {
                // Compared against Tolerance instead of exact equality, so a difference of 0.0001
                // mm or less is not stored. The same rule applies to all four paddings.
                if (Math.Abs(_leftPadding - value) > Tolerance)
                {
                    _leftPadding = value;
                    OnPropertyChanged(() => LeftPadding);
                }


            }
        }

        public double TopPadding
        {
            get { return _topPadding; }
            set
            {
                if (Math.Abs(_topPadding - value) > Tolerance)
                {
                    _topPadding = value;
                    OnPropertyChanged(() => TopPadding);
                }


            }
        }
        public double RightPadding
        {
            get { return _rightPadding; }
            set
            {
                if (Math.Abs(_rightPadding - value) > Tolerance)
                {
                    _rightPadding = value;
                    OnPropertyChanged(() => RightPadding);
                }


            }
        }
        public double BottomPadding
        {
            get { return _bottomPadding; }
            set
            {
                if (Math.Abs(_bottomPadding - value) > Tolerance)
                {
                    _bottomPadding = value;
                    OnPropertyChanged(() => BottomPadding);
                }


            }
        }


        /// <summary>
        /// The four visibility flags are set by the constructor's mode switch and are not changed
        /// anywhere else in this class.
        /// </summary>
        private bool _pageSizeVisible;

        public bool PageSizeVisible
        {
            get => _pageSizeVisible;
            set
            {
                if (_pageSizeVisible != value)
                {
                    _pageSizeVisible = value;
                    OnPropertyChanged(() => PageSizeVisible);
                }
            }
        }

        private bool _pageMarginVisible;

        public bool PageMarginVisible
        {

            get => _pageMarginVisible;
            set
            {
                if (_pageMarginVisible != value)
                {
                    _pageMarginVisible = value;
                    OnPropertyChanged(() => PageMarginVisible);
                }
            }
        }


        private bool _headerHeightVisible;

        public bool HeaderHeightVisible
        {

            get => _headerHeightVisible;
            set
            {
                if (_headerHeightVisible != value)
                {
                    _headerHeightVisible = value;
                    OnPropertyChanged(() => HeaderHeightVisible);
                }
            }
        }

        private bool _footerHeightVisible;

        public bool FooterHeightVisible
        {

            get => _footerHeightVisible;
            set
            {
                if (_footerHeightVisible != value)
                {
                    _footerHeightVisible = value;
                    OnPropertyChanged(() => FooterHeightVisible);
                }
            }
        }

        private double _headerDistance;

        /// <summary>
        /// Unlike the paddings, HeaderDistance and FooterDistance use exact comparison, so any
        /// difference counts as a change.
        /// </summary>
        public double HeaderDistance
        {
            get => _headerDistance;

            set
            {
                if (_headerDistance != value)
                {
                    _headerDistance = value;
                    OnPropertyChanged(() => HeaderDistance);
                }

            }
        }

        private double _footerDistance;

        public double FooterDistance
        {
            get => _footerDistance;
            set
            {
                if (_footerDistance != value)
                {
                    _footerDistance = value;
                    OnPropertyChanged(() => FooterDistance);
                }

            }
        }
        #endregion


        /// <summary>
        /// The mode defaults to PageSize. Values are copied into the fields without going through
        /// the setters, so the zero-to-null rule does not apply here: a document height of 0 is
        /// converted as it is and is not turned into null.
        /// </summary>
        public PageSizeSettingPageViewModel(IReportTemplateDocument reportTemplateDocument, PageSettingMode type = PageSettingMode.PageSize)
        {
            _reportTemplateDocument = reportTemplateDocument;
            _undoredoManager = UndoRedoManager.Instance;
            // Caption of the inherited submit command.
            this.SubmitCommand.Description = "OK";

            PageSizes = new List<PageSizeViewModel>
            {
                new PageSizeViewModel(RTPageSize.A4),
                new PageSizeViewModel(RTPageSize.B5),
            };

            // Matched by Equals against the document's PageSize; FirstOrDefault yields null for
            // any other size.
            _selectedPageSize = PageSizes.FirstOrDefault(s => s.PageSize.Equals(reportTemplateDocument.PageSize));

            // The document stores points and this page edits millimetres; submit converts back
            // with ConvertMMToPt.
            _leftPadding = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.PagePadding.Left);
            _topPadding = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.PagePadding.Top);
            _rightPadding = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.PagePadding.Right);
            _bottomPadding = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.PagePadding.Bottom);

            // A null document height stays null and is not converted.
            if (reportTemplateDocument.HeaderHeight != null)
            {
                _headerHeight = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.HeaderHeight.Value);
            }
            else
            {
                _headerHeight = null;
            }
            if (reportTemplateDocument.FooterHeight != null)
            {
                _footerHeight = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.FooterHeight.Value);

            }
            else
            {
                _footerHeight = null;
            }

            _headerDistance = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.HeaderDistance);
            _footerDistance = UnitTransformHelper.ConvertPtTomm(reportTemplateDocument.FooterDistance);

            // Each named mode shows exactly one section. Any other mode value falls to the default
            // branch and shows all four.
            switch (type)
            {
                case PageSettingMode.PageSize:
                    this.PageSizeVisible = true;
                    this.PageMarginVisible = false;
                    this.HeaderHeightVisible = false;
                    this.FooterHeightVisible = false;
                    break;
                case PageSettingMode.PageMargin: 
                    this.PageSizeVisible = false;
                    this.PageMarginVisible = true;
                    this.HeaderHeightVisible = false;
                    this.FooterHeightVisible = false;
                    break;
                case PageSettingMode.HeaderHeight:
                    this.PageSizeVisible = false;
                    this.PageMarginVisible = false;
                    this.HeaderHeightVisible = true;
                    this.FooterHeightVisible = false;
                    break;
                case PageSettingMode.FooterHeight:
                    this.PageSizeVisible = false;
                    this.PageMarginVisible = false;
                    this.HeaderHeightVisible = false;
                    this.FooterHeightVisible = true;
                    break;
                default:
                    this.PageSizeVisible = true;
                    this.PageMarginVisible = true;
                    this.HeaderHeightVisible = true;
                    this.FooterHeightVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Order matters. The original snapshot is taken before any value is written, otherwise
        /// undo would restore the new values. base.OnExecuteSubmitCommand runs before the writes.
        /// </summary>
        protected override void OnExecuteSubmitCommand(object o)
        {
            UndoRedoOperation undoredo = new UndoRedoOperation();
            undoredo.OriginalValue = CreateUndoReDoValue(((ReportTemplateDocument)_reportTemplateDocument).CloneForUndoRedo());
            undoredo.RefrenceElement = (IReportElement)_reportTemplateDocument;
            base.OnExecuteSubmitCommand(o);

            // With no selection the document keeps its current page size.
            if (SelectedPageSize != null)
            {
                this._reportTemplateDocument.PageSize = SelectedPageSize.PageSize;
            }
            // All four paddings are written back even when unchanged.
            this._reportTemplateDocument.PagePadding.Left = UnitTransformHelper.ConvertMMToPt(_leftPadding);
            this._reportTemplateDocument.PagePadding.Top = UnitTransformHelper.ConvertMMToPt(_topPadding);
            this._reportTemplateDocument.PagePadding.Right = UnitTransformHelper.ConvertMMToPt(_rightPadding);
            this._reportTemplateDocument.PagePadding.Bottom = UnitTransformHelper.ConvertMMToPt(_bottomPadding);

            // A null height, including one cleared by entering 0, is written to the document as
            // null.
            if (_headerHeight != null)
            {
                this._reportTemplateDocument.HeaderHeight = UnitTransformHelper.ConvertMMToPt(_headerHeight.Value);
            }
            else
            {
                this._reportTemplateDocument.HeaderHeight = null;
            }
            if (_footerHeight != null)
            {
                this._reportTemplateDocument.FooterHeight = UnitTransformHelper.ConvertMMToPt(_footerHeight.Value);
            }
            else
            {
                this._reportTemplateDocument.FooterHeight = null;
            }

            this._reportTemplateDocument.HeaderDistance = UnitTransformHelper.ConvertMMToPt(_headerDistance);
            this._reportTemplateDocument.FooterDistance = UnitTransformHelper.ConvertMMToPt(_footerDistance);
            // Both events are raised only after every value is written, so handlers see the
            // complete new page setup rather than a partly updated one.
            _reportTemplateDocument.RaisePageSizeChanged();
            _reportTemplateDocument.RaiseHeightChanged();

            //保存加入undoredomanager array
            undoredo.NewValue = CreateUndoReDoValue(((ReportTemplateDocument)_reportTemplateDocument).CloneForUndoRedo());

            // The before and after snapshots are pushed as a single undo step. It covers every
            // change made in this submit, and the whole document is the one element.
            _undoredoManager.AddUndoStack(undoredo);
        }

        /// <summary>
        /// Wraps the snapshot in a one-item list paired with -1, the form that UndoRedoOperation
        /// takes for both OriginalValue and NewValue.
        /// </summary>
        protected List<UndoRedoElement> CreateUndoReDoValue(IReportElement element)
        {
            return new List<UndoRedoElement>() { new UndoRedoElement(element, -1) };
        }

    }

}
