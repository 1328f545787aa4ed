using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page asking for the verification code of an automatic sign-in.
    /// </summary>
    public interface IAutomaticLoginVerificationViewModel : IPageViewModel
    {
    }
}
