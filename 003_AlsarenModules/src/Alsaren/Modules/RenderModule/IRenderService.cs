using System;
using System.Windows;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.CustomEventArgs;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// The scanner's render host: draws the images and their adorners and reports pointer actions.
    /// </summary>
    public interface IRenderService
    {
        /// <summary>Raised for each pointer action on a visual area.</summary>
        event EventHandler<VisualAreaEventArgs> PositionChanged;

        /// <summary>Raised when a visual (image) is selected.</summary>
        event EventHandler<VisualSelectedEventArgs> VisualSelected;

        /// <summary>Raised after the adorners replayed from a saved image were cleared.</summary>
        event EventHandler ReplayedAdornersCleared;

        /// <summary>The layer that draws auxiliary lines and the arrow cursor.</summary>
        IAuxiliaryLineLayer AuxiliaryLineLayer { get; }

        /// <summary>Clears the adorners replayed from a saved image.</summary>
        void ClearReplayedAdorners();

        /// <summary>The screen position of <paramref name="logicalPoint"/> of <paramref name="visualArea"/>.</summary>
        Point ConvertToScreenPosition(IVisualArea visualArea, Point logicalPoint);
    }
}
