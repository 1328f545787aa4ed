using Alsaren.IUS.Common.Client.Interfaces;

using System.Runtime.CompilerServices;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// View-model base of the client parts: the notifying view model of the video manager, with a
    /// dispose hook that subclasses extend.
    /// </summary>
    public abstract class ViewModel : global::miviVel.Video.Management.ViewModels.ViewModel, IViewModel
    {
        /// <summary>
        /// Releases the view model's resources through <see cref="DoDispose"/>.
        /// </summary>
        public override void Dispose()
        {
            DoDispose();
        }

        /// <summary>
        /// Override to release resources; call the base.
        /// </summary>
        protected virtual void DoDispose()
        {
        }
    }
}
