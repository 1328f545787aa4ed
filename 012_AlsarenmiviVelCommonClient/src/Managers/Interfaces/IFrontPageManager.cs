using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The front page's content: lecture contest subjects and their images.
    /// </summary>
    public interface IFrontPageManager
    {
        /// <summary>Raised when a subject's image was downloaded.</summary>
        event EventHandler<SubjectImageInfo> SubjectImageUpdate;
    }
}
