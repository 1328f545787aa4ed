/*
 * Runs the register program's entry point in-process with command-line arguments and captures what
 * it prints, then checks the registry values and URL-protocol keys each command leaves under
 * LocalMachine and ClassesRoot. Errors are asserted through the printed text, because the program
 * reports them on the console rather than throwing them to the caller.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace miviVel.Tests.WindowsRegister
{
    public class RegisterProgramTests
    {
        private static string Run(params string[] args)
        {
            var console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // The entry point is invoked through reflection, with the arguments passed as its
                // single string array.
                typeof(miviVel.Windows.Register.Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // The original console is restored even if the entry point throws, so later tests
                // still print normally.
                Console.SetOut(console);
            }

            return writer.ToString();
        }

        [Fact]
        public void LrSetsAndLurDeletesAMachineValue()
        {
            Run("lr", @"SOFTWARE\RegisterTest", "Name", "Value");
            Assert.Equal("Value", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RegisterTest").GetValue("Name"));

            Run("lur", @"SOFTWARE\RegisterTest", "Name");
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RegisterTest").GetValue("Name"));

            // Deleting a value that is gone reports the error and carries on.
            Assert.Contains("Unregister ex:", Run("lur", @"SOFTWARE\RegisterTest", "Name"));
        }

        [Fact]
        public void CrRegistersUrlProtocol()
        {
            // The executable path contains a space, which shows how the command line quotes it.
            Run("cr", "unused", "testproto", @"C:\a b\x.exe");
            var key = Registry.ClassesRoot.OpenSubKey("testproto");
            Assert.Equal(@"C:\a b\x.exe", key.GetValue(""));
            // The icon value is the executable path followed by ",1".
            Assert.Equal(@"C:\a b\x.exe,1", key.OpenSubKey("DefaultIcon").GetValue(""));
            // The open command quotes the path and passes "%1" quoted as well.
            Assert.Equal("\"C:\\a b\\x.exe\" \"%1\"", key.OpenSubKey(@"shell\open\command").GetValue(""));
            // The presence of the "URL Protocol" value is what is checked here, not its content.
            Assert.NotNull(key.GetValue("URL Protocol"));
        }

        [Fact]
        public void LcrSetsValueAndProtocolFromSixthArgument()
        {
            // The fourth argument is both the stored value and the executable for the protocol,
            // and the sixth names the protocol.
            Run("lcr", @"SOFTWARE\RegisterLcr", "Path", @"C:\app.exe", "x", "lcrproto");
            Assert.Equal(@"C:\app.exe", Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RegisterLcr").GetValue("Path"));
            Assert.Equal("\"C:\\app.exe\" \"%1\"", Registry.ClassesRoot.OpenSubKey(@"lcrproto\shell\open\command").GetValue(""));
        }

        [Fact]
        public void RvUpdatesDisplayVersionOnlyWhenTheKeyExists()
        {
            const string path = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\FENRITOR";
            // Before the uninstall key exists, rv prints its exception text and changes nothing.
            Assert.Contains("RegisterVersion ex:", Run("rv", "2.0.1", "x"));

            Registry.LocalMachine.CreateSubKey(path).SetValue("DisplayVersion", "1.0.0");
            Run("rv", "2.0.1", "x");
            Assert.Equal("2.0.1", Registry.LocalMachine.OpenSubKey(path).GetValue("DisplayVersion"));
        }

        [Fact]
        public void TooFewArgumentsAndSetAudioPrintTheirErrors()
        {
            // With its arguments missing, lr prints an IndexOutOfRangeException instead of
            // throwing.
            Assert.Contains("IndexOutOfRangeException", Run("lr"));
            // The working directory is saved and restored because setaudio may change it.
            var directory = Environment.CurrentDirectory;
            var output = Run("setaudio", "mic-id", "1");
            Environment.CurrentDirectory = directory;
            // Either message is accepted, depending on whether the machine has the named device.
            Assert.True(output.Contains("UpdateListenMicValue error") || output.Contains("is not existed"), output);
        }
    }
}
