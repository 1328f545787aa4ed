using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Services.SystemServices
{
    /// <summary>
    /// The scanner's system settings.
    /// </summary>
    public interface ISystemSettingManager
    {
        /// <summary>The settings, by name.</summary>
        INamedList<ParameterBase> Parameters { get; }

        /// <summary>The user's folder for <paramref name="name"/> (comments, tables ...).</summary>
        string ParseUserFolderPath(string name);
    }
}
