using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// A scan application (preset) of the scanner.
    /// </summary>
    public class ApplicationInfo
    {
        /// <summary>Species of applications and the name the OB tables use for each.</summary>
        public static readonly Dictionary<SpeciesType, string> SpeciesMap = new Dictionary<SpeciesType, string> { { SpeciesType.Human, "Human" } };

        /// <summary>Makes an empty application (fill it with the setters).</summary>
        public ApplicationInfo()
        {
        }

        /// <summary>Makes the application.</summary>
        public ApplicationInfo(string id, string name, string categoryName, string originalId = null, bool isUserDefined = false, bool isReserved = false, SpeciesType species = SpeciesType.Human)
        {
            Id = id;
            Name = name;
            CategoryName = categoryName;
            OriginalId = originalId;
            IsUserDefined = isUserDefined;
            IsReserved = isReserved;
            _species = species;
        }
        private SpeciesType _species = SpeciesType.Human;

        /// <summary>The application's id.</summary>
        public string Id { get; set; }

        /// <summary>The shown name.</summary>
        public string Name { get; set; }

        /// <summary>The category's name.</summary>
        public string CategoryName { get; set; }

        /// <summary>For a user-defined application, the id of the one it was made from.</summary>
        public string OriginalId { get; set; }

        /// <summary>True for an application the user made.</summary>
        public bool IsUserDefined { get; set; }

        /// <summary>True for an application kept for the scanner's own use.</summary>
        public bool IsReserved { get; set; }

        /// <summary>The species the application is for.</summary>
        public SpeciesType GetSpecies()
        {
            return _species;
        }
    }
}
