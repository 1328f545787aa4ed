using System;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// One saved property of an adorner: its name, its value and how the value is written as text.
    /// </summary>
    public class AdornerProperty
    {
        private readonly Func<string, object, string> _toString;

        /// <summary>Makes the property; <paramref name="toString"/> writes the value as text.</summary>
        public AdornerProperty(string name, object value, Func<string, object, string> toString = null)
        {
            Name = name;
            Value = value;
            _toString = toString;
        }

        /// <summary>The property's name.</summary>
        public string Name { get; private set; }

        /// <summary>The property's value.</summary>
        public object Value { get; private set; }

        /// <summary>The value as text.</summary>
        public string ValueString
        {
            get { return _toString != null ? _toString(Name, Value) : Convert.ToString(Value); }
        }
    }
}
