/*
 * Turns encoded image bytes into a WPF BitmapImage by reading them through a MemoryStream; null or
 * empty input logs a warning and returns null.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace miviVel.Video.Management.Helpers
{
    public class BitmapSourceHelper
    {
        public static BitmapSource BytesToBitmapSource(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineWarn("BytesToBitmapSource - bytes.Length <= 0");
                return null;
            }

            // StreamSource has to be set between BeginInit and EndInit; decoding runs at EndInit,
            // which throws if the bytes are not a decodable image.
            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.EndInit();

            return bitmapImage;
        }
    }
}
