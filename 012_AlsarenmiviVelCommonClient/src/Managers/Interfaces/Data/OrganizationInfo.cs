using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A hospital (organization) and the hospitals above and below it.
    /// </summary>
    public class OrganizationInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Organization name.</summary>
        public string OrganizationName { get; set; }

        /// <summary>Display name.</summary>
        public string DisplayName { get; set; }

        /// <summary>The hospitals it refers patients to.</summary>
        public List<OrganizationInfo> SuperiorHospitals { get; set; } = new List<OrganizationInfo>();

        /// <summary>The hospitals that refer patients to it.</summary>
        public List<OrganizationInfo> LowerHospitals { get; set; } = new List<OrganizationInfo>();
    }
}
