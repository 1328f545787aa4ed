/*
 * Registers measurement base types and builds the metadata sections that describe each one. Each
 * description is an item section holding the base type id and argument attributes, plus an
 * optional calculator section with one subsection per output and formula, plus merged child
 * sections. CreateBaseType adds each type to the shared _baseTypes collection and rejects
 * duplicate ids. UpdateOptionalBaseTypes then moves feature-gated types into _disabledBaseTypes
 * according to application settings, and result lookups and full meta creation still reach those
 * disabled types. Section building funnels through CreateItemMetaSectionFull, which writes method
 * arguments, item arguments, the base type id, calculator defaults and overrides, then children,
 * so later steps overwrite earlier attributes with the same key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        /// <summary>
        /// Outputs and formulas come from the calculator. When calculator is null the base type
        /// gets a single output named after its id and no formulas, e.g. id "X" gives outputs
        /// ["X"].
        /// </summary>
        private static BaseType CreateBaseType<T>(string id, T calculator, bool isMultiMethod = false, Func<BaseType, MeasureMetaSection> metaCreator = null, params ModeTypeEnum[] modes)
            where T : class, ICalculator, ISupportedFormulars, ISupportedOutputs
        {
            var outputs = calculator != null ? calculator.SupportedOutputKeys : new[] { id };
            var formulars = calculator != null ? calculator.SupportedFormulars : null;

            return CreateBaseType(id, outputs, formulars, isMultiMethod, metaCreator, modes);
        }

        /// <summary>
        /// Falls back to DefaultBaseTypeCreator when no meta creator is passed, then registers the
        /// new type under its id.
        /// </summary>
        private static BaseType CreateBaseType(string id, string[] outputs = null, string[] formulars = null, bool isMultiMethod = false, Func<BaseType, MeasureMetaSection> metaCreator = null, params ModeTypeEnum[] modes)
        {
            metaCreator = metaCreator ?? DefaultBaseTypeCreator;
            var baseType = new BaseType(id, outputs, formulars, modes, isMultiMethod, metaCreator);
            // The BaseType is constructed before this check, so a duplicate id throws and leaves
            // the existing entry in _baseTypes as it was.
            if (_baseTypes.ContainsKey(id))
            {
                throw new Exception(string.Format("BaseType:{0} exists!", id));
            }

            _baseTypes.Add(baseType);

            return baseType;
        }

        /// <summary>
        /// Each feature flag is read from the Product-OptionalFeatures settings with "0" as
        /// default, so a missing entry disables the feature. Only the exact string "1" keeps the
        /// feature's base types active.
        /// </summary>
        private static void UpdateOptionalBaseTypes()
        {
            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Auto IMT", "0"))
            {
                _disabledBaseTypes.Add(AutoIMT);
                _disabledBaseTypes.Add(AutoIMTBilateral);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Auto NT", "0"))
            {
                _disabledBaseTypes.Add(AutoNT);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Elastic imaging", "0"))
            {
                _disabledBaseTypes.Add(Strain);
                _disabledBaseTypes.Add(StrainRatio);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Auto OB", "0"))
            {
                _disabledBaseTypes.Add(AutoOBDistance);
                _disabledBaseTypes.Add(AutoPerimeter);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Auto Bladder", "0"))
            {
                _disabledBaseTypes.Add(AutoBladder);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "CF Velocity Profile", "0"))
            {
                _disabledBaseTypes.Add(FlowVelocity);
                _disabledBaseTypes.Add(FlowVelocityProfile);
                _disabledBaseTypes.Add(CFVP);
            }

            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Auto EF", "0"))
            {
                _disabledBaseTypes.Add(SimpsonAutoTrace);
            }

            // Disabled types leave _baseTypes but stay in _disabledBaseTypes, which
            // TryParseBaseType and CreateBaseTypeMetas still consult.
            foreach (var disabledBaseType in _disabledBaseTypes)
            {
                _baseTypes.Remove(disabledBaseType);
            }
        }

        /// <summary>
        /// Maps output ids to the default unit written on their output sections. Keys match exactly
        /// and case-sensitively, and a repeated key in this initializer would throw
        /// ArgumentException when the dictionary is built.
        /// </summary>
        private static Dictionary<string, Unit> InitializeDefaultUnits()
        {
            var units = new Dictionary<string, Unit>()
            {
                { "HC", Unit.cm },
                { "BPD", Unit.cm },
                { "AC", Unit.cm },
                { "FL", Unit.cm },
                { "TTD", Unit.cm },
                { "FTA", Unit.cm2 },
                { "APTD", Unit.cm },
                { "THD", Unit.cm },
                { "OFD", Unit.cm },
                { "APAD", Unit.cm },
                { "TAD", Unit.cm },
                { "AxT", Unit.cm2 },
                { "SL", Unit.cm },
                { "TCD", Unit.cm },
                { "AFI", Unit.cm },
                { "Baseline", Unit.deg },
                { "Depth", Unit.cm },
                { "Distance", Unit.cm },
                { "Perimeter", Unit.cm },
                { "Area", Unit.cm2 },
                { "Volume", Unit.ml },
                { "Angle", Unit.deg },
                { "%Stenosis", Unit.Percentage },
                { "A/B Ratio", Unit.None },
                { "Time", Unit.sec },
                { "Timespan", Unit.sec },
                { "Velocity", Unit.cmPers },
                { "HR", Unit.bpm },
                { "Acceleration", Unit.cmPers2 },
                { "PS", Unit.cmPers },
                { "ED", Unit.cmPers },
                { "MD", Unit.cmPers },
                { "TAMAX", Unit.cmPers },
                { "TAMEAN", Unit.cmPers },
                { "TAMIN", Unit.cmPers },
                { "PI", Unit.None },
                { "RI", Unit.None },
                { "FLOW VOL", Unit.mlPermin },
                { "FLOW VOL(MAX)", Unit.mlPermin },
                { "Max PG", Unit.mmHg },
                { "Mean PG", Unit.mmHg },
                { "PG", Unit.mmHg },
                { "Flow Area", Unit.cm2 },
                { "Bladder", Unit.cm3 },
                { "Bladder Vol.", Unit.cm3 },
                { "Renal", Unit.cm },
                { "Renal Vol.(L)", Unit.ml },
                { "Renal Vol.(R)", Unit.ml },
                { "Prostate", Unit.ml },
                { "BNR", Unit.cm },
                { "BNS", Unit.cm },
                { "BND", Unit.cm },
                { "DWT", Unit.cm },
                { "RUV", Unit.cm3 },
                { "UTDMAX", Unit.mm },
                { "RADMAX", Unit.mm },
                { "Rectocele", Unit.None },
                { "Levator Hiatus Stress", Unit.cm },
                { "Prostate Volume", Unit.ml },
                { "PSAD", Unit.ngPerMLPerCM3 },
                { "PSA", Unit.ngPerML },
                { "PPSA", Unit.None },
                { "PPSA Coefficient", Unit.None },
                { "LV Study", Unit.None },
                { "BSA", Unit.m2 },
                { "EDV", Unit.ml },
                { "ESV", Unit.ml },
                { "SI", Unit.mlPerm2 },
                { "SV", Unit.cm3 },
                { "EF", Unit.Percentage },
                { "CO", Unit.LPerMin },
                { "CI", Unit.LPerMinLPerM2 },
                { "IVSd", Unit.cm },
                { "LVIDd", Unit.cm },
                { "LVPWd", Unit.cm },
                { "IVSs", Unit.cm },
                { "LVIDs", Unit.cm },
                { "LVPWs", Unit.cm },
                { "LVEDV", Unit.cm3 },
                { "LVESV", Unit.cm3 },
                { "LVIDd Index", Unit.None },
                { "LVd Mass", Unit.g },
                { "LVd Mass Index", Unit.None },
                { "LVd Mass(ASE)", Unit.g },
                { "LVd Mass Index(ASE)", Unit.None },
                { "LVIDs Index", Unit.None },
                { "LVs Mass", Unit.g },
                { "LVs Mass Index", Unit.None },
                { "LVs Mass(ASE)", Unit.g },
                { "LVs Mass Index(ASE)", Unit.None },
                { "%FS", Unit.Percentage },
                { "%IVS", Unit.Percentage },
                { "%LVPW", Unit.Percentage },
                { "RWT", Unit.cm },
                { "LVET", Unit.sec },
                { "MVcf", Unit.circumferencePers },
                { "Strain", Unit.Percentage },
                { "Tei Index", Unit.None },
                { "VTI", Unit.cm },
                { "VTI(Mean)", Unit.cm },
                { "Peak PG", Unit.mmHg },
                { "Ti Env", Unit.sec },
                { "MMPG", Unit.mmHg },
                { "MPG", Unit.mmHg },
                { "Vmax", Unit.cmPers },
                { "AT", Unit.sec },
                { "Angle α", Unit.deg },
                { "Angle β", Unit.deg },
                { "Slope", Unit.cmPers },
                { "DT", Unit.sec },
                { "Avg", Unit.cm }
            };

            return units;
        }

        /// <summary>
        /// Returns Unit.None for a null or empty id, while _units is null, or for an unmapped id.
        /// For example, "HR" gives Unit.bpm and "PI" gives Unit.None.
        /// </summary>
        private static Unit GetDefaultUnit(string outputId)
        {
            Unit unit;
            if (!string.IsNullOrEmpty(outputId) && _units != null && _units.TryGetValue(outputId, out unit))
            {
                return unit;
            }

            return Unit.None;
        }

        /// <summary>
        /// A plain lookup sees only enabled types and returns null for an unknown id. With
        /// forResultDeserialize, a type disabled by UpdateOptionalBaseTypes is still found.
        /// </summary>
        public static BaseType TryParseBaseType(string id, bool forResultDeserialize = false)
        {
            var baseType = _baseTypes.TryGetItem(id);
            if (baseType == null && forResultDeserialize)
            {
                baseType = _disabledBaseTypes.TryGetItem(id);
            }

            return baseType;
        }

        /// <summary>
        /// Builds a section for enabled and disabled base types alike through
        /// BaseType.CreateMetaSection. The indexer assignment means a type present in both lists
        /// keeps the section from its last call instead of throwing.
        /// </summary>
        internal static Dictionary<BaseType, MeasureMetaSection> CreateBaseTypeMetas()
        {
            var baseTypeMetaDict = new Dictionary<BaseType, MeasureMetaSection>();
            var allBasetypes = new List<BaseType>(_baseTypes);
            allBasetypes.AddRange(_disabledBaseTypes);
            foreach (var bt in allBasetypes)
            {
                baseTypeMetaDict[bt] = bt.CreateMetaSection();
            }

            return baseTypeMetaDict;
        }

        /// <summary>
        /// With no itemId, the section is named after the base type id and gets a calculator
        /// section filled with the default outputs, units and formulas.
        /// </summary>
        private static MeasureMetaSection DefaultBaseTypeCreator(BaseType baseType)
        {
            return CreateItemMetaSectionFull(baseType);
        }

        /// <summary>
        /// Returns two pairs: the value under argumentId, and the meta text under argumentId
        /// followed by MeasureParam.ArgMetaPostfixKey, so both end up as sibling attributes.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> CreateConfigurableArg(string argumentId, string value, string meta)
        {
            var metaKey = string.Format("{0}{1}", argumentId, MeasureParam.ArgMetaPostfixKey);
            return new[] {
                new KeyValuePair<string, string>(argumentId, value),
                new KeyValuePair<string, string>(metaKey, meta),
            };
        }
        
        /// <summary>
        /// Joins the names with ';', e.g. ("Outputs", "PS", "ED") gives "PS;ED". Null or no names
        /// give an empty value.
        /// </summary>
        private static KeyValuePair<string, string> CreateAvailableArg(string argumentId, params string[] availables)
        {
            var value = string.Empty;
            if (availables != null)
            {
                foreach (var avaiable in availables)
                {
                    value += avaiable + ";";
                }
                value = value.TrimEnd(';');
            }

            return new KeyValuePair<string, string>(argumentId, value);
        }

        /// <summary>
        /// bool.ToString with InvariantCulture writes "True" or "False".
        /// </summary>
        private static KeyValuePair<string, string> CreatePlaceHoldArg(bool isPlacehold = true)
        {
            return new KeyValuePair<string, string>(MeasureParam.PlaceholderKey, isPlacehold.ToString(CultureInfo.InvariantCulture));
        }

        private static KeyValuePair<string, string> CreateUnitArgument(Unit unit)
        {
            return new KeyValuePair<string, string>(MeasureParam.UnitKey, unit.ToString());
        }

        /// <summary>
        /// Collects the description and method attributes as item arguments and turns
        /// workingOutputs into calculator arguments, then hands everything to
        /// CreateItemMetaSectionFull.
        /// </summary>
        private static MeasureMetaSection CreateItemMetaSection(
            BaseType baseType,
            string itemId = null, 
            string description = null, 
            bool isChildItem = false,
            List<MeasureMetaSection> supportedMethods = null, 
            string defaultMethod = null, 
            params string[] workingOutputs)
        {
            var itemArguments = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(description))
            {
                itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }

            // Method attributes are written only for multi-method base types. Without an explicit
            // defaultMethod, the first supported method's name becomes the working method.
            if (baseType.IsMultiMethod)
            {
                if (supportedMethods != null && supportedMethods.Count > 0)
                {
                    var value = string.Empty;
                    foreach (var supportedMethod in supportedMethods)
                    {
                        value += supportedMethod.Name + ";";
                        if (string.IsNullOrEmpty(defaultMethod))
                        {
                            defaultMethod = supportedMethod.Name;
                        }
                    }

                    value = value.TrimEnd(';');
                    // Example: methods A and B with defaultMethod "B" give AvailableMethods "A;B"
                    // and WorkingMethod "B". CreateItemMetaSectionFull first writes "A" from the
                    // children, but these item arguments are applied after that and win.
                    itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey, value));
                }

                if (!string.IsNullOrEmpty(defaultMethod))
                {
                    itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, defaultMethod));
                }
            }

            Dictionary<string, List<KeyValuePair<string, string>>> outputsArguments = null;
            List<KeyValuePair<string, string>> calArguments = null;
            // A list containing MeasureParam.PlaceholderKey skips this block, so no primary output
            // or output list is set for it.
            if (workingOutputs != null && workingOutputs.Length > 0
                && !workingOutputs.Contains(MeasureParam.PlaceholderKey))
            {
                // This dictionary stays empty, so UpdateCalculatorSection passes over it.
                outputsArguments = new Dictionary<string, List<KeyValuePair<string, string>>>();

                // The first working output becomes the primary one, and the joined list replaces
                // the Outputs attribute built by InitializeCalculatorSection. For example, outputs
                // Distance and Depth with workingOutputs ["Depth"] end with Outputs "Depth" while
                // both output subsections remain. With an itemId, the calculator section holds
                // only these two attributes.
                var defaultOut = workingOutputs[0];
                calArguments = new List<KeyValuePair<string, string>>();
                calArguments.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, defaultOut));
                calArguments.Add(CreateAvailableArg(MeasureParam.OutputsKey, workingOutputs));
            }

            // Whether default calculator content is built is decided inside
            // CreateItemMetaSectionFull from itemId.
            return CreateItemMetaSectionFull(baseType, itemId, itemArguments, !isChildItem, calArguments, outputsArguments, supportedMethods);
        }

        /// <summary>
        /// The form the type section builders use: children are the supported methods,
        /// workingMethodKey (or selectedChildId) the default method. isPrimary and initializeAngleKeys change nothing:
        /// whether a calculator section is made follows from itemId alone, and no angle key is
        /// read back.
        /// </summary>
        private static MeasureMetaSection CreateItemMetaSection(
            BaseType baseType,
            string itemId = null,
            string description = null,
            bool isChildItem = false,
            List<MeasureMetaSection> supportedMethods = null,
            string defaultMethod = null,
            bool enableByDefault = false,
            bool isPrimary = false,
            List<MeasureMetaSection> children = null,
            string workingMethodKey = null,
            string[] initializeAngleKeys = null,
            List<MeasureMetaSection> childSectionMetas = null,
            string selectedChildId = null)
        {
            // The aliases are tried in order, so supportedMethods wins over children and
            // childSectionMetas, and defaultMethod over workingMethodKey and selectedChildId. The
            // empty workingOutputs array adds no calculator arguments.
            var section = CreateItemMetaSection(baseType, itemId, description, isChildItem,
                supportedMethods ?? children ?? childSectionMetas, defaultMethod ?? workingMethodKey ?? selectedChildId, new string[0]);
            // Written onto the finished section as "True".
            if (enableByDefault)
            {
                section.Attributes[MeasureParam.IsEnabledKey] = true.ToString(CultureInfo.InvariantCulture);
            }
            return section;
        }

        private static MeasureMetaSection CreateItemMetaSectionFull(BaseType baseType,
            string itemId = null,
            List<KeyValuePair<string, string>> itemArguments = null,
            bool initializeCalculator = true,
            List<KeyValuePair<string, string>> calculatorArguments = null,
            Dictionary<string, List<KeyValuePair<string, string>>> outputsArguments = null,
            List<MeasureMetaSection> childItemSections = null,
            bool enableByDefault = false,
            Dictionary<string, List<KeyValuePair<string, string>>> placehold = null,
            List<MeasureMetaSection> children = null,
            List<KeyValuePair<string, string>> args = null)
        {
            // The type section builders name the output arguments "placehold", the item
            // arguments "args" and the child sections "children", and mark items enabled by default.
            outputsArguments = outputsArguments ?? placehold;
            itemArguments = itemArguments ?? args;
            childItemSections = childItemSections ?? children;
            // The list is copied before the flag is appended, so the caller's list is not
            // modified. An IsEnabledKey already present is overwritten by the appended "True",
            // since later pairs win in UpdateMetaSectionArgs.
            if (enableByDefault)
            {
                itemArguments = new List<KeyValuePair<string, string>>(itemArguments ?? new List<KeyValuePair<string, string>>())
                {
                    new KeyValuePair<string, string>(MeasureParam.IsEnabledKey, true.ToString(CultureInfo.InvariantCulture))
                };
            }

            // Default calculator content is built only when no itemId is given, and the section
            // then takes the base type's id as its name.
            initializeCalculator = string.IsNullOrEmpty(itemId);
            itemId = string.IsNullOrEmpty(itemId) ? baseType.Id : itemId;

            var section = new MeasureMetaSection(itemId, MeasureSectionType.Item);
            // For multi-method types, the child names become AvailableMethods and the first child
            // becomes WorkingMethod. These are written before itemArguments, so a working method
            // among the item arguments replaces them.
            if (baseType.IsMultiMethod && childItemSections != null && childItemSections.Count > 0)
            {
                var methodArgs = new List<KeyValuePair<string, string>>();

                string availableMethods = string.Empty;
                string workingMethod = string.Empty;
                foreach (var childSection in childItemSections)
                {
                    availableMethods += childSection.Name + ";";
                    if (string.IsNullOrEmpty(workingMethod))
                    {
                        workingMethod = childSection.Name;
                    }
                }

                availableMethods = availableMethods.TrimEnd(';');
                methodArgs.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey, availableMethods));
                if (!string.IsNullOrEmpty(workingMethod))
                {
                    methodArgs.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, workingMethod));
                }

                UpdateMetaSectionArgs(section, methodArgs);
            }
            UpdateMetaSectionArgs(section, itemArguments);

            // Written after the item arguments, so an argument using BaseTypeKey cannot change
            // which base type the section points to.
            section.Attributes[MeasureParam.BaseTypeKey] = baseType.Id;

            // A base type without outputs gets no calculator section from this step, even when
            // calculator or output arguments are passed.
            if (baseType.AvaiableOutputs.Length > 0)
            {
                MeasureMetaSection calSection = null;

                if (initializeCalculator)
                {
                    InitializeCalculatorSection(baseType, ref calSection);
                }

                // calSection stays null unless it was initialized or arguments create it, so an
                // item with an itemId and no calculator or output arguments gets no calculator
                // section here.
                UpdateCalculatorSection(ref calSection, calculatorArguments, outputsArguments);
                if (calSection != null)
                {
                    section.Add(calSection);
                }
            }

            // Children are merged last, so a child matching an existing subsection, such as the
            // calculator, overwrites its attributes.
            UpdateChildSections(section, childItemSections);

            return section;
        }

        /// <summary>
        /// Later pairs overwrite earlier ones with the same key, and pairs with a null or empty key
        /// are skipped. A null section or an empty list does nothing.
        /// </summary>
        private static void UpdateMetaSectionArgs(MeasureMetaSection section, List<KeyValuePair<string, string>> args)
        {
            if (section != null && args != null && args.Count > 0)
            {
                foreach (var arg in args)
                {
                    if (string.IsNullOrEmpty(arg.Key))
                    {
                        continue;
                    }

                    section.Attributes[arg.Key] = arg.Value;
                }
            }
        }

        /// <summary>
        /// Parent &lt;= Child 
        /// </summary>
        private static void UpdateChildSections(MeasureMetaSection parent, List<MeasureMetaSection> childSections = null)
        {
            if (parent == null || childSections == null || childSections.Count == 0)
            {
                return;
            }

            foreach (var childSection in childSections)
            {
                var parentSec = parent.FirstOrDefault(x => x.Name == childSection.Name
                    && x.SectionType == childSection.SectionType);
                if (parentSec == null)
                {
                    parent.Add(childSection);
                }
                else
                {
                    foreach (var attr in childSection.Attributes)
                    {
                        parentSec.Attributes[attr.Key] = attr.Value;
                    }

                    // The child section is passed as the list of its own subsections, so merging
                    // continues one level down with the same rules.
                    UpdateChildSections(parentSec, childSection);
                }
            }
        }

        /// <summary>
        /// Reuses a passed calculator section or creates one. Output and formula subsections are
        /// found or created by name, so a repeated call does not duplicate them.
        /// </summary>
        private static void InitializeCalculatorSection(BaseType baseType, ref MeasureMetaSection calSection)
        {
            calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);

            var allOutputs = string.Empty;
            foreach (var outputId in baseType.AvaiableOutputs)
            {
                // Empty output ids are skipped both as subsections and in the Outputs list. For
                // example, outputs ["Distance", "", "Angle"] give Outputs "Distance;Angle", with
                // units cm and deg.
                if (string.IsNullOrEmpty(outputId))
                {
                    continue;
                }

                var oSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut
                    && x.Name == outputId);
                if (oSection == null)
                {
                    oSection = new MeasureMetaSection(outputId, MeasureSectionType.OutPut);
                    calSection.Add(oSection);
                }

                var unit = GetDefaultUnit(outputId);
                // No unit attribute is written for Unit.None, which covers unmapped ids as well as
                // ids mapped to None such as "PI".
                if (unit != Unit.None)
                {
                    oSection.Attributes[MeasureParam.UnitKey] = unit.ToString();
                }

                allOutputs += outputId + ";";
            }

            allOutputs = allOutputs.TrimEnd(';');
            calSection.Attributes[MeasureParam.OutputsKey] = allOutputs;

            // Formulas are optional. When present, each gets a subsection and the first becomes
            // the working formula.
            if (baseType.AvaiableFormulars != null && baseType.AvaiableFormulars.Length > 0)
            {
                foreach (var formularId in baseType.AvaiableFormulars)
                {
                    var fSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Formular
                        && x.Name == formularId);
                    if (fSection == null)
                    {
                        fSection = new MeasureMetaSection(formularId, MeasureSectionType.Formular);
                        calSection.Add(fSection);
                    }
                }

                var workingFormular = baseType.AvaiableFormulars.FirstOrDefault();
                calSection.Attributes.Add(MeasureParam.WorkingFormularKey, workingFormular);
            }
        }

        /// <summary>
        /// Creates the calculator section only when there is something to write, so with no
        /// arguments a null calSection stays null.
        /// </summary>
        private static void UpdateCalculatorSection(ref MeasureMetaSection calSection,
            List<KeyValuePair<string, string>> calculatorArguments = null,
            Dictionary<string, List<KeyValuePair<string, string>>> outputsArguments = null)
        {
            if (calculatorArguments != null && calculatorArguments.Count > 0)
            {
                calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);

                UpdateMetaSectionArgs(calSection, calculatorArguments);
            }

            if (outputsArguments != null && outputsArguments.Count > 0)
            {
                calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);

                foreach (var output in outputsArguments)
                {
                    var outputId = output.Key;
                    var outputArgs = output.Value;
                    // Outputs with an empty id or no arguments are skipped. Others reuse the
                    // matching output subsection, or create one when the output was not among the
                    // defaults.
                    if (string.IsNullOrEmpty(outputId) || outputArgs == null || outputArgs.Count == 0)
                    {
                        continue;
                    }

                    var oSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut
                        && x.Name == outputId);
                    if (oSection == null)
                    {
                        oSection = new MeasureMetaSection(outputId, MeasureSectionType.OutPut);
                        calSection.Add(oSection);
                    }

                    UpdateMetaSectionArgs(oSection, outputArgs);
                }
            }
        }
    }
}
