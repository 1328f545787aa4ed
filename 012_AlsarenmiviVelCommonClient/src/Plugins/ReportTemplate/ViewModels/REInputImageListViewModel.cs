using System;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// An image list of the report being edited, with the report's images for it; an image opens
    /// its exam data (SkipToOriginal, by image name) or its carotid 3D page (SkipToCarotid3D, by
    /// exam data index).
    /// </summary>
    public class REInputImageListViewModel : InputImageListViewModel, Report.ViewModels.IInputElementViewModel
    {
        /// <summary>Shows the image list with the report's images.</summary>
        public REInputImageListViewModel(InputImageList imageList, ImageListElementValue value, bool isIndexVisible) : base(imageList, null)
        {
            Value = value;
            IsIndexVisible = isIndexVisible;
        }

        /// <summary>The report's images.</summary>
        public ImageListElementValue Value { get; }

        /// <summary>Whether each image shows its index (AI reports).</summary>
        public bool IsIndexVisible { get; }

        /// <summary>Opens the exam data an image was taken from.</summary>
        public Action<string> SkipToOriginal { get; set; }

        /// <summary>Opens the carotid 3D page of an exam data index.</summary>
        public Action<int> SkipToCarotid3D { get; set; }

        /// <inheritdoc />
        public IElementValue GetElementValue() => Value;
    }
}
