using System;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Extensions
{
    /// <summary>
    /// Looks up the text once, when the XAML loads, so it does not follow a language change made
    /// later.
    /// </summary>
    [MarkupExtensionReturnType(typeof(String))]
    public class TranslaterExtension: MarkupExtension
    {
        [ConstructorArgument("key")]
        public string Key { get; set; }

        public string StringFormat { get; set; }

        /// <summary>
        /// The constructor initiates with specified key.
        /// </summary>
        /// <param name="key">The key string.</param>
        public TranslaterExtension(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// Provides the translated result for specified key.
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider as provided by the XAML.</param>
        /// <returns>Translated string for specified key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var result = TranslateHelper.Translate(this.Key);
            if (!string.IsNullOrEmpty(this.StringFormat))
            {
                // StringFormat is itself a translation key, and the translated key is passed in as
                // {0}.
                result = string.Format(TranslateHelper.Translate(this.StringFormat), result);
            }

            return result;
        }
    }
}
