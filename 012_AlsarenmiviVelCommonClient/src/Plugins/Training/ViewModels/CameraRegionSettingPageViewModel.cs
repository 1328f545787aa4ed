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
    /// Places the camera in the live video.
    /// </summary>
    public class CameraRegionSettingPageViewModel : ModalPageViewModel, ICameraRegionSettingPageViewModel
    {
        /// <summary>Whether the guest link layout is on.</summary>
        public bool IsLinkMode { get; private set; }

        /// <summary>Switches the camera region into (or out of) the guest link layout.</summary>
        public void SetCameraRegion(bool linkMode)
        {
            IsLinkMode = linkMode;
            OnPropertyChanged(() => IsLinkMode);
        }
    }
}
