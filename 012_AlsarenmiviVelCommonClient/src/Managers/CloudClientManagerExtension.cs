using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The signed-in account as the managers' requests carry it.
    /// </summary>
    internal static class CloudClientManagerExtension
    {
        /// <summary>The account's message; null while no one is signed in.</summary>
        internal static ClientAccountMessage AccountMessage(this IvCloudClientManager cloud)
        {
            var account = cloud.Account;
            return account == null ? null : new ClientAccountMessage { AccountId = account.AccountId, AccountName = account.AccountName, SessionId = account.SessionId };
        }
    }
}
