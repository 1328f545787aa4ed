/*
 * Builds the metadata trees for the obstetric measure items: two-operand ratios, fetal head and
 * abdominal circumferences, the OB distance, bladder volume and curve length. Each builder starts
 * a section with CreateItemMetaSection or CreateItemMetaSectionFull, passing its method
 * alternatives or operand sections as children. Where values must feed processors, it then finds
 * or adds a Calculator child and appends processor sections to it with UpdateChildSections. The
 * calculator must exist before that call, because the processors are attached beneath it rather
 * than beneath the item. Processor sections name their inputs by string ids such as "Distance",
 * "Perimeter", "HC" or "AC".
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Extensions;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        /// <summary>
        /// Chooses the two operand sections by comparing baseType against six ratio types. HC/AC
        /// uses the TwoArea keys, FL/BPD and BPD/OFD use the TwoStraightLine keys, and the other
        /// three use the AreaStraightLine line and area keys. For example, OBRatioFLAC gives an FL
        /// distance under LineKey and an AC section under AreaKey. Any other baseType matches no
        /// branch, so the item is built with an empty child list.
        /// </summary>
        private static MeasureMetaSection CreateOBRatio(BaseType baseType)
        {
            var sectionMetas = new List<MeasureMetaSection>();
            // In this ratio both operands are area-type sections, each of which gets its own
            // processors list.
            if (baseType == OBRatioHCAC) {
                sectionMetas.Add(CreateEFWHCSection(TwoArea.Area1Key, "HC"));
                sectionMetas.Add(CreateEFWACSection(TwoArea.Area2Key, "AC"));
            }
            else if (baseType == OBRatioFLAC) {
                sectionMetas.Add(CreateDistanceSectionWithProcessors(Primitives.AreaStraightLine.LineKey, "FL", "GAEDD", "ValueReferenceProcessor"));
                sectionMetas.Add(CreateEFWACSection(Primitives.AreaStraightLine.AreaKey, "AC"));
            }
            else if (baseType == OBRatioTCDAC) {
                sectionMetas.Add(CreateDistanceSectionWithProcessors(Primitives.AreaStraightLine.LineKey, "TCD", "GAEDD", "ValueReferenceProcessor"));
                sectionMetas.Add(CreateEFWACSection(Primitives.AreaStraightLine.AreaKey, "AC"));
            }
            else if (baseType == OBRatioFLHC) {
                sectionMetas.Add(CreateDistanceSectionWithProcessors(Primitives.AreaStraightLine.LineKey, "FL", "GAEDD", "ValueReferenceProcessor"));
                sectionMetas.Add(CreateEFWHCSection(Primitives.AreaStraightLine.AreaKey, "HC"));
            }
            else if (baseType == OBRatioFLBPD) {
                sectionMetas.Add(CreateDistanceSectionWithProcessors(TwoStraightLine.Line1Key, "FL", "GAEDD", "ValueReferenceProcessor"));
                sectionMetas.Add(CreateDistanceSectionWithProcessors(TwoStraightLine.Line2Key, "BPD", "GAEDD", "ValueReferenceProcessor"));
            }
            else if (baseType == OBRatioBPDOFD) {
                sectionMetas.Add(CreateDistanceSectionWithProcessors(TwoStraightLine.Line1Key, "BPD", "GAEDD", "ValueReferenceProcessor"));
                sectionMetas.Add(CreateDistanceSectionWithProcessors(TwoStraightLine.Line2Key, "OFD", "GAEDD", "ValueReferenceProcessor"));
            }

            // The "Ratio" output is given Unit.Null, so the quotient carries no unit.
            var argumentDict = new Dictionary<string, List<KeyValuePair<string, string>>> {
                { "Ratio", new List<KeyValuePair<string, string>>{CreateUnitArgument(Unit.Null)} }
            };

            // Only the output arguments and the operand sections are supplied here; the remaining
            // optional slots are passed as null.
            return CreateItemMetaSectionFull(baseType, null, null, true, null, argumentDict, sectionMetas);
        }

        /// <summary>
        /// Builds a Distance section with the given id and description, then attaches GAEDD and
        /// ValueReferenceProcessor processor sections under its calculator. valueProcessorTypes
        /// only fills the available-processors argument. The two attached processor sections are
        /// the same in every call, so CreateAC's "ValueReferenceProcessor"-only lists still receive
        /// a GAEDD section.
        /// </summary>
        private static MeasureMetaSection CreateDistanceSectionWithProcessors(string id, string description, params string[] valueProcessorTypes)
        {
            var distanceSectionMeta = CreateItemMetaSection(Distance, id, description, true);

            // The section from CreateItemMetaSection may already contain a calculator, and the
            // first one found is reused. Otherwise a new one keyed CalculatorKey is added, so the
            // processors below always have a parent.
            var calculatorSection = distanceSectionMeta.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculatorSection == null)
            {
                calculatorSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                distanceSectionMeta.Add(calculatorSection);
            }

            var sectionArguments = new List<KeyValuePair<string, string>>()
            {
                CreateAvailableArg(MeasureParam.ProcessorsKey, valueProcessorTypes)
            };
            // The calculator is passed by ref, so the UpdateChildSections call below uses whatever
            // reference UpdateCalculatorSection leaves in the variable.
            UpdateCalculatorSection(ref calculatorSection, sectionArguments, null);

            // The reference processor points at the description, falling back to id when the
            // description is null. For example, ("L1", "APAD") references "APAD", and ("L1", null)
            // references "L1". Both processors read the "Distance" output.
            var processorMetas = new List<MeasureMetaSection>()
            {
                CreateGAProcessorSection("Distance"),
                CreateReferenceMeasureItemProcessorSection(description ?? id, "Distance")
            };
            UpdateChildSections(calculatorSection, processorMetas);

            return distanceSectionMeta;
        }

        /// <summary>
        /// Every GAEDD processor section has the id "GAEDD" and one argument naming the output it
        /// reads, such as "Distance" or "Perimeter".
        /// </summary>
        private static MeasureMetaSection CreateGAProcessorSection(string refoutputId)
        {
            return new MeasureMetaSection("GAEDD", MeasureSectionType.Processor,
                                          new KeyValuePair<string, string>[]
                                              {
                                                  new KeyValuePair<string, string>(MeasureParam.RefOutputItemKey,
                                                                                   refoutputId)
                                              });
        }

        /// <summary>
        /// Gives a ValueReferenceProcessor section two arguments: the measure item it draws its
        /// value from, and the output of this section that value targets.
        /// </summary>
        private static MeasureMetaSection CreateReferenceMeasureItemProcessorSection(string refItemId, string targetOutputId)
        {
            var argList = new[]{
                new KeyValuePair<string,string>(MeasureParam.ReferenceMeasureItemKey,refItemId),
                new KeyValuePair<string, string>(MeasureParam.ReferenceTargetOutputIdKey,targetOutputId)
            };
            var sectionMeta = new MeasureMetaSection("ValueReferenceProcessor", MeasureSectionType.Processor, argList);
            return sectionMeta;
        }

        /// <summary>
        /// Builds the AC operand used by the ratios. It is an AC item with the caller's description
        /// and GAEDD and ValueReferenceProcessor listed as available, plus one "LW" child built
        /// from two distances. A null description is still added as a DescriptionKey attribute,
        /// with a null value.
        /// </summary>
        private static MeasureMetaSection CreateEFWACSection(string id, string description = null)
        {
            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description)
            };

            var sectionArgument = new List<KeyValuePair<string, string>>()
            {
                CreateAvailableArg(MeasureParam.ProcessorsKey, "GAEDD", "ValueReferenceProcessor")
            };

            var sectionMeta = CreateItemMetaSectionFull(AC, id, attributes, false, sectionArgument, null, null);

            // Both axis distances here allow GAEDD and ValueReferenceProcessor, unlike the
            // distances inside CreateAC, which list only ValueReferenceProcessor.
            var childSections = new List<MeasureMetaSection>()
            {
                CreateDistanceSectionWithProcessors("L1", "APAD", "GAEDD", "ValueReferenceProcessor"),
                CreateDistanceSectionWithProcessors("L2", "TAD", "GAEDD", "ValueReferenceProcessor")
            };

            // Reassigning the variable leaves the list already handed to the AC section untouched;
            // this new list describes only the LW child, as "APAD&TAD".
            attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey, string.Format("{0}&{1}","APAD","TAD"))
            };

            var refMeasureList = new List<MeasureMetaSection>()
            {
                CreateItemMetaSectionFull(AreaPerimeterTwoDistance, "LW", attributes, false, null, null, childSections)
            };

            // LW becomes a child of the AC section itself, not of a calculator.
            UpdateChildSections(sectionMeta, refMeasureList);
            return sectionMeta;
        }


        /// <summary>
        /// Builds the HC operand for ratios in the same way as the AC one, with the same available
        /// processors, but with no child sections.
        /// </summary>
        private static MeasureMetaSection CreateEFWHCSection(string id, string description = null)
        {
            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description)
            };

            var sectionArgument = new List<KeyValuePair<string, string>>()
            {
                CreateAvailableArg(MeasureParam.ProcessorsKey, "GAEDD", "ValueReferenceProcessor")
            };

            return CreateItemMetaSectionFull(HC, id, attributes, false, sectionArgument, null, null);
        }

        /// <summary>
        /// Offers an automatic and a manual distance as alternative children. selectedChildId
        /// "Manual" matches the id of the second child, so the manual method is the one
        /// preselected.
        /// </summary>
        private static MeasureMetaSection CreateOBDistance(BaseType baseType)
        {

            var childSectionMetas = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(AutoOBDistance,"Auto", isPrimary:true),
                CreateItemMetaSection(Distance,"Manual", isPrimary:true)
            };
            return CreateItemMetaSection(baseType, childSectionMetas: childSectionMetas, selectedChildId: "Manual");
        }


        /// <summary>
        /// Builds bladder volume with automatic and manual alternatives that both carry the same
        /// volume coefficient.
        /// </summary>
        private static MeasureMetaSection CreatBladder(BaseType baseType)
        {
            // The coefficient is formatted with the invariant culture, so the decimal separator
            // does not depend on the machine's locale.
            var coefficientArgument = new KeyValuePair<string, string>(MeasureParam.CoefficientKey,
                                                                       GeneralFormulas.BladderVolumeCoefficient.ToString(
                                                                           System.Globalization.CultureInfo.
                                                                               InvariantCulture)
                                                                   );


            // Chain is given a lambda that adds the coefficient to the section's attributes, so
            // both children hold the same key and value.
            var item = CreateItemMetaSection(AutoBladder, "Auto", isPrimary: true).Chain(x => x.Attributes.Add(coefficientArgument.Key, coefficientArgument.Value));


            var item2 = CreateItemMetaSection(VolumeThreeDistance, "Manual", isPrimary: true).Chain(x => x.Attributes.Add(coefficientArgument.Key, coefficientArgument.Value));
            var childSectionMetas = new List<MeasureMetaSection>()
            {
                item,item2
            };


            // The "Volume" output is expressed in milliliters.
            var argumentDict = new Dictionary<string, List<KeyValuePair<string, string>>> {
                { "Volume", new List<KeyValuePair<string, string>>{CreateUnitArgument(Unit.Milliliter)} }
            };

            // The working method names the id "Manual", matching the second child.
            var attributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Manual")
            };
            return CreateItemMetaSectionFull(baseType, null, attributes, true, null, argumentDict, childSectionMetas);
        }

        /// <summary>
        /// Builds automatic bladder input from two Rect regions on separate images, one labelled
        /// transverse and one sagittal.
        /// </summary>
        private static MeasureMetaSection CreatAutoBladder(BaseType baseType)
        {
            var childSectionMetas = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(Rect, Primitives.AutoOB.AutoBladder.Image1Key, "Transverse", isPrimary:true), 
                CreateItemMetaSection(Rect, Primitives.AutoOB.AutoBladder.Image2Key, "Sagittal", isPrimary:true) 
            };
            return CreateItemMetaSectionFull(baseType, null, null, true, null, null, childSectionMetas);
        }





        /// <summary>
        /// Builds HC with six alternative methods, with Ellipse as the working method. Only the
        /// Perimeter output is enabled and marked indispensable, and Area is disabled. The
        /// calculator then receives a GAEDD processor on "Perimeter", a reference to "HC" and an
        /// EFWProcessor.
        /// </summary>
        private static MeasureMetaSection CreateHC(BaseType baseType)
        {

            // The child ids ("BpdOfd", "Ellipse", ...) are the strings the WorkingMethodKey
            // attribute refers to, so "Ellipse" below selects the second entry.
            var childSectionMetas = new List<MeasureMetaSection>()
            {
                CreateItemMetaSection(HcBpdOfd,"BpdOfd","BPD&OFD", isPrimary:true),
                CreateItemMetaSection(AreaPerimeterEllipse,"Ellipse", isPrimary:true),
                CreateItemMetaSection(AreaPerimeterPolyline,"Polygon", isPrimary:true),
                CreateItemMetaSection(AreaPerimeterSpline,"Spline", isPrimary:true),
                CreateItemMetaSection(AreaPerimeterTrace,"Trace", isPrimary:true),
                CreateItemMetaSection(AutoPerimeter,"Auto", isPrimary:true)

            };


            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Ellipse")
            };

            var sectionArgument = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.OutputsKey, "Perimeter"),
                CreateAvailableArg(MeasureParam.ProcessorsKey, "GAEDD", "EFWProcessor")
            };


            // Booleans are stored as invariant strings ("False", "True"), so every flag is written
            // with the same casing regardless of locale.
            var argumentDict = new Dictionary<string, List<KeyValuePair<string, string>>>
            {
                {
                    "Area", 
                    new List<KeyValuePair<string, string>>
                        {new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(System.Globalization.CultureInfo.InvariantCulture))}
                },
                {
                    "Perimeter", 
                    new List<KeyValuePair<string, string>>
                         {
                             new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, true.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                             new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(System.Globalization.CultureInfo.InvariantCulture))
                         }
                }
            };
            var sectionMeta = CreateItemMetaSectionFull(baseType, null, attributes, true, sectionArgument, argumentDict, childSectionMetas);

            // This is the same find-or-add step as for distances, done on the HC section so that
            // the processors hang under its calculator.
            var calculatorSection = sectionMeta.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculatorSection == null)
            {
                calculatorSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                sectionMeta.Add(calculatorSection);
            }

            // EFWProcessor is added with no arguments. The GAEDD and reference processors both
            // read the "Perimeter" output named in OutputsKey above.
            var processorMetas = new List<MeasureMetaSection>()
            {
               CreateGAProcessorSection("Perimeter"),
                CreateReferenceMeasureItemProcessorSection("HC", "Perimeter"),
                new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor)
            };



            UpdateChildSections(calculatorSection, processorMetas);


            return sectionMeta;
        }

        /// <summary>
        /// Mirrors CreateHC for AC, but with a two-distance "LW" alternative placed first, ahead of
        /// the five shape methods. Its processors reference "AC" instead of "HC".
        /// </summary>
        private static MeasureMetaSection CreateAC(BaseType baseType)
        {
            // These axis distances list only ValueReferenceProcessor as available. They reference
            // "APAD" and "TAD" through their descriptions.
            var childSectionMetas = new List<MeasureMetaSection>
            {
                CreateDistanceSectionWithProcessors("L1", "APAD", "ValueReferenceProcessor"), 
                CreateDistanceSectionWithProcessors("L2", "TAD", "ValueReferenceProcessor")
            };
            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey, string.Format("{0}&{1}","APAD","TAD"))
            };

            // LW is built from the two distances, with the combined description "APAD&TAD".
            var item = CreateItemMetaSectionFull(AreaPerimeterTwoDistance, "LW", attributes, false, null, null, childSectionMetas);

            // The variable is reused: the distances now sit inside LW, and this list holds the six
            // alternatives passed to the AC section.
            childSectionMetas = new List<MeasureMetaSection>
            {
                item,
                CreateItemMetaSection(AreaPerimeterEllipse, "Ellipse", isPrimary: true), 
                CreateItemMetaSection(AreaPerimeterPolyline, "Polygon", isPrimary: true),
                CreateItemMetaSection(AreaPerimeterSpline, "Spline", isPrimary: true), 
                CreateItemMetaSection(AreaPerimeterTrace, "Trace", isPrimary: true),
                CreateItemMetaSection(AutoPerimeter, "Auto", isPrimary: true)
            };

            // Ellipse is the working method here too, even though LW comes first in the child
            // list.
            attributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Ellipse")
            };

            var sectionArgument = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.OutputsKey, "Perimeter"),
                CreateAvailableArg(MeasureParam.ProcessorsKey, "GAEDD", "EFWProcessor")
            };


            var argumentDict = new Dictionary<string, List<KeyValuePair<string, string>>>
            {
                {"Area", new List<KeyValuePair<string, string>>{new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, false.ToString(System.Globalization.CultureInfo.InvariantCulture))}},
                {
                    "Perimeter", 
                    new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, true.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new KeyValuePair<string, string>(MeasureParam.IndispensableKey, true.ToString(System.Globalization.CultureInfo.InvariantCulture))
                        }
                }
            };
            var sectionMeta = CreateItemMetaSectionFull(baseType, null, attributes, true, sectionArgument, argumentDict, childSectionMetas);

            var calculatorSection = sectionMeta.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
            if (calculatorSection == null)
            {
                calculatorSection = new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                sectionMeta.Add(calculatorSection);
            }

            // These mirror the HC processors. The reference processor points at "AC" and feeds the
            // "Perimeter" output.
            var processorMetas = new List<MeasureMetaSection>()
            {
                CreateGAProcessorSection("Perimeter"),
                CreateReferenceMeasureItemProcessorSection("AC", "Perimeter"),
                new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor)
            };

            UpdateChildSections(calculatorSection, processorMetas);


            return sectionMeta;
        }


        /// <summary>
        /// Builds curve length with four drawing methods: a straight distance, spline, polyline and
        /// trace. Polygon is the working method. The only argument entry relabels the "Distance"
        /// output's description as "Length".
        /// </summary>
        private static MeasureMetaSection CreateCurveLength(BaseType baseType)
        {

            var childSectionMetas = new List<MeasureMetaSection>
            {
                CreateItemMetaSection(Distance, "Distance", isPrimary: true), 
                CreateItemMetaSection(CurveLengthSpline, "Spline", isPrimary: true),
                CreateItemMetaSection(CurveLengthPolyline, "Polygon", isPrimary: true), 
                CreateItemMetaSection(CurveLengthTrace, "Trace", isPrimary: true)
            };

            var attributes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Polygon")
            };
            // Only the "Distance" output is configured, and its sole argument is the description
            // "Length"; no unit or enable flag is set here.
            var argumentDict = new Dictionary<string, List<KeyValuePair<string, string>>>
			                       {
			                           {
			                               "Distance",
			                               new List<KeyValuePair<string, string>>
			                                   {
			                                       new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "Length")
			                                   }
			                               }
			                       };
            return CreateItemMetaSectionFull(baseType, null, attributes, true, null, argumentDict, childSectionMetas);
        }
    }
}
