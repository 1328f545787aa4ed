// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
namespace NT
{
    /// <summary>
    /// The SDK's log settings (32-bit build); the stand-in shares one implementation.
    /// </summary>
    public class NTSmartLog_x86 : NTSmartLog_x64
    {
        private NTSmartLog_x86()
        {
        }
    }
}
