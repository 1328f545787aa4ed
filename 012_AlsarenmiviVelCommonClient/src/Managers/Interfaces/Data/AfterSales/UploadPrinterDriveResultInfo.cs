using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// Outcome of a printer driver upload and the driver uploaded.
    /// </summary>
    public class UploadPrinterDriveResultInfo
    {
        /// <summary>Creates the outcome.</summary>
        public UploadPrinterDriveResultInfo(UploadPrinterDriveResult result, PrinterDrive printerDrive)
        {
            Result = result;
            PrinterDrive = printerDrive;
        }

        /// <summary>Result.</summary>
        public UploadPrinterDriveResult Result { get; }

        /// <summary>Printer drive.</summary>
        public PrinterDrive PrinterDrive { get; }
    }
}
