/*
 * Base for every worksheet row. It holds one cell per column in a notifying dictionary, links to
 * its parent FeatureRow and its FeatureNode, and can pause its updates. Any change to the cell
 * dictionary runs Update, which calls the subclass OnUpdate unless this row or an ancestor is
 * paused, and then raises CellsChanged. Serialize writes a row element with its id, optional texts
 * and parent id. Deserialize rebuilds a FeatureRow or ValueRow from that element and attaches it
 * to a parent already present in FeatureNode.Rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public abstract class WorkSheetRow : INamedObject<String>
    {
        public event EventHandler IsWorkingChanged;

        public event EventHandler<DictionaryChangedArgs<WorkSheetColumn, IWorkSheetCell>> CellsChanged;

        private readonly NotifyDictionary<WorkSheetColumn, IWorkSheetCell> _cells;

        private readonly ProcessingBreaker _updateLocker;

        /// <summary>
        /// Rows start as working, which is why Serialize writes IsWorking only when it is false.
        /// </summary>
        private Boolean _isWorking = true;

        protected WorkSheetRow(FeatureNode featureNode, FeatureRow parent, string rowId, string description = null, string briefDesc = null)
        {
            // OnCellsCollectionChanged is passed as the dictionary's change callback, so Add,
            // RemoveAt and ReplaceToNull each lead to a recompute.
            _cells = new NotifyDictionary<WorkSheetColumn, IWorkSheetCell>(OnCellsCollectionChanged);
            Description = description;
            BriefDescription = briefDesc;
            FeatureNode = featureNode;
            Name = rowId;
            Parent = parent;
            _updateLocker = new ProcessingBreaker();
        }

        public FeatureRow Parent
        {
            get;
            private set;
        }

        public FeatureNode FeatureNode
        {
            get;
            private set;
        }

        public String Name
        {
            get;
            private set;
        }

        public Int32 Level
        {
            get;
            protected set;
        }

        public String Description
        {
            get;
            private set;
        }

        public String BriefDescription
        {
            get;
            private set;
        }

        public Boolean IsWorking
        {
            get { return _isWorking; }
            set
            {
                if (_isWorking != value)
                {
                    _isWorking = value;
                    OnIsWorkingChanged();
                }
            }
        }

        public IReadableDictionary<WorkSheetColumn, IWorkSheetCell> Cells
        {
            get { return _cells; }
        }

        internal Boolean IsBreakUpdate
        {
            // A pause is inherited: when a feature row is paused, every row beneath it reports
            // true as well.
            get { return (Parent == null) ? _updateLocker.Paused : Parent.IsBreakUpdate || _updateLocker.Paused; }
        }

        internal Boolean IsEmpty
        {
            get { return _cells.Count == 0; }
        }

        public StatisticEnum Statistic
        {
            get { return FeatureNode.Statistic; }
        }

        protected virtual void OnIsWorkingChanged()
        {
            if (IsWorkingChanged != null)
                IsWorkingChanged(this, EventArgs.Empty);
        }

        internal abstract void OnStatisticChanged();

        internal void Update()
        {
            // While paused this returns without recomputing, so the cached results keep their old
            // values until a later Update or OnUpdate call.
            if (IsBreakUpdate)
            {
                return;
            }
            OnUpdate();
        }

        /// <summary>
        /// While _updateLocker reports Paused, Update on this row and on all its descendants
        /// returns early.
        /// </summary>
        internal IDisposable CreateUpdateBreaker()
        {
            return _updateLocker.PauseProcessing();
        }

        protected abstract void OnUpdate();

        /// <summary>
        /// The previous cell for the column is deactivated before it is overwritten, so it stops
        /// reacting to its value. This is skipped when the previous cell is the same cell or null.
        /// </summary>
        internal void Add(WorkSheetColumn column, IWorkSheetCell cell)
        {
            IWorkSheetCell existing;
            if (_cells.TryGetValue(column, out existing) && existing != cell && existing != null)
            {
                existing.DeActivate();
            }
            _cells[column] = cell;
        }

        /// <summary>
        /// Deactivates the cell and drops the column key entirely.
        /// </summary>
        internal virtual void RemoveAt(WorkSheetColumn column)
        {
            IWorkSheetCell existing;
            if (_cells.TryGetValue(column, out existing) && existing != null)
            {
                existing.DeActivate();
            }
            _cells.Remove(column);
        }

        /// <summary>
        /// Deactivates the cell but keeps the column key with a null cell.
        /// </summary>
        internal virtual void ReplaceToNull(WorkSheetColumn column)
        {
            IWorkSheetCell existing;
            if (_cells.TryGetValue(column, out existing) && existing != null)
            {
                existing.DeActivate();
            }
            _cells[column] = null;
        }

        /// <summary>
        /// Update runs before the handlers are called, so they see recomputed results.
        /// </summary>
        protected virtual void OnCellsCollectionChanged(Object sender, DictionaryChangedArgs<WorkSheetColumn, IWorkSheetCell> e)
        {
            Update();
            var handler = CellsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Description, BriefDescription and Parent are written only when set. IsWorking is written
        /// only when false, because Deserialize defaults it to true.
        /// </summary>
        internal virtual XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = xmlDoc.CreateElement("row");
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "RowId", Name));
            if (!string.IsNullOrEmpty(Description))
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", Description));
            }
            if (!string.IsNullOrEmpty(BriefDescription))
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefDescription", BriefDescription));
            }
            if (IsWorking == false)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking", IsWorking));
            }
            if (Parent != null)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Parent", Parent.Name));
            }
            return node;
        }

        /// <summary>
        /// Returns null when featureNode or xmlElement is null, when TypeName matches neither row
        /// type, or when a ValueRow's parent is not found.
        /// </summary>
        internal static WorkSheetRow Deserialize(FeatureNode featureNode, XmlElement xmlElement)
        {
            WorkSheetRow row = null;
            if (featureNode != null && xmlElement != null)
            {
                var typeName = SerializeHelper.ParseAttributeValue(xmlElement, "TypeName", string.Empty);
                var rowId = SerializeHelper.ParseAttributeValue(xmlElement, "RowId", string.Empty);
                var isWorking = SerializeHelper.ParseAttributeValue(xmlElement, "IsWorking", true);
                var parentRowId = SerializeHelper.ParseAttributeValue(xmlElement, "Parent", string.Empty);

                // The parent is looked up by RowId in featureNode.Rows, so a parent must be in
                // that list before its children are read.
                var parentRow = featureNode.Rows.TryGetItem(parentRowId) as FeatureRow;

                if (string.Equals(typeName, FeatureRow.TypeName))
                {
                    // A FeatureRow whose parent is not found becomes a root row at Level 0.
                    var featureRow = new FeatureRow(featureNode, parentRow, rowId) { IsWorking = isWorking };
                    if (parentRow != null)
                    {
                        parentRow.ChildFeatureRows.Add(featureRow);
                    }
                    row = featureRow;
                }
                else if (string.Equals(typeName, ValueRow.TypeName) && parentRow != null)
                {
                    var description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
                    var briefDesc = SerializeHelper.ParseAttributeValue(xmlElement, "BriefDescription", string.Empty);
                    var valueName = SerializeHelper.ParseAttributeValue(xmlElement, "ValueName", string.Empty);
                    // default(Unit) is passed as the fallback, and ValueRow's constructor then
                    // asks that unit for its convertible units.
                    var unit = SerializeHelper.ParseAttributeValue(xmlElement, "Unit", default(Unit));

                    var valueRow = new ValueRow(featureNode, parentRow, rowId, valueName, description, unit, briefDesc);
                    parentRow.ChildValueRows.Add(valueRow);
                    row = valueRow;
                }
            }
            return row;
        }

        /// <summary>
        /// Detaches every non-null cell; the cells themselves stay in the dictionary.
        /// </summary>
        internal void DeActivate()
        {
            foreach (var cellPair in Cells)
            {
                if (cellPair.Value != null)
                {
                    cellPair.Value.DeActivate();
                }
            }
        }
    }
}
