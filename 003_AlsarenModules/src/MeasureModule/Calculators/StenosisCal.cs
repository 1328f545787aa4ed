/*
 * Computes a percent stenosis output for a protocol item from the feature values of its two
 * parameters, A and B. The constructor requires the item to also implement IParameterAb and logs
 * and throws otherwise. OnCalculate reads both parameters' float values, passes them to
 * GeneralFormulas.Stenosis and writes the rounded result under the primary output key of the
 * item's own feature.
 */
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 狭窄的计算公式
    /// </summary>
    internal class StenosisCal : Calculator<ProtocolItem>
    {
        private readonly IParameterAb _parameterAb;

        public StenosisCal(ProtocolItem twoStuff)
            : base(twoStuff)
        {
            _parameterAb = twoStuff as IParameterAb;
            if (_parameterAb == null)
            {
                Logger.WriteLineError("Can't cast {0} to IParameterAb", twoStuff);
                throw new System.InvalidCastException($"Can't cast {twoStuff} to IParameterAb");
            }
        }

        internal StenosisCal() : base()
        {
        }

        protected override internal string[] SupportedOutputKeys => new string[] { "%Stenosis" };

        protected override void OnCalculate()
        {
            // Nothing is written when the item itself has no feature to hold the result.
            if (RefItem.Feature != null)
            {
                // Both parameters need a feature; if either lacks one, UpdateValue is called with
                // the output key alone instead of a computed value.
                if (_parameterAb.ParamA.Feature != null && _parameterAb.ParamB.Feature != null)
                {
                    float paraADiamVal = 0.0f;
                    float paraBDiamVal = 0.0f;
                    // A parameter whose value is not a FloatValue contributes 0 to the formula
                    // instead of stopping the calculation.
                    if (_parameterAb.ParamA.Feature.Value is FloatValue sFloatValue)
                    {
                        paraADiamVal = sFloatValue.Value;
                    }

                    if (_parameterAb.ParamB.Feature.Value is FloatValue bFloatValue)
                    {
                        paraBDiamVal = bFloatValue.Value;
                    }
                    float val = GeneralFormulas.Stenosis(paraADiamVal,paraBDiamVal);
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(val));
                }
                else
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput);
                }
            }
        }
    }
}
