/*
 * A Canvas subclass with an empty constructor and no members of its own, so it lays out its
 * children exactly as Canvas does.
 */
using DicomDisplayPlugin.ViewModels.DicomMeasure;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Buffer;
using DisplayPlugin.DataItemInterface.Data.GestureInfos;
using System.Windows.Controls;
using DisplayPlugin.Common.Interfaces;
using DisplayPlugin.InformationOverlay.Controls;
using DisplayPlugin.InformationOverlay.ViewModels;

namespace DicomDisplayPlugin.View.DicomDisplayer
{
    public class MeasureCanvas :Canvas
    {
        public MeasureCanvas()
        {

        }
    }
}
