/*
 * Turns a boolean-like binding value, or several of them combined with AND, into a Visibility for
 * WPF bindings, and can be used directly as a XAML markup extension. Both Convert paths reduce
 * their input through ToBool and then apply the same BoolToVisibilityEnums parameter handling: an
 * optional inversion, and a choice between Collapsed and Hidden for the false case. ProvideValue
 * hands out a shared instance rather than the object XAML created, and the multi-value ConvertBack
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DicomDisplayPlugin.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToVisibilityConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached instance, so markup parsed on different UI
        /// threads never shares one converter object; the lazy getter creates it on first use per
        /// thread.
        /// </summary>
        [ThreadStatic]
        private static BoolToVisibilityConverterExtension _converter;

        public static BoolToVisibilityConverterExtension Converter
        {
            get { return _converter ?? (_converter = new BoolToVisibilityConverterExtension()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolValue = ToBool(value);
            bool isRevert;
            Visibility invisible;
            TryParseParameter(parameter, out invisible, out isRevert);
            if (isRevert)
            {
                boolValue = !boolValue;
            }

            return boolValue ? Visibility.Visible : invisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps Visible to true and Hidden or Collapsed to false, ignoring any Revert flag
            // passed as the parameter.
            return ((Visibility) value) == Visibility.Visible;
        }

        /// <summary>
        /// All values must read as true for Visible, and the first false stops the scan. A null or
        /// empty array counts as false before Revert is applied, so with Revert set an empty input
        /// yields Visible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolVal = false;
            if (values != null && values.Length > 0)
            {
                bool hasFalse = false;
                foreach (var value in values)
                {
                    if (!ToBool(value))
                    {
                        hasFalse = true;
                        break;
                    }
                }
                boolVal = !hasFalse;
            }

            bool isRevert;
            Visibility invisible;
            TryParseParameter(parameter, out invisible, out isRevert);
            if (isRevert)
            {
                boolVal = !boolVal;
            }

            return boolVal ? Visibility.Visible : invisible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A Visibility counts as true only when it is Visible; any other non-null value goes
        /// through ToString and bool.TryParse, so the bool true or the string "True" give true,
        /// while "yes", 1 or null give false.
        /// </summary>
        private bool ToBool(object value)
        {
            bool boolValue = false;

            if (value != null)
            {
                if (value is Visibility)
                {
                    boolValue = ((Visibility) value) == Visibility.Visible;
                }
                else
                {
                    string valueStr = value.ToString();
                    if (string.IsNullOrEmpty(valueStr) || !(bool.TryParse(valueStr, out boolValue)))
                    {
                        boolValue = false;
                    }
                }
            }

            return boolValue;
        }

        /// <summary>
        /// Defaults to no inversion and Collapsed, and any parameter that is not a
        /// BoolToVisibilityEnums, such as a plain string written in XAML, keeps those defaults. The
        /// flags combine, so Revert | InvisibleHidden turns true into Hidden and false into
        /// Visible.
        /// </summary>
        private void TryParseParameter(object parameter, out Visibility invisible, out bool isRevert)
        {
            isRevert = false;
            invisible = Visibility.Collapsed;
            if (parameter is BoolToVisibilityEnums)
            {
                var flags = (BoolToVisibilityEnums) parameter;
                if ((flags & BoolToVisibilityEnums.Revert) != 0)
                {
                    isRevert = true;
                }

                if ((flags & BoolToVisibilityEnums.InvisibleHidden) != 0)
                {
                    invisible = Visibility.Hidden;
                }
            }
        }
    }
}
