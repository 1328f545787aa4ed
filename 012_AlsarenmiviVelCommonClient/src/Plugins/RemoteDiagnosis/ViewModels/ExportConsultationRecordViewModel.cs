using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Exports consultations (their data zipped, or only the table).
    /// </summary>
    public class ExportConsultationRecordViewModel : ModalPageViewModel, IExportConsultationRecordViewModel
    {
        /// <summary>Creates the export; whether the consultations' data is all downloaded.</summary>
        public ExportConsultationRecordViewModel(bool dataReady)
        {
            DataReady = dataReady;
        }

        /// <summary>Data ready.</summary>
        public bool DataReady { get; }

        /// <summary>The consultations.</summary>
        public List<ConsultationRecord> ConsultationRecords { get; set; }

        /// <summary>Whether only the table is exported.</summary>
        public bool OnlyExcel { get; set; }

        /// <summary>Raised when the export ended, successfully (true) or not.</summary>
        public event EventHandler<bool> ExportZipFinished;

        /// <summary>Raises ExportZipFinished.</summary>
        public void RaiseExportZipFinished(bool success) => ExportZipFinished?.Invoke(this, success);
    }
}
