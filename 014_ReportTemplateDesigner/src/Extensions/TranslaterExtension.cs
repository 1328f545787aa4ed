/*
 * Supplies a translated string to XAML once, when the markup is loaded, and it does not update
 * afterwards. If StringFormat is set, the format string is translated too and the translated key
 * is inserted into it.
 */
using System;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class TranslaterExtension : MarkupExtension
    {
        [ConstructorArgument("key")]
        public string Key { get; set; }

        public string StringFormat { get; set; }

        public TranslaterExtension(string key)
        {
            Key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string result = TranslateHelper.Translate(Key);

            if (string.IsNullOrEmpty(StringFormat) == false)
            {
                result = string.Format(TranslateHelper.Translate(StringFormat), result);
            }

            return result;
        }
    }
}
