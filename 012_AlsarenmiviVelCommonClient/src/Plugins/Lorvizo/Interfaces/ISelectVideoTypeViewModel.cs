using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// The page choosing a created case's kind.
    /// </summary>
    public interface ISelectVideoTypeViewModel : IPageViewModel
    {
    }
}
