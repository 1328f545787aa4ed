/*
 * Tests the measure module's services, which run in one ScannerProgram per test class. The program
 * is built from the bin folder beside the test assembly and a fresh temporary user folder, with a
 * single OB application. ScannerFixture measures in two ways: Measure hands clicks straight to an
 * item, while Draw sends them through the render layer as the UI does. Tests share the fixture's
 * program, so its worksheet and working folders carry over from one test to the next. Tests that
 * swap static state, such as the settings file, restore it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Config;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.SequenceModule;
using ScannerHost;
using Xunit;

namespace miviVel.Tests.Modules
{
    /// <summary>
    /// Starts 003's services once over the stand-in scanner with the shipped configuration and
    /// OB tables (the output folder's etc\, beside a program folder bin\).
    /// </summary>
    public class ScannerFixture
    {
        public ScannerFixture()
        {
            // A new GUID-named folder under the temp path keeps CSV tables and settings files from
            // earlier runs out of this fixture's user data.
            UserDir = Path.Combine(Path.GetTempPath(), "measure-tests-" + Guid.NewGuid().ToString("N"));
            // OB is the only category given, and it holds a single OB application, which the
            // configuration test relies on through Applications.Single.
            Program = new ScannerProgram(Path.Combine(Path.GetDirectoryName(typeof(ScannerFixture).Assembly.Location), "bin"), UserDir, new[]
            {
                new ApplicationCategory("OB", new[] { new ApplicationInfo("OB", "OB", "OB") }),
            });
        }

        public string UserDir { get; }

        public ScannerProgram Program { get; }

        /// <summary>
        /// Measures the OB application's item <paramref name="name"/> (by <paramref name="method"/>
        /// when it has several) as the measure service does: the item is reset, then each point
        /// (x, y pairs) reaches it as a click.
        /// </summary>
        public IMeasuredFeature Measure(string name, string method, Unit xUnit, Unit yUnit, params double[] points)
        {
            // Searches every mode's folders, not just the current one, and takes the first item
            // with the name; First throws when no item has it.
            var top = (TopItem)Program.Measure.WorkingApplication.Modes.SelectMany(m => m.AvailableFolders)
                .SelectMany(f => f.AvailableItems).First(i => i.Name == name);
            // methods is null when the item does not implement IMultiMethodItem. It is used only
            // when a method name is given, and then it throws.
            var methods = top.AssociatedItem as IMultiMethodItem;
            if (method != null)
            {
                methods.WorkingMethod = methods.AvailableMethods[method];
            }
            // Resetting matters because the fixture is shared: an item measured in an earlier test
            // would otherwise still hold that test's points.
            top.Initialize(null);
            // Points are flat x, y pairs, and an odd-length array throws at its last x. Each click
            // uses the point as both positions, an empty rectangle and the caller's units, for
            // example Unit.sec on x for a time measurement.
            for (var i = 0; i < points.Length; i += 2)
            {
                var point = new Point(points[i], points[i + 1]);
                // Every click must be accepted; a false return from Execute fails the test at that
                // point.
                Assert.True(top.Execute(new PointInfo(null, PointAction.New, point, point, System.Windows.Rect.Empty, xUnit, yUnit)));
            }
            // The feature is read through the TopItem cast to IMeasureItem once the last click is
            // in.
            return ((IMeasureItem)top).Feature;
        }

        /// <summary>
        /// Measures <paramref name="name"/> (by <paramref name="method"/> when given) as the scanner's
        /// UI does: measuring runs, the item is picked, and at each point (x, y pairs, cm) of the
        /// live image's area the pointer moves, presses and releases through the render layer.
        /// </summary>
        public IMeasuredFeature Draw(string name, string method, params double[] points)
        {
            // Measuring is switched on first. Draw uses only the current mode's current folder and
            // its working items, whereas Measure searches all folders.
            Program.Measure.IsMeasureRunning = true;
            var folder = Program.Measure.WorkingApplication.CurrentMode.CurrentFolder;
            var top = folder.WorkingItems.First(i => i.Name == name);
            if (method != null)
            {
                var methods = (IMultiMethodItem)top.AssociatedItem;
                methods.WorkingMethod = methods.AvailableMethods[method];
            }
            folder.CurrentItem = top;
            // Every click carries the live image's primary tissue area and cm on both axes, so
            // Draw's points are in cm.
            var area = Program.ProbeManager.ScanImage.LiveVisual.PrimaryTissueArea;
            for (var i = 0; i < points.Length; i += 2)
            {
                var point = new Point(points[i], points[i + 1]);
                // Each point gets a move, a press and a release in that order, as a real pointer
                // click would produce.
                foreach (var action in new[] { PointAction.MouseMove, PointAction.LeftButtonDown, PointAction.LeftButtonUp })
                {
                    Program.Render.Point(new PointInfo(area, action, point, point, System.Windows.Rect.Empty, Unit.cm, Unit.cm));
                }
            }
            return top.Feature;
        }
    }

    public class MeasureServicesTests : IClassFixture<ScannerFixture>
    {
        private readonly ScannerFixture _scanner;

        public MeasureServicesTests(ScannerFixture scanner)
        {
            _scanner = scanner;
        }

        /// <summary>
        /// Builds a cm value whose name and description both equal name, used as input for the EFW
        /// estimate and for serialization below.
        /// </summary>
        private static FloatValue Cm(string name, float value) => new FloatValue(name) { Value = value, Unit = Unit.cm, Description = name };

        [Fact]
        public void ConfigurationLoadsTheApplicationItemsAndKeepsLicensedTypesOff()
        {
            // Single holds because the fixture creates exactly one application.
            var app = _scanner.Program.Measure.Applications.Single();
            var items = app.Tisse.DefaultFolder.WorkingItems.Select(i => i.Name).ToList();
            // The OB application's folder lists the items of the shipped OB\Items.xml first.
            Assert.Equal(new[] { "BPD", "HC", "AC", "FL" }, items.Take(4));
            // Auto IMT is licensed and no shipped setting enables it.
            Assert.Null(MeasureTypes.TryParseBaseType("AutoIMT"));
            // Passing true lets the licensed type parse, so the null above comes from licensing
            // and not from an unknown name.
            Assert.NotNull(MeasureTypes.TryParseBaseType("AutoIMT", true));
        }

        [Fact]
        public void GestationalAgeFromBpdInterpolatesTheHadlockTable()
        {
            // The BPD line's GAEDD processor looks the item's table (Hadlock) up in the OB data:
            // rows 8.0 cm -> 32.1 wk and 9.0 cm -> 36.5 wk; 8.5 cm lies halfway: 34.3 wk.
            var feature = _scanner.Measure("BPD", null, Unit.cm, Unit.cm, 0, 0, 0, 8.5);
            var bpd = (FloatValue)feature.Values["Distance"];
            var ga = (FloatValue)feature.Values["GA"];
            Assert.Equal(8.5f, bpd.Value);
            // GA is in days: 34.3 weeks times 7 is 240.1, compared to 0 decimals.
            Assert.Equal(34.3 * 7, ga.Value, 0);
            Assert.Equal(Unit.GestationalAge_Days, ga.Unit);
            var examDate = _scanner.Program.Measure.GetScanNode().ExamDate;
            // The due date is the exam date plus 280 days less the growth age, which is a 40-week
            // term. A growth age of about 240 days leaves about 40 days.
            Assert.Equal(examDate.AddDays(280 - bpd.FetalGrowthIndex.GrowthAge.Days).Date, bpd.FetalGrowthIndex.EstimateDueDate.Value.Date);
            // 12 cm lies beyond the table's rows, so no age is found and GA is NaN rather than an
            // extrapolated value.
            var outside = _scanner.Measure("BPD", null, Unit.cm, Unit.cm, 0, 0, 0, 12);
            Assert.True(float.IsNaN(((FloatValue)outside.Values["GA"]).Value));
        }

        [Fact]
        public void EfwByHadlockAndItsGrowthPercentile()
        {
            var group = _scanner.Program.Measure.ObstetricDataProvider.EFW.MethodGroup;
            Assert.Equal("Hadlock", group.AuthorName);
            var method = group.CandidateMethods.Single(m => m.Id == "EfwByHadlock1");
            // Hadlock (AC, HC): log10 EFW = 1.182 + 0.0273 HC + 0.07057 AC - 0.00063 AC^2 - 0.0002184 HC AC.
            var weight = group.EstimateFetalWeight(method, new[] { Cm("AC", 28), Cm("HC", 29) });
            // With AC 28 cm and HC 29 cm, log10 EFW comes to about 3.2784, which gives about
            // 1898.45 g.
            Assert.Equal(1898.45, weight.Value, 1);
            // At 32 weeks the table's 10th percentile is 1635 g (mean 1953 g, SD 12.7% of it).
            var percentile = new GrowthPercentile(OBTableCategory.EFW, "Hadlock", new FloatValue("EFW") { Value = 1635, Unit = Unit.g }, "EFW");
            percentile.Update(32 * 7);
            // 1635 g is 1953 g less about 1.28 SD (SD is 248 g, and 318 / 248 ≈ 1.28), which is
            // the normal 10th percentile. Percentage is a fraction, 0.1, not 10.
            Assert.Equal(0.1, percentile.Percentage, 2);
            // The same age again keeps the result.
            percentile.Update(32 * 7);
            Assert.Equal(0.1, percentile.Percentage, 2);
        }

        [Fact]
        public void DistanceDrawnThroughTheRenderLayerGivesItsLength()
        {
            // Points (1,1) and (4,5) differ by 3 and 4 cm, so the drawn length is 5 cm.
            var distance = _scanner.Draw("Distance", null, 1, 1, 4, 5);
            Assert.Equal(5, ((FloatValue)distance.Values["Distance"]).Value, 3);
            // Two clicks complete a distance, so the item that created the feature ends in the
            // Finished state.
            Assert.Equal(ItemStates.Finished, distance.Creator.State);
        }

        [Fact]
        public void DeletingTheLastEntryTakesTheMeasurementOffTheWorksheet()
        {
            var distance = _scanner.Draw("Distance", null, 1, 1, 4, 5);
            // Walks the scan node's fetuses, then each fetus's folders, and looks for the drawn
            // feature by reference.
            Func<bool> inWorksheet = () => _scanner.Program.Measure.GetScanNode().SelectMany(fetus => fetus).SelectMany(folder => folder).Contains(distance);
            Assert.True(inWorksheet());
            // Removes the latest entry, which here is the distance just drawn.
            ServiceManager.Instance.GetService<ISequenceManager>().DelelteLastEntry();
            Assert.False(inWorksheet());
        }

        [Fact]
        public void RightVentriclePreEjectionPeriodIsATimeSpan()
        {
            // RVPEP is measured like LVPEP: the time between the two points, not their distance.
            var rvpep = _scanner.Measure("RVPEP", null, Unit.sec, Unit.cm, 0.1, 1, 0.4, 3);
            // x is in seconds and y in cm, so the result is 0.4 - 0.1 = 0.3 s; the y change from 1
            // to 3 does not enter the value.
            Assert.Equal(0.3, ((FloatValue)rvpep.Values["Timespan"]).Value, 3);
        }

        [Fact]
        public void WorkingItemsAddedToAnEmptyFolderMoveInTheStoredOrder()
        {
            // A new user-defined folder with no working items, given only the BPD and HC metas of
            // the default folder.
            var folder = new MeasureFolder("Empty", null, DefinitionPriorityEnum.UserDefined);
            folder.AvailableItemMetas.AddRange(_scanner.Program.Measure.WorkingApplication.Tisse.DefaultFolder.AvailableItemMetas
                .Where(m => m.Name == "BPD" || m.Name == "HC"));
            var config = new ConfigFolder(folder);
            config.AddWorkingItem("BPD");
            config.AddWorkingItem("HC");
            // Moving index 1 to 0 puts HC ahead of BPD. The working-items parameter then holds the
            // names joined by semicolons in that order.
            config.MoveItem(1, 0);
            Assert.Equal("HC;BPD", folder.WorkingItemsParam.Value);
        }

        [Fact]
        public void EfwPercentileAtNearbyAgesMovesNoMoreThanTheTablesWeeklyStep()
        {
            // Each call builds a new GrowthPercentile, so nothing is kept from one age to the
            // next.
            Func<float, float, float> percentile = (grams, days) =>
            {
                var growth = new GrowthPercentile(OBTableCategory.EFW, "Hadlock", new FloatValue("EFW") { Value = grams, Unit = Unit.g }, "EFW");
                growth.Update(days);
                return growth.Percentage;
            };
            // The weekly step: a fetus on the table's mean at 30 weeks (1559 g) seen against the
            // row a week later. 1422 g a week apart, at 30 and 31 weeks, moves less than that.
            var weeklyStep = 0.5f - percentile(1559, 217);
            Assert.InRange(weeklyStep, 0.2f, 0.4f);
            // 210 and 217 days are 30 and 31 weeks. The same weight seen at those two ages must
            // move less than one week's step.
            Assert.InRange(Math.Abs(percentile(1422, 210) - percentile(1422, 217)), 0, weeklyStep);
            // 205 days is 29 weeks and 2 days, and the test expects 1379 g to sit on the median
            // there.
            Assert.Equal(0.5, percentile(1379, 205), 2);
        }

        [Fact]
        public void FetusEfwFollowsItsMeasurementsByTheMethodsHadlockFormula()
        {
            // All draws are in cm: BPD 8, FL 6, AC as an ellipse with two 8.5 cm diameters, and HC
            // by BpdOfd from a 10 cm OFD.
            _scanner.Draw("BPD", null, 0, 0, 0, 8);
            _scanner.Draw("FL", null, 0, 0, 6, 0);
            _scanner.Draw("AC", "LW", 0, 0, 0, 8.5, 0, 0, 8.5, 0);
            _scanner.Draw("HC", "BpdOfd", 0, 0, 10, 0);
            var measure = _scanner.Program.Measure;
            // Reads the averaged ultrasound values of the fetus the OB data provider has selected.
            var fetus = measure.GetScanNode().First(f => f.FetusIndex == measure.ObstetricDataProvider.SelectedFetusIndex).AvgUsOBInfo;
            var averages = new[] { "BPD", "HC", "AC", "FL" }.Select(name =>
            {
                FloatValue value;
                Assert.True(fetus.TryGetAvgUsValue(name, out value));
                return value;
            }).ToArray();
            FloatValue bpd = averages[0], hc = averages[1], ac = averages[2], fl = averages[3];
            // AC: an ellipse of diameters 8.5 and 8.5; HC = 2.325 sqrt(8^2 + 10^2), with the BPD drawn before.
            Assert.Equal(Math.PI * 8.5, ac.Value, 2);
            // sqrt(164) ≈ 12.806, so HC is about 29.77 cm.
            Assert.Equal(2.325 * Math.Sqrt(164), hc.Value, 2);
            Assert.Equal("EfwByHadlock5", fetus.EFWMethod.Name);
            Assert.Equal(Unit.g, fetus.EFW.Unit);
            // With AC, FL, HC and BPD all averaged, the fetus uses the method named EfwByHadlock5.
            // Its EFW must equal Hadlock5 of those averages to one decimal.
            Assert.Equal(EFWFormulas.Hadlock5(ac.Value, fl.Value, hc.Value, bpd.Value), fetus.EFW.Value, 1);
            // A fetus with nothing measured yet holds its EFW in grams too.
            Assert.Equal(Unit.g, new FetusNode(1, measure.GetScanNode()).AvgUsOBInfo.EFW.Unit);
        }

        [Fact]
        public void BiophysicalProfileScoresByTheShippedManningMethod()
        {
            // Manning: five variables of 2 or 0 points; 8 is normal; a variable left unscored gives no result.
            var method = _scanner.Program.Measure.ObstetricDataProvider.BPSMethods["Manning"];
            // Every parameter starts at its 2-point answer, and the first is then set to 0, which
            // gives 4 × 2 = 8.
            var points = method.Parameters.Select(p => p.Points.First(x => x.Point == 2)).ToList();
            points[0] = method.Parameters[0].Points.First(x => x.Point == 0);
            var result = (FetalBPSResult)method.FindResult(points);
            Assert.Equal(8, result.Point);
            Assert.Equal("Normal", result.Description);
            // With the fifth answer removed, only four remain, and FindResult returns null.
            points.RemoveAt(4);
            Assert.Null(method.FindResult(points));
        }

        [Fact]
        public void ResultsSurviveSavingAndLoading()
        {
            var bpd = Cm("BPD", 8.5f);
            // A GA growth index on the value gives the serialized form a growth age to compare
            // after loading.
            bpd.FetalGrowthIndex = new FetalGrowthIndex(OBTableCategory.GA, bpd, "BPD", "Hadlock", "Hadlock", new DateTime(2026, 1, 1), null);
            var document = new XmlDocument();
            // The value is serialized into the document root and then turned into OuterXml text,
            // so the load below parses the written XML instead of reusing objects.
            document.AppendChild(SerializeHelper.Serialize(bpd, document));
            var text = document.OuterXml;

            var loaded = new XmlDocument();
            loaded.LoadXml(text);
            var back = (FloatValue)SerializeHelper.DeSerialize(null, loaded.DocumentElement);
            Assert.Equal("BPD", back.Name);
            Assert.Equal(8.5f, back.Value);
            Assert.Equal(Unit.cm, back.Unit);
            Assert.Equal(bpd.FetalGrowthIndex.GrowthAge.Days, back.FetalGrowthIndex.GrowthAge.Days, 1);
        }

        /// <summary>Imports a user GA table of <paramref name="item"/> by author <paramref name="author"/> from CSV rows (GA weeks 10th/50th/90th).</summary>
        private bool ImportCsv(string item, string author, out string error, params string[] rows)
        {
            // Each item gets its own CSV file in the user folder, which is created if absent. The
            // header rows give the table type GA, the item, the author, the range, the percentage
            // unit and the week units, followed by the column names.
            var csv = Path.Combine(_scanner.UserDir, item + ".csv");
            Directory.CreateDirectory(_scanner.UserDir);
            File.WriteAllLines(csv, new[] { "User table", "GA," + item + "," + author + ",10%~90%,Percentage,WEEK,WEEK", "Index," + item + ",Min,Mean,Max,SD" }.Concat(rows));
            // ParserFile returns false with an error key for a table it rejects. Accepted tables
            // end up under the user folder's OBTables, where the tests below look for them.
            return new CsvFileParser().ParserFile(csv, out error);
        }

        [Fact]
        public void CsvTableIsImportedAsAUserTableAndLookedUp()
        {
            string error;
            // Each row holds the index, the measured value, then min, mean and max GA in weeks,
            // and SD: 30 maps to a 20-week mean and 34 to a 24-week mean.
            Assert.True(ImportCsv("PCV", "Mine", out error, "1,30,18,20,22,1", "2,34,22,24,26,1"));
            var obData = _scanner.Program.Measure.ObstetricDataProvider;
            // UpdateOBTables must run after an import before the provider sees the new table.
            obData.UpdateOBTables();
            Assert.Equal(TablePriorityEnum.UserDefined, obData.TablePriority(OBTableCategory.GA, "Mine", "PCV"));
            // 32 lies halfway between the rows: 22 weeks.
            float ga;
            var table = obData.GetOBTable(OBTableCategory.GA, "Mine", "PCV");
            Assert.Equal(GrowthIndexValueStatus.Success, obData.TryLookupGestationalAgeFromTable(table, 32, Unit.Percentage, out ga));
            // 32 lies halfway between 30 and 34, so the 20- and 24-week means give 22 weeks,
            // returned as 154 days.
            Assert.Equal(22 * 7, ga, 1);
        }

        [Fact]
        public void CsvRowsEndingInAnEmptySdCellAreImported()
        {
            string error;
            // error is passed as the assertion's message, so a rejection shows its error key.
            Assert.True(ImportCsv("MCV", "Mine", out error, "1,30,18,20,22,", "2,34,22,24,26,"), error);
        }

        [Fact]
        public void CsvTableWithAMissingMeanIsRejected()
        {
            string error;
            // The second row's Mean cell is empty, which the parser rejects.
            Assert.False(ImportCsv("HCT", "Bad", out error, "1,30,18,20,22,1", "2,34,22,,26,1"));
            Assert.Equal("FillCSVFileByRules", error);
            Assert.False(Directory.Exists(Path.Combine(_scanner.UserDir, "OBTables", "GA", "HCT")));
        }

        [Fact]
        public void UserTableOfAFactoryAuthorGoesWhenItIsRemoved()
        {
            // Hadlock's factory GA tables have no TCD; a user TCD table joins them until it is removed.
            string error;
            Assert.True(ImportCsv("TCD", "Hadlock", out error, "1,30,18,20,22,1", "2,34,22,24,26,1"), error);
            var obData = _scanner.Program.Measure.ObstetricDataProvider;
            obData.UpdateOBTables();
            Assert.True(obData.TableExists(OBTableCategory.GA, "Hadlock", "TCD"));
            // Removing a user table means deleting its folder. The next UpdateOBTables drops it,
            // while the author's factory tables remain.
            Directory.Delete(Path.Combine(_scanner.UserDir, "OBTables", "GA", "TCD"), true);
            obData.UpdateOBTables();
            Assert.False(obData.TableExists(OBTableCategory.GA, "Hadlock", "TCD"));
            Assert.True(obData.TableExists(OBTableCategory.GA, "Hadlock", "BPD"));
        }

        [Fact]
        public void WithoutEfwSupportThereAreNoEfwTables()
        {
            var settings = Path.Combine(_scanner.UserDir, "NoEfw.ini");
            Directory.CreateDirectory(_scanner.UserDir);
            // A copy of the shipped settings with SupportEFW switched from 1 to 0.
            File.WriteAllText(settings, File.ReadAllText(ResourceManager.SettingsFile).Replace("SupportEFW = 1", "SupportEFW = 0"));
            var shipped = ResourceManager.SettingsFile;
            // ResourceManager.SettingsFile is static, so the other tests in the process would read
            // the changed file unless the finally block restores it.
            ResourceManager.SettingsFile = settings;
            try
            {
                var measure = _scanner.Program.Measure;
                // A fresh provider reads the changed settings, whereas the fixture's provider was
                // built from the shipped ones.
                var obData = new ObstetricDataProvider(measure, new MeasureServiceImpl.MeasuredResults(measure));
                Assert.Empty(obData.GetTableAuthors(OBTableCategory.EFW));
                Assert.Empty(obData.GetTableDescriptions(OBTableCategory.EFW, "Hadlock"));
                Assert.False(obData.TableExists(OBTableCategory.EFW, "Hadlock", "EfwByHadlock1"));
            }
            finally
            {
                ResourceManager.SettingsFile = shipped;
            }
        }

        [Fact]
        public void ChoosingNoFormulaClearsTheWorkingFormulaArgument()
        {
            // Takes the first meta whose calculator offers more than one formula and has a
            // working-formula argument, so SupportFormulars[1] below exists.
            var meta = _scanner.Program.Measure.WorkingApplication.Modes.SelectMany(m => m.AvailableFolders)
                .SelectMany(f => f.AvailableItemMetas)
                .First(m => m.Calculator != null && m.Calculator.AvailableFormulars.Count > 1
                    && m.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey) != null);
            var param = meta.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey);
            var config = new ConfigItem(meta);
            var chosen = config.WorkingFormular;
            // Choosing a formula writes its name into the calculator's argument, and choosing null
            // clears the argument.
            config.WorkingFormular = config.SupportFormulars[1];
            Assert.Equal(config.SupportFormulars[1].Name, param.Value);
            config.WorkingFormular = null;
            Assert.Null(param.Value);
            // Restores the original choice so later tests find the shared configuration unchanged.
            config.WorkingFormular = chosen;
        }

        [Fact]
        public void SectionTypesAreWrittenByTheirOwnNames()
        {
            Assert.Equal("Mechanism", MeasureSectionType.Mechanism.ConverterToString());
            Assert.Equal("Step", MeasureSectionType.Step.ConverterToString());
        }
    }
}
