/*
 * Turns parsed settings sections into parameter objects keyed by parameter name.
 * GetAllSectionParameters walks the sections in order. For each serializable parameter,
 * LoadParameteterFromSetion picks a factory from the inherited FunsDictionary by the runtime type
 * of its Value and builds the parameter with the section name. It then calls ChangeInitialValue
 * and adds the result to the inherited Parameters dictionary. Both branches return that same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class ConvertSerislizableParameterToParameterClient : ConvertSerislizableParameterToParameter
    {
        public ConvertSerislizableParameterToParameterClient()
        {
        }

        public Dictionary<string, IParameter> GetAllSectionParameters(
            List<ISerializableParameterSection> sections)
        {
            // An empty list returns Parameters untouched. A null list throws from Any before any
            // section is read.
            if (sections.Any() == false)
            {
                return Parameters;
            }

            foreach (var section in sections)
            {
                LoadParameteterFromSetion(section);
            }

            return Parameters;
        }

        private void LoadParameteterFromSetion(ISerializableParameterSection section)
        {
            var section_name = section.Name;
            foreach (var serializable_parameter in section.Parameters)
            {
                var type = serializable_parameter.Value.GetType();
                // An unsupported value type throws here, while parameters from earlier entries
                // stay in Parameters.
                if (FunsDictionary.ContainsKey(type) == false)
                {
                    throw new Exception("load paramteter failed,unknown type:" + type.Name);
                }

                var parameter =
                    FunsDictionary[type].Invoke(serializable_parameter, section_name);
                parameter.ChangeInitialValue();
                // Keys are parameter names without the section name, so the same name in two
                // sections makes Add throw.
                Parameters.Add(serializable_parameter.Name, parameter);
            }
        }
    }
}
