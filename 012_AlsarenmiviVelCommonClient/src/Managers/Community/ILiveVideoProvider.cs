using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Video frames of a live talk.
    /// </summary>
    public interface ILiveVideoProvider
    {
        /// <summary>Raised with each frame of the local camera.</summary>
        event EventHandler<VideoFrameData> LocalVideoFrameArrived;
    }
}
