/*
 * Turns an opened shell context and a built AASX package into an export manifest.
 * FlattenShellContext reduces the context to one ordered list of JSON objects.
 * ExportWithForeignFiles injects foreign concept descriptions into the package bytes, then gathers
 * foreign attachments when a built-in repository and a shell id are both given.
 * BuildExportManifest injects those attachments and wraps the final bytes in a hashed,
 * Base64-carrying manifest. Failures flow through as (HTTP-style status, code, detail) triples
 * instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Runtime;

namespace Melronor.Aas {

public static partial class AasRepoEngine {
    /// <summary>
    /// Reads the tuple through Value without a None check, so the caller must pass Some. The result
    /// is always ordered aas, submodels, then whichever of asset info, supplemental semantic ids,
    /// concept descriptions, thumbnail and environment are present. The string in slot 2 is not
    /// used. For example, with two submodels and only a thumbnail, the result is [aas, sm1, sm2,
    /// thumbnail].
    /// </summary>
    internal static FSharpList<JsonObject> FlattenShellContext(FSharpOption<Tuple<JsonObject, string, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, Tuple<FSharpList<JsonObject>>>> openShellContextOpt, Microsoft.FSharp.Core.Unit unitVar) {
        FSharpOption<Tuple<JsonObject, string, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, FSharpOption<JsonObject>, Tuple<FSharpList<JsonObject>>>> matchValue = openShellContextOpt;
        FSharpOption<JsonObject> aasEnvOpt = matchValue.Value.Item7;
        JsonObject aas = matchValue.Value.Item1;
        FSharpOption<JsonObject> assetInfoOpt = matchValue.Value.Item3;
        FSharpOption<JsonObject> thumbnailOpt = matchValue.Value.Item6;
        FSharpList<JsonObject> submodels = matchValue.Value.Rest.Item1;
        FSharpOption<JsonObject> conceptDescriptionsOpt = matchValue.Value.Item5;
        FSharpOption<JsonObject> supplementalSemanticIdsOpt = matchValue.Value.Item4;
        JsonObject item = aas;
        FSharpList<JsonObject> item2 = submodels;
        FSharpList<JsonObject> extra;
        // Each optional object becomes a zero- or one-element list, so the appends on the return
        // line skip absent parts without leaving gaps.
        if (assetInfoOpt != null) {
            extra = FSharpList<JsonObject>.Cons(assetInfoOpt.Value, FSharpList<JsonObject>.Empty);
        }
        else {
            extra = FSharpList<JsonObject>.Empty;
        }

        FSharpList<JsonObject> extra2;
        if (supplementalSemanticIdsOpt != null) {
            extra2 = FSharpList<JsonObject>.Cons(supplementalSemanticIdsOpt.Value, FSharpList<JsonObject>.Empty);
        }
        else {
            extra2 = FSharpList<JsonObject>.Empty;
        }

        FSharpList<JsonObject> extra3;
        if (conceptDescriptionsOpt != null) {
            extra3 = FSharpList<JsonObject>.Cons(conceptDescriptionsOpt.Value, FSharpList<JsonObject>.Empty);
        }
        else {
            extra3 = FSharpList<JsonObject>.Empty;
        }

        FSharpList<JsonObject> extra4;
        if (thumbnailOpt != null) {
            extra4 = FSharpList<JsonObject>.Cons(thumbnailOpt.Value, FSharpList<JsonObject>.Empty);
        }
        else {
            extra4 = FSharpList<JsonObject>.Empty;
        }

        FSharpList<JsonObject> extra5;
        if (aasEnvOpt != null) {
            extra5 = FSharpList<JsonObject>.Cons(aasEnvOpt.Value, FSharpList<JsonObject>.Empty);
        }
        else {
            extra5 = FSharpList<JsonObject>.Empty;
        }

        // Appending right-nested keeps the order fixed, with aas at the head.
        return FSharpList<JsonObject>.Cons(item, Operators.op_Append<JsonObject>(item2, Operators.op_Append<JsonObject>(extra, Operators.op_Append<JsonObject>(extra2, Operators.op_Append<JsonObject>(extra3, Operators.op_Append<JsonObject>(extra4, extra5))))));
    }

    /// <summary>
    /// Reads attachmentsResult.ResultValue without checking for an error, so callers must pass an
    /// Ok result. ExportWithForeignFiles returns early on an error before calling here.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> BuildExportManifest(string aasxFileName, FSharpList<JsonObject> foreignSubmodels, FSharpList<JsonObject> descriptions, byte[] finalBytes, FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> attachmentsResult, Microsoft.FSharp.Core.Unit unitVar) {
        FSharpList<Tuple<string, byte[]>> attachments = attachmentsResult.ResultValue;
        FSharpResult<byte[], Tuple<string, string>> matchValue = AasxPackageEngine.injectForeignFilesIntoBuiltAasx(attachments, finalBytes);
        if (matchValue.IsError) {
            string detail = matchValue.ErrorValue.Item2;
            string code = matchValue.ErrorValue.Item1;
            // Only an injector code containing "E409" (ordinal match) becomes 409. Any other
            // injection error becomes 500.
            int item = code.Contains("E409", StringComparison.Ordinal) ? (409) : (500);
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(item, code, detail));
        }

        byte[] body = matchValue.ResultValue;
        // The hash is taken over the bytes after attachment injection, so it matches the
        // bytesBase64 payload exactly. It has the form "sha256:" followed by 64 lowercase hex
        // digits.
        string hash = $"sha256:{Convert.ToHexString(SHA256.HashData(body)).ToLowerInvariant()}";
        // The three foreign counts are list lengths. They are not checked against what the package
        // injectors actually wrote.
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(new JsonObject {
            ["schema"] = JsonValue.Create("melronor-studio-export/1"),
            ["status"] = JsonValue.Create("OK"),
            ["format"] = JsonValue.Create("aasx"),
            ["fileName"] = JsonValue.Create(aasxFileName),
            ["mimeType"] = JsonValue.Create("application/aas+zip"),
            ["sha256"] = JsonValue.Create(hash),
            ["bytes"] = JsonValue.Create(body.Length),
            ["foreignSubmodelCount"] = JsonValue.Create(foreignSubmodels.Length),
            ["foreignConceptDescriptionCount"] = JsonValue.Create(descriptions.Length),
            ["foreignAttachmentCount"] = JsonValue.Create(attachments.Length),
            ["bytesBase64"] = JsonValue.Create(Convert.ToBase64String(body))
        });
    }

    /// <summary>
    /// Like BuildExportManifest, it reads matchValue.ResultValue directly, so the caller must
    /// already have ruled out an error. The bytes flow through in order: concept descriptions are
    /// injected first, then attachments in BuildExportManifest. Each step works on the previous
    /// step's output.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> ExportWithForeignFiles(FSharpOption<TriPlaneAasRepository> builtinOpt, FSharpOption<string> shellIdOpt, string aasxFileName, FSharpList<JsonObject> foreignSubmodels, List<string> secCustodyShellIds, byte[] finalBytes, FSharpList<JsonObject> roots, FSharpResult<FSharpList<JsonObject>, Tuple<int, string, string>> matchValue, Microsoft.FSharp.Core.Unit unitVar) {
        FSharpList<JsonObject> descriptions = matchValue.ResultValue;
        FSharpResult<byte[], Tuple<string, string>> matchValue2 = AasxPackageEngine.injectForeignConceptDescriptionsIntoBuiltAasx(descriptions, finalBytes);
        if (matchValue2.IsError) {
            string detail = matchValue2.ErrorValue.Item2;
            string code = matchValue2.ErrorValue.Item1;
            // Concept-description injection failures are always reported as 500, whatever their
            // code. File injection, by contrast, can yield 409.
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(500, code, detail));
        }

        byte[] body = matchValue2.ResultValue;
        FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> matchValue3;
        FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> attachmentsResult;
        // Foreign attachments are looked up only when both the built-in repository and a shell id
        // are present. Otherwise the export proceeds with an empty attachment list, and
        // foreignAttachmentCount will be 0.
        if (builtinOpt != null && shellIdOpt != null) {
            FSharpOption<TriPlaneAasRepository> bridge = builtinOpt;
            FSharpOption<string> shellOpt = shellIdOpt;
            string shellId = shellOpt.Value;
            TriPlaneAasRepository item = bridge.Value;
            // The requested shell is placed first, ahead of the custody shells, and then
            // deduplicated. For example, shell "A" with custody ["B","A"] gives ["A","B"].
            FSharpList<string> foreignShellIds = ListModule.Distinct<string>(FSharpList<string>.Cons(shellId, SeqModule.ToList<string>(secCustodyShellIds)));
            FSharpResult<FSharpList<string>, Tuple<int, string, string>> matchValue4;
            // File paths are collected from the roots, not from the package bytes, so only files
            // those JSON objects reference are read.
            FSharpResult<FSharpList<string>, Tuple<string, string>> matchValue5 = AasxPackageEngine.referencedForeignFilePaths(roots);
            FSharpResult<FSharpList<string>, Tuple<int, string, string>> bindingErrorMapResult;
            if (matchValue5.IsError) {
                Tuple<string, string> d2 = matchValue5.ErrorValue;
                // A failure to collect the referenced paths is treated as unprocessable input and
                // gets status 422, keeping the collector's code and detail.
                bindingErrorMapResult = FSharpResult<FSharpList<string>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(422, d2.Item1, d2.Item2));
            }
            else {
                bindingErrorMapResult = FSharpResult<FSharpList<string>, Tuple<int, string, string>>.NewOk(matchValue5.ResultValue);
            }

            matchValue4 = bindingErrorMapResult;
            // The repository is queried only if path collection succeeded. Its own error triple
            // passes through unchanged.
            matchValue3 = (matchValue4.IsError ? FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>>.NewError(matchValue4.ErrorValue) : item.ReadStudioForeignFilesAcrossShells(foreignShellIds, matchValue4.ResultValue));
        }
        else {
            matchValue3 = FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>>.NewOk(FSharpList<Tuple<string, byte[]>>.Empty);
        }

        attachmentsResult = matchValue3;
        FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> matchValue6 = attachmentsResult;
        if (matchValue6.IsError) {
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(matchValue6.ErrorValue);
        }

        // Passes the concept-description-injected body in place of the original finalBytes, so the
        // manifest reflects both injections.
        return BuildExportManifest(aasxFileName, foreignSubmodels, descriptions, body, attachmentsResult, null);
    }
}

}
