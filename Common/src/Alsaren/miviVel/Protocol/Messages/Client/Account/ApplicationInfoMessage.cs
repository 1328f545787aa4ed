using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// A user, user group or course that can be linked to a video.
    /// </summary>
    public class ApplicationInfoMessage : Message
    {
        /// <summary>The id.</summary>
        public string ApplicationId { get; set; }

        /// <summary>The name.</summary>
        public string ApplicationName { get; set; }
    }
}
