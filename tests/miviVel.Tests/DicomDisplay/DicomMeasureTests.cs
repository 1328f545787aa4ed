/*
 * Tests the DICOM measurement tools: pixel-spacing calibration from exam tags or a saved
 * calibration, measurements drawn with played mouse events, unit switching, undo, standard-line
 * calibration saved per exam, and annotations with their display area. Each test instance starts a
 * DicomPluginHost and then takes the IDicomMeasureManager from AppManager. Tags serializes tag
 * triples into the extended-data bytes that SetPixelSpacingFromImageData reads. Calibrate sets 0.2
 * mm per pixel along X and 0.5 along Y. Play selects a tool and feeds it mouse downs and moves,
 * and Draw does the same for the first measure tool of a type and checks that the drawing
 * finished.
 */
using System.IO;
using System.Linq;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Results;
using DisplayPlugin.Managers.Channel;
using DisplayPlugin.Managers.Interfaces.Data;
using Xunit;

namespace miviVel.Tests.DicomDisplay
{
    public class DicomMeasureTests
    {
        /// <summary>
        /// Field initializers run in declaration order, so the host is started before the manager
        /// is fetched from AppManager.
        /// </summary>
        private readonly DicomPluginHost _host = DicomPluginHost.Start();
        private readonly IDicomMeasureManager _manager = AppManager.Instance.GetManager<IDicomMeasureManager>();

        /// <summary>The exam's extended data as the host hands it over (see VidExtendedData.FromBytes).</summary>
        private static byte[] Tags(params (string group, string element, string value)[] tags)
        {
            // The layout is an Int32 tag count, then group, element and value for each tag as
            // BinaryWriter length-prefixed strings.
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(tags.Length);
                foreach (var (group, element, value) in tags)
                {
                    writer.Write(group);
                    writer.Write(element);
                    writer.Write(value);
                }
            }
            // MemoryStream.ToArray still returns the data after the writer has closed the stream.
            return stream.ToArray();
        }

        /// <summary>Calibrates from the exam's pixel spacing tag: 0.2 mm per pixel along X, 0.5 along Y.</summary>
        private void Calibrate()
        {
            _manager.StandardLine.MearsureUnit = MearsureUnit.cm;
            // DICOM Pixel Spacing (0028,0030) lists the row spacing first, so "0.5\0.2" means 0.5
            // mm along Y and 0.2 mm along X.
            _manager.StandardLine.SetPixelSpacingFromImageData(new VidExamData { Id = "exam" }, Tags(("0028", "0030", "0.5\\0.2")));
        }

        /// <summary>Picks the tool and plays mouse downs (d) and moves (m) on it.</summary>
        private IDicomItemFeature Play(IDicomToolItem tool, string steps)
        {
            _manager.CurrentDicomToolItem = tool;
            foreach (var step in steps.Split(' '))
            {
                // A step such as "d30,40" is an action letter ('d' for down, anything else a move)
                // followed by x,y; steps are separated by single spaces.
                var xy = step.Substring(1).Split(',');
                var action = step[0] == 'd' ? MouseActionEnum.MouseDown : MouseActionEnum.MouseMove;
                _manager.MouseActionChanged(new MouseActionArgs(action, new MeasureDicomPoint(double.Parse(xy[0]), double.Parse(xy[1]))));
            }
            return tool.Feature;
        }

        private TFeature Draw<TTool, TFeature>(string steps) where TFeature : DicomMeasureFeature
        {
            // Uses the first item of type TTool among DicomMeasureItems and asserts that the
            // current tool reports Finished after the steps.
            var feature = (TFeature)Play(_manager.DicomMeasureItems.OfType<TTool>().Cast<IDicomToolItem>().First(), steps);
            Assert.Equal(MeasureDrawingStatus.Finished, _manager.CurrentDicomToolItem.Status);
            return feature;
        }

        [Fact]
        public void SpacingFallsBackToPhysicalDeltasInCentimetresAndAsksWhenUnusable()
        {
            _manager.StandardLine.SetPixelSpacingFromImageData(new VidExamData { Id = "other" },
                Tags(("0018", "602C", "0.03"), ("0018", "602E", "0.04"), ("0018", "6024", "3"), ("0018", "6026", "3")));
            // The deltas 0.03 and 0.04 come out as 0.3 and 0.4, so CurrentPixelSpacing holds
            // millimetres per pixel.
            Assert.Equal(0.3, _manager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX, 6);
            Assert.Equal(0.4, _manager.StandardLine.CurrentPixelSpacing.PhysicalDeltaY, 6);

            // A spacing of 1 mm or more is not taken: the user is asked to calibrate.
            _manager.StandardLine.SetPixelSpacingFromImageData(new VidExamData { Id = "other" }, Tags(("0028", "0030", "2\\2")));
            // Tags giving 2 mm per pixel are rejected and IsNeedSetPixelSpacing turns true.
            Assert.True(_manager.StandardLine.IsNeedSetPixelSpacing);

            // A calibration saved for the exam wins over its tags.
            _host.Stored["saved"] = new LocalDicomMeasureInfo("saved", "record", 0.1, 0.1);
            // The tags would give 0.2 along X, but the stored 0.1 for this exam id is used.
            _manager.StandardLine.SetPixelSpacingFromImageData(new VidExamData { Id = "saved" }, Tags(("0028", "0030", "0.2\\0.5")));
            Assert.Equal(0.1, _manager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX);
        }

        [Fact]
        public void DistanceAngleAreaAndPerimeterUseTheCalibration()
        {
            Calibrate();
            // The (30, 40) line is 50 pixels long; 50 × 0.2 mm is 10 mm, shown as 1 cm.
            var line = Draw<DicomStraightLineToolItem, DicomStraightLineFeature>("d0,0 m30,40 d30,40");
            Assert.Equal(1.0, line.PhysicalLength);
            // Switching the unit to mm changes the same feature's PhysicalLength to 10 without a
            // redraw.
            _manager.StandardLine.MearsureUnit = MearsureUnit.mm;
            Assert.Equal(10.0, line.PhysicalLength);
            _manager.StandardLine.MearsureUnit = MearsureUnit.cm;

            // The points (10,0), vertex (0,0) and (0,10) give a right angle, 90.
            var angle = Draw<DicomAngleLineToolItem, DicomAngleLineFeature>("d10,0 m0,0 d0,0 m0,10 d0,10");
            Assert.Equal(90.0, angle.Angle);

            // A 100 x 100 pixel square is 20 mm x 50 mm.
            var area = Draw<DicomTraceAreaToolItem, DicomTraceAreaFeature>("d0,0 m100,0 m100,100 m0,100 d0,100");
            // 20 mm × 50 mm = 1000 mm², which is 10 cm².
            Assert.Equal(10.0, area.ResultValue);
            var perimeter = Draw<DicomTraceLineToolItem, DicomTraceLineFeature>("d0,0 m100,0 m100,100 m0,100 d0,100");
            // The perimeter includes the closing edge: 2 × (2 + 5) cm = 14 cm.
            Assert.Equal(14.0, perimeter.ResultValue);
        }

        [Fact]
        public void AnAreaCarriesTheUnitOfItsValue()
        {
            Calibrate();
            _manager.StandardLine.MearsureUnit = MearsureUnit.mm;
            var area = Draw<DicomTraceAreaToolItem, DicomTraceAreaFeature>("d0,0 m100,0 m100,100 m0,100 d0,100");
            // The same square gives 1000 with "mm²" in mm and 10 with "cm²" in cm.
            Assert.Equal((1000.0, "mm²"), (area.ResultValue, area.Unit));
            _manager.StandardLine.MearsureUnit = MearsureUnit.cm;
            area = Draw<DicomTraceAreaToolItem, DicomTraceAreaFeature>("d0,0 m100,0 m100,100 m0,100 d0,100");
            Assert.Equal((10.0, "cm²"), (area.ResultValue, area.Unit));
        }

        [Fact]
        public void UndoRemovesTheLastMeasurementAndUndoAllClearsThem()
        {
            Calibrate();
            // Clears every measurement first, so the counts below start from zero.
            _manager.Undo(true);
            Draw<DicomStraightLineToolItem, DicomStraightLineFeature>("d0,0 m30,40 d30,40");
            var second = Draw<DicomStraightLineToolItem, DicomStraightLineFeature>("d0,0 m60,80 d60,80");
            Assert.Equal(2, _manager.DicomFeaturesManager.DicomMeasureItems.Count);

            // Undo removes only the latest line, the second one drawn.
            _manager.Undo();
            Assert.DoesNotContain(second, _manager.DicomFeaturesManager.DicomMeasureItems);
            Assert.Single(_manager.DicomFeaturesManager.DicomMeasureItems);

            _manager.Undo(true);
            Assert.Empty(_manager.DicomFeaturesManager.DicomMeasureItems);
            // Undo on an empty list leaves it empty without failing.
            _manager.Undo();
            Assert.Empty(_manager.DicomFeaturesManager.DicomMeasureItems);
        }

        [Fact]
        public void StandardLineCalibratesAndIsSavedForTheExam()
        {
            // The saved calibration is keyed by this exam's Id and carries its ExamRecordId, as
            // the checks below show.
            _host.Exam = new VidExamData { Id = "calibrated", ExamRecordId = "record" };
            AppManager.Instance.RegisterManager<IVidChannelManager>(new VidChannelManager(_host));
            AppManager.Instance.GetManager<IVidChannelManager>().CurrentDisplayChannel = new VidDisplayChannel(_host);
            Calibrate();

            // The area view model hands the drawn line's length to the standard line, then the dialog saves 4 cm.
            var line = (DicomStandardLineFeature)Play(new DicomStandardLineToolItem(), "d0,0 m200,0 d200,0");
            _manager.StandardLine.SetPixelLength(line.PixelLength);
            var dialog = new MeasureDicomSettingViewModel { LineValue = "4", SelectedLineUnit = "cm" };
            dialog.SaveCommand.Execute(null);

            // Both axes become 0.2, replacing the tag's 0.5 along Y, and after saving the current
            // tool is the straight-line tool.
            Assert.Equal(0.2, _manager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX);
            var saved = (LocalDicomMeasureInfo)_host.Stored["calibrated"];
            Assert.Equal(("record", 0.2, 0.2), (saved.ExamRecordId, saved.PhysicalDeltaX, saved.PhysicalDeltaY));
            Assert.IsType<DicomStraightLineToolItem>(_manager.CurrentDicomToolItem);
        }

        [Fact]
        public void AnnotationsAreDrawnErasedAndUndone()
        {
            // Clears earlier items so the list holds only what this test draws, in drawing order.
            _manager.Undo(true);
            var arrow = Play(_manager.AnnotationToollItems.OfType<AnnotationArrowToolItem>().First(), "d0,0 m10,10 d10,10");
            // A text note is placed with a single mouse down.
            var text = (AnnotationTextItemFeature)Play(_manager.AnnotationToollItems.OfType<AnnotationTextToolItem>().First(), "d5,5");
            Assert.Equal(new[] { arrow, text }, _manager.DicomFeaturesManager.DicomMeasureItems);

            // A note left empty is dropped when its editing ends.
            text.Text = " ";
            // Whitespace-only text counts as empty, so ending the edit removes the note.
            text.IsEditing = false;
            Assert.Equal(new[] { arrow }, _manager.DicomFeaturesManager.DicomMeasureItems);

            // Removing an item directly can be undone; the restored item keeps the arrow's Id.
            _manager.DicomFeaturesManager.RemoveDicomItemFeature(arrow);
            Assert.Empty(_manager.DicomFeaturesManager.DicomMeasureItems);
            _manager.Undo();
            Assert.Equal(arrow.Id, _manager.DicomFeaturesManager.DicomMeasureItems.Single().Id);
        }

        [Fact]
        public void AnAnnotationRemovedWhileItsAreaIsInactiveLosesItsShape()
        {
            _manager.Undo(true);
            var area = new AnnotationAreaViewModel { IsActive = true };
            Play(_manager.AnnotationToollItems.OfType<AnnotationArrowToolItem>().First(), "d0,0 m10,10 d10,10");
            // While the area is active, each drawn arrow gets one shape in its collection.
            Assert.Single(area.AnnotationItemCollection);

            area.IsActive = false;
            _manager.Undo(true);
            // Clearing while the area is inactive still removes the arrow's shape from the
            // collection.
            Assert.Empty(area.AnnotationItemCollection);

            // Activated again, one new arrow gets one shape.
            area.IsActive = true;
            Play(_manager.AnnotationToollItems.OfType<AnnotationArrowToolItem>().First(), "d0,0 m10,10 d10,10");
            Assert.Single(area.AnnotationItemCollection);
            area.Dispose();
        }
    }
}
