using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// Remarks an after-sales user keeps about a terminal.
    /// </summary>
    public class TerminalRemark
    {
        /// <summary>Country.</summary>
        public string Country { get; set; }

        /// <summary>Province.</summary>
        public string Province { get; set; }

        /// <summary>Agent name.</summary>
        public string AgentName { get; set; }

        /// <summary>Hospital name.</summary>
        public string HospitalName { get; set; }

        /// <summary>Other remark.</summary>
        public string OtherRemark { get; set; }

        /// <summary>Whether any remark contains the (lower-case) keyword.</summary>
        public bool Contains(string keyword) => new[] { Country, Province, AgentName, HospitalName, OtherRemark }.Any(v => v != null && v.ToLower().Contains(keyword));
    }
}
