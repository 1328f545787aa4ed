using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A tree of custom tags a report is labelled with.
    /// </summary>
    public class CustomTagTree
    {
        /// <summary>The tag's code.</summary>
        public string Code { get; set; }

        /// <summary>The tag's name.</summary>
        public string Name { get; set; }

        /// <summary>Whether a report must carry one of the tree's tags.</summary>
        public bool IsRequired { get; set; }

        /// <summary>The tags under it.</summary>
        public List<CustomTagTree> Children { get; set; } = new List<CustomTagTree>();
    }
}
