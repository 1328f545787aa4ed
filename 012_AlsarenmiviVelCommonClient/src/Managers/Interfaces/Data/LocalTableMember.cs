using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A member of a chat table (a group), as kept on this machine.
    /// </summary>
    public class LocalTableMember
    {
        /// <summary>Member id.</summary>
        public string MemberId { get; set; }

        /// <summary>Member name.</summary>
        public string MemberName { get; set; }

        /// <summary>The avatar shown.</summary>
        public byte[] DisplaySmallAvatar { get; set; }
    }
}
