namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Where a sign-in comes from.
    /// </summary>
    public enum LoginSource
    {
        /// <summary>The desktop client.</summary>
        Online,
        /// <summary>An automatic sign-in with a saved profile.</summary>
        Auto,
        /// <summary>A sign-in again after the connection dropped.</summary>
        Relogin,
        /// <summary>The video management program.</summary>
        UIManagement,
        /// <summary>The mobile app.</summary>
        APP,
        /// <summary>An enterprise client.</summary>
        Enterprise,
        /// <summary>The Lorvizo client.</summary>
        Lorvizo
    }
}
