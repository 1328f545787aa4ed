using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.Chat
{
    /// <summary>
    /// A wonderful case.
    /// </summary>
    public class ShareBestCaseMessage1 : Message
    {
        /// <summary>The case's id.</summary>
        public string Id { get; set; }

        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>Who created it.</summary>
        public string CreatorId { get; set; }

        /// <summary>The creator's name.</summary>
        public string CreatorName { get; set; }

        /// <summary>The poster's storage token.</summary>
        public string PosterToken { get; set; }

        /// <summary>The images' storage tokens.</summary>
        public List<string> ImageTokens { get; set; } = new List<string>();

        /// <summary>The video's storage token.</summary>
        public string VideoToken { get; set; }

        /// <summary>Images or a video.</summary>
        public TerminalFileType FileType { get; set; }

        /// <summary>Who may see it.</summary>
        public BestCasePermissions Permissions { get; set; }

        /// <summary>The description.</summary>
        public string Description { get; set; }

        /// <summary>The category.</summary>
        public string Category { get; set; }

        /// <summary>The patient's age.</summary>
        public string Age { get; set; }

        /// <summary>The patient's gender.</summary>
        public GenderType GenderType { get; set; }

        /// <summary>The body part.</summary>
        public string BodyPart { get; set; }

        /// <summary>The conclusion.</summary>
        public string Conclusion { get; set; }

        /// <summary>The reviewer's note.</summary>
        public string AuditExplain { get; set; }

        /// <summary>The review state.</summary>
        public AuditStateEnum AuditState { get; set; }
    }
}
