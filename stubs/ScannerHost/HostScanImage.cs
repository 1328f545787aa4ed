// Stand-in for the scanner program's screen (not in the repository): the live image fills it.
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace ScannerHost
{
    /// <summary>
    /// The screen of the stand-in scanner: one live image shown full screen.
    /// </summary>
    public class HostScanImage : IScanImage
    {
        /// <summary>Makes the screen showing <paramref name="liveVisual"/>.</summary>
        public HostScanImage(IVisual liveVisual)
        {
            LiveVisual = liveVisual;
            CurrentVisuals = new Dictionary<ReferenceAreaEnum, IVisual> { { ReferenceAreaEnum.Full, liveVisual } };
        }

        /// <summary>Never raised: the live image stays active.</summary>
        public event EventHandler ActiveVisualChanged;

        /// <summary>Never raised: the screen layout does not change.</summary>
        public event EventHandler<CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;

        /// <summary>The live image.</summary>
        public IVisual ActiveVisual => LiveVisual;

        /// <summary>The live image.</summary>
        public IVisual LiveVisual { get; private set; }

        /// <summary>The image of each region.</summary>
        public IReadOnlyDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; private set; }

        /// <summary>Nothing is replayed.</summary>
        public bool AreReplayImagesFromMultiPatients() => false;

        /// <summary>Nothing is dragged.</summary>
        public bool MovingAdorners => false;
    }
}
