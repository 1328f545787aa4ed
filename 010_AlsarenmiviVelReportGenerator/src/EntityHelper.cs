/*
 * Walks up a DocIO entity's owner chain to report whether the entity sits inside a header or
 * footer section.
 */
using Syncfusion.DocIO.DLS;

namespace Alsaren.miviVel.ReportGenerator
{
    public static class EntityHelper
    {
        public static bool IsInHeader(this IEntity entity)
        {
            while (true)
            {
                var owner = entity.Owner;
                // Reaching an entity with no owner means no HeaderFooter ancestor was found, so
                // the answer is false.
                if (owner == null)
                    return false;
                if (owner is HeaderFooter)
                    return true;
                entity = entity.Owner;
            }
        }
    }
}
