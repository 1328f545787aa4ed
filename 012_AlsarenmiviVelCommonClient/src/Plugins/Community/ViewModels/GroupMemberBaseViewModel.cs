/*
 * Shared base for the cells in a group member grid. It holds an optional member record, the icon
 * bytes and a tap command, and each subclass answers the tap in OnTappedExecute.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public abstract class GroupMemberBaseViewModel : ViewModel
    {
        /// <summary>
        /// Null for cells that are not members, such as operation buttons; MemberId then reads as
        /// null.
        /// </summary>
        protected readonly LocalTableMember TableMember;
        protected readonly IUIManager UiManager;

        protected abstract void OnTappedExecute(object obj);

        private byte[] _icon;
        public byte[] Icon
        {
            get
            {
                return _icon;
            }
            protected set
            {
                // Compares array references, so assigning the same array is ignored, but a new
                // array with equal content still raises a change.
                if (_icon == value)
                {
                    return;
                }

                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public ButtonCommand TappedCommand { get; }

        public string MemberId
        {
            get => TableMember?.MemberId;
        }

        protected GroupMemberBaseViewModel(LocalTableMember tableMember)
        {
            TableMember = tableMember;
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            TappedCommand = new ButtonCommand(OnTappedExecute);
        }
    }
}
