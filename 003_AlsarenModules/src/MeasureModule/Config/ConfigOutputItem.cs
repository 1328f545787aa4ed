/*
 * Configuration of one output of a measure item: its selection, its unit and the units it may
 * switch to, its description, related and inverse item keys, and placeholder and indispensable
 * flags, all read from the output meta's parameters. Selection and unit changes are written back.
 * Selecting rebuilds the parent's outputs parameter from every sibling output, and a unit change
 * rewrites the unit parameter. When the parent offers several methods, both changes are copied to
 * each method as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    /// <summary>
    /// Output项配置
    /// </summary>
    public class ConfigOutputItem : INamedObject<string>
    {
        private bool _isSelected;
        private readonly OutputItemMeta _meta;
        private readonly ConfigItem _parent;
        private IList<string> _relativeItemKeys;
        /// <summary>
        /// 自身和解
        /// </summary>
        private IList<string> _inverseItemKeys;
        /// <summary>
        /// 可选择的单位
        /// </summary>
        private readonly NotificationList<Unit> _availableUnits;

        public string Description { get; private set; }

        /// <summary>
        /// 是否被选中（用户界面上的选中）
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    // An indispensable output cannot be deselected; the request is silently
                    // ignored.
                    if (!value && IsIndispensable)
                        return;
                    _isSelected = value;
                    // SelectedChanged fires before the parent's outputs parameter is rewritten.
                    this.SelectedChanged?.Invoke(this, EventArgs.Empty);
                    UpdateOutputsParam();
                }
            }
        }

        public string Name => _meta.Name;

        public IList<string> RelativeItemKeys => _relativeItemKeys;

        /// <summary>
        /// 自身和解（控制A和B选中一起）
        /// </summary>
        public IList<string> InverseItemKeys => _inverseItemKeys;

        /// <summary>
        /// 是否被选中（程序控制是否可以被选中）
        /// </summary>
        public bool IsIndispensable { get; internal set; }

        public EventHandler SelectedChanged;

        public event EventHandler UnitChanged;

        private Unit _unit;
        /// <summary>
        /// 计算结果的单位
        /// </summary>
        public Unit Unit
        {
            get => _unit;
            set
            {
                // Only units listed in AvailableUnits are accepted; any other value, or the
                // current one, is ignored.
                if (_unit != value && _availableUnits.Contains(value))
                {
                    _unit = value;
                    OnUnitChanged();
                }
            }
        }

        public IReadableList<Unit> AvailableUnits => _availableUnits;

        /// <summary>
        /// 是否显示为--
        /// </summary>
        public bool IsPlaceholder { get; private set; }

        #region ctors
        public ConfigOutputItem(OutputItemMeta meta, ConfigItem parent)
        {
            _parent = parent;
            _meta = meta;
            _availableUnits = new NotificationList<Unit>();
            MeasureParam phParam = _meta.Args.TryGetItem(MeasureParam.PlaceholderKey);
            var isPlaceholder = false;
            // A missing or unparsable placeholder value leaves IsPlaceholder false.
            if (phParam != null)
                bool.TryParse(phParam.Value, out isPlaceholder);
            IsPlaceholder = isPlaceholder;
            Initialize();
        }
        #endregion

        #region 方法

        private void Initialize()
        {
            MeasureParam descriptionParam = _meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            if (descriptionParam != null)
            {
                // A description parameter is used even if its value is empty; only a missing
                // parameter falls back to the name.
                Description = descriptionParam.Value;
            }
            else
            {
                Description = Name;
            }
            // outputs
            if (_parent.OutputsParam != null && !string.IsNullOrEmpty(_parent.OutputsParam.Value))
            {
                // The initial selection is set on the field, so no event fires and nothing is
                // rewritten; an output stays unselected when the parent has no saved outputs.
                IList<string> outputs = _parent.OutputsParam.Value.Split(';');
                _isSelected = outputs.Contains(_meta.Name);
            }
            // relativeItems
            _relativeItemKeys = new List<string>();
            MeasureParam relativeParam = _meta.Args.TryGetItem(MeasureParam.RelativeItemsKey);
            if (relativeParam != null && !string.IsNullOrEmpty(relativeParam.Value))
            {
                // Related and inverse keys come from semicolon-separated parameters and stay empty
                // lists when the parameter is missing or empty.
                _relativeItemKeys = relativeParam.Value.Split(';');
            }

            _inverseItemKeys = new List<string>();
            MeasureParam inverseParam = _meta.Args.TryGetItem(MeasureParam.InverseItemsKey);
            if (inverseParam != null && !string.IsNullOrEmpty(inverseParam.Value))
            {
                _inverseItemKeys = inverseParam.Value.Split(';');
            }

            MeasureParam indispensableParam = _meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            bool indispensable;
            if (indispensableParam != null && bool.TryParse(indispensableParam.Value, out indispensable))
            {
                IsIndispensable = indispensable;
            }
            else
            {
                IsIndispensable = false;
            }

            MeasureParam unitParam = _meta.Args.TryGetItem(MeasureParam.UnitKey);
            if (unitParam != null)
            {
                Unit sunit;
                // If the stored text does not parse, the unit keeps the enum's default value, and
                // the convertible units are still derived from that value.
                if (Enum.TryParse(unitParam.Value, out sunit))
                {
                    _unit = sunit;
                }

                var list = UnitExtension.GetConvertibleUnits(Unit);
                _availableUnits.AddRange(list);
            }
            else
            {
                // With no unit parameter, AvailableUnits stays empty, so the Unit setter can never
                // change the unit.
                Logger.WriteLineError("Failed parse unit param from outputitme meta:{0}.{1}", _parent.Name, Description);
            }
        }

        /// <summary>
        /// 目前只支持选择测量方案输出
        /// </summary>
        private void UpdateOutputsParam()
        {
            if (_parent.OutputsParam != null)
            {
                string newOutputs = string.Empty;
                // The text is rebuilt from every sibling output in the parent's order, so the
                // result does not depend on which output changed. Example: Area and Perimeter
                // selected gives "Area;Perimeter"; nothing selected gives an empty string.
                foreach (ConfigOutputItem availableOutput in _parent.AvailableOutputs)
                {
                    if (availableOutput.IsSelected)
                    {
                        newOutputs += availableOutput.Name + ";";
                    }
                }

                if (!string.IsNullOrEmpty(newOutputs))
                    newOutputs = newOutputs.TrimEnd(';');

                _parent.OutputsParam.Value = newOutputs;
                // Each alternative method's outputs parameter receives the same text as the
                // parent's.
                if (_parent is ConfigMultiMethodItem multiMethodItem)
                {
                    foreach (var method in multiMethodItem.AvailableMethods)
                    {
                        method.OutputsParam.Value = newOutputs;
                    }
                }
            }
        }

        private void OnUnitChanged()
        {
            MeasureParam unitParam = _meta.Args.TryGetItem(MeasureParam.UnitKey);
            if (unitParam == null)
            {
                Logger.WriteLineError("Failed parse unit param from outputitme meta:{0}.{1}", _parent.Name, Description);
                return;
            }

            // The unit is saved by its enum name, the form Initialize parses back with
            // Enum.TryParse.
            unitParam.Value = Unit.ToString();
            if (_parent is ConfigMultiMethodItem multiMethodItem)
            {
                // The matching output of each method is set through its own Unit setter, so each
                // applies the change only if its unit differs and the new one is available to it,
                // and then saves and raises its own event.
                foreach (ConfigItem method in multiMethodItem.AvailableMethods)
                {
                    ConfigOutputItem selectedOutput = method.AvailableOutputs.FirstOrDefault(x => x.Name == Name);
                    if (selectedOutput != null)
                    {
                        selectedOutput.Unit = Unit;
                    }
                }
            }

            UnitChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion 方法
    }
}
