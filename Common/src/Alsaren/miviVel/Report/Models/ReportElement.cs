using System;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of every template element: id, parent link, data binding and placement. The parent
    /// link is not written; containers set it again when they are read.
    /// </summary>
    [DataContract]
    public abstract class ReportElement : IElement
    {
        [DataMember(Name = "Id")]
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Creates an element with no parent.
        /// </summary>
        protected ReportElement()
        {
        }

        /// <summary>
        /// Creates an element held by the given parent (the parent does not list it yet).
        /// </summary>
        protected ReportElement(IReportElement parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Unique id of the element; a clone keeps it.
        /// </summary>
        public string Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// The node that holds this element.
        /// </summary>
        public IReportElement Parent { get; set; }

        /// <summary>
        /// The data tag whose value the element shows.
        /// </summary>
        [DataMember]
        public ElementTag Tag { get; set; }

        /// <summary>
        /// The measurement whose value the element shows.
        /// </summary>
        [DataMember]
        public MeasureTag MeasureTag { get; set; }

        /// <summary>
        /// Horizontal placement in the parent.
        /// </summary>
        [DataMember]
        public HorizontalLayout HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical placement in the parent.
        /// </summary>
        [DataMember]
        public VerticalLayout VerticalAlignment { get; set; }

        /// <summary>
        /// Space around the element.
        /// </summary>
        [DataMember]
        public RTThickness Margin { get; set; } = new RTThickness();

        /// <summary>
        /// Position in the parent's list, set when the parent adds, inserts or removes an element;
        /// a removed element keeps the position it had.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Deep copy of the element and all it holds, with the same ids and the same parent.
        /// </summary>
        public virtual IElement Clone()
        {
            var copy = ReportTemplateJsonSerializer.Copy<IElement>(this);
            copy.Parent = Parent;
            ((ReportElement)copy).Index = Index;
            return copy;
        }

        /// <summary>
        /// Raised by UpdateElementProperty; the sender is the changed element.
        /// </summary>
        public event EventHandler ElementPropertyUpdated;

        /// <summary>
        /// Tells the views showing the element that the given element's properties changed.
        /// </summary>
        public void UpdateElementProperty(IElement element)
        {
            ElementPropertyUpdated?.Invoke(element, EventArgs.Empty);
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContract reading runs no constructor, so the defaults are set here.
            Margin = new RTThickness();
        }
    }
}
