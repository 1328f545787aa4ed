// Stand-in for the video upload endpoints: runs VodServer until Enter is pressed.
using System;
using System.IO;

namespace VodHttpServer
{
    /// <summary>
    /// <c>VodHttpServer.exe [port] [folder]</c>: serves on http://127.0.0.1:port/ (default 8090) and
    /// stores uploads in the folder (default "vod-storage" in the temp folder).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the server and waits for Enter.
        /// </summary>
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            var folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "vod-storage");
            using (var server = new VodServer(port, folder))
            {
                Console.WriteLine($"VodHttpServer on {server.Url}, storing in {folder}");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
