/*
 * Checks how VAidDiagnosisViewModel turns detected objects into text. A BIRADS41 lesion with a
 * JSON size record and an edge description becomes one line joined by CRLF. A Noduleadea object
 * becomes a left-tip entry. The last two calls show the panel hidden when only left-tip findings
 * come in, and an exception when the size record is not JSON.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Account;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    [Collection("AppManager")]
    public class VAidDiagnosisTests
    {
        [Fact]
        public void LesionJsonBecomesGradeSizeAndRatioLines()
        {
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            AppManager.Instance.RegisterManager<IAccountManager>(new AccountManager { HasAIDiagnosis = true });
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager("[Display]\nAIDiagnosis=Bool:true"));
            // The "Level {0}" resource is what turns the BIRADS41 label into "BI-RADS Level 4a".
            TranslateHelper.AddLanguageResource("English", "{\"Level\":\"Level {0}\"}");
            var panel = VAidDiagnosisViewModel.GetInstance();

            var lesion = new DetectedObjectInfo { Label = AILabelEnum.BIRADS41 };
            lesion.Descriptions.Add(new DetectedObjectDescription
            {
                DescriptionType = EnumDescriptionType.LesionDesc,
                Description = "{\"HorizontalLengthInPixel\":200,\"VerticalLengthInPixel\":120.4}",
            });
            lesion.Descriptions.Add(new DetectedObjectDescription { DescriptionType = EnumDescriptionType.EdgeDesc, Description = "smooth" });
            var permeation = new DetectedObjectInfo { Label = AILabelEnum.Noduleadea };

            // At 0.01 per pixel, 200 px gives 2cm and 120.4 px gives 1.204, shown as 1.2cm; the
            // edge text "smooth" comes out capitalised.
            panel.UpdateDescription(new Dictionary<int, DetectedObjectInfo> { [1] = lesion, [2] = permeation }, 0.01);

            Assert.True(panel.IsVisible);
            var line = Assert.Single(panel.AIDiagnosises);
            Assert.Equal("BI-RADS Level 4a\r\nLesionSize 2cm x 1.2cm\r\nAspectRatio <1\r\nSmooth", line.Description);
            Assert.Equal("Noduleadea", Assert.Single(panel.AIDiagnosisesLeftTip).Description);

            // Only left-tip findings keep the panel hidden; a malformed lesion record aborts the update.
            panel.UpdateDescription(new Dictionary<int, DetectedObjectInfo> { [2] = permeation }, 0.01);
            Assert.False(panel.IsVisible);
            lesion.Descriptions[0].Description = "{not json";
            Assert.ThrowsAny<Exception>(() => panel.UpdateDescription(new Dictionary<int, DetectedObjectInfo> { [1] = lesion }, 0.01));
        }
    }
}
