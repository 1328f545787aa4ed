using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A report template: page setup, header, body and footer blocks, and its own tags,
    /// calculations and translations. It is written as JSON or as DataContract XML.
    /// </summary>
    [DataContract]
    public class ReportTemplateDocument : IReportTemplateDocument
    {
        [DataMember(Name = "Header")]
        private List<IBlockElement> _header;

        [DataMember(Name = "Blocks")]
        private List<IBlockElement> _blocks;

        [DataMember(Name = "Footer")]
        private List<IBlockElement> _footer;

        /// <summary>
        /// An empty A4 template.
        /// </summary>
        public ReportTemplateDocument()
        {
            SetDefaults();
        }

        /// <summary>
        /// Raised when the element being edited changes; the sender is the new element, or the
        /// document when there is none.
        /// </summary>
        public event EventHandler CurrentElementChanged;

        /// <summary>
        /// Raised when the page size or margins change.
        /// </summary>
        public event EventHandler PageSizeChanged;

        /// <summary>
        /// Raised when the header or footer height changes.
        /// </summary>
        public event EventHandler HeightChanged;

        /// <summary>
        /// Unique id of the template.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// The document has no parent.
        /// </summary>
        public IReportElement Parent
        {
            get => null;
            set { }
        }

        /// <summary>
        /// Name of the template (its file name without extension).
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Whether the user made the template; set by whoever lists the templates.
        /// </summary>
        public bool IsCustom { get; set; }

        /// <summary>
        /// When the template was last saved.
        /// </summary>
        [DataMember]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// Blocks of the page header.
        /// </summary>
        public IReadOnlyList<IBlockElement> Header => _header;

        /// <summary>
        /// Blocks of the page body.
        /// </summary>
        public IReadOnlyList<IBlockElement> Blocks => _blocks;

        /// <summary>
        /// Blocks of the page footer.
        /// </summary>
        public IReadOnlyList<IBlockElement> Footer => _footer;

        /// <summary>
        /// Size of the page.
        /// </summary>
        [DataMember]
        public RTPageSize PageSize { get; set; }

        /// <summary>
        /// Page margins.
        /// </summary>
        [DataMember]
        public RTThickness PagePadding { get; set; }

        /// <summary>
        /// Distance of the header from the top of the page.
        /// </summary>
        [DataMember]
        public double HeaderDistance { get; set; }

        /// <summary>
        /// Distance of the footer from the bottom of the page.
        /// </summary>
        [DataMember]
        public double FooterDistance { get; set; }

        /// <summary>
        /// Fixed height of the header, or null to follow its blocks.
        /// </summary>
        [DataMember]
        public double? HeaderHeight { get; set; }

        /// <summary>
        /// Fixed height of the footer, or null to follow its blocks.
        /// </summary>
        [DataMember]
        public double? FooterHeight { get; set; }

        /// <summary>
        /// Whether the report is printed light on black.
        /// </summary>
        [DataMember]
        public bool InvertColor { get; set; }

        /// <summary>
        /// The tags the user added, by name.
        /// </summary>
        [DataMember]
        public Dictionary<string, ElementTag> Tags { get; set; }

        /// <summary>
        /// The user-defined calculations.
        /// </summary>
        [DataMember]
        public HashSet<CustomizeCalculation> CustomizeCalculations { get; set; }

        /// <summary>
        /// Translations of the template's own keywords: language, then keyword, then text.
        /// </summary>
        [DataMember]
        public Dictionary<string, Dictionary<string, string>> CustomizeTranslation { get; set; }

        /// <summary>
        /// Keywords used as scan comments.
        /// </summary>
        [DataMember]
        public HashSet<string> CustomizeComments { get; set; }

        /// <summary>
        /// Keywords used as report comments.
        /// </summary>
        [DataMember]
        public HashSet<string> CustomizeReportComments { get; set; }

        /// <summary>
        /// Reads a template, as DataContract XML when the file ends in ".xml" and as JSON
        /// otherwise; null when it cannot be read.
        /// </summary>
        public static IReportTemplateDocument Load(string filePath)
        {
            IReportTemplateSerializer serializer = string.Equals(Path.GetExtension(filePath), ".xml", StringComparison.OrdinalIgnoreCase)
                ? new ReportTemplateDataContractSerializer()
                : new ReportTemplateJsonSerializer();
            return serializer.DeSerialize(filePath);
        }

        /// <summary>
        /// Writes the template with the given serializer.
        /// </summary>
        public void Save(string filePath, IReportTemplateSerializer serializer)
        {
            serializer.Serialize(filePath, this);
        }

        /// <summary>
        /// Deep copy of the template.
        /// </summary>
        public ReportTemplateDocument Clone()
        {
            var copy = ReportTemplateJsonSerializer.Copy(this);
            copy.IsCustom = IsCustom;
            return copy;
        }

        /// <summary>
        /// Deep copy of the template kept as an undo or redo step.
        /// </summary>
        public ReportTemplateDocument CloneForUndoRedo()
        {
            return Clone();
        }

        IReportTemplateDocument IReportTemplateDocument.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// A new element of type T held by the given parent (the parent does not list it yet).
        /// </summary>
        public static T CreateElement<T>(IReportElement parent = null) where T : ReportElement, new()
        {
            return new T { Parent = parent };
        }

        /// <summary>
        /// Every element of the header, body and footer: blocks, cells and what they hold.
        /// </summary>
        public IEnumerable<IElement> GetAllElements()
        {
            return _header.Concat(_blocks).Concat(_footer).SelectMany(GetElements);
        }

        /// <summary>
        /// Appends a block to the body.
        /// </summary>
        public void AddBlock(IBlockElement block)
        {
            Insert(_blocks, block, _blocks.Count);
        }

        /// <summary>
        /// Inserts a block into the body.
        /// </summary>
        public void InsertBlock(IBlockElement block, int index)
        {
            Insert(_blocks, block, index);
        }

        /// <summary>
        /// Removes a block from the body, header or footer.
        /// </summary>
        public void RemoveBlock(IBlockElement block)
        {
            foreach (var list in new[] { _blocks, _header, _footer })
            {
                if (list.Remove(block))
                {
                    ReportTemplateBody.Reindex(list);
                }
            }
        }

        /// <summary>
        /// Appends a block to the header.
        /// </summary>
        public void AddHeaderBlock(IBlockElement block)
        {
            Insert(_header, block, _header.Count);
        }

        /// <summary>
        /// Inserts a block into the header.
        /// </summary>
        public void InsertHeaderBlock(IBlockElement block, int index)
        {
            Insert(_header, block, index);
        }

        /// <summary>
        /// Appends a block to the footer.
        /// </summary>
        public void AddFooterBlock(IBlockElement block)
        {
            Insert(_footer, block, _footer.Count);
        }

        /// <summary>
        /// Inserts a block into the footer.
        /// </summary>
        public void InsertFooterBlock(IBlockElement block, int index)
        {
            Insert(_footer, block, index);
        }

        /// <summary>
        /// Adds a user tag under its name.
        /// </summary>
        public void AddTag(ElementTag tag)
        {
            Tags[tag.Name] = tag;
        }

        /// <summary>
        /// Removes a user tag.
        /// </summary>
        public void RemoveTag(ElementTag tag)
        {
            Tags.Remove(tag.Name);
        }

        /// <summary>
        /// Tells listeners that the element being edited is now the given one (or none).
        /// </summary>
        public void RaiseCurrentElementChanged(IReportElement element = null)
        {
            CurrentElementChanged?.Invoke((object)element ?? this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells listeners that the page size or margins changed.
        /// </summary>
        public void RaisePageSizeChanged()
        {
            PageSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells listeners that the header or footer height changed.
        /// </summary>
        public void RaiseHeightChanged()
        {
            HeightChanged?.Invoke(this, EventArgs.Empty);
        }

        private static IEnumerable<IElement> GetElements(IElement element)
        {
            yield return element;
            var children = element is RTGrid grid
                ? grid.Cells.Values.Cast<IElement>()
                : element is ICell cell
                    ? cell.Blocks
                    : (element as Paragraph)?.Elements ?? Enumerable.Empty<IElement>();
            foreach (var child in children.SelectMany(GetElements))
            {
                yield return child;
            }
        }

        private void Insert(List<IBlockElement> list, IBlockElement block, int index)
        {
            block.Parent = this;
            list.Insert(index, block);
            ReportTemplateBody.Reindex(list);
        }

        private void SetDefaults()
        {
            Id = Guid.NewGuid().ToString();
            _header = new List<IBlockElement>();
            _blocks = new List<IBlockElement>();
            _footer = new List<IBlockElement>();
            PageSize = new RTPageSize();
            PagePadding = new RTThickness(50);
            HeaderDistance = 20;
            FooterDistance = 20;
            Tags = new Dictionary<string, ElementTag>();
            CustomizeCalculations = new HashSet<CustomizeCalculation>();
            CustomizeTranslation = new Dictionary<string, Dictionary<string, string>>();
            CustomizeComments = new HashSet<string>();
            CustomizeReportComments = new HashSet<string>();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaults();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ReportTemplateBody.Adopt(this, _header);
            ReportTemplateBody.Adopt(this, _blocks);
            ReportTemplateBody.Adopt(this, _footer);
        }
    }
}
