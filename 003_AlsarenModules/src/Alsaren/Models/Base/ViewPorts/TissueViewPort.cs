using System.Windows;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// The view port of a tissue area.
    /// </summary>
    public abstract class TissueViewPort : IViewPort
    {
        /// <summary>Device point to logical point.</summary>
        public abstract Point Convert(Point devicePoint);

        /// <summary>Logical point to device point.</summary>
        public abstract Point ConvertBack(Point logicalPoint);

        /// <summary>True when the image is flipped left to right.</summary>
        public bool IsFlipHorizontal { get; protected set; }

        /// <summary>True when the image is flipped upside down.</summary>
        public bool IsFlipVertical { get; protected set; }

        /// <summary>The physical coordinates of the area.</summary>
        public IPhysicalCoordinate Physical { get; protected set; }

        /// <summary>The outline of the image within the area.</summary>
        public ImageBoundary ImageBoundary { get; protected set; }

        /// <summary>The area's rectangle in logical coordinates.</summary>
        public Rect Region { get; protected set; }

        /// <summary>Unit of the horizontal axis.</summary>
        public Unit XUnit { get; protected set; }

        /// <summary>Unit of the vertical axis.</summary>
        public Unit YUnit { get; protected set; }
    }
}
