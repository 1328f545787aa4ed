using System.Windows;

namespace TrainingPushApp {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Started through StartupUri and has no logic of its own.
        /// </summary>
        public MainWindow() {
            InitializeComponent();
        }
    }
}
