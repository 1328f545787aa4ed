using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A block holding inline elements (text, inputs, selectors, dates, spaces, lines, page
    /// numbers, images) in order.
    /// </summary>
    [DataContract]
    public class Paragraph : BlockElement
    {
        [DataMember(Name = "Elements")]
        private List<IElement> _elements = new List<IElement>();

        /// <summary>
        /// An empty paragraph with no parent.
        /// </summary>
        public Paragraph()
        {
        }

        /// <summary>
        /// An empty paragraph held by the given body.
        /// </summary>
        public Paragraph(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The inline elements in order.
        /// </summary>
        public override IEnumerable<IElement> Elements => _elements;

        /// <summary>
        /// Appends an element and makes this paragraph its parent.
        /// </summary>
        public void AddElement(IElement element)
        {
            InsertElement(element, _elements.Count);
        }

        /// <summary>
        /// Inserts an element at an index and makes this paragraph its parent.
        /// </summary>
        public void InsertElement(IElement element, int index)
        {
            element.Parent = this;
            _elements.Insert(index, element);
            ReportTemplateBody.Reindex(_elements);
        }

        /// <summary>
        /// Removes an element.
        /// </summary>
        public void RemoveElement(IElement element)
        {
            _elements.Remove(element);
            ReportTemplateBody.Reindex(_elements);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _elements = _elements ?? new List<IElement>();
            ReportTemplateBody.Adopt(this, _elements);
        }
    }
}
