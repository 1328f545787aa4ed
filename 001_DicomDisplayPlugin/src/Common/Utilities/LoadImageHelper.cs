/*
 * Reads PNG images embedded as manifest resources in this assembly and can keep their bytes in a
 * process-wide cache. The resource name joins the assembly name, the ImageResourceFolder setting,
 * the image name and ".png". For example, assembly "A", folder "Img" and name "Pencil" give
 * "A.Img.Pencil.png". LoadImageBytes returns a cached copy if there is one. Otherwise it reads the
 * stream into an array and stores it only when asked.
 */
using System.Collections.Generic;
using System.IO;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.ViewModels.SystemSetting;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.Common.Utilities
{
    public class LoadImageHelper
    {
        /// <summary>
        /// Static, so one cache keyed by image name serves every caller for the life of the
        /// process.
        /// </summary>
        private static readonly Dictionary<string, byte[]> CachedImages = new Dictionary<string, byte[]>();

        public static Stream LoadImageStream(string imageName)
        {
            var systemSettingManager = AppManager.Instance.GetManager<ISystemSettingManager>();
            var typeOfImageLoader = typeof(LoadImageHelper);
            var assembly_name = typeOfImageLoader.Assembly.GetName().Name;
            var imagePath = assembly_name + "." + systemSettingManager.ImageResourceFolder + "." + imageName + ".png";
            // Returns null when no resource has that exact name; the failure is logged and null
            // goes back to the caller.
            var stream = typeOfImageLoader.Assembly.GetManifestResourceStream(imagePath);
            if (stream != null)
            {
                return stream;
            }
            Logger.WriteLineError("Can't load image with name " + imageName);
            return null;
        }

        public static byte[] LoadImageBytes(string imageName , bool cacheImage = false)
        {
            // A cached entry is returned whatever cacheImage says, so one caching call makes all
            // later calls use the cache.
            if (CachedImages.ContainsKey(imageName)) return CachedImages[imageName];
            var steam = LoadImageStream(imageName);
            var bytes = StreamToBytes(steam);
            // A missing image gives null bytes, which are never cached here, so a later call tries
            // the resource again.
            if (bytes != null)
            {
                if (cacheImage)
                {
                    CachedImages[imageName] = bytes;
                }
            }
            return bytes;
        }

        private static byte[] StreamToBytes(Stream stream)
        {
            if (stream == null) return null;
            // The array is sized from the stream Length, and the stream is rewound afterwards so
            // it could be read again.
            var imageBytes =  new byte[stream.Length];
            stream.Read(imageBytes , 0 , imageBytes.Length);
            stream.Seek(0 , SeekOrigin.Begin);
            return imageBytes;
        }

        private static byte[] LoadCachedImage(string imageName)
        {
            if (CachedImages.ContainsKey(imageName) == false)
            {
                // Unlike LoadImageBytes, this stores a missing image as a null entry, and that
                // null is then returned from the cache.
                CachedImages.Add(imageName , LoadImageBytes(imageName));
            }
            return CachedImages[imageName];
        }
    }
}
