using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Looks for a new client version.
    /// </summary>
    public interface IUpgrader
    {
        /// <summary>Starts looking for a new version; tells the user when there is none only if asked.</summary>
        void StartCheckNewVersion(bool showNoNewVersion);
    }
}
