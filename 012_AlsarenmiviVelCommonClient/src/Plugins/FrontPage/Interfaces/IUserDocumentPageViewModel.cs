using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces
{
    /// <summary>
    /// The page showing a user document.
    /// </summary>
    public interface IUserDocumentPageViewModel : IPageViewModel
    {
    }
}
