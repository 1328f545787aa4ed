using System;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The value of a tag in a report.
    /// </summary>
    public interface IElementValue
    {
        /// <summary>
        /// The kind of value, to tell whether two values can stand for each other.
        /// </summary>
        Type ValueType { get; }

        /// <summary>
        /// The value as an object, or null.
        /// </summary>
        object GetValue();

        /// <summary>
        /// Replaces the value.
        /// </summary>
        void SetValue(object value);
    }
}
