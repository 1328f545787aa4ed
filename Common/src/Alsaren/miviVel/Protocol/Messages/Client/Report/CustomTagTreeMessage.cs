using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// A tree of custom tags reports are labelled with.
    /// </summary>
    public class CustomTagTreeMessage
    {
        /// <summary>The tag's code.</summary>
        public string Code { get; set; }

        /// <summary>The tag's name.</summary>
        public string Name { get; set; }

        /// <summary>Whether a report must carry one of the tree's tags.</summary>
        public bool IsRequired { get; set; }

        /// <summary>The tags under it.</summary>
        public List<CustomTagTreeMessage> Children { get; set; } = new List<CustomTagTreeMessage>();
    }
}
