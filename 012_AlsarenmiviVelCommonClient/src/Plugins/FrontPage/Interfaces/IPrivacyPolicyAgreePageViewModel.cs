using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces
{
    /// <summary>
    /// The page asking to agree to the privacy policy.
    /// </summary>
    public interface IPrivacyPolicyAgreePageViewModel : IPageViewModel
    {
    }
}
