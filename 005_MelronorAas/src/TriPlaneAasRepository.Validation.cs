using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ValidationResult = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<int, string, string>>;

namespace Melronor.Aas
{
    public partial class TriPlaneAasRepository
    {
        private static ValidationResult validationFail(string code, string message) =>
            ValidationResult.NewError(new Tuple<int, string, string>(400, code, message));

        private static string trimmedOrEmpty(JsonObject obj, string key) =>
            obj.ContainsKey(key) && obj[key] is JsonValue v && v.TryGetValue(out string s) ? s.Trim() : "";

        private ValidationResult checkOptionalReference(JsonObject obj, string key)
        {
            if (!obj.ContainsKey(key) || obj[key] == null) return ValidationResult.NewOk(null);
            var sig = this.normalizeReferenceSignature(obj[key]);
            return sig.IsError ? ValidationResult.NewError(sig.ErrorValue) : ValidationResult.NewOk(null);
        }

        /// <summary>
        /// Extensions of a Referable (ctx names it in messages): an array of objects, each with a
        /// name, unique within the array (AASd-077), an optional valid DataTypeDefXsd valueType and
        /// well-formed semanticId / refersTo references.
        /// </summary>
        internal ValidationResult validateExtensionsNode(JsonNode node, string ctx)
        {
            if (node is not JsonArray arr)
                return validationFail("AAS-E400_INVALID_EXTENSIONS", $"{ctx}.extensions must be an array.");
            var names = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < arr.Count; i++)
            {
                if (arr[i] is not JsonObject ext)
                    return validationFail("AAS-E400_INVALID_EXTENSION", $"{ctx}.extensions[{i}] must be a JSON object.");
                string name = trimmedOrEmpty(ext, "name");
                if (name.Length == 0)
                    return validationFail("AAS-E400_INVALID_EXTENSION", $"{ctx}.extensions[{i}] needs a name.");
                if (!names.Add(name))
                    return validationFail("AAS-E400_AASd_077_DUPLICATE_EXTENSION_NAME", $"Constraint AASd-077: extension name '{name}' occurs more than once in {ctx}.");
                if (ext.ContainsKey("valueType") && ext["valueType"] != null && !SetModule.Contains(trimmedOrEmpty(ext, "valueType"), this.validDataTypeDefXsd))
                    return validationFail("AAS-E400_INVALID_VALUE_TYPE", $"{ctx}.extensions[{i}] has invalid DataTypeDefXsd valueType '{trimmedOrEmpty(ext, "valueType")}'.");
                if (ext.ContainsKey("value") && ext["value"] != null && !this.isValidXsdLexicalValue(ext.ContainsKey("valueType") && ext["valueType"] != null ? trimmedOrEmpty(ext, "valueType") : "xs:string", trimmedOrEmpty(ext, "value")))
                    return validationFail("AAS-E400_INVALID_VALUE_TYPE", $"{ctx}.extensions[{i}] value is not a valid {trimmedOrEmpty(ext, "valueType")}.");
                var semantic = this.checkOptionalReference(ext, "semanticId");
                if (semantic.IsError) return semantic;
                if (ext.ContainsKey("refersTo") && ext["refersTo"] != null)
                {
                    if (ext["refersTo"] is not JsonArray refs)
                        return validationFail("AAS-E400_INVALID_REFERENCE", $"{ctx}.extensions[{i}].refersTo must be an array.");
                    foreach (var r in refs)
                    {
                        var sig = this.normalizeReferenceSignature(r);
                        if (sig.IsError) return ValidationResult.NewError(sig.ErrorValue);
                    }
                }
            }
            return ValidationResult.NewOk(null);
        }

        /// <summary>
        /// Qualifiers of a Qualifiable (ctx names it in messages): an array of objects with a type,
        /// unique within the array (AASd-021), a valid DataTypeDefXsd valueType that its value fits (AASd-020), an optional kind
        /// (ConceptQualifier, ValueQualifier, TemplateQualifier) and well-formed semanticId / valueId.
        /// When the owner's kind is given, a TemplateQualifier needs kind Template (AASd-119).
        /// </summary>
        internal ValidationResult validateQualifiersNode(JsonNode node, string ctx, FSharpOption<string> ownerKindOpt)
        {
            if (node is not JsonArray arr)
                return validationFail("AAS-E400_INVALID_QUALIFIERS", $"{ctx}.qualifiers must be an array.");
            var types = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < arr.Count; i++)
            {
                if (arr[i] is not JsonObject q)
                    return validationFail("AAS-E400_INVALID_QUALIFIER", $"{ctx}.qualifiers[{i}] must be a JSON object.");
                string type = trimmedOrEmpty(q, "type");
                if (type.Length == 0)
                    return validationFail("AAS-E400_INVALID_QUALIFIER", $"{ctx}.qualifiers[{i}] needs a type.");
                if (!types.Add(type))
                    return validationFail("AAS-E400_AASd_021_DUPLICATE_QUALIFIER_TYPE", $"Constraint AASd-021: qualifier type '{type}' occurs more than once in {ctx}.");
                string valueType = trimmedOrEmpty(q, "valueType");
                if (!SetModule.Contains(valueType, this.validDataTypeDefXsd))
                    return validationFail("AAS-E400_INVALID_VALUE_TYPE", $"{ctx}.qualifiers[{i}] has invalid or missing DataTypeDefXsd valueType '{valueType}'.");
                if (q.ContainsKey("value") && q["value"] != null && !this.isValidXsdLexicalValue(valueType, trimmedOrEmpty(q, "value")))
                    return validationFail("AAS-E400_AASd_020_QUALIFIER_VALUE_TYPE", $"Constraint AASd-020: {ctx}.qualifiers[{i}] value is not a valid {valueType}.");
                if (q.ContainsKey("kind") && q["kind"] != null)
                {
                    string kind = trimmedOrEmpty(q, "kind");
                    if (kind != "ConceptQualifier" && kind != "ValueQualifier" && kind != "TemplateQualifier")
                        return validationFail("AAS-E400_INVALID_QUALIFIER_KIND", $"{ctx}.qualifiers[{i}] has invalid kind '{kind}'.");
                    if (kind == "TemplateQualifier" && ownerKindOpt != null && !string.Equals(ownerKindOpt.Value, "Template", StringComparison.Ordinal))
                        return validationFail("AAS-E400_AASd_119_TEMPLATE_QUALIFIER_KIND", $"Constraint AASd-119: {ctx} has a TemplateQualifier but is not of kind Template.");
                }
                var semantic = this.checkOptionalReference(q, "semanticId");
                if (semantic.IsError) return semantic;
                var valueId = this.checkOptionalReference(q, "valueId");
                if (valueId.IsError) return valueId;
            }
            return ValidationResult.NewOk(null);
        }
    }
}
