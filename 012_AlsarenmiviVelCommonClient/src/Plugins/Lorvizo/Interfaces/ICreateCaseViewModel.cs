using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// The page creating a case from images.
    /// </summary>
    public interface ICreateCaseViewModel : IPageViewModel
    {
    }
}
