/*
 * Estimates fetal weight by two Merz variants: Merz1 needs only AC, and Merz2 needs BPD and AC.
 * The chosen method decides both the dependent list and which formula EstimateFetalWeight applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyMerz : EFWMethodGroup
  {
    public EFWbyMerz()
      : base("Merz", new BaseType[] 
      { 
        MeasureTypes.EfwByMerz1,
        MeasureTypes.EfwByMerz2 
      })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasAC = false;

      foreach (var item in items)
      {
        if (item == "BPD")
          hasBPD = true;
        else if (item == "AC")
          hasAC = true;

        // Merz2 ends the scan once BPD and AC have both been seen. AC alone sets Merz1, but the
        // scan continues in case BPD follows. [AC, HC] gives Merz1, [AC, BPD] gives Merz2, and no
        // AC gives None.
        if (hasBPD && hasAC)
        {
          method = MeasureTypes.EfwByMerz2;
          break;
        }
        if (hasAC)
        {
          method = MeasureTypes.EfwByMerz1;
        }
      }

      return method;
    }

    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      var retVal = new NotificationList<string>{"AC"};

      // Inserting at index 0 puts BPD ahead of AC, giving [BPD, AC] for Merz2 and [AC] for Merz1.
      // Other methods raise ArgumentException.
      if (method == MeasureTypes.EfwByMerz2)
        retVal.Insert(0, "BPD");
      else if (method != MeasureTypes.EfwByMerz1)
        throw new ArgumentException("method");

      return retVal;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      float weight = float.NaN;
      // Any method other than the two variants skips both branches and returns a NaN weight
      // without throwing.
      if (method == MeasureTypes.EfwByMerz1)
      {
        // Merz1 uses the first AC entry.
        var ac = dependents.FirstOrDefault(x => x.Name == "AC");
        if (ac != null)
        {
          var ac_cm = EFW.GetMeasuredValueInCm(ac);
          weight = EFWFormulas.Merz1(ac_cm);
        }
      }
      else if (method == MeasureTypes.EfwByMerz2)
      {
        FloatValue ac= null, bpd = null;
        foreach (var dependent in dependents)
        {
          if (dependent.Name == "AC") ac = dependent;
          else if (dependent.Name == "BPD") bpd = dependent;

          if (ac != null && bpd != null)
          {
            var ac_cm = EFW.GetMeasuredValueInCm(ac);
            var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
            weight = EFWFormulas.Merz2(ac_cm, bpd_cm);
            break;
          }
        }
      }
      return CreateWeightValue(weight);
    }
  }
}
