/*
 * Estimates fetal weight by the single Osaka method from BPD, FTA and FL. GetMatchedMethod returns
 * EfwByOsaka once all three names appear, and GetDependentItems hands back a shared static list.
 * EstimateFetalWeight feeds the three measured values to EFWFormulas.Osaka.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyOsaka : EFWMethodGroup
  {
    public EFWbyOsaka()
      : base("Osaka", new BaseType[] { MeasureTypes.EfwByOsaka })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasFTA = false;
      var hasFL = false;
      foreach (var item in items)
      { 
        if (item == "BPD")
          hasBPD = true;
        else if (item == "FTA")
          hasFTA = true;
        else if (item == "FL")
          hasFL = true;
        
        // Order does not matter. The scan stops once the third required name is found; otherwise
        // None is returned.
        if (hasBPD && hasFTA && hasFL)
        {
          method = MeasureTypes.EfwByOsaka;
          break;
        }
      }
      return method;
    }

    static readonly NotificationList<string> Dependents
      = new NotificationList<string>{"BPD", "FTA", "FL"};
    
    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      // Both null and any other method raise ArgumentNullException, so callers must pass
      // EfwByOsaka.
      if (method == null || method != MeasureTypes.EfwByOsaka)
        throw new ArgumentNullException("method");

      return Dependents;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      if (method == null || method != MeasureTypes.EfwByOsaka)
        throw new ArgumentNullException("method");

      float weight = float.NaN;
      FloatValue bpd = null, fta = null, fl = null;
      foreach (var dependent in dependents)
      {
        if (dependent.Name == "BPD")
          bpd = dependent;
        else if (dependent.Name == "FTA")
          fta = dependent;
        else if (dependent.Name == "FL")
          fl = dependent;
        // As soon as all three values are present, the formula runs and the loop ends. The values
        // are passed on without a positivity test. If any name never appears, the weight stays
        // NaN.
        if (bpd != null && fta != null && fl != null)
        {
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          var fta_cm = EFW.GetMeasuredValueInCm(fta);
          var fl_cm = EFW.GetMeasuredValueInCm(fl);
          weight = EFWFormulas.Osaka(bpd_cm, fta_cm, fl_cm);
          break;
        }
      }
      return CreateWeightValue(weight);
    }
  }
}
