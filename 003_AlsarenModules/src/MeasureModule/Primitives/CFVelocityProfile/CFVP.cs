/*
 * A MultiMethodItem for metadata whose base type is CFVP; the constructor throws ArgumentException
 * for null or other metadata.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    internal class CFVP : Items.MultiMethodItem
    {
        public CFVP(ItemMeta meta, Items.IMeasureItem parent=null) : base(meta, parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.CFVP)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Relies only on the constructor's check, which runs after the base constructor has
        /// received the metadata.
        /// </summary>
        internal static CFVP Create(ItemMeta meta, Items.IMeasureItem parent)
        {
            var rslt = new CFVP(meta, parent);
            return rslt;
        }
    }
}
