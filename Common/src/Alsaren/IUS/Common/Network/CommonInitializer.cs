namespace Alsaren.IUS.Common.Network
{
    /// <summary>
    /// Sets up the platform's network side before any leaf is used.
    /// </summary>
    public static class CommonInitializer
    {
        /// <summary>
        /// The data folder given to <see cref="Initialize"/>.
        /// </summary>
        public static string DataRoot { get; private set; }

        /// <summary>
        /// Records the program's data folder.
        /// </summary>
        public static void Initialize(string dataRoot)
        {
            DataRoot = dataRoot;
        }
    }
}
