namespace Alsaren.miviVel.Protocol.Messages.Client.Login
{
    /// <summary>
    /// Signs in with this computer's free-login token instead of a password.
    /// </summary>
    public class ClientLoginRequest3 : ClientLoginRequest2
    {
        /// <summary>The token that stands for the password.</summary>
        public string FreeLoginToken { get; set; }
    }
}
