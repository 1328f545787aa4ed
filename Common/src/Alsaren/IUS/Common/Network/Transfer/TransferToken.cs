namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// Pairs a request with its answer: the answer comes back under the request's token id.
    /// Id 0 marks a message the server sends on its own (a notification).
    /// </summary>
    public class TransferToken
    {
        /// <summary>
        /// A token with the given id.
        /// </summary>
        public TransferToken(int id)
        {
            Id = id;
        }

        /// <summary>
        /// The id carried in the frame.
        /// </summary>
        public int Id { get; }
    }
}
