/*
 * Holds the fixed semantic identifiers for submodels, templates, concept descriptions, qualifiers
 * and data specifications, plus small helpers that recognise provenance qualifier types and
 * normalise asset-type names. It also supplies the ordering, equality and hash logic for
 * ConceptSpec values. Comparison checks idShort first, then the names triple, and on a tie hands
 * off to CompareFullKey or CompareFullKeyWith for the definitions triple, data type, unit and
 * isCaseOf list. The plain variants use the generic comparer for the option and list parts, while
 * the With variants use a comparer supplied by the caller. BuiltInConceptDescriptions exposes a
 * list held in a shared helper type.
 */
namespace Melronor.Aas
{
    using FSharp = global::Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.Json;
    using global::Microsoft.FSharp.Core;
    using global::Microsoft.FSharp.Collections;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class AasxSemantics
    {
        /// <summary>
        /// Base location and legacy prefix for concept description identifiers; both are kept
        /// verbatim as opaque strings.
        /// </summary>
        public const string CdBaseUrl = "https://docs.vallezo.example/aas-semantics";
        public const string LegacyCdPrefix = "https://vallezo.example/cd/";

        /// <summary>
        /// Sequence control data identifiers. The 1/0 prefix is current and the 2/0 prefix is
        /// legacy. Every 1/0 constant below starts with the 1/0 prefix, so a StartsWith test on
        /// that prefix also matches the legacy submodel URI, the template URI and both system
        /// variants, but never the bare submodel URI, which lacks the trailing slash.
        /// </summary>
        public const string SequenceControlDataPrefix = "https://vallezo.example/smt/SequenceControlData/1/0/";
        public const string LegacySequenceControlDataV2Prefix = "https://vallezo.example/smt/SequenceControlData/2/0/";
        public const string SequenceControlDataSubmodelUri = "https://vallezo.example/smt/SequenceControlData/1/0";
        public const string LegacySequenceControlDataSubmodelUri = "https://vallezo.example/smt/SequenceControlData/1/0/SequenceControlData";
        public const string SequenceControlDataTemplateUri = "https://vallezo.example/smt/SequenceControlData/1/0/Template";
        public const string SystemSequenceControlDataSubmodelUri = "https://vallezo.example/smt/SequenceControlData/1/0/SystemSequenceControlData";
        public const string SystemSequenceControlDataTemplateUri = "https://vallezo.example/smt/SequenceControlData/1/0/SystemTemplate";

        /// <summary>
        /// Prefix for extension identifiers; like the other prefixes it ends in a slash so that a
        /// segment can be appended directly.
        /// </summary>
        public const string AimcExtensionPrefix = "https://vallezo.example/aas/aimc/1/0/";

        /// <summary>
        /// 3D model identifiers. The legacy submodel URI and the template URI both begin with
        /// Models3DPrefix, while Models3DSubmodelUri is the same text without the trailing slash
        /// and so does not.
        /// </summary>
        public const string Models3DPrefix = "https://admin-shell.io/idta/Models3D/1/0/";
        public const string Models3DSubmodelUri = "https://admin-shell.io/idta/Models3D/1/0";
        public const string Models3DLegacySubmodelUri = "https://admin-shell.io/idta/Models3D/1/0/Submodel";
        public const string Models3DTemplateUri = "https://admin-shell.io/idta/Models3D/1/0/Template";

        /// <summary>
        /// Digital product passport identifiers. The submodel and template URIs share
        /// DppSubmodelPrefix, and DppIdtaSupplementalUri is a separate identifier under a different
        /// root that that prefix does not match.
        /// </summary>
        public const string DppSubmodelPrefix = "https://vallezo.example/smt/DigitalProductPassport/1/0/";
        public const string DppSubmodelUri = "https://vallezo.example/smt/DigitalProductPassport/1/0/DigitalProductPassport";
        public const string DppTemplateUri = "https://vallezo.example/smt/DigitalProductPassport/1/0/Template";
        public const string DppIdtaSupplementalUri = "https://admin-shell.io/idta/DigitalProductPassport/1/0/DigitalProductPassport";

        /// <summary>
        /// Manufacturing genealogy and quality identifiers, laid out the same way as the passport
        /// group: one prefix with the submodel and template URIs beneath it.
        /// </summary>
        public const string MfgQualitySubmodelPrefix = "https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/";
        public const string MfgQualitySubmodelUri = "https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/ManufacturingGenealogyAndQuality";
        public const string MfgQualityTemplateUri = "https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/Template";

        /// <summary>
        /// Published submodel identifiers, each paired with a template identifier and in some cases
        /// a legacy alias. Some are IRDI-style strings rather than URLs, so code that parses these
        /// constants as URIs cannot treat the whole group alike.
        /// </summary>
        public const string IdtaDppMetadataSubmodelUri = "https://admin-shell.io/idta/cds/dppMetadata/1";
        public const string IdtaDppMetadataTemplateUri = "https://admin-shell.io/IDTA-02099-1-0";
        public const string IdtaHierarchicalStructuresSubmodelUri = "https://admin-shell.io/idta/HierarchicalStructures/1/1/Submodel";
        public const string IdtaHierarchicalStructuresTemplateUri = "https://admin-shell.io/IDTA-02011-1-1";
        public const string IdtaExecutedProcessesSubmodelUri = "https://admin-shell.io/idta/ExecutedProcesses/1/0";
        public const string IdtaExecutedProcessesTemplateUri = "https://admin-shell.io/IDTA-02031-2";
        public const string IdtaTechnicalDataSubmodelUri = "0173-1#01-AHX837#002";
        public const string IdtaTechnicalDataTemplateUri = "https://admin-shell.io/idta-02003-2-0";
        public const string IdtaTechnicalDataZveiLegacyUri = "https://admin-shell.io/ZVEI/TechnicalData/Submodel/1/2";
        public const string IdtaHandoverDocumentationSubmodelUri = "0173-1#01-AHF578#003";
        public const string IdtaHandoverDocumentationTemplateUri = "https://admin-shell.io/idta/SubmodelTemplate/HandoverDocumentation/2/0";
        public const string IdtaHandoverDocumentationVdiLegacyUri = "https://admin-shell.io/vdi/2770/1/0/Documentation";
        public const string IdtaMaintenanceInstructionsSubmodelUri = "https://admin-shell.io/idta/MaintenanceInstructions/1/0";
        public const string IdtaMaintenanceInstructionsTemplateUri = "https://admin-shell.io/idta/SubmodelTemplate/MaintenanceInstructions/1/0";
        public const string IdtaPredictiveMaintenanceSubmodelUri = "https://admin-shell.io/idta/PredictiveMaintenance/1/0";
        public const string IdtaPredictiveMaintenanceTemplateUri = "https://admin-shell.io/idta/SubmodelTemplate/PredictiveMaintenance/1/0";
        public const string IdtaSmtArbitraryUri = "https://admin-shell.io/SMT/General/Arbitrary";
        /// <summary>
        /// Identifiers for a duration property, its unit and a duration concept in another
        /// dictionary, kept as opaque strings in their respective formats.
        /// </summary>
        public const string EclassDurationMsUri = "0173-1#02-AAO663#003";
        public const string EclassUnitMillisecondUri = "0173-1#05-AAA650#002";
        public const string IecCddDurationUri = "0112/2///61987#ABA934#008";
        /// <summary>
        /// Identifiers for a public-subject specific asset id and for the IEC 61360 data
        /// specification, the latter in both its current and template forms.
        /// </summary>
        public const string IdtaSpecificAssetPublicSubjectUri = "https://admin-shell.io/aas/3/0/SpecificAssetId/PublicSubject";
        public const string Iec61360DataSpecificationUri = "https://admin-shell.io/aas/3/0/DataSpecificationIEC61360";
        public const string Iec61360DataSpecificationTemplateUri = "https://admin-shell.io/DataSpecificationTemplates/DataSpecificationIec61360/3";
        /// <summary>
        /// Semantic identifiers for the cardinality, access mode and allowed-value qualifiers used
        /// in submodel templates.
        /// </summary>
        public const string SmtCardinalitySemanticUri = "https://admin-shell.io/SubmodelTemplates/Cardinality/1/0";
        public const string SmtAccessModeSemanticUri = "https://admin-shell.io/SubmodelTemplates/AccessMode/1/0";
        public const string SmtAllowedValueSemanticUri = "https://admin-shell.io/SubmodelTemplates/AllowedValue/1/0";

        /// <summary>
        /// Prefix for the qualifier semantics defined by this code base; the origin qualifier types
        /// below are plain type names and do not start with it.
        /// </summary>
        public const string QualifierSemanticPrefix = "https://vallezo.example/aas/qualifier/1/0/";
        /// <summary>
        /// Current and legacy provenance qualifier types; isProvenanceOriginQualifierType accepts
        /// either one.
        /// </summary>
        public const string ProvenanceOriginQualifierType = "melronor:origin";
        public const string LegacyProvenanceOriginQualifierType = "vallezo:origin";
        /// <summary>
        /// The two origin values an origin qualifier can carry, telling values filled in
        /// automatically apart from values entered by a user.
        /// </summary>
        public const string ProvenanceOriginAuto = "Auto";
        public const string ProvenanceOriginUser = "User";
        /// <summary>
        /// The suppression marker keeps the legacy namespace even though the current origin
        /// qualifier type uses the melronor namespace.
        /// </summary>
        public const string ProvenanceSuppressedExtensionName = "vallezo:auto-suppressed";
        /// <summary>
        /// DataSource qualifier type and its four value constants, which say where a value came
        /// from.
        /// </summary>
        public const string DataSourceQualifierType = "DataSource";
        public const string DataSourceSimulation = "Simulation";
        public const string DataSourceMeasurement = "Measurement";
        public const string DataSourceCatalogSpec = "CatalogSpec";
        public const string DataSourceEstimate = "Estimate";

        /// <summary>
        /// Returns true only when qType matches the current or the legacy origin type exactly. The
        /// two-string string.Equals compares ordinally and case-sensitively, so "Melronor:origin"
        /// or a padded value yields false.
        /// </summary>
        public static bool isProvenanceOriginQualifierType(string qType)
        {
            // Null never matches either type, so this guard returns false for it directly.
            if (qType != null)
            {
                return string.Equals(qType, ProvenanceOriginQualifierType) || string.Equals(qType, LegacyProvenanceOriginQualifierType);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a known short asset-type name to its full urn:melronor:aas:asset-type: identifier.
        /// Null becomes the empty string. Surrounding whitespace is trimmed before matching, so "
        /// EquipmentType " yields the full EquipmentType URN.
        /// </summary>
        public static string normalizeMelronorAssetType(string raw)
        {
            string text;
            if (raw == null)
            {
                text = "";
            }
            else
            {
                text = raw.Trim();
            }
            // Matching is ordinal and case-sensitive on the trimmed text. For example,
            // "equipmenttype" falls through unchanged, and a value that is already a full URN is
            // also returned as is, so normalising a result a second time changes nothing.
            string text2 = text;
            if (string.Equals(text2, "MelronorFractalSystem"))
            {
                return "urn:melronor:aas:asset-type:MelronorFractalSystem";
            }
            else if (string.Equals(text2, "CompositeProjectLine"))
            {
                return "urn:melronor:aas:asset-type:CompositeProjectLine";
            }
            else if (string.Equals(text2, "ActiveSystemController"))
            {
                return "urn:melronor:aas:asset-type:ActiveSystemController";
            }
            else if (string.Equals(text2, "PassiveDeviceUnit"))
            {
                return "urn:melronor:aas:asset-type:PassiveDeviceUnit";
            }
            else if (string.Equals(text2, "StudioAuthoringDraft"))
            {
                return "urn:melronor:aas:asset-type:StudioAuthoringDraft";
            }
            else if (string.Equals(text2, "TemplateType"))
            {
                return "urn:melronor:aas:asset-type:TemplateType";
            }
            else if (string.Equals(text2, "EquipmentType"))
            {
                return "urn:melronor:aas:asset-type:EquipmentType";
            }
            else
            {
                // Unknown names come back trimmed but otherwise untouched, not as an error or an
                // empty string.
                return text2;
            }
        }

        /// <summary>
        /// True for either the short name or the full URN, compared exactly. Nothing is trimmed, so
        /// " CompositeProjectLine" gives false, and null gives false. Passing a value through
        /// normalizeMelronorAssetType first makes surrounding whitespace harmless.
        /// </summary>
        public static bool isCompositeProjectLineAssetType(string s)
        {
            if (string.Equals(s, "CompositeProjectLine"))
            {
                return true;
            }
            else
            {
                return string.Equals(s, "urn:melronor:aas:asset-type:CompositeProjectLine");
            }
        }

        /// <summary>
        /// Second stage of the ConceptSpec ordering, used once idShort and names tie. It compares
        /// the definitions triple item by item, then dataTypeOpt, unitOpt and isCaseOf, and returns
        /// the first non-zero result. The unitVar argument is not read. Both specs must be
        /// non-null, because their fields are read straight away.
        /// </summary>
        internal static int CompareFullKey(AasxSemantics.ConceptSpec @this, AasxSemantics.ConceptSpec obj, FSharp.Unit unitVar)
        {
            int num;
            global::System.Collections.IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
            Tuple<string, string, string> item = @this.definitions;
            Tuple<string, string, string> tuple2 = obj.definitions;
            string item2 = item.Item1;
            string item3 = item.Item2;
            string item4 = item.Item3;
            string item5 = tuple2.Item1;
            string item6 = tuple2.Item2;
            string item7 = tuple2.Item3;
            // Ordinal comparison orders by UTF-16 code unit, so "Zeta" sorts before "alpha"
            // because 'Z' (0x5A) is below 'a' (0x61). A null item sorts before any non-null
            // string, and two nulls tie.
            int num2 = string.CompareOrdinal(item2, item5);
            int result7;
            if (num2 != 0)
            {
                result7 = num2;
            }
            else
            {
                int num3 = string.CompareOrdinal(item3, item6);
                if (num3 != 0)
                {
                    result7 = num3;
                }
                else
                {
                    result7 = string.CompareOrdinal(item4, item7);
                }
            }
            num = result7;
            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                // Under F# generic comparison None sorts before any Some, and two Some values
                // compare by their contents.
                num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.dataTypeOpt, obj.dataTypeOpt);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    // The unit option holds a string pair, which compares by its first string and
                    // then by its second.
                    int result2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(LanguagePrimitives.GenericComparer, @this.unitOpt, obj.unitOpt);
                    if (result2 < 0)
                    {
                        return result2;
                    }
                    else if (result2 > 0)
                    {
                        return result2;
                    }
                    else
                    {
                        genericComparer3 = LanguagePrimitives.GenericComparer;
                        FSharpList<string> isCaseOf = @this.isCaseOf;
                        FSharpList<string> isCaseOf2 = obj.isCaseOf;
                        // The list comparison is lexicographic: elements are compared in order,
                        // and when one list is a prefix of the other, the shorter list sorts
                        // first.
                        int result3 = isCaseOf.CompareTo(isCaseOf2, genericComparer3);
                        return result3;
                    }
                }
            }
        }

        internal static int CompareConceptSpec(AasxSemantics.ConceptSpec @this, AasxSemantics.ConceptSpec obj, FSharp.Unit unitVar)
        {
            if (obj != null)
            {
                int num;
                global::System.Collections.IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
                // idShort is compared ordinally, so the leading key is case-sensitive: "Pump" and
                // "pump" never tie here.
                num = string.CompareOrdinal(@this.idShort, obj.idShort);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer3 = LanguagePrimitives.GenericComparer;
                    Tuple<string, string, string> item = @this.names;
                    Tuple<string, string, string> tuple2 = obj.names;
                    string item2 = item.Item1;
                    string item3 = item.Item2;
                    string item4 = item.Item3;
                    string item5 = tuple2.Item1;
                    string item6 = tuple2.Item2;
                    string item7 = tuple2.Item3;
                    int num2 = string.CompareOrdinal(item2, item5);
                    int result5;
                    if (num2 != 0)
                    {
                        result5 = num2;
                    }
                    else
                    {
                        int num3 = string.CompareOrdinal(item3, item6);
                        if (num3 != 0)
                        {
                            result5 = num3;
                        }
                        else
                        {
                            result5 = string.CompareOrdinal(item4, item7);
                        }
                    }
                    // Handle to the second-stage comparison, called only when idShort and names
                    // both tie; the null passed for its unit parameter is never used.
                    global::System.Func<AasxSemantics.ConceptSpec, AasxSemantics.ConceptSpec, FSharp.Unit, int> func = AasxSemantics.CompareFullKey;
                    num = result5;
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        int result = func(@this, obj, null);
                        return result;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Same field order as CompareFullKey, but the option and list comparisons use the caller's
        /// comparer. The definitions strings are still compared ordinally, so the comparer cannot
        /// change how they order.
        /// </summary>
        internal static int CompareFullKeyWith(IComparer comp, AasxSemantics.ConceptSpec @this, AasxSemantics.ConceptSpec objTemp, FSharp.Unit unitVar)
        {
            int num;
            Tuple<string, string, string> item = @this.definitions;
            Tuple<string, string, string> tuple2 = objTemp.definitions;
            string item2 = item.Item1;
            string item3 = item.Item2;
            string item4 = item.Item3;
            string item5 = tuple2.Item1;
            string item6 = tuple2.Item2;
            string item7 = tuple2.Item3;
            int num2 = string.CompareOrdinal(item2, item5);
            int result7;
            if (num2 != 0)
            {
                result7 = num2;
            }
            else
            {
                int num3 = string.CompareOrdinal(item3, item6);
                if (num3 != 0)
                {
                    result7 = num3;
                }
                else
                {
                    result7 = string.CompareOrdinal(item4, item7);
                }
            }
            num = result7;
            if (num < 0)
            {
                return num;
            }
            else if (num > 0)
            {
                return num;
            }
            else
            {
                num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.dataTypeOpt, objTemp.dataTypeOpt);
                if (num2 < 0)
                {
                    return num2;
                }
                else if (num2 > 0)
                {
                    return num2;
                }
                else
                {
                    int result2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(comp, @this.unitOpt, objTemp.unitOpt);
                    if (result2 < 0)
                    {
                        return result2;
                    }
                    else if (result2 > 0)
                    {
                        return result2;
                    }
                    else
                    {
                        int result3 = @this.isCaseOf.CompareTo(objTemp.isCaseOf, comp);
                        return result3;
                    }
                }
            }
        }

        /// <summary>
        /// Comparer-aware counterpart of CompareConceptSpec. obj is cast only for the null test,
        /// and a non-null obj of another type throws InvalidCastException at that cast. Every field
        /// is read from objTemp, so the result describes obj only when both arguments refer to the
        /// same value.
        /// </summary>
        internal static int CompareConceptSpecWith(IComparer comp, AasxSemantics.ConceptSpec @this, object obj, AasxSemantics.ConceptSpec objTemp, FSharp.Unit unitVar)
        {
            // A null obj returns 1, the same rule as in CompareConceptSpec.
            if ((ConceptSpec)obj != null)
            {
                int num;
                num = string.CompareOrdinal(@this.idShort, objTemp.idShort);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    Tuple<string, string, string> item = @this.names;
                    Tuple<string, string, string> tuple2 = objTemp.names;
                    string item2 = item.Item1;
                    string item3 = item.Item2;
                    string item4 = item.Item3;
                    string item5 = tuple2.Item1;
                    string item6 = tuple2.Item2;
                    string item7 = tuple2.Item3;
                    int num2 = string.CompareOrdinal(item2, item5);
                    int result5;
                    if (num2 != 0)
                    {
                        result5 = num2;
                    }
                    else
                    {
                        int num3 = string.CompareOrdinal(item3, item6);
                        if (num3 != 0)
                        {
                            result5 = num3;
                        }
                        else
                        {
                            result5 = string.CompareOrdinal(item4, item7);
                        }
                    }
                    // Called only when idShort and names tie, with the same comparer passed
                    // through.
                    Func<IComparer, ConceptSpec, ConceptSpec, FSharp.Unit, int> func = AasxSemantics.CompareFullKeyWith;
                    num = result5;
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        int result = func(comp, @this, objTemp, null);
                        return result;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Folds the fields in this order: isCaseOf, unitOpt, dataTypeOpt, definitions, names,
        /// idShort. Each step sets num = C + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with
        /// the same constant C, so the order of the steps changes the result. The option and list
        /// hashes use comp, while the strings always use the default string comparer.
        /// </summary>
        internal static int GetConceptSpecHash(IEqualityComparer comp, AasxSemantics.ConceptSpec @this, FSharp.Unit unitVar)
        {
            int num = 0;
            // On the first step num is 0, so the shift terms add nothing and num becomes C plus
            // the isCaseOf hash. Arithmetic wraps on overflow in the default unchecked context.
            num = -1640531527 + (@this.isCaseOf.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(comp, @this.unitOpt) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.dataTypeOpt) + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            Tuple<string, string, string> item = @this.definitions;
            string text = item.Item1;
            string text2 = item.Item2;
            string text3 = item.Item3;
            int num3;
            // A null string adds 0 to the hash rather than throwing, matching the comparisons,
            // which also accept null items.
            if (text == null)
            {
                num3 = 0;
            }
            else
            {
                num3 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text);
            }
            int num4;
            int num5 = num3;
            // (h << 5) + h is h * 33 modulo overflow. A triple hashes as ((h1 * 33) ^ h2) * 33 ^
            // h3, so with all three items null the result is 0.
            int num6 = (num5 << 5) + num5;
            int num7;
            if (text2 == null)
            {
                num7 = 0;
            }
            else
            {
                num7 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text2);
            }
            num4 = num6 ^ num7;
            int num8 = (num4 << 5) + num4;
            int num9;
            if (text3 == null)
            {
                num9 = 0;
            }
            else
            {
                num9 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text3);
            }
            // The definitions triple's combined hash is folded into the running value with the
            // same step used for the other fields.
            num = num2 + ((num8 ^ num9) + ((num << 6) + (num >> 2)));
            int num10 = -1640531527;
            item = @this.names;
            text = item.Item1;
            text2 = item.Item2;
            text3 = item.Item3;
            int num11;
            if (text == null)
            {
                num11 = 0;
            }
            else
            {
                num11 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text);
            }
            num5 = num11;
            int num12 = (num5 << 5) + num5;
            int num13;
            if (text2 == null)
            {
                num13 = 0;
            }
            else
            {
                num13 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text2);
            }
            num4 = num12 ^ num13;
            int num14 = (num4 << 5) + num4;
            int num15;
            if (text3 == null)
            {
                num15 = 0;
            }
            else
            {
                num15 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text3);
            }
            // The names triple is mixed in the same way as definitions, with its own fresh copy of
            // the constant as the addend.
            num = num10 + ((num14 ^ num15) + ((num << 6) + (num >> 2)));
            int num16 = -1640531527;
            text = @this.idShort;
            int num17;
            if (text == null)
            {
                num17 = 0;
            }
            else
            {
                num17 = global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(text);
            }
            // idShort is the last field folded in, so it affects the final hash the most directly.
            num = num16 + (num17 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Checks, in order, the names triple, the definitions triple, dataTypeOpt, unitOpt and
        /// isCaseOf, and returns false at the first mismatch. The strings use ordinal string.Equals
        /// and the option and list parts use comp. obj is not null-checked, so passing null throws
        /// when its names are read.
        /// </summary>
        internal static bool ConceptSpecEquals(AasxSemantics.ConceptSpec @this, AasxSemantics.ConceptSpec obj, IEqualityComparer comp, FSharp.Unit unitVar)
        {
            Tuple<string, string, string> item = @this.names;
            Tuple<string, string, string> tuple2 = obj.names;
            string item2 = item.Item1;
            string item3 = item.Item2;
            string item4 = item.Item3;
            string item5 = tuple2.Item1;
            string item6 = tuple2.Item2;
            string item7 = tuple2.Item3;
            bool result;
            // string.Equals treats two nulls as equal and null against a non-null string as
            // unequal, so null items match only other nulls.
            if (string.Equals(item2, item5) && string.Equals(item3, item6))
            {
                result = string.Equals(item4, item7);
            }
            else
            {
                result = false;
            }
            if (result)
            {
                item = @this.definitions;
                tuple2 = obj.definitions;
                item2 = item.Item1;
                item3 = item.Item2;
                item4 = item.Item3;
                item5 = tuple2.Item1;
                item6 = tuple2.Item2;
                item7 = tuple2.Item3;
                bool result2;
                if (string.Equals(item2, item5) && string.Equals(item3, item6))
                {
                    result2 = string.Equals(item4, item7);
                }
                else
                {
                    result2 = false;
                }
                if (result2)
                {
                    // From here the comparer decides equality of the option contents, for example
                    // how the data type strings are compared.
                    bool result3 = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.dataTypeOpt, obj.dataTypeOpt);
                    if (result3)
                    {
                        bool result4 = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Tuple<string, string>>>(comp, @this.unitOpt, obj.unitOpt);
                        if (result4)
                        {
                            FSharpList<string> isCaseOf = @this.isCaseOf;
                            FSharpList<string> isCaseOf2 = obj.isCaseOf;
                            // List equality needs the same length and equal elements at each
                            // position under comp, so lists in a different order are unequal.
                            bool result5 = isCaseOf.Equals(isCaseOf2, comp);
                            return result5;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each read returns whatever the shared helper exposes; this getter adds no caching or
        /// copying of its own. Each element pairs two strings with two string triples.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpList<Tuple<string, string, Tuple<string, string, string>, Tuple<string, string, string>>> BuiltInConceptDescriptions
        {
            get
            {
                return global::AasRepositoryHelpers.AasSharedData.ContractDefinitions;
            }
        }
    }
}
