/*
 * Checks the system setting manager that DicomPluginHost starts. It reads its defaults and writes
 * a user common setting file on first start. Saving a changed parameter writes it to that file and
 * passes the font size on to the measure manager. A fresh manager then reads the saved values
 * back. The finally block restores both changed parameters and deletes the user file, so the next
 * run starts from defaults again.
 */
using System.IO;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Xunit;

namespace miviVel.Tests.DicomDisplay
{
    public class SystemSettingTests
    {
        [Fact]
        public void UserSettingsAreWrittenAndReadBackOverTheEmbeddedDefaults()
        {
            DicomPluginHost.Start();
            // The cast to the concrete SystemSettingManager gives access to SettingFolder and
            // SaveUserCommonSetting, which the interface does not expose here.
            var settings = (SystemSettingManager)AppManager.Instance.GetManager<ISystemSettingManager>();
            var userFile = Path.Combine(settings.SettingFolder, "UserCommonSetting.conf");
            try
            {
                // Defaults come from the embedded Setting.conf; the first start writes the user file.
                Assert.True(settings.GetValue<bool>("ShowCursorLine"));
                Assert.Equal("TopLeft", settings.GetValue<string>("ShowResultLocation"));
                Assert.True(File.Exists(userFile));

                settings.GetParameter<BoolParameter>("ShowCursorLine").Value = false;
                settings.GetParameter<EnumStringParameter>("ShowResultFontSize").Value = "24";
                settings.SaveUserCommonSetting();
                Assert.Contains("ShowCursorLine=Bool:False", File.ReadAllText(userFile));
                Assert.Equal(24, AppManager.Instance.GetManager<IDicomMeasureManager>().MeasurDicomSettings.ShowResultFontSize);

                // The new manager has to run InitializeSetting before it is read; ShapeCursorSize
                // was never changed, so it still gives its default.
                var reloaded = DicomPluginHost.NewSettingManager();
                reloaded.InitializeSetting();
                Assert.False(reloaded.GetValue<bool>("ShowCursorLine"));
                Assert.Equal("24", reloaded.GetValue<string>("ShowResultFontSize"));
                Assert.Equal("10x10", reloaded.GetValue<string>("ShapeCursorSize"));
            }
            finally
            {
                settings.GetParameter<BoolParameter>("ShowCursorLine").Value = true;
                settings.GetParameter<EnumStringParameter>("ShowResultFontSize").Value = "18";
                File.Delete(userFile);
            }
        }
    }
}
