using System;

namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// Runs jobs in the background.
    /// </summary>
    public interface ITaskManager
    {
        /// <summary>Runs <paramref name="work"/> in the background, then <paramref name="finished"/>; both get the proxy, whose tag is <paramref name="tag"/>.</summary>
        TaskProxy StartNewTaskProxy(string name, Action<TaskProxy> work, Action<TaskProxy> finished, object tag);
    }
}
