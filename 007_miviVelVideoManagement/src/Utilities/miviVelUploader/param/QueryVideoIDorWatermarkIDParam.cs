/*
 * An outer result with code and msg around a ret that holds a count and a list of objectName
 * entries with vid and imgId. count is a separate field and is not derived from the list.
 */
using System.Collections.Generic;

namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class QueryVideoIDorWatermarkIDParam
    {
        public int code { get; set; }
        public QueryVideoIDorWatermarkIDRet ret { get; set; }
        public string msg { get; set; }
    }
    public class QueryVideoIDorWatermarkIDRet
    {
        public long count { get; set; }
        public List<QueryVideoIDorWatermarkIDListParam> list { get; set; }
    }

}
