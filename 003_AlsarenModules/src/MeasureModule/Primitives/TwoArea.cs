/*
 * Pairs two area/perimeter child items, built from the metadata entries A1 and A2, into one
 * protocol item and exposes them through IParameterAb as ParamA and ParamB. The two factory
 * methods differ only in the calculator they attach: StenosisCal or AbRatioCal.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class TwoArea : ProtocolItem, IParameterAb
    {
        internal static readonly string Area1Key = "A1";
        internal static readonly string Area2Key = "A2";
        public AreaPerimeter Area1 { get; private set; }
        public AreaPerimeter Area2 { get; private set; }

        /// <summary>
        /// Explicit implementation, so A1 appears as ParamA and A2 as ParamB only through an
        /// IParameterAb reference.
        /// </summary>
        IMeasureItem IParameterAb.ParamA
        {
            get
            {
                return Area1;
            }
        }

        IMeasureItem IParameterAb.ParamB
        {
            get
            {
                return Area2;
            }
        }

        public TwoArea(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // Each child is found by its key and added in order, A1 then A2; a created item that
            // is not an AreaPerimeter leaves its property null.
            Area1 = meta.ChildItems[Area1Key].CreateItem(this) as AreaPerimeter;
            Area2 = meta.ChildItems[Area2Key].CreateItem(this) as AreaPerimeter;
            ChildItems.Add(Area1);
            ChildItems.Add(Area2);
        }

        internal static TwoArea CrateStenosis(ItemMeta meta, IMeasureItem parent)
        {
            TwoArea twoArea = new TwoArea(meta, parent);
            twoArea.Calculator = new StenosisCal(twoArea);
            return twoArea;
        }

        internal static TwoArea CrateAbRatio(ItemMeta meta, IMeasureItem parent)
        {
            TwoArea twoArea = new TwoArea(meta, parent);
            // AbRatioCal receives this item and null as its second argument.
            twoArea.Calculator = new AbRatioCal(twoArea, null);
            return twoArea;
        }
    }
}
