/*
 * Builds the MeasureMetaSection descriptors for IMT, NT, strain ratio and several LV study
 * measurements. Each creator fills a fresh result dictionary that maps a result name to a list of
 * key/value pairs, such as a unit, a description, an indispensable or enabled flag, or a
 * placeholder. It may also build an argument list and a list of child sections, then passes
 * everything to CreateItemMetaSectionFull or CreateItemMetaSection. Composite items are built by
 * nesting creators: CreateLvSimpson and CreateLvSingleSimpson call CreateMultiSimpsonPath, which
 * calls CreateLvSimpsonSpline, and the LV plane creators reuse CreateLvSinglePlaneArea. No state
 * is shared between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;
using LvStudyPrimitive = Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudy;
using LvStudyByLineGroupPrimitive = Alsaren.Modules.MeasureModule.Primitives.LvStudy.LvStudyByLineGroup;
using StrainRatioPrimitive = Alsaren.Modules.MeasureModule.Primitives.StrainRatio;
using TwoStraightLinePrimitive = Alsaren.Modules.MeasureModule.Primitives.TwoStraightLine;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        #region creator

        /// <summary>
        /// Bilateral auto IMT: besides the IMT placeholder entry, it writes one result per
        /// anterior/posterior part and statistic. That gives 2 × 4 = 8 keys of the form
        /// "part.statistic". The argument list fixes the IMT type to Both.
        /// </summary>
        private static MeasureMetaSection CreateAutoIMTBilateral(BaseType baseType)
        {
            // Result name to its argument pairs; later writes use the indexer, so an equal key
            // would replace an earlier entry rather than throw.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //IMT
            resultDict[AutoIMTCal.IMTKey] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg() };
            //Ant, Post
            var partKeys = new List<string> { "Post", "Ant" };
            // The order of this list only sets the insertion order of the composite keys; "Post"
            // entries are written before "Ant" ones.
            var resultKeys = new List<string>
                {
                    AutoIMTCal.AverageKey,
                    AutoIMTCal.MaxKey,
                    AutoIMTCal.MinKey,
                    AutoIMTCal.SuccessfulPointsKey
                };
            // For "Post" and AutoIMTCal.MaxKey the key becomes "Post." followed by the value of
            // MaxKey, so each statistic appears once per side.
            foreach (var partKey in partKeys)
            {
                foreach (var key in resultKeys)
                {
                    // Invariant culture keeps the composite key text the same under any current
                    // culture.
                    var dictKey = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", partKey, key);
                    // string.Equals(string) compares ordinally; only the successful-points
                    // statistic takes this branch. It gets a side-prefixed "Valid Points"
                    // description instead of a millimetre unit.
                    if (key.Equals(AutoIMTCal.SuccessfulPointsKey))
                    {
                        var valueDesc = string.Format(CultureInfo.InvariantCulture, "{0}.Valid Points", partKey);
                        resultDict[dictKey] = new List<KeyValuePair<string, string>> {
                            new KeyValuePair<string, string>(MeasureParam.DescriptionKey,valueDesc)
                        };
                    }
                    else
                    {
                        // Average, max and min are given millimetre units.
                        resultDict[dictKey] = new List<KeyValuePair<string, string>>{ 
                            CreateUnitArgument(Unit.Mm)
                        };
                    }
                }
            }
            //imt Type
            var arguments = new List<KeyValuePair<string, string>>
            {
                //IMT Type
                new KeyValuePair<string, string>( MeasureParam.IMTTypeKey,IMTType.Both.ToString())
            };

            // The IMT type arguments go in the third position and the result dictionary in the
            // sixth; no child sections are supplied.
            return CreateItemMetaSectionFull(baseType, null, arguments, true, null, resultDict);
        }


        /// <summary>
        /// Single-sided IMT offers two companion sections, built from AutoIMT and ManualIMT and
        /// labelled "Auto" and "Manual". Its result entries mirror the unprefixed form of the
        /// bilateral keys.
        /// </summary>
        private static MeasureMetaSection CreateIMT(BaseType baseType)
        {
            //Dependence
            var companySections = new List<MeasureMetaSection>
                {
                    CreateItemMetaSection(AutoIMT,"Auto"),CreateItemMetaSection(ManualIMT,"Manual")
                };

            // The placeholder is stored under the literal "IMT", not under AutoIMTCal.IMTKey as in
            // the bilateral variant.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //IMT
            resultDict["IMT"] = new List<KeyValuePair<string, string>> { CreatePlaceHoldArg() };
            resultDict[AutoIMTCal.AverageKey] = new List<KeyValuePair<string, string>>{ CreateUnitArgument(Unit.Mm) };
            resultDict[AutoIMTCal.MaxKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.Mm) };
            resultDict[AutoIMTCal.MinKey] = new List<KeyValuePair<string, string>> { CreateUnitArgument(Unit.Mm) };
            // Successful points carries only a description; the other three statistics carry a
            // millimetre unit.
            resultDict[AutoIMTCal.SuccessfulPointsKey] = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"Valid Points")
            };
            //measure result
            var arguments = new List<KeyValuePair<string, string>>
            {
                //Outputs available methods
                CreateAvailableArg(MeasureParam.OutputsKey, "IMT", "Max", "Average", "SD", "Successful Points")
            };

            // Unlike CreateAutoIMTBilateral, the argument list here (the available outputs) goes
            // in the fifth position, and the companion sections are passed as the seventh
            // argument.
            return CreateItemMetaSectionFull(baseType, null, null, true, arguments, resultDict, companySections);
        }

        /// <summary>
        /// NT offers an automatic child built from AutoNT and a manual child built from Distance.
        /// Both children receive the same caliper argument; the parent gets a working-method
        /// argument that defaults to "Auto".
        /// </summary>
        private static MeasureMetaSection CreateNT(BaseType baseType)
        {
            var arguments = new List<KeyValuePair<string, string>>
            {
                //AvailableMethods
                new KeyValuePair<string, string>( MeasureParam.CalliperKey,"Cross")
            };
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            resultDict["Distance"] = new List<KeyValuePair<string, string>>
                { CreateUnitArgument(Unit.Mm)};
            // The same arguments instance, holding only the Cross caliper pair, is handed to both
            // children; false is passed as their fourth argument.
            var dependSections = new List<MeasureMetaSection>
                {
                    CreateItemMetaSectionFull(AutoNT,"Auto",arguments,false),
                    CreateItemMetaSectionFull(Distance,"Manual",arguments,false),
                };
            // A new list is assigned rather than the old one being modified. This keeps the
            // caliper pair given to the children apart from the parent's WorkingMethod pair.
            arguments = new List<KeyValuePair<string, string>>
            {
                //WorkingMethod
                new KeyValuePair<string, string>( MeasureParam.WorkingMethodKey,"Auto")
            };
            // The parent carries the "Distance" result in millimetres and the two children as
            // dependencies.
            return CreateItemMetaSectionFull(baseType, null, arguments, true,null, resultDict,dependSections);
        }

        /// <summary>
        /// Strain ratio is a placeholder result over two Strain children, one per area key,
        /// labelled "A" and "B".
        /// </summary>
        private static MeasureMetaSection CreateStrainRatio(BaseType baseType)
        {
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["StrainRatio"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};
            // As the existing note says, these children carry no unit arguments; the trailing true
            // is passed to each.
            var dependSections = new List<MeasureMetaSection>
                {
                    //NO units and unit arguments for Strain & StrainRatio
                      CreateItemMetaSection(Strain,StrainRatioPrimitive.Area1Key,"A",true),
                      CreateItemMetaSection(Strain,StrainRatioPrimitive.Area2Key,"B",true),
                };

            // No argument lists are supplied; only the placeholder result and the two area
            // children.
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Simple tissue is built from two line children under TwoStraightLine's Line1Key and
        /// Line2Key, labelled LVIDd and LVIDs.
        /// </summary>
        private static MeasureMetaSection CreateLvSimpleTissue(BaseType baseType)
        {
            var lineBaseType = Distance;
            // The line type depends on the caller: LvSimpleTissueTm gets VerticalDistance lines,
            // and any other base type keeps Distance.
            if (baseType == LvSimpleTissueTm)
            {
                lineBaseType = VerticalDistance;
            }

            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    CreateItemMetaSection(lineBaseType,TwoStraightLinePrimitive.Line1Key,"LVIDd"),
                    CreateItemMetaSection(lineBaseType,TwoStraightLinePrimitive.Line2Key,"LVIDs")
                };

            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Builds one AreaPerimeter child with the given id. It offers Spline, Trace and Polygon
        /// drawing methods, with Trace preselected. Callers from the multi-area study pass "A2C …"
        /// descriptions; the A4C and single-plane callers pass none.
        /// </summary>
        private static MeasureMetaSection CreateLvSinglePlaneArea(string id, string description = null)
        {
            var arguments = new List<KeyValuePair<string, string>>
                {
                    //Available methods
                    CreateAvailableArg(MeasureParam.AvailableMethodsKey, "Spline", "Trace", "Polygon"),
                    new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey,"Trace")
                };
            // A null or empty description adds no Description pair at all, so the section is left
            // without one rather than given an empty value.
            if (!string.IsNullOrEmpty(description))
            {
                arguments.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }

            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            // Boolean.ToString with a format provider yields "True"/"False" regardless of culture,
            // so Area is stored as indispensable "True".
            resultDict["Area"] = new List<KeyValuePair<string, string>>
                {
                     //Indispensable
                     new KeyValuePair<string, string>(MeasureParam.IndispensableKey,true.ToString(CultureInfo.InvariantCulture))
                };
            // Perimeter is stored with IsEnabled "False", as the existing note says, so it is not
            // output.
            resultDict["Perimeter"] = new List<KeyValuePair<string, string>>
                { 
                    //disable, not outputs
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey,false.ToString(CultureInfo.InvariantCulture))
                };

            // The base type is always AreaPerimeter; false is passed as the fourth argument, as
            // for other child sections here.
            return CreateItemMetaSectionFull(AreaPerimeter, id, arguments, false, null, resultDict);
        }

        /// <summary>
        /// LV Study,Multi-Plane Area and Distance
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        private static MeasureMetaSection CreateLvMultiAreaDistacne(BaseType baseType)
        {
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    CreateLvSinglePlaneArea(LvStudySinglePlane.LvAdKey,"A2C LVAd"),
                    CreateItemMetaSection(Distance,LvStudySinglePlane.LvLdKey),
                    CreateLvSinglePlaneArea(LvStudySinglePlane.LvAsKey,"A2C LVAs"),
                    CreateItemMetaSection(Distance,LvStudySinglePlane.LvLsKey),
                    CreateLvSinglePlaneArea(LvStudyMultiAreaDistacne.A4cLvAdKey),
                    CreateLvSinglePlaneArea(LvStudyMultiAreaDistacne.A4cLvAsKey)
                };

            // The six children above are A2C diastolic and systolic area/length pairs, with A2C
            // descriptions on the areas, plus the A4C diastolic and systolic areas. Only the
            // placeholder is kept as this section's own result.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Single-plane LV study: the first four children of the multi-area study, but the areas
        /// get no description.
        /// </summary>
        private static MeasureMetaSection CreateLvSinglePlane(BaseType baseType)
        {
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    CreateLvSinglePlaneArea(LvStudySinglePlane.LvAdKey),
                    CreateItemMetaSection(Distance,LvStudySinglePlane.LvLdKey),
                    CreateLvSinglePlaneArea(LvStudySinglePlane.LvAsKey),
                    CreateItemMetaSection(Distance,LvStudySinglePlane.LvLsKey)
                };

            // The section's own result is only the placeholder; the measured values come from the
            // four children.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Single Simpson uses the EDV and ESV key constants as both id and description. The
        /// diastolic path gets area/length descriptions LVAd/LVLd, and the systolic path LVAs/LVLs.
        /// </summary>
        private static MeasureMetaSection CreateLvSingleSimpson(BaseType baseType)
        {
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    //Modify Simpson outter description 
                    CreateMultiSimpsonPath(LvStudySingleSimpson.LvedvKey,LvStudySingleSimpson.LvedvKey,"LVAd","LVLd"),
                    CreateMultiSimpsonPath(LvStudySingleSimpson.LvesvKey,LvStudySingleSimpson.LvesvKey,"LVAs","LVLs")
                };

            // Placeholder result; the volumes come from the two Simpson path children.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Biplane Simpson builds four paths, one per view (A2C, A4C) and phase (EDV, ESV). Each
        /// path's area and length descriptions are prefixed with its view.
        /// </summary>
        private static MeasureMetaSection CreateLvSimpson(BaseType baseType)
        {
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    //Modify Simpson outter description 
                    CreateMultiSimpsonPath(LvStudySimpson.A2CLvedvKey,"A2C LVEDV","A2C LVAd","A2C LVLd"),
                    CreateMultiSimpsonPath(LvStudySimpson.A2CLvesvKey,"A2C LVESV","A2C LVAs","A2C LVLs"),
                    CreateMultiSimpsonPath(LvStudySimpson.A4CLvedvKey,"A4C LVEDV","A4C LVAd","A4C LVLd"),
                    CreateMultiSimpsonPath(LvStudySimpson.A4CLvesvKey,"A4C LVESV","A4C LVAs","A4C LVLs")
                };

            // Placeholder result; the four paths above are the dependencies.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Handles both single and multi Simpson path types. A single path type, such as
        /// SimpsonPath, gets "LvEdv" as its placeholder and "L" in centimetres, with no children.
        /// MultiSimpsonPath instead gets three child paths.
        /// </summary>
        private static MeasureMetaSection CreateSimpsonPath(BaseType baseType)
        {
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index, zero index=edv
            resultDict["LvEdv"] = new List<KeyValuePair<string, string>> 
                { CreatePlaceHoldArg()};
            resultDict["L"] = new List<KeyValuePair<string, string>>
                { CreateUnitArgument(Unit.Cm)};
            List<MeasureMetaSection> dependSections = null;
            //Create Multi-Simpson-Path
            if (baseType == MultiSimpsonPath)
            {
                // For the multi type, the result dictionary built above is discarded, so that
                // section passes null results and only the Spline, Trace and Auto children.
                resultDict = null;
                dependSections = new List<MeasureMetaSection>
                    {
                        CreateItemMetaSection(SimpsonPath,"Spline"),
                        CreateItemMetaSection(SimpsonTrace,"Trace"),
                        CreateItemMetaSection(SimpsonAutoTrace,"Auto")
                    };
            }

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// Always builds a MultiSimpsonPath section under the given id. Its children are three
        /// spline sections (Spline, Trace, Auto) that share the same area and length descriptions.
        /// All parameters default to null.
        /// </summary>
        private static MeasureMetaSection CreateMultiSimpsonPath(string id=null,string idDesc=null, 
            string areaDesc=null,string lDesc=null)
        {
            //Dependence 
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index, zero index=edv
            resultDict["LvEdv"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};
            // idDesc is stored even when null, unlike CreateLvSinglePlaneArea, which skips an
            // empty description.
            var arguments = new List<KeyValuePair<string, string>>
                {
                    //EDV or ESV
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,idDesc)
                };
            // Each drawing method gets its own child, so the same volume can be measured by
            // spline, trace or auto trace.
            var dependSections = new List<MeasureMetaSection>
                {
                    //Create Simpson Spline
                    CreateLvSimpsonSpline(SimpsonPath,"Spline",areaDesc,lDesc),
                    CreateLvSimpsonSpline(SimpsonTrace,"Trace",areaDesc,lDesc),
                    CreateLvSimpsonSpline(SimpsonAutoTrace,"Auto",areaDesc,lDesc),
                };

            //Measure Section
            return CreateItemMetaSectionFull(MultiSimpsonPath, id, arguments, true, null, 
                resultDict, dependSections);
        }

        /// <summary>
        /// Child Simpson section whose results only override the outside descriptions of "Area" and
        /// "L". For the A2C EDV path, for example, these become "A2C LVAd" and "A2C LVLd". False is
        /// passed as the fourth argument and no children.
        /// </summary>
        private static MeasureMetaSection CreateLvSimpsonSpline(BaseType baseType,string id,string areaDesc,string lDesc)
        {
            //Dependence out description
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index, zero index=area
            resultDict["Area"] = new List<KeyValuePair<string, string>>
                { new KeyValuePair<string, string>(MeasureParam.DescriptionKey,areaDesc)};
            resultDict["L"] = new List<KeyValuePair<string, string>>
                { new KeyValuePair<string, string>(MeasureParam.DescriptionKey,lDesc)};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, id, null, false, null, resultDict, null);
        }

        /// <summary>
        /// LV Study
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        private static MeasureMetaSection CreateLvStudy(BaseType baseType)
        {
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    //Allow Unit
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineIVSdKey),
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineIVSsKey),
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineLVIDsKey),
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineLviDdKey),
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineLvpWdKey),
                    CreateItemMetaSection(Distance,LvStudyPrimitive.LineLvpWsKey)
                };

            // The six Distance children above supply the diastolic and systolic wall and cavity
            // lines; this section's own result is only the placeholder.
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        /// <summary>
        /// LV Study LineSegments
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        private static MeasureMetaSection CreateLvStudyLineSeqments(BaseType baseType)
        {
            //Dependence description
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LineSegments"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};
            //IVS
            resultDict["IVS"] = new List<KeyValuePair<string, string>> 
                { 
                    //Unit
                    CreateUnitArgument(Unit.Cm), 
                    //Indispensable
                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey,true.ToString(CultureInfo.InvariantCulture))
                };
            //LVID
            resultDict["LVID"] = new List<KeyValuePair<string, string>> 
                { 
                    //Unit
                    CreateUnitArgument(Unit.Cm), 
                    //Indispensable
                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey,true.ToString(CultureInfo.InvariantCulture))
                };
            //LVPW
            resultDict["LVPW"] = new List<KeyValuePair<string, string>> 
                { 
                    //Unit
                    CreateUnitArgument(Unit.Cm), 
                    //Indispensable
                    new KeyValuePair<string, string>(MeasureParam.IndispensableKey,true.ToString(CultureInfo.InvariantCulture))
                };
            //measure result
            var arguments = new List<KeyValuePair<string, string>>
            {
                //Outputs available methods
                CreateAvailableArg(MeasureParam.OutputsKey, "LineSegments" , "IVS", "LVID", "LVPW")
            };

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, arguments, resultDict, null);
        }

        /// <summary>
        /// Simple Tissue(Study By line)
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        private static MeasureMetaSection CreateLvStudyByLineGroup(BaseType baseType)
        {
            //Dependence, IVSd outside description
            var resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //D-line
            //IVS
            resultDict["IVS"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"IVSd"), 
                };
            //LVID
            resultDict["LVID"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"LVIDd"), 
                };
            //LVPW
            resultDict["LVPW"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"LVPWd"), 
                };
            //Attach for diastolic group
            var arguments = new List<KeyValuePair<string, string>>
                {
                    //For drawing
                    new KeyValuePair<string, string>( MeasureParam.DescriptionKey,
                        string.Format("IVSd{0}LVIDd{0}LVPWd",Environment.NewLine))
                };
            // The diastolic child is a line-segment section under DiastolicLineKey. Its result
            // entries rename IVS, LVID and LVPW to IVSd, LVIDd and LVPWd. Its drawing description
            // joins those names with Environment.NewLine, giving "IVSd", "LVIDd" and "LVPWd" on
            // three lines.
            var thredSections = CreateItemMetaSectionFull(LvStudyLineSeqments,
                                                          LvStudyByLineGroupPrimitive.DiastolicLineKey,
                                                          arguments, false, null, resultDict, null);

            //S-line
            resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //IVS
            resultDict["IVS"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"IVSs"), 
                };
            //LVID
            resultDict["LVID"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"LVIDs"), 
                };
            //LVPW
            resultDict["LVPW"] = new List<KeyValuePair<string, string>> 
                { 
                    //Out Description
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey,"LVPWs"), 
                };
            //Attach for systolic group
            arguments = new List<KeyValuePair<string, string>>
                {
                    //For drawing
                    new KeyValuePair<string, string>( MeasureParam.DescriptionKey,
                        string.Format("IVSs{0}LVIDs{0}LVPWs",Environment.NewLine))
                };
            // The systolic child is built the same way from a freshly allocated dictionary and
            // argument list. Reassigning both leaves the collections already handed to the
            // diastolic child holding the "d" names rather than the "s" ones.
            var fourthtSections = CreateItemMetaSectionFull(LvStudyLineSeqments,
                                            LvStudyByLineGroupPrimitive.SystolicLineKey, arguments, false, null, resultDict, null);
            //Dependence 
            var dependSections = new List<MeasureMetaSection>
                {
                    thredSections,fourthtSections
                };

            //result description=null
            resultDict = new Dictionary<string, List<KeyValuePair<string, string>>>();
            //index
            resultDict["LV Study"] = new List<KeyValuePair<string, string>>
                { CreatePlaceHoldArg()};

            //Measure Section
            return CreateItemMetaSectionFull(baseType, null, null, true, null, resultDict, dependSections);
        }

        #endregion
    }
}
