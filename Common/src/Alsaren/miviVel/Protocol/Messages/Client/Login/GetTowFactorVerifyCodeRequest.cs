using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Asks for a sign-in verification code to be sent to the account's phone.
    /// </summary>
    public class GetTowFactorVerifyCodeRequest : Message
    {
        /// <summary>Account name.</summary>
        public string AccountName { get; set; }
    }
}
