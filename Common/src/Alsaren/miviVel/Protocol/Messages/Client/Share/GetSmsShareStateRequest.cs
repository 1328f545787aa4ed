using System;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Share
{
    /// <summary>
    /// Asks whether reports may be shared by text message; answered OK when they may, Failed otherwise.
    /// </summary>
    public class GetSmsShareStateRequest : ClientRequestMessage
    {
    }
}
