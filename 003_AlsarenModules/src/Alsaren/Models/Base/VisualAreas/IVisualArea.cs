using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// One area of an image (a tissue, flow, M or Doppler area) with its coordinates and adorners.
    /// </summary>
    public interface IVisualArea
    {
        /// <summary>The mode the area shows.</summary>
        IMode Mode { get; }

        /// <summary>The image the area belongs to.</summary>
        IVisual OriginalVisual { get; }

        /// <summary>Converts between the area's logical and physical coordinates.</summary>
        IViewPort ViewPort { get; }

        /// <summary>The adorners drawn in the area.</summary>
        NotificationList<IAdorner> Adorners { get; }

        /// <summary>Raised when adorners come or go.</summary>
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;

        /// <summary>True while the area is shown.</summary>
        bool IsVisible { get; }

        /// <summary>The kind of area.</summary>
        Alsaren.Infrastructure.Enums.VisualAreaTypeEnum VisualAreaType { get; }

        /// <summary>Adorners that belong to the area itself (an ECG trace ...).</summary>
        System.Collections.Generic.IEnumerable<IAdorner> Accessories { get; }

        /// <summary>The flow area laid over this tissue area, or null.</summary>
        IVisualArea FlowArea { get; }
    }
}
