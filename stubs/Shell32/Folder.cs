// Stand-in for the Shell32 COM interop types (Windows only): the members the video duration lookup
// calls. The program reaches the real shell object through COM activation; where there is none
// (Mono), that activation fails before these types are used and the duration reads 0.
namespace Shell32
{
    /// <summary>
    /// A folder of the shell.
    /// </summary>
    public interface Folder
    {
        /// <summary>The item with this name in the folder.</summary>
        FolderItem ParseName(string name);

        /// <summary>One detail column of an item, as shown in the explorer.</summary>
        string GetDetailsOf(object item, int column);
    }
}
