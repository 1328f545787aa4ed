/*
 * Holds an identifier and a list of parsed settings sections as an ISetting. The sections are the
 * same type GetAllSectionParameters converts into parameters.
 */
using System.Collections.Generic;
using DicomDisplayPlugin.Common.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class SectionParameters : ISetting
    {
        public string Id { get; set; }
        public List<ISerializableParameterSection> Sections { get; set; }
    }
}
