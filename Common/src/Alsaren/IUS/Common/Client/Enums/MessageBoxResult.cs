namespace Alsaren.IUS.Common.Client.Enums
{
    /// <summary>
    /// The button a message box was closed with; the callers' two spellings name one value.
    /// </summary>
    public enum MessageBoxResult
    {
        /// <summary>Closed without a button.</summary>
        None,

        /// <summary>OK.</summary>
        Ok,

        /// <summary>Same as <see cref="Ok"/>.</summary>
        OK = Ok,

        /// <summary>Cancel.</summary>
        Cancel,

        /// <summary>Yes.</summary>
        Yes,

        /// <summary>No.</summary>
        No,
    }
}
