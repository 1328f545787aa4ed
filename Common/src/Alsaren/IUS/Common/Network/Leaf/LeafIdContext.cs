using System.Threading;

namespace Alsaren.IUS.Common.Network.Leaf
{
    /// <summary>
    /// Hands out the token ids of one leaf, starting at 1 (0 is kept for notifications).
    /// </summary>
    public class LeafIdContext
    {
        private int _lastId;

        /// <summary>
        /// The next unused id.
        /// </summary>
        public int NextId()
        {
            var id = Interlocked.Increment(ref _lastId);
            return id == 0 ? Interlocked.Increment(ref _lastId) : id;
        }
    }
}
