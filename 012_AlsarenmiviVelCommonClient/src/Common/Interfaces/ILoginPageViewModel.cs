using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// The login page.
    /// </summary>
    public interface ILoginPageViewModel : IPageViewModel
    {
    }
}
