using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The signed-in account's details.
    /// </summary>
    public class AccountDetail
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Nick name.</summary>
        public string NickName { get; set; }

        /// <summary>Display name.</summary>
        public string DisplayName { get; set; }

        /// <summary>Full name.</summary>
        public string FullName { get; set; }

        /// <summary>Hospital.</summary>
        public string Hospital { get; set; }

        /// <summary>Department.</summary>
        public string Department { get; set; }

        /// <summary>Region.</summary>
        public string Region { get; set; }

        /// <summary>Small avatar.</summary>
        public byte[] SmallAvatar { get; set; }

        /// <summary>Avatar image token.</summary>
        public string AvatarImageToken { get; set; }

        /// <summary>The features the account may use.</summary>
        public List<FeatureInfo> Features { get; set; } = new List<FeatureInfo>();

        /// <summary>The account's role in remote consultations.</summary>
        public ConsultationRoleType ConsultationRoleType { get; set; }

        /// <summary>The account's hospital.</summary>
        public OrganizationInfo HospitalInfo { get; set; }
    }
}
