using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A member's place in a live talk.
    /// </summary>
    public interface IChatMemberViewModel : IViewModel
    {
        /// <summary>The member shown.</summary>
        string ChatSubscriberId { get; }

        /// <summary>The chat table the member talks in.</summary>
        Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.LocalChatTable CurrentChatTable { get; set; }

        /// <summary>Shows the member of the meeting for its role.</summary>
        void Init(string listenerId);
    }
}
