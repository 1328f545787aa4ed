using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Enums
{
    /// <summary>
    /// The user documents the client shows.
    /// </summary>
    public enum UserDocumentTypeEnum
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Usage protocol.</summary>
        UsageProtocol,

        /// <summary>Privacy policy.</summary>
        PrivacyPolicy,
    }
}
