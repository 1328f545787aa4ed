/*
 * Multi-method item limited to the Stenosis base type. A null meta or any other type throws
 * ArgumentException, and Create forwards to the constructor.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class Stenosis : MultiMethodItem {
        public Stenosis(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.Stenosis) {
                throw new System.ArgumentException();
            }
        }

        internal static Stenosis Create(ItemMeta meta, IMeasureItem parent) {
            return new Stenosis(meta, parent);
        }
    }
}
