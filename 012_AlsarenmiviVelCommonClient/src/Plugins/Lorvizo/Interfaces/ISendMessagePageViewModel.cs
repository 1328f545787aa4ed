using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces
{
    /// <summary>
    /// The page sending a share by text message.
    /// </summary>
    public interface ISendMessagePageViewModel : IPageViewModel
    {
    }
}
