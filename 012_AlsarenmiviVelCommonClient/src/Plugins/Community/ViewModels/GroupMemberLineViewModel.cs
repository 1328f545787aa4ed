/*
 * Turns a row's mixed models into grid cells: member records become member cells and operation
 * buttons become button cells.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class GroupMemberLineViewModel : ViewModel, ILineViewModel
    {
        public int ColumnNums { get; set; }

        public ObservableCollection<GroupMemberBaseViewModel> Members { get; private set; }

        public void Initialize(IEnumerable<object> models)
        {
            // The collection is created on first use and kept, so each later call appends to the
            // existing cells instead of replacing them.
            if (Members == null)
            {
                Members = new ObservableCollection<GroupMemberBaseViewModel>();
            }

            // Models of any other type are skipped, and the cells follow the order of the input.
            foreach (var model in models)
            {
                var tableMember = model as LocalTableMember;
                if (tableMember != null)
                {
                    Members.Add(new GroupMemberViewModel(tableMember));
                }

                var groupOperation = model as GroupOperationButton;
                if (groupOperation != null)
                {
                    Members.Add(new GroupMemberButtonViewModel(groupOperation));
                }
            }
        }
    }
}
