using System.IO;

namespace Alsaren.miviVel.Common.Client.Common.Utilities
{
    /// <summary>
    /// Reads the client's own images, embedded as <c>Resources/Images/&lt;name&gt;.png</c>.
    /// </summary>
    public static class LoadImageHelper
    {
        /// <summary>
        /// The bytes of the named image; null when there is no such image.
        /// </summary>
        public static byte[] LoadImageBytes(string name)
        {
            var assembly = typeof(LoadImageHelper).Assembly;
            using (var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Resources.Images.{name}.png"))
            {
                if (stream == null)
                {
                    return null;
                }
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }

        /// <summary>
        /// The avatar shown for a user who has none.
        /// </summary>
        public static byte[] LoadDefaultUserAvatar()
        {
            return LoadImageBytes("DefaultUserAvatar");
        }
    }
}
