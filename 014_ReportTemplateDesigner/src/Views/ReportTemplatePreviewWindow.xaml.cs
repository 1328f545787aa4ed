/*
 * Shows a preview of the view model's report template. On load, several parts of the PDF viewer's
 * template are collapsed, and LoadReport is queued at Loaded priority. LoadReport pairs a clone of
 * the template with sample values chosen by element type and tag. Text gets translated strings or
 * fixed literals, dates get fixed or current times, and image elements get bundled resource
 * images. The filled report is rendered to page images by ReportPreviewImagesGenerater, and each
 * page's bytes are loaded into the viewer as a memory stream.
 */
#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Security.AccessControl;
using Syncfusion.Windows.PdfViewer;
using ReportTemplateDesigner.Helpers;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportGenerator;
using Alsaren.IUS.Common.Utilities;
using ReportTemplateDesigner.ViewModel;
using System.Windows;
using System.Windows.Threading;
using IDataObject = System.Windows.IDataObject;
using Point = System.Windows.Point;
using ReportInfo = Alsaren.miviVel.Report.Models.ReportInfo;
using ReportTemplateDocument = Alsaren.miviVel.Report.Models.ReportTemplateDocument;
using System.Drawing.Imaging;
using Alsaren.miviVel.ReportTemplate.ViewModel;

#endregion

namespace ReportTemplateDesigner.Views
{
    /// <summary>
    /// ReportTemplatePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReportTemplatePreviewWindow
    {
        public ReportTemplatePreviewWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };

            PdfViewer.ToolbarSettings.ShowAnnotationTools = false;
        }

        /// <summary>
        /// Each part is looked up by name in the applied control template and collapsed only if
        /// found with the expected type; a missing part is skipped without error. Template lookups
        /// need the template to be applied, which is why this runs from Loaded.
        /// </summary>
        private void HideUnusedButtonsForPdfViewer()
        {
            // 隐藏 PdfViewr 的 OutlinePane
            if (this.PdfViewer.Template.FindName("PART_OutlinePane", this.PdfViewer) is OutlinePane outlinePane)
            {
                outlinePane.Visibility = Visibility.Collapsed;
            }

            // 隐藏 PdfViewr  的  DocumentToolbar 中的 全文搜索 Button，高亮（Fill）Button， FontSettings Button 和 OpenButton
            if (this.PdfViewer.Template.FindName("PART_Toolbar", this.PdfViewer) is DocumentToolbar documentToolbar)
            {
                if (documentToolbar.Template.FindName("PART_ButtonTextSearch", documentToolbar) is System.Windows.Controls.Button buttonTextSearch)
                {
                    buttonTextSearch.Visibility = Visibility.Collapsed;
                }
                if (documentToolbar.Template.FindName("PART_Fill", documentToolbar) is System.Windows.Controls.Primitives.ToggleButton fillButton)
                {
                    fillButton.Visibility = Visibility.Collapsed;
                }
                if (documentToolbar.Template.FindName("PART_ButtonTextBoxFont", documentToolbar) is System.Windows.Controls.Button fontButton)
                {
                    fontButton.Visibility = Visibility.Collapsed;
                }
                if (documentToolbar.Template.FindName("PART_ButtonOpen", documentToolbar) is System.Windows.Controls.Button openButton)
                {
                    openButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void ReportTemplatePreviewWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            HideUnusedButtonsForPdfViewer();
            // Queued at Loaded priority, so pending render work runs first and the window can
            // appear before report generation starts; LoadReport still runs on the UI thread.
            this.PdfViewer.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(LoadReport));
        }

        /// <summary>
        /// Generates the report of the template with sample data (010) and shows its pages.
        /// </summary>
        private void LoadReport()
        {
            // Without the expected view model, nothing is loaded and the viewer stays empty.
            if (!(ViewModel is ReportTemplatePreviewPageViewModel viewModel))
            {
                return;
            }
            // A fresh ReportInfo is built on every load, so sample values never accumulate across
            // previews.
            var reportInfo = GenerateReportInfo(viewModel.ReportTemplateDocument);
            var pages = new ReportPreviewImagesGenerater().GenerateReportPreviewImages(reportInfo);
            // Select is lazy, so each MemoryStream is created as PdfViewer.Load enumerates the
            // pages, one per page image.
            PdfViewer.Load(pages.Select(page => new MemoryStream(page.ImageBuffer.GetBytes())));
        }

        /// <summary>
        /// 生成ReportInfo
        /// 主要是为了加载模拟数据
        /// </summary>
        /// <returns></returns>
        private ReportInfo GenerateReportInfo(ReportTemplateDocument reportTemplateDocument)
        {
            // The report carries Template.Clone(), while the loop below walks the original
            // document's elements; values are keyed by ElementTag, so they apply to the clone's
            // elements with the same tags.
            var reportInfo = new ReportInfo()
            {
                Template = reportTemplateDocument.Clone()
            };

            // 配置默认值
            foreach (var element in reportTemplateDocument.GetAllElements())
            {
                // Values are stored under the tag, so an untagged element has no key and gets no
                // sample value.
                if (element.Tag == null) continue;

                // 1. 文本类的
                if (element is InputText || element is SingleSelected || element is MultiSelected)
                {
                    // Input, single-select and multi-select elements are all filled from the tag
                    // alone; a tag with no listed default yields an empty string.
                    var textValue = this.GetDeafultTextValuet(element.Tag);
                    // The indexer overwrites, so when two elements share a tag the later element's
                    // value is the one kept.
                    reportInfo.ElementValues[element.Tag] = new TextElementValue(textValue);
                }

                // 2. 日期类型
                if (element is DateTimeElement)
                {
                    // Birthday and LMP tags get fixed dates; any other tag gets the current time.
                    var dateTimeValue = GetDefaultDateTime(element.Tag);
                    reportInfo.ElementValues[element.Tag] = new DateTimeElementValue(dateTimeValue);
                }

                // 3. 图像以及图像列表，图集
                if (element is InputImage)
                {
                    // The single image element always shows the second bundled image.
                    using (var imageStream = System.Windows.Application.GetResourceStream(new Uri(@"Resources/Images/DefaultUltrasonicImage2.png", UriKind.Relative))?.Stream)
                    {
                        var imageElementValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream));
                        reportInfo.ElementValues[element.Tag] = imageElementValue;
                    }
                }
                // The list starts with two copies of the third image and grows with Column. Column
                // 2 or less gives [3,3]. Column 3 gives [3,3,1]. Column 4 or more gives [3,3,1,2],
                // so the list never exceeds four images.
                if (element is InputImageList inputImageList)
                {
                    var image1 = new Uri(@"Resources/Images/DefaultUltrasonicImage.png", UriKind.Relative);
                    var image2 = new Uri(@"Resources/Images/DefaultUltrasonicImage2.png", UriKind.Relative);
                    var image3 = new Uri(@"Resources/Images/DefaultUltrasonicImage3.png", UriKind.Relative);
                    using (var imageStream1 = System.Windows.Application.GetResourceStream(image1)?.Stream)
                    using(var imageStream2 = System.Windows.Application.GetResourceStream(image2)?.Stream)
                    using (var imageStream3 = System.Windows.Application.GetResourceStream(image3)?.Stream)
                    {
                        var image1ElementValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream1));
                        var image2ElementValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream2));
                        var image3ElementValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream3));
                        // image4 takes its bytes from the same third-image stream as image3.
                        var image4ElementValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream3));
                        var imageListElementValue = new ImageListElementValue(new List<IImageElementValue>{image3ElementValue, image4ElementValue});
                        if (inputImageList.Column >= 3)
                        {
                            imageListElementValue.AddValue(image1ElementValue);
                        }

                        if (inputImageList.Column >= 4)
                        {
                            imageListElementValue.AddValue(image2ElementValue);
                        }

                        reportInfo.ElementValues[element.Tag] = imageListElementValue;
                    }
                    
                }

                // Fills Row*2 rows of Column cells. The last row of each Row-sized block uses
                // image 2, with image 3 in its final cell, and every other row uses image 1. For
                // example, Row=2 and Column=3 give 12 values: rows 0 and 2 are 1,1,1, and rows 1
                // and 3 are 2,2,3. Row=1 makes every row that last-row pattern, and Row or Column
                // of 0 leaves the list empty.
                if (element is AtlasElement atlasElement)
                {
                    var value = new ImageListElementValue(new List<IImageElementValue>());
                    var image1 = new Uri(@"Resources/Images/DefaultUltrasonicImage.png", UriKind.Relative);
                    var image2 = new Uri(@"Resources/Images/DefaultUltrasonicImage2.png", UriKind.Relative);
                    var image3 = new Uri(@"Resources/Images/DefaultUltrasonicImage3.png", UriKind.Relative);
                    using (var imageStream1 = Application.GetResourceStream(image1)?.Stream)
                    using (var imageStream2 = Application.GetResourceStream(image2)?.Stream)
                    using (var imageStream3 = Application.GetResourceStream(image3)?.Stream)
                    {
                        for (int i = 0; i < atlasElement.Row * 2; i++)
                        {
                            for (int j = 0; j < atlasElement.Column; j++)
                            {
                                BufferImageValue imageValue;
                                // Because j is always below Column, the j test is simply j ==
                                // Column-1, marking the last cell in the row.
                                if (i % atlasElement.Row == atlasElement.Row - 1)
                                {
                                    // The same stream is read once per cell; each read rewinds
                                    // it, so every cell gets the whole image.
                                    imageValue = j % atlasElement.Column == atlasElement.Column - 1
                                        ? new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream3))
                                        : new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream2));
                                }
                                else
                                {
                                    imageValue = new BufferImageValue(LoadImageHelper.StreamToBytes(imageStream1));
                                }

                                value.AddValue(imageValue);
                            }
                        }

                        reportInfo.ElementValues[element.Tag] = value;
                    }
                }
            }

            // Runs after every element value is set, with an identity lambda as its argument.
            reportInfo.SimuMeasureTagValues(x => x);
            return reportInfo;
        }

        /// <summary>
        /// Only birthday and LMP get fixed dates; every other tag gets DateTime.Now, so those
        /// fields show the moment the preview was generated.
        /// </summary>
        private static DateTime GetDefaultDateTime(ElementTag tag)
        {
            if (ElementTag.PatientBirthday.Equals(tag))
            {
                return new DateTime(1989, 1, 1);
            }
            else if (ElementTag.PatientLMP.Equals(tag))
            {
                return new DateTime(2019, 1, 1);
            }

            return DateTime.Now;
        }
        
        /// <summary>
        /// Checks the tag against each known tag in turn and returns on the first match, giving
        /// either a translated resource string or a fixed literal; unknown tags get an empty
        /// string.
        /// </summary>
        private string GetDeafultTextValuet(ElementTag tag)
        {
            // LoadReport's loop already skips untagged elements, but this guard keeps the method
            // usable with null on its own.
            if (tag == null) return string.Empty;

            if(ElementTag.HospitalName.Equals(tag))
            {
                return TranslateHelper.Translate("HospitalNameText");
            }

            if (ElementTag.PatientName.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultPatientName");
            }

            if (ElementTag.PatientGender.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultPatientGender");
            }

            if (ElementTag.PatientAge.Equals(tag))
            {
                // Numeric-looking samples such as age, IDs and phone number are literals and are
                // not translated.
                return "30";
            }

            if (ElementTag.PatientId.Equals(tag))
            {
                return "20190101";
            }

            if (ElementTag.PatientGA.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultPatientGA");
            }

            if (ElementTag.InspectionPhysician.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDoctor");
            }

            if (ElementTag.ReportPhysician.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDoctor");
            }

            // Several physician-type tags, here and further down, share the same translated doctor
            // name.
            if (ElementTag.PatientPerfPhysician.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDoctor");
            }

            if (ElementTag.PatientApplicationDepartment.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDepartment");
            }

            if (ElementTag.ReportDescription.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDescription");
            }

            if (ElementTag.ReportSummary.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultSummary");
            }

            if (ElementTag.PatientCheckNumber.Equals(tag))
            {
                return "20190101";
            }

            if (ElementTag.PatientUltrasonicNumber.Equals(tag))
            {
                return "20190101";
            }

            if (ElementTag.PatientPhoneNumber.Equals(tag))
            {
                return "12345678900";
            }

            if (ElementTag.PatientOutpatientNumber.Equals(tag))
            {
                return "20190101";
            }

            if (ElementTag.PatientInspectionItems.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultInspectionItem");
            }

            if (ElementTag.PatientInspectionSite.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultInspectionSite");
            }

            if (ElementTag.PatientDeviceNumber.Equals(tag))
            {
                return "ALSAREN M80";
            }

            if (ElementTag.PatientExaminationWay.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultExaminationWay");
            }
            if (ElementTag.Conclusion.Equals(tag))
            {
                return TranslateHelper.Translate("Conclusion");
            }
            if (ElementTag.DiseaseName.Equals(tag))
            {
                return TranslateHelper.Translate("DiseaseName");
            }
            if (ElementTag.ReferringPhysician.Equals(tag))
            {
              return TranslateHelper.Translate("PreviewDefaultDoctor");
            }
            if (ElementTag.PerformingPhysician.Equals(tag))
            {
              return TranslateHelper.Translate("PreviewDefaultDoctor");
            }
            if (ElementTag.HospitalAddress.Equals(tag))
            {
                return TranslateHelper.Translate("HospitalAddressText");
            }
            if (ElementTag.HospitalDepartment.Equals(tag))
            {
                return TranslateHelper.Translate("HospitalDepartmentText");
            }
            if (ElementTag.GestationalAgeOriginDescription.Equals(tag))
            {
                return TranslateHelper.Translate("GestationalAgeOriginDescriptionText");
            }
            if (ElementTag.GestationalAgeOriginValue.Equals(tag))
            {
                return TranslateHelper.Translate("GestationalAgeOriginValueText");
            }
            if (ElementTag.Owner.Equals(tag))
            {
                // Owner reuses the patient-name sample text.
                return TranslateHelper.Translate("PreviewDefaultPatientName");
            }
            if (ElementTag.Species.Equals(tag))
            {
                return TranslateHelper.Translate("SpeciesText");
            }
            if (ElementTag.Breed.Equals(tag))
            {
                return TranslateHelper.Translate("BreedText");
            }
            // Reached only when a text-type element carries the birthday tag; date elements get
            // their value from GetDefaultDateTime instead.
            if (ElementTag.PatientBirthday.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultPatientBirthday");
            }
            if (ElementTag.Operator.Equals(tag))
            {
                return TranslateHelper.Translate("PreviewDefaultDoctor");
            }
            return string.Empty;
        }
    }
}
