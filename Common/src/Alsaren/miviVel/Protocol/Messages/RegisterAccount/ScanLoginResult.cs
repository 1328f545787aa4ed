using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Outcome of a QR-scan sign-in.
    /// </summary>
    public class ScanLoginResult : Message
    {
        /// <summary>Success.</summary>
        public bool Success { get; set; }

        /// <summary>Account id.</summary>
        public string AccountId { get; set; }

        /// <summary>Account name.</summary>
        public string AccountName { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static ScanLoginResult Convert(Message message) => message as ScanLoginResult;
    }
}
