// Stand-in for the tissue area of the scanner program's live image (not in the repository): the
// whole screen, in B mode, with logical points in the units the render layer reports.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace ScannerHost
{
    /// <summary>
    /// The B-mode area of the stand-in's live image.
    /// </summary>
    public class HostTissueArea : TissueArea
    {
        /// <summary>Makes the area of <paramref name="mode"/>.</summary>
        public HostTissueArea(IMode mode)
        {
            Mode = mode;
        }

        /// <summary>Never raised.</summary>
        public override event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        /// <summary>The B mode.</summary>
        public override IMode Mode { get; }

        /// <summary>The live image.</summary>
        public override IVisual OriginalVisual => Mode.Visual;

        /// <summary>No view port: nothing is drawn.</summary>
        public override IViewPort ViewPort => null;

        /// <summary>The adorners drawn in the area.</summary>
        public override NotificationList<IAdorner> Adorners { get; } = new NotificationList<IAdorner>();

        /// <summary>Shown.</summary>
        public override bool IsVisible => true;

        /// <summary>B.</summary>
        public override VisualAreaTypeEnum VisualAreaType => VisualAreaTypeEnum.B;

        /// <summary>None.</summary>
        public override IEnumerable<IAdorner> Accessories => Enumerable.Empty<IAdorner>();

        /// <summary>No flow area.</summary>
        public override IVisualArea FlowArea => null;
    }
}
