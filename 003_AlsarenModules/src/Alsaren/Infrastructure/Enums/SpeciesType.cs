namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// The species an exam and its tables are for.
    /// </summary>
    public enum SpeciesType
    {
        /// <summary>Human</summary>
        Human,
    }
}
