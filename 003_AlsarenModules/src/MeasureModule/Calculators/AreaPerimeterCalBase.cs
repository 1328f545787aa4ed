/*
 * Abstract calculator base for measure items whose calculators declare two supported outputs, Area
 * and Perimeter; both constructors pass straight to the generic Calculator base.
 */
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 椭圆面积的计算基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    abstract class AreaPerimeterCalBase<T> : Calculator<T> where T : IMeasureItem
    {
        protected AreaPerimeterCalBase(T measureItem)
            : base(measureItem)
        {
        }

        internal AreaPerimeterCalBase() : base()
        {
        }

        /// <summary>
        /// A new two-element array is built on every read of this property.
        /// </summary>
        protected override internal string[] SupportedOutputKeys => new string[] { "Area", "Perimeter" };       
    }
}
