using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// Previews a report of an exam.
    /// </summary>
    public class NewPreviewReportPageViewModel : ModalPageViewModel, INewPreviewReportPageViewModel
    {
        /// <summary>Creates the preview of the report.</summary>
        public NewPreviewReportPageViewModel(ReportInfo report, ExamRecord examRecord)
        {
            Report = report;
            ExamRecord = examRecord;
        }

        /// <summary>Report.</summary>
        public ReportInfo Report { get; }

        /// <summary>Exam record.</summary>
        public ExamRecord ExamRecord { get; }
    }
}
