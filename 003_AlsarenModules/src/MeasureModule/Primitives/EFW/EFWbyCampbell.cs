/*
 * Supplies a formula group with a single method that estimates fetal weight from the AC
 * measurement alone. The AC value is passed to the formula through EFW.GetMeasuredValueInCm, and
 * the weight is reported in kilograms, as NaN when AC is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    class EFWbyCampbell : EFWMethodGroup
    {
        private static readonly IReadableList<string> Dependents 	=
            new NotificationList<string> 	{
                                             ("AC")
                                            };
        
        public EFWbyCampbell()
            : base("Campbell", new[] { MeasureTypes.EfwByCampbell })
        {
        }

        /// <summary>
        /// Chooses the method whenever the item names include AC; otherwise it returns None.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            return items.Contains("AC") ? MeasureTypes.EfwByCampbell : MeasureTypes.None;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            // Any method other than this group's single method is rejected.
            if (method != MeasureTypes.EfwByCampbell)
                throw new ArgumentException("method");

            // Only the first AC value is used; without one the result is NaN.
            var ac = dependents.FirstOrDefault(x => x.Name == "AC");

            return CalculateEFW(ac);
        }

        private FloatValue CalculateEFW(FloatValue ac)
        {
            float ewf = Single.NaN;
            if (ac != null)
            {
                ewf = EFWFormulas.Campbell(EFW.GetMeasuredValueInCm(ac));
            }
            return CreateWeightValue(ewf, Unit.KG);
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // A null method and a foreign method both raise ArgumentNullException.
            if (method == null || method != MeasureTypes.EfwByCampbell)
                throw new ArgumentNullException("method");
            return Dependents;
        }
    }
}
