/*
 * Carries a single callback URL. The empty constructor leaves it null.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.module
{
    public class SetCallbackModule
    {
        public string callbackUrl { get; set; }

        public SetCallbackModule() { }
        public SetCallbackModule(string callbackUrl)
        {
            this.callbackUrl = callbackUrl;
        }
    }
}
