using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.Share;

namespace Alsaren.miviVel.Common.Client.Managers.Share
{
    /// <summary>
    /// Sharing of reports: whether the server allows sharing by text message.
    /// </summary>
    internal class ShareManager : ClientManager, IShareManager
    {
        private readonly IvCloudClientManager _miviVelClientManager;

        /// <summary>
        /// Creates the manager over the registered <see cref="IvCloudClientManager"/>.
        /// </summary>
        public ShareManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
        }

        /// <summary>
        /// Asks the server for the signed-in account; false when not connected or signed in.
        /// </summary>
        public bool IsCanUseSms
        {
            get
            {
                var account = _miviVelClientManager.Account;
                if (!_miviVelClientManager.IsConnected || account == null)
                {
                    return false;
                }
                var request = new GetSmsShareStateRequest
                {
                    AccountData = _miviVelClientManager.AccountMessage(),
                };
                return ResultMessage.Convert(_miviVelClientManager.Leaf.Send(request)) == CCR.OK;
            }
        }
    }
}
