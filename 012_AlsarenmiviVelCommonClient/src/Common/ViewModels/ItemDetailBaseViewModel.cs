using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels
{
    /// <summary>
    /// A row of a settings list that opens its detail page.
    /// </summary>
    public abstract class ItemDetailBaseViewModel : ViewModel
    {
        /// <summary>Creates the row for its key.</summary>
        protected ItemDetailBaseViewModel(string key)
        {
            Key = key;
            NavigateCommand = new ButtonCommand(OnNavigateCommandExecute, key);
        }

        /// <summary>The row's key (also its text's translation key).</summary>
        public string Key { get; }

        /// <summary>Opens the row's page.</summary>
        public ButtonCommand NavigateCommand { get; }

        /// <summary>Opens the row's page.</summary>
        protected abstract void OnNavigateCommandExecute(object sender);
    }
}
