using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Removes a printer driver.
    /// </summary>
    public class RemovePrinterDriveRequest : Message
    {
        /// <summary>Printer drive id.</summary>
        public string PrinterDriveId { get; set; }
    }
}
