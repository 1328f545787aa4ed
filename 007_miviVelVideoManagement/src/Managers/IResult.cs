using System.Collections.Generic;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// The outcome of a service call: valid, or the errors that made it fail.
    /// </summary>
    public interface IResult
    {
        /// <summary>True when the call succeeded.</summary>
        bool IsValid { get; }

        /// <summary>The errors of a failed call.</summary>
        List<string> Errors { get; }
    }
}
