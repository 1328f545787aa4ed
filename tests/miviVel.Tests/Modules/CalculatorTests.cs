using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;
using Xunit;

namespace miviVel.Tests.Modules
{
    /// <summary>
    /// One item of each measurement family, drawn with clicks on the running measure service: the
    /// calculator its base type binds gives each output's value and unit.
    /// </summary>
    public class CalculatorTests : IClassFixture<ScannerFixture>
    {
        private readonly ScannerFixture _scanner;

        public CalculatorTests(ScannerFixture scanner)
        {
            _scanner = scanner;
        }

        private static void AssertValue(IMeasuredFeature feature, string output, double value, Unit unit)
        {
            var result = (FloatValue)feature.Values[output];
            Assert.Equal(value, result.Value, 2);
            Assert.Equal(unit, result.Unit);
        }

        [Fact]
        public void DistanceIsTheLineLength()
        {
            AssertValue(_scanner.Measure("Distance", null, Unit.cm, Unit.cm, 0, 0, 3, 4), "Distance", 5, Unit.cm);
        }

        [Fact]
        public void AreaAndPerimeterOfTheEllipseOnTwoAxes()
        {
            // Axes 4 and 2 cm: area pi/4 * 4 * 2, perimeter (Ramanujan) pi * (9 - sqrt(35)).
            var feature = _scanner.Measure("Area", "LW", Unit.cm, Unit.cm, 0, 0, 4, 0, 0, 0, 0, 2);
            AssertValue(feature, "Area", 6.28, Unit.Centimeter2);
            AssertValue(feature, "Perimeter", 9.69, Unit.cm);
        }

        [Fact]
        public void VolumeOfThreeDistances()
        {
            // pi/6 * 4 * 3 * 2 cm.
            AssertValue(_scanner.Measure("Prostate", null, Unit.cm, Unit.cm, 0, 0, 4, 0, 0, 0, 0, 3, 0, 0, 2, 0), "Volume", 12.57, Unit.mL);
        }

        [Fact]
        public void EllipsoidVolumeOnAnUncalibratedImageIsInPixels()
        {
            // Axes 4 and 2 pixels: pi/6 * 4 * 2 * 2. The feature is set, not drawn: Mono's default
            // Matrix is not the identity, so dragging the Y axis cannot run here.
            var top = (TopItem)_scanner.Program.Measure.WorkingApplication.Modes.SelectMany(m => m.AvailableFolders)
                .SelectMany(f => f.AvailableItems).First(i => i.Name == "Volume");
            var ellipse = (Ellipse)((IMultiMethodItem)top.AssociatedItem).AvailableMethods["Ellipse"];
            ellipse.GeoFeature = new EllipseFeature(new Point(0, 0), new Point(4, 0), new Point(2, 1), new Point(2, -1), ellipse, Unit.Pixel, Unit.Pixel);
            ellipse.Calculator.Calculate();
            AssertValue(ellipse.GeoFeature, "Volume", 8.38, Unit.CubicPixel);
        }

        [Fact]
        public void EjectionFractionByTeichholzIsAPercentage()
        {
            // LVIDd 5 cm -> EDV 118.24 ml, LVIDs 3 cm -> ESV 35 ml.
            var feature = _scanner.Measure("EF", "EfTeich", Unit.cm, Unit.cm, 0, 0, 0, 5, 1, 0, 1, 3);
            AssertValue(feature, "EF", 70.4, Unit.Percentage);
        }

        [Fact]
        public void DopplerDecelerationGivesMitralAreaByPressureHalfTime()
        {
            // 100 cm/s falling to 0 in 0.2 s: PHT = 0.29 * 0.2 s, MVA = 22 / (PHT * 100).
            var feature = _scanner.Measure("MV Dec Time", null, Unit.Second, Unit.CentimeterPerSecond, 0, 100, 0.2, 0);
            AssertValue(feature, "Acceleration", -500, Unit.CentimeterPerSecondPower2);
            AssertValue(feature, "MVA", 3.79, Unit.SquareCentimeter);
        }

        [Fact]
        public void HeadCircumferenceFromBpdAndOfd()
        {
            // HC = 2.325 * sqrt(6^2 + 8^2).
            AssertValue(_scanner.Measure("HC", "BpdOfd", Unit.cm, Unit.cm, 0, 0, 6, 0, 0, 0, 0, 8), "Perimeter", 23.25, Unit.cm);
        }
    }
}
