/*
 * Subclass windows open modally, because DoShow calls ShowDialog.
 */
namespace DicomDisplayPlugin
{
    public abstract class ModalWindow : DisplayPluginBaseWindow
    {
        protected override void DoShow()
        {
            this.ShowDialog();
        }
    }
}
