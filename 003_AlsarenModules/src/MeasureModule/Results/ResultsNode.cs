/*
 * Provides the base for named nodes in a results tree. The non-generic part holds an immutable
 * name and an IsWorking flag whose event fires only on a real change. The generic part owns a
 * NamedList of children: only this assembly can add, insert or remove children, while lookups are
 * public. Every change to the children passes through one private handler, which calls the virtual
 * hook, then the constructor callback, then the public event, always in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Results
{
    public abstract class ResultsNode : INamedObject<string>
    {
        #region INamedObject

        /// <summary>
        /// Set only by the constructor; it is the key under which a parent NamedList finds this
        /// node.
        /// </summary>
        public string Name { get; private set; }

        #endregion INamedObject

        #region

        public event EventHandler IsWorkingChanged;

        private bool _isWorking;

        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                // Assigning the current value raises nothing.
                if (_isWorking != value)
                {
                    _isWorking = value;

                    OnIsWorkingChanged();
                }
            }
        }

        #endregion

        protected ResultsNode(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Raises IsWorkingChanged; overrides should call the base to keep the event firing.
        /// </summary>
        protected virtual void OnIsWorkingChanged()
        {
            if (IsWorkingChanged != null)
            {
                IsWorkingChanged(this, EventArgs.Empty);
            }
        }
    }

    public abstract class ResultsNode<T> : ResultsNode, INamedList<T>
        where T : INamedObject<string>
    {
        public event CollectionChangedEventHandler<T> ChildNodesChanged;

        /// <summary>
        /// Subclasses mutate through this; it is the same instance that ReadOnlyChildNodes exposes
        /// with a read-only type.
        /// </summary>
        protected NamedList<T> ChildNodes
        {
            get { return _childNodes; }
        }

        protected IReadableList<T> ReadOnlyChildNodes
        {
            get { return _childNodes; }
        }

        protected ResultsNode(string name,
            CollectionChangedEventHandler<T> childNodesChangedCallback = null)
            : base(name)
        {
            // The callback is stored before the list is created, because the list reports its
            // changes to OnChildNodesChanged, which reads this field.
            _childNodesChangedCallback = childNodesChangedCallback;
            _childNodes = new NamedList<T>(OnChildNodesChanged, 4);
        }

        /// <summary>
        /// Subclass logic in the virtual hook runs before the constructor callback and before
        /// external ChildNodesChanged subscribers see the change.
        /// </summary>
        private void OnChildNodesChanged(object sender, CollectionChangedArgs<T> e)
        {
            OnChildNodesChanged(e);
            if (_childNodesChangedCallback != null)
            {
                _childNodesChangedCallback(this, e);
            }

            if (ChildNodesChanged != null)
            {
                ChildNodesChanged(this, e);
            }
        }

        protected virtual void OnChildNodesChanged(CollectionChangedArgs<T> e)
        {
        }

        #region IReadableList 协议, 外部只读访问

        public int Count
        {
            get { return _childNodes.Count; }
        }

        public T this[int index]
        {
            get
            {
                return _childNodes[index];
            }
        }

        public bool IsEmpty
        {
            get { return _childNodes.IsEmpty; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ReadOnlyChildNodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Refuses an item that is already present and returns false; Insert and Remove do no such
        /// check before calling the list.
        /// </summary>
        internal virtual bool Add(T item)
        {
            if (!Contains(item))
            {
                _childNodes.Add(item);
                return true;
            }
            return false;
        }

        internal void Insert(int index, T item)
        {
            _childNodes.Insert(index, item);
        }

        internal bool Remove(T item)
        {
            return _childNodes.Remove(item);
        }

        public bool Contains(T item)
        {
            return _childNodes.Contains(item);
        }

        public int IndexOf(T item)
        {
            return _childNodes.IndexOf(item);
        }

        #endregion

        #region INamedList 协议, 外部只读访问

        /// <summary>
        /// 指定属性访问方式
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T this[string key]
        {
            get
            {
                return _childNodes[key];
            }
        }

        public bool ContainsKey(string key)
        {
            return _childNodes.ContainsKey(key);
        }

        public int IndexOfKey(string key)
        {
            return _childNodes.IndexOfKey(key);
        }

        public T TryGetItem(string key)
        {
            return _childNodes.TryGetItem(key);
        }

        /// <summary>
        /// Key lookups delegate unchanged to NamedList, so behaviour for a missing key is whatever
        /// each NamedList method does.
        /// </summary>
        public T1 GetItem<T1>(string key) where T1 : T
        {
            return _childNodes.GetItem<T1>(key);
        }

        public T GetItem(string key)
        {
            return _childNodes.GetItem(key);
        }

        #endregion

        #region Lock

        /// <summary>
        /// Hands out the child list's lock object; dispose it, typically with a using block, to end
        /// the lock.
        /// </summary>
        public IDisposable LockOnCollectionChanged()
        {
            return _childNodes.LockOnCollectionChanged();
        }

        #endregion

        private readonly NamedList<T> _childNodes;
        private readonly CollectionChangedEventHandler<T> _childNodesChangedCallback;
    }
}
