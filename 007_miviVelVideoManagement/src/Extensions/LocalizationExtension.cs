/*
 * Supplies translated text to XAML in one of two ways. Without a Path, ProvideValue translates the
 * fixed key Name once at load time. With a Path, it builds a one-way binding whose converter is
 * the shared static instance, so Convert translates each new value as it arrives. Convert also
 * accepts string parameters that either blank out one given value or wrap the translation in a
 * translated format string. SetLocalizationBinding builds the same kind of binding in code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using miviVel.Video.Management.Helpers;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Extensions
{
    public class LocalizationExtension : MarkupExtension, IValueConverter
    {
        public static LocalizationExtension Converter { get; private set; }

        private bool _ignoreWhiteSpace = true;

        private DependencyObject _uiElement;

        private DependencyProperty _targetProperty;

        /// <summary>
        /// Parameter prefix; the rest of the parameter is the value to turn into an empty string.
        /// </summary>
        private static string Ignore = "Ignore:";

        /// <summary>
        /// Parameter prefix; the rest of the parameter is a translation key whose text is used as a
        /// format with the translated value as {0}.
        /// </summary>
        private static string StringFormat = "StringFormat:";

        public string Name { get; set; }

        public string Path { get; set; }

        public string ElementName { get; set; }

        public object Source { get; set; }

        public bool TemplateBinding { get; set; }

        public bool SelfBinding { get; set; }

        /// <summary>
        /// 是否忽略空白符
        /// 默认:True
        /// </summary>
        public bool IgnoreWhiteSpace
        {
            get { return _ignoreWhiteSpace; }
            set { _ignoreWhiteSpace = value; }
        }

        static LocalizationExtension()
        {
            Converter = new LocalizationExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            _uiElement = provider.TargetObject as DependencyObject;

            // Without a dependency object and property to target, the extension returns itself
            // instead of a value.
            if (_uiElement == null)
                return this;

            _targetProperty = provider.TargetProperty as DependencyProperty;

            if (_targetProperty == null)
                return this;

            // The Name path returns a plain string, so it will not follow a later language change.
            if (string.IsNullOrEmpty(Path))
                return TranslateHelper.Translate(Name);
            else
            {
                // This binding sets no ConverterParameter, so the Ignore and StringFormat handling
                // in Convert only applies when the converter is used directly with a parameter.
                var binding = new Binding { Path = new PropertyPath(Path), Mode = BindingMode.OneWay, Converter = Converter };
                if (Source != null)
                    binding.Source = Source;
                if (TemplateBinding)
                    binding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
                // SelfBinding is assigned after TemplateBinding, so it wins when both are true.
                if (SelfBinding)
                    binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                if (!string.IsNullOrEmpty(ElementName))
                    binding.ElementName = ElementName;
                return binding.ProvideValue(serviceProvider);
            }
        }

        /// <summary>
        /// 详细绑定本地化，可代替该类本身
        /// </summary>
        /// <param name="targetElement">FrameworkElement对象</param>
        /// <param name="targetProperty">DependencyProperty属性</param>
        public void SetLocalizationBinding(FrameworkElement targetElement, DependencyProperty targetProperty)
        {
            // Source is the DataContext at the moment of the call, so a later DataContext change
            // is not followed.
            var binding = new Binding { Path = new PropertyPath(Path), Mode = BindingMode.OneWay, Source = targetElement.DataContext, Converter = Converter };
            targetElement.SetBinding(targetProperty, binding);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value formats to "", which skips the parameter handling and goes straight to
            // translating an empty key.
            var result = string.Format(culture, "{0}", value);

            if (parameter is string para && !string.IsNullOrEmpty(result))
            {
                if (para.StartsWith(Ignore))
                {
                    var ignoString = para.Remove(0, Ignore.Length);
                    // For example, value "None" with parameter "Ignore:None" gives an empty
                    // string; any other value is translated as usual.
                    if (!string.IsNullOrEmpty(ignoString) && string.Equals(result, ignoString))
                        return string.Empty;
                }
                else if (para.StartsWith(StringFormat))
                {
                    var stringFormat = para.Remove(0, StringFormat.Length);
                    if (!string.IsNullOrEmpty(stringFormat))
                    {
                        try
                        {
                            // For example, parameter "StringFormat:Key" with value "Ok" formats
                            // Translate("Key") with Translate("Ok") as {0}. A bad format is logged
                            // and the value is then translated on its own.
                            return string.Format(TranslateHelper.Translate(stringFormat), TranslateHelper.Translate(result));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Invalid string format:{stringFormat} ex:{ex}");
                        }
                    }
                }
            }
            return TranslateHelper.Translate(result);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back applies the same translation rather than reversing it.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
