using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using ScannerHost;

namespace miviVel.Examples
{
    /// <summary>
    /// measure [BPD cm] [FL cm] [AC cm] [HC cm]: starts the measurement modules over the stand-in
    /// scanner, lists the measure applications and their items, draws a Distance and an OB exam
    /// through the render layer (GA/EDD of the BPD and FL, the fetus's EFW and its growth
    /// percentile), saves BPD and FL to XML and reads them back, then imports a user OB table from CSV.
    /// </summary>
    internal static class MeasureExample
    {
        public static int Run(string[] args)
        {
            float[] input = { 8.0f, 6.0f, 28.0f, 29.0f };
            for (var i = 0; i < Math.Min(args.Length, input.Length); i++)
            {
                input[i] = float.Parse(args[i], CultureInfo.InvariantCulture);
            }
            var userDir = Path.Combine(Path.GetTempPath(), "measure-example-" + Guid.NewGuid().ToString("N"));
            var program = new ScannerProgram(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin"), userDir, new[]
            {
                new ApplicationCategory("OB", new[] { new ApplicationInfo("OB", "OB", "OB") }),
                new ApplicationCategory("Cardiac", new[] { new ApplicationInfo("Cardiac", "Cardiac", "Cardiac") }),
            });
            Console.WriteLine("services started: measure, sequence, comment");

            // The scanner loads the measure application of the probe's scan application: each one
            // is listed by switching the probe to it.
            foreach (var id in new[] { "Cardiac", "OB" })
            {
                program.ProbeManager.SelectApplication(id);
                var app = program.Measure.WorkingApplication;
                var folder = app.Tisse?.DefaultFolder;
                var items = folder == null ? new string[0] : folder.WorkingItems.Select(i => i.Name).ToArray();
                Console.WriteLine("application {0} ({1}): {2} items in {3}: {4}", app.Id, app.Category, items.Length,
                    folder?.Name, string.Join(", ", items));
            }

            // The exam is measured as the scanner's UI does it: measuring starts, an item is picked,
            // and the pointer's moves and clicks on the image reach it through the render layer.
            program.Measure.IsMeasureRunning = true;
            var distance = Draw(program, "Distance", null, 1, 1, 4, 5);
            Console.WriteLine("Distance drawn from (1, 1) to (4, 5) cm: {0}", Show(distance.Values["Distance"]));
            var bpd = (FloatValue)Draw(program, "BPD", null, 0, 0, 0, input[0]).Values["Distance"];
            var fl = (FloatValue)Draw(program, "FL", null, 0, 0, input[1], 0).Values["Distance"];
            var names = new[] { "BPD", "FL" };
            foreach (var measured in new[] { bpd, fl })
            {
                var index = measured.FetalGrowthIndex;
                Console.WriteLine("{0} drawn: {1}, GA {2:0.0} weeks ({3}), EDD {4:yyyy-MM-dd}", names[measured == bpd ? 0 : 1], Show(measured),
                    index.GrowthAge.Days / 7.0, index.GrowthAge.Status, index.EstimateDueDate);
            }
            // AC and HC by their two-diameter methods: AC is the perimeter of the ellipse of APAD and
            // TAD, drawn as two equal diameters; HC is 2.325 sqrt(BPD^2 + OFD^2), its BPD taken from
            // the BPD drawn above, so only its OFD is drawn.
            var acDiameter = input[2] / Math.PI;
            var ofd = Math.Sqrt(Math.Pow(input[3] / 2.325, 2) - Math.Pow(input[0], 2));
            var ac = Draw(program, "AC", "LW", 0, 0, 0, acDiameter, 0, 0, acDiameter, 0);
            var hc = Draw(program, "HC", "BpdOfd", 0, 0, ofd, 0);
            Console.WriteLine("AC drawn (APAD, TAD): {0}; HC drawn (BPD, OFD): {1}", Show(ac.Values["Perimeter"]), Show(hc.Values["Perimeter"]));

            // The fetus's averages and EFW, as the results keep them.
            var fetus = program.Measure.GetScanNode().First(f => f.FetusIndex == program.Measure.ObstetricDataProvider.SelectedFetusIndex).AvgUsOBInfo;
            var growth = new GrowthPercentile(OBTableCategory.EFW, "Hadlock", fetus.EFW, "EFW");
            growth.Update(fetus.GAInDays);
            Console.WriteLine("fetus EFW ({0}): {1}, growth percentile {2:0.#} ({3}) at {4:0} days", fetus.EFWMethod.Name, Show(fetus.EFW),
                growth.Percentage * 100, growth.Status, fetus.GAInDays);

            var document = new XmlDocument();
            var root = document.CreateElement("Results");
            document.AppendChild(root);
            foreach (var value in new[] { bpd, fl })
            {
                root.AppendChild(SerializeHelper.Serialize(value, document));
            }
            var file = Path.Combine(userDir, "results.xml");
            document.Save(file);
            var loaded = new XmlDocument();
            loaded.Load(file);
            for (var i = 0; i < names.Length; i++)
            {
                var value = (FloatValue)SerializeHelper.DeSerialize(null, (XmlElement)loaded.DocumentElement.ChildNodes[i]);
                Console.WriteLine("read back {0} = {1} {2}", names[i], value.Value, value.Unit.GetDescription());
            }

            var csv = Path.Combine(userDir, "hct.csv");
            File.WriteAllLines(csv, new[]
            {
                "User table",
                "GA,HCT,Example,10%~90%,Percentage,WEEK,WEEK",
                "Index,HCT,Min,Mean,Max,SD",
                "1,30,18,20,22,1",
                "2,34,22,24,26,1",
                "3,38,26,28,30,1",
            });
            string error;
            var parser = new CsvFileParser();
            var imported = parser.ParserFile(csv, out error);
            Console.WriteLine("CSV import: {0} {1}", imported ? "saved" : "rejected", imported ? string.Join(";", parser.GetParserSucceedFiles()) : error);
            return 0;
        }

        /// <summary>
        /// Picks the OB item <paramref name="item"/> (by <paramref name="method"/> when given) and
        /// clicks at each point (x, y pairs, cm) of the live image's B-mode area through the
        /// stand-in render layer, moving the pointer there first; gives the item's feature.
        /// </summary>
        private static IMeasuredFeature Draw(ScannerProgram program, string item, string method, params double[] points)
        {
            var folder = program.Measure.WorkingApplication.CurrentMode.CurrentFolder;
            var top = folder.WorkingItems.First(i => i.Name == item);
            if (method != null)
            {
                var methods = (IMultiMethodItem)top.AssociatedItem;
                methods.WorkingMethod = methods.AvailableMethods[method];
            }
            folder.CurrentItem = top;
            var area = program.ProbeManager.ScanImage.LiveVisual.PrimaryTissueArea;
            for (var i = 0; i < points.Length; i += 2)
            {
                var point = new Point(points[i], points[i + 1]);
                foreach (var action in new[] { PointAction.MouseMove, PointAction.LeftButtonDown, PointAction.LeftButtonUp })
                {
                    program.Render.Point(new PointInfo(area, action, point, point, Rect.Empty, Unit.cm, Unit.cm));
                }
            }
            return top.Feature;
        }

        private static string Show(ValueBase value)
        {
            var number = (FloatValue)value;
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1}", number.Value, number.Unit.GetDescription());
        }
    }
}
