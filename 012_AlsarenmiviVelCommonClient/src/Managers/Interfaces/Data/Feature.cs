namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A feature (permission) an account has, by name.
    /// </summary>
    public class Feature
    {
        /// <summary>The feature's name, e.g. "QualityControl".</summary>
        public string Name { get; set; }
    }
}
