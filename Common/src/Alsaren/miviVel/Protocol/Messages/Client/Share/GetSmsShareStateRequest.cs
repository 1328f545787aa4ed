using System;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Share
{
    /// <summary>
    /// Asks whether reports may be shared by text message; answered OK when they may, Failed otherwise.
    /// </summary>
    public class GetSmsShareStateRequest : Message
    {
        /// <summary>The account the request is sent for.</summary>
        public ClientAccountMessage AccountData { get; set; }
    }
}
