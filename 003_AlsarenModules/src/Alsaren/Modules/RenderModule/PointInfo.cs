using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// One pointer action on a visual area, as the render host reports it to the measurement tools.
    /// </summary>
    public class PointInfo
    {
        /// <summary>Makes the point of an action with all its details.</summary>
        public PointInfo(IVisualArea visualArea, PointAction action, Point logicPoint, Point phyPoint, Rect containerBound, Unit xUnit, Unit yUnit, object originalSource = null, object dragItem = null)
        {
            VisualArea = visualArea;
            Action = action;
            LogicPoint = logicPoint;
            PhyPoint = phyPoint;
            ContainerBound = containerBound;
            XUnit = xUnit;
            YUnit = yUnit;
            OriginalSource = originalSource;
            DragItem = dragItem;
        }

        /// <summary>Makes an action with no position on <paramref name="visualArea"/>.</summary>
        public PointInfo(IVisualArea visualArea)
        {
            VisualArea = visualArea;
            LogicPoint = new Point(double.NaN, double.NaN);
            PhyPoint = LogicPoint;
        }

        /// <summary>The area the pointer is on.</summary>
        public IVisualArea VisualArea { get; private set; }

        /// <summary>What the pointer did.</summary>
        public PointAction Action { get; private set; }

        /// <summary>The position in the area's logical (image) coordinates.</summary>
        public Point LogicPoint { get; private set; }

        /// <summary>The position in physical units (the axes' units).</summary>
        public Point PhyPoint { get; private set; }

        /// <summary>The bounds of the area's container on the screen.</summary>
        public Rect ContainerBound { get; private set; }

        /// <summary>Unit of the horizontal axis.</summary>
        public Unit XUnit { get; private set; }

        /// <summary>Unit of the vertical axis.</summary>
        public Unit YUnit { get; private set; }

        /// <summary>The element that raised the action.</summary>
        public object OriginalSource { get; private set; }

        /// <summary>The item being dragged, if any.</summary>
        public object DragItem { get; private set; }
    }
}
