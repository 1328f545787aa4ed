namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// What a mode is: its shown name and whether it is a 3D mode.
    /// </summary>
    public class ModeMeta
    {
        /// <summary>Makes the meta.</summary>
        public ModeMeta(string displayName, bool is3D = false)
        {
            DisplayName = displayName;
            Is3D = is3D;
        }

        /// <summary>The shown name.</summary>
        public string DisplayName { get; private set; }

        /// <summary>True for a 3D/4D mode.</summary>
        public bool Is3D { get; private set; }
    }
}
