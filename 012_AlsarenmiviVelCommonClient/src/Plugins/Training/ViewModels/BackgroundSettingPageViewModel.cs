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
    /// Chooses the live background.
    /// </summary>
    public class BackgroundSettingPageViewModel : ModalPageViewModel, IBackgroundSettingPageViewModel
    {
        /// <summary>The backgrounds.</summary>
        public ObservableCollection<BackgroundSettingViewModel> BackgroundSettings { get; } = new ObservableCollection<BackgroundSettingViewModel> { new BackgroundSettingViewModel { Description = "Default" }, new BackgroundSettingViewModel { Description = "Classroom" } };
    }
}
