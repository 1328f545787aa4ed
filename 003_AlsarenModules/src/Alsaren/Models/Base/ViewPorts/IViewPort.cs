using System.Windows;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// Converts between an area's device (image) points and its logical points.
    /// </summary>
    public interface IViewPort
    {
        /// <summary>Device point to logical point.</summary>
        Point Convert(Point devicePoint);

        /// <summary>Logical point to device point.</summary>
        Point ConvertBack(Point logicalPoint);

        /// <summary>True when the image is flipped left to right.</summary>
        bool IsFlipHorizontal { get; }

        /// <summary>True when the image is flipped upside down.</summary>
        bool IsFlipVertical { get; }

        /// <summary>The physical coordinates of the area (logical point to physical units).</summary>
        IPhysicalCoordinate Physical { get; }

        /// <summary>The outline of the image within the area.</summary>
        ImageBoundary ImageBoundary { get; }

        /// <summary>The area's rectangle in logical coordinates.</summary>
        Rect Region { get; }

        /// <summary>Unit of the horizontal axis.</summary>
        Unit XUnit { get; }

        /// <summary>Unit of the vertical axis.</summary>
        Unit YUnit { get; }
    }
}
