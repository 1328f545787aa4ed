namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// How a cine plays.
    /// </summary>
    public enum VidCinePlayMode
    {
        /// <summary>Plays from the start again at the end.</summary>
        Loop,

        /// <summary>Pauses at the end.</summary>
        Pause,

        /// <summary>Goes on to the next page at the end.</summary>
        Continuous
    }
}
