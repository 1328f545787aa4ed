/*
 * Reads the product's INI settings once and caches them as a case-insensitive map of sections to
 * key/value maps. Load parses the file on first use through ParameterMetaLoader, and every lookup
 * reads that cache. Setting SettingsFile drops the cache, so the next lookup rereads. GetValue
 * converts the text to the asked type and falls back to the caller's default on any failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The product's settings: an INI file (<c>[section]</c> lines, then <c>key=value</c> lines),
    /// by default <c>..\etc\AppSettings.ini</c> beside the program. A missing file, section or key
    /// gives the caller's default.
    /// </summary>
    public static class ResourceManager
    {
        private static Dictionary<string, Dictionary<string, string>> _sections;
        private static string _settingsFile;

        /// <summary>The settings file; setting it reloads the settings.</summary>
        public static string SettingsFile
        {
            // Without an explicit file, the path is rebuilt from ServiceManager.RootPath on each
            // read, so changing RootPath moves it until a file is set.
            get { return _settingsFile ?? Path.Combine(ServiceManager.RootPath, "..", "etc", "AppSettings.ini"); }
            set
            {
                _settingsFile = value;
                _sections = null;
            }
        }

        /// <summary>The text under <paramref name="section"/>/<paramref name="key"/>, or <paramref name="defaultValue"/>.</summary>
        public static string AppSettings(string section, string key, string defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            // Both lookups ignore case, so Display/Gain and display/gain find the same value.
            return Load().TryGetValue(section, out values) && values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>Every key and value of <paramref name="section"/> (empty when absent).</summary>
        public static IDictionary<string, string> AppSetting(string section)
        {
            Dictionary<string, string> values;
            // A copy with the same case-insensitive comparer, so a caller changing it leaves the
            // cache as it was.
            return Load().TryGetValue(section, out values) ? new Dictionary<string, string>(values, values.Comparer) : new Dictionary<string, string>();
        }

        /// <summary>The value under <paramref name="section"/>/<paramref name="key"/> as <typeparamref name="T"/>, or <paramref name="defaultValue"/>.</summary>
        public static T GetValue<T>(string section, string key, T defaultValue)
        {
            var text = AppSettings(section, key, null);
            if (text == null)
            {
                return defaultValue;
            }
            try
            {
                // The bool converter rejects 0 and 1, so exactly those texts are mapped here; a
                // padded " 1" goes to the converter and gives the default.
                if (typeof(T) == typeof(bool) && (text == "0" || text == "1"))
                {
                    return (T)(object)(text == "1");
                }
                // Invariant culture makes 1.5 read the same on any machine; unparsable text throws
                // and the catch returns the default.
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, text.Trim());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Load()
        {
            var sections = _sections;
            if (sections != null)
            {
                return sections;
            }
            sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(SettingsFile))
            {
                using (var stream = File.OpenRead(SettingsFile))
                {
                    foreach (var section in new ParameterMetaLoader().LoadParamMetas(stream))
                    {
                        Dictionary<string, string> values;
                        // A section repeated in the file merges into the first one; a repeated key
                        // keeps its last value.
                        if (!sections.TryGetValue(section.Name, out values))
                        {
                            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            sections.Add(section.Name, values);
                        }
                        foreach (var meta in section.Params)
                        {
                            values[meta.Name] = meta.RawValue;
                        }
                    }
                }
            }
            // Even an empty result from a missing file is cached, so a file that appears later is
            // read only after SettingsFile is set again.
            _sections = sections;
            return sections;
        }
    }
}
