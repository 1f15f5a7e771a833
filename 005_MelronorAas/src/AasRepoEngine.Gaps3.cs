using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>The value of a non-blank Sha256 property.</summary>
    internal sealed class ShaPropertyValueExtractor : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal static readonly ShaPropertyValueExtractor Instance = new ShaPropertyValueExtractor();
        public override FSharpOption<string> Invoke(JsonNode n) =>
            Sha256PropertyFilter.Instance.Invoke(n) ? FSharpOption<string>.Some(jStr(n.AsObject(), "value").Trim()) : null;
    }

    /// <summary>The value of a non-blank "sha256" qualifier.</summary>
    internal sealed class QualifierValueSelector2 : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal static readonly QualifierValueSelector2 Instance = new QualifierValueSelector2();
        public override FSharpOption<string> Invoke(JsonNode q) =>
            Sha256QualifierFilter.Instance.Invoke(q) ? FSharpOption<string>.Some(jStr(q.AsObject(), "value").Trim()) : null;
    }

    /// <summary>
    /// Records the sha256 of every File element below children under its idShort path
    /// ("A.B[2].DigitalFile"; items of a SubmodelElementList by index): the file's own sha256
    /// qualifier, else a Sha256 property beside it.
    /// </summary>
    internal static void CollectDigitalFileShas(Dictionary<string, string> dict, string prefix, FSharpOption<string> parentModelTypeOpt, JsonArray children)
    {
        bool inList = parentModelTypeOpt != null && string.Equals(parentModelTypeOpt.Value, "SubmodelElementList", StringComparison.Ordinal);
        FSharpOption<string> siblingSha = PickFirstStringValue(children);
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i] is not JsonObject el) continue;
            string path = inList
                ? $"{prefix}[{i}]"
                : (prefix.Length == 0 ? jStr(el, "idShort") : prefix + "." + jStr(el, "idShort"));
            string modelType = jStr(el, "modelType");
            if (string.Equals(modelType, "File", StringComparison.Ordinal))
            {
                FSharpOption<string> sha = TryReadQualifierValue(el) ?? siblingSha;
                if (sha != null) dict[path] = sha.Value;
            }
            else if (el["value"] is JsonArray grand)
            {
                CollectDigitalFileShas(dict, path, FSharpOption<string>.Some(modelType), grand);
            }
        }
    }

    /// <summary>
    /// The documents of the handover-documentation submodels that the user or another tool added
    /// (not compiler-owned), as (idShort, normalized document hash, explicit source hash), each
    /// idShort once.
    /// </summary>
    internal static FSharpList<Tuple<string, string, FSharpOption<string>>> extractForeignHandoverDocEntries(IEnumerable<JsonObject> submodels)
    {
        var results = new List<Tuple<string, string, FSharpOption<string>>>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (JsonObject sm in submodels)
        {
            if (!isHandoverSubmodelJson(sm) || sm["submodelElements"] is not JsonArray elems) continue;
            FSharpOption<JsonObject> container = FindFirstObjectElement(elems);
            IEnumerable<JsonNode> docs = container != null && container.Value["value"] is JsonArray inner ? inner : elems;
            foreach (JsonObject doc in docs.OfType<JsonObject>())
            {
                AddHandoverDocEntry(results, seen, doc);
            }
        }
        return SeqModule.ToList(results);
    }

    /// <summary>
    /// Appends the source submodel's elements that the new one lacks (by idShort) and that the
    /// compiler does not own; with onlyPreservedSet only the preserved physical element names
    /// qualify. The index is kept up to date.
    /// </summary>
    internal static void AppendLegacyElements(JsonArray nextElems, Dictionary<string, int> nextByShort, bool onlyPreservedSet, JsonObject srcSm, Unit unitVar)
    {
        foreach (JsonObject el in srcSm["submodelElements"]!.AsArray().OfType<JsonObject>())
        {
            string idShort = jStr(el, "idShort");
            if (idShort.Length == 0 || nextByShort.ContainsKey(idShort) || hasDs2CompilerOwnerQualifier(el)) continue;
            if (onlyPreservedSet && !SetModule.Contains(idShort, preservedPhysicalElementNames)) continue;
            nextElems.Add(el.DeepClone());
            nextByShort[idShort] = nextElems.Count - 1;
        }
    }

    /// <summary>
    /// Carries the previous handover documents that are not compiler-owned into the new
    /// submodel (into its Documents/ControlArtifacts collection when both have one), unless the
    /// new one already has a document of that idShort.
    /// </summary>
    internal static JsonObject MergeExistingHandoverDocs(JsonObject nextDocs, JsonObject exDocs, Unit unitVar)
    {
        if (nextDocs["submodelElements"] is not JsonArray nextElems)
        {
            nextElems = new JsonArray();
            nextDocs["submodelElements"] = nextElems;
        }
        JsonArray exElems = exDocs["submodelElements"]!.AsArray();
        FSharpOption<JsonObject> exContainer = FindFirstObjectElement(exElems);
        FSharpOption<JsonObject> nextContainer = FindFirstObjectElement(nextElems);
        JsonArray source = exElems;
        JsonArray target = nextElems;
        if (exContainer != null && nextContainer != null && exContainer.Value["value"] is JsonArray exInner)
        {
            source = exInner;
            if (nextContainer.Value["value"] is not JsonArray nextInner)
            {
                nextInner = new JsonArray();
                nextContainer.Value["value"] = nextInner;
            }
            target = nextInner;
        }
        var present = new HashSet<string>(target.OfType<JsonObject>().Select(e => jStr(e, "idShort")), StringComparer.Ordinal);
        foreach (JsonObject doc in source.OfType<JsonObject>())
        {
            string idShort = jStr(doc, "idShort");
            if (idShort.Length == 0 || hasDs2CompilerOwnerQualifier(doc)) continue;
            if (exContainer != null && ReferenceEquals(doc, exContainer.Value)) continue;
            if (present.Add(idShort)) target.Add(doc.DeepClone());
        }
        return nextDocs;
    }
}
