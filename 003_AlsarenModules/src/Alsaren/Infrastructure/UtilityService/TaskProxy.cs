using System;
using System.Threading;
using System.Threading.Tasks;

namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// A background job started by <see cref="ITaskManager"/>, with the caller's tag and a way to cancel it.
    /// </summary>
    public class TaskProxy
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        /// <summary>Makes the proxy of a job with <paramref name="tag"/>.</summary>
        public TaskProxy(object tag)
        {
            Tag = tag;
        }

        /// <summary>The caller's data.</summary>
        public object Tag { get; private set; }

        /// <summary>The running job.</summary>
        public Task Task { get; set; }

        /// <summary>True once cancelling was asked.</summary>
        public bool IsCanceled
        {
            get { return _cancel.IsCancellationRequested || (Task != null && Task.IsCanceled); }
        }

        /// <summary>True when the job threw.</summary>
        public bool IsFaulted
        {
            get { return Task != null && Task.IsFaulted; }
        }

        /// <summary>Asks the job to stop.</summary>
        public void Cancel()
        {
            _cancel.Cancel();
        }
    }
}
