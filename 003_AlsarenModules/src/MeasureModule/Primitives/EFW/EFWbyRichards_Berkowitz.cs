/*
 * Estimates fetal weight by the Richards & Berkowitz method from BPD and AC. The item names select
 * the method, and GetDependentItems returns a shared static [BPD, AC] list. EstimateFetalWeight
 * applies EFWFormulas.Richards_Berkowitz to the measured values.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyRichards_Berkowitz : EFWMethodGroup
  {
    public EFWbyRichards_Berkowitz()
      : base("Richards & Berkowitz", new BaseType[] { MeasureTypes.EfwByRichards_Berkowitz })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasAC = false;
      // Returns EfwByRichards_Berkowitz as soon as both BPD and AC have been seen, in either
      // order; otherwise it returns None.
      foreach (var item in items)
      {
        if (item == "BPD")
          hasBPD = true;
        else if (item == "AC")
          hasAC = true;

        if (hasBPD && hasAC)
        {
          method = MeasureTypes.EfwByRichards_Berkowitz;
          break;
        }
      }
      return method;
    }
    static readonly NotificationList<string> Dependents
      = new NotificationList<string>{"BPD", "AC"};
    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      // Any method other than EfwByRichards_Berkowitz, null included, raises
      // ArgumentNullException.
      if (method == null || method != MeasureTypes.EfwByRichards_Berkowitz)
        throw new ArgumentNullException("method");

      return Dependents;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      if (method == null || method != MeasureTypes.EfwByRichards_Berkowitz)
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
          // The formula receives AC before BPD.
          var ac_cm = EFW.GetMeasuredValueInCm(ac);
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          // A zero or negative value in either measurement stops the loop and leaves the weight
          // NaN. A missing BPD or AC has the same result.
          if (ac_cm <= 0 || bpd_cm <= 0)
            break;
          weight = EFWFormulas.Richards_Berkowitz(ac_cm, bpd_cm);
          break;
        }
      }
      return CreateWeightValue(weight);
    }
  }
}
