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
    /// A group in the group list.
    /// </summary>
    public class GroupListCellViewModel : ViewModel
    {
        /// <summary>Creates the cell for the group; the actions mark the page busy while it works.</summary>
        public GroupListCellViewModel(LocalGroupAddress group, Action beginAction, Action endAction)
        {
            Id = group.Id;
            Name = group.Name;
            Description = group.Name;
            _beginAction = beginAction;
            _endAction = endAction;
            DeleteCommand = new ButtonCommand(OnDelete, "Delete");
        }

        /// <summary>_begin action.</summary>
        private readonly Action _beginAction;

        /// <summary>_end action.</summary>
        private readonly Action _endAction;

        /// <summary>Id.</summary>
        public string Id { get; }

        /// <summary>Name.</summary>
        public string Name { get; }

        /// <summary>The name the list is sorted by.</summary>
        public string DisplayPinYinName => Name;

        /// <summary>Leaves the group.</summary>
        public ButtonCommand DeleteCommand { get; }

        /// <summary>Raised with true when deleting the group starts and false when it ends.</summary>
        public event EventHandler<bool> HandleDeleteGroup;

        /// <summary>Deletes the group.</summary>
        private async void OnDelete(object o)
        {
            _beginAction?.Invoke();
            HandleDeleteGroup?.Invoke(this, true);
            try
            {
                await AppManager.Instance.GetManager<IGroupManager>().DeleteGroupAsync(Id);
            }
            finally
            {
                HandleDeleteGroup?.Invoke(this, false);
                _endAction?.Invoke();
            }
        }
    }
}
