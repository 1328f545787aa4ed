/*
 * Wraps a list of object names. The parameterless constructor leaves objectNames null until it is
 * assigned.
 */
using System.Collections.Generic;

namespace miviVel.Video.Management.Utilities.miviVelUploader.module
{
    public class QueryVideoIDorWatermarkIDModule
    {
        public List<string> objectNames { get; set; }

        public QueryVideoIDorWatermarkIDModule() { }
        public QueryVideoIDorWatermarkIDModule(List<string> objectNamesList)
        {
            objectNames = objectNamesList;
        }
    }
}
