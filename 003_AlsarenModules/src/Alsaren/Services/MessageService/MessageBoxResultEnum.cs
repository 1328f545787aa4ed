namespace Alsaren.Services.MessageService
{
    /// <summary>
    /// What the user answered a message box.
    /// </summary>
    public enum MessageBoxResultEnum
    {
        /// <summary>OK.</summary>
        Ok,

        /// <summary>Cancel.</summary>
        Cancel,

        /// <summary>Yes.</summary>
        Yes,

        /// <summary>No.</summary>
        No,
    }
}
