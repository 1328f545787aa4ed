using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.ViewModels
{
    /// <summary>
    /// A main menu item and the page it opens.
    /// </summary>
    public abstract class MainMenuItemViewModel : BasePageViewModel
    {
        /// <summary>The plug-in the item opens.</summary>
        public PluginType PluginType { get; protected set; }

        /// <summary>Opens the item's page.</summary>
        public ButtonCommand ClickMenuItemCommand { get; }

        /// <summary>Creates the item.</summary>
        protected MainMenuItemViewModel()
        {
            ClickMenuItemCommand = new ButtonCommand(OnClickMenuItem);
        }

        /// <summary>Opens the item's page.</summary>
        protected abstract void OnClickMenuItem(object o);

        /// <summary>Whether the user may leave the page now.</summary>
        public virtual bool CanLeave() => true;
    }
}
