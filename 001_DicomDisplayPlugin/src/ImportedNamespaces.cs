// Namespaces the plug-in's files import but that hold none of the types they use: declared here
// so the imports resolve.

namespace DicomDisplayPlugin.Common.Delegates
{
}

namespace DicomDisplayPlugin.Common.Utilities.UnitConvert
{
}

namespace DicomDisplayPlugin.Controller.CineLoop
{
}

namespace DicomDisplayPlugin.Controller.MouseInteraction.Strategies
{
}

namespace DicomDisplayPlugin.Manager.ImplManagers
{
}

namespace DicomDisplayPlugin.Managers.DicomMeasure.RenderSurface
{
}

namespace DicomDisplayPlugin.Managers.Interfaces
{
}

namespace DicomDisplayPlugin.Resources
{
}

namespace DicomDisplayPlugin.View.ViewControls
{
}

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Buffer
{
}

namespace DisplayPlugin.Plugin.Extensions
{
}

namespace Alsaren.IUS.Common.Setting.ConfigModel.Interface
{
}

namespace DisplayPlugin.Common.ImageStorager
{
}

namespace DisplayPlugin.Common.Interfaces
{
}

namespace DisplayPlugin.Common.ViewModels
{
}

namespace DisplayPlugin.DataItemInterface.Data.GestureInfos
{
}

namespace DisplayPlugin.InformationOverlay.Controls
{
}

namespace DisplayPlugin.InformationOverlay.ViewModels
{
}

namespace DisplayPlugin.Layout
{
}

namespace DisplayPlugin.Manager
{
}

namespace DisplayPlugin.ViewModels
{
}

namespace Alsaren.IUS.Common.Config
{
}

namespace Alsaren.IUS.Common.Discs
{
}

namespace Alsaren.IUS.Common.Firebase
{
}

namespace Alsaren.IUS.Common.Observer
{
}

namespace Alsaren.IUS.Common.UI
{
}

namespace Alsaren.miviVel.Common.Client.Plugins.DisplayPlugin.ViewModel
{
}

namespace Alsaren.miviVel.Displayers.Common
{
}
