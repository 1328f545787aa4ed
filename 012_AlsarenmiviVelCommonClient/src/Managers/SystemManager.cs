/*
 * Holds the client's settings as parameters keyed by name, in one concurrent dictionary that every
 * method shares. The constructor loads the setting text first, then the user setting file when it
 * exists, so user entries replace base entries that have the same name. Readers get a parameter
 * object or its value converted to the requested type. SaveUserSetting writes back only changed
 * parameters and those in the "UserCommonSetting" section. DoCmd runs a shell command and returns
 * its output.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigHelper;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The client's settings: parameters by name, read from setting text and written back (the
    /// user's own parameters) to the user setting file.
    /// </summary>
    public class SystemManager : ISystemManager
    {
        /// <summary>
        /// Keyed by parameter name, so a later load or add under the same name replaces the earlier
        /// entry instead of adding a second one.
        /// </summary>
        private readonly ConcurrentDictionary<string, IParameter> _parameters = new ConcurrentDictionary<string, IParameter>();
        /// <summary>
        /// A null value turns SaveUserSetting into a no-op and skips the user file at construction.
        /// </summary>
        private readonly string _userSettingFile;

        /// <summary>
        /// Creates the settings from setting text (see <see cref="ParameterParse"/>), with the
        /// user's own parameters kept in <paramref name="userSettingFile"/> (read when it exists).
        /// </summary>
        public SystemManager(string settingText, string userSettingFile = null)
        {
            _userSettingFile = userSettingFile;
            Load(settingText);
            if (userSettingFile != null && System.IO.File.Exists(userSettingFile))
            {
                Load(System.IO.File.ReadAllText(userSettingFile));
            }
        }

        private void Load(string settingText)
        {
            var converter = new SectionConverter();
            // SectionConverter yields parameters lazily, so each one is converted only as this
            // loop pulls it.
            foreach (var parameter in converter.Convert(new ParameterParse().Parse(settingText)))
            {
                parameter.ChangeInitialValue();
                // Indexer assignment: a duplicate name overwrites the earlier one. This is how the
                // user file loaded second wins over the base text.
                _parameters[parameter.Name] = parameter;
            }
        }

        /// <inheritdoc />
        public T GetParameter<T>(string name) where T : class, IParameter
        {
            // A name that is missing, or stored under a different parameter type, gives null. The
            // `as` cast never throws.
            return _parameters.TryGetValue(name, out var parameter) ? parameter as T : null;
        }

        /// <inheritdoc />
        public T GetValue<T>(string name, T defaultValue = default(T))
        {
            if (_parameters.TryGetValue(name, out var parameter) && parameter.ObjectValue != null)
            {
                // Converts the stored value to T. For example, a stored "5" read as int gives 5. A
                // value that cannot be converted throws instead of falling back to defaultValue.
                return (T)Convert.ChangeType(parameter.ObjectValue, typeof(T));
            }
            // Reached for an unknown name or a null value.
            return defaultValue;
        }

        /// <inheritdoc />
        public void AddServerItemParameter(IParameter parameter)
        {
            if (string.IsNullOrEmpty(parameter.Section))
            {
                parameter.Section = "UserCommonSetting";
            }
            _parameters[parameter.Name] = parameter;
        }

        /// <inheritdoc />
        public void SaveUserSetting()
        {
            if (_userSettingFile == null)
            {
                return;
            }
            var changed = _parameters.Values.Where(p => p.IsChanged || p.Section == "UserCommonSetting").ToList();
            var sections = new ConvertParameterToSerislizableParameter().ChangeToSectionParameters(changed);
            // Replaces the whole user file with just the selected parameters.
            System.IO.File.WriteAllText(_userSettingFile, new FormatSerializableParameter().WriteSectionsFormat(sections));
        }

        /// <inheritdoc />
        public string DoCmd(string command)
        {
            var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // On Windows the command goes to cmd /c as given. Elsewhere it is wrapped in double
            // quotes for sh -c, with inner double quotes escaped as \".
            var start = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + (windows ? command : "\"" + command.Replace("\"", "\\\"") + "\""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting. Waiting first could block for good
                // once the redirected output pipe fills.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Converts parsed sections into parameters.
        /// </summary>
        private class SectionConverter : ConvertSerislizableParameterToParameter
        {
            public System.Collections.Generic.IEnumerable<IParameter> Convert(System.Collections.Generic.IEnumerable<Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface.ISerializableParameterSection> sections)
            {
                foreach (var section in sections)
                {
                    foreach (var parameter in section.Parameters)
                    {
                        // The converter is chosen by the runtime type of the parameter's value and
                        // receives the section name as well.
                        yield return FunsDictionary[parameter.Value.GetType()](parameter, section.Name);
                    }
                }
            }
        }
    }
}
