/*
 * Base for training chat view models. Its constructor gets the training, UI, platform and client
 * managers from AppManager and keeps the chat room. It exposes the connection state, reports
 * speaking changes and hangs up the teacher's chat.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Training;
using System;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    public abstract class TrainingChatLiveBase : ViewModel
    {
        /// <summary>
        /// Public delegate field that is invoked with the new IsChatting value.
        /// </summary>
        public Action<bool> SpeakerChanged;
        private bool _isChatting;

        /// <summary>
        /// SpeakerChanged fires only when the value actually changes, so assigning the same value
        /// twice raises one notification.
        /// </summary>
        public bool IsChatting
        {
            get { return _isChatting; }
            set
            {
                if (_isChatting != value)
                {
                    _isChatting = value;
                    SpeakerChanged?.Invoke(_isChatting);
                }
            }
        }

        protected ITrainingManager TrainingManager { get; }
        protected IUIManager UiManager { get; }
        protected IPlatformManager PlatformManager { get; }
        protected TrainingChatRoom TrainingChatRoom { get; }
        readonly IvCloudClientManager _mivivelClientManager;

        public TrainingChatLiveBase()
        {
            TrainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The chat room is read once here; later changes to TrainingManager.TrainingChatRoom
            // are not seen.
            TrainingChatRoom = TrainingManager.TrainingChatRoom;
            _mivivelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
        }
        /// <summary>
        /// Reads the client manager's state on every access, so it is never stale.
        /// </summary>
        protected bool IsConnected
        {
            get { return _mivivelClientManager.IsConnected; }
        }

        protected override void DoDispose()
        {
            base.DoDispose();
        }

        /// <summary>
        /// Hangs up in the TeacherJoinRoom role on a background thread. Because the method is async
        /// void, callers cannot await the hangup or catch its errors.
        /// </summary>
        public virtual async void TrainingChatHangup()
        {
            Logger.WriteLineInfo("TrainingChatLiveBase DisconnectChat");
            await Task.Run(() => TrainingChatRoom.TrainingChatLiveHangup(TrainningRoleTypeInChatting.TeacherJoinRoom));
            Logger.WriteLineInfo("TrainingChatLiveBase DisconnectChat end");
        }
    }
}
