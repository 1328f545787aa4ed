namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A category of diagnosis terms.
    /// </summary>
    public class TermCategory
    {
        /// <summary>The category's name.</summary>
        public string Name { get; set; }
    }
}
