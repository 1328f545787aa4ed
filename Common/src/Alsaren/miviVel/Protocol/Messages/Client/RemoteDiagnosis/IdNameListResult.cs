using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// The hospitals or experts found.
    /// </summary>
    public class IdNameListResult : Message
    {
        /// <summary>The items.</summary>
        public List<IdNameMessage> Items { get; set; } = new List<IdNameMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static IdNameListResult Convert(Message message) => message as IdNameListResult;
    }
}
