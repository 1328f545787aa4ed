using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A group in the group list.
    /// </summary>
    public class GroupListCellViewModel : DeletedViewModel
    {
        /// <summary>Creates the cell for the group; the actions mark the page busy while it works.</summary>
        public GroupListCellViewModel(LocalGroupAddress group, Action beginAction, Action endAction) : base(beginAction, endAction)
        {
            Id = group.Id;
            Name = group.Name;
            Description = group.Name;
        }

        /// <summary>Id.</summary>
        public string Id { get; }

        /// <summary>Name.</summary>
        public string Name { get; }

        /// <summary>The name the list is sorted by.</summary>
        public string DisplayPinYinName => Name;

        /// <summary>Raised with true when deleting the group starts and false when it ends.</summary>
        public event EventHandler<bool> HandleDeleteGroup;

        /// <summary>Deletes the group.</summary>
        protected override async void OnDelete(object o)
        {
            BeginAction?.Invoke();
            HandleDeleteGroup?.Invoke(this, true);
            try
            {
                await AppManager.Instance.GetManager<IGroupManager>().DeleteGroupAsync(Id);
            }
            finally
            {
                HandleDeleteGroup?.Invoke(this, false);
                EndAction?.Invoke();
            }
        }
    }
}
