/*
 * Relabels the base modal page's submit and close commands as Save and Cancel, and adds an UnSave
 * command as a third choice.
 */
using System.ComponentModel;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using ReportTemplateDesigner.Interfaces;

namespace ReportTemplateDesigner.ViewModel
{
    public class SaveClosingReportTemplatePageViewModel : ModalPageViewModel, ISaveClosingReportTemplatePageViewModel
    {
        public SaveClosingReportTemplatePageViewModel(ReportTemplateDocument reportTemplateDocument) 
        {

            SubmitCommand.Description = "Save";
            CloseCommand.Description = "Cancel";
            UnSaveCommand = new ButtonCommand(UnSave, "UnSave");
        }

        public ButtonCommand UnSaveCommand { get; set; }
        /// <summary>
        /// Ignores the command parameter and only passes this page to OnUnSaveClose from the base
        /// class.
        /// </summary>
        protected void UnSave(object obj)
        {
            OnUnSaveClose(this);
        }
    }
}
