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
    }
}
