using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// How an account signs in.
    /// </summary>
    public class GetUserLoginAuthTypeResult : Message
    {
        /// <summary>Whether it signs in with a verification code besides its password.</summary>
        public bool NeedVerifyCode { get; set; }

        /// <summary>The phone its codes go to.</summary>
        public string Phone { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static GetUserLoginAuthTypeResult Convert(Message message) => message as GetUserLoginAuthTypeResult;
    }
}
