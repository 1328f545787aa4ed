using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Checks a printer driver's name and models are free.
    /// </summary>
    public class CheckPrinterDriveRequest : Message
    {
        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Manufacturer.</summary>
        public string Manufacturer { get; set; }

        /// <summary>Supported printer models.</summary>
        public List<string> SupportedPrinterModels { get; set; }

        /// <summary>Version.</summary>
        public string Version { get; set; }
    }
}
