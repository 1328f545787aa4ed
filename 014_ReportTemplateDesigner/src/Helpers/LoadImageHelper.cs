/*
 * Loads PNG images embedded as manifest resources of this assembly and reads streams into byte
 * arrays. A missing resource raises ArgumentException.
 */
using System;
using System.IO;

namespace ReportTemplateDesigner.Helpers
{
    class LoadImageHelper
    {
        public static Stream LoadImageStream(string imageName)
        {
            Type type = typeof(LoadImageHelper);
            // The caller passes the name without an extension. For example, "Logo" in an assembly
            // named App resolves to "App.Resources.Images.Logo.png".
            var path = type.Assembly.GetName().Name + ".Resources.Images." + imageName + ".png";
            Stream resourceStream = type.Assembly.GetManifestResourceStream(path);
            if (resourceStream != null)
            {
                return resourceStream;
            }
            throw new ArgumentException("Can't load image with name " + imageName);
        }

        public static byte[] LoadImageBytes(string imageName)
        {
            return StreamToBytes(LoadImageStream(imageName));
        }

        /// <summary>
        /// Reads Length bytes in a single Read call from the current position, then rewinds to the
        /// start. The stream must therefore be seekable, and it is left open.
        /// </summary>
        public static byte[] StreamToBytes(Stream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }
    }
}
