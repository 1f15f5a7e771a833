using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Carries the user's own ControlArtifacts children (isCustomControlArtifactChild) from the
    /// previous data into the new one, unless the new data already has a child of that name.
    /// </summary>
    internal static void MergeControlArtifacts(JsonObject existingArtifacts, JsonObject nextArtifacts, Unit unitVar)
    {
        if (nextArtifacts["value"] is not JsonArray nextValue)
        {
            nextValue = new JsonArray();
            nextArtifacts["value"] = nextValue;
        }
        var present = new HashSet<string>(nextValue.OfType<JsonObject>().Select(e => jStr(e, "idShort")), StringComparer.Ordinal);
        foreach (JsonObject child in existingArtifacts["value"]!.AsArray().OfType<JsonObject>())
        {
            string idShort = jStr(child, "idShort");
            if (isCustomControlArtifactChild(idShort) && present.Add(idShort))
            {
                nextValue.Add(child.DeepClone());
            }
        }
    }

    /// <summary>The previous mapping configuration's extensions that the new one lacks (by name) are added.</summary>
    internal static void MergeAimcExtensions(JsonObject nextAimc, JsonObject existingAimc, Unit unitVar)
    {
        if (nextAimc["extensions"] is not JsonArray nextExt)
        {
            nextExt = new JsonArray();
            nextAimc["extensions"] = nextExt;
        }
        var present = new HashSet<string>(nextExt.OfType<JsonObject>().Select(e => jStr(e, "name")), StringComparer.Ordinal);
        foreach (JsonObject ext in existingAimc["extensions"]!.AsArray().OfType<JsonObject>())
        {
            if (present.Add(jStr(ext, "name")))
            {
                nextExt.Add(ext.DeepClone());
            }
        }
    }

    /// <summary>
    /// Ports the previous data suppressed (extension names) are dropped from the new mapping
    /// configurations; ports the previous data preserves (user-made or bound) replace the
    /// generated port of the same name, or are added when the new data has none.
    /// </summary>
    internal static void MergeMappingConfigurations(FSharpSet<string> suppressedPorts, JsonObject existingConfigurations, JsonObject nextConfigurations, Unit unitVar)
    {
        if (nextConfigurations["value"] is not JsonArray nextValue)
        {
            nextValue = new JsonArray();
            nextConfigurations["value"] = nextValue;
        }
        for (int i = nextValue.Count - 1; i >= 0; i--)
        {
            if (nextValue[i] is JsonObject port && SetModule.Contains(GetLogicalPortName(port), suppressedPorts))
            {
                nextValue.RemoveAt(i);
            }
        }
        if (existingConfigurations["value"] is not JsonArray existingValue) return;
        foreach (JsonObject port in existingValue.OfType<JsonObject>())
        {
            string name = GetLogicalPortName(port);
            if (!IsPreservedLogicalPort(port, name)) continue;
            int at = -1;
            for (int i = 0; i < nextValue.Count; i++)
            {
                if (nextValue[i] is JsonObject np && string.Equals(GetLogicalPortName(np), name, StringComparison.Ordinal))
                {
                    at = i;
                    break;
                }
            }
            if (at >= 0)
            {
                nextValue[at] = port.DeepClone();
            }
            else
            {
                nextValue.Add(port.DeepClone());
            }
        }
    }
    /// <summary>The system name part of a system id tail ("Name:uid..." gives "Name").</summary>
    internal static string cmt(string rk)
    {
        int colon = rk.IndexOf(':');
        return colon >= 0 ? rk.Substring(0, colon) : rk;
    }

    internal static FSharpOption<Tuple<string, string>> cmu(FSharpMap<string, Tuple<string, string>> existingSystemIds, string systemName) =>
        MapModule.TryFind(systemName, existingSystemIds);

    /// <summary>
    /// The system identities a stored sequence submodel already uses: for every call target shell
    /// (urn:melronor:aas:shell:system:...), the system name with its shell URN and the matching
    /// system SequenceControlData URN.
    /// </summary>
    internal static FSharpMap<string, Tuple<string, string>> BuildSystemIdentityMap(JsonObject seqObj, Unit unitVar)
    {
        const string shellPrefix = "urn:melronor:aas:shell:system:";
        var map = MapModule.Empty<string, Tuple<string, string>>();
        void Walk(JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (jStr(o, "idShort") == "TargetShellRef" && o["value"] is JsonObject rv && rv["keys"] is JsonArray keys)
                {
                    foreach (JsonObject k in keys.OfType<JsonObject>())
                    {
                        string v = jStr(k, "value");
                        if (v.StartsWith(shellPrefix, StringComparison.Ordinal))
                        {
                            string rk = v.Substring(shellPrefix.Length);
                            string name = cmt(rk);
                            if (!MapModule.ContainsKey(name, map))
                            {
                                map = MapModule.Add(name, Tuple.Create(v, "urn:melronor:aas:sm:system:" + rk + ":SequenceControlData"), map);
                            }
                        }
                    }
                }
                foreach (KeyValuePair<string, JsonNode> kv in o)
                {
                    if (kv.Value != null) Walk(kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) Walk(item);
                }
            }
        }
        Walk(seqObj["submodelElements"]);
        return map;
    }

    /// <summary>
    /// Queues the first key of every semanticId, supplemental semantic id and isCaseOf reference
    /// in the tree that has not been fetched yet.
    /// </summary>
    internal static void EnqueueSemanticReferences(SortedSet<string> queue, HashSet<string> seen, JsonNode node)
    {
        if (node is JsonObject o)
        {
            foreach (KeyValuePair<string, JsonNode> kv in o)
            {
                if (kv.Key == "semanticId" && kv.Value is JsonObject sid)
                {
                    EnqueueReferenceKey(queue, seen, sid);
                }
                else if ((kv.Key == "supplementalSemanticIds" || kv.Key == "isCaseOf") && kv.Value is JsonArray refs)
                {
                    foreach (JsonObject r in refs.OfType<JsonObject>()) EnqueueReferenceKey(queue, seen, r);
                }
                else if (kv.Value != null)
                {
                    EnqueueSemanticReferences(queue, seen, kv.Value);
                }
            }
        }
        else if (node is JsonArray a)
        {
            foreach (JsonNode item in a)
            {
                if (item != null) EnqueueSemanticReferences(queue, seen, item);
            }
        }
    }

    internal static void EnqueueReferenceKey(SortedSet<string> queue, HashSet<string> seen, JsonObject reference)
    {
        if (reference["keys"] is JsonArray keys && keys.Count > 0 && keys[0] is JsonObject k)
        {
            string v = jStr(k, "value");
            if (!string.IsNullOrWhiteSpace(v) && !seen.Contains(v)) queue.Add(v);
        }
    }

    internal static void NormalizeFileElementPath(JsonObject el)
    {
        if (jStr(el, "modelType") != "File") return;
        string raw = jStr(el, "value");
        if (string.IsNullOrWhiteSpace(raw)) return;
        string p = raw.StartsWith("file:///", StringComparison.OrdinalIgnoreCase) ? raw.Substring(8) : raw;
        if (System.Text.RegularExpressions.Regex.IsMatch(p, "^[A-Za-z][A-Za-z0-9+.-]*:")) return;
        el["value"] = "/" + p.Replace('\\', '/').TrimStart('/');
    }

    /// <summary>
    /// Puts the File paths of a compiler-owned list (its entries and their direct children) into
    /// the rooted package form "/aasx/...", so a remote repository sees the paths its attachments
    /// were uploaded under.
    /// </summary>
    internal static void NormalizeListFilePaths(JsonObject groupObj, Unit unitVar)
    {
        foreach (JsonObject item in groupObj["value"]!.AsArray().OfType<JsonObject>())
        {
            NormalizeFileElementPath(item);
            if (item["value"] is JsonArray children)
            {
                foreach (JsonObject c in children.OfType<JsonObject>()) NormalizeFileElementPath(c);
            }
        }
    }

    /// <summary>The File children of a compiler-owned collection in the rooted package form.</summary>
    internal static void NormalizeCollectionFilePaths(JsonObject groupObj, Unit unitVar)
    {
        foreach (JsonObject item in groupObj["value"]!.AsArray().OfType<JsonObject>())
        {
            NormalizeFileElementPath(item);
        }
    }
    [Serializable]
    internal sealed class PairToSetTuple : FSharpFunc<KeyValuePair<string, HashSet<string>>, Tuple<string, FSharpSet<string>>>
    {
        internal static readonly PairToSetTuple Instance = new PairToSetTuple();

        public override Tuple<string, FSharpSet<string>> Invoke(KeyValuePair<string, HashSet<string>> kv) =>
            Tuple.Create(kv.Key, SetModule.OfSeq(kv.Value));
    }

    /// <summary>The SystemName of a sequence submodel (top level first, then nested); blank gives None.</summary>
    [Serializable]
    internal sealed class SystemNameOfSequence : FSharpFunc<JsonObject, FSharpOption<string>>
    {
        internal static readonly SystemNameOfSequence Instance = new SystemNameOfSequence();

        public override FSharpOption<string> Invoke(JsonObject sm)
        {
            FSharpOption<string> name = tryReadTopLevelProperty(sm, "SystemName") ?? tryReadNestedProperty(sm, "SystemName");
            return name != null && !string.IsNullOrWhiteSpace(name.Value) ? FSharpOption<string>.Some(name.Value.Trim()) : null;
        }
    }

    [Serializable]
    internal sealed class SystemDeclName : FSharpFunc<Melronor.Core.SystemDecl, string>
    {
        internal static readonly SystemDeclName Instance = new SystemDeclName();

        public override string Invoke(Melronor.Core.SystemDecl s) => s.Name;
    }

    /// <summary>The shells the calls of a sequence submodel target (TargetShellRef keys), first seen first.</summary>
    internal static FSharpList<string> collectCallTargetShellRefIdsFromSubmodel(JsonObject smObj)
    {
        var ids = new List<string>();
        void Walk(JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (jStr(o, "idShort") == "TargetShellRef" && o["value"] is JsonObject rv && rv["keys"] is JsonArray keys)
                {
                    foreach (JsonObject k in keys.OfType<JsonObject>())
                    {
                        string v = jStr(k, "value");
                        if (jStr(k, "type") == "AssetAdministrationShell" && !string.IsNullOrWhiteSpace(v) && !ids.Contains(v)) ids.Add(v);
                    }
                }
                foreach (KeyValuePair<string, JsonNode> kv in o)
                {
                    if (kv.Value != null) Walk(kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) Walk(item);
                }
            }
        }
        Walk(smObj["submodelElements"]);
        return ListModule.OfSeq(ids);
    }

    /// <summary>
    /// Adds the element path of every ControlArtifacts.SourceAndTwinArtifacts entry whose
    /// DigitalFile ends with fileSuffix or whose properties carry the label.
    /// </summary>
    internal static void CollectSourceArtifactPaths(JsonObject smObj, string label, string fileSuffix, List<string> list, Unit unitVar)
    {
        JsonObject artifacts = smObj["submodelElements"]!.AsArray().OfType<JsonObject>().FirstOrDefault(e => jStr(e, "idShort") == "ControlArtifacts");
        JsonObject sources = (artifacts?["value"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(e => jStr(e, "idShort") == "SourceAndTwinArtifacts");
        if (sources?["value"] is not JsonArray entries) return;
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i] is not JsonObject entry || entry["value"] is not JsonArray children) continue;
            bool fileMatches = children.OfType<JsonObject>().Any(c => jStr(c, "idShort") == "DigitalFile" && jStr(c, "value").EndsWith(fileSuffix, StringComparison.OrdinalIgnoreCase));
            bool labelMatches = children.OfType<JsonObject>().Any(c => jStr(c, "modelType") == "Property" && string.Equals(jStr(c, "value"), label, StringComparison.Ordinal));
            if (fileMatches || labelMatches)
            {
                string path = "ControlArtifacts.SourceAndTwinArtifacts[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "].DigitalFile";
                if (!list.Contains(path)) list.Add(path);
            }
        }
    }
}
