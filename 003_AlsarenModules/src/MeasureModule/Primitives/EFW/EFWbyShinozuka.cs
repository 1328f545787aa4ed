/*
 * Groups the three Shinozuka fetal-weight formulas. GetMatchedMethod chooses a formula from a list
 * of measured item names, using where those names appear in the list. GetDependentItems lists the
 * names a chosen formula needs. EstimateFetalWeight picks the named values, converts them to
 * centimetres and applies the formula. The result is wrapped through CreateWeightValue and is NaN
 * when a needed value is missing.
 */
namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    using System;
    using System.Collections.Generic;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Modules.MeasureModule.Formulas;
    using Alsaren.Modules.MeasureModule.ItemMetas;
    using Alsaren.Modules.MeasureModule.Results;

    /// <summary>
    ///     根据Shinozuka1/2/3公式计算胎重的方法包。
    /// </summary>
    internal class EFWbyShinozuka : EFWMethodGroup
    {
        #region Constructors and Destructors

        public EFWbyShinozuka()
            : base(
                "Shinozuka", 
                new[]
                    {
                        MeasureTypes.EfwByShinozuka1, MeasureTypes.EfwByShinozuka2, 
                        MeasureTypes.EfwByShinozuka3
                    })
        {
        }

        #endregion

        #region Public Methods and Operators

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            // Stays None unless BPD is present and at least one complete pair is found.
            BaseType matchedMethod = MeasureTypes.None;

            var hasBPD = false;
            var ACIndex = -1;
            var AxTIndex = -1;
            var FLIndex = -1;
            var SLIndex = -1;

            // Counts every item, including unrecognized names. A repeated name keeps the position
            // of its last occurrence.
            var itemIndex = -1;
            foreach (var item in items)
            {
                itemIndex++;
                if (item == "BPD")
                {
                    hasBPD = true;
                    continue;
                }

                if (item == "AC")
                {
                    ACIndex = itemIndex;
                    continue;
                }

                if (item == "AxT")
                {
                    AxTIndex = itemIndex;
                    continue;
                }

                if (item == "FL")
                {
                    FLIndex = itemIndex;
                    continue;
                }

                if (item == "SL")
                {
                    SLIndex = itemIndex;
                    continue;
                }
            }

            // BPD is required by every formula, but its position plays no part in the choice.
            if (hasBPD)
            {
                // 按 FL + AC, FL + AxT, SL + AxT 优先级进行匹配
                var matchedMethod1Index = -1;
                var matchedMethod2Index = -1;
                var matchedMethod3Index = -1;

                if (ACIndex != -1 && FLIndex != -1)
                {
                    matchedMethod1Index = Math.Max(ACIndex, FLIndex);
                }

                if (AxTIndex != -1 && FLIndex != -1)
                {
                    matchedMethod2Index = Math.Max(AxTIndex, FLIndex);
                }

                if (AxTIndex != -1 && SLIndex != -1)
                {
                    matchedMethod3Index = Math.Max(AxTIndex, SLIndex);
                }

                // Picks the pair whose later member appears furthest down the list. For BPD, FL,
                // AC, AxT the scores are max(2,1)=2 for Shinozuka1, max(3,1)=3 for Shinozuka2 and
                // -1 for Shinozuka3, so Shinozuka2 wins. Ties go to the earlier check: for BPD,
                // AC, AxT, FL both 1 and 2 score 3, so Shinozuka1 is chosen.
                var maxIndex = Math.Max(Math.Max(matchedMethod1Index, matchedMethod2Index), matchedMethod3Index);
                if (maxIndex != -1)
                {
                    if (maxIndex == matchedMethod1Index)
                    {
                        matchedMethod = MeasureTypes.EfwByShinozuka1;
                    }
                    else if (maxIndex == matchedMethod2Index)
                    {
                        matchedMethod = MeasureTypes.EfwByShinozuka2;
                    }
                    else if (maxIndex == matchedMethod3Index)
                    {
                        matchedMethod = MeasureTypes.EfwByShinozuka3;
                    }
                }
            }

            return matchedMethod;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // A new list is built on each call, always starting with BPD.
            var result = new NotificationList<string> { "BPD" };

            if (method == MeasureTypes.EfwByShinozuka1)
            {
                // BPD + AC + FL
                result.Add("AC");
                result.Add("FL");
            }
            else if (method == MeasureTypes.EfwByShinozuka2)
            {
                // BPD + AxT + FL
                result.Add("AxT");
                result.Add("FL");
            }
            else if (method == MeasureTypes.EfwByShinozuka3)
            {
                // BPD + AxT + SL
                result.Add("AxT");
                result.Add("SL");
            }
            else
            {
                // Any method outside the three Shinozuka types is rejected.
                throw new ArgumentException("method");
            }

            return result;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            var weight = float.NaN;
            FloatValue pBPD = null, pAC = null, pAxT = null, pFL = null, pSL = null;
            // The whole sequence is read. The last value with each name wins, and unrecognized
            // names are ignored.
            foreach (var dependent in dependents)
            {
                if (dependent.Name == "BPD")
                {
                    pBPD = dependent;
                    continue;
                }

                if (dependent.Name == "AC")
                {
                    pAC = dependent;
                    continue;
                }

                if (dependent.Name == "AxT")
                {
                    pAxT = dependent;
                    continue;
                }

                if (dependent.Name == "FL")
                {
                    pFL = dependent;
                    continue;
                }

                if (dependent.Name == "SL")
                {
                    pSL = dependent;
                    continue;
                }
            }

            if (method == MeasureTypes.EfwByShinozuka1)
            {
                if (pBPD != null && pAC != null && pFL != null)
                {
                    var bpd = EFW.GetMeasuredValueInCm(pBPD);
                    var ac = EFW.GetMeasuredValueInCm(pAC);
                    var fl = EFW.GetMeasuredValueInCm(pFL);
                    // Shinozuka1 takes AC first, while the other two formulas take BPD first.
                    weight = EFWFormulas.Shinozuka1(ac, bpd, fl);
                }
            }
            else if (method == MeasureTypes.EfwByShinozuka2)
            {
                if (pBPD != null && pAxT != null && pFL != null)
                {
                    var bpd = EFW.GetMeasuredValueInCm(pBPD);
                    var axt = EFW.GetMeasuredValueInCm(pAxT);
                    var fl = EFW.GetMeasuredValueInCm(pFL);
                    weight = EFWFormulas.Shinozuka2(bpd, axt, fl);
                }
            }
            else if (method == MeasureTypes.EfwByShinozuka3)
            {
                if (pBPD != null && pAxT != null && pSL != null)
                {
                    var bpd = EFW.GetMeasuredValueInCm(pBPD);
                    var axt = EFW.GetMeasuredValueInCm(pAxT);
                    var sl = EFW.GetMeasuredValueInCm(pSL);
                    weight = EFWFormulas.Shinozuka3(bpd, axt, sl);
                }
            }
            else
            {
                // An unknown method throws even when all dependents are present.
                throw new ArgumentException("method");
            }

            // Weight is still NaN here if any value the chosen formula needs was not supplied.
            return CreateWeightValue(weight);
        }

        #endregion
    }
}
