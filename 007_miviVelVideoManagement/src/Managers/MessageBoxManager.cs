using System.Threading.Tasks;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Managers
{
    public enum MessageBoxButtonEnum
    {
        Ok,

        YesNo,

        OkCancel,
    }

    /// <summary>
    /// These values follow the Win32 dialog result codes (IDOK=1, IDCANCEL=2, IDYES=6, IDNO=7), so
    /// casts between the two line up.
    /// </summary>
    public enum MessageBoxResult
    {
        /// <summary>
        /// The value that indicates the button clicked is Ok.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The value that indicates the button clicked is Cancel.
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// The value that indicates the button clicked is Yes.
        /// </summary>
        Yes = 6,

        /// <summary>
        /// The value that indicates the button clicked is No.
        /// </summary>
        No = 7,
    };

    /// <summary>
    /// A dialog that can be shown either blocking or awaited; both return the button the user
    /// pressed.
    /// </summary>
    public interface IMessageBox
    {
        MessageBoxResult Show();

        Task<MessageBoxResult> ShowAsync();
    }
}
