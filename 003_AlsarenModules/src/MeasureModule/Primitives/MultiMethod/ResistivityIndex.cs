/*
 * Multi-method item limited to the ResistivityIndex base type. A null meta or any other type
 * throws ArgumentException, and Create forwards to the constructor.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class ResistivityIndex : MultiMethodItem {
        public ResistivityIndex(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.ResistivityIndex) {
                throw new System.ArgumentException();
            }
        }

        public static ResistivityIndex Create(ItemMeta meta, IMeasureItem parent) {
            return new ResistivityIndex(meta, parent);
        }
    }
}
