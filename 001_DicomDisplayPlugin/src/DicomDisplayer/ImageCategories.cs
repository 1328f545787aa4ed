/*
 * Three image kinds; ObGraph is also named in IVidChannelManager.Share's note.
 */
namespace DicomDisplayPlugin.DicomDisplayer
{
    public enum ImageCategories
    {
        ScanImage,
        ObGraph,
        WorkSheet
    }
}
