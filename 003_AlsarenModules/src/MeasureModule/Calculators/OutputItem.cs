/*
 * Describes one output key of a calculator: its display texts, its unit and its indispensable
 * flag, all derived from the key's meta arguments. Construction fills everything once.
 * UpdateDescription lets callers override the texts later, and Reload refreshes only the unit when
 * the meta reports a changed value.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// Calculator计算结果KEY信息，包括排序、摘要等
    /// </summary>
    public class OutputItem : INamedObject<string>
    {
        public string Name { get { return Meta.Name; } }

        internal OutputItemMeta Meta { get; private set; }

        public string Description { get; private set; }

        public string AdditionalDescription { get; private set; }

        public string BriefDescription { get; private set; }

        public Unit? Unit { get; private set; }

        public bool IsIndispensable { get; private set; }

        public OutputItem(OutputItemMeta meta)
        {
            Meta = meta;
            Initialize();
        }

        internal void UpdateDescription(string description = null, string additionalDescription = null, string briefDescription = null)
        {
            if (!string.IsNullOrEmpty(briefDescription))
            {
                BriefDescription = briefDescription;
            }
            // A non-empty description sets both description texts. Otherwise the description falls
            // back to the Description arg, then to the name, and both the additional and brief
            // texts are cleared, so a brief text passed with an empty description is dropped.
            if (!string.IsNullOrEmpty(description))
            {
                Description = description;
                AdditionalDescription = additionalDescription;
            }
            else
            {
                var param = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                Description = (param != null && !string.IsNullOrEmpty(param.Value)) ? param.Value : Name;
                AdditionalDescription = string.Empty;
                BriefDescription = string.Empty;
            }
        }

        private void Initialize()
        {
            UpdateDescription();

            MeasureParam param = Meta.Args.TryGetItem(MeasureParam.UnitKey);
            Unit unitValue;
            // A missing or unparsable Unit arg leaves Unit null rather than setting a default
            // unit.
            Unit = param != null && Enum.TryParse(param.Value, out unitValue) ? (Unit?)unitValue : null;

            var arg = Meta.Args.TryGetItem(MeasureParam.BriefAnnotationKey);
            // This runs after UpdateDescription, so the BriefAnnotation arg, or null when it is
            // absent, replaces the empty brief text set there.
            BriefDescription = arg != null ? arg.Value : null;

            arg = Meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            bool isIndispensable;
            IsIndispensable = arg != null && bool.TryParse(arg.Value, out isIndispensable) ? isIndispensable : false;
        }

        public void Reload()
        {
            if (Meta.IsValueDirty)
            {
                MeasureParam param = Meta.Args.TryGetItem(MeasureParam.UnitKey);
                Unit unitValue;
                Unit = param != null && Enum.TryParse(param.Value, out unitValue) ? (Unit?)unitValue : null;
            }
        }
    }
}
