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
