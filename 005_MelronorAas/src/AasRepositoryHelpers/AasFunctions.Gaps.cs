using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AasRepositoryHelpers {
internal static partial class AasFunctions {
    /// <summary>
    /// The submodel with this idShort, searched among the latest documents first and then among
    /// all committed submodels; None when no document carries it.
    /// </summary>
    internal static FSharpOption<AasSubmodelDoc> FindSubmodelByShortName(TriPlaneAasRepository repo, FSharpList<AasSubmodelDoc> latestDocs, string idShort) {
        foreach (AasSubmodelDoc d in latestDocs) {
            if (string.Equals(d.idShortValue, idShort, StringComparison.Ordinal)) return FSharpOption<AasSubmodelDoc>.Some(d);
        }
        foreach (KeyValuePair<string, AasSubmodelDoc> kv in repo.submodels) {
            if (string.Equals(kv.Value.idShortValue, idShort, StringComparison.Ordinal)) return FSharpOption<AasSubmodelDoc>.Some(kv.Value);
        }
        return null;
    }
    /// <summary>The idShort of an element.</summary>
    [Serializable]
    internal sealed class ElementNodeMapper : FSharpFunc<AasElementNode, string> {
        internal static readonly ElementNodeMapper Instance = new ElementNodeMapper();

        public override string Invoke(AasElementNode n) => n.IdShort;
    }

    /// <summary>A writable string property for an updated key the document does not have yet.</summary>
    [Serializable]
    internal sealed class MissingPropertyBuilder : FSharpFunc<Tuple<string, string>, FSharpOption<AasElementNode>> {
        public FSharpSet<string> existing;

        internal MissingPropertyBuilder(FSharpSet<string> existing) {
            this.existing = existing;
        }

        public override FSharpOption<AasElementNode> Invoke(Tuple<string, string> kv) =>
            SetModule.Contains(kv.Item1, existing) ? null : FSharpOption<AasElementNode>.Some(AasElementNode.NewAasProp(kv.Item1, null, AasValueType.XsString, kv.Item2, true));
    }

    /// <summary>How many File elements in the item point at the normalized package path.</summary>
    internal static int ResolveItemIndexInNode(string targetNorm, JsonNode item) {
        int hits = 0;
        if (item is JsonObject o) {
            if (o["modelType"] is JsonValue mt && mt.ToString() == "File" && o["value"] is JsonValue v) {
                string p = v.ToString();
                if (p.StartsWith("file:///", StringComparison.OrdinalIgnoreCase)) p = p.Substring(8);
                if (string.Equals(p.Replace('\\', '/').TrimStart('/'), targetNorm, StringComparison.Ordinal)) hits++;
            }
            foreach (KeyValuePair<string, JsonNode> kv in o) {
                if (kv.Value != null) hits += ResolveItemIndexInNode(targetNorm, kv.Value);
            }
        } else if (item is JsonArray a) {
            foreach (JsonNode c in a) {
                if (c != null) hits += ResolveItemIndexInNode(targetNorm, c);
            }
        }
        return hits;
    }
    /// <summary>
    /// The BasicEventElement enumerations: direction is "input" or "output" and state is "on"
    /// or "off" (IDTA-01001 Direction and StateOfEvent).
    /// </summary>
    internal static FSharpResult<Unit, Tuple<int, string, string>> ValidateEventElement(string ctxPath, JsonObject element, Unit unitVar) {
        string Read(string key) => element[key] is JsonValue v && v.TryGetValue(out string s) ? s.Trim() : "";
        string direction = Read("direction");
        if (direction != "input" && direction != "output") {
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_EVENT_DIRECTION", $"BasicEventElement at '{ctxPath}' has invalid direction '{direction}' ('input' | 'output')."));
        }
        string state = Read("state");
        if (state != "on" && state != "off") {
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_EVENT_STATE", $"BasicEventElement at '{ctxPath}' has invalid state '{state}' ('on' | 'off')."));
        }
        return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
    }
}
}
