/*
 * Loads the avatar image for one token in the background and exposes it for preview, marking the
 * page busy while it loads.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class HeadImagePreviewViewModel : BasePageViewModel, IHeadImagePreviewViewModel
    {
        private readonly string _avatarImageToken;

        private byte[] _avatarImageBytes;
        public byte[] AvatarImageBytes
        {
            get => _avatarImageBytes;
            set
            {
                if (_avatarImageBytes != value)
                {
                    _avatarImageBytes = value;
                    OnPropertyChanged(nameof(AvatarImageBytes));
                }
            }
        }
        public HeadImagePreviewViewModel(string avatarImageToken)
        {
            _avatarImageToken = avatarImageToken;
            // The constructor returns once the load reaches its first await; the image arrives
            // later through the property change.
            SetHeadImage();
        }

        /// <summary>
        /// Declared async void, so every failure has to be handled inside: exceptions are logged, a
        /// null result leaves the previous image in place, and finally clears IsBusy on every path.
        /// </summary>
        private async void SetHeadImage()
        {
            IsBusy = true;
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            try
            {
                var avatarImageBytes = await accountManager.GetAccountAvatarAsync(_avatarImageToken);
                if (avatarImageBytes != null)
                {
                    AvatarImageBytes = avatarImageBytes;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"get user head image failed, exception:{e}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
