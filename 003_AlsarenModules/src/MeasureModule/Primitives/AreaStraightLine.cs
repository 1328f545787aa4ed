/*
 * Builds a measurement item from two children, an area item and a straight line, both created from
 * the meta's child entries under the "Area" and "Line" keys. The constructor fixes their order in
 * ChildItems and the matching ParamA/ParamB pair. A creator method then checks the meta's base
 * type and attaches a calculator. For volume, VolumeCal multiplies two thirds of the area by the
 * line length and stores the result in millilitres. The ratio creator uses the inverse order, so
 * the line comes first.
 */
using System;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Formulas;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class AreaStraightLine : ProtocolItem, IParameterAb
    {
        internal static readonly string AreaKey = "Area";
        internal static readonly string LineKey = "Line";
        #region Public Properties

        public MeasureItem AreaItem { get; private set; }
        public StraightLine Line { get; private set; }

        public IMeasureItem ParamA { get; private set; }
        public IMeasureItem ParamB { get; private set; }
        #endregion Public Properties

        #region c'tor

        public AreaStraightLine(ItemMeta meta, IMeasureItem parent = null, bool isInverseSequence = false)
            : base(meta, false, parent)
        {
            // The area child is cast directly, so a created item that is not a MeasureItem throws
            // here; the line uses as and becomes null if the created item is not a StraightLine.
            AreaItem = (MeasureItem)meta.ChildItems[AreaKey].CreateItem(this);
            Line = meta.ChildItems[LineKey].CreateItem(this) as StraightLine;
            // ParamA and ParamB always follow the child order: ParamA is the first child added and
            // ParamB the second.
            if (isInverseSequence)
            {
                ChildItems.Add(Line);
                ChildItems.Add(AreaItem);
                ParamA = Line;
                ParamB = AreaItem;
            }
            else
            {
                ChildItems.Add(AreaItem);
                ChildItems.Add(Line);
                ParamA = AreaItem;
                ParamB = Line;
            }
        }
        #endregion c'tor

        protected override void OnExecuted(PointInfo args)
        {
            base.OnExecuted(args);
        }

        #region ProtocolItem Creators
        public static AreaStraightLine CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            // Only metas whose base type is AreaStraightLine are accepted; any other type throws
            // ArgumentException before an item is built.
            if (meta.BaseType != MeasureTypes.AreaStraightLine) { throw new ArgumentException(); }

            var item = new AreaStraightLine(meta, parent);
            item.Calculator = new VolumeCal(item);
            return item;
        }
        public static AreaStraightLine CreateOBRatio(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.OBRatioFLHC
                && meta.BaseType != MeasureTypes.OBRatioFLAC
                && meta.BaseType != MeasureTypes.OBRatioTCDAC) { throw new ArgumentException(); }

            // All three OB ratio types use the inverse sequence, so AbRatioCal sees the line as
            // ParamA and the area as ParamB.
            var item = new AreaStraightLine(meta, parent, isInverseSequence: true);
            item.Calculator = new AbRatioCal(item, null);
            return item;
        }

        #endregion ProtocolItem Creators

        #region VolumeCal
        internal class VolumeCal : VolumeCalBase<AreaStraightLine>
        {
            public VolumeCal(AreaStraightLine areaStraightLine)
                : base(areaStraightLine)
            {

            }
            internal VolumeCal() { }

            protected override void OnCalculate()
            {
                // Both inputs start at zero, so a missing feature or a value that is not a
                // FloatValue yields a volume of 0 instead of an error.
                double area = 0, d2 = 0;

                var geo = RefItem.AreaItem.Feature as GeometryFeature;
                if (geo != null)
                {
                    if (geo.Value is Results.FloatValue)
                    {
                        area = ((Results.FloatValue)geo.Value).Value;
                    }
                }

                geo = RefItem.Line.Feature as StraightLineFeature; ;
                if (geo != null)
                {
                    if (geo.Value is Results.FloatValue)
                    {
                        d2 = ((Results.FloatValue)geo.Value).Value;
                    }
                }

                double vol = Calculate(area, d2);
                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(vol, GetResultDigits(PrimaryOutput)), Infrastructure.Enums.Unit.mL);
            }

            private static double Calculate(double area, double d2)
            {
                //V = 2 / 3 * S(Area) * D2
                var v = (2.0 / 3.0) * area * d2;
                return v;
            }
        }
        #endregion
    }
}
