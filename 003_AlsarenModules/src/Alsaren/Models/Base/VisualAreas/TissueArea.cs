using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// The tissue (B-mode) area of an image.
    /// </summary>
    public abstract class TissueArea : IVisualArea
    {
        /// <summary>The mode the area shows.</summary>
        public abstract IMode Mode { get; }

        /// <summary>The image the area belongs to.</summary>
        public abstract IVisual OriginalVisual { get; }

        /// <summary>Converts between the area's logical and physical coordinates.</summary>
        public abstract IViewPort ViewPort { get; }

        /// <summary>The adorners drawn in the area.</summary>
        public abstract NotificationList<IAdorner> Adorners { get; }

        /// <summary>Raised when adorners come or go.</summary>
        public abstract event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        /// <summary>True while the area is shown.</summary>
        public abstract bool IsVisible { get; }

        /// <summary>The kind of area.</summary>
        public abstract VisualAreaTypeEnum VisualAreaType { get; }

        /// <summary>Adorners that belong to the area itself.</summary>
        public abstract IEnumerable<IAdorner> Accessories { get; }

        /// <summary>The flow area laid over this area, or null.</summary>
        public abstract IVisualArea FlowArea { get; }
    }
}
