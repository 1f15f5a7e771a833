/*
 * Builds the JSON for Asset Administration Shell submodel elements: Property,
 * MultiLanguageProperty and ReferenceElement objects, plus the external and model references and
 * English display names they carry. rawProp, rawMlp and rawRef write keys in the same order:
 * modelType first, then idShort when it is non-empty, displayName when a usable label exists,
 * semanticId as an external global reference, and last the value. arbProp and msProp are presets
 * over rawProp. A block of read-only properties forwards lifecycle concept metadata from
 * ConceptCatalog. ensureConceptSpecsRegistered registers the traceability engine's concept specs
 * before this class's own.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Rt;
using Melronor.Codegen;

namespace Melronor.Aas
{
    public static partial class EquipmentLifecycleSubmodels
    {
        /// <summary>
        /// Each property below returns the matching ConceptCatalog member on every read and caches
        /// nothing, so the catalog stays the single source of these values. Per concept they come
        /// as a label triple, a description triple, an optional value type and an optional unit
        /// pair; this first pair carries only the model-description value type and unit. An
        /// FSharpOption of None is null, so a caller must null-check before reading Value.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty01
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ModelDescriptionValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty02
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ModelDescriptionUnit;
            }
        }

        /// <summary>
        /// From here the sets are complete and always in the same order: label, description, value
        /// type, unit. The first set is for the list of pre-alerts, and the sets that follow repeat
        /// the pattern for each further concept.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty03
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ListPreAlertsLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty04
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ListPreAlertsDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty05
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ListPreAlertsValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty06
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ListPreAlertsUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty07
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty08
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty09
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty10
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty11
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertMessageLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty12
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertMessageDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty13
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertMessageValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty14
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertMessageUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty15
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertValueLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty16
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertValueDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty17
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertValueValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty18
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.PreAlertValueUnit;
            }
        }

        /// <summary>
        /// The numeric suffixes only count upward through the sets of four; the concept a property
        /// belongs to is visible only in the catalog member it returns.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty19
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertAfterExceedingRemainingUsableLifeLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty20
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertAfterExceedingRemainingUsableLifeDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty21
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertAfterExceedingRemainingUsableLifeValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty22
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertAfterExceedingRemainingUsableLifeUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty23
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertMessageLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty24
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertMessageDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty25
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertMessageValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty26
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.AlertMessageUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty27
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.MaintenanceRequiredLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty28
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.MaintenanceRequiredDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty29
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.MaintenanceRequiredValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty30
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.MaintenanceRequiredUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty31
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorsLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty32
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorsDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty33
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorsValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty34
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorsUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty35
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty36
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty37
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty38
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionIndicatorUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty39
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionLevelLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty40
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionLevelDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty41
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionLevelValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty42
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.ConditionLevelUnit;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty43
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.RecommendedMaintenanceActionLabel;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string, string> TripleTextProperty44
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.RecommendedMaintenanceActionDescription;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<string> OptionalTextProperty45
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.RecommendedMaintenanceActionValueType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpOption<Tuple<string, string>> OptionalPairProperty46
        {
            get
            {
                return AasRepositoryHelpers.ConceptCatalog.RecommendedMaintenanceActionUnit;
            }
        }

        /// <summary>
        /// Registration runs in a fixed order: the traceability engine's specs first, then
        /// lifecycleConceptSpecs through AasxSemantics.registerExternalConceptSpecs. This method
        /// adds no guard of its own, so any run-once behaviour comes from those two callees.
        /// </summary>
        public static void ensureConceptSpecsRegistered()
        {
            DppTraceabilityEngine.ensureConceptSpecsRegistered();
            AasxSemantics.registerExternalConceptSpecs(lifecycleConceptSpecs);
        }

        /// <summary>
        /// Wraps one URI as an external reference with a single GlobalReference key. For example,
        /// "urn:a" gives
        /// {"type":"ExternalReference","keys":[{"type":"GlobalReference","value":"urn:a"}]}. The
        /// uri is stored exactly as given, with no check or trimming. Each builder below uses this
        /// for its semanticId, and each call creates new nodes that can be attached to a parent.
        /// </summary>
        internal static JsonObject mkExtRefJson(string uri)
        {
            JsonObject globalKey = new JsonObject();
            globalKey["type"] = JsonValue.Create("GlobalReference");
            globalKey["value"] = JsonValue.Create(uri);
            JsonArray keys = new JsonArray();
            keys.Add((JsonNode)globalKey);
            JsonObject reference = new JsonObject();
            reference["type"] = JsonValue.Create("ExternalReference");
            reference["keys"] = keys;
            return reference;
        }

        /// <summary>
        /// Builds a model reference whose keys array keeps the list order, with each tuple read as
        /// (key type, key value). For example, [("Submodel","s1"),("Property","p1")] gives
        /// {"type":"ModelReference","keys":[{"type":"Submodel","value":"s1"},{"type":"Property","value":"p1"}]}.
        /// An empty list gives an empty keys array.
        /// </summary>
        internal static JsonObject mkModelRefJson(FSharpList<Tuple<string, string>> keys)
        {
            JsonObject jsonObject;
            JsonNodeOptions? nullable = default;
            jsonObject = new JsonObject(nullable);
            JsonObject jsonObject2 = jsonObject;
            string propertyName = "type";
            string value = "ModelReference";
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject2)[propertyName] = (JsonNode)JsonValue.Create(value, nullable);
            nullable = default(JsonNodeOptions?);
            JsonArray jsonArray = new JsonArray(nullable);
            FSharpList<Tuple<string, string>> fSharpList = keys;
            // Walks the F# list by hand. TailOrNull is null only on the empty list, so the loop
            // reads the current cell's head while that cell has a tail, then steps to the tail.
            // The empty list skips the loop entirely.
            FSharpList<Tuple<string, string>> tailOrNull = fSharpList.TailOrNull;
            while (tailOrNull != null)
            {
                Tuple<string, string> tuple = fSharpList.HeadOrDefault;
                // Item2 is the key value and Item1 the key type. They are read in that order but
                // written type first.
                string item = tuple.Item2;
                string item2 = tuple.Item1;
                nullable = default(JsonNodeOptions?);
                JsonObject jsonObject3 = new JsonObject(nullable);
                JsonObject jsonObject4 = jsonObject3;
                string propertyName2 = "type";
                string value2 = item2;
                nullable = default(JsonNodeOptions?);
                ((JsonNode)jsonObject4)[propertyName2] = (JsonNode)JsonValue.Create(value2, nullable);
                JsonObject jsonObject5 = jsonObject3;
                string propertyName3 = "value";
                string value3 = item;
                nullable = default(JsonNodeOptions?);
                ((JsonNode)jsonObject5)[propertyName3] = (JsonNode)JsonValue.Create(value3, nullable);
                jsonArray.Add((JsonNode)jsonObject3);
                fSharpList = tailOrNull;
                tailOrNull = fSharpList.TailOrNull;
            }
            ((JsonNode)jsonObject)["keys"] = (JsonNode)jsonArray;
            return jsonObject;
        }

        /// <summary>
        /// Returns None (null) for a missing or whitespace-only label. Otherwise it returns a
        /// one-entry language-string array tagged "en" holding the trimmed label, so "  Level 2 "
        /// gives [{"language":"en","text":"Level 2"}]. The language is "en" whatever the text's
        /// actual language.
        /// </summary>
        internal static FSharpOption<JsonArray> mkDisplayJson(FSharpOption<string> labelOpt)
        {
            FSharpOption<string> fSharpOption;
            string value;
            JsonArray jsonArray;
            JsonNodeOptions? nullable = default;
            // F# represents None as null, so this test is the None case; a Some whose text is
            // blank also ends at the null return below.
            if (labelOpt != null)
            {
                fSharpOption = labelOpt;
                value = fSharpOption.Value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = fSharpOption.Value;
                    jsonArray = new JsonArray(nullable);
                    nullable = default(JsonNodeOptions?);
                    JsonObject jsonObject = new JsonObject(nullable);
                    JsonObject jsonObject2 = jsonObject;
                    string propertyName = "language";
                    string value2 = "en";
                    nullable = default(JsonNodeOptions?);
                    ((JsonNode)jsonObject2)[propertyName] = (JsonNode)JsonValue.Create(value2, nullable);
                    JsonObject jsonObject3 = jsonObject;
                    string propertyName2 = "text";
                    // Only the label text is trimmed. Entries passed to rawMlp keep their
                    // whitespace.
                    string value3 = value.Trim();
                    nullable = default(JsonNodeOptions?);
                    ((JsonNode)jsonObject3)[propertyName2] = (JsonNode)JsonValue.Create(value3, nullable);
                    jsonArray.Add((JsonNode)jsonObject);
                    // Each call returns a fresh array. Because a JSON node can have only one
                    // parent, each element needs its own copy, which this provides.
                    return FSharpOption<JsonArray>.Some(jsonArray);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a Property element. Keys are written in a fixed order: modelType, optional
        /// idShort, optional displayName, semanticId, valueType, value. valueType is copied as
        /// given, with no check against XSD type names. A null valueStr becomes "", so the value is
        /// written as a string.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static JsonObject rawProp(string idShort, FSharpOption<string> labelOpt, string semUri, string valueType, string valueStr)
        {
            JsonObject jsonObject;
            JsonNodeOptions? nullable = default;
            jsonObject = new JsonObject(nullable);
            JsonObject jsonObject2 = jsonObject;
            string propertyName = "modelType";
            string value = "Property";
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject2)[propertyName] = (JsonNode)JsonValue.Create(value, nullable);
            // idShort is left out only for exactly "". Whitespace or any other text goes through
            // sanitizeIdShortPart before it is stored.
            if (!string.Equals(idShort, ""))
            {
                JsonObject jsonObject3 = jsonObject;
                string propertyName2 = "idShort";
                string value2 = sanitizeIdShortPart(idShort);
                nullable = default(JsonNodeOptions?);
                ((JsonNode)jsonObject3)[propertyName2] = (JsonNode)JsonValue.Create(value2, nullable);
            }
            // displayName appears only when mkDisplayJson yields Some, that is, when the label has
            // non-whitespace text.
            FSharpOption<JsonArray> fSharpOption = mkDisplayJson(labelOpt);
            if (fSharpOption != null)
            {
                FSharpOption<JsonArray> fSharpOption2 = fSharpOption;
                JsonArray jsonArray = fSharpOption2.Value;
                ((JsonNode)jsonObject)["displayName"] = (JsonNode)jsonArray;
            }
            ((JsonNode)jsonObject)["semanticId"] = (JsonNode)mkExtRefJson(semUri);
            JsonObject jsonObject4 = jsonObject;
            string propertyName3 = "valueType";
            string value3 = valueType;
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject4)[propertyName3] = (JsonNode)JsonValue.Create(value3, nullable);
            JsonObject jsonObject5 = jsonObject;
            string propertyName4 = "value";
            string value4;
            // A null value becomes an empty string rather than JSON null.
            if (valueStr == null)
            {
                value4 = "";
            }
            else
            {
                value4 = valueStr;
            }
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject5)[propertyName4] = (JsonNode)JsonValue.Create(value4, nullable);
            return jsonObject;
        }

        /// <summary>
        /// Shorthand with no display name and a fixed "Arbitrary" semantic URI. Only idShort,
        /// valueType and value vary.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static JsonObject arbProp(string idShort, string valueType, string valueStr)
        {
            return rawProp(idShort, null, "https://admin-shell.io/SMT/General/Arbitrary", valueType, valueStr);
        }

        /// <summary>
        /// Uses a fixed semantic id and valueType xs:double. The number is turned into text by
        /// fmtDouble, so the stored value string follows that function's formatting.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static JsonObject msProp(string idShort, double msVal)
        {
            return rawProp(idShort, null, "0173-1#02-AAO663#003", "xs:double", fmtDouble(msVal));
        }

        /// <summary>
        /// Builds a MultiLanguageProperty from (language, text) pairs. For example, [("", "Hi"),
        /// ("de", " ")] gives value [{"language":"en","text":"Hi"}]: the blank-text entry is
        /// dropped and the blank language falls back to "en". The header keys follow the same rules
        /// as rawProp.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static JsonObject rawMlp(string idShort, FSharpOption<string> labelOpt, string semUri, FSharpList<Tuple<string, string>> entries)
        {
            JsonObject jsonObject;
            JsonNodeOptions? nullable = default;
            jsonObject = new JsonObject(nullable);
            JsonObject jsonObject2 = jsonObject;
            string propertyName = "modelType";
            string value = "MultiLanguageProperty";
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject2)[propertyName] = (JsonNode)JsonValue.Create(value, nullable);
            if (!string.Equals(idShort, ""))
            {
                JsonObject jsonObject3 = jsonObject;
                string propertyName2 = "idShort";
                string value2 = sanitizeIdShortPart(idShort);
                nullable = default(JsonNodeOptions?);
                ((JsonNode)jsonObject3)[propertyName2] = (JsonNode)JsonValue.Create(value2, nullable);
            }
            FSharpOption<JsonArray> fSharpOption = mkDisplayJson(labelOpt);
            FSharpOption<JsonArray> fSharpOption2;
            JsonArray jsonArray2;
            if (fSharpOption != null)
            {
                fSharpOption2 = fSharpOption;
                jsonArray2 = fSharpOption2.Value;
                ((JsonNode)jsonObject)["displayName"] = (JsonNode)jsonArray2;
            }
            ((JsonNode)jsonObject)["semanticId"] = (JsonNode)mkExtRefJson(semUri);
            // jsonArray2 is reused here. The display array it held is already attached under
            // displayName, so pointing the variable at a new array leaves that attached array
            // unchanged.
            nullable = default(JsonNodeOptions?);
            jsonArray2 = new JsonArray(nullable);
            FSharpList<Tuple<string, string>> fSharpList = entries;
            FSharpList<Tuple<string, string>> tailOrNull = fSharpList.TailOrNull;
            while (tailOrNull != null)
            {
                Tuple<string, string> tuple = fSharpList.HeadOrDefault;
                string item = tuple.Item2;
                string item2 = tuple.Item1;
                // Entries with blank text are skipped. Kept text is stored untrimmed, unlike
                // display labels.
                if (!string.IsNullOrWhiteSpace(item))
                {
                    nullable = default(JsonNodeOptions?);
                    JsonObject jsonObject3 = new JsonObject(nullable);
                    JsonObject jsonObject4 = jsonObject3;
                    string propertyName3 = "language";
                    string value3;
                    // A null or whitespace language tag falls back to "en". Other tags are copied
                    // unchanged.
                    if (string.IsNullOrWhiteSpace(item2))
                    {
                        value3 = "en";
                    }
                    else
                    {
                        value3 = item2;
                    }
                    nullable = default(JsonNodeOptions?);
                    ((JsonNode)jsonObject4)[propertyName3] = (JsonNode)JsonValue.Create(value3, nullable);
                    JsonObject jsonObject5 = jsonObject3;
                    string propertyName4 = "text";
                    string value4 = item;
                    nullable = default(JsonNodeOptions?);
                    ((JsonNode)jsonObject5)[propertyName4] = (JsonNode)JsonValue.Create(value4, nullable);
                    jsonArray2.Add((JsonNode)jsonObject3);
                }
                fSharpList = tailOrNull;
                tailOrNull = fSharpList.TailOrNull;
            }
            // When no entry survives, the value key is left out entirely rather than written as an
            // empty array.
            if (jsonArray2.Count > 0)
            {
                ((JsonNode)jsonObject)["value"] = (JsonNode)jsonArray2;
            }
            return jsonObject;
        }

        /// <summary>
        /// Builds a ReferenceElement with the same header rules as rawProp. refValue itself becomes
        /// the value, for example an object from mkExtRefJson or mkModelRefJson. A JSON node can
        /// belong to only one parent, so refValue must not already sit in another tree, and one
        /// object can't be used for two elements.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static JsonObject rawRef(string idShort, FSharpOption<string> labelOpt, string semUri, JsonObject refValue)
        {
            JsonNodeOptions? nullable = default;
            JsonObject jsonObject = new JsonObject(nullable);
            JsonObject jsonObject2 = jsonObject;
            string propertyName = "modelType";
            string value = "ReferenceElement";
            nullable = default(JsonNodeOptions?);
            ((JsonNode)jsonObject2)[propertyName] = (JsonNode)JsonValue.Create(value, nullable);
            if (!string.Equals(idShort, ""))
            {
                JsonObject jsonObject3 = jsonObject;
                string propertyName2 = "idShort";
                string value2 = sanitizeIdShortPart(idShort);
                nullable = default(JsonNodeOptions?);
                ((JsonNode)jsonObject3)[propertyName2] = (JsonNode)JsonValue.Create(value2, nullable);
            }
            FSharpOption<JsonArray> fSharpOption = mkDisplayJson(labelOpt);
            if (fSharpOption != null)
            {
                FSharpOption<JsonArray> fSharpOption2 = fSharpOption;
                JsonArray jsonArray = fSharpOption2.Value;
                ((JsonNode)jsonObject)["displayName"] = (JsonNode)jsonArray;
            }
            ((JsonNode)jsonObject)["semanticId"] = (JsonNode)mkExtRefJson(semUri);
            ((JsonNode)jsonObject)["value"] = (JsonNode)refValue;
            return jsonObject;
        }
    }
}
