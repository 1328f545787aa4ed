/*
 * Builds the predefined metadata sections for the simple measure types. Each private factory takes
 * a base type and returns a MeasureMetaSection whose children are further sections made by
 * CreateItemMetaSection or CreateItemMetaSectionFull. Several factories branch on the base type to
 * choose child types and labels, and some throw InvalidOperationException for types they do not
 * handle. Placeholder dictionaries attach settings such as units, descriptions and placeholder
 * flags to named results, and a few sections set a working method key that must match one of their
 * children's ids. Factories refer to each other only through base types, and every call builds
 * fresh lists and dictionaries, so no state is shared between calls.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Modules.MeasureModule.Primitives;
    using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;
    using static Alsaren.Modules.MeasureModule.Primitives.StraightLine;
    using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoNT;

    public static partial class MeasureTypes {
        #region Pre-Defined simple Measure Types

        /// <summary>
        /// Builds the volume group from six child sections: one, two or three distances, an
        /// ellipse, and two sections made by CreateAreaStraightLine. Both of those use
        /// AreaStraightLine as their base type. They differ in id, in area source
        /// (AreaPerimeterEllipse or AreaPerimeterTrace) and in the area's label, and both pair the
        /// area with a line labelled "H". The incoming baseType is used only for the parent
        /// section.
        /// </summary>
        private static MeasureMetaSection CreateVolume(BaseType baseType) {
            List<MeasureMetaSection> children = new List<MeasureMetaSection> {
                                                    CreateItemMetaSection(VolumeOneDistance, "L", "L",
                                                                          enableByDefault: true),
                                                    CreateItemMetaSection(VolumeEllipse, "Ellipse", "Ellipse",
                                                                          enableByDefault: true),
                                                    CreateItemMetaSection(VolumeTwoDistance, "LW", "L\u0026W",
                                                                          enableByDefault: true),
                                                    CreateItemMetaSection(VolumeThreeDistance, "LWH", "L\u0026W\u0026H",
                                                                          enableByDefault: true),
                                                    CreateAreaStraightLine(AreaStraightLine,
                                                                           AreaStraightLine.Id,
                                                                           "Ellipse\u0026H",
                                                                           AreaPerimeterEllipse,
                                                                           "Ellipse", "H"),
                                                    CreateAreaStraightLine(AreaStraightLine,
                                                                           AreaPerimeterTrace.Id,
                                                                           "Trace\u0026H",
                                                                           AreaPerimeterTrace, "Trace", "H")
                                                };
            // The working method key "LWH" is the id given to the VolumeThreeDistance child above.
            // Renaming that child's id without changing this key leaves the key naming no child.
            return CreateItemMetaSection(baseType, children: children, workingMethodKey: "LWH");
        }

        /// <summary>
        /// Handles only the Velocity base type. Any other value throws an InvalidOperationException
        /// with no message, so the caller must route nothing else here.
        /// </summary>
        private static MeasureMetaSection CreateVelocity(BaseType baseType) {
            if (baseType == Velocity) {
                // The result has no children. The single angle key "Velocity" goes to the helper's
                // initializeAngleKeys parameter.
                return CreateItemMetaSection(Velocity, initializeAngleKeys: new[] { "Velocity" });
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Composes a depth-to-baseline measurement from a baseline ray and a depth reading.
        /// </summary>
        private static MeasureMetaSection CreateDepthToBaseLine(BaseType baseType) {
            // The Ray child is labelled "Baseline" and gets the angle key "Angle". The Depth child
            // has id "Depth" and the description "BN".
            List<MeasureMetaSection> children = new List<MeasureMetaSection> {
                                                    CreateItemMetaSection(Ray, "Baseline", "Baseline", true,
                                                                          initializeAngleKeys:
                                                                              new[] {
                                                                                            "Angle"
                                                                                    }),
                                                    CreateItemMetaSection(Depth, "Depth", "BN", enableByDefault: true)
                                                };
            // The parent is built for DepthToBaseLine. CreateBnd reuses this base type for its BNR
            // and BNS children.
            return CreateItemMetaSectionFull(DepthToBaseLine, enableByDefault: true, children: children);
        }

        /// <summary>
        /// Builds a section from two location points that share one child base type. The base type
        /// picks the child type and the two labels, and the two children always get the fixed ids
        /// TwoLocation.Location1Key and Location2Key.
        /// </summary>
        private static MeasureMetaSection CreateTwoLocation(BaseType baseType) {
            // These defaults stay in force when no branch matches, so any other base type still
            // builds two children with a null base type and empty descriptions.
            BaseType childBaseType = null;
            string loc1Desc = string.Empty;
            string loc2Desc = string.Empty;

            // This acts as a lookup table. For example, AbRatioTwoVelocity gives Velocity children
            // labelled "PS" and "ED", and ResistivityIndexTwoLocationByMd gives "PS" and "MD". The
            // ED and MD types here are the two children that CreateResistivityIndex lists.
            if (baseType == AbRatioTwoDepth) {
                childBaseType = MeasureTypes.Depth;
                loc1Desc = "A";
                loc2Desc = "B";
            } else if (baseType == AbRatioTwoVelocity) {
                childBaseType = Velocity;
                loc1Desc = "PS";
                loc2Desc = "ED";
            } else if (baseType == MaxPgTwoLocation) {
                childBaseType = Velocity;
                loc1Desc = "Vmax1";
                loc2Desc = "Vmax2";
            } else if (baseType == ResistivityIndexTwoLocationByEd) {
                childBaseType = Velocity;
                loc1Desc = "PS";
                loc2Desc = "ED";
            } else if (baseType == ResistivityIndexTwoLocationByMd) {
                childBaseType = Velocity;
                loc1Desc = "PS";
                loc2Desc = "MD";
            }
            // Both children share childBaseType, so a two-location measure always compares two
            // readings of the same kind.
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(childBaseType,
                                                                           TwoLocation.Location1Key,
                                                                           loc1Desc, true),
                                                     CreateItemMetaSection(childBaseType,
                                                                           TwoLocation.Location2Key,
                                                                           loc2Desc, true)
                                                 };
            // The parent keeps the incoming base type, which lets one factory serve all five
            // two-location types.
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, children: childList);
        }

        /// <summary>
        /// Builds two-line measurements in the same table-driven way as CreateTwoLocation. Line
        /// children use TwoStraightLine.Line1Key and Line2Key. HcBpdOfd supplies its own children,
        /// and FS, TwoDistanceBase and TwoVerticalDistance add placeholder settings.
        /// </summary>
        private static MeasureMetaSection CreateTwoStraightLine(BaseType baseType) {
            BaseType childBaseType = null;
            string line1Desc = string.Empty;
            string line2Desc = string.Empty;
            // This stays null for every branch except HcBpdOfd. The null is what makes the return
            // statement build the default pair of children.
            List<MeasureMetaSection> childList = null;

            // This dictionary is always passed to CreateItemMetaSectionFull, even when no entry is
            // added.
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfo = new Dictionary<string, List<KeyValuePair<string, string>>>();

            // Several base types share one branch through ||. For example, StenosisTwoDistance and
            // AbRatioTwoDistance both give Distance children labelled D1 and D2. A type that
            // matches no branch leaves a null child type and empty labels.
            if (baseType == TwoDistanceBase) {
                childBaseType = Distance;
                line1Desc = "Depth";
                line2Desc = "Width";
            } else if (baseType == StenosisTwoDistance || baseType == AbRatioTwoDistance) {
                childBaseType = Distance;
                line1Desc = "D1";
                line2Desc = "D2";
            } else if (baseType == StenosisTwoVerticalDistance ||
                       baseType == TwoVerticalDistance || baseType == AbRatioTwoVerticalDistance) {
                // The vertical-distance variants differ from the Distance branches only in the
                // child base type. Their labels are the same D1 and D2.
                childBaseType = VerticalDistance;
                line1Desc = "D1";
                line2Desc = "D2";
            } else if (baseType == AbRatioTwoTimeSpan) {
                childBaseType = TimeSpan;
                line1Desc = "T1";
                line2Desc = "T2";
            } else if (baseType == AbRatioTwoSlope) {
                childBaseType = Slope;
                line1Desc = "V1";
                line2Desc = "V2";
            } else if (baseType == AreaPerimeterTwoDistance || baseType == VolumeTwoDistance) {
                childBaseType = Distance;
                line1Desc = "L";
                line2Desc = "W";
            } else if (baseType == HcBpdOfd) {
                childBaseType = Distance;
                line1Desc = "BPD";
                line2Desc = "OFD";
                // Each BPD and OFD child is a distance section that adds a
                // "ValueReferenceProcessor" value processor. This is the only branch here whose
                // children carry value processors.
                childList = new List<MeasureMetaSection> {
                                    CreateDistanceSectionWithProcessors(
                                        TwoStraightLine.Line1Key,
                                        "BPD", valueProcessorTypes: new[] {
                                                         "ValueReferenceProcessor"
                                                 }),
                                    CreateDistanceSectionWithProcessors(
                                        TwoStraightLine.Line2Key,
                                        "OFD", valueProcessorTypes: new[] {
                                                         "ValueReferenceProcessor"
                                                 })
                            };
            } else if (baseType == ResidualUrine) {
                childBaseType = Distance;
                line1Desc = "X";
                line2Desc = "Y";
            } else if (baseType == EfCube || baseType == EfTeich || baseType == MVcf) {
                childBaseType = MeasureTypes.VerticalDistance;
                line1Desc = "LVIDd";
                line2Desc = "LVIDs";
            } else if (baseType == IvsThck) {
                childBaseType = Distance;
                line1Desc = "IVSd";
                line2Desc = "IVSs";
            } else if (baseType == TeiIndex) {
                childBaseType = MeasureTypes.TimeSpan;
                line1Desc = "C-O dur";
                line2Desc = "ET";
            } else if (baseType == MeasureTypes.FS) {
                childBaseType = MeasureTypes.Distance;
                line1Desc = "LVd";
                line2Desc = "LVs";
            }
            // Only the generic two-distance types get an entry under MeasureParam.PlaceholderKey,
            // holding two CreatePlaceHoldArg(true) arguments.
            if (baseType == TwoDistanceBase || baseType == TwoVerticalDistance) {
                placeholdInfo[MeasureParam.PlaceholderKey] = new List<KeyValuePair<string, string>> {
                        CreatePlaceHoldArg(true), CreatePlaceHoldArg(true)
                };
            }
            // For FS, the "%Stenosis" placeholder is relabelled "%FS" through its description.
            if (baseType == MeasureTypes.FS) {
                placeholdInfo["%Stenosis"] = new List<KeyValuePair<string, string>> {
                                                     new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "%FS")
                                             };
            }
            // The ?? keeps HcBpdOfd's processor-bearing children. For every other base type it
            // builds the default pair from childBaseType and the two labels chosen above.
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, placehold: placeholdInfo,
                                             children: childList ?? new List<MeasureMetaSection> {
                                                         CreateItemMetaSection(childBaseType,
                                                                               TwoStraightLine.Line1Key,
                                                                               line1Desc, true),
                                                         CreateItemMetaSection(childBaseType,
                                                                               TwoStraightLine.Line2Key,
                                                                               line2Desc, true)
                                                     });
        }

        /// <summary>
        /// Groups the two EF methods, Cube and Teich, under the incoming base type. These children
        /// are given descriptions but no explicit ids.
        /// </summary>
        private static MeasureMetaSection CreateEf(BaseType baseType) {
            return CreateItemMetaSection(baseType, children: new List<MeasureMetaSection> {
                                                                     CreateItemMetaSection(EfCube, description: "Cube",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(EfTeich, description: "Teich",
                                                                                           enableByDefault: true)
                                                             });
        }

        /// <summary>
        /// Builds a three-line section whose children use the L, W and H keys of LWHStraightLine.
        /// VolumeThreeDistance labels them L, W and H, while ThreeDistanceMean and ThreeDistanceMax
        /// label them D1, D2 and D3.
        /// </summary>
        private static MeasureMetaSection CreateLWHStraightLine(BaseType baseType) {
            BaseType childBaseType = null;
            string lineLDesc = string.Empty;
            string lineWDesc = string.Empty;
            string lineHDesc = string.Empty;
            // Any other base type leaves a null child type and empty labels, which are passed on
            // as they are.
            if (baseType == VolumeThreeDistance) {
                childBaseType = Distance;
                lineLDesc = "L";
                lineWDesc = "W";
                lineHDesc = "H";
            } else if (baseType == ThreeDistanceMean || baseType == ThreeDistanceMax) {
                childBaseType = Distance;
                lineLDesc = "D1";
                lineWDesc = "D2";
                lineHDesc = "D3";
            }
            // Unlike the two-line factory, no enable flag is passed here, so the helper's default
            // setting applies to each child.
            List<MeasureMetaSection> childList = new List<MeasureMetaSection>();
            MeasureMetaSection child = CreateItemMetaSection(childBaseType,
                                                             LWHStraightLine.LineLKey,
                                                             lineLDesc);
            // The brief annotation is written into the Attributes dictionary after creation and
            // copies the description. The three blocks repeat this step, so each line is annotated
            // with its own label, for example "W" or "D2".
            child.Attributes[MeasureParam.BriefAnnotationKey] = lineLDesc;
            childList.Add(child);

            child = CreateItemMetaSection(childBaseType,
                                          LWHStraightLine.LineWKey,
                                          lineWDesc);
            child.Attributes[MeasureParam.BriefAnnotationKey] = lineWDesc;
            childList.Add(child);
            child = CreateItemMetaSection(childBaseType,
                                          LWHStraightLine.LineHKey,
                                          lineHDesc);
            child.Attributes[MeasureParam.BriefAnnotationKey] = lineHDesc;
            childList.Add(child);
            return
                    CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                              children: childList);
        }

        /// <summary>
        /// Builds the AFI section from four Distance children with the Q1 to Q4 keys of
        /// Primitives.Afi, labelled "AFI-Q1" through "AFI-Q4".
        /// </summary>
        private static MeasureMetaSection CreateAfi(BaseType baseType) {
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(MeasureTypes.Distance, Primitives.Afi.LineQ1Key,
                                                                           "AFI-Q1", true),
                                                     CreateItemMetaSection(MeasureTypes.Distance, Primitives.Afi.LineQ2Key,
                                                                           "AFI-Q2", true),
                                                     CreateItemMetaSection(MeasureTypes.Distance, Primitives.Afi.LineQ3Key,
                                                                           "AFI-Q3", true),
                                                     CreateItemMetaSection(MeasureTypes.Distance, Primitives.Afi.LineQ4Key,
                                                                           "AFI-Q4", true)
                                             };
            // Each child's brief annotation is copied from its Name property after creation. The
            // annotation therefore follows whatever Name the helper assigned, not the label
            // literal.
            foreach (MeasureMetaSection child in childList) {
                child.Attributes[MeasureParam.BriefAnnotationKey] = child.Name;
            }
            return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                             children: childList);
        }

        /// <summary>
        /// Builds the BND section from two DepthToBaseLine children with ids and labels "BNR" and
        /// "BNS". Each child uses the same base type that CreateDepthToBaseLine builds.
        /// </summary>
        private static MeasureMetaSection CreateBnd(BaseType baseType) {
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(MeasureTypes.DepthToBaseLine, "BNR",
                                                                           "BNR", true),
                                                     CreateItemMetaSection(MeasureTypes.DepthToBaseLine, "BNS",
                                                                           "BNS", true)
                                             };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                             children: childList);
        }

        /// <summary>
        /// PSAD has a single child, a three-distance volume with id "Prostate Volume" and
        /// description "Prostate Vol.". That is the same base type that CreateLWHStraightLine
        /// labels L, W and H.
        /// </summary>
        private static MeasureMetaSection CreatePsad(BaseType baseType) {
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(MeasureTypes.VolumeThreeDistance,
                                                                           "Prostate Volume",
                                                                           "Prostate Vol.", true)
                                             };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                             children: childList);
        }

        /// <summary>
        /// Handles three hip variants and throws InvalidOperationException for any other base type.
        /// The one-ray and two-ray forms build ray children through CreateBaseLine. HipTwoAngle
        /// builds a choice between grouped and ungrouped two-ray children.
        /// </summary>
        private static MeasureMetaSection CreateHIP(BaseType baseType) {
            if (baseType == HipOneRay) {
                // Starting angles are 0 for the baseline and 45 for the alpha line.
                List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                         CreateBaseLine(MeasureTypes.Ray, Primitives.HipOneRay.BaselineKey, "BaseLine"),
                                                         CreateBaseLine(MeasureTypes.Ray, Primitives.HipOneRay.AlphaKey, "Line α",
                                                                        45)
                                                 };
                Dictionary<string, List<KeyValuePair<string, string>>>
                        placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
                // The single placeholder "HIP(α)" is flagged through CreatePlaceHoldArg(true).
                placeholdInfos["HIP(α)"] = new List<KeyValuePair<string, string>> {
                        CreatePlaceHoldArg(true)
                };
                return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                                 placehold: placeholdInfos, children: childList);
            }
            // The two-ray form reuses the baseline and alpha keys from Primitives.HipOneRay and
            // adds a beta line from Primitives.HipTwoRay that starts at -45. This places the two
            // lines symmetrically about the baseline's 0.
            if (baseType == HipTwoRay) {
                List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                         CreateBaseLine(MeasureTypes.Ray, Primitives.HipOneRay.BaselineKey, "BaseLine"),
                                                         CreateBaseLine(MeasureTypes.Ray, Primitives.HipOneRay.AlphaKey, "Line α",
                                                                        45),
                                                         CreateBaseLine(MeasureTypes.Ray, Primitives.HipTwoRay.BetaKey, "Line β",
                                                                        -45)
                                                 };
                Dictionary<string, List<KeyValuePair<string, string>>>
                        placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
                // HipTwoRay and HipTwoAngle use the same placeholder key "HIP(αβ)".
                placeholdInfos["HIP(αβ)"] = new List<KeyValuePair<string, string>> {
                        CreatePlaceHoldArg(true)
                };
                return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                                 placehold: placeholdInfos, children: childList);
            }
            // HipTwoAngle offers two HipTwoRay children, "Group" and "Ungroup", each with an
            // explicit null children argument.
            if (baseType == HipTwoAngle) {
                Dictionary<string, List<KeyValuePair<string, string>>>
                        placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
                placeholdInfos["HIP(αβ)"] = new List<KeyValuePair<string, string>> {
                        CreatePlaceHoldArg(true)
                };
                List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                         CreateItemMetaSection(MeasureTypes.HipTwoRay, "Group",
                                                                               enableByDefault: true, children: null),
                                                         CreateItemMetaSection(MeasureTypes.HipTwoRay, "Ungroup",
                                                                               enableByDefault: true, children: null),
                                                 };
                // The working method "Ungroup" names the second child's id. Both must change
                // together.
                var measureArgs = new List<KeyValuePair<string, string>> {
                                          new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, "Ungroup")
                                  };
                return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                                 args: measureArgs, placehold: placeholdInfos,
                                                 children: childList);
            }
            // Reached only when the base type is not one of the three hip types.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Creates one ray section with a description and a starting angle, and labels that ray's
        /// "Angle" placeholder with the same description. Called only from CreateHIP.
        /// </summary>
        private static MeasureMetaSection CreateBaseLine(BaseType baseType, string id, string description,
                                                         double initialAngle = 0) {
            // The angle is stored as text with the invariant culture. For example, -45 becomes
            // "-45", and a fractional value such as 22.5 keeps a '.' under any current culture,
            // whatever the local decimal separator.
            List<KeyValuePair<string, string>> args = new List<KeyValuePair<string, string>> {
                                                              new KeyValuePair<string, string>(
                                                                  MeasureParam.DescriptionKey, description),
                                                              new KeyValuePair<string, string>(
                                                                  Primitives.Ray.InitializeAngleKey,
                                                                  initialAngle.ToString(CultureInfo.InvariantCulture))
                                                      };
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            // The "Angle" result shares the line's description, so the alpha line's angle is shown
            // as "Line α".
            placeholdInfos["Angle"] = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description)
            };
            // The id and args go positionally into the second and third parameters. No enable flag
            // is given.
            return CreateItemMetaSectionFull(baseType, id, args, placehold: placeholdInfos);
        }

        /// <summary>
        /// Accepts VasPlaqueLine or AutoNT and builds a childless section whose "Distance" result
        /// is reported in millimetres. Any other base type throws InvalidOperationException.
        /// </summary>
        private static MeasureMetaSection CreateSpecialDistance(BaseType baseType) {
            if (baseType == VasPlaqueLine || baseType == AutoNT) {
                Dictionary<string, List<KeyValuePair<string, string>>>
                        placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
                // CreateUnitArgument(Unit.mm) is the only setting on the "Distance" result.
                placeholdInfos["Distance"] = new List<KeyValuePair<string, string>> {
                        CreateUnitArgument(Unit.mm)
                };
                return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                                 placehold: placeholdInfos);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Builds the vascular plaque section. Its max and mean results are in millimetres, the
        /// plaque result is flagged as a placeholder, and it has two children: a splitter and a
        /// plaque line.
        /// </summary>
        private static MeasureMetaSection CreateVasPlaques(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();

            // The keys come from Primitives.VasPlaques.VasPlaquesCal, so the placeholder entries
            // follow those constants if they change.
            placeholdInfos[Primitives.VasPlaques.VasPlaquesCal.MaxKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };

            placeholdInfos[Primitives.VasPlaques.VasPlaquesCal.MeanKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };

            placeholdInfos[Primitives.VasPlaques.VasPlaquesCal.VasPlaqueKey] = new List<KeyValuePair<string, string>> {
                    CreatePlaceHoldArg(true)
            };
            // The line child uses VasPlaqueLine, the base type that CreateSpecialDistance also
            // accepts. Each child takes its id from a Primitives.VasPlaques key.
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(VasPlaqueSplitter,
                                                                           Primitives.VasPlaques.SplitterKey,
                                                                           enableByDefault: true),
                                                     CreateItemMetaSection(VasPlaqueLine, Primitives.VasPlaques.LineKey,
                                                                           enableByDefault: true)
                                             };

            return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                             placehold: placeholdInfos,
                                             children: childList);
        }

        /// <summary>
        /// Builds the heart rate section on a single TimeSpan child with id and label "Time".
        /// </summary>
        private static MeasureMetaSection CreateHR(BaseType baseType) {
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(MeasureTypes.TimeSpan, "Time",
                                                                           "Time", true)
                                             };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true,
                                             children: childList);
        }

        /// <summary>
        /// Builds a two-area measurement from two AreaPerimeter children keyed TwoArea.Area1Key and
        /// Area2Key. Both children share one placeholder dictionary that marks the area result as
        /// indispensable and the perimeter result as disabled.
        /// </summary>
        private static MeasureMetaSection CreateTwoArea(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            // bool.ToString with the invariant culture yields "True", so the "Area" entry carries
            // IndispensableKey = "True".
            placeholdInfos["Area"] = new List<KeyValuePair<string, string>> {
                                             new KeyValuePair<string, string>(MeasureParam.IndispensableKey,
                                                                              true.ToString(
                                                                                  CultureInfo.InvariantCulture))
                                     };
            // The "Perimeter" entry carries IsEnabledKey = "False", which uses the same textual
            // form as the area flag.
            placeholdInfos["Perimeter"] = new List<KeyValuePair<string, string>> {
                                                  new KeyValuePair<string, string>(MeasureParam.IsEnabledKey,
                                                                                   false.ToString(
                                                                                       CultureInfo.InvariantCulture))
                                          };
            // The same dictionary instance is passed to both children, so a change to it here
            // applies to both areas.
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSectionFull(AreaPerimeter,
                                                                               TwoArea.Area1Key,
                                                                               placehold: placeholdInfos),
                                                     CreateItemMetaSectionFull(AreaPerimeter,
                                                                               TwoArea.Area2Key,
                                                                               placehold: placeholdInfos)
                                             };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, children: childList);
        }

        /// <summary>
        /// Groups two stenosis methods: "Area" uses StenosisTwoArea and "Diam" uses
        /// StenosisTwoDistance. CreateTwoStraightLine builds the distance variant with D1 and D2
        /// lines.
        /// </summary>
        private static MeasureMetaSection CreateStenosis(BaseType baseType) {
            return CreateItemMetaSection(baseType, children: new List<MeasureMetaSection> {
                                                                     CreateItemMetaSection(StenosisTwoArea, "Area",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(StenosisTwoDistance, "Diam",
                                                                                           enableByDefault: true)
                                                             });
        }

        /// <summary>
        /// Lists six A/B ratio methods that differ in the quantity compared: area, distance,
        /// vertical distance, time span, velocity and slope. The distance, vertical distance, time
        /// and slope variants are built by CreateTwoStraightLine, and the velocity variant by
        /// CreateTwoLocation.
        /// </summary>
        private static MeasureMetaSection CreateAbRatio(BaseType baseType) {
            return CreateItemMetaSection(baseType, children: new List<MeasureMetaSection> {
                                                                     CreateItemMetaSection(AbRatioTwoArea, "Area",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(AbRatioTwoDistance, "Diam",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(AbRatioTwoVerticalDistance,
                                                                                           "MDiam",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(AbRatioTwoTimeSpan, "Time",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(AbRatioTwoVelocity, "Velocity",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(AbRatioTwoSlope, "MVelocity",
                                                                                           description: "MVelocity",
                                                                                           enableByDefault: true)
                                                             });
        }

        /// <summary>
        /// Groups the two resistivity index methods, "ED" and "MD". CreateTwoLocation gives them
        /// Velocity children labelled PS/ED and PS/MD.
        /// </summary>
        private static MeasureMetaSection CreateResistivityIndex(BaseType baseType) {
            return CreateItemMetaSection(baseType, children: new List<MeasureMetaSection> {
                                                                     CreateItemMetaSection(
                                                                         ResistivityIndexTwoLocationByEd,
                                                                         "ED", enableByDefault: true),
                                                                     CreateItemMetaSection(
                                                                         ResistivityIndexTwoLocationByMd,
                                                                         "MD", enableByDefault: true)
                                                             });
        }

        /// <summary>
        /// Builds the gestational sac section. Its "Distance" result is labelled "GS", and it holds
        /// two three-distance children, "GSMean" and "GSMax".
        /// </summary>
        private static MeasureMetaSection CreateGs(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            placeholdInfos["Distance"] = new List<KeyValuePair<string, string>> {
                                                 new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "GS")
                                         };

            // The two children use ThreeDistanceMean and ThreeDistanceMax, so
            // CreateLWHStraightLine labels their lines D1, D2 and D3.
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(ThreeDistanceMean, "GSMean", "GS Mean"),
                                                     CreateItemMetaSection(ThreeDistanceMax, "GSMax", "GS Max")
                                             };

            // "GSMax" must match the id of the second child, or the working method names no child.
            var measureArgs = new List<KeyValuePair<string, string>> {
                                      new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, "GSMax")
                              };

            return CreateItemMetaSectionFull(baseType, enableByDefault: true, args: measureArgs,
                                             placehold: placeholdInfos, children: childList);
        }

        /// <summary>
        /// Builds a childless flow velocity profile section with the "CFVP" result flagged as a
        /// placeholder.
        /// </summary>
        private static MeasureMetaSection CreateFlowVelocityProfile(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            placeholdInfos["CFVP"] = new List<KeyValuePair<string, string>> {
                    CreatePlaceHoldArg(true)
            };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, placehold: placeholdInfos);
        }

        /// <summary>
        /// Groups the two flow velocity methods: "Point" uses FlowVelocity and "Profile" uses
        /// FlowVelocityProfile. CreateFlowVelocityProfile builds the profile variant.
        /// </summary>
        private static MeasureMetaSection CreateCFVP(BaseType baseType) {
            return CreateItemMetaSection(baseType, children: new List<MeasureMetaSection> {
                                                                     CreateItemMetaSection(MeasureTypes.FlowVelocity,
                                                                                           "Point",
                                                                                           enableByDefault: true),
                                                                     CreateItemMetaSection(
                                                                         MeasureTypes.FlowVelocityProfile,
                                                                         "Profile", enableByDefault: true)
                                                             });
        }

        /// <summary>
        /// Builds the manual-trace IMT section from two ManualTrace children. Their ids are the
        /// intima and vessel wall keys of Primitives.TwoManualTrace, labelled "Intima" and "Vessel
        /// Wall".
        /// </summary>
        private static MeasureMetaSection CreateIMTManualTrace(BaseType baseType) {
            List<MeasureMetaSection> childList = new List<MeasureMetaSection> {
                                                     CreateItemMetaSection(MeasureTypes.ManualTrace,
                                                                           Primitives.TwoManualTrace.IntimaKey,
                                                                           description: "Intima",
                                                                           enableByDefault: true),
                                                     CreateItemMetaSection(MeasureTypes.ManualTrace,
                                                                           Primitives.TwoManualTrace.VesselWallKey,
                                                                           description: "Vessel Wall",
                                                                           enableByDefault: true)
                                             };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, children: childList);
        }

        /// <summary>
        /// Builds a childless manual IMT section. The IMT result is flagged as a placeholder, and
        /// the average is reported in millimetres.
        /// </summary>
        private static MeasureMetaSection CreateManualIMT(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            // The keys come from ManualIMTCal, which is brought in by the using static directive
            // for AutoIMT.
            placeholdInfos[ManualIMTCal.IMTKey] = new List<KeyValuePair<string, string>> {
                    CreatePlaceHoldArg(true)
            };
            placeholdInfos[ManualIMTCal.AverageKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, placehold: placeholdInfos);
        }

        /// <summary>
        /// Builds a childless automatic IMT section. The IMT result is flagged as a placeholder,
        /// the average, maximum and minimum are in millimetres, and the count of successful points
        /// is labelled "Valid Points".
        /// </summary>
        private static MeasureMetaSection CreateAutoIMT(BaseType baseType) {
            Dictionary<string, List<KeyValuePair<string, string>>>
                    placeholdInfos = new Dictionary<string, List<KeyValuePair<string, string>>>();
            placeholdInfos[AutoIMTCal.IMTKey] = new List<KeyValuePair<string, string>> {
                    CreatePlaceHoldArg(true)
            };
            placeholdInfos[AutoIMTCal.AverageKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };
            placeholdInfos[AutoIMTCal.MaxKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };
            placeholdInfos[AutoIMTCal.MinKey] = new List<KeyValuePair<string, string>> {
                    CreateUnitArgument(Unit.mm)
            };
            // Only this entry sets a description instead of a unit, since a point count carries no
            // length unit.
            placeholdInfos[AutoIMTCal.SuccessfulPointsKey] = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>(MeasureParam.DescriptionKey, "Valid Points")
                };
            return CreateItemMetaSectionFull(baseType, enableByDefault: true, placehold: placeholdInfos);
        }

        #endregion
    }
}
