using System.Collections.Generic;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// One <c>[section]</c> of a parameter file and the parameters under it.
    /// </summary>
    public class ParamMetaSection
    {
        /// <summary>Makes an empty section.</summary>
        public ParamMetaSection(string name)
        {
            Name = name;
            Params = new List<ParameterMeta>();
        }

        /// <summary>The section's name.</summary>
        public string Name { get; private set; }

        /// <summary>The parameters, in file order.</summary>
        public List<ParameterMeta> Params { get; private set; }
    }
}
