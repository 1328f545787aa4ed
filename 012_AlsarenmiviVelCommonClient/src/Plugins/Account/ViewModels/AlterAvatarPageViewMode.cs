using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    /// <summary>
    /// Changes the account's avatar.
    /// </summary>
    public class AlterAvatarPageViewMode : BasePageViewModel, IAlterAvatarPageViewModel
    {
        /// <summary>Creates the page for the current avatar.</summary>
        public AlterAvatarPageViewMode(string avatarImageToken, byte[] smallAvatar)
        {
            AvatarImageToken = avatarImageToken;
            SmallAvatar = smallAvatar;
        }

        /// <summary>The stored full-size avatar.</summary>
        public string AvatarImageToken { get; }

        /// <summary>The current small avatar.</summary>
        public byte[] SmallAvatar { get; }
    }
}
