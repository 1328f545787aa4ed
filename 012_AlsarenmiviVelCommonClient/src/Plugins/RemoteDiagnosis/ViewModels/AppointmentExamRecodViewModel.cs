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
    /// A consultation in the remote diagnosis list.
    /// </summary>
    public class AppointmentExamRecodViewModel : ViewModel
    {
        /// <summary>Creates the row for the consultation.</summary>
        public AppointmentExamRecodViewModel(ConsultationRecord record)
        {
            StartConsultationCommand = new ButtonCommand(o => { }, "StartConsultation") { IsVisible = false };
            Update(record);
        }

        /// <summary>The consultation.</summary>
        public ConsultationRecord ConsultationRecord { get; private set; }

        /// <summary>The consultation's id.</summary>
        public string ConsultationRecordId => ConsultationRecord?.Id;

        /// <summary>The consultation's state.</summary>
        public ConsultationState State => ConsultationRecord?.State ?? ConsultationState.Queue;

        /// <summary>Starts the consultation.</summary>
        public ButtonCommand StartConsultationCommand { get; }

        /// <summary>Shows the consultation's new state.</summary>
        public void Update(ConsultationRecord record)
        {
            ConsultationRecord = record;
            Description = record?.PatientName;
            StartConsultationCommand.IsVisible = record != null && record.State != ConsultationState.Complete;
            OnPropertyChanged(() => ConsultationRecord);
        }

        /// <summary>Leaves the consultation's live chat.</summary>
        public void ClearChatLiveSubscripitons() { }
    }
}
