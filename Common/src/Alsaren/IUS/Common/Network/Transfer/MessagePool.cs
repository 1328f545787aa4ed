namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// Hands out messages to fill and send; dispose them when done.
    /// </summary>
    public static class MessagePool
    {
        /// <summary>
        /// Returns an empty message of type <typeparamref name="T"/>.
        /// </summary>
        public static T GetMessage<T>() where T : Message, new()
        {
            return new T();
        }
    }
}
