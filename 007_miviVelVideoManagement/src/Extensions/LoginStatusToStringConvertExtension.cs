/*
 * Turns a login status into a message to show. Values whose string form parses to StandBy or
 * LoginSuccessful, and null values, give an empty string. Every other value uses its own string
 * form as the translation key. XAML gets the shared instance from the static constructor.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using miviVel.Video.Management.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnTypeAttribute(typeof(IValueConverter))]
    public class LoginStatusToStringConvertExtension : MarkupExtension, IValueConverter
    {
        public static LoginStatusToStringConvertExtension Converter { get; private set; }

        static LoginStatusToStringConvertExtension()
        {
            Converter = new LoginStatusToStringConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LoginStatusToStringConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LoginPageViewModel.LoginProccessStatus loginStatus = LoginPageViewModel.LoginProccessStatus.UnknownError;
                // The parsed enum only chooses between blank and shown. The translation key is
                // always value.ToString(), so a status named X shows Translate("X").
                Enum.TryParse<LoginPageViewModel.LoginProccessStatus>(value.ToString(), out loginStatus);
                switch (loginStatus)
                {
                    case LoginPageViewModel.LoginProccessStatus.StandBy:
                    case LoginPageViewModel.LoginProccessStatus.LoginSuccessful:
                        break;
                    default:
                        return TranslateHelper.Translate(value.ToString());
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
