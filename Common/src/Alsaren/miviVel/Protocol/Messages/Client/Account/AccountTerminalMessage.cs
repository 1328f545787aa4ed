using System;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// A terminal (scanner) of an account.
    /// </summary>
    public class AccountTerminalMessage
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Model.</summary>
        public string Model { get; set; }

        /// <summary>Whether it is a virtual device rather than a scanner.</summary>
        public bool IsVirtualDevice { get; set; }

        /// <summary>When it was bound to the account.</summary>
        public DateTime CreateTime { get; set; }
    }
}
