using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces
{
    /// <summary>
    /// The page choosing the live background.
    /// </summary>
    public interface IBackgroundSettingPageViewModel : IPageViewModel
    {
    }
}
