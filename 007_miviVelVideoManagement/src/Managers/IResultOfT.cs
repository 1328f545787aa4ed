namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// The outcome of a service call that returns a value.
    /// </summary>
    public interface IResult<T> : IResult
    {
        /// <summary>The value of a valid call.</summary>
        T Data { get; }
    }
}
