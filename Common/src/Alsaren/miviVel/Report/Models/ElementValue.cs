using System;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of the values: a value of type T.
    /// </summary>
    public abstract class ElementValue<T> : IElementValue
    {
        /// <summary>
        /// The value held.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// The value class.
        /// </summary>
        public Type ValueType => GetType();

        /// <summary>
        /// The value as an object.
        /// </summary>
        public virtual object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Replaces the value; it must be a T.
        /// </summary>
        public virtual void SetValue(object value)
        {
            Value = (T)value;
        }
    }
}
