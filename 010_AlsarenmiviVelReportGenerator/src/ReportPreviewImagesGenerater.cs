/*
 * Turns a report into page preview images: ReportWordDocumentManager builds the word document,
 * each rendered page is re-encoded as JPEG, and the bytes go into one ImageInfo per page, in page
 * order.
 */
namespace Alsaren.miviVel.ReportGenerator
{
    using IUS.Common.IO;
    using Report.Interfaces;
    using Report.Models;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.IO;

    public class ReportPreviewImagesGenerater : IReportPreviewImagesGenerater
    {
        public IEnumerable<ImageInfo> GenerateReportPreviewImages(ReportInfo reportInfo)
        {
            var previewImages = new List<ImageInfo>();
            var reportDocument = ReportWordDocumentManager.GetGenerateWordDocument(reportInfo);
            // The manager returns null only for a null report, so that case yields an empty list.
            if (reportDocument != null)
            {
                var images = ((ReportWordDocument)reportDocument).RenderAsImages(Syncfusion.DocIO.DLS.ImageType.Metafile);

                foreach (var image in images)
                {
                    var info = new ImageInfo();

                    // Each rendered image is disposed once its JPEG bytes are copied out; ToArray
                    // copies the stream, so the buffer outlives it.
                    using (image)
                    using (var stream = new MemoryStream())
                    {
                        image.Save(stream, ImageFormat.Jpeg);
                        info.ImageBuffer = new ByteBuffer(stream.ToArray());
                    }

                    previewImages.Add(info);
                }
            }
            
            return previewImages;
        }
    }
}
