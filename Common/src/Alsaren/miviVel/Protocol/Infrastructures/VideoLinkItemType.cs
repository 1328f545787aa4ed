namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The kind of item a video is linked to.
    /// </summary>
    public enum VideoLinkItemType
    {
        /// <summary>A user.</summary>
        User,
        /// <summary>A user group.</summary>
        UserGroup,
        /// <summary>An online course.</summary>
        Course,
        /// <summary>A class.</summary>
        Class
    }
}
