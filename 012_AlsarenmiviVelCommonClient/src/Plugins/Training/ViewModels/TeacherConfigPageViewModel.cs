using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Training;
using Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    /// <summary>
    /// Configures the teacher's devices.
    /// </summary>
    public class TeacherConfigPageViewModel : ModalPageViewModel, ITeacherConfigPageViewModel
    {
        /// <summary>Raised when the camera changed.</summary>
        public event EventHandler CameraChanged;

        /// <summary>The device setting pages.</summary>
        public ObservableCollection<ViewModel> DeviceSettings { get; } = new ObservableCollection<ViewModel>();

        /// <summary>The device setting shown.</summary>
        public ViewModel SelectedSettingViewModel { get; set; }

        /// <summary>Raises CameraChanged.</summary>
        public void RaiseCameraChanged() => CameraChanged?.Invoke(this, EventArgs.Empty);
    }
}
