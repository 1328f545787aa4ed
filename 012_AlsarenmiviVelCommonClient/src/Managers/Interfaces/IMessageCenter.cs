using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Moves files to and from the storage server.
    /// </summary>
    public interface IMessageCenter
    {
        /// <summary>Uploads a file; its token, or null on failure.</summary>
        string UploadFile(string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null);

        /// <summary>Uploads a file in pieces; the pieces' tokens, none on failure.</summary>
        List<string> UploadLargeFile(string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null);
    }
}
