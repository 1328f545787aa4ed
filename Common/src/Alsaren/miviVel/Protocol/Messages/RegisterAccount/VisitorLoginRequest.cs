using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.RegisterAccount
{
    /// <summary>
    /// Signs in as a visitor.
    /// </summary>
    public class VisitorLoginRequest : Message
    {
        /// <summary>Source.</summary>
        public Alsaren.miviVel.Protocol.Infrastructures.LoginSource Source { get; set; }

        /// <summary>Hospital name.</summary>
        public string HospitalName { get; set; }

        /// <summary>Department name.</summary>
        public string DepartmentName { get; set; }
    }
}
