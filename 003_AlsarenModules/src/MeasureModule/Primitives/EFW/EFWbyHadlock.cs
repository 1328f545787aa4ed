/*
 * Estimates fetal weight with five Hadlock variants, which differ in which of the BPD, HC, AC and
 * FL measurements they use. A caller passes the available item names to GetMatchedMethod, which
 * picks the richest variant those names allow. GetDependentItems then lists the measurements that
 * variant needs, and EstimateFetalWeight takes the chosen method and the measured values. Each
 * private helper converts its inputs with EFW.GetMeasuredValueInCm and passes them to the matching
 * EFWFormulas function. A helper returns NaN when any of its inputs is absent.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
  class EFWbyHadlock : EFWMethodGroup
  {
    /// <summary>
    /// Registers the group name and its five method types with the base class, listed from Hadlock1
    /// to Hadlock5.
    /// </summary>
    public EFWbyHadlock()
      : base("Hadlock", new BaseType[] 
      { 
        MeasureTypes.EfwByHadlock1,
        MeasureTypes.EfwByHadlock2,
        MeasureTypes.EfwByHadlock3,
        MeasureTypes.EfwByHadlock4,
        MeasureTypes.EfwByHadlock5
      })
    { }

    public override BaseType GetMatchedMethod(IEnumerable<string> items)
    {
      var method = MeasureTypes.None;
      var hasBPD = false;
      var hasHC = false;
      var hasAC = false;
      var hasFL = false;

      // Only the four known names set a flag. Other names are ignored, and neither repeats nor
      // order change the result.
      foreach (var item in items)
      {
        switch (item)
        {
          case "BPD": hasBPD = true; break;
          case "HC": hasHC = true; break;
          case "AC": hasAC = true; break;
          case "FL": hasFL = true; break;
        }     
      }
      // The tests run from most to fewest measurements, so the first satisfied set wins. BPD, AC
      // and FL give Hadlock3. BPD, HC and AC give Hadlock1, because every other set needs FL.
      // Without AC no variant matches and None is returned.
      if (hasBPD && hasHC && hasAC && hasFL)
        method = MeasureTypes.EfwByHadlock5;
      else if (hasHC && hasAC && hasFL)
        method = MeasureTypes.EfwByHadlock4;
      else if (hasBPD && hasAC && hasFL)
        method = MeasureTypes.EfwByHadlock3;
      else if (hasAC && hasFL)
        method = MeasureTypes.EfwByHadlock2;
      else if (hasHC && hasAC)
        method = MeasureTypes.EfwByHadlock1;
      else
        method = MeasureTypes.None;
      return method;
    }

    /// <summary>
    /// Builds a new list on each call, holding exactly the items the given variant reads, in BPD,
    /// HC, AC, FL order. An unrecognised method raises an AuthenticationException.
    /// </summary>
    public override IReadableList<string> GetDependentItems(BaseType method)
    {
      var retVal = new NotificationList<string>();
      if (method == MeasureTypes.EfwByHadlock1)
      {
        retVal.Add("HC");
        retVal.Add("AC");
      }
      else if (method == MeasureTypes.EfwByHadlock2)
      {
        retVal.Add("AC");
        retVal.Add("FL");
      }
      else if (method == MeasureTypes.EfwByHadlock3)
      {
        retVal.Add("BPD");
        retVal.Add("AC");
        retVal.Add("FL");
      }
      else if (method == MeasureTypes.EfwByHadlock4)
      {
        retVal.Add("HC");
        retVal.Add("AC");
        retVal.Add("FL");
      }
      else if (method == MeasureTypes.EfwByHadlock5)
      {
        retVal.Add("BPD");
        retVal.Add("HC");
        retVal.Add("AC");
        retVal.Add("FL");
      }
      else
      {
        throw new System.Security.Authentication.AuthenticationException("method");
      }
      return retVal;
    }

    public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
    {
      FloatValue bpd = null, hc = null, ac = null, fl = null;
      // Values are picked by Name and unknown names are ignored. If a name occurs more than once,
      // the last one seen is used.
      foreach (var dependent in dependents)
      {
        switch (dependent.Name)
        {
          case "BPD": bpd = dependent; break;
          case "HC": hc = dependent; break;
          case "AC": ac = dependent; break;
          case "FL": fl = dependent; break;
        }
      }

      // An unknown method throws ArgumentException before any weight is built. A known method with
      // missing inputs gets NaN from its helper and still reaches CreateWeightValue.
      float weight;
      if (method == MeasureTypes.EfwByHadlock1)
        weight = EFWbyHadlock1(hc, ac);
      else if (method == MeasureTypes.EfwByHadlock2)
        weight = EFWbyHadlock2(ac, fl);
      else if (method == MeasureTypes.EfwByHadlock3)
        weight = EFWbyHadlock3(bpd, ac, fl);
      else if (method == MeasureTypes.EfwByHadlock4)
        weight = EFWbyHadlock4(hc, ac, fl);
      else if (method == MeasureTypes.EfwByHadlock5)
        weight = EFWbyHadlock5(bpd, hc, ac, fl);
      else
        throw new ArgumentException("method");

      return CreateWeightValue(weight);
    }

    #region private Methods for computing EFW
    private float EFWbyHadlock1(Results.FloatValue hc, Results.FloatValue ac)
    {
      float weight = float.NaN;
      if (hc != null && ac != null)
      {
        var hc_cm = EFW.GetMeasuredValueInCm(hc);
        var ac_cm = EFW.GetMeasuredValueInCm(ac);
        // EFWFormulas.Hadlock1 takes AC first and HC second, the reverse of this helper's
        // parameter order.
        weight = EFWFormulas.Hadlock1(ac_cm, hc_cm);
      }
      return weight;
    }

    private float EFWbyHadlock2(Results.FloatValue ac, Results.FloatValue fl)
    {
      float weight = float.NaN;
      if (ac != null && fl != null)
      {
        var ac_cm = EFW.GetMeasuredValueInCm(ac);
        var fl_cm = EFW.GetMeasuredValueInCm(fl);
        weight = EFWFormulas.Hadlock2(ac_cm, fl_cm);
      }
      return weight;
    }

    private float EFWbyHadlock3(Results.FloatValue bpd, Results.FloatValue ac, Results.FloatValue fl)
    {
      float weight = float.NaN;
      if (bpd != null && ac != null && fl != null)
      {
        var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
        var ac_cm = EFW.GetMeasuredValueInCm(ac);
        var fl_cm = EFW.GetMeasuredValueInCm(fl);
        // The formula takes AC and FL first, with BPD last.
        weight = EFWFormulas.Hadlock3(ac_cm, fl_cm, bpd_cm);
      }
      return weight;
    }

    private float EFWbyHadlock4(Results.FloatValue hc, Results.FloatValue ac, Results.FloatValue fl)
    {
      float weight = float.NaN;
      if (hc != null && ac != null && fl != null)
      {
        var hc_cm = EFW.GetMeasuredValueInCm(hc);
        var ac_cm = EFW.GetMeasuredValueInCm(ac);
        var fl_cm = EFW.GetMeasuredValueInCm(fl);
        // HC is passed after AC and FL.
        weight = EFWFormulas.Hadlock4(ac_cm, fl_cm, hc_cm);
      }
      return weight;
    }

    private float EFWbyHadlock5(Results.FloatValue bpd, Results.FloatValue hc, Results.FloatValue ac, Results.FloatValue fl)
    {
      float weight = float.NaN;
      if (bpd != null && hc != null && ac != null && fl != null)
      {
        var bpd_cm = EFW.GetMeasuredValueInCm(bpd);
        var hc_cm = EFW.GetMeasuredValueInCm(hc);
        var ac_cm = EFW.GetMeasuredValueInCm(ac);
        var fl_cm = EFW.GetMeasuredValueInCm(fl);
        // The argument order is AC, FL, HC, BPD, which differs from this helper's parameter order.
        weight = EFWFormulas.Hadlock5(ac_cm, fl_cm, hc_cm, bpd_cm);
      }
      return weight;
    }
    #endregion
  }
}
