using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Plugins.Report.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    /// <summary>
    /// Edits a consultation's report.
    /// </summary>
    public class ConsultationReportEditorPageViewModel : ModalPageViewModel, IConsultationReportEditorPageViewModel
    {
        /// <summary>Creates the editor for the consultation's report (a new one when null).</summary>
        public ConsultationReportEditorPageViewModel(ConsultationRecord record, ReportInfo report, bool isEditable)
        {
            Record = record;
            Report = report;
            IsEditable = isEditable;
        }

        /// <summary>Record.</summary>
        public ConsultationRecord Record { get; }

        /// <summary>Report.</summary>
        public ReportInfo Report { get; }

        /// <summary>Is editable.</summary>
        public bool IsEditable { get; }
    }
}
