namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// The quality of the frames downloaded.
    /// </summary>
    public enum VidImageQuality
    {
        /// <summary>Original frames.</summary>
        High,

        /// <summary>Compressed frames.</summary>
        Low
    }
}
