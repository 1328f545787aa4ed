/*
 * Keeps a contact's id, name and avatar bytes for a profile page, all set once in the constructor
 * and read-only afterward.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A contact's profile.
    /// </summary>
    public class ContactProfilePageViewModel : ModalPageViewModel, IContactProfilePageViewModel
    {
        /// <summary>Creates the profile page.</summary>
        public ContactProfilePageViewModel(string memberId, string memberName, byte[] avatar)
        {
            MemberId = memberId;
            MemberName = memberName;
            Avatar = avatar;
            // The member name is also stored as the inherited Description, so both hold the same
            // text; a null name leaves both null.
            Description = memberName;
        }

        /// <summary>Member id.</summary>
        public string MemberId { get; }

        /// <summary>Member name.</summary>
        public string MemberName { get; }

        /// <summary>Avatar.</summary>
        public byte[] Avatar { get; }
    }
}
