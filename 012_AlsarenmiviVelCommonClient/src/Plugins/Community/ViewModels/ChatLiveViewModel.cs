/*
 * Chat variant of LiveViewModel that passes the live object straight to the base and only adds a
 * settable default image held as bytes.
 */
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    internal class ChatLiveViewModel : LiveViewModel
    {
        #region Public properties

        public byte[] DefaultImageSource { get; set; }

        #endregion

        #region Public constructors

        public ChatLiveViewModel(LiveBase live) : base(live)
        {
        }

        #endregion
    }
}
