using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// A part of an exam data's file.
    /// </summary>
    public class DownloadExamDataResult : Message
    {
        /// <summary>The bytes from the offset asked for.</summary>
        public byte[] Data { get; set; }

        /// <summary>The whole file's length.</summary>
        public long TotalLength { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static DownloadExamDataResult Convert(Message message) => message as DownloadExamDataResult;
    }
}
