namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The stored files of a carotid 3D scan.
    /// </summary>
    public class Carotid3DTokens
    {
        /// <summary>The surface file's token.</summary>
        public string SurfaceFileToken { get; set; }

        /// <summary>The model file's token.</summary>
        public string MdlFileToken { get; set; }
    }
}
