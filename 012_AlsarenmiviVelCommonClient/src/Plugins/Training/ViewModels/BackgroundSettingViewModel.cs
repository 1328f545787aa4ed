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
    /// A live background to choose.
    /// </summary>
    public class BackgroundSettingViewModel : ViewModel
    {
        /// <summary>Whether the background shows the guest link layout.</summary>
        public bool IsLinkMode { get; private set; }

        /// <summary>Switches the background into (or out of) the guest link layout.</summary>
        public void SetBackBroundImage(bool linkMode)
        {
            IsLinkMode = linkMode;
            OnPropertyChanged(() => IsLinkMode);
        }
    }
}
