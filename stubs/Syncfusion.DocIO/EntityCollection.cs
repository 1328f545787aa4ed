// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The ordered children of a node; adding a node takes it out of the collection it was in.
    /// </summary>
    public class EntityCollection : IEnumerable<Entity>
    {
        private readonly List<Entity> _items = new List<Entity>();
        private readonly Entity _owner;

        internal EntityCollection(Entity owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Number of children.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// The first child, or null.
        /// </summary>
        public Entity FirstItem => _items.Count > 0 ? _items[0] : null;

        /// <summary>
        /// The child at an index.
        /// </summary>
        public Entity this[int index] => _items[index];

        /// <summary>
        /// Appends a node, moving it here from where it was; returns its index.
        /// </summary>
        public int Add(IEntity entity)
        {
            var item = (Entity)entity;
            item.Collection?._items.Remove(item);
            item.Owner = _owner;
            item.Collection = this;
            _items.Add(item);
            return _items.Count - 1;
        }

        /// <summary>
        /// Removes a node.
        /// </summary>
        public void Remove(IEntity entity)
        {
            var item = (Entity)entity;
            if (_items.Remove(item))
            {
                item.Owner = null;
                item.Collection = null;
            }
        }

        /// <summary>
        /// Removes every node.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _items.ToArray())
            {
                Remove(item);
            }
        }

        /// <summary>
        /// The children in order.
        /// </summary>
        public IEnumerator<Entity> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
