/*
 * Turns the live trace from the doppler-trace function into named automatic measurement results
 * that are refreshed once a second. Initialize activates a FunctionFacade whose callback
 * subscribes to the function's StateChanged event. Each state change sets IsEnabled, which starts
 * or stops a DispatcherTimer and forces an immediate recalculation. On each pass,
 * ForceCalculateValues takes the newest cardiac cycles and computes per-cycle values. It combines
 * them into averages or maxima plus derived ratios and pressures, and every configured
 * AutoTraceItem picks its value into the shared results dictionary. The item list is built in the
 * constructor from an XML config overlaid by factory-default and user-defined ini files; enabling
 * an item disables its inverse items, and changed enabled states are written back through a
 * ProcessingBreaker callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    /// Implements IAutoMeasureProvider. The public surface is Items, Results, IsEnabled and their
    /// change events; the calculation helpers are static and are reachable from outside through the
    /// internal CalculateDopplerTrace.
    /// </summary>
    internal class AutoMeasureProvider : IAutoMeasureProvider
    {
        /// <summary>
        /// Name of the XML file holding the root item definitions. LoadAutoTraceItems combines it
        /// with the measure folder under ServiceManager.RootPath.
        /// </summary>
        private static readonly string ConfigFile = @"AutoMeasureItems.xml";
        /// <summary>
        /// Name of the ini file that both overlays read and that SaveParameters writes, under
        /// either the factory-default or the user-defined measure folder.
        /// </summary>
        private static readonly string UserDefinedFile = @"AutoMeasureItems.ini";

        /// <summary>
        /// Section name shared by three places: UpdateAutoTraceItemsMeta matches it with
        /// string.Equals, so case counts; SaveParameters writes it as the [AutoItems] header; and
        /// each item parameter's DefaultValueToken carries it.
        /// </summary>
        private static readonly string ParamsSection = @"AutoItems";
        /// <summary>
        /// Serves two roles. Its keys are the only calculation ids that an item loaded from the XML
        /// may use, and its values give the unit attached to each computed value. Ids missing from
        /// it fall back to Unit.None in ToFloatValue and StatisticValue.ToFloatValue.
        /// </summary>
        private static readonly Dictionary<string, Unit> DopplerTraceAvailableOutputs = new Dictionary<string, Unit>
                                                                                            {
                                                                                                {"PS", Unit.VelocityCm},
                                                                                                { "ED", Unit.VelocityCm },
                                                                                                {"PS/ED", Unit.Ratio},
                                                                                                {"ED/PS", Unit.Ratio},
                                                                                                { "MD", Unit.VelocityCm },
                                                                                                { "HR", Unit.HeartRate },
                                                                                                { "Acceleration", Unit.Acceleration },
                                                                                                { "AT", Unit.Time },
                                                                                                { "PI", Unit.Ratio },
                                                                                                { "PI(MD)", Unit.Ratio },
                                                                                                { "RI", Unit.Ratio },
                                                                                                { "RI(MD)", Unit.Ratio },
                                                                                                {"Max PG", Unit.Pressure},
                                                                                                { "Vmax", Unit.VelocityCm },
                                                                                                { "Peak PG",Unit.Pressure},
                                                                                                { "TAMAX", Unit.VelocityCm },
                                                                                                { "TAMEAN", Unit.VelocityCm },
                                                                                                { "VTI", Unit.DisplacementCm },
                                                                                                { "VTI(Mean)", Unit.DisplacementCm },
                                                                                                { "MPG",Unit.Pressure},
                                                                                                { "MMPG", Unit.Pressure },
                                                                                                { "Ti Env", Unit.Time },
                                                                                            };

        /// <summary>
        /// Raised through OnResultsChanged whenever the NotifyDictionary behind Results reports a
        /// change; the args are passed on unchanged.
        /// </summary>
        public event EventHandler<DictionaryChangedArgs<string, FloatValue>> ResultsChanged;
        public event EventHandler IsEnabledChanged;

        /// <summary>
        /// Exposes the items of _autoTraceItems through the IAutoTraceItem interface. It is only
        /// assigned in the constructor.
        /// </summary>
        public IReadableList<IAutoTraceItem> Items { get; private set; }

        /// <summary>
        /// Keyed by item Name, not CalculateId. ForceCalculateValues writes one entry per item on
        /// every pass and stores null when the item has no value.
        /// </summary>
        private readonly NotifyDictionary<FloatValue> _results;
        public IReadableDictionary<FloatValue> Results { get { return _results; } }

        private bool _isEnabled;
        /// <summary>
        /// Mirrors whether a doppler-trace function exists and reports IsDopplerTraceEnable. Only
        /// OnStateChanged sets it.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }

            private set
            {
                // This guard means repeated StateChanged notifications with an unchanged state
                // neither restart the timer nor raise IsEnabledChanged again.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    // The timer only ticks while enabled. Turning it off leaves the last results
                    // in place, because nothing here clears _results.
                    _timer.IsEnabled = value;
                    if (_isEnabled)
                    {
                        // Recalculates at once instead of waiting up to one second for the first
                        // tick.
                        ForceCalculateValues();
                    }
                    // Raised after the recalculation, so handlers already see fresh Results when
                    // the provider is being enabled.
                    OnIsEnabledChanged();
                }
            }
        }

        private readonly NamedList<AutoTraceItem> _autoTraceItems;
        /// <summary>
        /// Its callback, AfterItemIsEnableChanged, persists enabled states. OnItemEnableChanged
        /// wraps the cascade of inverse-item changes in PauseProcessing on this breaker.
        /// </summary>
        private ProcessingBreaker _itemIsEnableChangeTransaction;
        /// <summary>
        /// Created with a one-second interval but left stopped. IsEnabled switches it on and off,
        /// and Initialize attaches the tick handler.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Construction reads the configuration files synchronously through LoadAutoTraceItems, so
        /// file access happens before Initialize is ever called.
        /// </summary>
        public AutoMeasureProvider()
        {
            // Must be assigned before any AutoTraceItem can report a change, because
            // OnItemEnableChanged uses it.
            _itemIsEnableChangeTransaction
                    = new ProcessingBreaker(AfterItemIsEnableChanged);
            _results = new NotifyDictionary<FloatValue>(OnResultsChanged);
            _autoTraceItems = new NamedList<AutoTraceItem>(LoadAutoTraceItems(), null);
            Items = new NamedList<IAutoTraceItem>(_autoTraceItems, null);
            _timer = new DispatcherTimer
                        {
                            Interval = TimeSpan.FromSeconds(1)
                        };            
        }

        /// <summary>
        /// Must run before UnInitialize, which uses the facade created here. Calling it twice would
        /// create a second facade and attach OnTimeOut to the timer a second time.
        /// </summary>
        public void Initialize()
        {
            // OnRegisterDopplerTraceFunctionEvents is handed to the facade as its change callback
            // and receives the old and new function in FunctionChangedArgs.
            _dopplerTraceFunctionFacade = new FunctionFacade<IDopplerTraceFunction>("DopplerTraceFunction", OnRegisterDopplerTraceFunctionEvents);
            _dopplerTraceFunctionFacade.Activate();
            // Attached after activation. This handler does not run until IsEnabled enables the
            // timer.
            _timer.Tick += OnTimeOut;
        }

        public void UnInitialize()
        {
            // The facade from Initialize is reused, so DeActivate acts on the instance that was
            // activated.
            _dopplerTraceFunctionFacade.DeActivate();
            _timer.Tick -= OnTimeOut;
        }


        /// <summary>
        /// Moves the StateChanged subscription from the old function to the new one. It then syncs
        /// IsEnabled right away by calling OnStateChanged once, so the provider does not wait for
        /// the next state change.
        /// </summary>
        private void OnRegisterDopplerTraceFunctionEvents(FunctionChangedArgs<IDopplerTraceFunction> args)
        {
            var newFunction = args.NewFunction;
            if (newFunction != null)
            {
                newFunction.StateChanged += OnStateChanged;

                // The sender passed here is ignored; OnStateChanged reads the facade instead.
                OnStateChanged(newFunction, EventArgs.Empty);
            }

            // When only the old function goes away and the new one is null, IsEnabled is not
            // recomputed here. It keeps its value until the next StateChanged.
            var oldFunction = args.OldFunction;
            if (oldFunction != null)
            {
                oldFunction.StateChanged -= OnStateChanged;
            }
        }

        /// <summary>
        /// Forwards dictionary change notifications with this provider as the sender instead of the
        /// dictionary.
        /// </summary>
        private void OnResultsChanged(object sender, DictionaryChangedArgs<string, FloatValue> e)
        {
            var handler = ResultsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnIsEnabledChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate even if a handler unsubscribes in between.
            var handler = IsEnabledChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Reads the facade's current Function rather than the sender, so a late event from an old
        /// function still yields the state of the current one.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs e)
        {
            IsEnabled = _dopplerTraceFunctionFacade.Function != null
                        && _dopplerTraceFunctionFacade.Function.IsDopplerTraceEnable;
        }

        /// <summary>
        /// Runs on the dispatcher thread once a second while IsEnabled is true.
        /// </summary>
        private void OnTimeOut(object sender, EventArgs e)
        {
            ForceCalculateValues();
        }

        private FunctionFacade<IDopplerTraceFunction> _dopplerTraceFunctionFacade;
        /// <summary>
        /// Produces one result per item. dopplerTraceValues stays null when there is no function or
        /// no trace, when AvgHeartCycle is zero or negative, or when there are fewer cardiac cycles
        /// than AvgHeartCycle. In that case every item's Calculate clears its Result, and null is
        /// stored for it in _results.
        /// </summary>
        private void ForceCalculateValues()
        {
            INamedList<FloatValue> dopplerTraceValues = null;
            var dopplerTraceFunction = _dopplerTraceFunctionFacade.Function;
            if (dopplerTraceFunction != null)
            {
                var dopplerTrace = dopplerTraceFunction.GetDopplerTrace();
                // This repeats the guard of CalculateDopplerTrace, and the call passes no envelope
                // bounds, so only its per-cycle branch is used from here.
                if (dopplerTrace != null
                    && dopplerTrace.CardiacCycles.Count >= dopplerTrace.AvgHeartCycle
                    && dopplerTrace.AvgHeartCycle > 0)
                {
                    dopplerTraceValues = CalculateDopplerTrace(dopplerTrace);
                }
            }

            // Results are written only through the NotifyDictionary indexer, which is the path to
            // ResultsChanged.
            foreach (var item in _autoTraceItems)
            {
                item.Calculate(dopplerTraceValues);
                _results[item.Name] = item.Result;
            }
        }


        /// <summary>
        /// Builds named values from a trace in one of two ways. With at least AvgHeartCycle cycles,
        /// it combines per-cycle values over the newest AvgHeartCycle cycles and adds derived
        /// values. Otherwise, when envStart and envEnd are real numbers other than double.MinValue,
        /// it measures the points of each trace line that lie between those X bounds. With neither
        /// case, or with a null trace, it returns an empty list and never null.
        /// </summary>
        internal static INamedList<FloatValue> CalculateDopplerTrace(IDopplerTraceGeometry dopplerTrace, double envStart = double.NaN, double envEnd = double.NaN)
        {
            var results = new NamedList<FloatValue>();
            if (dopplerTrace != null)
            {
                if (dopplerTrace.AvgHeartCycle > 0
                    && dopplerTrace.CardiacCycles.Count >= dopplerTrace.AvgHeartCycle)
                {
                    // Get cardiac cycles which counts of <number of heart cycles for calcute> newest.
                    var heartCycles = new List<CardiacCycle>();
                    // Cycles are taken from the end of the list, newest first. Example: with 10
                    // cycles and AvgHeartCycle 3, the indices read are 9, 8 and 7.
                    for (int i = 0; i < dopplerTrace.AvgHeartCycle; i++)
                    {
                        var heartCycle = dopplerTrace.CardiacCycles[dopplerTrace.CardiacCycles.Count - 1 - i];
                        heartCycles.Add(heartCycle);
                    }

                    // Calculate values for every cardiac cycles.
                    var maxPointsOfCycle = SplitTraceLineByHeartCycle(heartCycles, dopplerTrace.MaxTraceLine);
                    // Both lines are split into per-cycle point lists keyed by cycle Index. A
                    // cycle with no points gets an empty list, which
                    // CalculateHeartCycleRelevantValues treats like a missing one.
                    var meanPointsOfCycle = SplitTraceLineByHeartCycle(heartCycles, dopplerTrace.MeanTraceLine);

                    // Calculate values for some combined cardiac cycles.
                    var minT = double.MaxValue;
                    // minT and maxT track the earliest SystoleStart.X and the latest DiastoleEnd.X
                    // over the chosen cycles. Their span is used for HR and Ti Env.
                    var maxT = double.MinValue;
                    // Vmax is the only statistic taken as the largest magnitude; all others use
                    // the signed average of StatisticValue. The names must match the keys returned
                    // by CalculateHeartCycleRelevantValues, or no samples are collected for them.
                    var statisticValues = new NamedList<StatisticValue>
                                              {
                                                  new StatisticValue("PS"),
                                                  new StatisticValue("ED"),
                                                  new StatisticValue("MD"),
                                                  new StatisticValue("Vmax", StatisticEnum.Max),
                                                  new StatisticValue("AT"),
                                                  new StatisticValue("Acceleration"),
                                                  new StatisticValue("TAMAX"),
                                                  new StatisticValue("TAMEAN"),
                                                  new StatisticValue("VTI"),
                                                  new StatisticValue("VTI(Mean)"),
                                                  new StatisticValue("MMPG"),
                                                  new StatisticValue("MPG")
                                              };


                    foreach (var heartCycle in heartCycles)
                    {
                        minT = Math.Min(heartCycle.SystoleStart.X, minT);
                        maxT = Math.Max(heartCycle.DiastoleEnd.X, maxT);
                        List<Point> maxLineOfCycle;
                        // TryGetValue leaves the list null when a cycle's Index is absent. Both
                        // lists exist for every chosen cycle, because SplitTraceLineByHeartCycle
                        // creates an entry per cycle.
                        maxPointsOfCycle.TryGetValue(heartCycle.Index, out maxLineOfCycle);
                        List<Point> meanLineOfCycle;
                        meanPointsOfCycle.TryGetValue(heartCycle.Index, out meanLineOfCycle);

                        var heartCycleValues = CalculateHeartCycleRelevantValues(heartCycle, maxLineOfCycle, meanLineOfCycle);

                        foreach (var statisticValue in statisticValues)
                        {
                            float heartCycleValue;
                            if (heartCycleValues.TryGetValue(statisticValue.Name, out heartCycleValue))
                            {
                                // NaN per-cycle values are dropped rather than added. A cycle
                                // without a usable trace line therefore lowers the sample count
                                // instead of turning the average into NaN.
                                if (!float.IsNaN(heartCycleValue))
                                {
                                    statisticValue.Add(heartCycleValue);
                                }
                            }
                        }
                    }

                    // A statistic with no samples yields NaN from its calculator, and ToFloatValue
                    // then returns null, so that name is left out of the results.
                    foreach (var statisticValue in statisticValues)
                    {
                        var value = statisticValue.ToFloatValue();
                        if (value != null)
                        {
                            results.Add(value);
                        }
                    }

                    // The derived values below depend on the combined statistics, so each exists
                    // only when its inputs survived. For example, with no ED there is no Max PG,
                    // PS/ED, ED/PS, RI or PI.
                    var ps = results.TryGetItem("PS");
                    var ed = results.TryGetItem("ED");
                    var md = results.TryGetItem("MD");
                    var tamax = results.TryGetItem("TAMAX");
                    if (ps != null)
                    {
                        if (ed != null)
                        {
                            // The ratio and RI results are stored as absolute values. PI is added
                            // only when the formula yields a number, because NaN is filtered out.
                            results.Add(ToFloatValue("Max PG", GeneralFormulas.MaxPG(ps.Value, ed.Value)));
                            results.Add(ToFloatValue("PS/ED", (float)Math.Abs(Calculators.AbRatioCal.Calculate(ps.Value, ed.Value))));
                            results.Add(ToFloatValue("ED/PS", (float)Math.Abs(Calculators.AbRatioCal.Calculate(ed.Value, ps.Value))));
                            results.Add(ToFloatValue("RI", Math.Abs(GeneralFormulas.RI(ps.Value, ed.Value))));
                            if (tamax != null)
                            {
                                var pi = GeneralFormulas.PI(ps.Value, ed.Value, tamax.Value);
                                if (!float.IsNaN(pi))
                                {
                                    results.Add(ToFloatValue("PI", pi));
                                }
                            }
                        }

                        if (md != null)
                        {
                            // Follows the same pattern as above with MD in place of ED, giving
                            // RI(MD) and PI(MD).
                            results.Add(ToFloatValue("RI(MD)", Math.Abs(GeneralFormulas.RI(ps.Value, md.Value))));
                            if (tamax != null)
                            {
                                var pi = GeneralFormulas.PI(ps.Value, md.Value, tamax.Value);
                                if (!float.IsNaN(pi))
                                {
                                    results.Add(ToFloatValue("PI(MD)", pi));
                                }
                            }
                        }
                    }

                    var vmax = results.TryGetItem("Vmax");
                    if (vmax != null)
                    {
                        // Peak PG here is computed from the Vmax statistic, which is the per-cycle
                        // value of largest magnitude.
                        results.Add(ToFloatValue("Peak PG", GeneralFormulas.Pressure(vmax.Value)));
                    }

                    // Example: cycles spanning X from 1.2 to 3.6 give valueOfT 2.4. That value is
                    // passed with AvgHeartCycle to GeneralFormulas.HR and also stored as Ti Env. A
                    // zero span adds neither.
                    var valueOfT = Math.Abs(maxT - minT);
                    if (valueOfT > 0)
                    {
                        var heartRate = GeneralFormulas.HR(dopplerTrace.AvgHeartCycle, valueOfT);
                        results.Add(ToFloatValue("HR", heartRate));
                        results.Add(ToFloatValue("Ti Env", (float)valueOfT));
                    }
                }
                else if (!double.IsNaN(envStart) && !double.IsNaN(envEnd)
                        && !NumericTools.AlmostEquals(envStart, double.MinValue)
                        && !NumericTools.AlmostEquals(envEnd, double.MinValue))
                {
                    // Fallback branch for too few cycles. A bound equal to double.MinValue,
                    // checked with AlmostEquals, counts as missing just like NaN.
                    float tiEnv, pv;
                    float envTime = float.NaN, vmax = float.NaN;
                    float vti, ta, meanPG;
                    // The mean line is measured first. When the max line also has points in range,
                    // its envelope time and third VTI output overwrite the mean line's, so Ti Env,
                    // Vmax and Peak PG prefer the max line.
                    if (TryCalculateByTrace(dopplerTrace.MeanTraceLine, envStart, envEnd,
                                                out vti, out tiEnv, out ta, out pv, out meanPG))
                    {
                        results.Add(ToFloatValue("TAMEAN", ta));
                        results.Add(ToFloatValue("VTI(Mean)", vti));
                        results.Add(ToFloatValue("MMPG", meanPG));
                        envTime = tiEnv;
                        vmax = pv;
                    }

                    if (TryCalculateByTrace(dopplerTrace.MaxTraceLine, envStart, envEnd,
                                                out vti, out tiEnv, out ta, out pv, out meanPG))
                    {
                        results.Add(ToFloatValue("TAMAX", ta));
                        results.Add(ToFloatValue("VTI", vti));
                        results.Add(ToFloatValue("MPG", meanPG));
                        envTime = tiEnv;
                        vmax = pv;
                    }

                    // Ti Env, Vmax and Peak PG are added once, after both lines are measured, so
                    // no name is added twice.
                    if (!float.IsNaN(envTime))
                    {
                        results.Add(ToFloatValue("Ti Env", envTime));
                    }

                    if (!float.IsNaN(vmax))
                    {
                        results.Add(ToFloatValue("Vmax", vmax));
                        results.Add(ToFloatValue("Peak PG", GeneralFormulas.Pressure(vmax)));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Assigns each point to the first cycle, in list order, whose closed X range from
        /// SystoleStart to DiastoleEnd contains it; the almost-comparisons allow a tolerance at the
        /// edges. The break sends a point on a shared boundary only to the earlier-listed cycle,
        /// which is the newer one given the caller's order. Points outside every cycle are dropped,
        /// and a null cycle list returns an empty dictionary.
        /// </summary>
        private static Dictionary<int, List<Point>> SplitTraceLineByHeartCycle(List<CardiacCycle> heartCycles, IReadableList<Point> traceLine)
        {
            var result = new Dictionary<int, List<Point>>();
            if (heartCycles != null)
            {
                foreach (var heartCycle in heartCycles)
                {
                    // An entry per cycle is created up front, so callers find a list even for a
                    // cycle that receives no points.
                    result[heartCycle.Index] = new List<Point>();
                }

                foreach (var point in traceLine)
                {
                    foreach (var heartCycle in heartCycles)
                    {
                        if (point.X.AlmostNotLessThan(heartCycle.SystoleStart.X))
                        {
                            if (point.X.AlmostNotGreaterThan(heartCycle.DiastoleEnd.X))
                            {
                                result[heartCycle.Index].Add(point);
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all twelve keys, with NaN for any value that could not be computed; the caller
        /// skips NaN values. The mean line feeds VTI(Mean), TAMEAN and MMPG. The max line feeds
        /// VTI, TAMAX and MPG, together with the point values read from the cycle.
        /// </summary>
        private static Dictionary<string, float> CalculateHeartCycleRelevantValues(CardiacCycle heartCycle,
                                                                                   List<Point> maxTraceLineOfCycle,
                                                                                   List<Point> meanTraceLineOfCycle)
        {
            #region calc meanDop values
            float mt = float.NaN;
            float vmt = float.NaN;
            float tis2 = float.NaN;
            float vpgmd = float.NaN;
            if (meanTraceLineOfCycle != null && meanTraceLineOfCycle.Count > 0)
            {
                float tis;
                // The mean-line call also writes mt, but that value only survives as Vmax when the
                // max line is empty.
                vmt = GeneralFormulas.VTI(meanTraceLineOfCycle, out tis, out tis2, out mt, out vpgmd);
            }

            #endregion

            #region calc maxDop values

            float vti = float.NaN;
            float tit = float.NaN;
            float vpg = float.NaN;
            float ps = float.NaN;
            float ed = float.NaN;
            float md = float.NaN;
            float ti = float.NaN;
            float a = float.NaN;
            if (maxTraceLineOfCycle != null && maxTraceLineOfCycle.Count > 0)
            {
                float tis;
                // This call overwrites mt, so Vmax comes from the max line whenever that line has
                // points.
                vti = GeneralFormulas.VTI(maxTraceLineOfCycle, out tis, out tit, out mt, out vpg);
                // PS, ED and MD are read directly from the Y of the cycle's marked points, not
                // from the trace points. They are only set when the max line has points.
                ps = (float)heartCycle.PeakSystolic.Y;
                ed = (float)heartCycle.DiastoleEnd.Y;
                md = (float)heartCycle.MinimumAbsoluteVelocity.Y;
                // AT is the X distance from SystoleStart to PeakSystolic, and Acceleration is the
                // absolute Y change over that distance. Example: a rise from 10 to 70 over 0.12
                // gives 500. When both points share an X, the double division yields infinity or
                // NaN rather than an exception.
                ti = (float)(heartCycle.PeakSystolic.X - heartCycle.SystoleStart.X);
                a = (float)(Math.Abs(heartCycle.PeakSystolic.Y - heartCycle.SystoleStart.Y) / ti);
            }

            #endregion

            var result = new Dictionary<string, float>
                             {
                                 {"PS", ps},
                                 {"ED", ed},
                                 {"MD", md},
                                 {"Vmax", mt},
                                 {"AT", ti},
                                 {"Acceleration", a},
                                 {"TAMAX", tit},
                                 {"TAMEAN", tis2},
                                 {"VTI", vti},
                                 {"VTI(Mean)", vmt},
                                 {"MPG", vpg},
                                 {"MMPG", vpgmd},
                             };
            return result;
        }

        /// <summary>
        /// Collects the points whose X lies within [envStart, envEnd], with tolerance, and runs
        /// GeneralFormulas.VTI on them if there are any. It returns false, with every output NaN,
        /// for a null or empty line or when no point falls in range.
        /// </summary>
        private static bool TryCalculateByTrace(IReadableList<Point> traceLine, double envStart, double envEnd,
                                                out float vti, out float tiEnv, out float ta, out float pv, out float vmpg)
        {
            tiEnv = float.NaN;
            ta = float.NaN;
            pv = float.NaN;
            vmpg = float.NaN;
            vti = float.NaN;
            if (traceLine != null && traceLine.Count > 0)
            {
                var points = new List<Point>();
                foreach (var point in traceLine)
                {
                    if (point.X.AlmostNotLessThan(envStart) && point.X.AlmostNotGreaterThan(envEnd))
                    {
                        points.Add(point);
                    }
                }

                if (points.Count > 0)
                {
                    vti = GeneralFormulas.VTI(points, out tiEnv, out ta, out pv, out vmpg);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Throws ArgumentNullException for a null or empty id. Otherwise the unit comes from
        /// DopplerTraceAvailableOutputs, falling back to Unit.None.
        /// </summary>
        private static FloatValue ToFloatValue(string id, float value)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Unit unit;
            if (!DopplerTraceAvailableOutputs.TryGetValue(id, out unit))
            {
                unit = Unit.None;
            }

            return new FloatValue(id)
            {
                Value = value,
                Unit = unit,
            };
        }

        /// <summary>
        /// Only enabling cascades: each named inverse item that exists is switched off, and names
        /// not in the list are ignored. Switching an item off calls back here with IsEnabled false,
        /// which does nothing further, so the cascade is one level deep.
        /// </summary>
        private void OnItemEnableChanged(AutoTraceItem item)
        {
            if (item != null)
            {
                // The inverse-item changes happen inside this PauseProcessing scope, on the
                // breaker whose callback is AfterItemIsEnableChanged.
                using (_itemIsEnableChangeTransaction.PauseProcessing())
                {
                    if (item.IsEnabled)
                    {
                        foreach (var name in item.InverseItems)
                        {
                            var inverseItem = _autoTraceItems.TryGetItem(name);
                            if (inverseItem != null)
                            {
                                inverseItem.IsEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback registered with the ProcessingBreaker in the constructor.
        /// </summary>
        private void AfterItemIsEnableChanged()
        {
            SaveParameters();
        }

        /// <summary>
        /// Builds the items in three layers. The XML file under the root measure folder defines
        /// which items exist and sets their defaults at Root priority. The factory-default and then
        /// the user-defined ini files can only change the default enabled state of items already
        /// defined, each tagged with its own priority.
        /// </summary>
        private IEnumerable<AutoTraceItem> LoadAutoTraceItems()
        {
            #region Load meta from config file.
            var configFilePath = System.IO.Path.Combine(ServiceManager.RootPath,
                ResourceManager.GetValue<string>("PathManager", "MeasureFolder", @"..\etc\measure"), ConfigFile);
            var metas = LoadAutoTraceItemsMeta(configFilePath, ParameterMetaPriorities.Root);
            #endregion


            #region Load meta from file.
            
            var measureConfigFile = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
            // The factory-default file sits in the measure folder under
            // IPathManager.FactoryDefaultPath. The user-defined file uses the same folder name
            // under ServiceManager.UserDefinedPath.
            var factoryFilePath = System.IO.Path.Combine(ServiceManager.Instance.GetService<Mode.Interfaces.ProbeAndApplications.IPathManager>().FactoryDefaultPath, measureConfigFile);
            factoryFilePath = System.IO.Path.Combine(factoryFilePath, UserDefinedFile);

            // Update auto measure items's meta from factory default config file.
            UpdateAutoTraceItemsMeta(metas, factoryFilePath, ParameterMetaPriorities.FactoryDefault);

            var userDefinedFilePath = System.IO.Path.Combine(ServiceManager.UserDefinedPath, 
                measureConfigFile, UserDefinedFile);

            // Update auto measure items's meta from UserDefine config file.
            UpdateAutoTraceItemsMeta(metas, userDefinedFilePath, ParameterMetaPriorities.UserDefined);
            #endregion

            return metas;
        }

        /// <summary>
        /// Reads OutPut elements from the XML root. Each new id creates an AutoTraceItem bound to
        /// OnItemEnableChanged, which is kept only if its CalculateId is a key of
        /// DopplerTraceAvailableOutputs. A missing file yields an empty list. Any exception while
        /// reading is logged, and the items added before it are still returned.
        /// </summary>
        private NamedList<AutoTraceItem> LoadAutoTraceItemsMeta(string fileName, ParameterMetaPriority priority)
        {
            var items = new NamedList<AutoTraceItem>();
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        using (var sr = new System.IO.StreamReader(fs))
                        {
                            var xd = new System.Xml.XmlDocument();
                            xd.Load(sr);

                            var root = xd.DocumentElement;
                            if (root != null)
                            {
                                foreach (System.Xml.XmlElement child in root.ChildNodes)
                                {
                                    if (child.Name == @"OutPut")
                                    {
                                        string id = child.GetAttribute(MeasureParam.IdKey);
                                        // Looking up by id lets a later OutPut with the same id
                                        // refine the earlier item instead of adding a duplicate.
                                        // An item rejected for its CalculateId is not in the list,
                                        // so a later repeat starts over with a new item.
                                        var item = items.TryGetItem(id);
                                        if (item == null)
                                        {
                                            item = new AutoTraceItem(id, OnItemEnableChanged);
                                            // Must run before the check, because it sets the alias
                                            // that CalculateId returns.
                                            item.SetDefaultInformation(child, priority);
                                            if (DopplerTraceAvailableOutputs.ContainsKey(item.CalculateId))
                                            {
                                                items.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            item.SetDefaultInformation(child, priority);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed load autotrace meta from file: {0}", ex.Message, fileName);
                }
            }
                
            // 根据屏蔽关系表，将没有设置屏蔽关系的项目补充设置屏蔽关系。
            for (int i = 0; i < items.Count; i++)
            {
                // Example: if A lists B as inverse but B lists nothing, B gains A, so enabling
                // either one disables the other. Names that match no loaded item stay in the list
                // but are ignored.
                foreach (var name in items[i].InverseItems)
                {
                    var inverseItem = items.TryGetItem(name);
                    if (inverseItem != null)
                    {
                        if (!inverseItem.InverseItems.Contains(items[i].Name))
                        {
                            inverseItem.InverseItems.Add(items[i].Name);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Applies only the first section named AutoItems. Each parameter whose name matches a
        /// loaded item sets that item's default enabled value from its raw text at the given
        /// priority. A missing file is skipped silently, unknown names are ignored, and read errors
        /// are logged.
        /// </summary>
        private void UpdateAutoTraceItemsMeta(NamedList<AutoTraceItem> autoTraceItems, string fileName, ParameterMetaPriority priority)
        {
            if (!System.IO.File.Exists(fileName)) return;
            try
            {
                var loader = new ParameterMetaLoader();
                using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    var sections = loader.LoadParamMetas(fs);

                    foreach (var section in sections)
                    {
                        if (string.Equals(section.Name, ParamsSection))
                        {
                            foreach (var meta in section.Params)
                            {
                                var item = autoTraceItems.TryGetItem(meta.Name);
                                if (item != null)
                                {
                                    item.SetDefaultInformation(meta, priority);
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed load autotrace meta from file: {0}", ex.Message, fileName);
            }
        }

        /// <summary>
        /// Writes the changed enabled states to the ini file. When the ParamsPresetMode system
        /// setting is on, it writes the file in the factory-default folder instead of the
        /// user-defined one.
        /// </summary>
        private void SaveParameters()
        {
            var presetMode = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            var priority = ParameterMetaPriorities.UserDefined;
            if (presetMode != null && presetMode.Value)
            {
                priority = ParameterMetaPriorities.FactoryDefault;
            }

            var dirtyParameters = new List<BoolParameter>();
            foreach (var item in _autoTraceItems)
            {
                var parameter = item.Parameter;
                // Only parameters that have a default and a changed value are written; items left
                // at their default are not stored.
                if (parameter.Default != null && parameter.Default.DefaultValue != null && parameter.ParamValueDirty)
                {
                    dirtyParameters.Add(parameter);
                }
            }

            // With nothing changed, the method returns before touching the file, so an existing
            // file stays as it is.
            if (dirtyParameters.Count <= 0) return;

            var measureConfigFile = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
            var folderPath = System.IO.Path.Combine(ServiceManager.UserDefinedPath, measureConfigFile);
            if (priority == ParameterMetaPriorities.FactoryDefault)
            {
                folderPath = System.IO.Path.Combine(ServiceManager.Instance.GetService<Mode.Interfaces.ProbeAndApplications.IPathManager>().FactoryDefaultPath, measureConfigFile);
            }

            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }

            // FileMode.Create truncates any existing file, so afterwards the file holds only the
            // parameters collected in this call. WriteThrough asks the system to write through its
            // cache to disk.
            using (var fs = new System.IO.FileStream(System.IO.Path.Combine(folderPath, UserDefinedFile), System.IO.FileMode.Create,
                System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 65536, System.IO.FileOptions.WriteThrough))
            {
                using (var sw = new System.IO.StreamWriter(fs))
                {
                    // The layout is an [AutoItems] header followed by tab-indented name = value
                    // lines, which is the section UpdateAutoTraceItemsMeta looks for.
                    sw.WriteLine("[{0}]", ParamsSection);
                    foreach (var parameter in dirtyParameters)
                    {
                        sw.WriteLine("\t{0} = {1}", parameter.Meta.Name, parameter.GetAsString());
                    }
                    sw.WriteLine();
                }
            }
        }



        /// <summary>
        /// One configurable output. A BoolParameter holds its enabled state and defaults, and the
        /// XML supplies its alias, unit, digits, description and relation lists. Calculate picks
        /// its value by CalculateId from the computed list.
        /// </summary>
        class AutoTraceItem
            : IAutoTraceItem
        {
            private readonly Action<AutoTraceItem> _enableChangedCallBack;

            public event EventHandler IsEnabledChanged;

            internal AutoTraceItem(string name, Action<AutoTraceItem> enableChangedCallBack = null)
            {
                // The parameter starts with a default of false at Root priority.
                // SetDefaultInformation later layers defaults of other priorities onto it.
                _parameter = new BoolParameter(new BoolMeta(name))
                                 {
                                     Name = name,
                                 };
                _parameter.SetDefaultInformation(new DefaultValueToken(name, false.ToString(), ParamsSection, ParameterMetaPriorities.Root));
                RelativeItems = new NotificationList<string>();
                InverseItems = new NotificationList<string>();
                _enableChangedCallBack = enableChangedCallBack;
            }


            public string Name { get { return _parameter.Name; } }

            /// <summary>
            /// The id used to look up the computed value: the alias from the BaseTypeKey attribute
            /// when one is set, otherwise Name. Several items can share one calculation by using
            /// the same alias.
            /// </summary>
            public string CalculateId
            {
                get
                {
                    if (!string.IsNullOrEmpty(_alias))
                    {
                        return _alias;
                    }

                    return Name;
                }
            }

            private string _alias;
            private string _description;
            /// <summary>
            /// Falls back to Name when no description attribute was read.
            /// </summary>
            public string Description
            {
                get
                {
                    if (!string.IsNullOrEmpty(_description))
                    {
                        return _description;
                    }

                    return Name;
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return _parameter.Value;
                }
                // Only a real change acts. The provider callback runs first, so inverse items are
                // already switched off before this item's IsEnabledChanged is raised.
                set
                {
                    if (_parameter.Value != value)
                    {
                        _parameter.Value = value;
                        if (_enableChangedCallBack != null)
                        {
                            _enableChangedCallBack(this);
                        }
                        OnIsEnabledChanged();
                    }
                }
            }

            private void OnIsEnabledChanged()
            {
                var handler = IsEnabledChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            public FloatValue Result { get; private set; }
            private Unit? Unit { get; set; }
            private int? Digits { get; set; }

            public NotificationList<string> RelativeItems { get; private set; }
            public NotificationList<string> InverseItems { get; private set; }
            private readonly BoolParameter _parameter;
            public BoolParameter Parameter { get { return _parameter; } }
            /// <summary>
            /// Result is set to null when the item is disabled, when no values were computed, or
            /// when CalculateId is absent from them. Otherwise the FloatValue is created once, with
            /// Unit taken from the first computed value and TargetUnit from the configuration, and
            /// later calls only change its Value. After a null it is created again.
            /// </summary>
            internal void Calculate(INamedList<FloatValue> values)
            {
                if (IsEnabled && values != null)
                {
                    FloatValue value = values.TryGetItem(CalculateId);
                    if (value != null)
                    {
                        var valueNum = value.Value;
                        if (Result == null)
                        {
                            Result = new FloatValue(Name)
                                         {
                                             Description = Description,
                                             TargetUnit = Unit,
                                             Unit = value.Unit
                                         };
                        }

                        // Rounding goes through Math.Round on a double. Example: 12.3456 with
                        // Digits 2 gives 12.35.
                        if (Digits.HasValue)
                        {
                            valueNum = (float)Math.Round(valueNum, Digits.Value);
                        }

                        Result.Value = valueNum;
                    }
                    else
                    {
                        Result = null;
                    }
                }
                else
                {
                    Result = null;
                }
            }

            /// <summary>
            /// Each attribute is applied only when it is present and, for numbers, the enum and
            /// bool, parseable. Later elements with the same id therefore add to or replace earlier
            /// values without erasing the ones they omit. The relation lists are replaced wholesale
            /// after splitting on ';'. The enabled attribute becomes the parameter default at the
            /// given priority rather than setting IsEnabled directly.
            /// </summary>
            internal void SetDefaultInformation(System.Xml.XmlElement xmlElement, ParameterMetaPriority priority)
            {
                if (xmlElement != null)
                {
                    var digitsString = xmlElement.GetAttribute("Digits");
                    int digitsValue;
                    if (!string.IsNullOrEmpty(digitsString) && int.TryParse(digitsString, out digitsValue))
                    {
                        Digits = digitsValue;
                    }

                    var unitString = xmlElement.GetAttribute(MeasureParam.UnitKey);
                    Unit unitValue;
                    // Enum.TryParse here is case-sensitive and also accepts numeric text.
                    if (!string.IsNullOrEmpty(unitString) && Enum.TryParse(unitString, out unitValue))
                    {
                        Unit = unitValue;
                    }

                    var aliasString = xmlElement.GetAttribute(MeasureParam.BaseTypeKey);
                    if (!string.IsNullOrEmpty(aliasString))
                    {
                        _alias = aliasString;
                    }

                    var descriptionString = xmlElement.GetAttribute(MeasureParam.DescriptionKey);
                    if (!string.IsNullOrEmpty(descriptionString))
                    {
                        _description = descriptionString;
                    }

                    var relativeItemsString = xmlElement.GetAttribute(MeasureParam.RelativeItemsKey);
                    if (!string.IsNullOrEmpty(relativeItemsString))
                    {
                        var items = relativeItemsString.Split(new[] { ';' });
                        RelativeItems.Clear();
                        RelativeItems.AddRange(items);
                    }

                    var inverseItemsString = xmlElement.GetAttribute(MeasureParam.InverseItemsKey);
                    if (!string.IsNullOrEmpty(inverseItemsString))
                    {
                        var items = inverseItemsString.Split(new[] { ';' });
                        InverseItems.Clear();
                        InverseItems.AddRange(items);
                    }

                    var enableString = xmlElement.GetAttribute(MeasureParam.IsEnabledKey);
                    bool enableValue;
                    if (!string.IsNullOrEmpty(enableString) && bool.TryParse(enableString, out enableValue))
                    {
                        _parameter.SetDefaultInformation(new DefaultValueToken(Name, enableString, ParamsSection, priority));
                    }
                }
            }

            /// <summary>
            /// Used for the ini overlays. The raw value text is passed on as the default at the
            /// given priority without a parse check here.
            /// </summary>
            internal void SetDefaultInformation(ParameterMeta parameterMeta, ParameterMetaPriority priority)
            {
                if (parameterMeta != null)
                {
                    _parameter.SetDefaultInformation(new DefaultValueToken(Name, parameterMeta.RawValue, ParamsSection, priority));
                }
            }
        }

        /// <summary>
        /// A named list of per-cycle samples, reduced by the calculator chosen in the constructor.
        /// </summary>
        class StatisticValue
            : List<float>
            , INamedObject<string>
        {
            private readonly string _id;
            private readonly Func<float> _calculator;

            public string Name
            {
                get { return _id; }
            }

            public StatisticValue(string id, StatisticEnum statistic = StatisticEnum.Avg)
            {
                _id = id;
                if (string.IsNullOrEmpty(_id))
                {
                    throw new ArgumentNullException("id");
                }

                // Unknow remains the calculator for any StatisticEnum other than Avg and Max;
                // ToFloatValue then throws InvalidOperationException.
                _calculator = Unknow;
                switch (statistic)
                {
                    case StatisticEnum.Avg:
                        _calculator = CalAverage;
                        break;
                    case StatisticEnum.Max:
                        _calculator = CalMax;
                        break;
                }
            }

            /// <summary>
            /// Averages the magnitudes and applies the majority sign; zeros count as positive, and
            /// a tie goes positive. Example: 2, -3, 4 have a magnitude sum of 9 and an average of
            /// 3, and two positives against one negative give 3. The samples -2, -4 give -3, and an
            /// empty list gives NaN.
            /// </summary>
            private float CalAverage()
            {
                if (Count > 0)
                {
                    var result = 0f;
                    int positiveCount = 0;
                    int nagativeCount = 0;
                    foreach (var item in this)
                    {
                        result += Math.Abs(item);
                        if (item < 0)
                        {
                            nagativeCount++;
                        }
                        else
                        {
                            positiveCount++;
                        }
                    }

                    return (positiveCount >= nagativeCount ? 1 : -1) * (result / Count);
                }

                return float.NaN;
            }

            /// <summary>
            /// Returns the sample with the largest magnitude and keeps its sign: 5, -7, 6 gives -7.
            /// Among equal magnitudes the first one wins, all zeros give 0, and an empty list gives
            /// NaN.
            /// </summary>
            private float CalMax()
            {
                if (Count > 0)
                {
                    float result = 0.0f;
                    foreach (var item in this)
                    {
                        if (Math.Abs(item) > Math.Abs(result))
                        {
                            result = item;
                        }
                    }

                    return result;
                }

                return float.NaN;
            }

            private float Unknow()
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Returns null when the calculator yields NaN, which for Avg and Max means there are
            /// no samples; CalculateDopplerTrace then skips the name.
            /// </summary>
            public FloatValue ToFloatValue()
            {
                var value = _calculator();
                if (!float.IsNaN(value))
                {
                    Unit unit;
                    if (!DopplerTraceAvailableOutputs.TryGetValue(Name, out unit))
                    {
                        unit = Unit.None;
                    }

                    return new FloatValue(Name)
                               {
                                   Value = value,
                                   Unit = unit
                               };
                }

                return null;
            }
        }
    }
}
