/*
 * Estimates fetal weight by two Hansmann variants, both using BPD plus one transverse measurement:
 * TTD for the first and THD for the second. GetMatchedMethod chooses the variant from the item
 * names, and GetDependentItems lists BPD plus that measurement. EstimateFetalWeight computes the
 * weight and returns it in US ounces.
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
  class EFWbyHansmann : EFWMethodGroup
  {
    public EFWbyHansmann()
      : base("Hansmann", new BaseType[] 
      { 
        MeasureTypes.EfwByHansmann1,
        MeasureTypes.EfwByHansmann2
      })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasTTD = false;
      var hasTHD = false;

      // Scanning in reverse, and blocking the other of TTD and THD once one is seen, makes the
      // later-listed of the two win. For [BPD, TTD, THD] the reverse pass sees THD first, skips
      // TTD, then reaches BPD and returns Hansmann2. Without BPD the result is None.
      foreach (var item in items.Reverse())
      {
        if (item == "BPD")
          hasBPD = true;
        else if (item == "TTD" && !hasTHD)
          hasTTD = true;
        else if (item == "THD" && !hasTTD)
          hasTHD = true;

        if (hasBPD && hasTTD)
        {
          method = MeasureTypes.EfwByHansmann1;
          break;
        }
        if (hasBPD && hasTHD)
        {
          method = MeasureTypes.EfwByHansmann2;
          break;
        }
      }

      return method;
    }

    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      // BPD always comes first, and the second item depends on the variant. Any other method
      // raises AuthenticationException.
      var retVal = new NotificationList<string>{"BPD"};
      if (method == MeasureTypes.EfwByHansmann1)
        retVal.Add("TTD");
      else if (method == MeasureTypes.EfwByHansmann2)
        retVal.Add("THD");
      else
        throw new System.Security.Authentication.AuthenticationException("method");
      return retVal;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      float weight = float.NaN;
      FloatValue bpd = null, td = null;
      FloatValue efwTtd=null, efwThd=null;
      // Later entries with the same name overwrite earlier ones. For a known variant, a missing
      // BPD or a missing paired measurement leaves the weight NaN.
      foreach (var dependent in dependents)
      {
        switch (dependent.Name)
        {
          case "BPD": bpd = dependent; break;
          case "TTD": efwTtd = dependent; break; 
          case "THD": efwThd = dependent; break;
        }
      }
      if (method == MeasureTypes.EfwByHansmann1)
      {
        if (bpd != null && efwTtd != null)
        {
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          td = efwTtd;
          var td_cm = EFW.GetMeasuredValueInCm(td);
          weight = EFWFormulas.Hansmann1(bpd_cm,td_cm);
        }
      }
      else if (method == MeasureTypes.EfwByHansmann2)
      {
        if (bpd != null && efwThd != null)
        {
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          td = efwThd;
          var td_cm = EFW.GetMeasuredValueInCm(td);
          weight = EFWFormulas.Hansmann2(bpd_cm,td_cm);
        }
      }
      else
      {
        throw new ArgumentException("method");
      }
      return CreateWeightValue(weight,Alsaren.Infrastructure.Enums.Unit.OunceUS);
    }
  }
}
