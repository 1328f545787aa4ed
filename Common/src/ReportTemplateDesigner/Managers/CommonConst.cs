/*
 * Holds fixed report template ids and groups them into a Chinese list and an English list that
 * callers can check ids against.
 */
using System.Collections.Generic;

namespace ReportTemplateDesigner.Managers
{
    public class CommonConst
    {
        //AI
        private const string AIEnglishReportTemplateId = "c86da44f-c7a4-4c5c-b2fd-cf4beddc5d36";
        /// <summary>
        /// Private, so the AI ids can be reached only through the two lists below.
        /// </summary>
        private const string AIChineseReportTemplateId = "e8f73754-d395-4527-8e5d-a467a42223e8";

        /// <summary>
        /// Public static fields that are not readonly can be reassigned. The lists copy the values
        /// that are present when the type initializes, so a later reassignment does not change the
        /// lists.
        /// </summary>
        public static string DefaultChineseReportTemplateId = "2013ff22-1147-4d67-9fb3-d6ec1f28d39e";

        //Pet
        public static string PetChineseReportTemplateId = "627596fe-b317-4275-8b5b-85e6b0549c48";

        public static string DefaultEnglishReportTemplateId = "c75da44f-c7a4-4c5c-b2fd-cf4beddc5d36";

        //Pet
        public static string PetEnglishReportTemplateId = "b31cda3d-03f5-4b1c-a697-7538dbcb645d";

        
        public static string ImageOnlyEnglishReportTemplateId = "53381c8a-5193-420a-aef1-0b36be3f2535";

        
        public static string KidneyEnglishReportTemplateId = "faf605db-5e99-4158-abf3-18f0f6cc4597";

       
        public static string OBEnglishReportTemplateId = "e60b97f1-95c3-47f7-bd71-2766cc02e51a";

       
        /// <summary>
        /// The ids must be declared before the lists, because static initializers run in textual
        /// order and an id declared later would still be null when a list reads it.
        /// </summary>
        public static string ReproEnglishReportTemplateId = "f9603c19-16d6-4a5d-875d-ccc58ff5f5ca";

        /// <summary>
        /// The common chinese report template id list.
        /// </summary>
        public static List<string> lstChineseIds = new List<string>
        {
            DefaultChineseReportTemplateId, PetChineseReportTemplateId, AIChineseReportTemplateId,
        };

        /// <summary>
        /// The english report template id list.
        /// </summary>
        public static List<string> lstEnglishIds = new List<string>
        {
            DefaultEnglishReportTemplateId, PetEnglishReportTemplateId, ImageOnlyEnglishReportTemplateId,
            KidneyEnglishReportTemplateId, OBEnglishReportTemplateId, ReproEnglishReportTemplateId,
            AIEnglishReportTemplateId
        };
    }
}
