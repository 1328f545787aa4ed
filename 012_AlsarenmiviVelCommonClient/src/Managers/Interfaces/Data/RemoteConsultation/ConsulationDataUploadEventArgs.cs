using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A consultation video's upload started or ended.
    /// </summary>
    public class ConsulationDataUploadEventArgs : EventArgs
    {
        /// <summary>Data id.</summary>
        public string DataId { get; set; }

        /// <summary>Is uploading.</summary>
        public bool IsUploading { get; set; }
    }
}
