using System;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// The scanner's image clipboard (saved images of the exam).
    /// </summary>
    public interface IClipboardService
    {
        /// <summary>True while an image is being saved.</summary>
        bool IsTakingClipImage { get; }

        /// <summary>Raised when a saved image is shown.</summary>
        event EventHandler<ClipImageDisplayedEventArgs> ClipImageDisplayed;

        /// <summary>The saved image shown in <paramref name="visual"/>, or null.</summary>
        object GetClipImage(IVisual visual);

        /// <summary>Reads and writes the files of saved images.</summary>
        IClipImageFileOperator ImageFileOperator { get; }
    }
}
