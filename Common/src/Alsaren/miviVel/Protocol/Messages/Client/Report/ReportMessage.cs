using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// A report of an exam as the server keeps it.
    /// </summary>
    public class ReportMessage
    {
        /// <summary>The report's id.</summary>
        public string Id { get; set; }

        /// <summary>The name of the template the report is written on.</summary>
        public string TemplateName { get; set; }

        /// <summary>The report's values as JSON.</summary>
        public string Values { get; set; }

        /// <summary>Codes of the custom tags the report carries.</summary>
        public List<string> CustomTags { get; set; } = new List<string>();

        /// <summary>The organs its AI diagnosis covers (0 when none).</summary>
        public int Organs { get; set; }

        /// <summary>The report's quality control state.</summary>
        public int QualifiedState { get; set; }

        /// <summary>Whether the report was committed (else only saved).</summary>
        public bool IsCommitted { get; set; }
    }
}
