/*
 * Multi-method item that accepts three base types: AreaPerimeter, HC and AC. A null meta or any
 * other type throws ArgumentException after the base constructor has run, and Create forwards to
 * the constructor.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class AreaPerimeter : MultiMethodItem {
        public AreaPerimeter(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || (meta.BaseType != MeasureTypes.AreaPerimeter && meta.BaseType != MeasureTypes.HC && meta.BaseType != MeasureTypes.AC)) {
                throw new System.ArgumentException();
            }
        }

        public static AreaPerimeter Create(ItemMeta meta, IMeasureItem parent) {
            return new AreaPerimeter(meta, parent);
        }
    }
}
