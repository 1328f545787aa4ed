using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// Asks the server for the address of its upgrade service.
    /// </summary>
    public class GetUpgradeUrlRequest : Message
    {
    }
}
