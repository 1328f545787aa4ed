namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// Where the camera picture sits in the pushed mix.
    /// </summary>
    public enum CameraRegion
    {
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        BottomLeft,
        BottomRight
    }
}
