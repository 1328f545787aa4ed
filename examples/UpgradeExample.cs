using System;
using System.IO;
using Alsaren.miviVel.Protocol.Initializers;
using Alsaren.miviVel.Upgrade;

namespace miviVel.Examples
{
    /// <summary>
    /// <c>upgrade &lt;host:port&gt;</c>: checks this program's folder against the upgrade server,
    /// stages the changed files under <c>UpdateTemp</c> and records them in <c>FileList.json</c>.
    /// </summary>
    internal static class UpgradeExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: upgrade <host:port>");
                return 1;
            }
            // The host program registers the message tags before the client is used.
            UpgradeTagsInitializer.Initialize();
            var client = UpgradeClient.Instance;
            var changes = client.CheckVersion(args[0]);
            Console.WriteLine($"{changes.Count} file(s) to upgrade");
            foreach (var change in changes)
            {
                Console.WriteLine($"  {change.Key} ({change.Value.Size} bytes, MD5 {change.Value.Md5Code})");
            }
            client.RunUpgrade(changes, (progress, total, index, count) => Console.WriteLine($"progress {progress}% ({index}/{count})"),
                log => Console.WriteLine("error: " + log));
            client.RestoreFileList(changes);
            var updateTemp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
            if (Directory.Exists(updateTemp))
            {
                Console.WriteLine("staged under " + updateTemp + ":");
                foreach (var file in Directory.GetFiles(updateTemp, "*", SearchOption.AllDirectories))
                {
                    Console.WriteLine("  " + file.Substring(updateTemp.Length + 1));
                }
            }
            return 0;
        }
    }
}
