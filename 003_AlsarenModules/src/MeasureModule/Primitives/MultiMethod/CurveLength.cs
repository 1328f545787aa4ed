/*
 * Multi-method item limited to the CurveLength base type. Its constructor throws ArgumentException
 * for a null meta or any other type, and Create simply forwards to it.
 */
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class CurveLength : MultiMethodItem {
        public CurveLength(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.CurveLength) {
                throw new System.ArgumentException();
            }
        }

        public static CurveLength Create(ItemMeta meta, IMeasureItem parent) {
            return new CurveLength(meta, parent);
        }
    }
}
