namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The carotid data of exam data.
    /// </summary>
    public class CarotidInfo
    {
        /// <summary>The 3D files.</summary>
        public Carotid3DTokens Carotid3DTokens { get; set; } = new Carotid3DTokens();
    }
}
