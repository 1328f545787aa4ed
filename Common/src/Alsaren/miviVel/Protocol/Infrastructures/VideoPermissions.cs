namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Who may watch a video. The upload code and the list code name the same permissions in two vocabularies; each pair shares one value.
    /// </summary>
    public enum VideoPermissions
    {
        /// <summary>Everyone.</summary>
        Public = 0,
        /// <summary>Same as <see cref="Public"/>.</summary>
        AllPublic = Public,
        /// <summary>The linked users and user groups.</summary>
        Private = 1,
        /// <summary>Same as <see cref="Private"/>.</summary>
        Privately = Private,
        /// <summary>The students of the linked online courses.</summary>
        LinkOnlineCourse = 2,
        /// <summary>Same as <see cref="LinkOnlineCourse"/>.</summary>
        VisitWithLink = LinkOnlineCourse,
        /// <summary>Paying users.</summary>
        FeeCourse = 3,
        /// <summary>Same as <see cref="FeeCourse"/>.</summary>
        VipCost = FeeCourse,
        /// <summary>Administrators.</summary>
        AdminAvailable = 4,
        /// <summary>Same as <see cref="AdminAvailable"/>.</summary>
        SharedWithAuthorized = AdminAvailable,
        /// <summary>The linked classes, free or at a price.</summary>
        AssignedClass = 5,
        /// <summary>Same as <see cref="AssignedClass"/>.</summary>
        TimeCost = AssignedClass,
        /// <summary>Standardised residency training.</summary>
        GuiPei = 6
    }
}
