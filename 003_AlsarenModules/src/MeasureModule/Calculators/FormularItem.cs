/*
 * Wraps a formula meta and reads its display description and indispensable flag from the meta's
 * parameters once, at construction. UpdateDescription can later replace the description with
 * explicit text or reset it to the stored default, which is what Initialize does first.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 公式项包装
    /// </summary>
    public class FormularItem : INamedObject<string>
    {
        public string Name => Meta.Name;

        internal FormularMeta Meta { get; private set; }

        public string Description
        {
            get; private set;
        }

        public string AdditionalDescription
        {
            get; private set;
        }

        public bool IsIndispensable
        {
            get; private set;
        }

        public FormularItem(FormularMeta meta)
        {
            Meta = meta;
            Initialize();
        }

        internal void UpdateDescription(string description = null, string additionalDescription = null)
        {
            // A non-empty description replaces both texts, including setting the additional text
            // to whatever was passed; an empty or null one falls through to the stored default.
            if (!string.IsNullOrEmpty(description))
            {
                Description = description;
                AdditionalDescription = additionalDescription;
                return;
            }

            MeasureParam descriptionParam = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            // Fallback order is a non-empty description parameter, then the formula name; the
            // additional description is cleared in both cases.
            if (descriptionParam != null && !string.IsNullOrEmpty(descriptionParam.Value))
            {
                Description = descriptionParam.Value;
            }
            else
            {
                Description = Name;
            }
            AdditionalDescription = string.Empty;
        }

        private void Initialize()
        {
            UpdateDescription();
            // IsIndispensable
            MeasureParam indispensableParam = Meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            bool indispensable;
            // A missing or unparsable indispensable value makes the formula optional.
            if (indispensableParam != null && bool.TryParse(indispensableParam.Value, out indispensable))
            {
                IsIndispensable = indispensable;
            }
            else
            {
                IsIndispensable = false;
            }
        }

    }
}
