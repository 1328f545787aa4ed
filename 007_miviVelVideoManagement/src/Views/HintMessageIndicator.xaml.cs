using System.Windows;
using System.Windows.Media.Animation;
using miviVel.Video.Management.Managers;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// HintMessageIndicator.xaml 的交互逻辑
    /// </summary>
    public partial class HintMessageIndicator : Window, IHintMessageIndicator
    {
        private ObjectAnimationUsingKeyFrames _visibilityAnimation;
        private bool _showed = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="HintMessageIndicator" /> class.
        /// </summary>
        public HintMessageIndicator()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="routedEventArgs">The routed event arguments.</param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The animation is built on load, or by the first Show call if that comes before
            // Loaded.
            _visibilityAnimation = new ObjectAnimationUsingKeyFrames
            {
                Duration = new Duration(System.TimeSpan.FromSeconds(2))
            };

            // The hint is visible from time zero and collapses at 2 seconds. Calling Show again
            // restarts the 2 seconds with the new text.
            var visibilityFrames = new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(System.TimeSpan.Zero));

            var frameSecondsAt0 = new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(2.0)));

            _visibilityAnimation.KeyFrames.Add(visibilityFrames);
            _visibilityAnimation.KeyFrames.Add(frameSecondsAt0);
        }

        /// <summary>
        /// show message
        /// </summary>
        /// <param name="message"></param>
        public void Show(string message)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The window is shown only once. Later messages reuse it by toggling Visibility
                // through the animation.
                if (!_showed)
                {
                    this.Show();
                    _showed = true;
                }
                TxtMessage.Text = TranslateHelper.Translate(message);
                this.Visibility = Visibility.Visible;
                if (this._visibilityAnimation == null)
                {
                    OnLoaded(this, null);
                }
                this.BeginAnimation(VisibilityProperty, this._visibilityAnimation);
                return;
            }));
        }

        /// <summary>
        /// Hints the message indicator on size changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs" /> instance containing the event data.</param>
        private void HintMessageIndicator_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // Centres the window on the primary screen every time its size changes. For example, a
            // 1920-wide screen and a 300-wide hint give a Left of 810.
            this.Left = screenWidth / 2 - this.ActualWidth / 2;
            this.Top = screenHeight / 2 - this.ActualHeight / 2;
        }
    }
}
