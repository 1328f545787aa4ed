namespace Alsaren.IUS.Common
{
    /// <summary>
    /// Settings the program sets once at start.
    /// </summary>
    public static class CommonParameters
    {
        /// <summary>The folder the program keeps its data in.</summary>
        public static string DataFolder { get; set; }
    }
}
