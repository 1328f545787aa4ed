/*
 * Turns the primary output's measured value into GA and EDD entries using an obstetric table. The
 * processor is enabled only when GA or EDD display is on and a GA or FG table exists for the
 * selected table name. That name comes from a settings parameter keyed by the item or, in a
 * non-zero scene mode, from the working application's species description. While registered, it
 * rechecks this on relevant setting changes and writes the table name, cut at its first dot, into
 * the item's description postfix.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal class GAEDDProcessorByGATable : CalculatorProcessorBase
    {
        public const string ID = "GAEDD";
        #region Private Methods
        private readonly IMeasureService _measureService;
        /// <summary>
        /// Registering subscribes and evaluates at once; unregistering only unsubscribes and leaves
        /// IsEnable and the postfix as they were last set.
        /// </summary>
        protected override void OnRegister(bool isRegister)
        {
            if (isRegister)
            {
                _measureService.Settings.SettingChanged += OnMeasureSettingChanged;
                UpdateEnabled();
            }
            else
            {
                _measureService.Settings.SettingChanged -= OnMeasureSettingChanged;
            }
        }

        public bool IsEnable
        {
            get;
            private set;
        }

        /// <summary>
        /// Reacts to the ShowGA and ShowEDD settings and to the setting keyed by the reference
        /// output's description, which in human mode is also the key for the selected table name.
        /// </summary>
        private void OnMeasureSettingChanged(object sender, NotifyEventArgs<string> e)
        {
            if (e.Instance == "ShowGA" || e.Instance == "ShowEDD" || e.Instance == GetMeasureItemName())
            {
                UpdateEnabled();
            }
        }

        protected void UpdateEnabled()
        {
            bool showGA = _measureService.Settings.ShowGA;
            bool showEDD = _measureService.Settings.ShowEDD;
            string measureItemName = GetMeasureItemName();
            string table = GetSelectedTableName(_measureService.Settings, measureItemName);
            // Looks for a GA table first and falls back to an FG table with the same name.
            bool hasTable = _measureService.ObstetricDataProvider.TableExists(OBTableCategory.GA, table, measureItemName);

            if (!hasTable)
            {
                hasTable = _measureService.ObstetricDataProvider.TableExists(OBTableCategory.FG, table, measureItemName);
            }

            // For example, ShowGA off, ShowEDD on and only an FG table present gives true.
            IsEnable = (showGA || showEDD) && hasTable;
            var measureItem = (MeasureItem)Calculator.RefItem;

            // The postfix goes on the MultiMethodItem parent when there is one, matching where
            // Calculator's PrimaryOutput setter reads descriptions, and the primary output's
            // description is then refreshed from that item.
            var multiMethodItem = measureItem.Parent as MultiMethodItem;
            if (multiMethodItem != null)
            {
                UpdateItemAdditionalDescription(multiMethodItem, table);

                Calculator.PrimaryOutput.UpdateDescription(multiMethodItem.Description, 
                    multiMethodItem.DescriptionPostfix, multiMethodItem.BriefAnnotation);
            }
            else
            {
                UpdateItemAdditionalDescription(measureItem, table);

                Calculator.PrimaryOutput.UpdateDescription(measureItem.Description,
                  measureItem.DescriptionPostfix, measureItem.BriefAnnotation);
            }
        }
        
        /// <summary>
        /// The postfix is the table name up to its first dot, so "Abc.x" gives "Abc"; a name with
        /// no dot, or one starting with a dot, is used whole, and a disabled processor gets an
        /// empty postfix.
        /// </summary>
        private void UpdateItemAdditionalDescription(MeasureItem item, string table)
        {
            if (IsEnable)
            {
                int idx = table.IndexOf('.');
                item.DescriptionPostfix = idx > 0 ? table.Substring(0, idx) : table;
            }
            else
            {
                item.DescriptionPostfix = String.Empty;
            }
        }

        private GAEDDProcessorByGATable(CalculatorProcessorMeta meta, ICalculator calculator)
            : base(meta, calculator)
        {
            _measureService = ServiceManager.Instance.GetService<IMeasureService>();

            // Scene mode 0, which is also the fallback passed in, takes table names from settings;
            // any other value uses the species description.
            int mode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            _parseTabelName = GetSelectedTableNameForHuman;
            if (mode != 0)
            {
                _parseTabelName = GetSelectedTableNameForVet;

            }

        }

        /// <summary>
        /// Returns null unless meta and calculator are present and the name equals ID; a new
        /// processor's enabled state and postfix are computed right away, before any registration.
        /// </summary>
        internal static GAEDDProcessorByGATable CreateProcessor(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            if (meta != null && calculator != null && string.Equals(meta.Name, ID))
            {
                var processor = new GAEDDProcessorByGATable(meta, calculator);
                processor.UpdateEnabled();
                return processor;
            }

            return null;
        }

        /// <summary>
        /// The reference output's description serves both as the item name for table lookups and as
        /// the settings key.
        /// </summary>
        protected string GetMeasureItemName()
        {
            return RefItem.Description;
        }

        private Func<IMeasurementSettings, string, string> _parseTabelName;
        /// <summary>
        /// Reads a StringParameter keyed by the item name; a missing parameter or one of another
        /// type gives an empty name.
        /// </summary>
        private string GetSelectedTableNameForHuman(IMeasurementSettings settings, string measureItem)
        {
            StringParameter p = settings.Parameters.TryGetItem(measureItem) as StringParameter;

            return p != null ? p.Value : string.Empty;
        }

        /// <summary>
        /// Ignores both arguments and gives an empty name when there is no working application.
        /// </summary>
        private string GetSelectedTableNameForVet(IMeasurementSettings settings, string measureItem)
        {
            if (_measureService.WorkingApplication != null)
                return _measureService.WorkingApplication.SpeciesDescription;

            return string.Empty;
        }


        protected string GetSelectedTableName(IMeasurementSettings settings, string measureItem)
        {
            if (_parseTabelName != null)
            {
                return _parseTabelName(settings, measureItem);
            }

            return string.Empty;
        }

        #endregion
        /// <summary>
        /// Both keys are always returned and stay null unless computed, so each run writes both GA
        /// and EDD into the feature.
        /// </summary>
        protected override IReadableDictionary<ValueBase> OnExecute(IMeasuredFeature feature)
        {
            var result = new NotifyDictionary<ValueBase>
                {
                    { "GA", null },
                    { "EDD", null }
                };

            ValueBase primaryValue;

            // Computes only when this output is the calculator's current primary output (same
            // instance) and a non-null FloatValue is stored under its name.
            if (IsEnable && feature != null && Calculator.PrimaryOutput == RefItem &&
                feature.Values.TryGetValue(RefItem.Name, out primaryValue) && primaryValue != null)
            {
                var fv = primaryValue as FloatValue;

                if (fv != null)
                {
                    string measureItem = GetMeasureItemName();
                    string table = GetSelectedTableName(_measureService.Settings, measureItem);
                    var scan = _measureService.GetScanNode();

                    if (scan != null)
                    {
                        // 增加添加展示描述
                        int idx = table.IndexOf('.');
                        fv.AdditinalDescription = idx > 0 ? table.Substring(0, idx) : table;

                        // The table name is passed twice to the growth index, together with the
                        // scan's exam date and gestational age.
                        var fgi = new FetalGrowthIndex(OBTableCategory.GA, fv, measureItem, table, table, 
                            scan.ExamDate, scan.GestationalAge);

                        fv.FetalGrowthIndex = fgi;

                        if (_measureService.Settings.ShowGA)
                        {

                            if (fgi.GrowthAge.Status != GrowthIndexValueStatus.Failed)
                            {
                                // GA is stored in days and shown in the GA unit from settings; a
                                // failed growth age leaves the entry null.
                                result["GA"] = new FloatValue("GA")
                                {
                                    Description = "GA",
                                    Unit = Unit.GestationalAge_Days,
                                    TargetUnit = _measureService.Settings.GAUnit,
                                    Value = fgi.GrowthAge.Days,
                                    WorksheetAffinity = false
                                };
                            }
                        }

                        if (_measureService.Settings.ShowEDD)
                        {
                            if (fgi.EstimateDueDate != null)
                            {
                                // The EDD value holds the due date's DateTime ticks, with
                                // Unit.Time as both unit and target.
                                result["EDD"] = new FloatValue("EDD")
                                {
                                    Description = "EDD",
                                    Value = fgi.EstimateDueDate.Value.Ticks,
                                    Unit = Unit.Time,
                                    TargetUnit = Unit.Time,
                                    WorksheetAffinity = false
                                };
                            }
                        }
                    }
                    else
                    {
                        // Without a scan node, the value's growth index is cleared and neither
                        // entry is filled.
                        fv.FetalGrowthIndex = null;
                    }
                }
            }

            return result;
        }
    }
}
