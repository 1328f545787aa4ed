using System;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Gestational-age helpers for the patient's exam.
    /// </summary>
    public static class PatientUtilities
    {
        /// <summary>The value of an unknown gestational age.</summary>
        public const float InvalidGA = -1f;

        /// <summary>True when <paramref name="gaInDays"/> is a known gestational age.</summary>
        public static bool IsValidGA(float gaInDays)
        {
            return !float.IsNaN(gaInDays) && gaInDays >= 0;
        }

        /// <summary>The due date of a pregnancy <paramref name="gaInDays"/> days along on <paramref name="examDate"/>: 280 days of pregnancy in all (Naegele's rule).</summary>
        public static DateTime CalculateEDD(DateTime examDate, double gaInDays)
        {
            return examDate.Date.AddDays(280 - gaInDays);
        }
    }
}
