using System;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// A pointer action on a visual area; a handler that used it sets <see cref="Handled"/>.
    /// </summary>
    public class VisualAreaEventArgs : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public VisualAreaEventArgs(PointInfo pointInfo)
        {
            PointInfo = pointInfo;
        }

        /// <summary>The action.</summary>
        public PointInfo PointInfo { get; private set; }

        /// <summary>True once a handler used the action.</summary>
        public bool Handled { get; set; }
    }
}
