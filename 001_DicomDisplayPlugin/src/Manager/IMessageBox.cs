/*
 * A message box shown either blocking or awaited, returning a WPF MessageBoxResult.
 */
using System.Threading.Tasks;
using System.Windows;

namespace DicomDisplayPlugin.Manager
{
    public interface IMessageBox
    {
        MessageBoxResult Show();
        Task<MessageBoxResult> ShowAsync();
    }
}
