/*
 * Builds QR code images with QRCoder and writes them to disk at a fixed 400x400 pixels. It can
 * also supply a logo bitmap, loaded once from an embedded resource and cached in a static field.
 */
using QRCoder;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

namespace miviVel.Video.Management.Helpers
{
    class QRCodeHelper
    {
        private static Bitmap _logoBitmap = null;
        public static Bitmap GetLogoBitmap()
        {
            // The first successful load is cached and the same Bitmap instance goes to every
            // caller, so disposing it would break any later QR code that uses it.
            if (_logoBitmap != null)
            {
                return _logoBitmap;
            }
            var resourceLogoPath = Assembly.GetExecutingAssembly().GetName().Name + ".Resources.Images.FlyInsonoIco.png"; 
            _logoBitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceLogoPath));
            return _logoBitmap;
        }

        // 生成二维码
        public static void CreateQR(int pixelsPerModule,  string info, Bitmap logo, string fileName)
        {
            QRCodeGenerator qr = new QRCodeGenerator();
            // Error-correction level Q can recover roughly a quarter of the modules, which leaves
            // room for a logo drawn over the centre of the code.
            var code = new QRCode(qr.CreateQrCode(info, QRCodeGenerator.ECCLevel.Q));
            // The arguments are pixels per module, dark and light colours, the centre logo, logo
            // size percent 50, logo border width 6, and drawQuietZones true, which keeps a white
            // margin around the code.
            var codeImg = code.GetGraphic(pixelsPerModule, Color.Black, Color.White, logo,50,6, true);
            
            using (Bitmap map = new Bitmap(400, 400, PixelFormat.Format32bppArgb))
            {

                using (Graphics g = Graphics.FromImage(map))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // 画二维码的时候，图片的尺寸是动态的，这里统一转成400*400，但是宽高还是按照实际来
                    g.DrawImage(codeImg, new Rectangle(0, 0, map.Width, map.Height), 0,0, codeImg.Width, codeImg.Height,
                        GraphicsUnit.Pixel);
                    
                    g.Dispose();
                }

                // The scaled 400x400 copy is saved, not codeImg, so the output size does not
                // depend on pixelsPerModule or on how long the text is.
                map.Save(fileName);
            }
        }
    }
}
