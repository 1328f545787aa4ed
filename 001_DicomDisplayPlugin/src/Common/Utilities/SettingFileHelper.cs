/*
 * Loads the plugin's Setting.conf from the Settings folder under the application base directory,
 * or from the copy embedded in the assembly when no such file exists. Either source is parsed into
 * sections by SerializableParameterStruct.AnalysisSettingInfo and returned with the same Id, so
 * callers cannot tell which one was used. The file is only read here, never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class SettingFileHelper : ISettingHelper
    {
        private readonly string _settingFilePath;

        public string SettingFileFolder { get; }

        public SettingFileHelper()
        {
            // The folder is built from the application base directory, not from where this
            // assembly was loaded.
            var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Displayers/DisplayPlugin",
                @"DicomDisplayPlugin");
            SettingFileFolder = Path.Combine(dllPath, @"Settings");
            _settingFilePath = Path.Combine(SettingFileFolder, @"Setting.conf");
        }

        public ISetting Read()
        {
            if (IsFileExist())
            {
                return GetSectionsFromFile();
            }

            return GetSectionsFromSettingResource();
        }

        private bool IsFileExist()
        {
            return File.Exists(_settingFilePath);
        }

        private ISetting GetSectionsFromSettingResource()
        {
            string resourceFilename = "Setting.conf";
            // The embedded name follows the manifest pattern "<assembly
            // name>.Setting.Setting.conf", which matches a Setting.conf placed in a Setting folder
            // of the project.
            string pathInAssembly = GetType().Assembly.GetName().Name + ".Setting." + resourceFilename;

            using (Stream stream = GetType().Assembly.GetManifestResourceStream(pathInAssembly))
            {
                // A missing resource is an error, since there is no further fallback after the
                // file.
                if (stream == null)
                    throw new InvalidDataException("Can't get resource stream from resource");

                using (StreamReader reader = new StreamReader(stream))
                {
                    List<ISerializableParameterSection> sections =
                        SerializableParameterStruct.AnalysisSettingInfo(reader.ReadToEnd());
                    return new SectionParameters
                    {
                        Id = "Setting.conf",
                        Sections = sections
                    };
                }
            }
        }

        private ISetting GetSectionsFromFile()
        {
            using (StreamReader reader = new StreamReader(_settingFilePath))
            {
                List<ISerializableParameterSection> sections =
                    SerializableParameterStruct.AnalysisSettingInfo(reader.ReadToEnd());
                return new SectionParameters
                {
                    Id = "Setting.conf",
                    Sections = sections
                };
            }
        }
    }
}
