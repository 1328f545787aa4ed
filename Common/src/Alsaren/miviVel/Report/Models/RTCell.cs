using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A cell of a table: blocks, background, borders and alignment.
    /// </summary>
    [DataContract]
    public class RTCell : ReportElement, ICell
    {
        [DataMember(Name = "Blocks")]
        private List<IBlockElement> _blocks = new List<IBlockElement>();

        /// <summary>
        /// An empty cell with no parent.
        /// </summary>
        public RTCell()
        {
            SetDefaults();
        }

        /// <summary>
        /// An empty cell held by the given grid.
        /// </summary>
        public RTCell(IReportElement parent) : base(parent)
        {
            SetDefaults();
        }

        /// <summary>
        /// The blocks in order.
        /// </summary>
        public IReadOnlyList<IBlockElement> Blocks => _blocks;

        /// <summary>
        /// Background colour; transparent white by default.
        /// </summary>
        [DataMember]
        public RTColor Background { get; set; }

        /// <summary>
        /// The four borders.
        /// </summary>
        [DataMember]
        public RTBorders Borders { get; set; }

        /// <summary>
        /// How the height of the cell's rows is taken.
        /// </summary>
        [DataMember]
        public WidthTypeEnum HeightType { get; set; }

        /// <summary>
        /// How the width of the cell's columns is taken.
        /// </summary>
        [DataMember]
        public WidthTypeEnum WidthType { get; set; }

        /// <summary>
        /// Appends a block and makes this cell its parent.
        /// </summary>
        public void AddBlock(IBlockElement block)
        {
            InsertBlock(block, _blocks.Count);
        }

        /// <summary>
        /// Inserts a block at an index and makes this cell its parent.
        /// </summary>
        public void InsertBlock(IBlockElement block, int index)
        {
            block.Parent = this;
            _blocks.Insert(index, block);
            ReportTemplateBody.Reindex(_blocks);
        }

        /// <summary>
        /// Removes a block.
        /// </summary>
        public void RemoveBlock(IBlockElement block)
        {
            _blocks.Remove(block);
            ReportTemplateBody.Reindex(_blocks);
        }

        private void SetDefaults()
        {
            Background = new RTColor(0, 255, 255, 255);
            Borders = new RTBorders();
            HeightType = WidthTypeEnum.Fit;
            WidthType = WidthTypeEnum.Fixed;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaults();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _blocks = _blocks ?? new List<IBlockElement>();
            ReportTemplateBody.Adopt(this, _blocks);
        }
    }
}
