/*
 * Validates a name entered for a report template and saves the document under it through the
 * report template manager. The name starts as the document's current name. On submit it is checked
 * for blank input and for characters invalid in file names, then looked up among the manager's
 * existing templates. An unused name is saved directly, a custom template's name can be
 * overwritten after confirmation in a message box, and a non-custom template's name is refused.
 * Both save paths mark the document custom and call ResetElement first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using ReportTemplateDesigner.Interfaces;

namespace ReportTemplateDesigner.ViewModel
{
    public class SaveReportTemplatePageViewModel : ModalPageViewModel, ISaveReportTemplatePageViewModel
    {
        private readonly IUiManager _uiManager;
        private readonly IReportTemplateManager _reportTemplateManager;
        private readonly ReportTemplateDocument _reportTemplateDocument;
        

        public SaveReportTemplatePageViewModel(ReportTemplateDocument reportTemplateDocument)
        {
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            _reportTemplateDocument = reportTemplateDocument;
            _reportTemplateName = reportTemplateDocument.Name;

            SubmitCommand.Description = "OK";
            CloseCommand.Description = "Cancel";
        }


        private string _reportTemplateName;
        public string ReportTemplateName
        {
            get => _reportTemplateName;
            set
            {
                if (_reportTemplateName != value)
                {
                    _reportTemplateName = value;
                    OnPropertyChanged(() => ReportTemplateName);
                }
            }
        }

        /// <summary>
        /// Must be assigned before a save can happen, since both save paths call it without a null
        /// check.
        /// </summary>
        public Action ResetElement;
        protected override void OnExecuteSubmitCommand(object o)
        {
            // A blank or whitespace-only name shows a hint and returns before the base submit, so
            // the dialog stays open.
            if (string.IsNullOrEmpty(ReportTemplateName) || string.IsNullOrWhiteSpace(ReportTemplateName))
            {
                _uiManager.ShowHintMessage("PleaseEnterReportTemplateName");
                return;
            }
            // Rejects names such as "Q1/Q2" that could not be used as file names.
            if (ReportTemplateName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                _uiManager.ShowHintMessage("InvalidName");
                return;
            }
            // The lookup uses ==, so it is case-sensitive: "Sales" does not match an existing
            // "sales".
            var reportTemplate = _reportTemplateManager.ReportTemplates.FirstOrDefault(t => t.Name == ReportTemplateName);
            if (reportTemplate == null)
            {
                // The document takes the name only when it is saved under it, so a refused or
                // cancelled name leaves it as it was.
                _reportTemplateDocument.Name = ReportTemplateName;
                _reportTemplateDocument.IsCustom = true;
                ResetElement();
                _reportTemplateManager.SaveReportTemplate(_reportTemplateDocument);
                _uiManager.ShowHintMessage("SaveSuccess");
            }
            else
            {
                if (!reportTemplate.IsCustom)
                {
                    _uiManager.ShowHintMessage("ReportTemplateNameIsDefaultNameHint");
                    return;
                }

                // Any answer other than OK saves nothing, yet the base submit below still runs.
                if (_uiManager.ShowMessageBox("Warning", "DuplicateReportTemplateNameHint") ==
                    Alsaren.IUS.Common.Client.Enums.MessageBoxResult.OK)
                {
                    _reportTemplateDocument.Name = ReportTemplateName;
                    _reportTemplateDocument.IsCustom = true;
                    ResetElement();
                    _reportTemplateManager.SaveReportTemplate(_reportTemplateDocument);
                    _uiManager.ShowHintMessage("SaveSuccess");
                }
            }

            base.OnExecuteSubmitCommand(o);
        }
    }
}
