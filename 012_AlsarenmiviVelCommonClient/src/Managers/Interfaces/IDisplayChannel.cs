using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// A channel showing one exam data.
    /// </summary>
    public interface IDisplayChannel
    {
        /// <summary>The exam data shown.</summary>
        ExamData ExamData { get; }
    }
}
