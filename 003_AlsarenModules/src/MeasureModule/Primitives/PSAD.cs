/*
 * Models a protocol measurement that combines a prostate volume child item with two user-entered
 * numbers, PSA and PPSA Coefficient, and derives PSAD and PPSA from them. CreatePsad builds the
 * item and attaches PsadCal, whose OnCalculate reads the volume feature and both numbers and
 * writes each requested output onto the item's own feature. Editing either number stores both
 * values in the measure service settings and recalculates. OnActivate reloads both numbers from
 * those settings with change handling paused, so the load itself triggers nothing.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class PSAD : ProtocolItem
    {
        /// <summary>
        /// Starting PSA value, kept until OnActivate replaces it with the current exam's setting.
        /// </summary>
        internal static readonly float PSADefaultValue = 10;

        internal static readonly float PPSACoefficientDefaultValue = 1;

        /// <summary>
        /// While paused (see OnActivate), OnCoefficientValueChanged ignores changes, so loading
        /// values from settings neither writes them back nor recalculates.
        /// </summary>
        private readonly global::Alsaren.Models.Base.Utilities.ProcessingBreaker _coefficientValueChangedCalculateBreaker = new global::Alsaren.Models.Base.Utilities.ProcessingBreaker();


        public LWHStraightLine ProstateVolume { get; private set; }


        public FloatValue PSA { get; private set; }


        public FloatValue PPSACoefficient { get; private set; }

        internal PSAD(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The child is looked up by the fixed key "Prostate Volume"; if the created item is
            // not an LWHStraightLine the property is null and is not added as a child below.
            ProstateVolume = meta.ChildItems["Prostate Volume"].CreateItem(this) as LWHStraightLine;
            PSA = new FloatValue("PSA")
            {
                Description = "PSA",
                Value = PSADefaultValue,
                Unit = Unit.Microgram
            };

            // Handlers are attached after the initializer has set the defaults, so the default
            // values get no change handling.
            PSA.ValueChanged += OnCoefficientValueChanged;

            PPSACoefficient = new FloatValue("PPSA Coefficient")
            {
                Description = "PPSA Coefficient",
                Value = PPSACoefficientDefaultValue,
            };

            PPSACoefficient.ValueChanged += OnCoefficientValueChanged;

            if (ProstateVolume != null)
            {
                ChildItems.Add(ProstateVolume);
            }
        }

        /// <summary>
        /// Acts only once a calculator is attached, which CreatePsad does after construction, and
        /// only while not paused; it stores both current values in the settings, not just the one
        /// that changed, then recalculates.
        /// </summary>
        private void OnCoefficientValueChanged(object sender, System.EventArgs args)
        {
            if (Calculator != null && !_coefficientValueChangedCalculateBreaker.Paused)
            {
                var setting = ServiceManager.Instance.GetService<IMeasureService>().Settings;

                setting.SetPSA(PSA.Value);
                setting.SetPPSACoefficient(PPSACoefficient.Value);

                Calculator.Calculate();
            }
        }

        protected internal override void OnActivate()
        {
            base.OnActivate();

            // Pausing keeps the two assignments below from entering OnCoefficientValueChanged,
            // which would otherwise push the values straight back into settings and recalculate
            // once per assignment.
            using (_coefficientValueChangedCalculateBreaker.PauseProcessing())
            {
                var setting = ServiceManager.Instance.GetService<IMeasureService>().Settings;

                PSA.Value = setting.GetCurrentExamPSA();

                PPSACoefficient.Value = setting.GetCurrentExamPPSACoefficient();
            }
        }

        internal static PSAD CreatePsad(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects missing metadata and metadata of any base type other than PSAD.
            if (meta == null || meta.BaseType != MeasureTypes.PSAD)
            {
                throw new ArgumentException();
            }

            PSAD psad = new PSAD(meta, parent);
            psad.Calculator = new PsadCal(psad);
            return psad;
        }


        internal class PsadCal : Calculator<PSAD>
        {
            public PsadCal(PSAD item)
                : base(item)
            {

            }

            public PsadCal()
            {

            }

            /// <summary>
            /// All outputs are written only when the volume feature holds a FloatValue that is not
            /// NaN; every other case ends with NaN on the primary output.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.Feature == null)
                {
                    return;
                }

                var psaFeature = RefItem.Feature;

                if (RefItem.ProstateVolume.Feature != null)
                {
                    // Old results are cleared only in this branch; when the volume feature is
                    // null, previous values stay and only the primary output is overwritten with
                    // NaN.
                    RefItem.Feature.Values.Clear();

                    var volumeValue = RefItem.ProstateVolume.Feature.Value as FloatValue;
                    if (volumeValue != null && !float.IsNaN(volumeValue.Value))
                    {
                        // PSA and the coefficient are rounded with RoundValue before entering the
                        // formulas, and each result is rounded again when written; the volume is
                        // passed unrounded.
                        float psad = UrologyFormulas.PSAD(this.RoundValue(RefItem.PSA.Value), volumeValue.Value);
                        float ppsa = UrologyFormulas.PPSA(volumeValue.Value, this.RoundValue(RefItem.PPSACoefficient.Value));

                        // Only the calculator's configured outputs are written, matched by exact
                        // name; a name outside the four supported keys is skipped.
                        foreach (OutputItem output in Outputs)
                        {
                            if (string.Equals(output.Name, "PSAD"))
                            {
                                psaFeature.UpdateValue(output, this.RoundValue(psad), Unit.GramPerMLPerML);
                            }
                            else if (string.Equals(output.Name, "PPSA"))
                            {
                                psaFeature.UpdateValue(output, this.RoundValue(ppsa), Unit.None);
                            }
                            else if (string.Equals(output.Name, "PSA"))
                            {
                                psaFeature.UpdateValue(output, this.RoundValue(RefItem.PSA.Value), Unit.Microgram);
                            }
                            else if (string.Equals(output.Name, "PPSA Coefficient"))
                            {
                                psaFeature.UpdateValue(output, this.RoundValue(RefItem.PPSACoefficient.Value), Unit.None);
                            }
                        }
                        return;
                    }
                }

                psaFeature.UpdateValue(PrimaryOutput, float.NaN,
                    Unit.GramPerMLPerML);
            }

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "PSAD", "PPSA", "PSA", "PPSA Coefficient" };
                }
            }
        }
    }
}
