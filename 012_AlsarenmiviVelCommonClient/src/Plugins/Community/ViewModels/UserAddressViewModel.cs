/*
 * Holds one callable contact as a fixed id and name pair. The name is also copied into the
 * Description inherited from the ViewModel base class.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A contact to call.
    /// </summary>
    public class UserAddressViewModel : ViewModel
    {
        /// <summary>Creates the contact.</summary>
        public UserAddressViewModel(string id, string name)
        {
            Id = id;
            Name = name;
            // Description takes the name when the object is built. Id and Name are get-only, so a
            // changed contact needs a new instance.
            Description = name;
        }

        /// <summary>Id.</summary>
        public string Id { get; }

        /// <summary>Name.</summary>
        public string Name { get; }
    }
}
