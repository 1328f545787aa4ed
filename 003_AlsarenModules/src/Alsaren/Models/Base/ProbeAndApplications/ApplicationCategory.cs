using System.Collections.Generic;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// A category of scan applications (abdomen, OB, cardiac ...).
    /// </summary>
    public class ApplicationCategory
    {
        /// <summary>Makes the category.</summary>
        public ApplicationCategory(string name, IEnumerable<ApplicationInfo> applications)
        {
            Name = name;
            Applications = new List<ApplicationInfo>(applications);
        }

        /// <summary>The category's name.</summary>
        public string Name { get; private set; }

        /// <summary>Its applications.</summary>
        public IList<ApplicationInfo> Applications { get; private set; }
    }
}
