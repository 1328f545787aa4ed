/*
 * Multi-method measurement item for the AbRatio type. It adds only a guard that throws
 * ArgumentException for a null meta or any other BaseType, and Create simply forwards to the
 * constructor.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class AbRatio : MultiMethodItem {
        public AbRatio(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.AbRatio) {
                throw new System.ArgumentException();
            }
        }

        internal static AbRatio Create(ItemMeta meta, IMeasureItem parent) {
            return new AbRatio(meta, parent);
        }
    }
}
