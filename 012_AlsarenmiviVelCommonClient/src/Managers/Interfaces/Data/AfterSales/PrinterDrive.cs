using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A printer driver in the driver library.
    /// </summary>
    public class PrinterDrive
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>Size.</summary>
        public long Size { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>The local file to upload.</summary>
        public string FilePath { get; set; }

        /// <summary>Manufacturer.</summary>
        public string Manufacturer { get; set; }

        /// <summary>Supported printer models.</summary>
        public List<string> SupportedPrinterModels { get; set; }

        /// <summary>Version.</summary>
        public string Version { get; set; }

        /// <summary>Supported platform.</summary>
        public string SupportedPlatform { get; set; }
    }
}
