using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A search bar; searching calls back the page's filter.
    /// </summary>
    public class PrimarySearchBarViewModel : ViewModel
    {
        /// <summary>Creates the bar over the page's filter.</summary>
        public PrimarySearchBarViewModel(Action search)
        {
            SearchCommand = new ButtonCommand(o => search?.Invoke(), "Search");
        }

        private string _searchBarText;

        /// <summary>The text searched for.</summary>
        public string SearchBarText
        {
            get => _searchBarText;
            set
            {
                if (_searchBarText != value)
                {
                    _searchBarText = value;
                    OnPropertyChanged(() => SearchBarText);
                }
            }
        }

        /// <summary>Searches.</summary>
        public ButtonCommand SearchCommand { get; }
    }
}
