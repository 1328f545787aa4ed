/*
 * Picks the view model that shows a model element by matching the element's runtime type, and
 * returns null for any type it does not list. ParagraphViewModel calls it for each inline element
 * and CellViewModel for each block, both passing themselves as the parent, and both skip what they
 * cannot use. A paragraph drops null results, and a cell keeps only results that implement
 * IBlockViewModel.
 */
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// Creates the view model that shows an element.
    /// </summary>
    public static class ElementViewModelFactory
    {
        /// <summary>
        /// The view model for the element, or null for an element the designer does not show.
        /// </summary>
        public static IElementViewModel Create(IElement element, IElementViewModel parent)
        {
            // Type patterns are tried from top to bottom and the first match wins. If one model
            // type derives from another, the derived type must stay above its base.
            switch (element)
            {
                case Paragraph paragraph:
                    return new ParagraphViewModel(paragraph, parent);
                case RTTable table:
                    return new TableViewModel(table, parent);
                // GridViewModel is a block view model, so a cell keeps it as one of its blocks.
                case RTGrid grid:
                    return new GridViewModel(grid, parent);
                // InputImageListViewModel is also a block view model, so an image list placed in a
                // cell is kept too.
                case InputImageList imageList:
                    return new InputImageListViewModel(imageList, parent);
                case AtlasElement atlas:
                    return new AtlasViewModel(atlas, parent);
                case StaticText text:
                    return new StaticTextViewModel(text, parent);
                case InputText input:
                    return new InputTextViewModel(input, parent);
                case DateTimeElement date:
                    return new DateTimeViewModel(date, parent);
                case PageNumberElement pageNumber:
                    return new PageNumberElementViewModel(pageNumber, parent);
                case SingleSelected single:
                    return new SingleSelectedViewModel(single, parent);
                case MultiSelected multi:
                    return new MultiSelectedViewModel(multi, parent);
                case MultiSelectedVertical multiVertical:
                    return new MultiSelectedVerticalViewModel(multiVertical, parent);
                case StaticImage image:
                    return new StaticImageViewModel(image, parent);
                case InputImage inputImage:
                    return new InputImageViewModel(inputImage, parent);
                case Line line:
                    return new LineViewModel(line, parent);
                case Space space:
                    return new SpaceViewModel(space, parent);
                // An unmatched element stays in the model but gets no view model, so the designer
                // does not show it.
                default:
                    return null;
            }
        }
    }
}
