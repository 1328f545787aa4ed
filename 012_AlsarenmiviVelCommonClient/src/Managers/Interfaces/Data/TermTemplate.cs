using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A template of diagnosis terms, in categories.
    /// </summary>
    public class TermTemplate
    {
        /// <summary>The categories.</summary>
        public List<TermCategory> Categories { get; set; } = new List<TermCategory>();
    }
}
