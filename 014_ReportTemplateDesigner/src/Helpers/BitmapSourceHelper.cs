/*
 * Decodes image bytes into a WPF BitmapImage. Empty input and any exception during decoding are
 * logged and return null, so callers only need a null check.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;

namespace ReportTemplateDesigner.Helpers
{
    public class BitmapSourceHelper
    {
        #region public methods

        public static BitmapSource BytesToBitmapSource(byte[] bytes)
        {
            try
            {
                // A null array and a zero-length array are handled the same way: a warning is
                // logged and null is returned.
                if (bytes == null || bytes.Length == 0)
                {
                    Logger.WriteLineWarn("BytesToBitmapSource - bytes.Length <= 0");
                    return null;
                }

                return ConvertToBitmap(bytes);
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError(string.Format("BytesToBitmapSource error:{0}", ex));
            }
            return null;
        }

        #endregion public methods

        #region private methods

        private static BitmapImage ConvertToBitmap(byte[] bytes)
        {
            BitmapImage imageBitmap = new BitmapImage();
            // BitmapImage requires StreamSource to be set between BeginInit and EndInit. EndInit
            // is where invalid bytes raise the exception that the caller catches.
            imageBitmap.BeginInit();
            imageBitmap.StreamSource = new MemoryStream(bytes);
            imageBitmap.EndInit();
            return imageBitmap;
        }

        #endregion private methods
    }
}
