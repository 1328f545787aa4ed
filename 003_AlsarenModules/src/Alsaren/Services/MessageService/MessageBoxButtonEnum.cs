namespace Alsaren.Services.MessageService
{
    /// <summary>
    /// Button sets of a message box.
    /// </summary>
    public enum MessageBoxButtonEnum
    {
        /// <summary>An OK button.</summary>
        Ok,

        /// <summary>OK and Cancel.</summary>
        OkCancel,

        /// <summary>Yes and No.</summary>
        YesNo,
    }
}
