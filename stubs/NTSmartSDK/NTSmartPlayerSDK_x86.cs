// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
namespace NT
{
    /// <summary>
    /// The player entry points (32-bit build); the stand-in shares one implementation.
    /// </summary>
    public class NTSmartPlayerSDK_x86 : NTSmartPlayerSDK_x64
    {
        private NTSmartPlayerSDK_x86()
        {
        }
    }
}
