using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Shares reports and exams.
    /// </summary>
    public interface IShareManager
    {
        /// <summary>Whether sharing by text message is allowed.</summary>
        bool IsCanUseSms { get; }
    }
}
