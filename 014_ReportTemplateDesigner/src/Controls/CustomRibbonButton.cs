using Syncfusion.Windows.Tools.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// A ribbon button of the designer's toolbar whose selected state a click toggles.
    /// </summary>
    public class CustomRibbonButton : RibbonButton
    {
        /// <summary>
        /// Creates a toggling button.
        /// </summary>
        public CustomRibbonButton()
        {
            IsToggle = true;
        }
    }
}
