using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces
{
    /// <summary>
    /// The page placing the camera in the live video.
    /// </summary>
    public interface ICameraRegionSettingPageViewModel : IPageViewModel
    {
    }
}
