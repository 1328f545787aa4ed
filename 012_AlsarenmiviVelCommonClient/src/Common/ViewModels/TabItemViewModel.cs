using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels
{
    /// <summary>
    /// A tab of a page; its header is the description.
    /// </summary>
    public class TabItemViewModel : ViewModel
    {
        /// <summary>Creates the tab with its header (a translation key).</summary>
        public TabItemViewModel(string header)
        {
            Description = header;
        }

        /// <summary>Whether the tab is loading.</summary>
        public bool IsBusy { get; set; }
    }
}
