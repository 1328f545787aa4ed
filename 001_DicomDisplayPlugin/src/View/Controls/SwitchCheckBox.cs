/*
 * A CheckBox that adds two Brush dependency properties, one for the switched-on background and one
 * for the switched-off background. Both default to null. Nothing in this class reads them; any
 * visual use comes from templates or styles that bind to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Storyboard = System.Windows.Media.Animation.Storyboard;

namespace DicomDisplayPlugin.View.Controls
{
    public class SwitchCheckBox : CheckBox
    {
        /// <summary>
        /// Registered as "SwitchOnBackground". It is null unless set.
        /// </summary>
        public static readonly DependencyProperty SwitchOnBackgroundProperty =
            DependencyProperty.Register("SwitchOnBackground", typeof(System.Windows.Media.Brush), typeof(SwitchCheckBox), new PropertyMetadata(null));

        public System.Windows.Media.Brush SwitchOnBackground
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(SwitchOnBackgroundProperty);
            }

            set
            {
                SetValue(SwitchOnBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Registered as "SwitchOffBackground". It is also null by default.
        /// </summary>
        public static readonly DependencyProperty SwitchOffBackgroundProperty =
            DependencyProperty.Register("SwitchOffBackground", typeof(System.Windows.Media.Brush), typeof(SwitchCheckBox), new PropertyMetadata(null));

        public System.Windows.Media.Brush SwitchOffBackground
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(SwitchOffBackgroundProperty);
            }

            set
            {
                SetValue(SwitchOffBackgroundProperty, value);
            }
        }
    }
}
