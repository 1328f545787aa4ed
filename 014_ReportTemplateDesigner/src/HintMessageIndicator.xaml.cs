/*
 * Shows a short translated hint in a window centered on the primary screen, which collapses after
 * two seconds. The first Show opens the window; later calls reuse it, replace the text and restart
 * the timed visibility animation. Show goes through the Dispatcher, so it can be called from any
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner
{
    public partial class HintMessageIndicator : IHintMessageIndicator
    {
        /// <summary>
        /// Built when the window is constructed and again in OnLoaded, so it is ready for the
        /// first Show.
        /// </summary>
        private ObjectAnimationUsingKeyFrames _visibilityAnimation;
        /// <summary>
        /// Records whether base.Show has run, so only the first Show opens the window.
        /// </summary>
        private bool _showed;

        public HintMessageIndicator()
        {
            InitializeComponent();
            OnLoaded(this, null);
        }

        public void Show(string message)
        {
            Dispatcher.Invoke(() =>
            {
                if (!_showed)
                {
                    base.Show();
                    _showed = true;
                }
                TxtMessage.Text = TranslateHelper.Translate(message);
                Visibility = Visibility.Visible;
                // Starting the animation again replaces any running one, so each message gets a
                // full two seconds.
                BeginAnimation(VisibilityProperty, _visibilityAnimation);
            });
        }

        private void HintMessageIndicator_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // Recentered on every size change. For example, a 1920x1080 screen and a 400x100
            // window give Left 760 and Top 490.
            Left = screenWidth / 2 - ActualWidth / 2;
            Top = screenHeight / 2 - ActualHeight / 2;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Visible at zero seconds and Collapsed at two seconds; the Collapsed value holds
            // after the animation ends.
            _visibilityAnimation = new ObjectAnimationUsingKeyFrames { Duration = new Duration(TimeSpan.FromSeconds(2)) };
            var visibleFrame = new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(TimeSpan.Zero));
            var collapsedFrame = new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2)));
            _visibilityAnimation.KeyFrames.Add(visibleFrame);
            _visibilityAnimation.KeyFrames.Add(collapsedFrame);
        }
    }
}
