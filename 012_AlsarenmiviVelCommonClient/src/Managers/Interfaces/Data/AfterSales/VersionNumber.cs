using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// Reads a version text as one number, its digits run together.
    /// </summary>
    public static class VersionNumber
    {
        /// <summary>The digits of the version as a number; 0 when it has none.</summary>
        public static long Parse(string version) => long.TryParse(Regex.Replace(version ?? string.Empty, "[^0-9]+", ""), out var value) ? value : 0;
    }
}
