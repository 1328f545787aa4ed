using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Training;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    /// <summary>
    /// Shows a live video session.
    /// </summary>
    public class LiveViewModel : ViewModel
    {
        /// <summary>Creates the view of the session.</summary>
        public LiveViewModel(LiveBase live)
        {
            Live = live;
            Description = live?.Name;
        }

        /// <summary>The session.</summary>
        public LiveBase Live { get; }
    }
}
