/*
 * Runs the uninstaller's helpers against the real machine. The first test uses LocalMachine
 * registry keys under both the native Uninstall path and its WOW6432Node twin, the second the
 * user's desktop folder, and the third an OEM folder beside the program's base directory. Each
 * test seeds what the helper should remove or read, calls it and checks the result.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Uninstaller;
using Xunit;

namespace miviVel.Tests.Uninstaller
{
    public class InstallHelperTests
    {
        [Fact]
        public void DeleteUninstallInformationRemovesBothKeysInBothViews()
        {
            // The second path is where the 32-bit registry view is stored on 64-bit Windows; both
            // are written here by their full paths.
            var views = new[]
            {
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall",
                @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };
            foreach (var view in views)
            {
                // Two keys the helper must delete, one holding a value, plus an unrelated "Other"
                // key whose survival shows it deletes only those two.
                Registry.LocalMachine.CreateSubKey(view + @"\FLYINSONO").SetValue("DisplayName", "x");
                Registry.LocalMachine.CreateSubKey(view + @"\{FF1C7F24-CD3C-4BB3-A2BB-D7033142E40B}");
                Registry.LocalMachine.CreateSubKey(view + @"\Other");
            }

            InstallHelper.DeleteUninstallInformation();

            foreach (var view in views)
            {
                var uninstall = Registry.LocalMachine.OpenSubKey(view);
                // Lowercased because registry key names compare case-insensitively, so the checks
                // do not depend on the casing returned.
                var names = Array.ConvertAll(uninstall.GetSubKeyNames(), n => n.ToLowerInvariant());
                Assert.DoesNotContain("flyinsono", names);
                Assert.DoesNotContain("{ff1c7f24-cd3c-4bb3-a2bb-d7033142e40b}", names);
                Assert.Contains("other", names);
            }
        }

        [Fact]
        public void DeleteDesktopShortcutFallsBackToFlyinsono()
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Creates the desktop folder if it is missing; an empty file is enough since only its
            // existence is checked.
            Directory.CreateDirectory(desktop);
            var link = Path.Combine(desktop, "FLYINSONO.lnk");
            File.WriteAllText(link, "");

            // No shortcut exists under the name given, so the helper falls back to the fixed
            // shortcut name and deletes that one.
            InstallHelper.DeleteDesktopShortcut("NoSuchApp");

            Assert.False(File.Exists(link));
        }

        [Fact]
        public void OemNameIsReadFromOemXmlBesideTheProgram()
        {
            var oemDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OEM");
            Directory.CreateDirectory(oemDir);
            // The name attribute of the root element is what OEMHelper reports, and IsCarotid is
            // true for the name written here.
            File.WriteAllText(Path.Combine(oemDir, "Oem.xml"), "<Oem name=\"vCarotid\" />");
            try
            {
                Assert.Equal("vCarotid", OEMHelper.OemName);
                Assert.True(OEMHelper.IsCarotid);
            }
            finally
            {
                // Removing the folder keeps this OEM file from reaching other tests that read from
                // the same base directory.
                Directory.Delete(oemDir, true);
            }
        }
    }
}
