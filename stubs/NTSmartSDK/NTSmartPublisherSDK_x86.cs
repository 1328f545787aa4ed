// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
namespace NT
{
    /// <summary>
    /// The publisher entry points (32-bit build); the stand-in shares one implementation.
    /// </summary>
    public class NTSmartPublisherSDK_x86 : NTSmartPublisherSDK_x64
    {
        private NTSmartPublisherSDK_x86()
        {
        }
    }
}
