using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// The scanner's screen: the live image and the images shown in each screen region.
    /// </summary>
    public interface IScanImage
    {
        /// <summary>The image being worked on.</summary>
        IVisual ActiveVisual { get; }

        /// <summary>Raised when the active image changed.</summary>
        event EventHandler ActiveVisualChanged;

        /// <summary>The live image.</summary>
        IVisual LiveVisual { get; }

        /// <summary>True when the images replayed on screen belong to more than one patient.</summary>
        bool AreReplayImagesFromMultiPatients();

        /// <summary>True while adorners are being dragged (removed and added again).</summary>
        bool MovingAdorners { get; }

        /// <summary>The image shown in each screen region.</summary>
        IReadOnlyDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; }

        /// <summary>Raised when regions get or lose their image.</summary>
        event EventHandler<CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;
    }
}
