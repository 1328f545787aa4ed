namespace DicomDisplayPlugin.View.DicomDisplayer.Measure.Settings
{
    /// <summary>
    /// OptionSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class OptionSettingControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OptionSettingControl()
        {
            // All behaviour of this control is defined in its XAML.
            InitializeComponent();
        }
    }
}
