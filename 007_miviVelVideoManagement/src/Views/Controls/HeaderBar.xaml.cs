/*
 * Shows the current local time in TimeTextBlock, refreshed every second by a DispatcherTimer that
 * runs from construction until Close stops it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace miviVel.Video.Management.Views.Controls
{
    public partial class HeaderBar
    {
        private readonly DispatcherTimer _timer;

        public HeaderBar()
        {
            InitializeComponent();

            _timer = new DispatcherTimer();
            _timer.Tick += UpdateCurrentTime;
            // The first refresh comes one second after construction.
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Start();
        }

        private void UpdateCurrentTime(object sender, EventArgs e)
        {
            DateTime time = DateTime.Now;
            TimeTextBlock.Text = time.ToString("yyyy-MM-dd HH:mm:ss") ?? "";
        }

        public void Close()
        {
            _timer.Stop();
        }
    }
}
