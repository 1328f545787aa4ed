/*
 * Both static methods parse settings text with a new ParameterParse and copy the resulting
 * sections into a fresh list. Their bodies are identical, so they differ only in name and in what
 * their callers pass them.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class SerializableParameterStruct
    {
        public static List<ISerializableParameterSection> AnalysisUserCommonSettingInfo(string content)
        {
            return new ParameterParse().Parse(content).ToList();
        }
        public static List<ISerializableParameterSection> AnalysisSettingInfo(string content)
        {
            return new ParameterParse().Parse(content).ToList();
        }
    }
}
