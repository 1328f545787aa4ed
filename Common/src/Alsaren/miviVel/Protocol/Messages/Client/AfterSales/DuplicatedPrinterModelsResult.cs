using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The printer models asked about already have a driver.
    /// </summary>
    public class DuplicatedPrinterModelsResult : Message
    {
        /// <summary>The message as this kind, or null.</summary>
        public static DuplicatedPrinterModelsResult Convert(Message message) => message as DuplicatedPrinterModelsResult;
    }
}
