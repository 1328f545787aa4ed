/*
 * Abstract calculator base for measure items whose calculators declare one supported output,
 * Volume; both constructors pass straight to the generic Calculator base.
 */
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    abstract class VolumeCalBase<T> : Calculator<T> where T : IMeasureItem
    {
        protected VolumeCalBase(T measureItem) : base(measureItem)
        {
        }

        internal VolumeCalBase() : base()
        {
        }

        /// <summary>
        /// A new one-element array is built on every read.
        /// </summary>
        protected override internal string[] SupportedOutputKeys => new string[] { "Volume" };
    }
}
