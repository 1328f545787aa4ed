using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Lists printer drivers by keyword, a page at a time.
    /// </summary>
    public class FindPrinterDrivesRequest1 : Message
    {
        /// <summary>Keyword.</summary>
        public string Keyword { get; set; }

        /// <summary>Page index.</summary>
        public int PageIndex { get; set; }

        /// <summary>Page size.</summary>
        public int PageSize { get; set; }
    }
}
