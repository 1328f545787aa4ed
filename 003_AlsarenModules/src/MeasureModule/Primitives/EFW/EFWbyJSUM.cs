/*
 * Estimates fetal weight by the single JSUM method from BPD, AC and FL. GetMatchedMethod reports
 * EfwByJSUM once all three names are present, and GetDependentItems returns the shared three-item
 * list. EstimateFetalWeight computes the weight from the measured values.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyJSUM : EFWMethodGroup
  {
    public EFWbyJSUM()
      : base("JSUM", new BaseType[] { MeasureTypes.EfwByJSUM })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasAC = false;
      var hasFL = false;

      // The loop stops as soon as all three names have been seen. If any one is missing, the
      // result stays None.
      foreach (var item in items)
      {
        if (item == "BPD")
          hasBPD = true;
        else if (item == "AC")
          hasAC = true;
        else if (item == "FL")
          hasFL = true;

        if (hasBPD && hasAC && hasFL)
        {
          method = MeasureTypes.EfwByJSUM;
          break;
        }
      }
      return method;
    }

    /// <summary>
    /// One static list is shared by every instance and returned by every GetDependentItems call.
    /// </summary>
    static readonly NotificationList<string> Dependents
      = new NotificationList<string>{"BPD", "AC", "FL"};
    
    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      // Any method other than EfwByJSUM, including null, raises ArgumentNullException.
      if (method == null || method != MeasureTypes.EfwByJSUM)
        throw new ArgumentNullException("method");

      return Dependents;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      if (method == null || method != MeasureTypes.EfwByJSUM)
        throw new ArgumentNullException("method");

      float weight = float.NaN;
      FloatValue bpd = null, ac = null, fl = null;
      foreach (var dependent in dependents)
      {
        if (dependent.Name == "BPD") bpd = dependent;
        else if (dependent.Name == "AC") ac = dependent;
        else if (dependent.Name == "FL") fl = dependent;

        // Values are taken as soon as all three are found, so an entry listed after that point is
        // never read.
        if (bpd != null && ac != null && fl != null)
        {
          var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
          var ac_cm = EFW.GetMeasuredValueInCm(ac);
          var fl_cm = EFW.GetMeasuredValueInCm(fl);
          // A zero or negative converted value ends the search with the weight still NaN.
          if (bpd_cm <= 0 || ac_cm <= 0 || fl_cm <= 0)
            break;
          weight = EFWFormulas.JSUM(ac_cm, bpd_cm, fl_cm);
          break;
        }
      }
      return CreateWeightValue(weight);
    }
  }
}
