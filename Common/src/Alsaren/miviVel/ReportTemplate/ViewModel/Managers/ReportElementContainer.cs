using System.Linq;
using System.Reflection;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Managers
{
    /// <summary>
    /// Takes elements out of, and puts them into, whatever holds them: the document's header, body
    /// or footer, a table cell, or a paragraph.
    /// </summary>
    public static class ReportElementContainer
    {
        /// <summary>
        /// Where a top-level block sits in its document; Body for anything else.
        /// </summary>
        public static DocumentRegion GetRegion(IReportElement element)
        {
            if (element?.Parent is ReportTemplateDocument document && element is IBlockElement block)
            {
                if (document.Header.Contains(block))
                {
                    return DocumentRegion.Header;
                }
                if (document.Footer.Contains(block))
                {
                    return DocumentRegion.Footer;
                }
            }
            return DocumentRegion.Body;
        }

        /// <summary>
        /// Removes the element from its parent.
        /// </summary>
        public static void Remove(IElement element)
        {
            switch (element.Parent)
            {
                case ReportTemplateDocument document:
                    document.RemoveBlock((IBlockElement)element);
                    break;
                case IReportTemplateBody body:
                    body.RemoveBlock((IBlockElement)element);
                    break;
                case Paragraph paragraph:
                    paragraph.RemoveElement(element);
                    break;
            }
        }

        /// <summary>
        /// Puts the element back into its parent at the index (or last, when the index is past the
        /// end); a top-level block goes into the given part of the document.
        /// </summary>
        public static void Insert(IElement element, int index, DocumentRegion region)
        {
            switch (element.Parent)
            {
                case ReportTemplateDocument document:
                    var block = (IBlockElement)element;
                    switch (region)
                    {
                        case DocumentRegion.Header:
                            document.InsertHeaderBlock(block, Clamp(index, document.Header.Count));
                            break;
                        case DocumentRegion.Footer:
                            document.InsertFooterBlock(block, Clamp(index, document.Footer.Count));
                            break;
                        default:
                            document.InsertBlock(block, Clamp(index, document.Blocks.Count));
                            break;
                    }
                    break;
                case IReportTemplateBody body:
                    body.InsertBlock((IBlockElement)element, Clamp(index, body.Blocks.Count));
                    break;
                case Paragraph paragraph:
                    paragraph.InsertElement(element, Clamp(index, paragraph.Elements.Count()));
                    break;
            }
        }

        /// <summary>
        /// Copies every field of the source (a copy of the same type) into the target, except its
        /// parent, and makes the target the parent of the children it takes over.
        /// </summary>
        public static void CopyState(IElement source, IElement target)
        {
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.Name.Contains("Parent"))
                    {
                        field.SetValue(target, field.GetValue(source));
                    }
                }
            }
            switch (target)
            {
                case Paragraph paragraph:
                    foreach (var element in paragraph.Elements)
                    {
                        element.Parent = paragraph;
                    }
                    break;
                case RTGrid grid:
                    foreach (var cell in grid.Cells.Values)
                    {
                        cell.Parent = grid;
                    }
                    break;
                case ICell cell:
                    foreach (var block in cell.Blocks)
                    {
                        block.Parent = cell;
                    }
                    break;
            }
        }

        private static int Clamp(int index, int count)
        {
            return index < 0 || index > count ? count : index;
        }
    }
}
