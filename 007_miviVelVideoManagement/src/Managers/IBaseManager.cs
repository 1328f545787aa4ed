using System;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// A manager <see cref="AppManager"/> registers by interface and disposes when the program exits.
    /// </summary>
    public interface IBaseManager : IDisposable
    {
    }
}
