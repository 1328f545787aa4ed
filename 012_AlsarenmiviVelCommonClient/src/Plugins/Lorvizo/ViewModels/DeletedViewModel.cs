using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// An item that can be deleted, marking its list busy while it is.
    /// </summary>
    public abstract class DeletedViewModel : ViewModel
    {
        /// <summary>Creates the item; the actions mark the list busy.</summary>
        protected DeletedViewModel(Action beginAction, Action endAction)
        {
            BeginAction = beginAction;
            EndAction = endAction;
            DeleteCommand = new ButtonCommand(OnDelete, "Delete");
        }

        /// <summary>Begin action.</summary>
        protected Action BeginAction { get; }

        /// <summary>End action.</summary>
        protected Action EndAction { get; }

        /// <summary>Deletes the item.</summary>
        public ButtonCommand DeleteCommand { get; }

        /// <summary>Deletes the item.</summary>
        protected virtual void OnDelete(object o) { }
    }
}
