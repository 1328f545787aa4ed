/*
 * Builds written sections from parameters, grouped by section name; enum-string and range kinds
 * get serializable shapes that carry their extra data, and other kinds carry a plain value.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.Setting.ConfigHelper
{
    /// <summary>
    /// Turns parameters into written sections, grouped by their section.
    /// </summary>
    public class ConvertParameterToSerislizableParameter
    {
        /// <summary>
        /// The sections of the parameters, in the order the sections first appear.
        /// </summary>
        public List<ISerializableParameterSection> ChangeToSectionParameters(List<IParameter> parameters)
        {
            var sections = new List<ISerializableParameterSection>();
            // GroupBy keeps the order in which keys first appear and the order within each group,
            // so sections A, B, A yield A with the first and third parameters, then B.
            foreach (var group in parameters.GroupBy(p => p.Section))
            {
                var section = new SerializableParameterSection { Name = group.Key };
                section.Parameters.AddRange(group.Select(p => (ISerializableParameter)new SerializableParameter { Name = p.Name, Value = ToValue(p) }));
                sections.Add(section);
            }
            return sections;
        }

        private static object ToValue(IParameter parameter)
        {
            switch (parameter)
            {
                case EnumStringParameter e:
                    // ToList copies the choices, so later changes to the parameter's Source do not
                    // reach the written value.
                    return new SerializableEnumString { Value = e.Value, Source = e.Source.ToList() };
                case RangeIntParameter r:
                    return new SerializableRange<int> { Value = r.Value, MinValue = r.MinValue, MaxValue = r.MaxValue };
                case RangeLongParameter r:
                    return new SerializableRange<long> { Value = r.Value, MinValue = r.MinValue, MaxValue = r.MaxValue };
                default:
                    // Other kinds hand over ObjectValue unchanged; the formatter accepts only
                    // bool, int, long and string among plain values.
                    return parameter.ObjectValue;
            }
        }
    }
}
