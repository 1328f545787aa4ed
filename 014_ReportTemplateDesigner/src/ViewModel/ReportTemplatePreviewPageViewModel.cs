/*
 * Modal page view model holding the report template document to preview; the document is set once
 * at construction and exposed only through a get-only property.
 */
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using ReportTemplateDesigner.Interfaces;

namespace ReportTemplateDesigner.ViewModel
{
    public class ReportTemplatePreviewPageViewModel : ModalPageViewModel, IReportTemplatePreviewPageViewModel
    {
        public ReportTemplatePreviewPageViewModel(ReportTemplateDocument reportTemplateDocument) 
        {
            ReportTemplateDocument = reportTemplateDocument;
        }

        public ReportTemplateDocument ReportTemplateDocument { get;}
    }
}
