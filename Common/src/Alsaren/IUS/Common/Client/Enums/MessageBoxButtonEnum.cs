namespace Alsaren.IUS.Common.Client.Enums
{
    /// <summary>
    /// The buttons a message box shows; the callers' two spellings name one value.
    /// </summary>
    public enum MessageBoxButtonEnum
    {
        /// <summary>An OK button.</summary>
        Ok,

        /// <summary>Same as <see cref="Ok"/>.</summary>
        OK = Ok,

        /// <summary>Same as <see cref="Ok"/>.</summary>
        OkOnly = Ok,

        /// <summary>Yes and No buttons.</summary>
        YesNo,

        /// <summary>Same as <see cref="YesNo"/>.</summary>
        MessageBoxButton_YesNo = YesNo,

        /// <summary>OK and Cancel buttons.</summary>
        OkCancel,

        /// <summary>Same as <see cref="OkCancel"/>.</summary>
        OKCancel = OkCancel,
    }
}
