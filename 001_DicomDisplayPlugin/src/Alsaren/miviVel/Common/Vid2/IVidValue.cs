namespace Alsaren.miviVel.Common.Vid2
{
    /// <summary>
    /// The value of a tag.
    /// </summary>
    public interface IVidValue
    {
        /// <summary>
        /// The value.
        /// </summary>
        object GetValue();
    }
}
