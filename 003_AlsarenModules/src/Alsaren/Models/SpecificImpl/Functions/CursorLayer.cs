namespace Alsaren.Models.SpecificImpl.Functions
{
    /// <summary>
    /// A layer of the render host that follows the cursor; a subclass moves its own marks with it.
    /// </summary>
    public class CursorLayer
    {
        /// <summary>The layer's id.</summary>
        public const string Id = "CursorLayer";

        /// <summary>Makes the layer named <paramref name="id"/>.</summary>
        public CursorLayer(string id)
        {
            LayerId = id;
        }

        /// <summary>The layer's id.</summary>
        public string LayerId { get; private set; }

        /// <summary>Called when the cursor moves by (<paramref name="dx"/>, <paramref name="dy"/>); true when the layer used the move.</summary>
        protected virtual bool OnMove(int dx, int dy)
        {
            return false;
        }
    }
}
