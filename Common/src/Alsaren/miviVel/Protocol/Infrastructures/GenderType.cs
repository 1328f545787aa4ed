namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// A patient's gender, or all genders in a filter.
    /// </summary>
    public enum GenderType
    {
        /// <summary>Any gender.</summary>
        All,
        /// <summary>Male.</summary>
        Male,
        /// <summary>Female.</summary>
        Female
    }
}
