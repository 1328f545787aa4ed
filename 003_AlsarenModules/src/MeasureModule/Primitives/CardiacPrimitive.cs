/*
 * Defines the cardiac measurement items. Four of them are composite protocol items that build
 * child measurements from metadata keys, and one is a three-point angle measurement driven by
 * pointer input. Each static factory first checks the meta's BaseType, then constructs the item,
 * then assigns its nested calculator, because the calculator needs the finished item as its
 * RefItem. Each calculator reads its children's Feature or GeoFeature values and converts lengths
 * and velocities to fixed units. It then passes them to CardiacFormulas or sums them and writes
 * named outputs through UpdateValue, writing NaN when an input is missing. Angle runs a Waiting,
 * Running, Finished state machine over pointer actions and computes the angle at its middle point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
    /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中
    /// .
    /// </summary>
    public class FlowAreaByVTI : ProtocolItem
    {
        /// <summary>
        /// The constructor indexes meta.ChildItems with these keys to find the metadata for each
        /// child measurement.
        /// </summary>
        internal static readonly string ItemOTDiamKey = "OTDiam";
        internal static readonly string ItemOTTraceKey = "OTTrace";
        internal static readonly string ItemVTITraceKey = "VTI";

        public StraightLine OTDiam { get; private set; }

        public SemiManualTrace OTTrace { get; private set; }

        public SemiManualTrace VTITrace { get; private set; }

        protected FlowAreaByVTI(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, initialChildren: false, parent: parent)
        {
            // Each CreateItem result is cast with as, so a child of an unexpected type becomes
            // null instead of throwing.
            OTDiam = (meta.ChildItems[ItemOTDiamKey].CreateItem(this) as StraightLine);
            OTTrace = (meta.ChildItems[ItemOTTraceKey].CreateItem(this) as SemiManualTrace);
            VTITrace = (meta.ChildItems[ItemVTITraceKey].CreateItem(this) as SemiManualTrace);

            // All three children are registered or none are, so ChildItems never holds a partial
            // set.
            if (OTDiam != null && OTTrace != null && VTITrace != null)
            {
                ChildItems.Add(OTDiam);
                ChildItems.Add(OTTrace);
                ChildItems.Add(VTITrace);
            }
        }

        /// <summary>
        /// 使用<paramref name="meta"/>, <paramref name="parent"/>创建
        /// <see cref="FlowAreaByVTI"/>对象
        /// </summary>
        /// <param name="meta">元数据</param>
        /// <param name="parent">父 <see cref="IMeasureItem"/></param>
        /// <returns><see cref="FlowAreaByVTI"/></returns>
        internal static FlowAreaByVTI Create(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta, or one whose BaseType is not FlowAreaByVTI, raises ArgumentException
            // before any item is built.
            if (meta == null || meta.BaseType != MeasureTypes.FlowAreaByVTI)
            {
                throw new ArgumentException();
            }

            var item = new FlowAreaByVTI(meta, parent);
            // The calculator is created after the item exists because it keeps the item as its
            // RefItem.
            item.Calculator = new FlowAreaByVtiCal(item);

            return item;
        }

        internal class FlowAreaByVtiCal : Calculator<FlowAreaByVTI>
        {
            protected internal override string[] SupportedOutputKeys
            {
                // "Flow Area" is the only output written; outputs in Outputs with other names are
                // left alone.
                get { return new[] { "Flow Area" }; }
            }

            internal FlowAreaByVtiCal(FlowAreaByVTI item)
                : base(item)
            {

            }

            internal FlowAreaByVtiCal()
            {
                
            }

            // 计算函数逻辑
            protected override void OnCalculate()
            {
                // Without a Feature there is nowhere to write results. From here on, flowArea
                // stays NaN unless every input is present, and a NaN result is still written
                // below.
                if (RefItem.Feature == null) return;
                var flowArea = float.NaN;

                var ottrace = RefItem.OTTrace.Feature as DopplerTraceFeature;
                var vtitrace = RefItem.VTITrace.Feature as DopplerTraceFeature;
                if (RefItem.OTDiam.GeoFeature != null && ottrace != null && vtitrace != null)
                {
                    var diam = float.NaN;
                    // The diameter is converted from the line's X unit into centimetres before the
                    // formula sees it. If the conversion fails, flowArea stays NaN.
                    if (((float)RefItem.OTDiam.GeoFeature.Length).TryConvertUnit(RefItem.OTDiam.GeoFeature.XUnit,
                                                               Unit.IDENT_UNIT_cm_10, out diam))
                    {
                        // Both VTI values are read from the traces' automatic measurements under
                        // the key "VTI", and each trace must supply one.
                        var vti1 = ottrace.AutoMeasureValues.TryGetItem("VTI");
                        var vti2 = vtitrace.AutoMeasureValues.TryGetItem("VTI");
                        if (vti1 != null && vti2 != null && !float.IsNaN(diam) && !float.IsNaN(vti1.Value) && !float.IsNaN(vti2.Value))
                        {
                            // The formula receives the diameter in cm, then the OT trace VTI, then
                            // the VTI trace VTI, in that order.
                            flowArea = CardiacFormulas.FlowAreaByVTI(diam, vti1.Value, vti2.Value);
                        }
                    }
                }

                foreach (var o in Outputs)
                {
                    if (string.Equals(o.Name, "Flow Area"))
                        RefItem.Feature.UpdateValue(o, RoundValue(flowArea), Unit.IDENT_UNIT_cm2_50);
                }
            }
        }
    }//内含通过VTI表积


    /// <summary>
    /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
    /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中
    /// .
    /// </summary>
    public class Pisa : ProtocolItem
    {
        /// <summary>
        /// These keys serve two roles: Radius and VTI select child metadata, while Vmax, RV, EROA,
        /// Flow Rate and Als.Vel name calculator outputs.
        /// </summary>
        internal static readonly string PlaceholderKey = "Placeholder";
        internal static readonly string RadiusKey = "Radius";
        public static readonly string AlsVelKey = "Als.Vel";
        internal static readonly string VTIKey = "VTI";
        internal static readonly string SVKey = "SV";
        internal static readonly string VmaxKey = "Vmax";
        internal static readonly string RVKey = "RV";
        internal static readonly string EROAKey = "EROA";
        internal static readonly string FlowRateKey = "Flow Rate";



        public StraightLine Radius { get; private set; }

        public SemiManualTrace VTITrace { get; private set; }

        public SV Sv { get; private set; }

        public FloatValue AlsVel { get; private set; }

         //对外开放的构造函数
        protected Pisa(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, initialChildren: false, parent: parent)
        {
            // Only the radius line and the VTI trace come from metadata; the aliasing velocity is
            // held locally instead of as a child.
            Radius = (meta.ChildItems[RadiusKey].CreateItem(this) as StraightLine);
            VTITrace = (meta.ChildItems[VTIKey].CreateItem(this) as SemiManualTrace);
            // The two children are registered together only when both casts succeeded.
            if (Radius != null && VTITrace != null)
            {
                ChildItems.Add(Radius);
                ChildItems.Add(VTITrace);
            }

            // The aliasing velocity starts at 40 with cm/s as both its unit and target unit, and
            // it is not added to ChildItems.
            AlsVel = new FloatValue(AlsVelKey) { Value = 40f, Description = "Aliasing Velocity", Unit = Unit.IDENT_UNIT_cms_70, TargetUnit = Unit.IDENT_UNIT_cms_70 };
        }

        /// <summary>
        /// Stores the new aliasing velocity and recalculates at once, so outputs reflect it
        /// immediately. This relies on Calculator, which Create assigns.
        /// </summary>
        public void UpdateAlsVelocity(float alsVel)
        {
            AlsVel.Value = alsVel;
            Calculator.Calculate();
        }

        /// <summary>
        /// 使用<paramref name="meta"/>,
        /// <paramref name="parent"/> 创建 <see cref="Pisa"/>对象
        /// </summary>
        /// <param name="meta">元数据</param>
        /// <param name="parent">父 <see cref="IMeasureItem"/></param>
        /// <returns><see cref="Pisa"/></returns>
        internal static Pisa Create(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta or any BaseType other than PISA with ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.PISA)
            {
                throw new ArgumentException();
            }

            var item = new Pisa(meta, parent);
            item.Calculator = new PisaCal(item);

            return item;
        }

        // 再次激活时，参数清除为NaN
        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // After initialization AlsVel is always NaN, so the constructor's 40 is replaced and
            // every derived PISA output stays NaN until UpdateAlsVelocity supplies a value.
            if (AlsVel != null && !float.IsNaN(AlsVel.Value))
            {
                AlsVel.Value = float.NaN;
            }
            return base.OnInitialize(measuredFeature);
        }

        internal class PisaCal : Calculator<Pisa>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { PlaceholderKey, VmaxKey, RVKey,EROAKey, FlowRateKey, AlsVelKey }; }
            }
            //外部使用的构造函数
            internal PisaCal(Pisa item)
                : base(item)
            {
            }

            //创建实例时使用的构造函数
            internal PisaCal()
            {
            }

            // 计算函数逻辑
            protected override void OnCalculate()
            {
                if (RefItem.Feature == null)
                    return;

                // Values are cleared on every pass so no earlier result survives. A StringValue
                // named after the primary output is then re-added first with its descriptions,
                // ahead of the numeric outputs.
                RefItem.Feature.Values.Clear();
                if (this.PrimaryOutput != null)
                    RefItem.Feature.UpdateValue(this.PrimaryOutput.Name, new StringValue(this.PrimaryOutput.Name) { Description = this.PrimaryOutput.Description, BriefDescription = this.PrimaryOutput.BriefDescription });

                float radius = float.NaN;
                // The radius is converted to cm from the line's X unit; with no GeoFeature or a
                // failed conversion it remains NaN.
                if (RefItem.Radius.GeoFeature != null)
                    ((float)RefItem.Radius.GeoFeature.Length).TryConvertUnit(RefItem.Radius.GeoFeature.XUnit,
                                                                Unit.IDENT_UNIT_cm_10, out radius);

                var vti = float.NaN;
                var vmax = float.NaN;
                var vti_mr = RefItem.VTITrace.Feature as DopplerTraceFeature;
                // VTI and Vmax both come from the same Doppler trace, and a NaN automatic value is
                // treated the same as a missing one.
                if (vti_mr != null)
                {
                    var tempVti = vti_mr.AutoMeasureValues.TryGetItem("VTI");
                    if (tempVti != null && !float.IsNaN(tempVti.Value))
                        vti = tempVti.Value;

                    var tempVmax = vti_mr.AutoMeasureValues.TryGetItem("Vmax");
                    if (tempVmax != null && !float.IsNaN(tempVmax.Value))
                        vmax = tempVmax.Value;
                }

                var alsvel = float.NaN;
                if (RefItem.AlsVel != null && !float.IsNaN(RefItem.AlsVel.Value))
                {
                    // The aliasing velocity is converted from its current unit to cm/s; with the
                    // default unit the value passes through unchanged.
                    RefItem.AlsVel.Value.TryConvertUnit(RefItem.AlsVel.Unit,
                                                   Unit.IDENT_UNIT_cms_70, out alsvel);
                }

                var eroa = float.NaN;
                var rv = float.NaN;
                var flowRate = float.NaN;

                // All four inputs are required, so a single NaN leaves EROA, RV and flow rate at
                // NaN. Vmax is still output, because it comes straight from the trace.
                if (!float.IsNaN(radius) && !float.IsNaN(vti) && !float.IsNaN(vmax) && !float.IsNaN(alsvel))
                {
                    // The order matters: RV is computed from EROA and VTI, so RV cannot exist
                    // without EROA. Flow rate uses only the radius and the aliasing velocity.
                    eroa = CardiacFormulas.MREROA(radius, alsvel, vmax);
                    rv = CardiacFormulas.MRRV(eroa, vti);
                    flowRate = CardiacFormulas.MRFlowRate(radius, alsvel);
                }

                // Each output name maps to a fixed unit: cm/s for Vmax and Als.Vel, ml for RV,
                // mL/s for Flow Rate and cm² for EROA. Names matching no branch, such as
                // Placeholder, get no numeric value here.
                foreach (var o in Outputs)
                {
                    if (string.Equals(o.Name, VmaxKey))
                    {
                        RefItem.Feature.UpdateValue(o, RoundValue(vmax), Unit.IDENT_UNIT_cms_70);
                    }
                    else if (string.Equals(o.Name, RVKey))
                    {
                        RefItem.Feature.UpdateValue(o, RoundValue(rv), Unit.IDENT_UNIT_ml_62);
                    }
                    else if (string.Equals(o.Name, FlowRateKey))
                    {
                        RefItem.Feature.UpdateValue(o, RoundValue(flowRate), Unit.IDENT_UNIT_mL_s_91);
                    }
                    else if (string.Equals(o.Name, EROAKey))
                    {
                        RefItem.Feature.UpdateValue(o, RoundValue(eroa), Unit.IDENT_UNIT_cm2_50);
                    }
                    else if (string.Equals(o.Name, AlsVelKey))
                    {
                        RefItem.Feature.UpdateValue(o, RoundValue(alsvel), Unit.IDENT_UNIT_cms_70);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
    /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中
    /// .
    /// </summary>
    public class TwoSV : ProtocolItem, IParameterAb
    {
        /// <summary>
        /// Keys of the two stroke-volume children, also read back as the A and B sides of the
        /// ratio.
        /// </summary>
        internal static readonly string QpKey = "Qp";
        internal static readonly string QsKey = "Qs";

        public SV Qp { get; private set; }

        public SV Qs { get; private set; }

        #region IABParameter Members
        /// <summary>
        /// The explicit interface members expose Qp as side A and Qs as side B to the ratio
        /// calculator; they are reachable only through IParameterAb.
        /// </summary>
        IMeasureItem IParameterAb.ParamA { get { return Qp; } }
        IMeasureItem IParameterAb.ParamB { get { return Qs; } }
        #endregion

        internal TwoSV(ItemMeta meta, IMeasureItem parent)
            : base(meta,false, parent)
        {
            Qp = (meta.ChildItems[QpKey].CreateItem(this) as SV);
            Qs = (meta.ChildItems[QsKey].CreateItem(this) as SV);

            ChildItems.Add(Qp);
            ChildItems.Add(Qs);
        }

        /// <summary>
        /// 使用<paramref name="meta"/>,
        /// <paramref name="parent"/>创建 <see cref="TwoSV"/>对象
        /// </summary>
        /// <param name="meta">元数据</param>
        /// <param name="parent">父 <see cref="IMeasureItem" />  </param>
        /// <returns><see cref="TwoSV"/></returns>
        internal static TwoSV CreateQpQs(ItemMeta meta, IMeasureItem parent)
        {
            // Only BaseType is checked, and anything other than QpQs raises ArgumentException.
            if (meta.BaseType != MeasureTypes.QpQs)
            {
                throw new ArgumentException();
            }

            var item = new TwoSV(meta, parent);
            // GetValue is handed to the calculator so each side is read as the SV child's "SV"
            // value.
            item.Calculator = new QpQsCalculator(item, GetValue);

            return item;
        }

        /// <summary>
        /// 获得SV的值
        /// </summary>
        /// <param name="measureItem">SV</param>
        /// <returns>值</returns>
        private static FloatValue GetValue(IMeasureItem measureItem)
        {
            ValueBase value = null;

            // Returns null when the item is not an SV, has no Feature, lacks an "SV" entry, or
            // holds a value that is not a FloatValue.
            if (measureItem is SV && (measureItem as SV).Feature != null)
                (measureItem as SV).Feature.Values.TryGetValue("SV", out value);

            return value as FloatValue;
        }

        private class QpQsCalculator : AbRatioCal
        {
            /// <summary>
            /// Adds nothing to AbRatioCal; it only names the calculator, and getValueFunc defaults
            /// to null.
            /// </summary>
            public QpQsCalculator(ProtocolItem twoStuff, Func<IMeasureItem, FloatValue> getValueFunc = null)
                : base(twoStuff, getValueFunc)
            {

            }
        }
    }




    /// <summary>
    /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
    /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中 .
    /// </summary>
    public class MultiQpQs : MultiMethodItem
    {
        public MultiQpQs(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // The BaseType check runs after the base constructor has already received meta, so the
            // base sees meta before this validation.
            if (meta == null || meta.BaseType != MeasureTypes.MultiQpQs)
            {
                throw new ArgumentException();
            }
        }

        public static MultiQpQs Create(ItemMeta meta, IMeasureItem parent)
        {
            // The factory only constructs the item; unlike the other factories, it assigns no
            // calculator.
            return new MultiQpQs(meta, parent);
        }
    }//end MultiQpQs

    /// <summary>
    /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
    /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中
    /// .
    /// </summary>
    internal class Afi : ProtocolItem
    {
        /// <summary>
        /// Keys selecting the four line measurements whose values are added up.
        /// </summary>
        internal static readonly string LineQ1Key = "Q1";
        internal static readonly string LineQ2Key = "Q2";
        internal static readonly string LineQ3Key = "Q3";
        internal static readonly string LineQ4Key = "Q4";

        public StraightLine Q1 { get; private set; }

        public StraightLine Q2 { get; private set; }

        public StraightLine Q3 { get; private set; }

        public StraightLine Q4 { get; private set; }

        internal Afi(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            Q1 = (meta.ChildItems[LineQ1Key].CreateItem(this) as StraightLine);
            Q2 = (meta.ChildItems[LineQ2Key].CreateItem(this) as StraightLine);
            Q3 = (meta.ChildItems[LineQ3Key].CreateItem(this) as StraightLine);
            Q4 = (meta.ChildItems[LineQ4Key].CreateItem(this) as StraightLine);

            // The four lines are registered as children only when every one was created as a
            // StraightLine.
            if (Q1 != null && Q2 != null && Q3 != null && Q4 != null)
            {
                ChildItems.Add(Q1);
                ChildItems.Add(Q2);
                ChildItems.Add(Q3);
                ChildItems.Add(Q4);
            }
        }

        internal static Afi CreateAfi(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Afi)
            {
                throw new ArgumentException();
            }

            var item = new Afi(meta, parent);
            // AfiSumCal computes the sum of the four line values.
            item.Calculator = new AfiSumCal(item);

            return item;
        }

        internal class AfiSumCal : Calculator<Afi>
        {
            protected internal override string[] SupportedOutputKeys
            {
                // "AFI" is the only supported key; the sum is written to PrimaryOutput.
                get { return new[] { "AFI" }; }
            }

            public AfiSumCal(Afi item)
                : base(item)
            {
            }

            public AfiSumCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    // Each part starts at zero, so a missing line adds 0 instead of turning the
                    // sum into NaN.
                    var v1 = 0.0;
                    var v2 = 0.0;
                    var v3 = 0.0;
                    var v4 = 0.0;
                    var unit = Unit.UNKNOWN;

                    if (RefItem.Q1.Feature != null)
                    {
                        var value = RefItem.Q1.Feature.Value as FloatValue;
                        if (value != null)
                        {
                            v1 = value.Value;
                            // The unit is overwritten by every line that has a value, so the last
                            // available of Q1 to Q4 decides the result's unit. The values
                            // themselves are added without conversion, and the unit stays UNKNOWN
                            // when none is present.
                            unit = value.Unit;
                        }
                    }

                    if (RefItem.Q2.Feature != null)
                    {
                        var value = RefItem.Q2.Feature.Value as FloatValue;
                        if (value != null)
                        {
                            v2 = value.Value;
                            unit = value.Unit;
                        }
                    }

                    if (RefItem.Q3.Feature != null)
                    {
                        var value = RefItem.Q3.Feature.Value as FloatValue;
                        if (value != null)
                        {
                            v3 = value.Value;
                            unit = value.Unit;
                        }
                    }

                    if (RefItem.Q4.Feature != null)
                    {
                        var value = RefItem.Q4.Feature.Value as FloatValue;
                        if (value != null)
                        {
                            v4 = value.Value;
                            unit = value.Unit;
                        }
                    }

                    var r1 = v1;
                    var r2 = v2;
                    var r3 = v3;
                    var r4 = v4;

                    // For example, Q1 = 1.2, Q2 = 0.8, Q3 with no feature and Q4 = 2.0 give 4.0 in
                    // Q4's unit. With no lines measured, 0 is written with Unit.UNKNOWN.
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(r1 + r2 + r3 + r4), unit);
                }
            }
        }//内部类 AfiSumCal
    }//end Afi


     /// <summary>
     /// 表示用于计算<see cref="IMeasureItem"/>的原始块。
     /// 原始块继承自<see cref="IMeasureItem"/>，但不会将自己添加到<seealso cref="MeasureResult.MeasuredFeature">特征</seealso>中
     /// .
     /// </summary>
    public class Angle: Polyline
    {
        /// <summary>
        /// The calculator is set in the constructor instead of a factory. Three points are allowed:
        /// two arm ends and the vertex between them.
        /// </summary>
        public Angle(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            Calculator = new AngleCal(this);
            MaxPointsCount = 3;
        }

        /// <summary>
        /// Returns true when the pointer action was handled and false when it was ignored,
        /// including for a null argument.
        /// </summary>
        protected override bool OnExecute(Alsaren.Modules.RenderModule.PointInfo args)
        {
            if (args != null)
            {
                //完成后激活键无效，移动则重新开始测量
                if (this.State == ItemStates.Finished)
                {
                    // Once finished, activate and button-down are ignored. A Move calls
                    // Initialize(null) and then continues through the branches below with whatever
                    // state that leaves.
                    switch (args.Action)
                    {
                        case Alsaren.Modules.RenderModule.PointAction.Active:
                        case Alsaren.Modules.RenderModule.PointAction.ActiveButtonDown:
                            return false;
                        case Alsaren.Modules.RenderModule.PointAction.Move:
                            Initialize(null);
                            break;
                    }
                }

                bool finish = false;
                // finish is set only in the Running branch, when a Move arrives while three points
                // already exist.
                if (this.State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case Alsaren.Modules.RenderModule.PointAction.Active:
                            return false;
                        case Alsaren.Modules.RenderModule.PointAction.Move:
                            //如果GeoFeature不存在或存在且单位不一致则创建一个新的GeoFeature
                            if (this.GeoFeature == null || this.GeoFeature.XUnit != args.XUnit || this.GeoFeature.YUnit != args.YUnit)
                            {
                                this.GeoFeature = new PolyLineFeature(new List<System.Windows.Point> { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                //重绘GeoFeature（直线只有一条）
                                this.GeoFeature.ClearPoints();
                                this.GeoFeature.AddPoint(args.LogicPoint);
                                this.GeoFeature.AddPoint(args.LogicPoint);
                            }
                            // HostArea records the visual area where the measurement began; input
                            // from any other area is rejected while Running.
                            this.GeoFeature.HostArea = args.VisualArea;
                            break;

                        case Alsaren.Modules.RenderModule.PointAction.ActiveButtonDown:
                            //无效操作，故直接返回false
                            return false;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    if (this.GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }
                    switch (args.Action)
                    {
                        case Alsaren.Modules.RenderModule.PointAction.ActiveButtonDown:
                            break;
                        case Alsaren.Modules.RenderModule.PointAction.Active:
                            // Activate moves the current active point to the cursor without adding
                            // a point.
                            this.GeoFeature.ActivePoint = args.LogicPoint;
                            break;
                        case Alsaren.Modules.RenderModule.PointAction.Move:
                            // A Move with fewer than three points adds one. For example, the first
                            // Move in Waiting leaves 2 points and sets Running, the next Move
                            // makes 3, and the following Move sets finish.
                            if (this.GeoFeature != null && this.GeoFeature.Points.Count == MaxPointsCount)
                            {
                                finish = true;
                            }
                            else
                            {
                                this.GeoFeature.AddPoint(args.LogicPoint);
                            }
                            break;
                    }
                }
                //操作矫正（激活键与点数的矫正）
                if (args.Action == Alsaren.Modules.RenderModule.PointAction.Move)
                {
                    // State changes happen only on Move: Waiting becomes Running, and Running
                    // becomes Finished once finish is set.
                    if (this.State == ItemStates.Waiting)
                    {
                        this.State = ItemStates.Running;
                    }
                    else if (this.State == ItemStates.Running && finish)
                    {
                        this.State = ItemStates.Finished;
                        if (this.GeoFeature != null)
                        {
                            // The active point index is set to -1 on completion, so no point stays
                            // marked active.
                            this.GeoFeature.ActivePointIndex = -1;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        internal static Angle Create(ItemMeta meta, IMeasureItem parent)
        {
            // This factory does no BaseType check, unlike the protocol items above.
            return new Angle(meta, parent);
        }

        internal class AngleCal : Calculator<Angle>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Angle" }; }
            }

            public AngleCal(Angle measureItem)
                : base(measureItem)
            {

            }

            public AngleCal()
            {
            }
            protected override void OnCalculate()
            {
                if (this.RefItem.GeoFeature == null)
                {
                    return;
                }

                // The angle is computed only with exactly three points, and Points[1] is the
                // vertex both vectors start from.
                if (RefItem.GeoFeature.Points.Count == RefItem.MaxPointsCount)
                {
                    var v1 = RefItem.GeoFeature.Points[0] - RefItem.GeoFeature.Points[1];
                    var v2 = RefItem.GeoFeature.Points[2] - RefItem.GeoFeature.Points[1];
                    //计算夹角
                    var angle = Math.Abs(System.Windows.Vector.AngleBetween(v1, v2));

                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(angle), Unit.IDENT_UNIT_deg_30);
                }
                else
                {
                    // With fewer than three points NaN degrees is written, so an unfinished angle
                    // shows no number.
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, Single.NaN, Unit.IDENT_UNIT_deg_30);
                }
            }
        }
    }
}
