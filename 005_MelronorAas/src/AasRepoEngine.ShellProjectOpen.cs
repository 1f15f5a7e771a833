/*
 * Opens an AAS shell from a backend and builds a project JSON response from the shell summary plus
 * three texts: the DSL source, the UI session JSON and the twin binding JSON. Each text comes from
 * an ordered fallback chain over the shell's referenced submodels, backend attachments and, when
 * given, the builtin repository's studio and embedded files. openShellFromBackend builds a
 * snapshot of the shell and the submodel map, turns errors and a missing shell into error tuples,
 * and only passes a snapshot that holds a shell to BuildShellProjectResponse. The response also
 * carries preflight advisories computed from the source and a scan period.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// Precondition: snapshot must be Ok with a shell present, because its values are read
        /// without checks; openShellFromBackend guarantees this. The result is always Ok.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<int, string, string>> BuildShellProjectResponse(IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> builtinRepoOpt, string shellId, FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>> snapshot, Unit unitVar)
        {
            // An absent F# option is null in C#, so null bytes give a null option rather than an
            // empty string.
            FSharpOption<string> decodeBytes(FSharpOption<byte[]> bytes) =>
                bytes != null ? FSharpOption<string>.Some(utf8NoBom.GetString(bytes.Value)) : null;

            // Artifact lookup runs only when the submodel was found; candidate paths are derived
            // from the key, file name and element name, and cnd resolves them through the backend.
            FSharpOption<string> readCandidate(FSharpOption<JsonObject> sub, string key, string fileName, string elementName) =>
                sub != null ? cnd(backend, sub.Value, candidateSourceArtifactPaths(sub.Value, key, fileName, elementName)) : null;

            // The attachment is addressed by the submodel's "id" string plus a dotted element
            // path.
            FSharpOption<string> readAttachment(FSharpOption<JsonObject> sub, string elementPath) =>
                sub != null ? decodeBytes(backend.TryReadAttachment(jStr(sub.Value, "id"), elementPath)) : null;

            FSharpOption<string> readStudioFile(TriPlaneAasRepository repo, string path)
            {
                // Only one path is requested. Tag 0 is Ok, and a non-null tail means the list is
                // non-empty, so its first entry's bytes are decoded. An error or an empty list
                // yields null.
                var files = repo.ReadStudioForeignFiles(shellId, FSharpList<string>.Cons(path, FSharpList<string>.Empty));
                return files.Tag == 0 && files.ResultValue.TailOrNull != null
                    ? FSharpOption<string>.Some(utf8NoBom.GetString(files.ResultValue.HeadOrDefault.Item2))
                    : null;
            }

            FSharpOption<string> readEmbeddedFile(TriPlaneAasRepository repo, string path)
            {
                var file = repo.TryReadEmbeddedFile(null, path);
                return file != null ? FSharpOption<string>.Some(utf8NoBom.GetString(file.Value.Item1)) : null;
            }

            // These reads assume the precondition above; an Error snapshot or a missing shell
            // would throw here.
            var shellEntryOpt = snapshot.ResultValue.Item1;
            var submodelMap = snapshot.ResultValue.Item2;
            var shellEntry = shellEntryOpt.Value.Item1;
            var submodelRefs = extractShellSubmodelRefs(shellEntry);
            // The summary embeds a project etag; the second argument is true when there is no
            // builtin repository.
            var summaryBase = summarizeShellEntry(shellEntry, FSharpOption<string>.Some(studioProjectEtag(builtinRepoOpt, builtinRepoOpt == null, shellEntry, submodelMap)), submodelMap);
            // Each of the four selections keeps only referenced ids that exist in the submodel
            // map, in reference order, then takes the first submodel accepted by its selector.
            // Dangling references are silently dropped.
            var ds2Sub = ListModule.TryFind<JsonObject>(ModelDs2Selectors.Instance, ListModule.Choose<string, JsonObject>(new ExistingModelLookup(submodelMap), submodelRefs));
            var uiSub = ListModule.TryFind<JsonObject>(AasxPackageEngine.NameplateSubmodelPredicate.Instance, ListModule.Choose<string, JsonObject>(new ExistingModelLookup(submodelMap), submodelRefs));
            var twinSub = ListModule.TryFind<JsonObject>(IsHandoverDocumentationSubmodel.Instance, ListModule.Choose<string, JsonObject>(new ExistingModelLookup(submodelMap), submodelRefs));
            var altTwinSub = ListModule.TryFind<JsonObject>(AlternateTwinSelectors.Instance, ListModule.Choose<string, JsonObject>(new ExistingModelLookup(submodelMap), submodelRefs));

            // The inline source is tried as a top-level property first, then as a nested one.
            var inlineDs2 = ds2Sub != null ? (tryReadTopLevelProperty(ds2Sub.Value, "CanonicalDslSource") ?? tryReadNestedProperty(ds2Sub.Value, "CanonicalDslSource")) : null;
            // Artifacts are searched only if no inline source exists: the DS2 submodel's
            // candidates first, then the handover submodel's attachment.
            var artifactDs2 = inlineDs2 != null ? null : (readCandidate(ds2Sub, "ModelDs2", "model.ds2", "DigitalFile_ModelDs2") ?? readAttachment(twinSub, "Documents.Document_DS2_SourceAndTwin.DigitalFile_ModelDs2"));
            // The studio copy is consulted only when nothing was found earlier and both a builtin
            // repository and a DS2 submodel exist.
            var studioDs2 = inlineDs2 == null && artifactDs2 == null && builtinRepoOpt != null && ds2Sub != null ? readStudioFile(builtinRepoOpt.Value, "/aasx/files/00_source/model.ds2") : null;
            var head = inlineDs2 ?? artifactDs2 ?? studioDs2;
            // With a DS2 submodel, the reconstruct-or-resolve result replaces head entirely;
            // without one, head is used as is.
            var recon0 = ds2Sub != null ? tryReconstructOrResolveRepoShellDs2(backend, shellEntry, submodelMap, head) : head;
            // The embedded file is a last resort, used only when no earlier source was found. Its
            // path has no leading slash, unlike the studio path.
            var src = recon0 ?? (builtinRepoOpt != null && ds2Sub != null && head == null ? readEmbeddedFile(builtinRepoOpt.Value, "aasx/files/00_source/model.ds2") : null);
            // Absent texts become empty strings, so the response fields are always strings.
            var source = src != null ? src.Value : "";

            var uiInline = ds2Sub != null ? (tryReadTopLevelProperty(ds2Sub.Value, "UiSessionJson") ?? tryReadNestedProperty(ds2Sub.Value, "UiSessionJson")) : null;
            // UI order: DS2 inline, nameplate top-level property, DS2 artifact, handover
            // attachment, then builtin studio and embedded files.
            var uiOpt = uiInline
                ?? (uiSub != null ? tryReadTopLevelProperty(uiSub.Value, "UiSessionJson") : null)
                ?? readCandidate(ds2Sub, "UiSessionJson", "ui-session.json", "DigitalFile_UiSessionJson")
                ?? readAttachment(twinSub, "Documents.Document_DS2_SourceAndTwin.DigitalFile_UiSessionJson")
                ?? (builtinRepoOpt != null && ds2Sub != null
                    ? (readStudioFile(builtinRepoOpt.Value, "/aasx/files/00_source/ui-session.json") ?? readEmbeddedFile(builtinRepoOpt.Value, "aasx/files/00_source/ui-session.json"))
                    : null);
            var uiSessionJson = uiOpt != null ? uiOpt.Value : "";

            // The twin binding prefers nested properties on the DS2 and handover submodels and the
            // alternate twin's top-level property. The builtin fallback is allowed if any of the
            // three submodels exists.
            var twinOpt = (ds2Sub != null ? tryReadNestedProperty(ds2Sub.Value, "TwinBindingJson") : null)
                ?? (twinSub != null ? tryReadNestedProperty(twinSub.Value, "TwinBindingJson") : null)
                ?? (altTwinSub != null ? tryReadTopLevelProperty(altTwinSub.Value, "TwinBindingJson") : null)
                ?? readCandidate(ds2Sub, "TwinBindingJson", "twin.binding.json", "DigitalFile_TwinBindingJson")
                ?? readAttachment(twinSub, "Documents.Document_DS2_SourceAndTwin.DigitalFile_TwinBindingJson")
                ?? (builtinRepoOpt != null && (ds2Sub != null || twinSub != null || altTwinSub != null)
                    ? (readStudioFile(builtinRepoOpt.Value, "/aasx/files/00_source/twin.binding.json") ?? readEmbeddedFile(builtinRepoOpt.Value, "aasx/files/00_source/twin.binding.json"))
                    : null);
            var twB = twinOpt != null ? twinOpt.Value : "";

            // Advisories consider every referenced submodel present in the map, not just the
            // selected ones.
            var aimcSubs = ListModule.Choose<string, JsonObject>(new ExistingModelLookup(submodelMap), submodelRefs);
            var normalizedSha = computeNormalizedSourceSha(source);
            // Checksum over the raw UTF-8 bytes with no BOM, as lowercase hex prefixed "sha256:";
            // blank source gives "". The normalized hash above is computed separately.
            var cs = string.IsNullOrWhiteSpace(source) ? "" : "sha256:" + Convert.ToHexString(SHA256.HashData(utf8NoBom.GetBytes(source))).ToLowerInvariant();
            // ScanPeriodMs wins over Period, and top-level properties win over nested ones.
            var pm = ds2Sub != null ? (tryReadTopLevelProperty(ds2Sub.Value, "ScanPeriodMs") ?? tryReadTopLevelProperty(ds2Sub.Value, "Period") ?? tryReadNestedProperty(ds2Sub.Value, "ScanPeriodMs") ?? tryReadNestedProperty(ds2Sub.Value, "Period")) : null;
            // Only a positive integer parsed with invariant culture counts. For example, "250"
            // gives 250, while "0", "-5" or "abc" fall back to 10.
            var pmp = pm != null && int.TryParse(pm.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedPeriod) && parsedPeriod > 0 ? FSharpOption<int>.Some(parsedPeriod) : null;
            var period = pmp != null ? pmp.Value : 10;
            // Advisories are concatenated in order: mutex, unlinked AIMC, then handover staleness.
            var adv = Operators.op_Append(computeIrMutexAdvisories(source, period), Operators.op_Append(extractUnlinkedAimcAdvisories(aimcSubs), computeHandoverForeignStaleAdvisories(shellId, normalizedSha, cs, aimcSubs)));

            // These assignments overwrite any same-named keys produced by summarizeShellEntry.
            summaryBase["schema"] = JsonValue.Create("melronor-aas-repo-project/1");
            summaryBase["status"] = JsonValue.Create("OK");
            summaryBase["source"] = JsonValue.Create(source);
            summaryBase["uiSessionJson"] = JsonValue.Create(uiSessionJson);
            summaryBase["twinBindingJson"] = JsonValue.Create(twB);
            // True when the shell has no DS2 submodel, meaning its content came only from other
            // submodels or builtin files.
            summaryBase["externalShellAugmented"] = JsonValue.Create(ds2Sub == null);
            summaryBase["preflightAdvisories"] = global::Melronor.Ir.CommissioningPreflight.toJsonArray(adv);
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(summaryBase);
        }

        /// <summary>Opens a shell through the backend together with the map of its submodels and builds the project response.</summary>
        internal static FSharpResult<JsonObject, Tuple<int, string, string>> openShellFromBackend(IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> builtinRepoOpt, string shellId)
        {
            FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>> snapshot;
            var build = backend.TryGetShell(shellId);
            // Tag other than 0 is Error; the backend's error tuple propagates unchanged.
            if (build.Tag != 0)
            {
                snapshot = FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>>.NewError(build.ErrorValue);
            }
            else if (build.ResultValue == null)
            {
                // A missing shell is recorded as Ok with no shell and an empty map, and is turned
                // into a 404 below.
                snapshot = FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>>.NewOk(
                    new Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>(null, MapModule.Empty<string, JsonObject>()));
            }
            else
            {
                var shell = build.ResultValue.Value;
                // Submodels are listed from the whole backend, not per shell; the shell's
                // references select among them later.
                var submodels = backend.ListSubmodels();
                snapshot = submodels.Tag != 0
                    ? FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>>.NewError(submodels.ErrorValue)
                    : FSharpResult<Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>, Tuple<int, string, string>>.NewOk(
                        new Tuple<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, FSharpMap<string, JsonObject>>(FSharpOption<Tuple<JsonObject, FSharpOption<string>>>.Some(shell), submodelMap(submodels.ResultValue)));
            }

            if (snapshot.Tag != 0)
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(snapshot.ErrorValue);
            // The Korean message tells the user that the requested shell was not found in the
            // repository.
            if (snapshot.ResultValue.Item1 == null)
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, "AAS-E404_SHELL_NOT_FOUND",
                    $"요청한 AAS 자산(Shell '{shellId}')을 저장소에서 찾을 수 없습니다."));
            // The unit argument is passed as null, which is how F# unit appears in C#.
            return BuildShellProjectResponse(backend, builtinRepoOpt, shellId, snapshot, null);
        }

        /// <summary>
        /// Returns true only for a JSON boolean true. A null object, a missing key, a JSON null, or
        /// values such as "true" or 1 all give false.
        /// </summary>
        internal static bool ReadBoolArgument(JsonObject? args, string name)
        {
            if (args == null || !args.ContainsKey(name)) return false;
            var node = args[name];
            if (node == null) return false;
            if (node is JsonValue jv && jv.TryGetValue<bool>(out var b)) return b;
            return false;
        }
    }
}
