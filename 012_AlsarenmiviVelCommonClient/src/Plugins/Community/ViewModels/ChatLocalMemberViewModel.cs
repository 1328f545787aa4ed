/*
 * Represents the signed-in account as a talking member of a chat. The id and display name come
 * from the current account. While a chat table is set, the account's small avatar becomes the
 * default image, and the provider's local video frames are forwarded to the base frame handling.
 */
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class ChatLocalMemberViewModel : ChatTalkingMemberViewModel
    {
        #region Public constructors

        public ChatLocalMemberViewModel()
        {

            var account = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            // With no signed-in account, the id and description keep their base defaults.
            if (account != null)
            {
                ChatSubscriberId = account.Id;
                Description = account.DisplayName;
            }

        }

        #endregion

        #region Virtual methods

        protected virtual void OnLocalVideoFrameArrived(object sender, VideoFrameData e)
        {
            OnVideoFrameReceived(sender, e);
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Unhooks the local frames from the outgoing table before the base change handling runs.
        /// This pairs with the subscription in OnCurrentChatTableChanged so that frames are not
        /// forwarded twice.
        /// </summary>
        protected override void OnCurrentChatTableChanging()
        {
            if (CurrentChatTable != null)
            {
                ChatLiveManager.LiveVideoProvider.LocalVideoFrameArrived -= OnLocalVideoFrameArrived;
            }

            base.OnCurrentChatTableChanging();
        }

        protected override void OnCurrentChatTableChanged()
        {
            if (CurrentChatTable != null)
            {
                var account = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
                if (account != null)
                {
                    DefaultImageSource = account.SmallAvatar;
                }

                // Subscribed only when a table is set, and removed again in
                // OnCurrentChatTableChanging before the next change.
                ChatLiveManager.LiveVideoProvider.LocalVideoFrameArrived += OnLocalVideoFrameArrived;
            }

            base.OnCurrentChatTableChanged();
        }
        #endregion
    }
}
