/*
 * Builds the tree of feature rows in a worksheet: a FeatureRow holds a FeatureCell per column,
 * plus child ValueRows for its measured values and child FeatureRows for nested features. Add
 * walks an IMeasuredFeature recursively. It creates each row the first time it is seen, registers
 * the new row with FeatureNode against the current last row of the subtree, and then fills that
 * row's cell for the given column. Column removal, null replacement and statistic changes cascade
 * down the whole subtree. OnUpdate does nothing here, because only value rows compute results.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    public class FeatureRow : WorkSheetRow
    {
        /// <summary>
        /// Level is the nesting depth: a root row is 0 and each child feature row is one deeper
        /// than its parent.
        /// </summary>
        internal FeatureRow(FeatureNode featureNode, FeatureRow parent, String rowId)
            : base(featureNode, parent, rowId)
        {
            if (Parent != null)
            {
                Level = Parent.Level + 1;
            }
            else
            {
                Level = 0;
            }

            ChildValueRows = new NamedList<ValueRow>(null);
            ChildFeatureRows = new NamedList<FeatureRow>(null);
        }

        internal static readonly String TypeName = "FeatureRow";

        internal NamedList<ValueRow> ChildValueRows { get; private set; }

        internal NamedList<FeatureRow> ChildFeatureRows { get; private set; }
        
        /// <summary>
        /// Follows the last child feature row downwards to find the deepest last row of this
        /// subtree. Value rows count only when a feature has no child feature rows. Example: row A
        /// with value rows V1 and V2 and child B holding V3 yields V3; if B held no rows it would
        /// yield B.
        /// </summary>
        internal WorkSheetRow GetLastRow()
        {
            if (ChildFeatureRows.Count == 0 && ChildValueRows.Count == 0)
            {
                return this;
            }

            if (ChildFeatureRows.Count == 0)
            {
                return ChildValueRows.LastOrDefault();
            }

            return ChildFeatureRows.LastOrDefault().GetLastRow();
        }

        /// <summary>
        /// Feature rows keep no aggregate result, so cell changes that reach Update do nothing
        /// here.
        /// </summary>
        protected override void OnUpdate()
        {
        }

        /// <summary>
        /// Clears this row first and then every descendant, so no row in the subtree keeps a cell
        /// for the removed column.
        /// </summary>
        internal override void RemoveAt(WorkSheetColumn column)
        {
            base.RemoveAt(column);
            foreach (var valueRow in ChildValueRows)
            {
                valueRow.RemoveAt(column);
            }
            foreach (var featureRow in ChildFeatureRows)
            {
                featureRow.RemoveAt(column);
            }
        }

        /// <summary>
        /// Same cascade as RemoveAt, but each row keeps the column key with a null cell.
        /// </summary>
        internal override void ReplaceToNull(WorkSheetColumn column)
        {
            base.ReplaceToNull(column);
            foreach (var valueRow in ChildValueRows)
            {
                valueRow.ReplaceToNull(column);
            }
            foreach (var featureRow in ChildFeatureRows)
            {
                featureRow.ReplaceToNull(column);
            }
        }

        /// <summary>
        /// A null feature leaves all rows and cells unchanged.
        /// </summary>
        internal void Add(WorkSheetColumn column, IMeasuredFeature feature)
        {
            if (feature == null)
            {
                return;
            }

            IWorkSheetCell measureCell;
            Cells.TryGetValue(column, out measureCell);
            var measuredFeatureCell = measureCell as FeatureCell;

            // A cell of another type, or no cell, is replaced by a new FeatureCell, and base.Add
            // deactivates the old one. An existing FeatureCell is kept, and only its Feature is
            // swapped.
            if (measuredFeatureCell == null)
            {
                measuredFeatureCell = new FeatureCell(column, this, feature);
                base.Add(column, measuredFeatureCell);
            }
            measuredFeatureCell.Feature = feature;
            foreach (var pair in feature.Values)
            {
                // Only non-null values flagged WorksheetAffinity get a value row.
                if (pair.Value != null && pair.Value.WorksheetAffinity)
                {
                    Add(column, pair.Value);
                }
            }


            foreach (var kvp in feature.ChildFeatures)
            {
                // Keys are prefixed with this row's name, e.g. name "F1" and child key "2" give
                // "F1_2", so equal child keys under different parents stay distinct.
                var childKey = string.Format("{0}_{1}", Name, kvp.Key);
                var childFeatureRow = ChildFeatureRows.TryGetItem(childKey);
                if (childFeatureRow == null)
                {
                    childFeatureRow = new FeatureRow(FeatureNode, this, childKey);
                    // The anchor is taken before the new row joins ChildFeatureRows; afterwards
                    // GetLastRow would return the empty new row itself.
                    var previousRow = GetLastRow();
                    ChildFeatureRows.Add(childFeatureRow);
                    FeatureNode.AddRow(previousRow, childFeatureRow);
                }

                childFeatureRow.Add(column, kvp.Value);
            }
        }

        /// <summary>
        /// Single-child form of the loop in Add: finds or creates the row keyed "{Name}_{childKey}"
        /// and fills it for the column.
        /// </summary>
        internal void AddChild(WorkSheetColumn column, string childKey, IMeasuredFeature childFeature)
        {
            var key = string.Format("{0}_{1}", Name, childKey);
            var childFeatureRow = ChildFeatureRows.TryGetItem(key);
            if (childFeatureRow == null)
            {
                childFeatureRow = new FeatureRow(FeatureNode, this, key);
                var previousRow = GetLastRow();
                ChildFeatureRows.Add(childFeatureRow);
                FeatureNode.AddRow(previousRow, childFeatureRow);
            }

            childFeatureRow.Add(column, childFeature);
        }

        internal void Add(WorkSheetColumn column, ValueBase measuredValue)
        {
            if (measuredValue == null)
            {
                return;
            }

            // Keyed by this row's name and the value's Description, e.g. "F1,Length", so the same
            // value from different columns lands in one row.
            var valueKey = string.Format("{0},{1}", Name, measuredValue.Description);
            var valueRow = ChildValueRows.TryGetItem(valueKey);
            if (valueRow == null)
            {
                valueRow = new ValueRow(FeatureNode, this, valueKey, measuredValue.Name, measuredValue.Description,
                    measuredValue.OutputUnit, measuredValue.BriefDescription);

                // The anchor is the last existing value row, or this row when there is none, and
                // it is read before the new row is appended.
                var previousRow = ChildValueRows.LastOrDefault() ?? (WorkSheetRow)this;
                FeatureNode.AddRow(previousRow, valueRow);

                ChildValueRows.Add(valueRow);
            }

            // CreateValueCell returns null for other value kinds, and the column key is then
            // stored with a null cell.
            var cell = CreateValueCell(column, valueRow, measuredValue);
            valueRow.Add(column, cell);
        }

        private static IWorkSheetCell CreateValueCell(WorkSheetColumn column, ValueRow row, ValueBase value)
        {
            var floatValue = value as FloatValue;
            if (floatValue != null)
            {
                return new FloatValueCell(column, row, floatValue);
            }

            var stringValue = value as StringValue;
            if (stringValue != null)
            {
                return new StringValueCell(column, row, stringValue);
            }

            return null;
        }

        /// <summary>
        /// Only forwards the switch to every descendant row.
        /// </summary>
        internal override void OnStatisticChanged()
        {
            foreach (var featureRow in ChildFeatureRows)
            {
                featureRow.OnStatisticChanged();
            }
            foreach (var valueRow in ChildValueRows)
            {
                valueRow.OnStatisticChanged();
            }
        }
        /// <summary>
        /// The TypeName "FeatureRow" attribute is what makes WorkSheetRow.Deserialize rebuild a
        /// FeatureRow.
        /// </summary>
        internal override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var node = base.Serialize(xmlDoc);
            if (node != null)
            {
                node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            }
            return node;
        }
    }
}
