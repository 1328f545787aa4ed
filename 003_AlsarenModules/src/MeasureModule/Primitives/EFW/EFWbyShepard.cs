/*
 * Estimates fetal weight by the Shepard method from BPD and AC and returns the result in US
 * ounces. GetMatchedMethod needs both names, and GetDependentItems returns a shared static [BPD,
 * AC] list. EstimateFetalWeight runs EFWFormulas.Shepard once both values are found.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyShepard : EFWMethodGroup
  {
    public EFWbyShepard()
      : base("Shepard", new BaseType[] { MeasureTypes.EfwByShepard })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasAC = false;
      // Order and extra names do not matter. The scan ends as soon as BPD and AC have both
      // appeared.
      foreach (var item in items)
      {
        if (item == "BPD")
          hasBPD = true;
        else if (item == "AC")
          hasAC = true;

        if (hasBPD && hasAC)
        {
          method = MeasureTypes.EfwByShepard;
          break;
        }
      }
      return method;
    }

    static readonly NotificationList<string> Dependents
      = new NotificationList<string>{"BPD", "AC"};

    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      // Null or any method other than EfwByShepard raises ArgumentNullException.
      if (method == null || method != MeasureTypes.EfwByShepard)
        throw new ArgumentNullException("method");

      return Dependents;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      if (method == null || method != MeasureTypes.EfwByShepard)
        throw new ArgumentNullException("method");

      float weight = float.NaN;
      FloatValue bpd = null, ac = null;
      foreach (var dependent in dependents)
      {
        if (dependent.Name == "BPD")
          bpd = dependent;
        else if (dependent.Name == "AC")
          ac = dependent;

        if (bpd != null && ac != null)
        {
          var ac_cm = EFW.GetMeasuredValueInCm(ac);
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          // Non-positive values leave the weight NaN, as does a missing BPD or AC. The formula is
          // called with AC first.
          if (ac_cm <= 0 || bpd_cm <= 0)
            break;
          weight = EFWFormulas.Shepard(ac_cm, bpd_cm);
          break;
        }
      }
      // The unit is passed explicitly as US ounces, as in the Hansmann group.
      return CreateWeightValue(weight, Alsaren.Infrastructure.Enums.Unit.OunceUS);
    }
  }
}
