/*
 * Runs the modal page shown while an outgoing live chat request waits for the other member to
 * answer. The constructor takes the name and avatar of the first table member who is not the
 * current account, subscribes to the initiator's join, disconnect and reject events, and then
 * starts the request on a background thread. A failed request, any of those events, or Cancel
 * removes all three handlers and closes the page. The event handlers close the page through the
 * main dispatcher, and Cancel also withdraws the pending request before the base close runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Setting;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    internal class ChatInitiatorPageViewModel : ModalPageViewModel, IChatInitiatorPageViewModel
    {
        #region Private fields

        /// <summary>
        /// Taken from the chat live manager rather than created here, so the handlers attached to
        /// it are removed by UnRegisterEvent on every close path.
        /// </summary>
        private readonly ChatInitiator _chatInitiator;
        private readonly IPlatformManager _platformManager;
        private readonly IvCloudClientManager _miviVelClientManager;
        private readonly IUIManager _uiManager;
        private bool _isRequestErrorVisible;
        private string _requestErrorStatus;

        #endregion

        #region Public properties

        public ButtonCommand CancelCommand { get; }

        public string Name { get; }

        public byte[] SmallAvatar { get; }

        #endregion

        #region Public constructors

        public ChatInitiatorPageViewModel(LocalChatTable localChatTable, LiveTalkingMode liveTalkingMode
            , FeatureSource featureSource, TerminalInfo terminalInfo = null)
        {
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            var accountDetail = accountManager.CurrentAccountDetail;
            // The other participant is the first table member whose id differs from the current
            // account's id, and the page's name and avatar are read from it.
            var localTable = localChatTable.TableMembers.FirstOrDefault(f => f.MemberId != accountDetail.Id);

            // Refuses a second request while the inherited busy flag is set: it shows a hint and
            // throws, so the caller gets no page.
            if (IsBusy)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ServiceIsBusy");

                throw new Exception("Too many requests");

            }

            SmallAvatar = localTable.DisplaySmallAvatar;
            Name = localTable.MemberName;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            var chatLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            _chatInitiator = chatLiveManager.Initiator;

            // Subscribed before RequestChat starts, so a join, reject or disconnect that arrives
            // while the request is in flight still reaches this page.
            _chatInitiator.JoinChatNotifyArrived += OnJoinChatNotifyArrived;
            _chatInitiator.Disconnected += OnDisconnected;
            _chatInitiator.RejectChatNotifyArrived += OnRejectChatNotifyArrived;

            CancelCommand = new ButtonCommand(OnCancelLiveTalking, "Cancel");

            // Speech talking waits for speech acceptance, and every other mode shows the video
            // wait text.
            Description = liveTalkingMode == LiveTalkingMode.SpeechTalking
                ? "WaitingForSpeechAccepting"
                : "WaitingForVideoAccepting";

            RequestChat(liveTalkingMode, localChatTable, featureSource, terminalInfo);
        }

        /// <summary>
        /// This method is async void and is called from the constructor without being awaited, so
        /// its exceptions are caught and logged here. Success needs a non-null result with State
        /// Ok; on success the page stays open and waits for one of the initiator events.
        /// </summary>
        private async void RequestChat(LiveTalkingMode liveTalkingMode, LocalChatTable localChatTable, FeatureSource featureSource, TerminalInfo terminalInfo)
        {
            var success = false;
            ChatRequestResult result = null;
            try
            {
                IsBusy = true;

                // Runs the blocking initiator call off the UI thread; the lambda writes result and
                // success, and they are read after the await.
                await Task.Run(() =>
                {
                    result = _chatInitiator.RequestChat(localChatTable, featureSource, terminalInfo, liveTalkingMode);
                    success = result != null && result.State == LiveStates.Ok;
                });
                
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Logger.WriteLineError($"RequestChat ex:{ex}");
            }
            finally
            {
                IsBusy = false;
                // A null result, a non-Ok state or an exception all land here: the handlers are
                // removed, there is a two-second pause, and then the page closes.
                if (!success)
                {
                    UnRegisterEvent();

                    await Task.Delay(2000);

                    // Hints are shown only on iOS. TargetDisconnected maps to RecipientOffline,
                    // and any other state shows the state's own name as the message key.
                    if (_platformManager.OSType == OSType.IOS)
                    {
                        var uIManager = AppManager.Instance.GetManager<IUIManager>();
                        if (result?.State == LiveStates.TargetDisconnected)
                            uIManager.ShowHintMessage("RecipientOffline");
                        else if (result?.State != LiveStates.Ok)
                        {
                            uIManager.ShowHintMessage(result?.State.ToString());
                        }
                    }

                    OnClosedRequest();
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Removing a handler that is not attached does nothing, so repeated calls from several
        /// close paths are harmless.
        /// </summary>
        private void UnRegisterEvent()
        {
            _chatInitiator.Disconnected -= OnDisconnected;
            _chatInitiator.JoinChatNotifyArrived -= OnJoinChatNotifyArrived;
            _chatInitiator.RejectChatNotifyArrived -= OnRejectChatNotifyArrived;
        }

        /// <summary>
        /// The other side joined, so the waiting page closes on the main dispatcher.
        /// </summary>
        private void OnJoinChatNotifyArrived(object sender, CurrentChatInfo e)
        {
            UnRegisterEvent();
            _platformManager.MainDispatcher.Invoke(() =>
            {
                OnClosedRequest();
            });
        }

        private void OnDisconnected(object sender, DisconnectedType e)
        {
            UnRegisterEvent();

            _platformManager.MainDispatcher.Invoke(() =>
            {
                OnClosedRequest();

                // NoResponding gets its own hint, and every other disconnect type shows
                // ConnectingFailed.
                if (e == DisconnectedType.NoResponding)
                    _uiManager.ShowHintMessage("NoResponding");
                else
                    _uiManager.ShowHintMessage("ConnectingFailed");
            });
        }

        private void OnRejectChatNotifyArrived(object sender, ChatSubscriberInfo e)
        {
            UnRegisterEvent();
            _platformManager.MainDispatcher.Invoke(() =>
            {
                OnClosedRequest();
            });
        }

        private void OnCancelLiveTalking(object obj)
        {
            OnExecuteClose(obj);
        }

        /// <summary>
        /// Shared by Cancel and the base close. It unregisters the handlers, cancels the pending
        /// request off the UI thread, and then calls the base close even if cancelling threw.
        /// </summary>
        protected override async void OnExecuteClose(object o)
        {
            try
            {
                IsBusy = true;
                UnRegisterEvent();
                await Task.Run(() => { _chatInitiator.CancelChatRequest(); });
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Chat Initiator  exitChat error:{e}");
            }
            finally
            {
                IsBusy = false;
            }
            base.OnExecuteClose(o);
        }
        #endregion

    }
}
