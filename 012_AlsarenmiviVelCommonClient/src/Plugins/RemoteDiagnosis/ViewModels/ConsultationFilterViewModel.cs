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
    /// The filter of the consultation list.
    /// </summary>
    public class ConsultationFilterViewModel : ViewModel
    {
        /// <summary>Creates the view of the filter.</summary>
        public ConsultationFilterViewModel(AppointmentFilter filter)
        {
            Filter = filter;
        }

        /// <summary>The filter.</summary>
        public AppointmentFilter Filter { get; }

        /// <summary>0 all, 1 complete, 2 unfinished.</summary>
        public int SelectedFollowUpStatus { get; set; }

        /// <summary>0 all, 1 not evaluated, 2 good, 3 common.</summary>
        public int SelectedEvaluationType { get; set; }

        /// <summary>The first day listed.</summary>
        public DateTime StartTime { get => Filter.StartDateTime; set => Filter.StartDateTime = value; }

        /// <summary>The last day listed.</summary>
        public DateTime EndTime { get => Filter.EndDateTime; set => Filter.EndDateTime = value; }
    }
}
