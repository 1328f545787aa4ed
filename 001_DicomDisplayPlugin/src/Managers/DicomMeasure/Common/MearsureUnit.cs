/*
 * Units for lengths, areas and angles. Each Description attribute holds the unit's symbol text, so
 * inch maps to in and cm2 to cm².
 */
using System.ComponentModel;
using System.Reflection;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    [Obfuscation(Exclude = true)]
    public enum MearsureUnit
    {
        [Description("")]
        None,
        [Description("mm")]
        mm,
        [Description("cm")]
        cm,
        [Description("in")]
        inch,
        [Description("°")]
        degree,
        [Description("cm²")]
        cm2,
        [Description("mm²")]
        mm2,
        [Description("m²")]
        m2
    }
}
