using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Sends the community and training managers' requests for the signed-in account over the
    /// server connection.
    /// </summary>
    internal static class CloudRequest
    {
        /// <summary>
        /// Sends <paramref name="request"/> for the signed-in account; null when no account is
        /// signed in, the connection is down or no answer came.
        /// </summary>
        public static Message Send(ClientRequestMessage request)
        {
            var cloud = AppManager.Instance.GetManager<IvCloudClientManager>();
            var account = cloud?.Account;
            if (account == null || !cloud.IsConnected)
            {
                return null;
            }
            request.AccountData = cloud.AccountMessage();
            return cloud.Leaf.Send(request);
        }

        /// <summary>The signed-in account's id; null when none is.</summary>
        public static string AccountId => AppManager.Instance.GetManager<IvCloudClientManager>()?.Account?.AccountId;
    }
}
