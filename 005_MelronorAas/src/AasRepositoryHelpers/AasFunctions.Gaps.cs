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
}
}
