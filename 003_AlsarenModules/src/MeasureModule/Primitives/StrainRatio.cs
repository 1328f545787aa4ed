/*
 * Defines a protocol item made of two circle child items and a calculator that reports the ratio
 * of their values. The constructor creates the circles from the meta's Area1 and Area2 entries and
 * exposes them as IParameterAb's A and B. Create attaches StrainRatioCal, which reads each
 * circle's FloatValue and writes B/A.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class StrainRatio : ProtocolItem, IParameterAb
    {
        /// <summary>
        /// Keys of the child entries that the constructor looks up in the item meta.
        /// </summary>
        internal static readonly string Area1Key = "Area1";
        internal static readonly string Area2Key = "Area2";

        public Circle Area1 { get; private set; }

        public Circle Area2 { get; private set; }

        IMeasureItem IParameterAb.ParamA
        {
            get { return Area1; }
        }

        IMeasureItem IParameterAb.ParamB
        {
            get { return Area2; }
        }

        public StrainRatio(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Area1 = meta.ChildItems[Area1Key].CreateItem(this) as Circle;
            Area2 = meta.ChildItems[Area2Key].CreateItem(this) as Circle;
            ChildItems.Add(Area1);
            ChildItems.Add(Area2);
        }

        internal static StrainRatio Create(ItemMeta meta, IMeasureItem parent)
        {
            var Item = new StrainRatio(meta, parent);
            Item.Calculator = new StrainRatioCal(Item);
            return Item;
        }

        internal class StrainRatioCal : Calculator<StrainRatio>
        {
            /// <summary>
            /// Output names this calculator supports, although OnCalculate fills only the output
            /// named "B/A".
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "StrainRatio", "B/A" }; }
            }

            public StrainRatioCal(StrainRatio twoStuff)
                : base(twoStuff)
            {
            }

            internal StrainRatioCal()
            {
            }

            /// <summary>
            /// Clears the feature's values and blanks the primary output, then writes the ratio
            /// only to the output named "B/A". If either circle has no feature, both inputs stay 0;
            /// a missing FloatValue makes only that input 0.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    double xArea1 = 0;
                    double xArea2 = 0;
                    RefItem.Feature.Values.Clear();
                    RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);
                    if (RefItem.Area1.Feature != null && RefItem.Area2.Feature != null)
                    {
                        var area1Value = RefItem.Area1.Feature.Value as FloatValue;
                        if (area1Value != null)
                        {
                            xArea1 = area1Value.Value;
                        }
                        var area2Value = RefItem.Area2.Feature.Value as FloatValue;
                        if (area2Value != null)
                        {
                            xArea2 = area2Value.Value;
                        }
                    }
                    var strainRatio = Calculate(xArea1, xArea2);
                    foreach (var calOutput in Outputs)
                    {
                        if (string.Equals(calOutput.Name, "B/A"))
                        {
                            this.RefItem.Feature.UpdateValue(calOutput, this.RoundValue(strainRatio));
                            break; 
                        }
                    } 
                }
            }

            /// <summary>
            /// Returns d2 / d1, so areas 4 and 6 give 1.5. With d1 equal to 0, floating-point
            /// division gives infinity, or NaN when d2 is also 0, rather than throwing.
            /// </summary>
            public static double Calculate(double d1, double d2)
            {
                return d2 / d1;
            }
        }


    }
}
