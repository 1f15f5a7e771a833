/*
 * Keeps the shared defaults that HostEvdazaContracts reads: the sixteen tool family names, and the
 * default contract document, which is wrapped in a Lazy that runs DefaultDocumentLoader on the
 * first read of Value and keeps its result.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Host;

namespace Serialization;

internal static class ContractDefaults {
    /// <summary>
    /// Nested Cons calls keep the written order, with capabilities first and acceptance last.
    /// </summary>
    internal static readonly FSharpList<string> FamilyList = FSharpList<string>.Cons("capabilities", FSharpList<string>.Cons("dataset", FSharpList<string>.Cons("source", FSharpList<string>.Cons("logic", FSharpList<string>.Cons("state", FSharpList<string>.Cons("hypothesis", FSharpList<string>.Cons("evidence", FSharpList<string>.Cons("session", FSharpList<string>.Cons("binding", FSharpList<string>.Cons("trace", FSharpList<string>.Cons("omega", FSharpList<string>.Cons("compare", FSharpList<string>.Cons("flow", FSharpList<string>.Cons("artifact", FSharpList<string>.Cons("run", FSharpList<string>.Cons("acceptance", FSharpList<string>.Empty))))))))))))))));

    internal static readonly Lazy<FSharpOption<JsonObject>> DefaultDocLazy =
        LazyExtensions.Create<FSharpOption<JsonObject>>(HostEvdazaContracts.DefaultDocumentLoader.Instance);
}
