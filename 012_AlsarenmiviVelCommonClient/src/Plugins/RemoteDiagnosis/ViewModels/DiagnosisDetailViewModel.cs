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
    /// The detail of the selected consultation, in tabs.
    /// </summary>
    public class DiagnosisDetailViewModel : ViewModel
    {
        /// <summary>Creates the detail.</summary>
        public DiagnosisDetailViewModel(bool isRemoteDiagnosis)
        {
            IsRemoteDiagnosis = isRemoteDiagnosis;
            LocalDiagnosisImagesViewModel = new LocalDiagnosisVideosViewModel();
            TabItems = new ObservableCollection<TabItemViewModel> { LocalDiagnosisImagesViewModel };
        }

        /// <summary>Is remote diagnosis.</summary>
        public bool IsRemoteDiagnosis { get; }

        /// <summary>The tabs.</summary>
        public ObservableCollection<TabItemViewModel> TabItems { get; }

        /// <summary>The tab of the recorded videos.</summary>
        public TabItemViewModel LocalDiagnosisImagesViewModel { get; }
    }
}
