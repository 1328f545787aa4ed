/*
 * Keeps a worksheet table of measured features: each child feature gets a column keyed by its Guid
 * and a row keyed by its name, and the same name can gather several columns. OnChildNodesChanged
 * feeds AddColumn and RemoveColumn, which update `_rows` and `_columns` together so cells never
 * point at a missing column. Statistic and working-state changes are pushed down to the rows and
 * then raised as events. Rows and columns also round-trip through XML, and Initailize refills an
 * empty node from a serialized element.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.WorkSheets;

#endregion

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FeatureNode : ResultsNode<IMeasuredFeature>, ISerializableData
    {
        #region Fields

        /// <summary>
        /// Upper bound and fallback for the column count; the constructor never allows more than
        /// this.
        /// </summary>
        public static readonly int DefaultMaxColumnsCount = 5;
        /// <summary>
        /// Flat list of every row in the node, top-level and nested; parent and child links live on
        /// the rows themselves.
        /// </summary>
        private readonly NamedList<WorkSheetRow> _rows;
        private readonly NamedList<Guid, WorkSheetColumn> _columns;
        /// <summary>
        /// Paused while child nodes are added or removed, so OnWorkingItemsChanged returns early
        /// instead of refreshing rows after each column change.
        /// </summary>
        private readonly ProcessingBreaker _workingItemsChangedBreaker;
        private const string TypeName = "WorkSheet.FeatureNode";

        #endregion

        #region Properties

        public INamedList<WorkSheetRow> Rows
        {
            get
            {
                return _rows;
            }
        }

        public INamedList<Guid, WorkSheetColumn> Columns
        {
            get
            {
                return _columns;
            }
        }

        private StatisticEnum _statistic;
        private readonly int _maxColumnsCount;
        public event EventHandler WorkingItemsChanged;
        public event EventHandler StatisticChanged;

        public StatisticEnum Statistic
        {
            get
            {
                return _statistic;
            }
            set
            {
                // Only a real change notifies rows and listeners; setting the same value again
                // does nothing.
                if (_statistic != value)
                {
                    _statistic = value;
                    OnStatisticChanged();
                }
            }
        }

        public string Description { get; protected set; }

        string ISerializableData.TypeName
        {
            get
            {
                return TypeName;
            }
        }

        #endregion

        internal FeatureNode(string name, int? maxColumnsCount = null)
            : base(name, null)
        {
            // Out-of-range requests fall back to the default: 3 gives 3, while 0, negative, null
            // or 8 all give 5.
            _maxColumnsCount = DefaultMaxColumnsCount;
            if (maxColumnsCount != null && maxColumnsCount > 0 &&
                maxColumnsCount <= DefaultMaxColumnsCount)
            {
                _maxColumnsCount = maxColumnsCount.Value;
            }

            StatisticEnum defaultStatistic = StatisticEnum.Average;
            // Without the measure service or its settings, the node starts at Average.
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            if (measureService != null && measureService.Settings != null)
            {
                defaultStatistic = measureService.Settings.DefaultStatistic;
            }
            _statistic = defaultStatistic;
            _workingItemsChangedBreaker = new ProcessingBreaker(OnWorkingItemsChanged);

            _rows = new NamedList<WorkSheetRow>(OnRowsChanged, 4);
            _columns = new NamedList<Guid, WorkSheetColumn>(OnColumnsChanged, 4);
        }

        public event EventHandler<CollectionChangedArgs<WorkSheetRow>> RowsChanged;

        public event EventHandler<CollectionChangedArgs<WorkSheetColumn>> ColumnsChanged;

        protected override void OnChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            base.OnChildNodesChanged(e);

            // Removals run before additions, so a feature that is both removed and added in one
            // change ends up with a fresh column.
            using (_workingItemsChangedBreaker.PauseProcessing())
            {
                foreach (var item in e.RemovedItems)
                {
                    RemoveColumn(item);
                }
                foreach (var item in e.AddedItems)
                {
                    AddColumn(item);
                }
            }
        }

        /// <summary>
        /// Ensures a column for the feature's Guid and a FeatureRow for its Name, then puts the
        /// feature in that row under that column; a repeated feature reuses both.
        /// </summary>
        private void AddColumn(IMeasuredFeature measuredFeature)
        {
            if (measuredFeature == null)
            {
                return;
            }
            var column = _columns.TryGetItem(measuredFeature.Guid);
            if (column == null)
            {
                using (_columns.LockOnCollectionChanged())
                {
                    // Evicts the oldest column when full: with a limit of 5 and five columns,
                    // adding a sixth feature removes `_columns[0]` and its cells from every row
                    // first.
                    if (_columns.Count >= _maxColumnsCount)
                    {
                        RemoveColumn(_columns[0]);
                    }
                    // New columns start as working.
                    column = new WorkSheetColumn(this, measuredFeature.Guid) { IsWorking = true };
                    _columns.Add(column);
                }
            }

            // Rows are matched by name, so features with the same Name share one row, each in its
            // own column.
            var row = _rows.TryGetItem(measuredFeature.Name) as FeatureRow;
            if (row == null)
            {
                row = new FeatureRow(this, null, measuredFeature.Name);
                _rows.Add(row);
            }
            // The cell is added inside the row's update breaker scope.
            using (row.CreateUpdateBreaker())
            {
                row.Add(column, measuredFeature);
            }
        }

        /// <summary>
        /// Finds the column by the feature's Guid and does nothing if none exists; otherwise it
        /// clears that column's cell in every row before dropping the column.
        /// </summary>
        private void RemoveColumn(IMeasuredFeature measuredFeature)
        {
            if (measuredFeature == null)
            {
                return;
            }
            var column = _columns.TryGetItem(measuredFeature.Guid);
            if (column == null)
            {
                return;
            }
            foreach (var workSheetRow in _rows)
            {
                workSheetRow.RemoveAt(column);
            }
            _columns.Remove(column);
        }

        /// <summary>
        /// Overload used for eviction, when the column object is already at hand.
        /// </summary>
        private void RemoveColumn(WorkSheetColumn column)
        {
            if (column == null)
            {
                return;
            }
            foreach (var workSheetRow in _rows)
            {
                workSheetRow.RemoveAt(column);
            }
            _columns.Remove(column);
        }

        private void OnStatisticChanged()
        {
            // Every top-level row (Parent null) is told; the rest of each tree is reached
            // through it.
            foreach (var item in Rows.Where(x => x != null && x.Parent == null).ToList())
            {
                item.OnStatisticChanged();
            }
            var eh = StatisticChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        internal void OnWorkingItemsChanged()
        {
            // Returns early while a child-node batch holds the breaker.
            if (_workingItemsChangedBreaker.Paused)
            {
                return;
            }
            foreach (var workSheetRow in Rows)
            {
                workSheetRow.Update();
            }
            var eh = WorkingItemsChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
            // Recomputed after every refresh: the node is working if any column is; with no
            // columns it becomes false.
            IsWorking = Columns.Any(x => x != null && x.IsWorking);
        }

        /// <summary>
        /// Inserts the row right after previousRow in the flat list; if IndexOf reports -1 for an
        /// absent row, the index is 0 and the row goes first.
        /// </summary>
        internal void AddRow(WorkSheetRow previousRow, WorkSheetRow row)
        {
            var index = _rows.IndexOf(previousRow) + 1;
            _rows.Insert(index, row);
        }

        /// <summary>
        /// Detaches the value row from its parent's ChildValueRows before removing it from the flat
        /// list, so neither keeps a stale reference.
        /// </summary>
        internal void RemoveRow(ValueRow row)
        {
            if (row != null && row.Parent != null)
            {
                row.Parent.ChildValueRows.Remove(row);
            }
            _rows.Remove(row);
        }

        /// <summary>
        /// Clears the whole subtree from the flat list first, then unlinks the row from its parent
        /// and removes the row itself.
        /// </summary>
        internal void RemoveRow(FeatureRow row)
        {
            if (row != null)
            {
                RemoveChildRow(row);
                if (row.Parent != null)
                {
                    row.Parent.ChildFeatureRows.Remove(row);
                }
            }
            _rows.Remove(row);
        }

        /// <summary>
        /// Walks the whole subtree, removing value rows and nested feature rows from the flat list.
        /// </summary>
        private void RemoveChildRow(FeatureRow row)
        {
            foreach (var valueRow in row.ChildValueRows)
            {
                RemoveChildRow(valueRow);
            }
            foreach (var featureRow in row.ChildFeatureRows)
            {
                // Nested feature rows are emptied before being removed themselves, so their value
                // rows leave the flat list too.
                RemoveChildRow(featureRow);
                _rows.Remove(featureRow);
            }
        }

        private void RemoveChildRow(ValueRow row)
        {
            _rows.Remove(row);
        }

        #region Serialize / Deserialize
        /// <summary>
        /// Returns null when the object is not a FeatureNode.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var node = obj as FeatureNode;
            return node == null ? null : node.Serialize(xmlDocument);
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var featureNodeEle = xmlDoc.CreateElement("FeatureNode");
            featureNodeEle.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName",
                                                                             TypeName));
            featureNodeEle.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking",
                                                                             IsWorking));
            featureNodeEle.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Statistic",
                                                                             Statistic));
            featureNodeEle.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Name",
                                                                             Name));
            // Columns and Rows are written only when the node has at least one column.
            if (_columns.Count > 0)
            {
                var columns = xmlDoc.CreateElement("Columns");
                foreach (var column in _columns)
                {
                    if (column == null)
                    {
                        continue;
                    }
                    var columnEle = xmlDoc.CreateElement("Column");
                    columnEle.Attributes.Append(SerializeHelper.CreateAttribute(
                        xmlDoc, "Feature", column.Name));
                    // IsWorking is written only when false, matching the reader's default of true.
                    if (!column.IsWorking)
                    {
                        columnEle.Attributes.Append(SerializeHelper.CreateAttribute(
                            xmlDoc, "IsWorking", column.IsWorking));
                    }
                    columns.AppendChild(columnEle);
                }
                featureNodeEle.AppendChild(columns);

                var rows = xmlDoc.CreateElement("Rows");
                foreach (var row in _rows)
                {
                    if (row == null)
                    {
                        continue;
                    }
                    var rowEle = row.Serialize(xmlDoc);
                    if (rowEle != null)
                    {
                        rows.AppendChild(rowEle);
                    }
                }
                featureNodeEle.AppendChild(rows);
            }

            return featureNodeEle;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement == null)
            {
                return null;
            }
            // A deserialized node always gets the default column limit, because no count is
            // passed.
            var node = new FeatureNode(SerializeHelper.ParseAttributeValue(xmlElement, "Name", default(string)));
            node.Initailize(xmlElement, null);
            return node;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            if (xmlElement == null)
            {
                return;
            }
            // Statistic goes through its setter, so a value other than the current one raises
            // StatisticChanged; rows are still empty at that point.
            IsWorking = SerializeHelper.ParseAttributeValue(xmlElement, "IsWorking", false);
            Statistic = SerializeHelper.ParseAttributeValue(xmlElement, "Statistic", StatisticEnum.Average);
            var columns = xmlElement.SelectSingleNode("Columns");
            if (columns != null)
            {
                foreach (XmlElement columnEle in columns.ChildNodes)
                {
                    if (columnEle == null)
                    {
                        continue;
                    }
                    // The Feature attribute is parsed as a Guid; entries that give Guid.Empty are
                    // skipped, and Guids already present are not added twice.
                    var fetureGuid = SerializeHelper.ParseAttributeValue(columnEle, "Feature", Guid.Empty);
                    var columnIsWorking = SerializeHelper.ParseAttributeValue(columnEle, "IsWorking", true);
                    if (fetureGuid.Equals(Guid.Empty))
                    {
                        continue;
                    }
                    var column = _columns.TryGetItem(fetureGuid);
                    if (column == null)
                    {
                        // Columns are added directly, with no eviction, so the column limit is not
                        // applied when loading.
                        column = new WorkSheetColumn(this, fetureGuid) { IsWorking = columnIsWorking };
                        _columns.Add(column);
                    }
                }
            }

            var rows = xmlElement.SelectSingleNode("Rows");
            if (rows != null)
            {
                foreach (XmlElement rowEle in rows.ChildNodes)
                {
                    // Rows are appended in document order; elements that WorkSheetRow.Deserialize
                    // turns into null are dropped.
                    var row = WorkSheetRow.Deserialize(this, rowEle);
                    if (row != null)
                    {
                        _rows.Add(row);
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Re-raises column list changes with this node as the sender.
        /// </summary>
        private void OnColumnsChanged(object sender, CollectionChangedArgs<WorkSheetColumn> e)
        {
            var eh = ColumnsChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Re-raises row list changes with this node as the sender.
        /// </summary>
        private void OnRowsChanged(object sender, CollectionChangedArgs<WorkSheetRow> e)
        {
            var eh = RowsChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Passes deactivation on to every row in the flat list.
        /// </summary>
        internal void DeActivate()
        {
            foreach (var row in Rows)
            {
                row.DeActivate();
            }
        }
    }
}
