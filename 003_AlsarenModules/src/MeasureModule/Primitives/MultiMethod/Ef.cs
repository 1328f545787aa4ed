/*
 * Multi-method item limited to the Ef base type, with Create forwarding to the guarded
 * constructor.
 */
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    internal class Ef : MultiMethodItem {
        public Ef(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) {
            if(meta==null|| meta.BaseType!=MeasureTypes.Ef) {
                throw new System.ArgumentException();
            }
        }
        internal static Ef Create(ItemMeta meta, IMeasureItem parent) {
            return new Ef(meta, parent);
        }
        /// <summary>
        /// Nested calculator that declares the single output key "EF". Its OnCalculate body is
        /// empty, and it has no constructor taking an item.
        /// </summary>
        internal sealed class EfCal : Calculator<Ef> {
            protected override void OnCalculate() {
            }

            protected internal override string[] SupportedOutputKeys {
                get {
                    return new string[] { "EF" };
                }
            }
        }
    }
}
