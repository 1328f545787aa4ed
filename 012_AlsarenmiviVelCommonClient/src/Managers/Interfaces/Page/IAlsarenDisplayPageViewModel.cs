using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page showing exam images.
    /// </summary>
    public interface IAlsarenDisplayPageViewModel : IPageViewModel
    {
    }
}
