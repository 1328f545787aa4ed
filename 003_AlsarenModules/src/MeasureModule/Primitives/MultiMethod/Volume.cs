/*
 * Multi-method item limited to the Volume base type. A null meta or any other type throws
 * ArgumentException, and Create forwards to the constructor.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class Volume : MultiMethodItem {
        public Volume(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.Volume) {
                throw new System.ArgumentException();
            }
        }

        internal static Volume Create(ItemMeta meta, IMeasureItem parent) {
            return new Volume(meta, parent);
        }
    }
}
