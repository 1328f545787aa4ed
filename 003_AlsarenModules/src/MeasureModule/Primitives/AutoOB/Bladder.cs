/*
 * A MultiMethodItem that accepts only metadata whose base type is Bladder and attaches no
 * calculator of its own.
 */
using System;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
    internal class Bladder : MultiMethodItem
    {
        internal Bladder(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Bladder)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Checks the metadata before construction, so a wrong type fails before the base
        /// constructor runs.
        /// </summary>
        public static Bladder Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Bladder)
            {
                throw new ArgumentException();
            }
            var rslt = new Bladder(meta, parent);
            return rslt;
        }
    }
}
