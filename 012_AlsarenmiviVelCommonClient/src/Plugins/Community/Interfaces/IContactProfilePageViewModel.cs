using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The page of a contact's profile.
    /// </summary>
    public interface IContactProfilePageViewModel : IPageViewModel
    {
    }
}
