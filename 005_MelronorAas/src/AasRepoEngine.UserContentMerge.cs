/*
 * Carries content from an existing submodel's JSON into a newly built one, changing the new JSON
 * objects in place. mergeSequenceUserAnnotations checks that the old sequence has an element array
 * and then hands off to MergeSubmodelElements. That method copies over the UserAnnotations element
 * and passes the control artifacts to MergeControlArtifacts. MergeAimcElements does the same kind
 * of work: it merges extensions first, then mapping configurations. The small helpers read and
 * write named Property values and "melronor:origin" qualifiers inside element objects.
 * IsPreservedLogicalPort uses those helpers to decide whether a port must be kept. The static name
 * sets and lists are read through from AasRepositoryHelpers.RepoSharedState on every access.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Expression-bodied, so every read goes back to RepoSharedState and nothing is cached in this
    /// class.
    /// </summary>
    internal static FSharpSet<string> sealedControlArtifactChildNames => AasRepositoryHelpers.RepoSharedState.ProtectedFieldLookup;

    internal static FSharpList<string> SealedControlArtifactChildList => AasRepositoryHelpers.RepoSharedState.ProtectedFieldNames;

    /// <summary>
    /// True only when idShort is non-blank, IdShortMatcher matches no entry of the sealed set, and
    /// it lacks the case-sensitive "Document_DS2_" prefix. For example, "Document_DS2_01" gives
    /// false even when it is not in the sealed set.
    /// </summary>
    internal static bool isCustomControlArtifactChild(string idShort)
    {
        if (!string.IsNullOrWhiteSpace(idShort) && !SetModule.Exists(new IdShortMatcher(idShort), sealedControlArtifactChildNames))
        {
            return !idShort.StartsWith("Document_DS2_", StringComparison.Ordinal);
        }

        return false;
    }

    /// <summary>
    /// Expects prevSeq to hold a "submodelElements" array; mergeSequenceUserAnnotations checks this
    /// before calling. nextSeq is changed in place and is also the return value.
    /// </summary>
    internal static JsonObject MergeSubmodelElements(JsonObject nextSeq, JsonObject prevSeq, Unit unitVar)
    {
        JsonArray prevElems = prevSeq["submodelElements"]!.AsArray();
        JsonArray nextElems;
        if (nextSeq.ContainsKey("submodelElements") && nextSeq["submodelElements"] != null && nextSeq["submodelElements"] is JsonArray)
        {
            nextElems = nextSeq["submodelElements"]!.AsArray();
        }
        else
        {
            // A missing, null or non-array element list is replaced with an empty array, so later
            // appends always have a target.
            JsonArray created = new JsonArray();
            nextSeq["submodelElements"] = created;
            nextElems = created;
        }

        FSharpOption<JsonObject> existUA = SeqModule.TryPick(UserAnnotationsSelector.Instance, prevElems);
        if (existUA is FSharpOption<JsonObject> { Value: var userAnnotations })
        {
            bool replaced = false;
            // Only the first element with idShort "UserAnnotations" is overwritten. Any later
            // duplicates stay as generated.
            for (int i = 0; i <= nextElems.Count - 1; i++)
            {
                if (!replaced && nextElems[i] != null && nextElems[i] is JsonObject && jStr(nextElems[i]!.AsObject(), "idShort").Equals("UserAnnotations", StringComparison.Ordinal))
                {
                    // A DeepClone is needed because a System.Text.Json node can belong to only one
                    // parent. Adding the previous node itself would throw, and it would also tie
                    // both documents to one object.
                    nextElems[i] = userAnnotations.DeepClone();
                    replaced = true;
                }
            }

            if (!replaced)
            {
                nextElems.Add(userAnnotations.DeepClone());
            }
        }

        FSharpOption<JsonObject> existAI = SeqModule.TryPick(ControlArtifactsSelector.Instance, prevElems);
        // This search runs after the annotations step, so it sees nextElems including any element
        // inserted above.
        FSharpOption<JsonObject> nextAI = SeqModule.TryPick(ControlArtifactsAltSelector.Instance, nextElems);
        if (existAI is FSharpOption<JsonObject> existingOption && nextAI is FSharpOption<JsonObject> nextOption)
        {
            JsonObject existingArtifacts = existingOption.Value;
            // The merge is skipped unless both sides supplied a match and the existing one has a
            // "value" array.
            if (existingArtifacts.ContainsKey("value") && existingArtifacts["value"] is JsonArray)
            {
                MergeControlArtifacts(existingArtifacts, nextOption.Value, null);
            }
        }

        return nextSeq;
    }

    internal static JsonObject mergeSequenceUserAnnotations(FSharpOption<JsonObject> existingSeqOpt, JsonObject nextSeq)
    {
        // A null option is F#'s None, meaning no earlier sequence exists, so the new one is
        // returned untouched.
        if (existingSeqOpt == null)
        {
            return nextSeq;
        }

        JsonObject existingSeq = existingSeqOpt.Value;
        if (!existingSeq.ContainsKey("submodelElements") || existingSeq["submodelElements"] == null || !(existingSeq["submodelElements"] is JsonArray))
        {
            return nextSeq;
        }

        return MergeSubmodelElements(nextSeq, existingSeq, null);
    }

    /// <summary>
    /// Read through to RepoSharedState on each access, like the other name sets here.
    /// </summary>
    internal static FSharpSet<string> preservedPhysicalElementNames => AasRepositoryHelpers.RepoSharedState.PlantFieldSet;

    internal static FSharpList<string> PreservedPhysicalElementNameList => AasRepositoryHelpers.RepoSharedState.PlantFieldList;

    internal static FSharpSet<string> compilerAimcHeaderProps => AasRepositoryHelpers.RepoSharedState.HotPlaneFieldSet;

    internal static FSharpList<string> CompilerAimcHeaderPropertyList => AasRepositoryHelpers.RepoSharedState.HotPlaneFieldList;

    /// <summary>
    /// Returns the value picked by PropertyValueByNameSelector from the "value" array. Returns ""
    /// when there is no array or no match, so a missing property and an empty one look the same to
    /// callers.
    /// </summary>
    internal static string GetPropertyValue(JsonObject smcObj, string propName)
    {
        if (smcObj.ContainsKey("value") && smcObj["value"] != null && smcObj["value"] is JsonArray values)
        {
            FSharpOption<string> found = SeqModule.TryPick(new PropertyValueByNameSelector(propName), values);
            if (found != null)
            {
                return found.Value;
            }
        }

        return "";
    }

    /// <summary>
    /// A "value" that is not an array is replaced with a new empty array before the search.
    /// </summary>
    internal static void SetPropertyValue(JsonObject smcObj, string propName, string newVal)
    {
        JsonArray values;
        if (smcObj.ContainsKey("value") && smcObj["value"] != null && smcObj["value"] is JsonArray existingValues)
        {
            values = existingValues;
        }
        else
        {
            JsonArray created = new JsonArray();
            smcObj["value"] = created;
            values = created;
        }

        bool found = false;
        for (int i = 0; i <= values.Count - 1; i++)
        {
            // Only the first entry whose idShort matches exactly is updated. A null newVal is
            // stored as "".
            if (!found && values[i] != null && values[i] is JsonObject property && jStr(property, "idShort").Equals(propName, StringComparison.Ordinal))
            {
                property["value"] = newVal ?? "";
                found = true;
            }
        }

        if (!found)
        {
            // When no entry matches, a new xs:string Property is appended with the given name and
            // value.
            JsonObject property = new JsonObject();
            property["modelType"] = "Property";
            property["idShort"] = propName;
            property["valueType"] = "xs:string";
            property["value"] = newVal ?? "";
            values.Add(property);
        }
    }

    /// <summary>
    /// Blank or null counts as valid. Otherwise the trimmed text must be %IX0.0.n, %QX0.0.n or
    /// %MWn. For example, " %MW12 " passes, but "%IX0.1.3" fails.
    /// </summary>
    internal static bool IsValidAddress(string addr)
    {
        if (string.IsNullOrWhiteSpace(addr))
        {
            return true;
        }

        return Regex.IsMatch(addr.Trim(), "^%(?:IX0\\.0\\.\\d+|QX0\\.0\\.\\d+|MW\\d+)$");
    }

    /// <summary>
    /// Returns null (None) when there is no qualifiers array, as well as when the selector picks
    /// nothing.
    /// </summary>
    internal static FSharpOption<string> FindQualifierValue(JsonObject smcObj, string qualType)
    {
        if (smcObj.ContainsKey("qualifiers") && smcObj["qualifiers"] != null && smcObj["qualifiers"] is JsonArray qualifiers)
        {
            return SeqModule.TryPick(new QualifierValueSelector(qualType), qualifiers);
        }

        return null;
    }

    /// <summary>
    /// Rewrites the first qualifier whose type counts as an origin qualifier into the canonical
    /// "melronor:origin" form, or appends a new one, so a port carries at most one origin written
    /// here.
    /// </summary>
    internal static void SetOriginQualifier(JsonObject smcObj, string originVal)
    {
        JsonArray qualifiers;
        if (smcObj.ContainsKey("qualifiers") && smcObj["qualifiers"] != null && smcObj["qualifiers"] is JsonArray existingQualifiers)
        {
            qualifiers = existingQualifiers;
        }
        else
        {
            JsonArray created = new JsonArray();
            smcObj["qualifiers"] = created;
            qualifiers = created;
        }

        bool found = false;
        for (int i = 0; i <= qualifiers.Count - 1; i++)
        {
            // Any type accepted by isProvenanceOriginQualifierType is rewritten, so another
            // accepted type becomes "melronor:origin". Only the first such qualifier is changed.
            if (!found && qualifiers[i] != null && qualifiers[i] is JsonObject qualifier && AasxSemantics.isProvenanceOriginQualifierType(jStr(qualifier, "type")))
            {
                qualifier["kind"] = "ConceptQualifier";
                qualifier["type"] = "melronor:origin";
                qualifier["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://qualifiers.example/aas/qualifier/1/0/" + "melronor_origin");
                qualifier["valueType"] = "xs:string";
                qualifier["value"] = originVal;
                found = true;
            }
        }

        if (!found)
        {
            JsonObject qualifier = new JsonObject();
            qualifier["kind"] = "ConceptQualifier";
            qualifier["type"] = "melronor:origin";
            qualifier["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://qualifiers.example/aas/qualifier/1/0/" + "melronor_origin");
            qualifier["valueType"] = "xs:string";
            qualifier["value"] = originVal;
            qualifiers.Add(qualifier);
        }
    }

    /// <summary>
    /// Builds a set from the names AutoSuppressedListParser yields for each extension, so duplicate
    /// names collapse. With no extensions array the set is empty.
    /// </summary>
    internal static FSharpSet<string> GetExtensionNames(JsonObject smObj)
    {
        if (smObj.ContainsKey("extensions") && smObj["extensions"] != null && smObj["extensions"] is JsonArray extensions)
        {
            return new FSharpSet<string>(SeqModule.Collect<JsonNode, IEnumerable<string>, string>(AutoSuppressedListParser.Instance, extensions));
        }

        return SetModule.Empty<string>();
    }

    /// <summary>
    /// Returns true, meaning keep the port, if any of these hold: origin is "User"; BindingState is
    /// "unlinked-preserved" or "commissioned"; an endpoint URL is set; the node id is neither blank
    /// nor "ns=2;s=" plus the port; or an address fails IsValidAddress.
    /// </summary>
    internal static bool IsPreservedLogicalPort(JsonObject smcObj, string logicalPort)
    {
        FSharpOption<string> origin = FindQualifierValue(smcObj, "melronor:origin");
        bool isUserOrigin = origin is FSharpOption<string> { Value: var originValue } && originValue.Equals("User", StringComparison.Ordinal);
        string bindingState = GetPropertyValue(smcObj, "BindingState");
        string endpointUrl = GetPropertyValue(smcObj, "EndpointBaseUrl");
        string opcUaNodeId = GetPropertyValue(smcObj, "OpcUaNodeId");
        string sensorAddress = GetPropertyValue(smcObj, "SensorInputAddress");
        string actuatorAddress = GetPropertyValue(smcObj, "ActuatorOutputAddress");
        string phaseAddress = GetPropertyValue(smcObj, "PhaseRegisterAddress");
        FSharpSet<string> standardProps = new FSharpSet<string>(FSharpList<string>.Cons("InterfaceReference", FSharpList<string>.Cons("MappingSourceSinkRelations", FSharpList<string>.Cons("LogicalPort", FSharpList<string>.Cons("WorkId", FSharpList<string>.Cons("SensorInputAddress", FSharpList<string>.Cons("ActuatorOutputAddress", FSharpList<string>.Cons("PhaseRegisterAddress", FSharpList<string>.Cons("OpcUaNodeId", FSharpList<string>.Cons("EndpointBaseUrl", FSharpList<string>.Cons("BindingState", FSharpList<string>.Empty)))))))))));
        // The element counts as customised if NonStandardPropPredicate, given the ten standard
        // names, accepts any entry of "value".
        bool hasNonStandardProps = smcObj.ContainsKey("value") && smcObj["value"] != null && smcObj["value"] is JsonArray values && SeqModule.Exists(new NonStandardPropPredicate(standardProps), values);
        // For example, port "Conveyor" with node id "ns=2;s=Conveyor", sensor "%IX0.0.3" and no
        // extra properties reaches this branch. It returns false, so it is not preserved.
        if (!isUserOrigin && !string.Equals(bindingState, "unlinked-preserved") && !string.Equals(bindingState, "commissioned") && string.IsNullOrWhiteSpace(endpointUrl) && (string.IsNullOrWhiteSpace(opcUaNodeId) || string.Equals(opcUaNodeId, "ns=2;s=" + logicalPort)) && IsValidAddress(sensorAddress) && IsValidAddress(actuatorAddress) && IsValidAddress(phaseAddress))
        {
            return hasNonStandardProps;
        }

        return true;
    }

    /// <summary>
    /// Falls back in order: first the LogicalPort property, then a non-blank display name, then the
    /// raw idShort.
    /// </summary>
    internal static string GetLogicalPortName(JsonObject io)
    {
        string logicalPort = GetPropertyValue(io, "LogicalPort");
        if (!string.IsNullOrWhiteSpace(logicalPort))
        {
            return logicalPort;
        }

        FSharpOption<string> displayName = extractDisplayName(io);
        if (displayName is FSharpOption<string> { Value: var value } && !string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        return jStr(io, "idShort");
    }

    /// <summary>
    /// Requires existingAimcOpt to hold a value, since it is unwrapped without a check. nextElems
    /// is searched directly rather than read from nextAimc.
    /// </summary>
    internal static void MergeAimcElements(FSharpOption<JsonObject> existingAimcOpt, JsonObject nextAimc, JsonArray nextElems, Unit unitVar)
    {
        JsonObject existingAimc = existingAimcOpt.Value;
        // The names are taken from the existing object before MergeAimcExtensions runs, so they
        // reflect the old extensions.
        FSharpSet<string> extensionNames = GetExtensionNames(existingAimc);
        if (existingAimc.ContainsKey("extensions") && existingAimc["extensions"] != null && existingAimc["extensions"] is JsonArray)
        {
            MergeAimcExtensions(nextAimc, existingAimc, null);
        }

        if (!existingAimc.ContainsKey("submodelElements") || existingAimc["submodelElements"] == null || !(existingAimc["submodelElements"] is JsonArray))
        {
            // When there is no element array, the extension merge above has already happened and
            // only the mapping merge is skipped.
            return;
        }

        JsonArray existingElems = existingAimc["submodelElements"]!.AsArray();
        FSharpOption<JsonObject> existingMapping = SeqModule.TryPick(MappingConfigurationsSelector.Instance, existingElems);
        FSharpOption<JsonObject> nextMapping = SeqModule.TryPick(MappingConfigurationsAltSelector.Instance, nextElems);
        // Mapping configurations are merged only when both the existing and the next element lists
        // contain a match.
        if (existingMapping is FSharpOption<JsonObject> existingOption && nextMapping is FSharpOption<JsonObject> nextOption)
        {
            JsonObject existingConfigurations = existingOption.Value;
            JsonObject nextConfigurations = nextOption.Value;
            MergeMappingConfigurations(extensionNames, existingConfigurations, nextConfigurations, null);
        }
    }
}
