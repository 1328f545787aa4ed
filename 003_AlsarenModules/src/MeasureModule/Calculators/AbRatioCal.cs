/*
 * Divides the A value of a protocol item by its B value and writes the result onto the item's own
 * feature. The constructor fixes the value getter and the absolute-value flag. Each calculation
 * reads both values, optionally takes the magnitude, scales to percent when the primary output
 * asks for it, and stores the result under that output.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    class AbRatioCal : Calculator<ProtocolItem>
    {
        private readonly Func<IMeasureItem, FloatValue> _getValueFunc;

        public AbRatioCal(ProtocolItem twoStuff, Func<IMeasureItem, FloatValue> getValueFunc = null)
            : base(twoStuff)
        {
            _getValueFunc = getValueFunc ?? DefaultGetValue;
            _parameterAb = twoStuff as IParameterAb;
            if (_parameterAb == null)
            {
                Logger.WriteLineError("Can't cast {0} to IParameterAb", twoStuff);
                throw new InvalidCastException(string.Format("Can't cast {0} to IParameterAb", twoStuff));
            }
            // Absolute values are used only when the UseAbsValue arg is exactly the string "True";
            // a missing arg or any other spelling leaves the flag false.
            var param = Meta.Args.TryGetItem(MeasureParam.UseAbsValueKey);
            _useAbsValue = param != null && param.Value == "True";
        }

        protected internal override string[] SupportedOutputKeys
        {
            get
            { return new[] { "Ratio" }; }
        }

        internal AbRatioCal() //For Mock
        {
        }

        private FloatValue DefaultGetValue(IMeasureItem measureItem)
        {
            return (measureItem != null && measureItem.Feature != null) ? measureItem.Feature.Value as FloatValue : null;
        }

        private readonly IParameterAb _parameterAb;
        private readonly bool _useAbsValue;
        protected override void OnCalculate()
        {
            if (RefItem.Feature != null)
            {
                double d1 = 0, d2 = 0;
                // Both parameters must have a feature before either is read; otherwise both values
                // stay 0 and the ratio is 0/0, which is NaN.
                if (_parameterAb.ParamA.Feature != null && _parameterAb.ParamB.Feature != null)
                {
                    var fv1 = _getValueFunc(_parameterAb.ParamA);
                    if (fv1 != null)
                    {
                        d1 = fv1.Value;
                    }
                    var fv2 = _getValueFunc(_parameterAb.ParamB);
                    if (fv2 != null)
                    {
                        d2 = fv2.Value;
                    }
                }
                double ratio = Calculate(d1, d2);

                if (_useAbsValue)
                {
                    ratio = System.Math.Abs(ratio);
                }
                if (PrimaryOutput != null)
                {
                    // Example: A = 3 and B = 4 give 0.75, which is stored as RoundValue(75) in
                    // percent, or as RoundValue(0.75) with unit Unknown.
                    if (PrimaryOutput.Unit == Unit.Percent)
                    {
                        RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(ratio * 100), Unit.Percent);
                    }
                    else
                    {
                        RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(ratio), Unit.Unknown);
                    }
                }
                else
                {
                    // With no primary output configured, the feature instead gets a text entry
                    // keyed by the item's name, carrying its description and brief annotation.
                    RefItem.Feature.UpdateValue(RefItem.Name, new StringValue(RefItem.Name)
                    {
                        Value = RefItem.Description,
                        BriefDescription = RefItem.BriefAnnotation
                    });
                }
            }
        }

        public static double Calculate(double d1, double d2)
        {
            // This is plain double division: a zero divisor yields positive or negative infinity,
            // or NaN when the dividend is also 0.
            return d1 / d2;
        }
    }
}
