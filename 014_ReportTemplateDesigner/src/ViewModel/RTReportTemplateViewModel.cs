/*
 * Adds a delete command to the base report template view model. Delete asks the user to confirm
 * through the UI manager, then hands the document to the report template manager for deletion.
 */
using ReportTemplateDesigner.Managers;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.ViewModel
{
    public class RTReportTemplateViewModel : ReportTemplateViewModel
    {
        readonly IReportTemplateManager _reportTemplateManager;
        public ButtonCommand DeleteCommand { get; }
        public RTReportTemplateViewModel(ReportTemplateDocument reportTemplateDocument) : base(reportTemplateDocument)
        {
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            // The command's visibility takes IsCustom's value once, here, and is not re-read
            // afterwards.
            DeleteCommand = new ButtonCommand(Delete, "DeleteReportTemplate") {IsVisible = IsCustom};
        }

        public void Delete(object o)
        {
            if (ReportTemplateDocument == null)
            {
                return;
            }
            var uiManager=AppManager.Instance.GetManager<IUiManager>();
            var result=uiManager.ShowMessageBox("Warning", "ConfirmToDeleteTemplate");
            // Only an OK answer deletes; any other result leaves the template as it is.
            if (result==Alsaren.IUS.Common.Client.Enums.MessageBoxResult.OK)
            {
                _reportTemplateManager.DeleteReportTemplate(ReportTemplateDocument);
            }
        }
    }
}
