/*
 * Drives the avatar tile on the "my" page: it holds name fields and a small avatar image for
 * binding and opens the personal information page on demand. DisplayName is derived, recomputed
 * whenever NickName or FullName changes, and prefers the full name over the nickname. The detail
 * command blocks visitor accounts with a translated hint and otherwise opens a fresh info page
 * each time.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    public class MyPageItemAvatarViewModel : ViewModel
    {
        private string _nickName;
        private string _name;
        private string _displayName;
        private string _fullName;
        private byte[] _smallAvator;
        public string NickName
        {
            get => _nickName;
            set
            {
                if (_nickName != value)
                {
                    _nickName = value;

                    // NickName raises no change event of its own; bindings see the change through
                    // DisplayName, which OnDisplayNameChanged recalculates.
                    OnDisplayNameChanged();
                }
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;

                    OnPropertyChanged(() => Name);
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;

                    OnPropertyChanged(() => DisplayName);
                }
            }
        }

        public string FullName
        {
            get => _fullName;
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;

                    OnDisplayNameChanged();
                }
            }
        }

        public byte[] SmallAvator
        {
            get => _smallAvator;
            set
            {
                if (_smallAvator != value)
                {
                    _smallAvator = value;

                    OnPropertyChanged(nameof(SmallAvator));
                }
            }
        }

        public ButtonCommand DetailCommand { get; }

        public MyPageItemAvatarViewModel()
        {
            DetailCommand = new ButtonCommand(OnShowDetail);

            // Starts with the default image so the tile has a picture until SmallAvator is set.
            SmallAvator = LoadImageHelper.LoadDefaultUserAvatar();
        }

        private void OnShowDetail(object o)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();

            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            if (accountManager.IsVisitor)
            {
                uiManager.ShowHintMessage(TranslateHelper.Translate("NoAuthority"));
                return;
            }

            // A new page view model is built on each click, so it reads the account detail current
            // at that moment.
            uiManager.ShowPageAsync<IMyInfoPageViewModel>(new MyInfoPageViewModel());
        }

        private void OnDisplayNameChanged()
        {
            // Whitespace counts as missing: FullName "  " with NickName "Sam" gives DisplayName
            // "Sam".
            if (!string.IsNullOrWhiteSpace(FullName))
            {
                DisplayName = FullName;
                return;
            }

            DisplayName = NickName;
        }
    }
}
