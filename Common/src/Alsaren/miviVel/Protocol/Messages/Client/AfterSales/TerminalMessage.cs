using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal as the server lists it to an after-sales user.
    /// </summary>
    public class TerminalMessage
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Terminal state.</summary>
        public TerminalState TerminalState { get; set; }

        /// <summary>Organization description.</summary>
        public string OrganizationDescription { get; set; }

        /// <summary>The versions; for a scanner "cmVersion;ccaVersion".</summary>
        public string SoftwareVersion { get; set; }

        /// <summary>Model.</summary>
        public string Model { get; set; }

        /// <summary>Is sonopost.</summary>
        public bool IsSonopost { get; set; }

        /// <summary>The terminal's remark.</summary>
        public TerminalRemarkMessage RemarkInfo { get; set; } = new TerminalRemarkMessage();

        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Sonopost verson.</summary>
        public string SonopostVerson { get; set; }
    }
}
