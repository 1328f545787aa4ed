using System.Collections.Generic;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// Looks up the display text of a resource key in the current language. The program loads its
    /// language table with <see cref="Load"/>; a key without an entry shows as itself.
    /// </summary>
    public static class TranslateHelper
    {
        private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>Adds or replaces entries of the language table.</summary>
        public static void Load(IDictionary<string, string> texts)
        {
            lock (_texts)
            {
                foreach (var pair in texts)
                {
                    _texts[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// The text of <paramref name="key"/>. With <paramref name="keepKeyIfMissing"/> false a key
        /// without an entry gives an empty string; <paramref name="upperFirst"/> capitalises the
        /// first letter.
        /// </summary>
        public static string Translate(string key, bool keepKeyIfMissing = true, bool upperFirst = false)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            string text;
            lock (_texts)
            {
                if (!_texts.TryGetValue(key, out text))
                {
                    text = keepKeyIfMissing ? key : string.Empty;
                }
            }
            return upperFirst && text.Length > 0 ? char.ToUpperInvariant(text[0]) + text.Substring(1) : text;
        }
    }
}
