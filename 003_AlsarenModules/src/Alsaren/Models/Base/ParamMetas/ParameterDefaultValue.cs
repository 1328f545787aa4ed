using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// A default value set at several priority levels; the highest level set wins.
    /// </summary>
    public class ParameterDefaultValue
    {
        private readonly SortedDictionary<ParameterMetaPriority, object> _values = new SortedDictionary<ParameterMetaPriority, object>();

        /// <summary>The value of the highest level set, or null.</summary>
        public object DefaultValue
        {
            get { return _values.Count == 0 ? null : _values.Last().Value; }
        }

        /// <summary>Sets the value of <paramref name="priority"/>.</summary>
        public void SetPriorityValue(ParameterMetaPriority priority, object value)
        {
            _values[priority] = value;
        }

        /// <summary>The value set at <paramref name="priority"/>, or null.</summary>
        public object GetPriorityValue(ParameterMetaPriority priority)
        {
            object value;
            return _values.TryGetValue(priority, out value) ? value : null;
        }
    }
}
