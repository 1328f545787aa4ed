using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces
{
    /// <summary>
    /// The page playing an exam subject's video.
    /// </summary>
    public interface IExamPlayVideoViewModel : IPageViewModel
    {
    }
}
