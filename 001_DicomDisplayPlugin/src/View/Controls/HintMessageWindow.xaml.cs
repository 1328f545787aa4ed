/*
 * Shows a translated hint message in a window centred on the primary screen, then collapses it two
 * seconds later. OnLoaded builds a keyframe animation once. Show(string) moves onto the window's
 * dispatcher, shows the window the first time, sets the message and restarts that animation. Each
 * size change re-centres the window, so a longer message stays centred.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.View.Controls
{
    /// <summary>
    /// HintMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HintMessageWindow : Window, IHintMessageIndicator
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(HintMessageWindow), new PropertyMetadata(string.Empty));
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        /// <summary>
        /// Built once in OnLoaded and reused for every message. Frames: Visible at 0 s, Collapsed
        /// at 2 s.
        /// </summary>
        private ObjectAnimationUsingKeyFrames _visibilityAnimation;
        /// <summary>
        /// Set after the first Window.Show. Later messages only toggle Visibility.
        /// </summary>
        private bool _showed;

        public HintMessageWindow()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
            this.SizeChanged += HintMessageWindowOnSizeChanged;

        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // init animation
            _visibilityAnimation = new ObjectAnimationUsingKeyFrames { Duration = new Duration(TimeSpan.FromSeconds(2.0)) };
            var startFrame = new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(TimeSpan.Zero));
            var endFrame = new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0)));
            _visibilityAnimation.KeyFrames.Add(startFrame);
            _visibilityAnimation.KeyFrames.Add(endFrame);

        }

        public void Show(string message)
        {
            // Invoke is synchronous, so a caller on another thread waits until the message is
            // applied.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (!_showed)
                {
                    this.Show();
                    _showed = true;
                }

                Message = TranslateHelper.Translate(message);
                this.Visibility = Visibility.Visible;
                // Starting a new animation on VisibilityProperty replaces any running one, so each
                // new message restarts the full two seconds.
                this.BeginAnimation(VisibilityProperty, _visibilityAnimation);
            }));
        }
        private void HintMessageWindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = SystemParameters.PrimaryScreenWidth;
            var height = SystemParameters.PrimaryScreenHeight;
            // Centre on the primary screen: with a 1920 px screen and a 400 px wide window, Left
            // becomes 760.
            this.Left = width / 2 - this.ActualWidth / 2;
            this.Top = height / 2 - this.ActualHeight / 2;
        }

    }
}
