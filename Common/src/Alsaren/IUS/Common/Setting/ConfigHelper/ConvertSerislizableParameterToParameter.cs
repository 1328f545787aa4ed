/*
 * Holds one factory per written value type. Each factory rebuilds a typed parameter from a written
 * name/value pair plus the section name it was read under, which the written pair does not carry
 * itself. The seven keys are the value types ParameterParse produces: bool, int, long, string, the
 * enum-string shape and the int and long range shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.Setting.ConfigHelper
{
    /// <summary>
    /// Turns written parameters into parameters, by the type of their written value.
    /// </summary>
    public class ConvertSerislizableParameterToParameter
    {
        /// <summary>The parameters converted so far, by name.</summary>
        protected Dictionary<string, IParameter> Parameters { get; } = new Dictionary<string, IParameter>();

        /// <summary>The converter of each written value type: (written parameter, section) to parameter.</summary>
        protected Dictionary<Type, Func<ISerializableParameter, string, IParameter>> FunsDictionary { get; }

        /// <summary>
        /// Creates the converter with the seven parameter kinds.
        /// </summary>
        public ConvertSerislizableParameterToParameter()
        {
            // The plain casts unbox, so they succeed only when the value's type is exactly the
            // key's type; a boxed long cast to int throws InvalidCastException.
            FunsDictionary = new Dictionary<Type, Func<ISerializableParameter, string, IParameter>>
            {
                [typeof(bool)] = (p, s) => new BoolParameter { Name = p.Name, Section = s, Value = (bool)p.Value },
                [typeof(int)] = (p, s) => new IntParameter { Name = p.Name, Section = s, Value = (int)p.Value },
                [typeof(long)] = (p, s) => new LongParameter { Name = p.Name, Section = s, Value = (long)p.Value },
                [typeof(string)] = (p, s) => new StringParameter { Name = p.Name, Section = s, Value = (string)p.Value },
                [typeof(SerializableEnumString)] = (p, s) =>
                {
                    var value = (SerializableEnumString)p.Value;
                    // The choices are copied into a new list, so the parameter does not share the
                    // written one.
                    return new EnumStringParameter { Name = p.Name, Section = s, Value = value.Value, Source = value.Source.ToList() };
                },
                [typeof(SerializableRange<int>)] = (p, s) =>
                {
                    var value = (SerializableRange<int>)p.Value;
                    // The bounds are copied as read; nothing here checks that Value lies between
                    // MinValue and MaxValue.
                    return new RangeIntParameter { Name = p.Name, Section = s, Value = value.Value, MinValue = value.MinValue, MaxValue = value.MaxValue };
                },
                [typeof(SerializableRange<long>)] = (p, s) =>
                {
                    var value = (SerializableRange<long>)p.Value;
                    return new RangeLongParameter { Name = p.Name, Section = s, Value = value.Value, MinValue = value.MinValue, MaxValue = value.MaxValue };
                },
            };
        }
    }
}
