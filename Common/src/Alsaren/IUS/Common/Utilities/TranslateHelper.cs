using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Translates text keys into the current language from the language resources (flat JSON
    /// objects of key to text) that the program registers at start.
    /// </summary>
    public static class TranslateHelper
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> _resources =
            new ConcurrentDictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The languages the parts ship resources for.
        /// </summary>
        public static IReadOnlyList<string> SupportedLanguages { get; } = new[] { "English", "Chinese" };

        /// <summary>
        /// The language <see cref="Translate(string)"/> uses.
        /// </summary>
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>
        /// Registers (or replaces) the texts of a language from its JSON resource.
        /// </summary>
        public static void AddLanguageResource(string language, string json)
        {
            _resources[language] = JsonConvert.DeserializeObject<Dictionary<string, string>>(json)
                ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// The text of the key in the current language; the key itself when it has none.
        /// </summary>
        public static string Translate(this string key)
        {
            if (key != null && CurrentLanguage != null
                && _resources.TryGetValue(CurrentLanguage, out var texts)
                && texts.TryGetValue(key, out var text))
            {
                return text;
            }
            return key;
        }
    }
}
