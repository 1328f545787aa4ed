using System.IO;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// Where the data of a saved image is stored.
    /// </summary>
    public static class ClipImageFileOperator
    {
        /// <summary>The file of the data named <paramref name="identity"/> stored beside <paramref name="clipImage"/>.</summary>
        public static string GetAuxiliaryFilePath(object clipImage, string identity)
        {
            var image = clipImage as ClipImage;
            return image == null ? null : Path.ChangeExtension(image.FilePath, identity + ".xml");
        }
    }
}
