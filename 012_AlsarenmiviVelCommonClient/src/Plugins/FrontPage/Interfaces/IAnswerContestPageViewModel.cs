using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces
{
    /// <summary>
    /// The page answering a lecture contest.
    /// </summary>
    public interface IAnswerContestPageViewModel : IPageViewModel
    {
    }
}
