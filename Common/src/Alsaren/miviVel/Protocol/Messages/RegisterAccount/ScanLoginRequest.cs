using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Signs in with the code of a scanned QR code.
    /// </summary>
    public class ScanLoginRequest : Message
    {
        /// <summary>Unique code.</summary>
        public string UniqueCode { get; set; }

        /// <summary>Source.</summary>
        public Alsaren.miviVel.Protocol.Infrastructures.LoginSource Source { get; set; }

        /// <summary>Additional information.</summary>
        public string AdditionalInformation { get; set; }
    }
}
