using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Live video chats.
    /// </summary>
    public interface IChatLiveManager
    {
        /// <summary>Whether a chat is running.</summary>
        bool IsChatting { get; }
    }
}
