using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// Previews a video source.
    /// </summary>
    public interface IVideoPreviewer
    {
        /// <summary>Whether the preview runs.</summary>
        bool IsActive { get; set; }
    }
}
