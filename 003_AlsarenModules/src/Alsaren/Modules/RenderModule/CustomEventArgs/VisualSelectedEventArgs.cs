using System;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule.CustomEventArgs
{
    /// <summary>
    /// A visual was selected; a handler that used the selection sets <see cref="Handled"/>.
    /// </summary>
    public class VisualSelectedEventArgs : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public VisualSelectedEventArgs(IVisual visual)
        {
            Visual = visual;
        }

        /// <summary>The selected visual.</summary>
        public IVisual Visual { get; private set; }

        /// <summary>True once a handler used the selection.</summary>
        public bool Handled { get; set; }
    }
}
