/*
 * Produces estimated fetal weight values for a measured feature. It hands the feature to the
 * obstetric data provider's EFW updater, together with the measure items of the calculator's
 * folder for the selected fetus and the current scan's exam date and gestational age. It then
 * converts the result to feature values using the measure settings.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal class EFWProcessor : ICalculatorProcessor
    {
        public const string Id = "EFWProcessor";

        private readonly IMeasureService _measureService;
        private readonly ICalculator _calculator;

        public EFWProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            if (meta == null)
            { throw new ArgumentNullException("meta"); }
            if (calculator == null)
            { throw new ArgumentNullException("calculator"); }

            _calculator = calculator;
            Name = meta.Name;
            // The measure service is fetched once here and reused by every Execute call.
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();
        }

        public string Name { get; private set; }

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            // The folder can be null when no fetus matches the selected index; it is passed on as
            // is.
            var currFolderMeasureItems = ValueReferenceProcessor
                .FindMeasureItemFolder(_measureService.Results, _measureService.ObstetricDataProvider.SelectedFetusIndex, _calculator.RefItem);
            // Without a current scan node there is nothing to compute, and no value is changed.
            var scan = _measureService.GetScanNode();
            if (scan == null)
            { return new NotifyDictionary<ValueBase>(); }
            return EFW.RepresentationToFeatureValues(
                _measureService.ObstetricDataProvider.EFW.UpdateEFWValues(feature, currFolderMeasureItems, scan.ExamDate, scan.GestationalAge),
                _measureService.Settings);
        }

        public void Register(bool isRegister)
        {
        }
    }
}
