using System;
using Alsaren.IUS.Common.Client;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage;

namespace Alsaren.miviVel.Common.Client.Managers.FrontPage
{
    /// <summary>
    /// The front page's content. Only the image event the subject view models listen to is here:
    /// nothing in this code asks for a subject image to be downloaded, so it is never raised.
    /// </summary>
    internal class FrontPageManager : ClientManager, IFrontPageManager
    {
        public event EventHandler<SubjectImageInfo> SubjectImageUpdate;
    }
}
