namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// The render host's layer of auxiliary lines.
    /// </summary>
    public interface IAuxiliaryLineLayer
    {
        /// <summary>Shows the arrow cursor instead of the cross.</summary>
        bool IsShowArrowCursor { get; set; }

        /// <summary>True while the layer is shown.</summary>
        bool IsVisible { get; set; }

        /// <summary>True when the vertical auxiliary line may move.</summary>
        bool AuxiliaryLineVerticalMoveable { get; set; }

        /// <summary>True when the horizontal auxiliary line may move.</summary>
        bool AuxiliaryLineHorizontalMoveable { get; set; }
    }
}
