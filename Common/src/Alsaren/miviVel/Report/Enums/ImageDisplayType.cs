namespace Alsaren.miviVel.Report.Enums
{
    /// <summary>
    /// Layout of an image section: images only, or images with a comment.
    /// </summary>
    public enum ImageDisplayType
    {
        ImageListOnly,
        ImageWithComment
    }
}
