namespace Alsaren.miviVel.Common.Storage
{
    /// <summary>
    /// The object storage the program uploads to.
    /// </summary>
    public static class ObjectStorageInfo
    {
        /// <summary>The storage's nodes.</summary>
        public static NodeMapping NodeMapping { get; } = new NodeMapping();
    }
}
