using System;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Plays the frames of a frozen image.
    /// </summary>
    public interface ICinePlayer
    {
        /// <summary>The frame shown.</summary>
        ICineFrame CurrentFrame { get; }

        /// <summary>Raised when another frame is shown.</summary>
        event EventHandler CurrentFrameChanged;

        /// <summary>Pauses the playing.</summary>
        void Pause();
    }
}
