/*
 * Builds the configuration tree for measurement items: each factory returns a MeasureMetaSection
 * of type Item whose string attributes hold the base type and optional settings, with a child
 * Calculator section holding outputs, units and processors. CreateItem is the general builder that
 * most of the other factories call, then adjust the returned section by setting attributes or
 * adding child items. AddProcess attaches the GAEDD processor, and optionally EFWProcessor, to a
 * calculator whenever an item names a referenced output. No state is shared between calls beyond
 * the DbCodeKey constant, so every call yields a new, independent tree.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            /// <summary>The attribute holding an item's code in the report database.</summary>
            private const string DbCodeKey = "DbCode";

            /// <summary>
            /// Builds one item section from many optional settings; any setting left null or empty
            /// adds nothing, so a call with only id and baseType gives an item with just its base
            /// type attribute and no children. The item gets at most one Calculator child: it is
            /// created for outputs or refOutputItem and then reused by every later output-related
            /// step.
            /// </summary>
            private MeasureMetaSection CreateItem(
                string id,
                BaseType baseType,
                string refOutputItem = null,
                string prefix = null,
                string category = null,
                string outputs = null,
                string description = null,
                string coefficient = null,
                Dictionary<string, Unit> outPutsUnit = null,
                IMTType? imtType = null,
                string breifAnnotation = null,
                string primaryOutput = null,
                bool efwProcess = false, RepetitionType? repetitionType = null, 
                Dictionary<string, string> calcArgs = null,
                Dictionary<string, string> outputsBriefDesc=null,
                Dictionary<string, string> outputsDesc = null,
                string dbCode = null,
                Dictionary<string, Unit> unit = null,
                string briefAnnotation = null,
                Dictionary<string, string> deriveFrom = null,
                bool isNeedReCalc = false,
                Dictionary<string, Unit> outputUnit = null,
                Dictionary<string, string> dbCodeConv = null,
                Dictionary<string, string> extendWorkingItems = null)
            {
                // Other names the tissue, flow and Doppler folder builders use for the same settings:
                // units by output, the brief annotation, output descriptions and short output
                // labels. dbCode (the item's code in the report database) is kept as an
                // attribute; isNeedReCalc is not read by any part.
                outPutsUnit = outPutsUnit ?? unit ?? outputUnit;
                // Each ?? chain keeps its first non-null argument. For example, a caller passing
                // both breifAnnotation and briefAnnotation gets breifAnnotation, and outPutsUnit
                // is chosen before unit, which is chosen before outputUnit.
                breifAnnotation = breifAnnotation ?? briefAnnotation;
                outputsDesc = outputsDesc ?? deriveFrom;
                outputsBriefDesc = outputsBriefDesc ?? dbCodeConv ?? extendWorkingItems;

                // The base type attribute is always present; every later optional attribute is
                // checked with IsNullOrEmpty, so an empty string is treated the same as null.
                var itemAttrs = new Dictionary<string, string>
                {
                    {MeasureParam.BaseTypeKey, baseType.ToString()}
                };

                if (!string.IsNullOrEmpty(prefix))
                {
                    itemAttrs.Add(MeasureParam.PrefixKey, prefix);
                }

                if (!string.IsNullOrEmpty(category))
                {
                    itemAttrs.Add(MeasureParam.CategoryKey, category);
                }

                if (!string.IsNullOrEmpty(description))
                {
                    itemAttrs.Add(MeasureParam.DescriptionKey, description);
                }

                if (!string.IsNullOrEmpty(breifAnnotation))
                {
                    itemAttrs.Add(MeasureParam.BriefAnnotationKey, breifAnnotation);
                }

                if (!string.IsNullOrEmpty(coefficient))
                {
                    itemAttrs.Add(MeasureParam.CoefficientKey, coefficient);
                }

                // On a nullable enum that has a value, ToString gives the enum member's name.
                if (imtType.HasValue)
                {
                    itemAttrs.Add(MeasureParam.IMTTypeKey, imtType.ToString());
                }

                if (repetitionType.HasValue)
                {
                    // The repetition value is stored as text from MeasureParamConverters rather
                    // than from the enum's ToString, so whatever reads it must expect that
                    // converter's format.
                    itemAttrs.Add(MeasureParam.RepetitionKey,
                        MeasureParamConverters.ConvertToString(repetitionType.Value));
                }

                if (!string.IsNullOrEmpty(dbCode))
                {
                    itemAttrs.Add(DbCodeKey, dbCode);
                }

                // The item's attributes are fixed here; later steps only add child sections or
                // write into the calculator's attributes.
                var itemSection = new MeasureMetaSection(id, MeasureSectionType.Item, itemAttrs);

                // Add calculator
                if (!string.IsNullOrEmpty(outputs))
                {
                    // With outputs given, the calculator carries the outputs list as its Outputs
                    // attribute, and processors are added only if a referenced output is also
                    // given.
                    var calcAttrs = new Dictionary<string, string>
                    {
                        {MeasureParam.OutputsKey, outputs}
                    };
                    var calcSection = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator, calcAttrs);

                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        AddProcess(ref calcSection, refOutputItem, efwProcess);
                    }

                    itemSection.Add(calcSection);
                }
                else if (!string.IsNullOrEmpty(refOutputItem))
                {
                    // Without outputs, a referenced output still needs a calculator to hold the
                    // processors, so one is made with no Outputs attribute.
                    var calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                    AddProcess(ref calculator, refOutputItem, efwProcess);
                    itemSection.Add(calculator);
                }

                MeasureMetaSection calcOutputSection = null;
                // && binds tighter than ||, so each clause checks that its own dictionary is
                // non-null and non-empty. When any of them is present, the calculator made above
                // is reused; otherwise a bare one is added so the steps below always have a
                // section to write into.
                if (calcArgs != null && calcArgs.Count > 0 
                    || outPutsUnit != null && outPutsUnit.Count > 0 
                    || outputsBriefDesc!=null && outputsBriefDesc.Count>0
                    || outputsDesc != null && outputsDesc.Count > 0
                    || !string.IsNullOrEmpty(primaryOutput))
                {
                    calcOutputSection = itemSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (calcOutputSection == null)
                    {
                        calcOutputSection = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                        itemSection.Add(calcOutputSection);
                    }
                }

                // Add calc arg attr
                if (calcArgs != null && calcArgs.Count > 0)
                {
                    // The OutputsKey entry is skipped so a calcArgs entry cannot replace the
                    // outputs list set from the outputs argument. Other keys are written with the
                    // indexer, so they overwrite any existing value instead of failing on a
                    // duplicate.
                    foreach (var argItem in calcArgs.Where(argItem => argItem.Key != MeasureParam.OutputsKey))
                    {
                        calcOutputSection.Attributes[argItem.Key] = calcArgs[argItem.Key];
                    }
                }

                // Add output
                if (outPutsUnit != null && outPutsUnit.Count > 0)
                {
                    // Each unit entry becomes its own OutPut child named after the output, for
                    // example Volume with unit ML.
                    foreach (var output in outPutsUnit)
                    {
                        var outputsSection = new MeasureMetaSection(output.Key, MeasureSectionType.OutPut)
                        {
                            Attributes = {{MeasureParam.UnitKey, output.Value.ToString()}}
                        };

                        calcOutputSection.Add(outputsSection);
                    }
                }
                // Add output brief description
                if (outputsBriefDesc!=null && outputsBriefDesc.Count > 0)
                {
                    // Brief labels and descriptions below each add separate OutPut sections. An
                    // output named in both the unit and brief dictionaries therefore appears as
                    // two OutPut children with the same name, each holding one attribute.
                    foreach (var output in outputsBriefDesc)
                    {
                        var outputsSection = new MeasureMetaSection(output.Key, MeasureSectionType.OutPut);
                        outputsSection.Attributes.Add(MeasureParam.BriefAnnotationKey, output.Value.ToString());

                        calcOutputSection.Add(outputsSection);
                    }
                }
                // Add output description
                if (outputsDesc != null && outputsDesc.Count > 0)
                {
                    foreach (var output in outputsDesc)
                    {
                        var outputsSection = new MeasureMetaSection(output.Key, MeasureSectionType.OutPut);
                        outputsSection.Attributes.Add(MeasureParam.DescriptionKey, output.Value);

                        calcOutputSection.Add(outputsSection);
                    }
                }
                // Add primary output
                if (!string.IsNullOrEmpty(primaryOutput))
                {
                    // Set last with the indexer, so primaryOutput overrides a PrimaryOutputKey
                    // passed through calcArgs.
                    calcOutputSection.Attributes[MeasureParam.PrimaryOutputKey] = primaryOutput;
                }

                return itemSection;
            }

            /// <summary>
            /// Adds the processor list and processor children to a calculator, and does nothing
            /// when the calculator is null. The section is passed by ref, but only its contents
            /// change; the reference itself is never reassigned.
            /// </summary>
            private void AddProcess(ref MeasureMetaSection calculatorSection, string refOutputItem, bool efwProcessor)
            {
                if (calculatorSection != null)
                {
                    // The Processors attribute is "GAEDD", or "GAEDD;EFWProcessor" when
                    // efwProcessor is true, and it matches the Processor children added below.
                    calculatorSection.Attributes.Add(MeasureParam.ProcessorsKey, efwProcessor
                        ? string.Format("{0}{1}{2}", "GAEDD", ';', "EFWProcessor")
                        : "GAEDD");

                    var gaeddProcessor = new MeasureMetaSection("GAEDD",
                        MeasureSectionType.Processor);
                    gaeddProcessor.Attributes.Add(MeasureParam.IdKey, "GAEDD");
                    // Only the GAEDD processor is told which output it refers to; the EFWProcessor
                    // child gets just its Id.
                    gaeddProcessor.Attributes.Add(MeasureParam.RefOutputItemKey, refOutputItem);
                    calculatorSection.Add(gaeddProcessor);

                    if (efwProcessor)
                    {
                        // The variable is reused for the second processor; the GAEDD section was
                        // already added to the calculator and is not affected.
                        gaeddProcessor = new MeasureMetaSection("EFWProcessor",
                            MeasureSectionType.Processor);
                        gaeddProcessor.Attributes.Add(MeasureParam.IdKey, "EFWProcessor");
                        calculatorSection.Add(gaeddProcessor);
                    }
                }
            }

            /// <summary>
            /// Builds a parent item with two child items under the TwoStraightLine line keys. Both
            /// children share childBaseType and differ only in their descriptions; briefAnno is an
            /// alias that is used only when briefAnnotation is null.
            /// </summary>
            private MeasureMetaSection CreateTwoStraightLine(
                string id,
                BaseType baseType,
                BaseType childBaseType,
                string l1Desc = null,
                string l2Desc = null,
                string refOutputItem = null,
                string prefix = null,
                string category = null,
                string outputs = null,
                Dictionary<string, Unit> outPutsUnit = null,
                string coefficient = null,
                string briefAnnotation = null,
                string briefAnno = null)
            {
                briefAnnotation = briefAnnotation ?? briefAnno;
                // The positional arguments map to refOutputItem, prefix, category, outputs,
                // description (null), coefficient, outPutsUnit, imtType (null) and the brief
                // annotation.
                var parSection = CreateItem(id, baseType, refOutputItem, prefix,
                    category, outputs, null, coefficient, outPutsUnit, null, briefAnnotation);

                // Children
                var childSection = CreateItem(Primitives.TwoStraightLine.Line1Key, childBaseType, description: l1Desc);
                // The children are added in order, Line1 before Line2, so the section's child
                // order follows it.
                parSection.Add(childSection);

                childSection = CreateItem(Primitives.TwoStraightLine.Line2Key, childBaseType, description: l2Desc);
                parSection.Add(childSection);

                return parSection;
            }

            /// <summary>
            /// Builds an item through CreateItem and then records the methods that can be chosen
            /// and the method that is currently used.
            /// </summary>
            private MeasureMetaSection CreateMultiMethodItem(string id, BaseType baseType,
                string availableMethods = null, string refOutputItem = null, string prefix = null,
                string category = null, string outputs = null, string breifAnnotation = null, 
                string workingMethod = null, Dictionary<string, Unit> outPutsUnit = null, string dbCode = null)
            {
                var itemSection = CreateItem(id, baseType, refOutputItem, prefix,
                    category, outputs, null, null, outPutsUnit, null, breifAnnotation, dbCode: dbCode);

                if (!string.IsNullOrEmpty(availableMethods))
                {
                    // The available methods are added with Add, while the working method below
                    // uses the indexer, so the working method overwrites any existing value.
                    itemSection.Attributes.Add(MeasureParam.AvailableMethodsKey, availableMethods);
                }

                if (!string.IsNullOrEmpty(workingMethod))
                {
                    itemSection.Attributes[MeasureParam.WorkingMethodKey] = workingMethod;
                }

                return itemSection;
            }

            /// <summary>
            /// The AC item computes Perimeter, marks it as the primary output, runs both GAEDD and
            /// EFWProcessor on Perimeter, and is flagged as not repeating.
            /// </summary>
            private MeasureMetaSection CreateACItem()
            {
                return CreateItem("AC", MeasureTypes.AC,
                    refOutputItem: "Perimeter", 
                    outputs:"Perimeter", 
                    primaryOutput: "Perimeter",
                    efwProcess:true, 
                    repetitionType: RepetitionType.NotRepeat);
            }

            /// <summary>
            /// Builds an area and perimeter item with its own attribute code instead of CreateItem.
            /// It has no coefficient, IMT or repetition settings, and the primary output is derived
            /// from outputs rather than passed in.
            /// </summary>
            private MeasureMetaSection CreateAreaPerimeter(
                string id,
                BaseType baseType,
                string availableMethods = null,
                string refOutputItem = null,
                string prefix = null,
                string category = null,
                string outputs = null,
                string description = null,
                string breifAnnotation = null, bool efwProcessor = false, string dbCode = null)
            {
                var itemAttrs = new Dictionary<string, string>
                {
                    {MeasureParam.BaseTypeKey, baseType.ToString()}
                };

                if (!string.IsNullOrEmpty(prefix))
                {
                    itemAttrs.Add(MeasureParam.PrefixKey, prefix);
                }

                if (!string.IsNullOrEmpty(category))
                {
                    itemAttrs.Add(MeasureParam.CategoryKey, category);
                }

                if (!string.IsNullOrEmpty(description))
                {
                    itemAttrs.Add(MeasureParam.DescriptionKey, description);
                }

                if (!string.IsNullOrEmpty(breifAnnotation))
                {
                    itemAttrs.Add(MeasureParam.BriefAnnotationKey, breifAnnotation);
                }

                if (!string.IsNullOrEmpty(dbCode))
                {
                    itemAttrs.Add(DbCodeKey, dbCode);
                }

                var itemSection = new MeasureMetaSection(id, MeasureSectionType.Item, itemAttrs);

                // Add calculator
                if (!string.IsNullOrEmpty(outputs))
                {
                    var calcAttrs = new Dictionary<string, string>
                    {
                        {MeasureParam.OutputsKey, outputs}
                    };
                    MeasureMetaSection calcSection = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator, calcAttrs);

                    // Add primary output
                    if (outputs== "Area")
                    {
                        // The primary output is set only on an exact match. For example, outputs
                        // "Area" gives primary Area, whereas a list such as "Area;Perimeter"
                        // leaves no PrimaryOutput attribute.
                        calcSection.Attributes[MeasureParam.PrimaryOutputKey] = "Area";
                    }
                    else if (outputs == "Perimeter")
                    {
                        calcSection.Attributes[MeasureParam.PrimaryOutputKey] = "Perimeter";
                    }

                    if (!string.IsNullOrEmpty(refOutputItem))
                    {
                        AddProcess(ref calcSection, refOutputItem, efwProcessor);
                    }
                    itemSection.Add(calcSection);
                }
                else if (!string.IsNullOrEmpty(refOutputItem))
                {
                    var calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                    AddProcess(ref calculator, refOutputItem, efwProcessor);
                    itemSection.Add(calculator);
                }

                // The available methods are written after the calculator is built; since they are
                // an item attribute, this order does not affect the calculator.
                if (!string.IsNullOrEmpty(availableMethods))
                {
                    itemSection.Attributes.Add(MeasureParam.AvailableMethodsKey, availableMethods);
                }
                return itemSection;
            }

            /// <summary>
            /// Builds Rectocele as two distance lines, Depth and Width, each measured in
            /// centimetres.
            /// </summary>
            private MeasureMetaSection CreateRectocele()
            {
                var item = CreateTwoStraightLine("Rectocele", MeasureTypes.TwoDistanceBase, MeasureTypes.Distance, "Depth",
                    "Width");
                // Only Item children, the two lines, get a Distance calculator in CM; a Calculator
                // child of the parent would be skipped by the type check.
                foreach (var childItem in item)
                {
                    if (childItem.SectionType == MeasureSectionType.Item)
                    {
                        childItem.Add(CreateCalculatorWithOutputUnit("Distance", Unit.CM));
                    }
                }

                return item;
            }

            /// <summary>
            /// Levator hiatus under stress: its parent calculator reports Area in CM2 and Perimeter
            /// in CM, and its two lines D1 and D2 report distances.
            /// </summary>
            private MeasureMetaSection CreateLevatorHiatusStress()
            {
                var item = CreateTwoStraightLine("Levator Hiatus Stress", MeasureTypes.AreaPerimeterTwoDistance, MeasureTypes.Distance, "D1",
                    "D2",
                    outPutsUnit: new Dictionary<string, Unit>
                    {
                        {"Area", Unit.CM2},
                        {"Perimeter", Unit.CM}
                    }, briefAnnotation:"LH Stress");
                // The parent's own Calculator child, created from outPutsUnit, fails the Item
                // check, so only the D1 and D2 lines get a Distance output.
                foreach (var childItem in item)
                {
                    if (childItem.SectionType == MeasureSectionType.Item)
                    {
                        childItem.Add(CreateCalculatorWithOutputUnit("Distance", Unit.CM));
                    }
                }

                return item;
            }

            /// <summary>
            /// %FS is a two-line item whose children are described as LVd and LVs; the caller
            /// chooses both base types.
            /// </summary>
            private MeasureMetaSection CreateFS(BaseType baseType, BaseType childBaseType)
            {
                var item = CreateTwoStraightLine("%FS", baseType, childBaseType,
                    "LVd", "LVs");
                return item;
            }

            /// <summary>
            /// Bladder volume item with prefix Bladder, description "Bladder Vol.", the bladder
            /// coefficient and a Volume output in ML, set to manual working mode.
            /// </summary>
            private MeasureMetaSection CreateBladder()
            {
                // The coefficient is written with the invariant culture so the decimal point is
                // "." whatever the system locale is. With no outputs and no referenced output, the
                // calculator exists only because of the Volume unit.
                var itemSection = CreateItem("Bladder", MeasureTypes.Bladder, 
                    null, "Bladder", null, null, "Bladder Vol.",
                    GeneralFormulas.BladderVolumeCoefficient.ToString(CultureInfo.InvariantCulture),
                    new Dictionary<string, Unit> { { "Volume", Unit.ML } });
                itemSection.Attributes[MeasureParam.WorkingMethodKey] = "Manual";
                return itemSection;
            }

            /// <summary>
            /// The NT item holds only its base type and the manual working method.
            /// </summary>
            private MeasureMetaSection CreateNt()
            {
                var itemSection = CreateItem("NT", MeasureTypes.NT);
                itemSection.Attributes[MeasureParam.WorkingMethodKey] = "Manual";
                return itemSection;
            }

            /// <summary>
            /// Builds an area item whose Area output is primary and is referred to by GAEDD plus
            /// EFWProcessor, with the working method set to Ellipse.
            /// </summary>
            private MeasureMetaSection CreateAxTorFTA(string id)
            {
                var item = CreateAreaPerimeter(id, MeasureTypes.AreaPerimeter, null, refOutputItem: "Area", outputs:"Area", efwProcessor: true);
                item.Attributes[MeasureParam.WorkingMethodKey] = "Ellipse";

                return item;
            }

            /// <summary>
            /// CTAR is a two-area item with a single child item A2.
            /// </summary>
            private MeasureMetaSection CreateCTAR()
            {
                var itemSection = CreateItem("CTAR", MeasureTypes.StenosisTwoArea);
                // A2 is built directly rather than through CreateItem, so it has only the base
                // type and working method attributes and no calculator.
                var child = new MeasureMetaSection("A2", MeasureSectionType.Item);
                child.Attributes[MeasureParam.BaseTypeKey] = MeasureTypes.AreaPerimeter.ToString();
                child.Attributes[MeasureParam.WorkingMethodKey] = "Ellipse";
                itemSection.Add(child);
                return itemSection;
            }

            /// <summary>
            /// ThC is a perimeter item with Perimeter as its primary output and GAEDD as its only
            /// processor, working by Ellipse.
            /// </summary>
            private MeasureMetaSection CreateThc()
            {
                var item = CreateAreaPerimeter("ThC", MeasureTypes.AreaPerimeter, refOutputItem: "Perimeter", outputs: "Perimeter");
                item.Attributes[MeasureParam.WorkingMethodKey] = "Ellipse";
                return item;
            }

            /// <summary>
            /// Returns a bare calculator with one output and its unit, for example Distance in CM,
            /// to add under a child item.
            /// </summary>
            private MeasureMetaSection CreateCalculatorWithOutputUnit(string outputKey, Unit unit)
            {
                var calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                var axOutputSection = new MeasureMetaSection(outputKey, MeasureSectionType.OutPut);
                axOutputSection.Attributes.Add(MeasureParam.UnitKey, unit.ToString());
                calculator.Add(axOutputSection);
                return calculator;
            }

            /// <summary>
            /// A hip item with one Alpha ray child whose starting angle is stored as text.
            /// </summary>
            private MeasureMetaSection CreatHipOneRay(string id, double angleAlpha)
            {
                var itemSection = CreateItem(id, MeasureTypes.HipOneRay);
                var child = CreateItem(HipOneRay.AlphaKey, MeasureTypes.Ray);
                // With the invariant culture, an angle of 60.5 is stored as "60.5" rather than
                // with a locale decimal comma.
                child.Attributes.Add(Ray.InitializeAngleKey, angleAlpha.ToString(CultureInfo.InvariantCulture));
                itemSection.Add(child);
                return itemSection;
            }

            /// <summary>
            /// Like the one-ray item, but with a Beta ray added after Alpha, each ray with its own
            /// starting angle.
            /// </summary>
            private MeasureMetaSection CreateHipTwoRay(string id, double angleAlpha, double angleBeta)
            {
                var itemSection = CreateItem(id, MeasureTypes.HipTwoRay);
                var child = CreateItem(HipOneRay.AlphaKey, MeasureTypes.Ray);
                child.Attributes.Add(Ray.InitializeAngleKey, angleAlpha.ToString(CultureInfo.InvariantCulture));
                var child2 = CreateItem(HipTwoRay.BetaKey, MeasureTypes.Ray);
                child2.Attributes.Add(Ray.InitializeAngleKey, angleBeta.ToString(CultureInfo.InvariantCulture));
                itemSection.Add(child);
                itemSection.Add(child2);
                return itemSection;
            }

            /// <summary>
            /// Produces a three-level tree: the item holds Group and Ungroup two-ray items, and
            /// each of them holds Alpha and Beta rays with the same two starting angles.
            /// </summary>
            private MeasureMetaSection CreateHipTwoAngle(string id, double angleAlpha, double angleBeta)
            {
                var itemSection = CreateItem(id, MeasureTypes.HipTwoAngle);
                var child = CreateHipTwoRay("Group", angleAlpha, angleBeta);
                var child2 = CreateHipTwoRay("Ungroup", angleAlpha, angleBeta);
                itemSection.Add(child);
                itemSection.Add(child2);
                return itemSection;
            }
        }
    }
}
