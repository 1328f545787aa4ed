/*
 * Names the frame roles that IFrame reports and visuals select by.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public enum FrameType
    {
        StartFrame,
        EndFrame,
        CustomizedStartFrame,
        CustomizedEndFrame,
        CurrentFrame,
       MaxFrame
    }
}
