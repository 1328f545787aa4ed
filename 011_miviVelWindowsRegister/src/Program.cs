/*
 * Command-line tool whose first argument selects one operation: writing or deleting a named value
 * under a LocalMachine key path, writing a URL-protocol handler under ClassesRoot, updating a
 * DisplayVersion value, or setting a property on an active capture audio device. Main reads its
 * arguments by position, echoes four of them, and hands off to one static helper; the helpers
 * share no state. Each helper catches its own exceptions and prints them, and Main catches the
 * rest, so failures show only in console output.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace miviVel.Windows.Register
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Every operation reads args[0] through args[2], so fewer than three arguments
                // throws IndexOutOfRangeException here, which the outer catch prints; rv ignores
                // the third argument but still needs it present.
                var op = args[0];

                var rootpath = args[1];

                var keyName = args[2];

                // The fourth argument is optional; when it is absent an empty string is passed on
                // instead.
                var value = string.Empty;
                if (args.Length > 3)
                    value = args[3];

                Console.WriteLine(op);
                Console.WriteLine(rootpath);
                Console.WriteLine(keyName);
                Console.WriteLine(value);

                // Operation names match ordinally and ignore case, so LR equals lr; an unknown
                // name falls through every branch and the program ends after the echo.
                if (string.Compare(op, "lr", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Register(Registry.LocalMachine, rootpath, keyName, value);
                }
                else if (string.Compare(op, "lur", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Unregister(Registry.LocalMachine, rootpath, keyName);
                }
                else if (string.Compare(op, "setaudio", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // For setaudio the second argument is a capture device ID and the third is the
                    // value to store.
                    UpdateListenMicValue(rootpath, keyName);
                }
                else if (string.Compare(op, "rv", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    RegisterVersion(rootpath);
                }
                else if (string.Compare(op, "lcr", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Register(Registry.LocalMachine, rootpath, keyName, value);
                    // The protocol comes from args[5] and args[4] is not read, so at least six
                    // arguments are needed for the ClassesRoot step; value is used both as the
                    // LocalMachine data and as the handler path.
                    if (args.Length > 5)
                    {
                        var protocol = args[5];
                        RegisterAppKey(Registry.ClassesRoot, protocol, value);
                    }

                }
                else if (string.Compare(op, "cr", StringComparison.OrdinalIgnoreCase) == 0)
                {

                    RegisterAppKey(Registry.ClassesRoot, keyName, value);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Creates or reopens keyName under the given root and fills it so the shell can launch
        /// value with a quoted %1 argument: default value, DefaultIcon, shell\open\command and a
        /// URL Protocol value. It also sets the root's own default value to keyName. Returns false
        /// only when a registry call throws.
        /// </summary>
        static bool RegisterAppKey(RegistryKey registryKey, string keyName, string value)
        {
            try
            {
                // OpenSubKey with write access returns null when the key is missing, and only then
                // is it created; each nested key below follows the same pattern.
                var registryKeyPath = registryKey.OpenSubKey(keyName, true) ?? registryKey.CreateSubKey(keyName);
                registryKeyPath.SetValue("", value);

                registryKey.SetValue("", keyName);

                if (registryKeyPath != null)
                {
                    var iconSubKey = registryKeyPath.OpenSubKey("DefaultIcon", true) ?? registryKeyPath.CreateSubKey("DefaultIcon");
                    iconSubKey?.SetValue("", $"{value},1");

                    var shellSubKey = registryKeyPath.OpenSubKey("shell", true) ?? registryKeyPath.CreateSubKey("shell");
                    var openKey = shellSubKey.OpenSubKey("open", true) ?? shellSubKey.CreateSubKey("open");
                    var commandKey = openKey.OpenSubKey("command", true) ?? openKey.CreateSubKey("command");

                    // Example: value C:\App\a.exe gives the command "C:\App\a.exe" "%1".
                    commandKey?.SetValue("", $"\"{value}\" \"%1\"");

                    registryKeyPath.SetValue("URL Protocol", value);
                    registryKeyPath.Close();
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Register ex:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Overwrites DisplayVersion under a fixed key only when newVersion matches the pattern and
        /// differs from the stored text, returning true only when it writes. A missing key or
        /// missing value throws NullReferenceException, which returns false.
        /// </summary>
        static bool RegisterVersion(string newVersion)
        {
            try
            {
                if (Regex.IsMatch(newVersion, @"[0-9.]+"))
                {
                    using (var local = Registry.LocalMachine)
                    {
                        using (var key = local.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\FENRITOR", true))
                        {
                            if (key.GetValue("DisplayVersion").ToString() != newVersion)
                            {
                                key.SetValue("DisplayVersion", newVersion);
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"RegisterVersion ex:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Writes value as a string named keyName under keyPath, creating the path first when it
        /// does not exist.
        /// </summary>
        static bool Register(RegistryKey registryKey, string keyPath, string keyName, string value)
        {
            try
            {
                var registryKeyPath = registryKey.OpenSubKey(keyPath, true) ?? registryKey.CreateSubKey(keyPath);
                if (registryKeyPath != null)
                {
                    registryKeyPath.SetValue(keyName, value);
                    registryKeyPath.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Register ex:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Deletes one value and leaves the key in place; a missing key path counts as success,
        /// while a missing value makes DeleteValue throw, which returns false.
        /// </summary>
        static bool Unregister(RegistryKey registryKey, string keyPath, string keyName)
        {
            try
            {
                var registryKeyPath = registryKey.OpenSubKey(keyPath, true);
                if (registryKeyPath != null)
                {
                    registryKeyPath.DeleteValue(keyName);
                    registryKeyPath.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unregister ex:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Finds the active capture endpoint whose ID equals mic and writes value, parsed as a
        /// 16-bit integer, into one fixed device property, adding it when absent; Commit persists
        /// the change.
        /// </summary>
        static void UpdateListenMicValue(string mic, string value)
        {
            try
            {
                // Changes the process working directory to a Commons folder under the executable's
                // base directory before any audio call, and it stays changed for the rest of the
                // process.
                System.Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory + "Commons";
                var mmDevice = new MMDeviceEnumerator()
                    .EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList().FirstOrDefault(d => d.ID == mic);
                if (mmDevice == null)
                {
                    Console.WriteLine($"Mic {mic} is not existed when play with speaker.");
                    return;
                }
                // Opens the property store read-write so the later SetValue and Commit act on a
                // writable store.
                mmDevice.GetPropertyInformation(NAudio.CoreAudioApi.Interfaces.StorageAccessMode.ReadWrite);
                var key = new PropertyKey(new Guid("24dbb0fc-9311-4b3d-9cf0-18ff155639d4"), 1);
                var hasKey = mmDevice.Properties.Contains(key);
                // A non-numeric value throws FormatException, caught below; "1" and "0" become 1
                // and 0.
                var boolVal = Convert.ToInt16(value);
                // Both branches write the same variant; the existing-key branch only reuses the
                // key read back from the store.
                if (hasKey)
                {
                    var k = mmDevice.Properties[key];
                    if (k != null)
                    {
                        var prop = new NAudio.CoreAudioApi.Interfaces.PropVariant() { vt = 11, boolVal = boolVal };
                        mmDevice.Properties.SetValue(k.Key, prop);
                        mmDevice.Properties.Commit();
                    }
                }
                else
                {
                    var prop = new NAudio.CoreAudioApi.Interfaces.PropVariant() { vt = 11, boolVal = boolVal };
                    mmDevice.Properties.SetValue(key, prop);
                    mmDevice.Properties.Commit();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"UpdateListenMicValue error {e}");
            }
        }
    }
}
