using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// A live screen (a teacher's shared screen).
    /// </summary>
    public class LiveScreen
    {
        /// <summary>Is live.</summary>
        public bool IsLive { get; set; }
    }
}
