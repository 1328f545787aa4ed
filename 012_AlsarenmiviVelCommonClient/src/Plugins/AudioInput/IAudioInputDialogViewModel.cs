using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.AudioInput
{
    /// <summary>
    /// The dialog dictating a text by voice.
    /// </summary>
    public interface IAudioInputDialogViewModel : IPageViewModel
    {
    }
}
