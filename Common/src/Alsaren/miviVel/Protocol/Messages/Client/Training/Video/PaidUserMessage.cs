using System;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// A user who paid for a video.
    /// </summary>
    public class PaidUserMessage : Message
    {
        /// <summary>The user's id.</summary>
        public string Id { get; set; }

        /// <summary>The account name.</summary>
        public string Name { get; set; }

        /// <summary>The nickname.</summary>
        public string NickName { get; set; }

        /// <summary>The full name.</summary>
        public string FullName { get; set; }

        /// <summary>The phone number.</summary>
        public string Phone { get; set; }

        /// <summary>When the user paid (UTC).</summary>
        public DateTime PaymentTime { get; set; }
    }
}
