/*
 * A MultiMethodItem that accepts only metadata whose base type is OBDistance and attaches no
 * calculator of its own.
 */
using System;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
    internal class OBDistance : Items.MultiMethodItem
    {
        internal OBDistance(ItemMeta meta, Items.IMeasureItem parent = null) : base(meta, parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.OBDistance)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Checks the metadata before construction, so a wrong type fails before the base
        /// constructor runs.
        /// </summary>
        public static OBDistance Create(ItemMeta meta, Items.IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.OBDistance)
            {
                throw new ArgumentException();
            }
            var rslt = new OBDistance(meta, parent);
            return rslt;
        }
    }
}
