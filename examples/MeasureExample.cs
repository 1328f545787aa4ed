using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using ScannerHost;

namespace miviVel.Examples
{
    /// <summary>
    /// measure [BPD cm] [FL cm] [AC cm] [HC cm]: starts the measurement modules over the stand-in
    /// scanner, lists the measure applications and their items, and for an OB exam gives GA/EDD
    /// from the BPD and FL, the EFW by the preferred method and its growth percentile, saves the
    /// results to XML and reads them back, then imports a user OB table from CSV.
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

            var obData = program.Measure.ObstetricDataProvider;
            var examDate = new DateTime(2026, 12, 13);
            var bpd = Value("BPD", input[0], Unit.cm);
            var fl = Value("FL", input[1], Unit.cm);
            foreach (var measured in new[] { bpd, fl })
            {
                var index = new FetalGrowthIndex(OBTableCategory.GA, measured, measured.Name, "Hadlock", "Hadlock", examDate, null);
                measured.FetalGrowthIndex = index;
                Console.WriteLine("{0} {1} cm: GA {2:0.0} weeks ({3}), EDD {4:yyyy-MM-dd}", measured.Name, measured.Value,
                    index.GrowthAge.Days / 7.0, index.GrowthAge.Status, index.EstimateDueDate);
            }

            var efw = obData.EFW;
            var group = efw.MethodGroup;
            var method = group.CandidateMethods.FirstOrDefault(m => group.GetDependentItems(m).All(d => new[] { "BPD", "FL", "AC", "HC" }.Contains(d))) ?? group.WorkingMethod;
            var weight = group.EstimateFetalWeight(method, new[] { bpd, fl, Value("AC", input[2], Unit.cm), Value("HC", input[3], Unit.cm) });
            var gaDays = (int)Math.Round(bpd.FetalGrowthIndex.GrowthAge.Days);
            var growth = new GrowthPercentile(OBTableCategory.EFW, "Hadlock", weight, "EFW");
            growth.Update(gaDays);
            Console.WriteLine("EFW ({0}, {1}): {2:0} {3}, growth percentile {4:0.#} ({5}) at {6} days",
                group.AuthorName, method, weight.Value, weight.Unit.GetDescription(), growth.Percentage * 100, growth.Status, gaDays);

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
            foreach (XmlElement element in loaded.DocumentElement.ChildNodes)
            {
                var value = (FloatValue)SerializeHelper.DeSerialize(null, element);
                Console.WriteLine("read back {0} = {1} {2}", value.Name, value.Value, value.Unit.GetDescription());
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

        private static FloatValue Value(string name, float value, Unit unit)
        {
            return new FloatValue(name) { Value = value, Unit = unit, Description = name };
        }
    }
}
