/*
 * Turns one bound value, or every value of a multi-binding, into a WPF Visibility, and works both
 * as a XAML markup extension and as a binding converter. Each Convert first reduces its input to a
 * bool through ToBool. TryParseParameter then reads the converter parameter to decide whether to
 * invert that bool and whether false shows as Hidden instead of Collapsed. ProvideValue hands XAML
 * a shared instance that is created per thread rather than a new object for each use.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class BoolToVisibilityConverterExtension : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own lazily created instance; a field initializer
        /// would run on only one thread, so creation lives in the Converter getter.
        /// </summary>
        [ThreadStatic]
        static BoolToVisibilityConverterExtension
          _converter;

        public static BoolToVisibilityConverterExtension Converter
        {
            get { return _converter ?? (_converter = new BoolToVisibilityConverterExtension()); }
        }

        public BoolToVisibilityConverterExtension()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inversion is applied after ToBool, so "True" with a Revert parameter gives false and
            // then Collapsed or Hidden.
            bool result = ToBool(value);

            bool isRevert;
            Visibility invisible;
            TryParseParameter(parameter, out invisible, out isRevert);
            if (isRevert)
                result = !result;

            return result ? Visibility.Visible : invisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false, and a
            // non-Visibility value makes the cast throw.
            return (Visibility)value == System.Windows.Visibility.Visible;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or empty values array leaves result false, so the target is hidden unless
            // Revert is set.
            bool result = false;

            if (values != null && values.Length > 0)
            {
                bool hasFalse = false;
                // This is a logical AND that stops at the first false item; for example true,
                // "True", Visible gives Visible.
                foreach (object item in values)
                {
                    if (!ToBool(item))
                    {
                        hasFalse = true;
                        break;
                    }
                }
                result = !hasFalse;
            }

            bool isRevert;
            Visibility invisible;
            TryParseParameter(parameter, out invisible, out isRevert);
            if (isRevert)
                result = !result;

            return result ? Visibility.Visible : invisible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A Visibility counts as true only when Visible; any other value goes through its string
        /// form and bool.TryParse, so "true" or "False" work, while "1", "yes" or null give false.
        /// </summary>
        private bool ToBool(object value)
        {
            bool result = false;
            if (value != null)
            {
                if (value is Visibility)
                    result = (Visibility)value == System.Windows.Visibility.Visible;
                else
                {
                    string valueString = value.ToString();
                    if (string.IsNullOrEmpty(valueString) || !bool.TryParse(valueString, out result))
                        result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Defaults are no inversion and Collapsed. Any parameter that is not a
        /// BoolToVisibilityEnums value, such as a plain string from XAML, keeps these defaults.
        /// </summary>
        private void TryParseParameter(object parameter, out Visibility invisible, out bool isRevert)
        {
            isRevert = false;
            invisible = System.Windows.Visibility.Collapsed;

            // The two bits are tested separately, so Revert and InvisibleHidden can be combined in
            // one parameter.
            if (parameter is BoolToVisibilityEnums)
            {
                BoolToVisibilityEnums param = (BoolToVisibilityEnums)parameter;
                if ((param & BoolToVisibilityEnums.Revert) != 0)
                    isRevert = true;

                if ((param & BoolToVisibilityEnums.InvisibleHidden) != 0)
                    invisible = System.Windows.Visibility.Hidden;
            }
        }
    }
}
