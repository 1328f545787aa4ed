using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Remote consultations: appointments, experts, hospitals, evaluations and recorded videos.
    /// </summary>
    public interface IRemoteDiagnosisManager
    {
        /// <summary>The filter of the consultation list.</summary>
        AppointmentFilter AppointmentFilter { get; }

        /// <summary>The evaluation filter.</summary>
        EvaluateGrade EvaluateGrade { get; set; }

        /// <summary>The follow-up filter.</summary>
        FollowUpVisitStatus FollowUpVisitStatus { get; set; }

        /// <summary>The consultation shown.</summary>
        ConsultationRecord SelectedConsultationRecord { get; set; }

        /// <summary>Whether a consultation is running.</summary>
        bool IsConsultating { get; }

        /// <summary>The consultations whose data is downloading.</summary>
        IEnumerable<ConsultationRecord> DownloadingCousultationRecord { get; }

        /// <summary>Raised when a consultation changed.</summary>
        event EventHandler<ConsultationRecord> ConsultationRecordUpdated;

        /// <summary>Raised when consultations were added to or removed from the list.</summary>
        event EventHandler<CollectionChangedArgs<ConsultationRecord>> ConsultationRecordsChanged;

        /// <summary>Raised with a consultation's id when it is to start.</summary>
        event EventHandler<string> StartConsultation;

        /// <summary>Raised when recorded videos were added or removed.</summary>
        event EventHandler<CollectionChangedArgs<ConsultationRecordVideo>> ConsultationRecordVideosCollectionChanged;

        /// <summary>Raised when a video's upload started or ended.</summary>
        event EventHandler<ConsulationDataUploadEventArgs> ConsulationDataUploadStateChanged;

        /// <summary>Raised when a report's quality control was submitted.</summary>
        event EventHandler OnSubmitReportQCHandler;

        /// <summary>Evaluates a consultation.</summary>
        Task<bool> AddConsultationEvaluate(string consultationRecordId, EvaluateGrade grade, string feedback);

        /// <summary>Fetches the evaluations.</summary>
        Task<bool> GetEvaluations();

        /// <summary>Marks a consultation evaluated.</summary>
        void ChangeEvaluationType(bool evaluated, string consultationRecordId);

        /// <summary>Downloads the consultations' data again.</summary>
        void AgainDownloadConsulationDatas();

        /// <summary>Arranges a consultation's time and expert.</summary>
        Task<bool> ArrangeConsultationAsync(string consultationRecordId, DateTime appointmentTime, string expertId, string expertName);

        /// <summary>Creates an appointment.</summary>
        Task<bool> CreateAppointmentAsync(ConsultationRecord record);

        /// <summary>Changes an appointment.</summary>
        Task<bool> UpdateAppointmentAsync(string consultationRecordId, ConsultationRecord record);

        /// <summary>Withdraws a consultation.</summary>
        Task<bool> WithDrawConsultationAsync(string consultationRecordId);

        /// <summary>A consultation by id.</summary>
        ConsultationRecord GetConsultationRecord(string consultationRecordId);

        /// <summary>The experts of a hospital.</summary>
        Task<List<UserInfo>> GetExpertsAsync(string hospitalId);

        /// <summary>The hospitals giving consultations.</summary>
        Task<List<OrganizationInfo>> GetHospitalsAsync();

        /// <summary>Loads the next consultations of the list.</summary>
        Task LoadMoreAppointmentsAsync(int loadedCount);

        /// <summary>Loads the list again with the filter.</summary>
        Task RefreshAppointmentsAsync();

        /// <summary>Ends the running consultation.</summary>
        void RaiseConsultationFinished();

        /// <summary>How many screens the client has.</summary>
        int GetScreenCount();

        /// <summary>Whether the account is the consultation's expert.</summary>
        bool IsExpert { get; }
    }
}
