/*
 * Builds the measurement menu metadata trees for the tissue, flow and tissue time-motion default
 * folders, along with helper factories for composite items. Each folder factory starts from a base
 * folder or a new "General" folder and adds items through CreateItem and the helper builders. It
 * then stores a semicolon-joined list of its direct children's names as the working items and
 * names "Distance" as the default item. Composite items hold their sub-items as children named by
 * constants on the measurement classes. CreateSemiManualTrace then edits the item's calculator
 * section, adding a calculator and output sections when absent, to flag outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Primitives;
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            /// <summary>
            /// Left-ventricle volume items are appended after whatever the shared base folder
            /// already holds, so they come last in the menu order and in the working-items list.
            /// </summary>
            private MeasureMetaSection CreateTissueDefaultFolder()
            {
                var folder = CreateTissueFlowDefaultFolderBase();

                // The item name uses full-width parentheses while the brief annotation uses ASCII
                // ones, so any lookup by name must use the exact characters shown here.
                folder.Add(CreateItem("LV Study（Simple）", MeasureTypes.LvSimpleTissue, briefAnnotation: "LV Study(d&s)"));
                folder.Add(CreateItem("A2C A-L", MeasureTypes.LvSinglePlane));
                folder.Add(CreateItem("A4C A-L", MeasureTypes.LvSinglePlane));
                folder.Add(CreateItem("Bi-plane A2C&A4C A-L", MeasureTypes.LvMultiAreaDistacne,
                    briefAnnotation: "A2C&A4C A-L"));
                folder.Add(CreateItem("Modified Simpson Disc", MeasureTypes.LvSimpson, briefAnnotation: "Mod.Simpson"));
                folder.Add(CreateItem("A2C-Enter Simpson Disc", MeasureTypes.LvSingleSimpson, briefAnnotation: "Simpson(A2C)"));
                folder.Add(CreateItem("A4C-Enter Simpson Disc", MeasureTypes.LvSingleSimpson, briefAnnotation: "Simpson(A4C)"));

                // Walks direct children only, in insertion order. For children A, B, C this builds
                // "A;B;C;", and TrimEnd leaves "A;B;C". An empty folder yields an empty string.
                // TrimEnd strips every trailing semicolon, including any that end the last name.
                var sb = new StringBuilder();
                foreach (var item in folder)
                {
                    sb.Append(item.Name);
                    sb.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sb.ToString().TrimEnd(';');
                // The default item is given by name rather than by reference to a section.
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";
                return folder;
            }

            /// <summary>
            /// The flow folder holds the base folder's items plus a single CFVP item, and its
            /// working items and default are set the same way as the tissue folder's.
            /// </summary>
            private MeasureMetaSection CreateFlowDefaultFolder()
            {
                var folder = CreateTissueFlowDefaultFolderBase();
                folder.Add(CreateItem("CFVP", MeasureTypes.CFVP));

                var sb = new StringBuilder();
                foreach (var item in folder)
                {
                    sb.Append(item.Name);
                    sb.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sb.ToString().TrimEnd(';');
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";
                return folder;
            }

            private MeasureMetaSection CreateMAbRatio()
            {
                // Three semicolon-separated names are passed as one string to the multi-method
                // factory.
                return CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "MDiam;Time;MVelocity");
            }

            /// <summary>
            /// Builds a parent item whose three children are looked up by the FlowAreaByVTI key
            /// constants. With prefix "MV" and otPreFix "LV", the parent is "MVA VTI" with
            /// description "MVA(VTI)". Its children are described as "LVOT Diam", "LVOT VTI" and
            /// "MV VTI".
            /// </summary>
            private MeasureMetaSection CreateFlowAreaByVti(string prefix, string otPreFix)
            {
                // 注意：Item名称不能变化！
                var folder = CreateItem($"{prefix}A VTI", MeasureTypes.FlowAreaByVTI, description:$"{prefix}A(VTI)");
                // The outflow diameter child is a plain distance, while both later children are
                // semi-manual traces that differ only in key and description.
                var child = CreateItem(FlowAreaByVTI.ItemOTDiamKey, MeasureTypes.Distance,
                    description: $"{otPreFix}OT Diam");
                folder.Add(child);
                child = CreateItem(FlowAreaByVTI.ItemOTTraceKey, MeasureTypes.SemiManualTrace,
                    description: $"{otPreFix}OT VTI");
                folder.Add(child);
                child = CreateItem(FlowAreaByVTI.ItemVTITraceKey, MeasureTypes.SemiManualTrace,
                    description:$"{prefix} VTI");
                folder.Add(child);
                return folder;
            }

            /// <summary>
            /// This folder is not built from the shared base, so its working-items list holds
            /// exactly the items added below, starting with "Distance", which is also the default.
            /// </summary>
            private MeasureMetaSection CreateTissueTMDefualtFolder()
            {
                var folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                folder.Add(CreateItem("Distance", MeasureTypes.VerticalDistance, briefAnnotation: "D"));
                folder.Add(CreateItem("Depth", MeasureTypes.MDepth));
                folder.Add(CreateItem("Time", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Slope(Velocity)", MeasureTypes.Slope, outputs:"Slope;Timespan", briefAnnotation:"Slope"));
                folder.Add(CreateItem("HR", MeasureTypes.Hr));
                folder.Add(CreateItem("%Stenosis", MeasureTypes.StenosisTwoVerticalDistance));
                folder.Add(CreateMAbRatio());

                folder.Add(CreateItem("EF", MeasureTypes.Ef));
                folder.Add(CreateItem("LVIDd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPWd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVIDs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPWs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LVPEP", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("LVET", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("MVcf", MeasureTypes.MVcf));
                folder.Add(CreateItem("EPSS", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("D-E Excursion", MeasureTypes.Slope));
                folder.Add(CreateItem("D-E Slope", MeasureTypes.Slope));
                folder.Add(CreateItem("E-F Slope", MeasureTypes.Slope));
                folder.Add(CreateItem("Ao Diam", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("AV Cusp", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LA Diam", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("LA/Ao", MeasureTypes.AbRatioTwoVerticalDistance));
                folder.Add(CreateItem("RVAWd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVIDd", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVAWs", MeasureTypes.VerticalDistance));
                folder.Add(CreateItem("RVIDs", MeasureTypes.VerticalDistance));
                // Paired items reuse names such as "RVIDd" and "RVIDs" for their two
                // sub-measurements, matching names of standalone items in this folder.
                folder.Add(CreateTwoStraightLine("RV Study", MeasureTypes.TwoVerticalDistance,
                    MeasureTypes.VerticalDistance, "RVIDd", "RVIDs"));
                folder.Add(CreateItem("RVPEP", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("RVET", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-TV close", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-TV open", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-PV close", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Q-to-PV open", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("PEd", MeasureTypes.VerticalDistance));
                folder.Add(CreateTwoStraightLine("%IVS", MeasureTypes.AbRatioTwoVerticalDistance,
                    MeasureTypes.VerticalDistance, "IVSd", "IVSs"));
                folder.Add(CreateTwoStraightLine("RVd/LVd", MeasureTypes.AbRatioTwoVerticalDistance,
                    MeasureTypes.VerticalDistance, "RVIDd", "LVIDd"));
                folder.Add(CreateTwoStraightLine("RVs/LVs", MeasureTypes.AbRatioTwoVerticalDistance,
                    MeasureTypes.VerticalDistance, "RVIDs", "LVIDs"));
                folder.Add(CreateTwoStraightLine("MV E/A Ratio", MeasureTypes.AbRatioTwoSlope,
                    MeasureTypes.Slope, "MV Vel E", "MV Vel A", briefAnno: "MV E/A"));
                // The outputs string lists the LV Study results. The unit map forces the mass
                // results to grams. The extra working-items map pairs index names with shorter
                // labels.
                folder.Add(CreateItem("LV Study", MeasureTypes.LvStudyByLineGroup, 
                    outputs: "LV Study;LVEDV;LVESV;SV;CO;CI;LVd Mass;EF;%FS;%IVS;%LVPW",
                    outputUnit: new Dictionary<string, Unit>
                    {
                        { "LVd Mass", Unit.g },
                        { "LVd Mass(ASE)", Unit.g },
                        { "LVs Mass", Unit.g },
                        { "LVs Mass(ASE)", Unit.g }
                    }, 
                    extendWorkingItems: new Dictionary<string, string>
                    {
                        { "LVIDd Index", "LVIDd In" },
                        { "LVIDs Index", "LVIDs In" },
                        { "LVs Mass Index", "LVs Mass In" },
                        { "LVd Mass Index", "LVd Mass In" },
                        { "LVd Mass Index(ASE)", "LVd Mass In(ASE)" },
                        { "LVs Mass Index(ASE)", "LVs Mass In(ASE)" }
                    }));
                folder.Add(CreateItem("LV Study（Simple）", MeasureTypes.LvSimpleTissueTm, briefAnnotation: "LV Study(d&s)"));
                folder.Add(CreateFS(MeasureTypes.StenosisTwoVerticalDistance, MeasureTypes.VerticalDistance));

                // Same name-joining as the other folders, so every item added above, including
                // composite ones, appears once in the working-items list under its top-level name.
                var sb = new StringBuilder();
                foreach (var item in folder)
                {
                    sb.Append(item.Name);
                    sb.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = sb.ToString().TrimEnd(';');
                folder.Attributes[MeasureParam.DefaultItemKey] = "Distance";
                return folder;
            }

            /// <summary>
            /// Builds a parent item with two children named by TwoLocation.Location1Key and
            /// Location2Key. Both children use childBaseType and differ only in their optional
            /// descriptions.
            /// </summary>
            private MeasureMetaSection CreateTwoLocation(string id, BaseType baseType, BaseType childBaseType,
                string l1Desc = null,
                string l2Desc = null, string refOutputItem=null, string prefix = null, string category = null, string outputs = null, Dictionary<string, string> calcArgs = null, string briefAnno = null,
                Dictionary<string, string> paramValues = null, Dictionary<string, Unit> unitOverrides = null, string displayNameOverride = null)
            {
                // The Doppler folder's callers name the calculator arguments paramValues and
                // the shown label displayNameOverride.
                calcArgs = calcArgs ?? paramValues;
                // A value passed under the primary parameter name wins, and the alias is used only
                // when the primary is null.
                briefAnno = briefAnno ?? displayNameOverride;
                // refOutputItem, prefix, category and outputs are passed by position, so their
                // order must match CreateItem's parameter list.
                var item = CreateItem(id, baseType, refOutputItem, prefix, category, outputs, briefAnnotation: briefAnno,
                    calcArgs: calcArgs, outPutsUnit: unitOverrides);
                var child = CreateItem(TwoLocation.Location1Key, childBaseType, description: l1Desc);
                item.Add(child);
                child = CreateItem(TwoLocation.Location2Key, childBaseType, description: l2Desc);
                item.Add(child);
                return item;
            }

            private MeasureMetaSection CreateVelocityTrace(string id)
            {
                // "Trace" is listed first as an output, and no primary output or placeholder
                // removal is requested, so the item is returned exactly as CreateItem builds it.
                const string outputs = "Trace;TAMAX;TAMEAN;MPG;MMPG;VTI";
                return CreateSemiManualTrace(id, outputs);
            }
            private MeasureMetaSection CreatePulsatilityIndexTrace(string id, string description = null, string refOutputItem=null)
            {
                // "PI" is marked as the required output, and removePlaceHolder is true, so the
                // "Trace" output is disabled even though it is not in this outputs list.
                const string outputs = "PI;PS;ED;TAMAX";
                // A null or empty description falls back to the item id.
                if(string.IsNullOrEmpty(description)) { description = id; }
                return CreateSemiManualTrace(id, outputs, "PI", true, description, refOutputItem: refOutputItem);
            }

            /// <summary>
            /// Creates the trace item, then optionally edits its calculator section. Both edits
            /// find the first child of Calculator type, or add a new one named "Calculator", and
            /// then find or add an output section by name before setting attributes.
            /// </summary>
            private MeasureMetaSection CreateSemiManualTrace(string id, string outputs=null, string primaryOutput =null, bool removePlaceHolder=false, string description =null, string briefAnnotation = null, string refOutputItem =null)
            {
                var item = CreateItem(id, MeasureTypes.SemiManualTrace, refOutputItem, outputs: outputs, description: description, briefAnnotation: briefAnnotation, primaryOutput:primaryOutput);
                // With primaryOutput "PI", the output section named "PI" is found or created and
                // its indispensable attribute is set to "True".
                if (!string.IsNullOrEmpty(primaryOutput))
                {
                    var calculator = item.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (calculator == null)
                    {
                        calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                        item.Add(calculator);
                    }
                    var output = calculator.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == primaryOutput);
                    if (output == null)
                    {
                        output = new MeasureMetaSection(primaryOutput, MeasureSectionType.OutPut);
                        calculator.Add(output);
                    }
                    // bool.ToString gives "True" or "False", and these strings are what get stored
                    // in the attributes.
                    output.Attributes[MeasureParam.IndispensableKey] = true.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                var placeHolderOutput = "Trace";
                if (removePlaceHolder)
                {
                    // The calculator is looked up again because the primary-output step may have
                    // just added it, and reusing it prevents a second calculator section.
                    var calculator = item.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator);
                    if (calculator == null)
                    {
                        calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                        item.Add(calculator);
                    }
                    var output = calculator.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == placeHolderOutput);
                    if (output == null)
                    {
                        output = new MeasureMetaSection(placeHolderOutput, MeasureSectionType.OutPut);
                        calculator.Add(output);
                    }
                    // The "Trace" output is kept as a section but marked as neither a placeholder
                    // nor enabled.
                    output.Attributes[MeasureParam.PlaceholderKey] = false.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    output.Attributes[MeasureParam.IsEnabledKey] = false.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return item;
            }
        }
    }
}
