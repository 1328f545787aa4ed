/*
 * Defines two single-formula fetal-weight groups: Tokyo, which uses BPD, APTD, TTD and FL, and
 * Shepard & Warsof, which uses BPD and AC. Matching only checks that the required names are
 * present, in any order, and stops as soon as all of them have been seen. Each group hands out one
 * shared static list of dependent names. Estimation converts the values to centimetres and applies
 * the formula once every required value has been found, and otherwise yields NaN through
 * CreateWeightValue.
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
    ///     根据Tokyo公式计算胎重的方法包。
    /// </summary>
    internal class EFWbyTokyo : EFWMethodGroup
    {
        #region Constructors and Destructors

        public EFWbyTokyo()
            : base("Tokyo", new[] { MeasureTypes.EfwByTokyo })
        {
        }

        #endregion

        #region Public Methods and Operators

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            BaseType matchedMethod = MeasureTypes.None;

            var hasBPD = false;
            var hasAPTD = false;
            var hasTTD = false;
            var hasFL = false;

            // Order does not matter here. The loop ends at the first item that completes the set
            // of four names.
            foreach (var item in items)
            {
                if (item == "BPD")
                {
                    hasBPD = true;
                }
                else if (item == "APTD")
                {
                    hasAPTD = true;
                }
                else if (item == "TTD")
                {
                    hasTTD = true;
                }
                else if (item == "FL")
                {
                    hasFL = true;
                }

                if (hasBPD && hasAPTD && hasTTD && hasFL)
                {
                    matchedMethod = MeasureTypes.EfwByTokyo;
                    break;
                }
            }

            return matchedMethod;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Null and any method other than EfwByTokyo both raise ArgumentNullException.
            if (method == null || method != MeasureTypes.EfwByTokyo)
            {
                throw new ArgumentNullException("method");
            }

            // Every caller receives the same static list instance.
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByTokyo)
            {
                throw new ArgumentNullException("method");
            }

            var weight = float.NaN;
            FloatValue pBPD = null, pAPTD = null, pTTD = null, pFL = null;
            // The loop stops as soon as all four values are found. With BPD, BPD2, APTD, TTD, FL
            // the later BPD2 is used, while with BPD, APTD, TTD, FL, BPD2 the trailing BPD2 is
            // never read.
            foreach (var dependent in dependents)
            {
                if (dependent.Name == "BPD")
                {
                    pBPD = dependent;
                }
                else if (dependent.Name == "APTD")
                {
                    pAPTD = dependent;
                }
                else if (dependent.Name == "TTD")
                {
                    pTTD = dependent;
                }
                else if (dependent.Name == "FL")
                {
                    pFL = dependent;
                }

                if (pBPD != null && pAPTD != null && pTTD != null && pFL != null)
                {
                    var bpd = EFW.GetMeasuredValueInCm(pBPD);
                    var aptd = EFW.GetMeasuredValueInCm(pAPTD);
                    var ttd = EFW.GetMeasuredValueInCm(pTTD);
                    var fl = EFW.GetMeasuredValueInCm(pFL);
                    weight = EFWFormulas.Tokyo(bpd, aptd, ttd, fl);
                    break;
                }
            }

            // If any of the four values was missing, weight is still NaN here.
            return CreateWeightValue(weight);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// A static list shared by all instances and returned directly by GetDependentItems.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>
                                                                          {
                                                                              "BPD", 
                                                                              "APTD", 
                                                                              "TTD", 
                                                                              "FL"
                                                                          };

        #endregion
    }

    /// <summary>
    ///     胎重计算方法组。
    /// </summary>
    internal class EFWbyShepard_Warsof : EFWMethodGroup
    {
        #region Constructors and Destructors

        /// <summary>
        /// Offers a single method, EfwByShepard_Warsof.
        /// </summary>
        public EFWbyShepard_Warsof()
            : base("Shepard & Warsof", new[] { MeasureTypes.EfwByShepard_Warsof })
        {
        }

        #endregion

        #region Public Methods and Operators

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            BaseType matchedMethod = MeasureTypes.None;

            var hasBPD = false;
            var hasAC = false;

            // The loop ends as soon as both BPD and AC have appeared, whatever their order.
            foreach (var item in items)
            {
                if (item == "BPD")
                {
                    hasBPD = true;
                }
                else if (item == "AC")
                {
                    hasAC = true;
                }

                if (hasBPD && hasAC)
                {
                    matchedMethod = MeasureTypes.EfwByShepard_Warsof;
                    break;
                }
            }

            return matchedMethod;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Null and any method other than EfwByShepard_Warsof both raise ArgumentNullException.
            if (method == null || method != MeasureTypes.EfwByShepard_Warsof)
            {
                throw new ArgumentNullException("method");
            }

            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByShepard_Warsof)
            {
                throw new ArgumentNullException("method");
            }

            var weight = float.NaN;

            FloatValue pBPD = null, pAC = null;
            // A later duplicate overwrites an earlier one only until both values are found, and
            // then the loop stops.
            foreach (var dependent in dependents)
            {
                if (dependent.Name == "BPD")
                {
                    pBPD = dependent;
                }
                else if (dependent.Name == "AC")
                {
                    pAC = dependent;
                }

                if (pBPD != null && pAC != null)
                {
                    var ac = EFW.GetMeasuredValueInCm(pAC);
                    var bpd = EFW.GetMeasuredValueInCm(pBPD);
                    // The formula takes AC first, then BPD.
                    weight = EFWFormulas.Shepard_Warsof(ac, bpd);
                    break;
                }
            }

            return CreateWeightValue(weight);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// A static list shared by all instances and returned directly by GetDependentItems.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string> { "BPD", "AC" };

        #endregion
    }
}
