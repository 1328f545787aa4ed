using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.AfterSales.RemoteControl
{
    /// <summary>
    /// Defaults stamped on remote control messages: who sends them.
    /// </summary>
    public static class RmControlMessage
    {
        /// <summary>The sending account's name.</summary>
        public static string DefaultSenderAccount { get; private set; }

        /// <summary>The sending account's id.</summary>
        public static string DefaultSenderMessageId { get; private set; }

        /// <summary>Sets the sending account's name.</summary>
        public static void SetDefaultSenderAccount(string account) => DefaultSenderAccount = account;

        /// <summary>Sets the sending account's id.</summary>
        public static void SetDefaultSenderMessageId(string id) => DefaultSenderMessageId = id;
    }
}
