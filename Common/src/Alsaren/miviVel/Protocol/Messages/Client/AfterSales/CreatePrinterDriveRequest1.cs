using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Registers an uploaded printer driver.
    /// </summary>
    public class CreatePrinterDriveRequest1 : Message
    {
        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }

        /// <summary>Size.</summary>
        public long Size { get; set; }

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
