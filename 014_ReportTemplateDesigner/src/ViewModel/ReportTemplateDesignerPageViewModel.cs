using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client.ViewModels;
using ModalPageResult = Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ModalPageResult;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Enums;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Interfaces;
using ReportTemplateDesigner.Managers;

namespace ReportTemplateDesigner.ViewModel
{
    /// <summary>
    /// The designer's main page: the template list, the template being edited (header, body and
    /// footer as block view models), the selected element and its property panel, clipboard,
    /// undo/redo, and the commands that open the designer's dialogs.
    /// </summary>
    public class ReportTemplateDesignerPageViewModel : BasePageViewModel
    {
        private readonly IUiManager _uiManager;
        private readonly IReportTemplateManager _reportTemplateManager;
        private readonly UndoRedoManager _undoRedoManager;
        private readonly ElementSettingViewModelFactory _elementSettingViewModelFactory = new ElementSettingViewModelFactory();
        private IElementViewModel _currentElement;
        private IElementSettingViewModel _elementSettingViewModel;
        private TagSettingGroupViewModel _tagSettingGroupViewModel;
        private RTReportTemplateViewModel _selectedTemplate;
        private IElement _copiedElement;
        private string _copiedText;
        private bool _isPasteEnabled;
        private bool _headerIsInEdit;
        private bool _footerIsInEdit;

        /// <summary>
        /// Lists the templates and opens an empty template.
        /// </summary>
        public ReportTemplateDesignerPageViewModel()
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            _undoRedoManager = UndoRedoManager.Instance;
            Headers = new ObservableCollection<IBlockViewModel>();
            Blocks = new ObservableCollection<IBlockViewModel>();
            Footers = new ObservableCollection<IBlockViewModel>();
            Templates = new ObservableCollection<RTReportTemplateViewModel>(
                _reportTemplateManager.ReportTemplates.Select(t => new RTReportTemplateViewModel(t)));
            _reportTemplateManager.ReportTemplateCollectionChanged += OnReportTemplateCollectionChanged;
            _undoRedoManager.StackChanged += OnUndoRedoStackChanged;
            _undoRedoManager.UndoRedoApplied += OnUndoRedoApplied;

            AddReportTitleCommand = new ButtonCommand(o => ShowSectionDialog<IAddReportTitlePageViewModel>(
                new AddReportTitlePageViewModel(TemplateDocument, GetIsHeader())), "AddReportTitle");
            AddPatientInfoCommand = new ButtonCommand(o => ShowSectionDialog<IAddPatientInfoPageViewModel>(
                new AddPatientInfoPageViewModel(TemplateDocument, CurrentElement?.GetElement(), GetIsHeader())), "AddPatientInfo");
            AddImageSectionCommand = new ButtonCommand(o => ShowSectionDialog<IAddImageSectionPageViewModel>(
                new AddImageSectionPageViewModel(TemplateDocument, GetIsHeader())), "AddImageSection");
            AddSignatureCommand = new ButtonCommand(o => ShowSectionDialog<IAddNormalSignaturePageViewModel>(
                new AddNormalSignaturePageViewModel(TemplateDocument, GetIsHeader())), "AddSignature");
            AddFooterCommand = new ButtonCommand(o => ShowDialog<IAddFooterPageViewModel>(
                new AddFooterPageViewModel(TemplateDocument, this)), "AddFooter");
            InsertTableCommand = new ButtonCommand(o => ShowDialog<IInsertTablePageViewModel>(
                new InsertTablePageViewModel(this)), "InsertTable");
            PreviewCommand = new ButtonCommand(o => ShowDialog<IReportTemplatePreviewPageViewModel>(
                new ReportTemplatePreviewPageViewModel(TemplateDocument.Clone())), "Preview");
            AddAtlasCommand = new ButtonCommand(o => AddAtlas(), "Atlas");
            CustomizeCalculationCommand = new ButtonCommand(o => _uiManager.ShowPage<CustomizeCalculationWindowViewModel>(
                new CustomizeCalculationWindowViewModel(TemplateDocument)), "CustomizeCalculation");
            CustomizeTranslationCommand = new ButtonCommand(o => _uiManager.ShowPage<CustomizeTranslationViewModel>(
                new CustomizeTranslationViewModel(TemplateDocument)), "CustomizeTranslation");

            SetReportTemplateDocument(new ReportTemplateDocument(), false);
        }

        #region Events

        /// <summary>
        /// Raised after CurrentElement changes.
        /// </summary>
        public event EventHandler CurrentElementChanged;

        /// <summary>
        /// Raised with an <see cref="ElementArg"/> when the view should scroll to a new block.
        /// </summary>
        public event EventHandler ScrollToStartPosition;

        /// <summary>
        /// Raised, with the template's list entry as sender, when a template is opened from the list.
        /// </summary>
        public event EventHandler SetTemplate;

        #endregion

        #region Properties

        /// <summary>
        /// The template being edited.
        /// </summary>
        public ReportTemplateDocument TemplateDocument { get; private set; }

        /// <summary>
        /// The data-binding panel of the selected element, made when first shown.
        /// </summary>
        public TagSettingGroupViewModel TagSettingGroupViewModel
        {
            get
            {
                if (_tagSettingGroupViewModel == null)
                {
                    _tagSettingGroupViewModel = new TagSettingGroupViewModel();
                    if (CurrentElement != null)
                    {
                        _tagSettingGroupViewModel.Update(CurrentElement);
                    }
                }
                return _tagSettingGroupViewModel;
            }
        }

        /// <summary>
        /// The templates that can be opened.
        /// </summary>
        public ObservableCollection<RTReportTemplateViewModel> Templates { get; }

        /// <summary>
        /// The page header's blocks.
        /// </summary>
        public ObservableCollection<IBlockViewModel> Headers { get; }

        /// <summary>
        /// The body's blocks.
        /// </summary>
        public ObservableCollection<IBlockViewModel> Blocks { get; }

        /// <summary>
        /// The page footer's blocks.
        /// </summary>
        public ObservableCollection<IBlockViewModel> Footers { get; }

        /// <summary>
        /// Whether the template has changes not saved yet.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// The list entry of the template being edited; choosing one opens a copy of it.
        /// </summary>
        public RTReportTemplateViewModel SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                if (_selectedTemplate == value)
                {
                    return;
                }
                _selectedTemplate = value;
                OnPropertyChanged(() => SelectedTemplate);
                if (value?.ReportTemplateDocument != null)
                {
                    SetReportTemplateDocument(value.ReportTemplateDocument.Clone(), false);
                    SetTemplate?.Invoke(value, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The selected element; selecting one shows its property panel.
        /// </summary>
        public IElementViewModel CurrentElement
        {
            get => _currentElement;
            set
            {
                if (_currentElement == value)
                {
                    return;
                }
                if (_currentElement != null)
                {
                    _currentElement.IsSelected = false;
                }
                _currentElement = value;
                if (value != null)
                {
                    value.IsSelected = true;
                }
                ElementSettingViewModel = value == null ? null : _elementSettingViewModelFactory.CreateElementSettingViewModel(value);
                if (value != null)
                {
                    _tagSettingGroupViewModel?.Update(value);
                }
                OnPropertyChanged(() => CurrentElement);
                CurrentElementChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The property panel of the selected element, or null.
        /// </summary>
        public IElementSettingViewModel ElementSettingViewModel
        {
            get => _elementSettingViewModel;
            private set
            {
                _elementSettingViewModel = value;
                OnPropertyChanged(() => ElementSettingViewModel);
            }
        }

        /// <summary>
        /// Whether the page header is being edited.
        /// </summary>
        public bool HeaderIsInEdit
        {
            get => _headerIsInEdit;
            set
            {
                _headerIsInEdit = value;
                OnPropertyChanged(() => HeaderIsInEdit);
            }
        }

        /// <summary>
        /// Whether the page footer is being edited.
        /// </summary>
        public bool FooterIsInEdit
        {
            get => _footerIsInEdit;
            set
            {
                _footerIsInEdit = value;
                OnPropertyChanged(() => FooterIsInEdit);
            }
        }

        /// <summary>
        /// Whether there is a copied element to paste.
        /// </summary>
        public bool IsPasteEnabled
        {
            get => _isPasteEnabled;
            private set
            {
                _isPasteEnabled = value;
                OnPropertyChanged(() => IsPasteEnabled);
            }
        }

        #endregion

        #region Commands

        /// <summary>Opens the report title dialog.</summary>
        public ButtonCommand AddReportTitleCommand { get; }

        /// <summary>Opens the patient information dialog.</summary>
        public ButtonCommand AddPatientInfoCommand { get; }

        /// <summary>Opens the image section dialog.</summary>
        public ButtonCommand AddImageSectionCommand { get; }

        /// <summary>Opens the signature dialog.</summary>
        public ButtonCommand AddSignatureCommand { get; }

        /// <summary>Opens the footer dialog.</summary>
        public ButtonCommand AddFooterCommand { get; }

        /// <summary>Opens the insert table dialog.</summary>
        public ButtonCommand InsertTableCommand { get; }

        /// <summary>Inserts an atlas of the report's images.</summary>
        public ButtonCommand AddAtlasCommand { get; }

        /// <summary>Opens the preview.</summary>
        public ButtonCommand PreviewCommand { get; }

        /// <summary>Opens the custom calculations window.</summary>
        public ButtonCommand CustomizeCalculationCommand { get; }

        /// <summary>Opens the custom translations window.</summary>
        public ButtonCommand CustomizeTranslationCommand { get; }

        #endregion

        #region Template

        /// <summary>
        /// The template being edited.
        /// </summary>
        public ReportTemplateDocument GetReportTemplateDocument()
        {
            return TemplateDocument;
        }

        /// <summary>
        /// Opens the document for editing; isChanged marks it as not saved yet (an imported one).
        /// Undo history of the previous template is dropped.
        /// </summary>
        public void SetReportTemplateDocument(ReportTemplateDocument document, bool isChanged)
        {
            TemplateDocument = document;
            IsChanged = isChanged;
            _undoRedoManager.Clear();
            Rebuild();
            OnPropertyChanged(() => TemplateDocument);
        }

        /// <summary>
        /// Where new content goes: the header (true), the footer (false) or the body (null).
        /// </summary>
        public bool? GetIsHeader()
        {
            return HeaderIsInEdit ? true : FooterIsInEdit ? (bool?)false : null;
        }

        /// <summary>
        /// Whether every data element is bound to data; html lists the ones that are not.
        /// </summary>
        public bool CheckElementRequiredSettingFinished(out string htmlString)
        {
            var unfinished = AllViewModels().OfType<IInputElementViewModel>().Where(vm => !vm.RequiredSettingFinished()).ToList();
            htmlString = string.Join("<br/>", unfinished.Select(vm => TranslateHelper.Translate(vm.GetElement().GetType().Name)));
            return unfinished.Count == 0;
        }

        /// <summary>
        /// Tells the user which elements still need data bound.
        /// </summary>
        public void ShowRequiredSettingNotFinished(string htmlString)
        {
            _uiManager.ShowMessageBox(TranslateHelper.Translate("Warning"),
                TranslateHelper.Translate("RequiredSettingNotFinished") + "<br/>" + htmlString);
        }

        /// <summary>
        /// Opens the save dialog (after checking every data element is bound).
        /// </summary>
        public void SaveReportTemplate()
        {
            if (!CheckElementRequiredSettingFinished(out var htmlString))
            {
                ShowRequiredSettingNotFinished(htmlString);
                return;
            }
            var viewModel = new SaveReportTemplatePageViewModel(TemplateDocument)
            {
                ResetElement = () => CurrentElement = null
            };
            _uiManager.ShowPage<ISaveReportTemplatePageViewModel>(viewModel);
            if (viewModel.Result == ModalPageResult.Submit)
            {
                IsChanged = false;
            }
        }

        /// <summary>
        /// Before closing: asks whether to save a changed template. True when the window may close.
        /// </summary>
        public bool SaveClosingReportTemplate()
        {
            if (!IsChanged)
            {
                return true;
            }
            var viewModel = new SaveClosingReportTemplatePageViewModel(TemplateDocument);
            _uiManager.ShowPage<ISaveClosingReportTemplatePageViewModel>(viewModel);
            if (viewModel.IsUnSaveClosed)
            {
                return true;
            }
            if (viewModel.Result != ModalPageResult.Submit)
            {
                return false;
            }
            SaveReportTemplate();
            return !IsChanged;
        }

        /// <summary>
        /// Opens the page settings dialog on the given group of settings.
        /// </summary>
        public void OnPaseSizeSetting(PageSettingMode mode)
        {
            _uiManager.ShowPage<IPageSizeSettingPageViewModel>(new PageSizeSettingPageViewModel(TemplateDocument, mode));
        }

        #endregion

        #region Edit

        /// <summary>
        /// Inserts a rows x columns table after the selected block (or last) in the part being
        /// edited, with columns sharing the page width.
        /// </summary>
        public void AddTable(int rows, int columns)
        {
            AddBlock(parent =>
            {
                var table = ReportTemplateDocument.CreateElement<RTTable>(parent);
                table.SetCells(rows, columns);
                var width = Math.Floor(TemplateDocument.GetPageClientWidth() / columns);
                table.ColumnDefinitions.ForEach(c => c.Width = width);
                return table;
            });
        }

        /// <summary>
        /// Inserts an atlas (pages of the report's images, 2 x 2 a page) after the selected block.
        /// </summary>
        public void AddAtlas()
        {
            AddBlock(parent =>
            {
                var atlas = ReportTemplateDocument.CreateElement<AtlasElement>(parent);
                atlas.Tag = ElementTag.ReportImages;
                return atlas;
            });
        }

        /// <summary>
        /// Inserts a picture of the given size in points.
        /// </summary>
        public void AddStaticImage(byte[] bytes, double width, double height)
        {
            AddElement(parent =>
            {
                var image = ReportTemplateDocument.CreateElement<StaticImage>(parent);
                image.Source = bytes;
                image.Width = width;
                image.Height = height;
                return image;
            });
        }

        /// <summary>
        /// Inserts the block the factory makes (given its parent) after the selected block, or last,
        /// in the part being edited or in the selected cell; one undo step.
        /// </summary>
        public void AddBlock(Func<IReportElement, IBlockElement> createBlock)
        {
            var cell = CurrentElement as CellViewModel ?? CurrentElement?.GetParent<CellViewModel>();
            IReportElement parent = cell != null ? (IReportElement)cell.Cell : TemplateDocument;
            var block = createBlock(parent);
            block.Parent = parent;
            var index = GetSelectedBlockIndex() + 1;
            Insert(block, index <= 0 ? -1 : index);
        }

        /// <summary>
        /// Inserts the inline element the factory makes (given its paragraph) after the selected
        /// element in its paragraph, or in a new paragraph after the selected block; one undo step.
        /// </summary>
        public void AddElement(Func<IReportElement, IElement> createElement)
        {
            var paragraph = CurrentElement as ParagraphViewModel ?? CurrentElement?.GetParent<ParagraphViewModel>();
            if (paragraph == null)
            {
                AddBlock(parent =>
                {
                    var newParagraph = ReportTemplateDocument.CreateElement<Paragraph>(parent);
                    newParagraph.AddElement(createElement(newParagraph));
                    return newParagraph;
                });
                return;
            }
            var element = createElement(paragraph.Paragraph);
            element.Parent = paragraph.Paragraph;
            Insert(element, CurrentElement is ParagraphViewModel ? -1 : CurrentElement.GetElement().Index + 1);
        }

        /// <summary>
        /// Copies the text selected in the selected text or cell, else the selected element.
        /// </summary>
        public void Copy()
        {
            if (CurrentElement == null)
            {
                return;
            }
            var selectedText = GetSelectedText();
            _copiedText = string.IsNullOrEmpty(selectedText) ? null : selectedText;
            _copiedElement = _copiedText == null ? CurrentElement.GetElement().Clone() : null;
            UpdatePasteEnable();
        }

        /// <summary>
        /// Copies the selected text and removes it, else copies the selected element and deletes it.
        /// </summary>
        public void Cut()
        {
            if (CurrentElement == null)
            {
                return;
            }
            Copy();
            if (_copiedText != null)
            {
                (CurrentElement as StaticTextViewModel)?.CutSelectedText();
                (CurrentElement as CellViewModel)?.CutSelectedText();
                return;
            }
            CurrentElement.Delete(GetIsHeader());
            CurrentElement = null;
        }

        /// <summary>
        /// Pastes copied text into the selected text or cell, or a fresh copy of the copied element
        /// (a new id) at the selection.
        /// </summary>
        public void Paste(KeyEventArgs keyEventArgs)
        {
            if (_copiedText != null)
            {
                (CurrentElement as StaticTextViewModel)?.PasteText(_copiedText);
                (CurrentElement as CellViewModel)?.PasteText(_copiedText);
            }
            else if (_copiedElement is IBlockElement)
            {
                AddBlock(parent => (IBlockElement)CopyForPaste(parent));
            }
            else if (_copiedElement != null)
            {
                AddElement(CopyForPaste);
            }
            else
            {
                return;
            }
            if (keyEventArgs != null)
            {
                keyEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// Refreshes whether paste is possible.
        /// </summary>
        public void UpdatePasteEnable()
        {
            IsPasteEnabled = _copiedElement != null || _copiedText != null;
        }

        /// <summary>
        /// Undoes the last step.
        /// </summary>
        public void Undo()
        {
            _undoRedoManager.Undo();
        }

        /// <summary>
        /// Redoes the last undone step.
        /// </summary>
        public void Redo()
        {
            _undoRedoManager.Redo();
        }

        #endregion

        #region Private

        /// <inheritdoc />
        protected override void DoDispose()
        {
            _reportTemplateManager.ReportTemplateCollectionChanged -= OnReportTemplateCollectionChanged;
            _undoRedoManager.StackChanged -= OnUndoRedoStackChanged;
            _undoRedoManager.UndoRedoApplied -= OnUndoRedoApplied;
            base.DoDispose();
        }

        private string GetSelectedText()
        {
            return (CurrentElement as StaticTextViewModel)?.SelectionText ?? (CurrentElement as CellViewModel)?.SelectionText;
        }

        private IElement CopyForPaste(IReportElement parent)
        {
            var element = _copiedElement.Clone();
            element.Id = Guid.NewGuid().ToString();
            element.Parent = parent;
            return element;
        }

        private void ShowDialog<T>(ModalPageViewModel viewModel) where T : Alsaren.IUS.Common.Client.Interfaces.IPageViewModel
        {
            _uiManager.ShowPage<T>((Alsaren.IUS.Common.Client.Interfaces.IPageViewModel)viewModel);
        }

        private void ShowSectionDialog<T>(AddCommonSectionViewModel viewModel) where T : Alsaren.IUS.Common.Client.Interfaces.IPageViewModel
        {
            viewModel.GetParentIndex = GetSelectedBlockIndex;
            ShowDialog<T>(viewModel);
        }

        private DocumentRegion GetRegion()
        {
            var isHeader = GetIsHeader();
            return isHeader == null ? DocumentRegion.Body : isHeader.Value ? DocumentRegion.Header : DocumentRegion.Footer;
        }

        /// <summary>
        /// The index of the selected top-level block in the part being edited, or -1.
        /// </summary>
        private int GetSelectedBlockIndex()
        {
            if (CurrentElement == null)
            {
                return -1;
            }
            var block = TopBlock(CurrentElement);
            var list = GetRegion() == DocumentRegion.Header ? Headers : GetRegion() == DocumentRegion.Footer ? Footers : Blocks;
            return list.IndexOf(block as IBlockViewModel);
        }

        private static IElementViewModel TopBlock(IElementViewModel viewModel)
        {
            while (viewModel?.Parent != null)
            {
                viewModel = viewModel.Parent;
            }
            return viewModel;
        }

        /// <summary>
        /// Puts the element into its parent at the index (last when negative or past the end) as
        /// one undo step, and selects it.
        /// </summary>
        private void Insert(IElement element, int index)
        {
            ReportElementContainer.Insert(element, index, GetRegion());
            _undoRedoManager.AddUndoStack(new UndoRedoOperation(null,
                new List<UndoRedoElement> { new UndoRedoElement(element, element.Index) })
            {
                IsHeaderEdit = GetIsHeader()
            });
            SelectElement(element);
        }

        /// <summary>
        /// Selects the view model of the element after a rebuild and asks the view to scroll to it.
        /// </summary>
        private void SelectElement(IElement element)
        {
            var viewModel = AllViewModels().FirstOrDefault(vm => vm.GetElement() == element);
            CurrentElement = viewModel;
            var top = TopBlock(viewModel) as IBlockViewModel;
            var list = Headers.Contains(top) ? Headers : Footers.Contains(top) ? Footers : Blocks;
            ScrollToStartPosition?.Invoke(this, new ElementArg(list.IndexOf(top), list.Count - 1));
        }

        /// <summary>
        /// Every view model of the template, blocks first, then what they hold.
        /// </summary>
        private IEnumerable<IElementViewModel> AllViewModels()
        {
            var pending = new Queue<IElementViewModel>(Headers.Concat(Blocks).Concat(Footers));
            while (pending.Count > 0)
            {
                var viewModel = pending.Dequeue();
                yield return viewModel;
                IEnumerable<IElementViewModel> children;
                switch (viewModel)
                {
                    case ParagraphViewModel paragraph:
                        children = paragraph.Elements;
                        break;
                    case GridViewModel cells:
                        children = cells.Cells.Values;
                        break;
                    case CellViewModel cell:
                        children = cell.Blocks;
                        break;
                    default:
                        children = Enumerable.Empty<IElementViewModel>();
                        break;
                }
                foreach (var child in children)
                {
                    pending.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Builds the block view models again from the template (after a structural change, undo
        /// or redo); the selection is cleared.
        /// </summary>
        private void Rebuild()
        {
            CurrentElement = null;
            Fill(Headers, TemplateDocument.Header);
            Fill(Blocks, TemplateDocument.Blocks);
            Fill(Footers, TemplateDocument.Footer);
        }

        private static void Fill(ObservableCollection<IBlockViewModel> target, IEnumerable<IBlockElement> blocks)
        {
            target.Clear();
            foreach (var block in blocks)
            {
                if (ElementViewModelFactory.Create(block, null) is IBlockViewModel viewModel)
                {
                    target.Add(viewModel);
                }
            }
        }

        private void OnUndoRedoStackChanged(object sender, UndoRedoOperation operation)
        {
            IsChanged = true;
            // A change made through a view model is already shown; an insert or a delete (by a
            // dialog, for example) is shown by rebuilding.
            if (operation.OperationType != OperationType.Update)
            {
                Rebuild();
            }
            else if (!operation.IsShown && operation.RefrenceElement is RTGrid grid)
            {
                // A table edited through its settings panel (split, merge, insert, delete, sizes).
                AllViewModels().OfType<GridViewModel>().FirstOrDefault(vm => vm.Grid == grid)?.Refresh();
            }
        }

        private void OnUndoRedoApplied(object sender, UndoRedoOperation operation)
        {
            IsChanged = true;
            Rebuild();
        }

        private void OnReportTemplateCollectionChanged(object sender, CollectionChangedArgs<ReportTemplateDocument> e)
        {
            foreach (var removed in e.RemovedItems)
            {
                var entry = Templates.FirstOrDefault(t => t.ReportTemplateDocument == removed);
                if (entry != null)
                {
                    Templates.Remove(entry);
                }
            }
            foreach (var added in e.AddedItems)
            {
                Templates.Add(new RTReportTemplateViewModel(added));
            }
        }

        #endregion
    }
}
