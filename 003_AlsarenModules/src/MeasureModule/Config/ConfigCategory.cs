/*
 * Named category whose description falls back to its name when none is given, e.g. new
 * ConfigCategory("ABD") has Description "ABD".
 */
using Alsaren.Infrastructure.Collections;
namespace Alsaren.Modules.MeasureModule.Config
{

    public class ConfigCategory : INamedObject<string>
    {
        #region Properties (2) 

        public string Name { get; private set; }

        public string Description { get; private set; }

        #endregion Properties 

        #region Constructors (1) 
        public ConfigCategory(string id, string description = null)
        {
            Name = id;
            Description = description ?? Name;
        }
        #endregion Constructors 
    }
}
