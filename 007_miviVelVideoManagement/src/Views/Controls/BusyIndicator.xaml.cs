/*
 * Shows a progress animation while IsActive is true and collapses itself otherwise. The IsActive
 * change callback hands the new value to Update, which queues the visibility switch and the start
 * or stop of the ProgressAnimation storyboard on the dispatcher. CircleDiameter and Text are only
 * stored here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// 指示器
    /// </summary>
    public partial class BusyIndicator
    {
        /// <summary>
        /// The default diameter is 120.
        /// </summary>
        public static readonly DependencyProperty CircleDiameterProperty = DependencyProperty.Register("CircleDiameter", typeof(int), typeof(BusyIndicator), new PropertyMetadata(120));
        /// <summary>
        /// 圆形直径
        /// </summary>
        public int CircleDiameter
        {
            get { return (int)GetValue(CircleDiameterProperty); }
            set { SetValue(CircleDiameterProperty, value); }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(BusyIndicator), new PropertyMetadata());
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private readonly Storyboard _sb;

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnActiveChanged));

        /// <summary>
        /// 是否激活状态
        /// </summary>
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public BusyIndicator()
        {
            InitializeComponent();
            // The storyboard is looked up after InitializeComponent so that resources declared in
            // the XAML are already loaded; the control starts collapsed until IsActive becomes
            // true.
            _sb = FindResource("ProgressAnimation") as Storyboard;
            Visibility = Visibility.Collapsed;
        }


        private static void OnActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BusyIndicator indicator)
            {
                indicator.Update((bool)e.NewValue);
            }
        }

        private void Update(bool isActive) 
        {           
            // BeginInvoke queues the work instead of running it inline, so visibility and the
            // storyboard change once the dispatcher reaches it; Begin plays the storyboard from
            // its start each time the indicator turns on.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                if (isActive)
                {
                    Visibility = Visibility.Visible;
                    _sb.Begin();
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                    _sb.Stop();
                }
            }));
        }
    }
}
