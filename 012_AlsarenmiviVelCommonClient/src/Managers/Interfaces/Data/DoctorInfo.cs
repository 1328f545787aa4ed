using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A doctor named on a consultation.
    /// </summary>
    public class DoctorInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }
    }
}
