/*
 * Extension method that returns the text of an enum value's DescriptionAttribute, or the value's
 * ToString text when the member has no such attribute.
 */
using System;
using System.Reflection;

namespace DicomDisplayPlugin.Common.Utilities
{
    public static class UtilityHelper
    {
        public static string GetDescription(this Enum en)
        {
            var type = en.GetType();
            // An undefined value or a flags combination has no single member name, so GetMember
            // finds nothing. The plain ToString text is returned instead; for example, an
            // undefined value 42 gives "42".
            var memInfo = type.GetMember(en.ToString());
            if (memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attrs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }
            return en.ToString();
        }
    }
}
