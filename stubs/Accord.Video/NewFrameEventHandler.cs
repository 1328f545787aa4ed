// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
namespace Accord.Video
{
    /// <summary>
    /// Handles a captured frame.
    /// </summary>
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}
