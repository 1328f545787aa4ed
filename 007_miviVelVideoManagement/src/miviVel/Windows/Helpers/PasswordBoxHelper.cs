/*
 * Gives PasswordBox a bindable attached Password property. PasswordBox.Password itself is not a
 * dependency property and cannot be a binding target. When Attach is true, each PasswordChanged
 * copies the box's text into the attached property. The private IsUpdating flag marks that copy,
 * so the change callback does not write the same value back into the box. In the other direction,
 * a new bound value is written into Password while the handler is detached, so that assignment
 * raises no PasswordChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace miviVel.Windows.Helpers;

/// <summary>
/// PasswordBox类的附加属性扩展类，解决双向绑定问题
/// </summary>
public static class PasswordBoxHelper
{
    /// <summary>
    /// Its change callback pushes values that come from the binding into the PasswordBox.
    /// </summary>
    public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(OnPasswordPropertyChanged));

    /// <summary>
    /// Defaults to false; turning it on or off subscribes or unsubscribes the PasswordChanged
    /// handler.
    /// </summary>
    public static readonly DependencyProperty AttachProperty =
        DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxHelper),
            new PropertyMetadata(false, Attach));

    /// <summary>
    /// True only while PasswordChanged is copying the box's text into the attached Password.
    /// </summary>
    private static readonly DependencyProperty IsUpdatingProperty =
        DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));

    public static void SetAttach(DependencyObject dp, bool value)
    {
        dp.SetValue(AttachProperty, value);
    }

    public static bool GetAttach(DependencyObject dp)
    {
        return (bool) dp.GetValue(AttachProperty);
    }

    public static string GetPassword(DependencyObject dp)
    {
        return (string) dp.GetValue(PasswordProperty);
    }


    public static void SetPassword(DependencyObject dp, string value)
    {
        dp.SetValue(PasswordProperty, value);
    }

    private static bool GetIsUpdating(DependencyObject dp)
    {
        return (bool) dp.GetValue(IsUpdatingProperty);
    }


    private static void SetIsUpdating(DependencyObject dp, bool value)
    {
        dp.SetValue(IsUpdatingProperty, value);
    }

    private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is PasswordBox passwordBox)
        {
            // Detaching first stops the assignment below from raising PasswordChanged and echoing
            // the value back. Removing before adding also keeps the handler subscribed only once.
            // It is re-added even when Attach was never set.
            passwordBox.PasswordChanged -= PasswordChanged;
            // During an update that comes from the box itself, the box already holds the value, so
            // it is left untouched.
            if (!GetIsUpdating(passwordBox))
                passwordBox.Password = (string) e.NewValue;
            passwordBox.PasswordChanged += PasswordChanged;
        }
    }

    private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not PasswordBox passwordBox)
            return;

        // The old value is checked before the new one, so going from true to false removes the
        // handler and going from false to true adds it once.
        if ((bool) e.OldValue)
            passwordBox.PasswordChanged -= PasswordChanged;

        if ((bool) e.NewValue)
            passwordBox.PasswordChanged += PasswordChanged;
    }

    private static void PasswordChanged(object sender, RoutedEventArgs e)
    {
        if (sender is PasswordBox passwordBox)
        {
            // Raising the flag around SetPassword makes the change callback skip writing the value
            // back into the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
