using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// A user who watched a video.
    /// </summary>
    public class BrowsedUserMessage2 : Message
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

        /// <summary>The e-mail address.</summary>
        public string Email { get; set; }

        /// <summary>How long the user watched, in minutes.</summary>
        public int OnlineMinutes { get; set; }

        /// <summary>The user's groups.</summary>
        public List<string> UserGroupNames { get; set; } = new List<string>();
    }
}
