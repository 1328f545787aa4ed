using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Enums;

namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// A message box that returns the button the user chose.
    /// </summary>
    public interface IMessageBox
    {
        /// <summary>
        /// Shows the box until the user answers.
        /// </summary>
        MessageBoxResult Show();

        /// <summary>
        /// Shows the box without blocking the caller.
        /// </summary>
        Task<MessageBoxResult> ShowAsync();
    }
}
