namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// A keep-alive probe; the server sends it back.
    /// </summary>
    public class EchoMessage : Message
    {
    }
}
