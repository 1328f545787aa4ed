/*
 * Builds the default folder of measurement item definitions, titled "General", for the partial
 * ItemsConfiguration class. The one method creates a new Folder-type MeasureMetaSection and fills
 * it through sibling factory helpers: CreateItem, CreateMultiMethodItem, CreateAreaPerimeter and
 * builders for single items such as CreateBladder, CreateNt or CreateCTAR. It then returns the
 * filled section. The APTD entry is the only one given a nested subsection here: a calculator
 * section that points at a processor section. Many helper arguments are positional, so the meaning
 * of each literal is set by the parameter order of the helper it is passed to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alsaren.Modules.MeasureModule.Formulas;
using ValueUnit = Alsaren.Infrastructure.Enums.Unit;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            #region 分类加载测量项目
            /// <summary>
            ///     TissueFlow测量项目默认配置
            /// </summary>
            /// <returns>测量项目配置</returns>
            private MeasureMetaSection CreateTissueFlowDefaultFolderBase()
            {
                // The folder is created on each call, so every caller gets its own section object
                // to hold the items added below.
                var folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                // The eight nulls skip optional parameters so that "D" lands in the eleventh
                // argument slot. The later Ao, MV, TV, PV and Sys Vein items and the IMT items put
                // their short strings in that same slot. Adding or reordering CreateItem
                // parameters before that slot would silently move all of them.
                folder.Add(CreateItem("Distance", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "D"));
                folder.Add(CreateItem("Depth", MeasureTypes.Depth));
                // The third argument is a semicolon-separated list of method names for one item.
                // Cervix L/W/H use the same list with "Distance" in front, and Volume uses a
                // different list.
                folder.Add(CreateMultiMethodItem("Curve Length", MeasureTypes.CurveLength, "Spline;Trace;Polygon",
                    dbCode: "Curve"));
                // Perimeter and Area share the AreaPerimeter type and pass no method list. Only
                // their dbCode differs, and that alone separates the two results.
                folder.Add(CreateAreaPerimeter("Perimeter", MeasureTypes.AreaPerimeter, dbCode: "Perimeter"));
                folder.Add(CreateAreaPerimeter("Area", MeasureTypes.AreaPerimeter, dbCode: "Area"));
                // The six volume methods listed here are repeated verbatim for "Volume d" and
                // "Volume s" further down, so a change to one list does not carry over to the
                // others.
                folder.Add(CreateMultiMethodItem("Volume", MeasureTypes.Volume,
                    "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace"));
                folder.Add(CreateItem("Angle", MeasureTypes.Angle));
                folder.Add(CreateItem("%Stenosis", MeasureTypes.Stenosis));
                folder.Add(CreateMultiMethodItem("A/B Ratio", MeasureTypes.AbRatio, "Area;Diam"));

                // Same positional layout as Distance above: nine leading arguments after the name,
                // with the short string in the eleventh slot.
                folder.Add(CreateItem("Aorta Diameter", MeasureTypes.Distance, null, null, null, null, null, null, null,
                    null, "Ao D"));
                folder.Add(CreateItem("Renal Len.(L)", MeasureTypes.Distance));
                folder.Add(CreateItem("Renal Len.(R)", MeasureTypes.Distance));
                // The left and right renal volumes pass the same fourth argument and dbCode. The
                // name is the only thing that tells them apart. Spleen Vol. passes no fourth
                // argument.
                folder.Add(CreateItem("Renal Vol.(L)", MeasureTypes.VolumeThreeDistance, null, "Renal", dbCode: "Volume"));
                folder.Add(CreateItem("Renal Vol.(R)", MeasureTypes.VolumeThreeDistance, null, "Renal", dbCode: "Volume"));
                folder.Add(CreateItem("Spleen Vol.", MeasureTypes.VolumeThreeDistance, dbCode: "Volume"));
                folder.Add(CreateBladder());
                folder.Add(CreateItem("Prostate", MeasureTypes.VolumeThreeDistance, null, "Prostate", dbCode: "Volume"));
                // GS and CRL pass "Distance" as the third argument, like most of the obstetric
                // distances below. Only GS also sets dbCode to "Distance".
                folder.Add(CreateItem("GS", MeasureTypes.GS, "Distance", dbCode: "Distance")); // Gestational Sac
                folder.Add(CreateItem("YS", MeasureTypes.Distance)); //Yolk Sac
                folder.Add(CreateItem("CRL", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("UT", MeasureTypes.VolumeThreeDistance, null, "UT", dbCode: "Volume")); //Uterus
                folder.Add(CreateItem("En.", MeasureTypes.Distance)); //Endometrium
                folder.Add(CreateMultiMethodItem("Cervix L", MeasureTypes.CurveLength, "Distance;Spline;Trace;Polygon"));
                folder.Add(CreateMultiMethodItem("Cervix W", MeasureTypes.CurveLength, "Distance;Spline;Trace;Polygon"));
                folder.Add(CreateMultiMethodItem("Cervix H", MeasureTypes.CurveLength, "Distance;Spline;Trace;Polygon"));
                folder.Add(CreateItem("Nasal Bone", MeasureTypes.Distance));
                folder.Add(CreateItem("Lat Ventricle", MeasureTypes.Distance));
                folder.Add(CreateItem("Internal os", MeasureTypes.Distance));
                folder.Add(CreateItem("Cardiac Axis", MeasureTypes.CardiacAxis)); //Cardiac Axis
                folder.Add(CreateItem("OV", MeasureTypes.VolumeThreeDistance, null, "OV", dbCode: "Volume")); //Ovary
                // BPD, OFD, HC and FL all pass RepetitionType.NotRepeat in the fourteenth slot.
                // The boolean before it is true for BPD and FL and false for OFD and HC. Keep both
                // positions aligned if CreateItem's parameter list changes.
                folder.Add(CreateItem("BPD", MeasureTypes.OBDistance, "Distance", null, null, null, null, null, null, null,
                    null, null, true, RepetitionType.NotRepeat));
                folder.Add(CreateItem("OFD", MeasureTypes.OBDistance, "Distance", null, null, null, null, null, null, null,
                    null, null, false, RepetitionType.NotRepeat));
                folder.Add(CreateItem("HC", MeasureTypes.HC, null, null, null, null, null, null, null, null, null, null,
                    false, RepetitionType.NotRepeat));
                folder.Add(CreateItem("CD", MeasureTypes.Distance, "Distance")); //Cephalaic Diameter
                folder.Add(CreateItem("TCD", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("CM", MeasureTypes.Distance)); //Cisterna Magna
                // "BOD" goes in the seventh argument slot, not the eleventh slot used by the short
                // strings elsewhere, so it reaches a different CreateItem parameter.
                folder.Add(CreateItem("BD", MeasureTypes.Distance, "Distance", null, null, null, "BOD")); //Binocular Diameter
                folder.Add(CreateItem("OOD", MeasureTypes.Distance, "Distance")); //Outer Orbit-Orbit Distance
                folder.Add(CreateItem("IOD", MeasureTypes.Distance, "Distance")); //Inter Orbit-Orbit Distance
                folder.Add(CreateItem("HL", MeasureTypes.Distance, "Distance")); //Humerus Length
                folder.Add(CreateItem("FL", MeasureTypes.OBDistance, "Distance", null, null, null, null, null, null, null,
                    null, null, true, RepetitionType.NotRepeat));
                folder.Add(CreateItem("APAD", MeasureTypes.Distance, "Distance")); //Abdomen APAD
                folder.Add(CreateItem("TAD", MeasureTypes.Distance, "Distance")); //Abdomen TAD
                folder.Add(CreateACItem());
                // APTD is held in a local variable, not added directly, so that a calculator
                // subsection can be attached before the item goes into the folder.
                var aptd = CreateItem("APTD", MeasureTypes.Distance, "Distance");
                // The calculator's processors attribute and the processor's id attribute below
                // hold the same string, "EFWProcessor", and that equal value is what pairs the two
                // sections. Renaming one without the other breaks the link.
                var calculator = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                calculator.Attributes.Add(MeasureParam.ProcessorsKey, "EFWProcessor");
                var efwProcessor = new MeasureMetaSection("EFWProcessor", MeasureSectionType.Processor);
                efwProcessor.Attributes.Add(MeasureParam.IdKey, "EFWProcessor");
                // The processor section is nested inside the calculator, and the calculator inside
                // the APTD item. So the chain runs folder → APTD → Calculator → EFWProcessor.
                calculator.Add(efwProcessor);
                aptd.Add(calculator);
                folder.Add(aptd);
                // isNeedReCalc is set to true for exactly three items: TTD, THD and SL. Every
                // other item here leaves it at the helper's default.
                folder.Add(CreateItem("TTD", MeasureTypes.Distance, "Distance", isNeedReCalc: true));
                // AxT and FTA are built by one shared helper, and only the name passed to it
                // differs.
                folder.Add(CreateAxTorFTA("AxT"));
                folder.Add(CreateAxTorFTA("FTA"));
                folder.Add(CreateItem("THD", MeasureTypes.Distance, "Distance", isNeedReCalc: true));
                folder.Add(CreateItem("CTDR", MeasureTypes.StenosisTwoDistance)); //Carotid Total Diameter Right
                folder.Add(CreateCTAR());
                folder.Add(CreateItem("SL", MeasureTypes.Distance, "Distance", isNeedReCalc: true));
                folder.Add(CreateThc());
                folder.Add(CreateItem("ULNA", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("RAD", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("TIB", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("FIB", MeasureTypes.Distance, "Distance"));
                folder.Add(CreateItem("Ft", MeasureTypes.Distance, "Distance")); //Foot Length
                folder.Add(CreateItem("PT", MeasureTypes.Distance));
                // AFI uses its own measure type. Any handling beyond the item definition belongs
                // to that type, not to this folder.
                folder.Add(CreateItem("AFI", MeasureTypes.Afi)); //Amniotic Fluid Index
                folder.Add(CreateMultiMethodItem("Volume d", MeasureTypes.Volume,
                    "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace")); //Volume Diastole
                folder.Add(CreateMultiMethodItem("Volume s", MeasureTypes.Volume,
                    "L;Ellipse;LW;LWH;AreaStraightLine;AreaPerimeterTrace")); // Volume Systole
                folder.Add(CreateItem("LVIDd", MeasureTypes.Distance)); // LV Diameter Diastole
                folder.Add(CreateItem("LVPWd", MeasureTypes.Distance)); // LV Post-wall Diameter Diastole
                folder.Add(CreateItem("LVIDs", MeasureTypes.Distance)); // LV Diameter Systole
                folder.Add(CreateItem("LVPWs", MeasureTypes.Distance)); // LV Post-wall Diameter Systole
                folder.Add(CreateItem("LVd Major", MeasureTypes.Distance));
                folder.Add(CreateItem("LVd Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("LVs Major", MeasureTypes.Distance));
                folder.Add(CreateItem("LVs Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("LVOT Diam", MeasureTypes.Distance)); // LVOT Diameter

                // dbCode here is a semicolon-separated list of eleven result names starting with
                // "LV Study". The unit map sets ValueUnit.None for four mass results, but only
                // "LVd Mass" also appears in the dbCode list. The dbCodeConv map gives a shorter
                // name for each of six index results; for example, "LVd Mass Index(ASE)" becomes
                // "LVd Mass In(ASE)".
                folder.Add(CreateItem("LV Study", MeasureTypes.LvStudy, dbCode:
                    "LV Study;LVEDV;LVESV;SV;CO;CI;LVd Mass;EF;%FS;%IVS;%LVPW", unit:
                    new Dictionary<string, ValueUnit>
                    {
                        {"LVd Mass", ValueUnit.None},
                        {"LVd Mass(ASE)", ValueUnit.None},
                        {"LVs Mass", ValueUnit.None},
                        {"LVs Mass(ASE)", ValueUnit.None}
                    }, dbCodeConv: new Dictionary<string, string>
                    {
                        {"LVIDd Index","LVIDd In"},
                        {"LVIDs Index","LVIDs In"},
                        {"LVs Mass Index","LVs Mass In"},
                        {"LVd Mass Index","LVd Mass In"},
                        {"LVd Mass Index(ASE)","LVd Mass In(ASE)"},
                        {"LVs Mass Index(ASE)","LVs Mass In(ASE)"}
                    }));
                // Each cardiac area from here on passes "Spline;Trace;Polygon" as its method list
                // with dbCode "Area". The general Area item above passes no method list at all.
                folder.Add(CreateAreaPerimeter("A2C LVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("A2C LVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("A4C LVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("A4C LVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("S LVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("S LVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("Endo LVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("Endo LVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("Epi LVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("Epi LVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                folder.Add(CreateAreaPerimeter("LVOT Area", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area"));
                // The four ventricular and four atrial EDV/ESV items use AreaStraightLine, and
                // each overrides only the "Volume" result to Milliliter. Any other result of that
                // type keeps whatever unit the helper or type gives it.
                folder.Add(CreateItem("A2C LVEDV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A4C LVEDV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A2C LVESV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A4C LVESV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                // MV, TV and PV annulus diameters and the aortic segment diameters all use the
                // null-padded layout, with the short string in the eleventh slot.
                folder.Add(CreateItem("MV Ann Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "MV Ann D")); // LV Mitral Valve Annulus Major Diameter
                folder.Add(CreateItem("EPSS", MeasureTypes.Distance)); // LV E-Point Septal Separation
                folder.Add(CreateItem("MR Radius", MeasureTypes.Distance)); // LV Mitral Regurgitation Jet Radius
                folder.Add(CreateItem("Ao Diam", MeasureTypes.Distance)); // LVOT Aorta Diameter
                folder.Add(CreateItem("Ao Arch Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "Ao Arch D")); // LVOT Aorta Arch Diameter
                folder.Add(CreateItem("Ao Asc Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "Ao Asc D")); // LVOT Aorta Asc Diameter
                folder.Add(CreateItem("Ao Desc Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "Ao Desc D")); // LVOT Aorta Desc Diameter
                folder.Add(CreateItem("Ao lsthmus", MeasureTypes.Distance)); // LVOT Aorta Isthmus Diameter
                folder.Add(CreateItem("Ao ST Junct", MeasureTypes.Distance)); // LVOT Aorta Sino Tubular Junction Diameter
                folder.Add(CreateItem("AV_Diam", MeasureTypes.Distance)); // LVOT Aortic Valve Diameter
                folder.Add(CreateItem("AV_Cusp", MeasureTypes.Distance)); // LVOT Aortic Valve Cusp
                folder.Add(CreateAreaPerimeter("AVA", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LVOT AV Area
                folder.Add(CreateAreaPerimeter("Trans AVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LVOT Transventricular AV Area Diastole
                folder.Add(CreateAreaPerimeter("Trans AVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LVOT Transventricular AV Area Systole
                // AR Radius is built as an AreaPerimeter item with dbCode "Area", while MR, TR and
                // PR Radius are plain Distance items.
                folder.Add(CreateAreaPerimeter("AR Radius", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LVOT Aortic Regurgitation Radius
                folder.Add(CreateItem("LA_Diam", MeasureTypes.Distance)); // LA Atrium Diameter
                folder.Add(CreateItem("LAd Major", MeasureTypes.Distance));
                folder.Add(CreateItem("LAd Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("LAs Major", MeasureTypes.Distance));
                folder.Add(CreateItem("LAs Minor", MeasureTypes.Distance));
                folder.Add(CreateAreaPerimeter("LAAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LA Atrium Area Diastole
                folder.Add(CreateAreaPerimeter("LAAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // LA Atrium Area Systole
                folder.Add(CreateItem("A2C LAEDV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A2C LAESV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A4C LAEDV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("A4C LAESV", MeasureTypes.AreaStraightLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Volume", ValueUnit.Milliliter}
                }));
                folder.Add(CreateItem("RVAWd", MeasureTypes.Distance)); // RV Anterior Wall Diameter Diastole
                folder.Add(CreateItem("RVIDd", MeasureTypes.Distance)); // RV Anterior ID Diameter Diastole
                folder.Add(CreateItem("RVAWs", MeasureTypes.Distance)); // RV Anterior Wall Diameter Systole
                folder.Add(CreateItem("RVIDs", MeasureTypes.Distance)); // RV Anterior ID Diameter Systole
                folder.Add(CreateItem("RVd Major", MeasureTypes.Distance));
                folder.Add(CreateItem("RVd Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("RVs Major", MeasureTypes.Distance));
                folder.Add(CreateItem("RVs Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("RVOT Diam", MeasureTypes.Distance)); // RVOT Diameter
                folder.Add(CreateItem("LPA Diam", MeasureTypes.Distance)); // RVOT Left Pulmonary Artery Diameter
                folder.Add(CreateItem("RPA Diam", MeasureTypes.Distance)); // RVOT Right Pulmonary Artery Diameter
                folder.Add(CreateItem("MPA Diam", MeasureTypes.Distance)); // RVOT Main Pulmonary Artery Diameter
                folder.Add(CreateAreaPerimeter("RVAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // Ellipsonid Base RV Area Diastole
                folder.Add(CreateAreaPerimeter("RVAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // Ellipsonid Base RV Area Systole
                folder.Add(CreateAreaPerimeter("LPAA", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RVOT LPA Area
                folder.Add(CreateAreaPerimeter("RPAA", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RVOT RPA Area
                // Like MV Ann Diam, this item uses the nine-argument padding with the short string
                // in the eleventh slot.
                folder.Add(CreateItem("TV Ann Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "TV Ann D")); // RVOT Tricuspid Valve Annulus Major Diameter
                folder.Add(CreateAreaPerimeter("TVA", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RVOT TV Area
                folder.Add(CreateItem("TR Radius", MeasureTypes.Distance)); // RVOT Tricuspid Regurgitation Jet Radius
                folder.Add(CreateItem("Pulmonic Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "PV D")); // RVOT Pulmonic Valve Diameter
                folder.Add(CreateItem("PV Ann Diam", MeasureTypes.Distance, null, null, null, null, null, null, null, null,
                    "PV Ann D")); // RVOT Pulmonic Valve Annulus Major Diameter
                folder.Add(CreateAreaPerimeter("PVA", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RVOT PV Area
                folder.Add(CreateItem("PR Radius", MeasureTypes.Distance)); // RVOT Pulmonic Regurgitation Jet Radius
                folder.Add(CreateItem("RAd Major", MeasureTypes.Distance));
                folder.Add(CreateItem("RAd Minor", MeasureTypes.Distance));
                folder.Add(CreateItem("RAs Major", MeasureTypes.Distance));
                folder.Add(CreateItem("RAs Minor", MeasureTypes.Distance));
                folder.Add(CreateAreaPerimeter("RAAd", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RA Atrium Area Diastole
                folder.Add(CreateAreaPerimeter("RAAs", MeasureTypes.AreaPerimeter, "Spline;Trace;Polygon",
                    dbCode: "Area")); // RA Atrium Area Systole
                folder.Add(CreateItem("IVC Diam", MeasureTypes.Distance)); // IVC Diameter
                folder.Add(CreateItem("Systemic Vein Diam", MeasureTypes.Distance, null, null, null, null, null, null, null,
                    null, "Sys Vein D")); // Systemic Vein Diameter
                folder.Add(CreateItem("PDA Diam", MeasureTypes.Distance)); // Patent Ductus Arteriosus Diameter
                folder.Add(CreateItem("PFO Diam", MeasureTypes.Distance)); // Foramen Ovale Diameter
                folder.Add(CreateItem("VSD Diam", MeasureTypes.Distance)); // Ventricular Septal Defect Diameter
                folder.Add(CreateItem("ASD Diam", MeasureTypes.Distance)); // Atrial Septal Defect Diameter
                folder.Add(CreateItem("PEd", MeasureTypes.Distance)); // Pericardial Effusion Thickness Diastole
                folder.Add(CreateItem("%IVS", MeasureTypes.IvsThck)); // IVS Thickened
                // The last two arguments name items defined earlier in this folder: RVIDd, RVIDs,
                // LVIDd and LVIDs. Renaming any of those items without updating these strings
                // would leave the ratios pointing at names that no item in this folder carries.
                folder.Add(CreateTwoStraightLine("RVd/LVd", MeasureTypes.AbRatioTwoDistance, MeasureTypes.Distance,
                    "RVIDd", "LVIDd"));
                folder.Add(CreateTwoStraightLine("RVs/LVs", MeasureTypes.AbRatioTwoDistance, MeasureTypes.Distance,
                    "RVIDs", "LVIDs"));
                // CreateFS gets the same pair of measure types as the ratios above. CTDR further
                // up also uses StenosisTwoDistance but is built with plain CreateItem.
                folder.Add(CreateFS(MeasureTypes.StenosisTwoDistance, MeasureTypes.Distance)); // LVOT LV Fractional Shortening
                // OV(L) and OV(R) pass "OV " with a trailing space as the fourth argument, while
                // the earlier OV item passes "OV". The two strings are not equal, so anything that
                // compares them sees different values.
                folder.Add(CreateItem("OV(L)", MeasureTypes.VolumeThreeDistance, null, "OV ", dbCode: "Volume"));
                folder.Add(CreateItem("OV(R)", MeasureTypes.VolumeThreeDistance, null, "OV ", dbCode: "Volume"));
                // Positional arguments: the method list is "L;LW;LWH", the seventh slot holds
                // "Volume;Avg", and the tenth slot is a unit map that sets only the "Avg" result
                // to Millimeter.
                folder.Add(CreateMultiMethodItem("Follicle(L)", MeasureTypes.Volume, "L;LW;LWH", null, null, null,
                    "Volume;Avg", null, null, new Dictionary<string, ValueUnit>() { { "Avg", ValueUnit.Millimeter } }));
                folder.Add(CreateMultiMethodItem("Follicle(R)", MeasureTypes.Volume, "L;LW;LWH", null, null, null,
                    "Volume;Avg", null, null, new Dictionary<string, ValueUnit>() { { "Avg", ValueUnit.Millimeter } }));
                // BNR, BNS, UTDMAX and RADMAX share DepthToBaseLine. Only UTDMAX and RADMAX
                // override the "Distance" unit to Centimeter.
                folder.Add(CreateItem("BNR", MeasureTypes.DepthToBaseLine));
                folder.Add(CreateItem("BNS", MeasureTypes.DepthToBaseLine));
                folder.Add(CreateItem("BND", MeasureTypes.Bnd));
                folder.Add(CreateItem("DWT", MeasureTypes.ThreeDistanceMean));
                folder.Add(CreateItem("RUV", MeasureTypes.ResidualUrine));
                folder.Add(CreateItem("UTDMAX", MeasureTypes.DepthToBaseLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Distance", ValueUnit.Centimeter}
                }));
                folder.Add(CreateItem("RADMAX", MeasureTypes.DepthToBaseLine, unit: new Dictionary<string, ValueUnit>
                {
                    {"Distance", ValueUnit.Centimeter}
                }));
                folder.Add(CreateRectocele());
                folder.Add(CreateLevatorHiatusStress());
                folder.Add(CreateItem("TJS", MeasureTypes.StenosisTwoDistance));
                folder.Add(CreateItem("PSAD", MeasureTypes.PSAD));
                // The left hip items use plain CreateItem. The right ones go through dedicated
                // helpers that take extra numeric arguments, so the two sides are configured
                // differently.
                folder.Add(CreateItem("HIP(α) L", MeasureTypes.HipOneRay));
                folder.Add(CreatHipOneRay("HIP(α) R", -45));
                folder.Add(CreateItem("HIP(αβ) L", MeasureTypes.HipTwoAngle));
                folder.Add(CreateHipTwoAngle("HIP(αβ) R", -45, 45));
                folder.Add(CreateItem("ACT L", MeasureTypes.Distance));
                folder.Add(CreateItem("ACT R", MeasureTypes.Distance));
                // IMTType.Ant or IMTType.Post fills the tenth slot, which is null for the other
                // padded items, and the eleventh slot holds the short string. The plain "CCA IMT
                // L/R" items below use AutoIMTBilateral and pass neither.
                folder.Add(CreateItem("Ant.CCA IMT L", MeasureTypes.IMT, null, null, null, null, null, null, null,
                    Models.AdditionalFeatures.AutoMeasure.IMTType.Ant, "IMT L(Ant)"));
                folder.Add(CreateItem("Ant.CCA IMT R", MeasureTypes.IMT, null, null, null, null, null, null, null,
                    Models.AdditionalFeatures.AutoMeasure.IMTType.Ant, "IMT R(Ant)"));
                folder.Add(CreateItem("Post.CCA IMT L", MeasureTypes.IMT, null, null, null, null, null, null, null,
                    Models.AdditionalFeatures.AutoMeasure.IMTType.Post, "IMT L(Post)"));
                folder.Add(CreateItem("Post.CCA IMT R", MeasureTypes.IMT, null, null, null, null, null, null, null,
                    Models.AdditionalFeatures.AutoMeasure.IMTType.Post, "IMT R(Post)"));
                folder.Add(CreateItem("CCA IMT L", MeasureTypes.AutoIMTBilateral));
                folder.Add(CreateItem("CCA IMT R", MeasureTypes.AutoIMTBilateral));
                folder.Add(CreateNt()); //Nuchal Thickness
                folder.Add(CreateItem("NF", MeasureTypes.Distance)); //Nuchal Fold
                folder.Add(CreateItem("Vas Plaque", MeasureTypes.VasPlaques)); //Vascular Plaque
                folder.Add(CreateItem("AP", MeasureTypes.Distance)); // Abdomen Perimeter Ratio
                // The coefficient is formatted with the invariant culture, so its decimal
                // separator is always a period. Under a culture that writes decimals with a comma,
                // such as German, plain ToString would give a comma, and a string that is parsed
                // back with invariant rules could then fail or come out wrong.
                folder.Add(CreateItem("Thyroid Vol.(L)", MeasureTypes.VolumeThreeDistance, null, "Thyroid", null,
                    "Volume", null, GeneralFormulas.ThyroidVolumeCoefficient.ToString(CultureInfo.InvariantCulture),
                    null, null, "TH Vol.(L)"));
                folder.Add(CreateItem("Thyroid Vol.(R)", MeasureTypes.VolumeThreeDistance, null, "Thyroid", null,
                    "Volume", null, GeneralFormulas.ThyroidVolumeCoefficient.ToString(CultureInfo.InvariantCulture),
                    null, null, "TH Vol.(R)"));
                // Testicle volumes use the same positional layout as the thyroid volumes but pass
                // null in the coefficient slot, so no coefficient string is supplied.
                folder.Add(CreateItem("Testicle  Vol.(L)", MeasureTypes.VolumeThreeDistance, null, "Testicle", null,
                    "Volume", null, null, null, null, "Tes Vol.(L)"));
                folder.Add(CreateItem("Testicle  Vol.(R)", MeasureTypes.VolumeThreeDistance, null, "Testicle", null,
                    "Volume", null, null, null, null, "Tes Vol.(R)"));
                // The obstetric ratio items each get their own measure type and no extra
                // arguments. Which items feed a ratio is defined by that type, not by this folder.
                folder.Add(CreateItem("HC/AC", MeasureTypes.OBRatioHCAC));
                folder.Add(CreateItem("FL/AC", MeasureTypes.OBRatioFLAC));
                folder.Add(CreateItem("FL/BPD", MeasureTypes.OBRatioFLBPD));
                folder.Add(CreateItem("CI(BPD/OFD)", MeasureTypes.OBRatioBPDOFD));
                folder.Add(CreateItem("FL/HC", MeasureTypes.OBRatioFLHC));
                folder.Add(CreateItem("TCD/AC", MeasureTypes.OBRatioTCDAC));
                // The returned folder holds every item added above. The processor wiring under
                // APTD is the only nested configuration this method adds directly.
                return folder;
            }
        }
        #endregion
    }
}
