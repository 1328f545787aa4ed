/*
 * Lets the user pick a kind of page footer content, then builds a paragraph for it and appends it
 * to the document's footer on submit. The selected type starts as Number. OnExecuteSubmitCommand
 * fills the paragraph, adds it with AddFooterBlock, and records an undo entry marked as a footer
 * edit. It then runs the base submit and finally raises ScrollToElement with the new paragraph.
 */
using ReportTemplateDesigner.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Managers;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class AddFooterPageViewModel : ModalPageViewModel, IAddFooterPageViewModel
    {
        readonly ReportTemplateDocument _reportTemplateDocument;
        readonly UndoRedoManager _undoredoManager;
        PageFooterAddedType _selectedPageFooterAddedType;
        public event EventHandler<IElement> ScrollToElement;
        ReportTemplateDesignerPageViewModel _reportTemplateDesignerPageViewModel;

        public AddFooterPageViewModel(ReportTemplateDocument reportTemplateDocument, ReportTemplateDesignerPageViewModel reportTemplateDesignerPageViewModel)
        {
            _undoredoManager = UndoRedoManager.Instance;
            _reportTemplateDocument = reportTemplateDocument;
            _selectedPageFooterAddedType = PageFooterAddedType.Number;
            _reportTemplateDesignerPageViewModel = reportTemplateDesignerPageViewModel;
            SubmitCommand.Description = "OK";
        }

        /// <summary>
        /// Bound selection; change notification is raised only when the value actually changes.
        /// </summary>
        public PageFooterAddedType SelectedPageFooterAddedType
        {
            get
            {
                return _selectedPageFooterAddedType;
            }
            set
            {
                if (_selectedPageFooterAddedType != value)
                {
                    _selectedPageFooterAddedType = value;
                    OnPropertyChanged(() => SelectedPageFooterAddedType);
                }
            }     
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            // The paragraph's parent is the document. The child elements below are created with
            // the paragraph as their parent before being added to it.
            var paragraph = ReportTemplateDocument.CreateElement<Paragraph>(_reportTemplateDocument);
            switch (SelectedPageFooterAddedType)
            {
                // Both page-number cases right-align the paragraph and differ only in number
                // style: the current page alone, or the current and last page.
                case PageFooterAddedType.Number:
                    paragraph.HorizontalAlignment = HorizontalLayout.FlushRight;
                    var pageNumElement = ReportTemplateDocument.CreateElement<PageNumberElement>(paragraph);
                    pageNumElement.PageNumberStyle = PageNumberStyle.CurrentNumber;
                    paragraph.AddElement(pageNumElement);
                    break;
                case PageFooterAddedType.NumberAndTotalNumber:
                    paragraph.HorizontalAlignment = HorizontalLayout.FlushRight;
                    var pageElement = ReportTemplateDocument.CreateElement<PageNumberElement>(paragraph);
                    pageElement.PageNumberStyle = PageNumberStyle.CurrentAndLastNumber;
                    paragraph.AddElement(pageElement);
                    break;
                // The text case keeps the default alignment and fills in the translated string for
                // the PageFooterHint key.
                case PageFooterAddedType.Text:
                    var staticText = ReportTemplateDocument.CreateElement<StaticText>(paragraph);
                    staticText.Text = TranslateHelper.Translate("PageFooterHint");
                    paragraph.AddElement(staticText);
                    break;
                // Any other type leaves the paragraph empty, but it is still added to the footer
                // and recorded for undo.
                default:
                    break;
            }
            _reportTemplateDocument.AddFooterBlock(paragraph);
            // Runs after AddFooterBlock so the paragraph's Index is read once it sits in the
            // footer; the original value is null because the paragraph did not exist before.
            AddUndo(null, CreateUndoReDoValue(paragraph));
            base.OnExecuteSubmitCommand(o);
            ScrollToElement?.Invoke(this, paragraph);
        }

        /// <summary>
        /// Unlike AddCommonSectionViewModel.AddUndo, this sets IsHeaderEdit to false before
        /// pushing, so the operation is flagged as a footer edit.
        /// </summary>
        void AddUndo(List<UndoRedoElement> originalValue, List<UndoRedoElement> newValue)
        {
            var undoRedoOperation = new UndoRedoOperation(originalValue, newValue);
            undoRedoOperation.IsHeaderEdit = false;
            _undoredoManager.AddUndoStack(undoRedoOperation);
        }

        List<UndoRedoElement> CreateUndoReDoValue(IElement element)
        {
            return new List<UndoRedoElement>() { new UndoRedoElement(element, element.Index) };
        }
    }
}
