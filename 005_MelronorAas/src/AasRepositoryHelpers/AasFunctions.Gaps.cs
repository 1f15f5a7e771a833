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

    /// <summary>
    /// Appends to the overlaid submodel JSON every stored element whose idShort it does not carry,
    /// so elements the document model cannot express survive the hot overlay.
    /// </summary>
    internal static void MergeSubmodelElements(JsonObject overlaid, JsonObject original, Unit unitVar) {
        if (original["submodelElements"] is not JsonArray origElems) return;
        if (overlaid["submodelElements"] is not JsonArray target) {
            target = new JsonArray();
            overlaid["submodelElements"] = target;
        }
        var present = new HashSet<string>(target.OfType<JsonObject>().Select(e => e["idShort"] is JsonValue v && v.TryGetValue(out string s) ? s : ""), StringComparer.Ordinal);
        foreach (JsonObject e in origElems.OfType<JsonObject>()) {
            string idShort = e["idShort"] is JsonValue v && v.TryGetValue(out string s) ? s : "";
            if (!present.Contains(idShort)) target.Add(e.DeepClone());
        }
    }
}
}
