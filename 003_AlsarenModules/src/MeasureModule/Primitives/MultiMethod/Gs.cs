/*
 * Public multi-method item for the GS base type, with a nested calculator that declares a
 * "Distance" output.
 */
using System;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
namespace Alsaren.Modules.MeasureModule.Primitives.MultiMethod {
    public class Gs : MultiMethodItem {
        /// <summary>
        /// Internal although the class is public, so other assemblies cannot construct instances
        /// directly.
        /// </summary>
        internal Gs(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent) {
            if (meta == null || meta.BaseType != MeasureTypes.GS) {
                throw new ArgumentException();
            }
        }

        internal static Gs Create(ItemMeta meta, IMeasureItem parent) {
            return new Gs(meta, parent);
        }

        /// <summary>
        /// Declares "Distance" as its only output key. The OnCalculate body is empty.
        /// </summary>
        internal sealed class GsCal : Calculator<Gs> {
            protected override void OnCalculate() {
            }

            protected internal override string[] SupportedOutputKeys {
                get {
                    return new string[] { "Distance" };
                }
            }
        }
    }
}
