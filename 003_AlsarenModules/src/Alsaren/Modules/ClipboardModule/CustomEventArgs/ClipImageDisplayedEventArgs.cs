using System;
using System.Collections.Generic;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    /// <summary>
    /// A saved image is shown: the image, its areas and which area each saved adorner belongs to.
    /// </summary>
    public class ClipImageDisplayedEventArgs : EventArgs
    {
        /// <summary>Makes the arguments.</summary>
        public ClipImageDisplayedEventArgs(object clipImage, Dictionary<Guid, IVisualArea> adornerTree, IList<IVisualArea> visualAreas)
        {
            ClipImage = clipImage;
            AdornerTree = adornerTree;
            VisualAreas = visualAreas;
        }

        /// <summary>The saved image.</summary>
        public object ClipImage { get; private set; }

        /// <summary>The area of each saved adorner, by its id.</summary>
        public Dictionary<Guid, IVisualArea> AdornerTree { get; private set; }

        /// <summary>The image's areas.</summary>
        public IList<IVisualArea> VisualAreas { get; private set; }
    }
}
