using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The page showing an avatar full size.
    /// </summary>
    public interface IHeadImagePreviewViewModel : IPageViewModel
    {
    }
}
