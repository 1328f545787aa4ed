/*
 * Reads, writes and deletes the user's UserCommonSetting.conf in the plugin's Settings folder
 * under the application base directory. Read returns null when the file is absent, with no
 * embedded fallback, so callers must treat null as "no user settings". Write serializes the
 * sections and overwrites the whole file, and Delete removes it so the next Read returns null
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace DicomDisplayPlugin.Common.Utilities
{
    internal class UserCommonSettingFileHelper : IUserSettingHelper
    {
        private readonly string _userCommonSettingFilePath;

        public string SettingFileFolder { get; }

        public UserCommonSettingFileHelper()
        {
            var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Displayers/DisplayPlugin", @"DicomDisplayPlugin");
            SettingFileFolder = Path.Combine(dllPath, @"Settings");
            _userCommonSettingFilePath = Path.Combine(SettingFileFolder, @"UserCommonSetting.conf");
        }

        public ISetting Read()
        {
            if (!File.Exists(_userCommonSettingFilePath))
            {
                return null;
            }

            using (StreamReader reader = new StreamReader(_userCommonSettingFilePath))
            {
                List<ISerializableParameterSection> sections =
                    SerializableParameterStruct.AnalysisUserCommonSettingInfo(reader.ReadToEnd());
                return new SectionParameters
                {
                    Id = "UserCommonSetting.conf",
                    Sections = sections
                };
            }
        }

        public void Write(ISetting param)
        {
            // Any other ISetting implementation is silently ignored and nothing is written.
            if (!(param is SectionParameters sectionParameters)) { return; }

            if (!Directory.Exists(SettingFileFolder))
            {
                Directory.CreateDirectory(SettingFileFolder);
            }

            var formatSerializableParameter =
                new FormatSerializableParameter().WriteSectionsFormat(sectionParameters.Sections);
            // new UTF8Encoding().GetBytes writes the text as UTF-8 with no byte order mark.
            var bytes = new UTF8Encoding().GetBytes(formatSerializableParameter);
            // FileMode.Create truncates an existing file, so the previous contents are fully
            // replaced rather than merged.
            using (FileStream stream =
                new FileStream(_userCommonSettingFilePath, FileMode.Create, FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Delete()
        {
            if (File.Exists(_userCommonSettingFilePath))
            {
                File.Delete(_userCommonSettingFilePath);
            }
        }
    }
}
