/*
 * A worksheet cell bound to one measured feature. It keeps the owning FeatureRow in step with that
 * feature. Setting Feature subscribes the cell to the feature's value events and child-feature
 * events. Each add, remove or replace from those events is then mirrored into the row's child
 * value rows or child feature rows, at this cell's column only. OnDeActivate removes both
 * subscriptions. Rows are found by keys built from the row name plus the value description or the
 * child feature name.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    class FeatureCell : WorkSheetCell<FeatureRow>
    {
        private readonly FeatureRow _featureRow;

        /// <summary>
        /// Holds the feature whose events this cell is subscribed to. It changes only through the
        /// Feature setter, which keeps the subscriptions in step.
        /// </summary>
        private IMeasuredFeature _feature;
        internal IMeasuredFeature Feature
        {
            get { return _feature; }
            set
            {
                // The reference check stops a repeated assignment of the same feature from
                // subscribing its handlers twice.
                if (!ReferenceEquals(_feature, value))
                {
                    if (_feature != null)
                    {
                        // Unsubscribes from the old feature first, so its later changes no longer
                        // reach this cell.
                        _feature.ValuesChanged -= OnValuesChanged;
                        _feature.ChildFeaturesChanged -= OnChildFeaturesChanged;
                    }
                    _feature = value;
                    if (_feature != null)
                    {
                        _feature.ValuesChanged += OnValuesChanged;
                        _feature.ChildFeaturesChanged += OnChildFeaturesChanged;
                    }

                    // The cell shows the creator description only when CreatorName and
                    // LogicalCreatorName differ. Otherwise, or with no feature, the description is
                    // empty.
                    Description = (_feature != null && !string.Equals(_feature.CreatorName, _feature.LogicalCreatorName))
                                   ? _feature.CreatorDescription : string.Empty;
                }
            }
        }

        internal FeatureCell(WorkSheetColumn column, FeatureRow row, IMeasuredFeature feature)
            : base(column, row)
        {
            _featureRow = row;
            Feature = feature;
        }

        /// <summary>
        /// Only the ModifiedItems of one change are applied. Each touches this column alone, so the
        /// other cells of the same value row are kept.
        /// </summary>
        private void OnValuesChanged(object sender, DictionaryChangedArgs<string, ValueBase> e)
        {
            foreach (var item in e.ModifiedItems)
            {
                if (item.Action == ValueChangedAction.Remove)
                {
                    if (item.OldValue != null)
                    {
                        // The key is the row name, a comma, and the old value's description. If no
                        // value row is found under it, the removal is ignored.
                        string valueKey = string.Format("{0},{1}", _featureRow.Name, item.OldValue.Description);

                        var valueRow = _featureRow.ChildValueRows.TryGetItem(valueKey);
                        if (valueRow != null)
                        {
                            valueRow.RemoveAt(Column);
                            // The row itself is dropped from the feature node only when its last
                            // column entry has gone.
                            if (valueRow.IsEmpty)
                            {
                                _featureRow.FeatureNode.RemoveRow(valueRow);
                            }
                        }
                    }
                }
                else if (item.Action == ValueChangedAction.Add)
                {
                    // Values without WorksheetAffinity are never added to the worksheet.
                    if (item.NewValue != null && item.NewValue.WorksheetAffinity)
                    {
                        _featureRow.Add(Column, item.NewValue);
                    }
                }
                else if (item.Action == ValueChangedAction.Replace)
                {
                    // If the new value is missing or not shown in worksheets, this column's entry
                    // is blanked rather than removed, so the row stays. A replace with neither old
                    // nor shown new value does nothing.
                    if (item.OldValue != null && (item.NewValue == null || !item.NewValue.WorksheetAffinity))
                    {
                        string valueKey = string.Format("{0},{1}", _featureRow.Name, item.OldValue.Description);
                        var valueRow = _featureRow.ChildValueRows.TryGetItem(valueKey);
                        if (valueRow != null)
                        {
                            valueRow.ReplaceToNull(Column);
                        }
                    }
                    else if(item.NewValue != null && item.NewValue.WorksheetAffinity)
                    {
                        _featureRow.Add(Column, item.NewValue);
                    }

                }
            }
        }

        private void OnChildFeaturesChanged(object sender, DictionaryChangedArgs<string, IMeasuredFeature> e)
        {
            foreach (var item in e.ModifiedItems)
            {
                // Child feature rows use an underscore key, the row name and the child name,
                // unlike the comma key used for value rows.
                string childFeatureRowKey = string.Format("{0}_{1}", _featureRow.Name, item.Name);
                var childFeatureRow = _featureRow.ChildFeatureRows.TryGetItem(childFeatureRowKey);
                if (item.Action == ValueChangedAction.Remove)
                {
                    if (childFeatureRow != null)
                    {
                        childFeatureRow.RemoveAt(Column);
                        if (childFeatureRow.IsEmpty)
                        {
                            _featureRow.FeatureNode.RemoveRow(childFeatureRow);
                        }
                    }
                }
                else if (item.Action == ValueChangedAction.Add)
                {
                    // Add passes NewValue to AddChild without a null check.
                    _featureRow.AddChild(Column, item.Name, item.NewValue);
                }
                else if (item.Action == ValueChangedAction.Replace)
                {
                    // The entry is blanked only when an existing row loses its feature. Every
                    // other replace, including one whose row was not found, goes to AddChild with
                    // the new feature.
                    if (childFeatureRow != null && item.NewValue == null && item.OldValue != null)
                    {
                        childFeatureRow.ReplaceToNull(Column);
                    }
                    else
                    {
                        _featureRow.AddChild(Column, item.Name, item.NewValue);
                    }

                }
            }
        }

        /// <summary>
        /// Unsubscribes but leaves _feature set. Assigning the same feature again afterwards does
        /// not resubscribe, because the setter skips identical references.
        /// </summary>
        protected override void OnDeActivate()
        {
            if (_feature != null)
            {
                _feature.ValuesChanged -= OnValuesChanged;
                _feature.ChildFeaturesChanged -= OnChildFeaturesChanged;
            }
        }
    }
}
