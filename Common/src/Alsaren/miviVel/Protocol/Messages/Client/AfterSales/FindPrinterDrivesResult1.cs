using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The printer drivers found.
    /// </summary>
    public class FindPrinterDrivesResult1 : Message
    {
        /// <summary>The drivers.</summary>
        public List<PrinterDriveMessage> PrinterDrives { get; set; } = new List<PrinterDriveMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static FindPrinterDrivesResult1 Convert(Message message) => message as FindPrinterDrivesResult1;
    }
}
