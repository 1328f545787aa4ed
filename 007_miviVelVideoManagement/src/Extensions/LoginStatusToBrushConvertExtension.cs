/*
 * Maps a login process status to a brush for XAML bindings. Success and logging in give green,
 * each error status gives red, the do-not-login-again status gives goldenrod, and null or anything
 * else gives black. One shared instance is built in the static constructor and handed out by
 * ProvideValue, so every markup use gets the same converter. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LoginStatusToBrushConvertExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Set by the static constructor, so ProvideValue's null check rebuilds it only if it is
        /// null.
        /// </summary>
        public static  LoginStatusToBrushConvertExtension Converter { get; private set; }

        static LoginStatusToBrushConvertExtension()
        {
            Converter = new LoginStatusToBrushConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LoginStatusToBrushConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                LoginPageViewModel.LoginProccessStatus enumValue = LoginPageViewModel.LoginProccessStatus.UnknownError;
                // The value is matched through ToString, so an enum value, its name as text or a
                // numeric string all parse. On failure TryParse overwrites enumValue with the
                // enum's zero value, so the UnknownError initializer does not survive a failed
                // parse.
                Enum.TryParse(value.ToString(), out enumValue);
                // Statuses not listed here fall out of the switch to the black brush at the end,
                // as does null input.
                switch (enumValue)
                {
                    case LoginPageViewModel.LoginProccessStatus.LoginSuccessful:
                    case LoginPageViewModel.LoginProccessStatus.LoggingIn:
                        // 绿色
                        return Brushes.Green;
                    case LoginPageViewModel.LoginProccessStatus.UnknownError:
                    case LoginPageViewModel.LoginProccessStatus.AccountNameIsIncorrect:
                    case LoginPageViewModel.LoginProccessStatus.PasswordIsIncorrect:
                    case LoginPageViewModel.LoginProccessStatus.InsufficientPermissions:
                    case LoginPageViewModel.LoginProccessStatus.IncorrectParameterFormat:
                    case LoginPageViewModel.LoginProccessStatus.ConnectionFailure:
                        // 红色
                        return Brushes.Red;
                    case LoginPageViewModel.LoginProccessStatus.DoNotLoginAgain:
                        // 橙色
                        return Brushes.Goldenrod;
                }
            }
            // 黑色
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
