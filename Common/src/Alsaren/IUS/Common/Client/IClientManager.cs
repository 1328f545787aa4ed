using System;

namespace Alsaren.IUS.Common.Client
{
    /// <summary>
    /// A manager the app registers once and disposes on shutdown.
    /// </summary>
    public interface IClientManager : IDisposable
    {
    }
}
