/*
 * Validates one SubmodelElement JSON node and, by recursing into its children, every element
 * nested below it. The result is an F# Result: Ok carrying Unit, or an error tuple of HTTP status,
 * error code and message. Checks run in a fixed order: the node's shape and modelType, then the
 * list-item idShort rule, then the extensions, semanticId and qualifiers shared by all types, then
 * the rules for the specific modelType. The first failure stops validation and is passed back
 * unchanged through every recursive level. ctxPath grows on each descent, so a message names the
 * exact nested position, such as 'sm.value[2].statements[0]'.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AasRepositoryHelpers;
using Microsoft.FSharp.Core;
using ValidationResult = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, System.Tuple<int, string, string>>;

namespace Melronor.Aas {
  public partial class TriPlaneAasRepository {
    /// <summary>
    /// inList is true only when a SubmodelElementList validates its own value items. Every other
    /// recursive call passes false, so the idShort ban below applies only to direct list children.
    /// </summary>
    internal ValidationResult validateSubmodelElementNode(JsonNode elNode, bool inList, string ctxPath) {
      ValidationResult Ok() => ValidationResult.NewOk(null);

      // Every failure built locally uses status 400. Errors returned by helper calls are passed up
      // as they are.
      ValidationResult Fail(string code, string message) =>
        ValidationResult.NewError(new Tuple<int, string, string>(400, code, message));

      // A key that holds JSON null counts as absent. So {"semanticId": null} skips the reference
      // check, exactly as if the key were missing.
      bool Has(JsonObject obj, string key) => obj.ContainsKey(key) && obj[key] != null;

      // A missing key, JSON null or a non-string value (a number, object or array) reads as an
      // empty string instead of throwing. Surrounding whitespace is removed before any set lookup
      // or comparison.
      string ReadTrimmed(JsonObject obj, string key) =>
        Has(obj, key) && obj[key] is JsonValue value && value.TryGetValue(out string text) ? text.Trim() : "";

      // Optional reference: if it is absent the result is Ok. If it is present, only the error
      // side of normalizeReferenceSignature matters, and the normalized signature is discarded.
      ValidationResult CheckReference(JsonObject obj, string key) {
        if (!Has(obj, key)) {
          return Ok();
        }
        FSharpResult<FSharpOption<string>, Tuple<int, string, string>> signature = normalizeReferenceSignature(obj[key]);
        return signature.IsError ? ValidationResult.NewError(signature.ErrorValue) : Ok();
      }

      // Children are checked in array order with inList false, and the loop stops at the first
      // failing child. An empty array is Ok.
      ValidationResult ValidateChildren(JsonArray items, string pathPrefix) {
        for (int index = 0; index < items.Count; index++) {
          ValidationResult child = validateSubmodelElementNode(items[index], false, $"{pathPrefix}[{index}]");
          if (child.IsError) {
            return child;
          }
        }
        return Ok();
      }

      // Arrays, primitive values and JSON null all fail here. This guarantees that AsObject on the
      // next line cannot throw.
      if (elNode == null || !(elNode is JsonObject)) {
        return Fail("AAS-E400_INVALID_SUBMODEL_ELEMENT", $"SubmodelElement at '{ctxPath}' must be a JSON object.");
      }
      JsonObject element = elNode.AsObject();
      string modelType = ReadTrimmed(element, "modelType");
      string idShort = ReadTrimmed(element, "idShort");

      // The modelType is looked up after trimming, so " Property " is tested as "Property".
      if (!concreteSubmodelElementTypes.Contains(modelType)) {
        return Fail("AAS-E400_INVALID_ELEMENT_MODEL_TYPE", $"SubmodelElement '{ctxPath}' has invalid modelType '{modelType}'.");
      }
      // A whitespace-only idShort trims to empty, so it still passes the AASd-120 check for list
      // items.
      if (inList && !string.IsNullOrEmpty(idShort)) {
        return Fail("AAS-E400_AASd_120_SML_ITEM_IDSHORT_FORBIDDEN", $"Constraint AASd-120: Direct child of SubmodelElementList at '{ctxPath}' must not define idShort ('{idShort}').");
      }

      // The common checks run in this order: extensions, then semanticId, then qualifiers. When
      // several are malformed, only the error from the earliest is reported.
      ValidationResult common = Has(element, "extensions") ? validateExtensionsNode(element["extensions"], ctxPath) : Ok();
      if (common.IsError) {
        return common;
      }
      common = CheckReference(element, "semanticId");
      if (common.IsError) {
        return common;
      }
      common = Has(element, "qualifiers") ? validateQualifiersNode(element["qualifiers"], ctxPath, null) : Ok();
      if (common.IsError) {
        return common;
      }

      switch (modelType) {
        case "Property":
        case "Range": {
          string valueType = ReadTrimmed(element, "valueType");
          // Property and Range share one rule: valueType must be in validDataTypeDefXsd, and an
          // absent or non-string valueType reads as empty. valueId is optional and is only
          // normalized.
          if (!validDataTypeDefXsd.Contains(valueType)) {
            return Fail("AAS-E400_INVALID_VALUE_TYPE", $"{modelType} at '{ctxPath}' has invalid or missing DataTypeDefXsd valueType '{valueType}'.");
          }
          return CheckReference(element, "valueId");
        }

        case "ReferenceElement": {
          return CheckReference(element, "value");
        }

        case "RelationshipElement":
        case "AnnotatedRelationshipElement": {
          // first and second are mandatory, unlike the optional references above. A missing first
          // is reported before second is looked at.
          if (!Has(element, "first")) {
            return Fail("AAS-E400_MISSING_RELATIONSHIP_FIRST", $"{modelType} at '{ctxPath}' requires 'first' Reference.");
          }
          ValidationResult reference = CheckReference(element, "first");
          if (reference.IsError) {
            return reference;
          }
          if (!Has(element, "second")) {
            return Fail("AAS-E400_MISSING_RELATIONSHIP_SECOND", $"{modelType} at '{ctxPath}' requires 'second' Reference.");
          }
          reference = CheckReference(element, "second");
          if (reference.IsError) {
            return reference;
          }
          if (modelType == "AnnotatedRelationshipElement" && Has(element, "annotations")) {
            // annotations is optional, but when present it must be an array with at least one
            // entry. An explicit empty array [] is rejected.
            if (!(element["annotations"] is JsonArray annotations) || annotations.Count == 0) {
              return Fail("AAS-E400_INVALID_ANNOTATIONS", $"AnnotatedRelationshipElement.annotations at '{ctxPath}' must be a non-empty array of DataElements.");
            }
            for (int index = 0; index < annotations.Count; index++) {
              string annotationPath = $"{ctxPath}.annotations[{index}]";
              JsonNode annotation = annotations[index];
              // Each annotation is first validated as a full SubmodelElement. Only then is its
              // type narrowed to the DataElement subtypes.
              ValidationResult annotationResult = validateSubmodelElementNode(annotation, false, annotationPath);
              if (annotationResult.IsError) {
                return annotationResult;
              }
              // modelType is read directly here because the recursive call above has just accepted
              // this node as an object with a valid modelType.
              string annotationType = annotation.AsObject()["modelType"].GetValue<string>().Trim();
              if (!dataElementSubtypes.Contains(annotationType)) {
                return Fail("AAS-E400_INVALID_ANNOTATION_TYPE", $"AnnotatedRelationshipElement.annotations at '{annotationPath}' requires a DataElement subtype, got '{annotationType}'.");
              }
            }
          }
          return Ok();
        }

        case "BasicEventElement": {
          if (!Has(element, "observed")) {
            return Fail("AAS-E400_MISSING_OBSERVED_REF", $"BasicEventElement at '{ctxPath}' requires 'observed' Reference.");
          }
          ValidationResult observed = CheckReference(element, "observed");
          if (observed.IsError) {
            return observed;
          }
          // The observed reference is checked here. All other event-specific rules are left to
          // AasFunctions.ValidateEventElement.
          return AasFunctions.ValidateEventElement(ctxPath, element, null);
        }

        case "Operation": {
          // One set covers all three variable arrays, so AASd-134 uniqueness spans them. A name
          // used in both inputVariables and outputVariables is a duplicate. Comparison is ordinal
          // and case-sensitive, so "Speed" and "speed" are distinct.
          HashSet<string> variableIdShorts = new HashSet<string>(StringComparer.Ordinal);
          foreach (string kind in new[] { "inputVariables", "outputVariables", "inoutputVariables" }) {
            if (!Has(element, kind)) {
              continue;
            }
            // Each variable kind is optional. If present, it must be an array whose entries are
            // objects, each wrapping a SubmodelElement in "value".
            if (!(element[kind] is JsonArray variables)) {
              return Fail("AAS-E400_INVALID_OPERATION_VARIABLES", $"{ctxPath}.{kind} must be a JSON array.");
            }
            for (int index = 0; index < variables.Count; index++) {
              string variablePath = $"{ctxPath}.{kind}[{index}]";
              if (!(variables[index] is JsonObject variable)) {
                return Fail("AAS-E400_INVALID_OPERATION_VARIABLE", $"{variablePath} must be a JSON object.");
              }
              if (!Has(variable, "value") || !(variable["value"] is JsonObject value)) {
                return Fail("AAS-E400_MISSING_OPERATION_VARIABLE_VALUE", $"{variablePath}.value must be a SubmodelElement object.");
              }
              string variableIdShort = ReadTrimmed(value, "idShort");
              // The idShort must start with an ASCII letter, followed by up to 127 letters, digits
              // or underscores, so 128 characters at most. For example, "speed_1" passes, while
              // "1speed" and "speed-1" fail.
              if (string.IsNullOrWhiteSpace(variableIdShort) || !Regex.IsMatch(variableIdShort, "^[a-zA-Z][a-zA-Z0-9_]{0,127}$")) {
                return Fail("AAS-E400_INVALID_OPERATION_VARIABLE_IDSHORT", $"{variablePath}.value.idShort '{variableIdShort}' is missing or invalid.");
              }
              // HashSet.Add returns false when the name was already recorded, which is how a
              // repeat is detected.
              if (!variableIdShorts.Add(variableIdShort)) {
                return Fail("AAS-E400_AASd_134_DUPLICATE_OPERATION_VARIABLE_IDSHORT", $"Constraint AASd-134: Duplicate OperationVariable idShort '{variableIdShort}' at '{variablePath}.value'.");
              }
              // The wrapped value is validated as a full element only after its idShort has passed
              // the name and uniqueness checks.
              ValidationResult valueResult = validateSubmodelElementNode(value, false, $"{variablePath}.value");
              if (valueResult.IsError) {
                return valueResult;
              }
            }
          }
          return Ok();
        }

        case "Entity": {
          string entityType = ReadTrimmed(element, "entityType");
          // entityType must be in validEntityTypes after trimming. A missing entityType reads as
          // empty and is looked up like any other value.
          if (!validEntityTypes.Contains(entityType)) {
            return Fail("AAS-E400_INVALID_ENTITY_TYPE", $"Entity at '{ctxPath}' has invalid entityType '{entityType}'.");
          }
          bool hasGlobalAssetId = false;
          if (Has(element, "globalAssetId")) {
            // GetValue<string> throws when globalAssetId is a number, object or array. The catch
            // treats such a value as no id, as does an empty or whitespace-only string.
            try {
              hasGlobalAssetId = !string.IsNullOrWhiteSpace(element["globalAssetId"].GetValue<string>());
            }
            catch (Exception) {
              hasGlobalAssetId = false;
            }
          }
          // specificAssetIds counts only as a non-empty array. An empty array or a non-array value
          // does not satisfy SelfManagedEntity.
          bool hasSpecificAssetIds = Has(element, "specificAssetIds")
            && element["specificAssetIds"] is JsonArray specificAssetIds
            && specificAssetIds.Count > 0;
          if (entityType == "SelfManagedEntity" && !hasGlobalAssetId && !hasSpecificAssetIds) {
            return Fail("AAS-E400_AASd_014_ENTITY_MISSING_ASSET_ID", $"Constraint AASd-014: SelfManagedEntity at '{ctxPath}' requires either globalAssetId or specificAssetIds.");
          }
          // This test uses presence, not content. A CoManagedEntity that carries an empty string
          // or an empty array under either key is still rejected.
          if (entityType == "CoManagedEntity" && (Has(element, "globalAssetId") || Has(element, "specificAssetIds"))) {
            return Fail("AAS-E400_AASd_014_COMANAGED_ENTITY_ASSET_ID_FORBIDDEN", $"Constraint AASd-014: CoManagedEntity at '{ctxPath}' must not define globalAssetId or specificAssetIds.");
          }
          if (Has(element, "statements")) {
            if (!(element["statements"] is JsonArray statements)) {
              return Fail("AAS-E400_INVALID_STATEMENTS", $"Entity.statements at '{ctxPath}' must be an array.");
            }
            // Statements are validated as ordinary child elements, with inList false, under the
            // path '<ctxPath>.statements[i]'.
            return ValidateChildren(statements, $"{ctxPath}.statements");
          }
          return Ok();
        }

        case "SubmodelElementCollection": {
          if (Has(element, "value")) {
            if (!(element["value"] is JsonArray collectionItems)) {
              return Fail("AAS-E400_INVALID_SMC_VALUE", $"SubmodelElementCollection.value at '{ctxPath}' must be an array.");
            }
            // Collection children are validated under '<ctxPath>.value[i]'. A collection with no
            // value key at all is Ok.
            return ValidateChildren(collectionItems, $"{ctxPath}.value");
          }
          return Ok();
        }

        case "SubmodelElementList": {
          string listElementType = ReadTrimmed(element, "typeValueListElement");
          string listValueType = ReadTrimmed(element, "valueTypeListElement");
          // typeValueListElement is mandatory and must be in validAasSubmodelElements.
          // valueTypeListElement is optional in general, but when given it must be a valid xsd
          // type.
          if (!validAasSubmodelElements.Contains(listElementType)) {
            return Fail("AAS-E400_SML_INVALID_LIST_ELEMENT_TYPE", $"SubmodelElementList at '{ctxPath}' has invalid or missing typeValueListElement '{listElementType}'.");
          }
          if (!string.IsNullOrEmpty(listValueType) && !validDataTypeDefXsd.Contains(listValueType)) {
            return Fail("AAS-E400_INVALID_VALUE_TYPE", $"SubmodelElementList at '{ctxPath}' has invalid valueTypeListElement '{listValueType}'.");
          }
          bool isDataValueList = listElementType == "Property" || listElementType == "Range";
          // AASd-109: a list of Property or Range items must declare valueTypeListElement. Each
          // item's valueType is later required to equal it exactly.
          if (isDataValueList && string.IsNullOrEmpty(listValueType)) {
            return Fail("AAS-E400_AASd_109_MISSING_VALUE_TYPE_LIST_ELEMENT", $"Constraint AASd-109: SubmodelElementList at '{ctxPath}' with typeValueListElement='{listElementType}' requires valueTypeListElement.");
          }
          // When semanticIdListElement is absent or null, listSemanticId stays null. The per-item
          // AASd-107 comparison is then replaced by the AASd-114 consistency check after the loop.
          FSharpResult<FSharpOption<string>, Tuple<int, string, string>> listSemantic = Has(element, "semanticIdListElement")
            ? normalizeReferenceSignature(element["semanticIdListElement"])
            : FSharpResult<FSharpOption<string>, Tuple<int, string, string>>.NewOk(null);
          if (listSemantic.IsError) {
            return ValidationResult.NewError(listSemantic.ErrorValue);
          }
          FSharpOption<string> listSemanticId = listSemantic.ResultValue;
          if (!Has(element, "value")) {
            return Ok();
          }
          if (!(element["value"] is JsonArray listItems)) {
            return Fail("AAS-E400_INVALID_SML_VALUE", $"SubmodelElementList.value at '{ctxPath}' must be an array.");
          }
          List<string> itemSemanticIds = new List<string>();
          for (int index = 0; index < listItems.Count; index++) {
            // List items get paths without ".value". A list at 'sm.items' gives item paths
            // 'sm.items[0]', 'sm.items[1]' and so on.
            string itemPath = $"{ctxPath}[{index}]";
            ValidationResult itemResult = validateSubmodelElementNode(listItems[index], true, itemPath);
            if (itemResult.IsError) {
              return itemResult;
            }
            JsonObject item = listItems[index].AsObject();
            string itemType = item["modelType"].GetValue<string>().Trim();
            bool typeMatches;
            // The abstract types SubmodelElement and DataElement match any member of their sets.
            // Every other typeValueListElement requires an exact ordinal match with the item's
            // modelType.
            if (listElementType == "SubmodelElement") {
              typeMatches = concreteSubmodelElementTypes.Contains(itemType);
            }
            else if (listElementType == "DataElement") {
              typeMatches = dataElementSubtypes.Contains(itemType);
            }
            else {
              typeMatches = string.Equals(itemType, listElementType, StringComparison.Ordinal);
            }
            if (!typeMatches) {
              return Fail("AAS-E400_AASd_108_LIST_ELEMENT_TYPE_MISMATCH", $"Constraint AASd-108: SubmodelElementList item at '{itemPath}' has modelType '{itemType}', expected '{listElementType}'.");
            }
            if (isDataValueList) {
              string itemValueType = ReadTrimmed(item, "valueType");
              if (!string.Equals(itemValueType, listValueType, StringComparison.Ordinal)) {
                return Fail("AAS-E400_AASd_109_VALUE_TYPE_MISMATCH", $"Constraint AASd-109: SubmodelElementList item at '{itemPath}' has valueType '{itemValueType}', expected '{listValueType}'.");
              }
            }
            if (Has(item, "semanticId")) {
              FSharpResult<FSharpOption<string>, Tuple<int, string, string>> itemSemantic = normalizeReferenceSignature(item["semanticId"]);
              if (itemSemantic.IsError) {
                return ValidationResult.NewError(itemSemantic.ErrorValue);
              }
              // A semanticId that normalizes to None is ignored. It takes part in neither AASd-107
              // nor AASd-114.
              if (itemSemantic.ResultValue != null) {
                string itemSemanticId = itemSemantic.ResultValue.Value;
                if (listSemanticId != null && !string.Equals(itemSemanticId, listSemanticId.Value, StringComparison.Ordinal)) {
                  return Fail("AAS-E400_AASd_107_SEMANTIC_ID_MISMATCH", $"Constraint AASd-107: SubmodelElementList item at '{itemPath}' semanticId '{itemSemanticId}' does not match semanticIdListElement '{listSemanticId.Value}'.");
                }
                itemSemanticIds.Add(itemSemanticId);
              }
            }
          }
          // For example, with no semanticIdListElement and items normalized to "A", "A" and "B",
          // the "B" differs from the first entry and AASd-114 fails. Items without a semanticId
          // are skipped, so "A" and an absent id pass.
          if (listSemanticId == null && itemSemanticIds.Count >= 2) {
            string firstSemanticId = itemSemanticIds[0];
            if (itemSemanticIds.Exists(id => !string.Equals(id, firstSemanticId, StringComparison.Ordinal))) {
              return Fail("AAS-E400_AASd_114_SEMANTIC_ID_MISMATCH", $"Constraint AASd-114: SubmodelElementList at '{ctxPath}' has items with mutually inconsistent semanticIds.");
            }
          }
          return Ok();
        }

        // Other modelTypes that pass the set lookup need no checks beyond the common ones above.
        default:
          return Ok();
      }
    }
  }
}
