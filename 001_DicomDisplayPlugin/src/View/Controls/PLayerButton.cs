/*
 * A Button that binds itself to its DataContext. If the context is an IViewModel, IsEnabled is
 * bound to its IsEnabled and Visibility to its IsVisible through a bool-to-visibility converter.
 * If the context is an ICommand, Command is bound to the context itself. Bindings are cleared and
 * rebuilt on each DataContext change while IsAutoBinding is true. Setting IsAutoBinding to false
 * unsubscribes and clears all three bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Alsaren.IUS.Common.Client.Interfaces;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace DicomDisplayPlugin.View.Controls
{
    public class PlayerButton : Button
    {
        /// <summary>
        /// Starts true to match the subscription the constructor makes.
        /// </summary>
        private bool _isAutoBinding = true;

        /// <summary>
        /// Passed as ConverterParameter when the Visibility binding is built. Changing it later has
        /// no effect until the next rebind.
        /// </summary>
        public Extensions.BoolToVisibilityEnums VisibilityConverterType
        {
            get => (Extensions.BoolToVisibilityEnums) GetValue(VisibilityConverterTypeProperty);
            set => SetValue(VisibilityConverterTypeProperty, value);
        }

        public static readonly DependencyProperty VisibilityConverterTypeProperty = DependencyProperty.Register("VisibilityConverterType", typeof(Extensions.BoolToVisibilityEnums),
            typeof(PlayerButton), new FrameworkPropertyMetadata(Extensions.BoolToVisibilityEnums.None));

        public bool IsAutoBinding
        {
            set
            {
                // Skipping an unchanged value prevents subscribing the same handler twice.
                if (_isAutoBinding != value)
                {
                    _isAutoBinding = value;
                    if (!_isAutoBinding)
                    {
                        DataContextChanged -= OnDataContextChanged;
                        ClearAutoBinidng();
                    }
                    else
                    {
                        DataContextChanged += OnDataContextChanged;
                        SetAutoBinding();
                    }
                }
            }
            get => _isAutoBinding;
        }

        public PlayerButton()
        {
            Cursor = System.Windows.Input.Cursors.Hand;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Old bindings are cleared first, so a new context that is neither IViewModel nor
            // ICommand leaves no bindings behind.
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }

            if (e.NewValue != null)
            {
                SetAutoBinding();
            }

        }

        private void ClearAutoBinidng()
        {
            BindingOperations.ClearBinding(this, IsEnabledProperty);
            BindingOperations.ClearBinding(this, VisibilityProperty);
            BindingOperations.ClearBinding(this, CommandProperty);
        }

        private void SetAutoBinding()
        {
            if (DataContext == null)
                return;
            // The two type checks are independent, so a context that is both an IViewModel and an
            // ICommand gets all three bindings.
            if (this.DataContext is IViewModel)
            {
                var binding = new System.Windows.Data.Binding("IsEnabled")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    Source = this.DataContext
                };
                this.SetBinding(IsEnabledProperty, binding);

                // The converter's parameter is the value of VisibilityConverterType at this
                // moment.
                binding = new System.Windows.Data.Binding("IsVisible")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    Source = this.DataContext,
                    Converter = Extensions.BoolToVisibilityConverterExtension.Converter,
                    ConverterParameter = VisibilityConverterType
                };
                this.SetBinding(VisibilityProperty, binding);

            }
            if (this.DataContext is System.Windows.Input.ICommand)
            {
                // An empty path with an explicit Source binds to the source object itself, the
                // command.
                var binding = new System.Windows.Data.Binding("")
                {
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    Source = this.DataContext
                };

                this.SetBinding(CommandProperty, binding);
            }
        }
    }
}
