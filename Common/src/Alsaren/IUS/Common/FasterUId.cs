using System;

namespace Alsaren.IUS.Common
{
    /// <summary>
    /// A unique id (of a leaf, for one), compared by value.
    /// </summary>
    public sealed class FasterUId : IEquatable<FasterUId>
    {
        private readonly Guid _value;

        private FasterUId(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// A new id.
        /// </summary>
        public static FasterUId NewId()
        {
            return new FasterUId(Guid.NewGuid());
        }

        /// <summary>Whether the two ids are the same.</summary>
        public bool Equals(FasterUId other) => other != null && other._value == _value;

        /// <summary>Whether the object is the same id.</summary>
        public override bool Equals(object obj) => Equals(obj as FasterUId);

        /// <summary>The id's hash.</summary>
        public override int GetHashCode() => _value.GetHashCode();

        /// <summary>The id as 32 hex digits.</summary>
        public override string ToString() => _value.ToString("N");
    }
}
