/*
 * Wraps a FormularMeta as a named formula choice. Its Name comes from the meta, and its
 * Description is the meta's description argument when present, otherwise the name.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigFormularItem : INamedObject<string>
    {
        private readonly FormularMeta _meta;
        #region Properties (2) 
        public string Description { get; private set; }



        public string Name
        {
            get{ return _meta.Name;}
        }

       
        #endregion Properties 

        #region Constructors (1) 
        public ConfigFormularItem(FormularMeta meta)
        {
            if (meta == null)
            {
               throw new ArgumentException();
            }

            _meta = meta;
            // Description is fixed at construction, so later changes to that argument are not
            // reflected.
            var descriptionParam = meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            if (descriptionParam != null)
            {
                Description = descriptionParam.Value;
            }
            else
            {
                Description = Name;
            }
        }


        #endregion Constructors 
    }
}
