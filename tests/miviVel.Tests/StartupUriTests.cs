/*
 * For each listed app, finds its only App.xaml under the project's src folder and reads StartupUri
 * with a regex. It then loads the built exe from bin/Debug/net48 and checks that the exe's
 * generated resources hold that page as a lowercase .baml name.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace miviVel.Tests
{
    public class StartupUriTests
    {
        /// <summary>
        /// WPF opens the StartupUri of App.xaml as the baml resource of that name in the exe's
        /// "{assembly}.g.resources"; a name the exe does not hold fails the start.
        /// </summary>
        [Theory]
        [InlineData("004_miviVelWindowsUpgrade", "miviVel.Windows.Upgrade")]
        [InlineData("005_PushApp", "PushApp")]
        [InlineData("007_miviVelVideoManagement", "miviVel.Video.Management")]
        [InlineData("008_Uninstaller", "Uninstaller")]
        [InlineData("014_ReportTemplateDesigner", "ReportTemplateDesigner")]
        public void TheExeHoldsTheWindowItsAppStartsWith(string part, string assemblyName)
        {
            // Five ".." steps from the test assembly's folder reach the folder that holds the
            // numbered app folders.
            var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(StartupUriTests).Assembly.Location), "..", "..", "..", "..", ".."));
            // Single throws if the project has no App.xaml or more than one.
            var app = Directory.GetFiles(Path.Combine(root, part, "src"), "App.xaml", SearchOption.AllDirectories).Single();
            var startupUri = Regex.Match(File.ReadAllText(app), "StartupUri=\"([^\"]+)\"").Groups[1].Value;
            var exe = Assembly.LoadFile(Path.Combine(root, part, "bin", "Debug", "net48", assemblyName + ".exe"));
            using (var reader = new ResourceReader(exe.GetManifestResourceStream(assemblyName + ".g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                // For example, StartupUri "Views/MainWindow.xaml" must appear as
                // "views/mainwindow.baml", since the generated resource keys are lowercase.
                Assert.Contains(Path.ChangeExtension(startupUri, ".baml").ToLowerInvariant(), names);
            }
        }
    }
}
