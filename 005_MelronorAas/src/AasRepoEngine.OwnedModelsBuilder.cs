/*
 * Turns a DS2 source text into the JSON for one repository entry: a shell, its child shells, its
 * submodels, a nameplate submodel and the packaged source files. The source is cleaned first (BOM
 * removed, line endings normalized, optionally consolidated with its twin binding), then hashed
 * and compiled through parsing, IR lowering and sandbox promotion. Every failure along that path
 * becomes a code and message pair instead of an exception. A compiled source produces a "COMPILED"
 * entry built from the generated hybrid environment. A failed or empty source produces a "DRAFT"
 * entry whose single SequenceControlData submodel carries the raw source and the first diagnostic.
 */
namespace Melronor.Aas;

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>Repository model builder.</summary>
public static partial class AasRepoEngine {
    /// <summary>Builds the shell, submodels and packaged artifacts of a repository entry from a DS2 source.</summary>
    internal static Tuple<string, string, JsonObject, FSharpList<JsonObject>, FSharpList<JsonObject>, JsonObject, FSharpList<Tuple<string, string, string, byte[]>>> buildMelronorOwnedModelsForRepo(string rawSource, FSharpOption<string> requestedNameOpt, string targetShellId, string smPrefix, FSharpMap<string, Tuple<string, string>> existingSystemIds, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, int scanPeriodMs)
    {
        // A null source is treated as empty, so it ends in the AAS-DRAFT_EMPTY draft rather than
        // throwing.
        string input;
        if (rawSource is null) {
            input = "";
        }
        else {
            input = rawSource;
        }

        var s = input;
        string ms;
        // Only one leading BOM is removed, and only from the working copy; editorSrc keeps the
        // original text, including any BOM and CR characters, unless consolidation replaces it
        // below.
        if (s.StartsWith("\uFEFF", StringComparison.Ordinal)) {
            ms = s[1..];
        }
        else {
            ms = s;
        }

        var normalizedIn = ms;
        var rawNorm = AasxPackageEngine.normalizeLf(normalizedIn);
        var workSrc = rawNorm;
        var editorSrc = s;
        var bindingOut = twinBindingJsonOpt;
        // When consolidation returns a value, its source and binding replace both the working
        // source and the editor source. The source hash, the compile and the twin binding artifact
        // all use these replaced values.
        var consolidated = AasxPackageEngine.tryConsolidateLib3dPreviewDs2(rawNorm, twinBindingJsonOpt);
        if (consolidated is not null) { var inner = consolidated.Value; bindingOut = inner.Item2; workSrc = inner.Item1; editorSrc = workSrc; }

        // Clamps the scan period to at least 1 ms, so 0 or -5 becomes 1 before lowering and
        // metadata enrichment.
        var scanPer = Math.Max(1, scanPeriodMs);
        var ds2Bytes = utf8NoBom.GetBytes(workSrc);
        // The hash covers the cleaned working source, not the raw input, and has the form
        // "sha256:" followed by lowercase hex.
        var melronorSha = "sha256:" + Convert.ToHexString(SHA256.HashData(ds2Bytes)).ToLowerInvariant();
        // This empty canonical binding is used when no binding is given, when it is blank or not a
        // JSON object, or when it fails to parse. Its hash is therefore still well defined in
        // those cases.
        var normalizedBinding = "{\n  \"schema\": \"melronor-twin-binding/1\",\n  \"bindings\": []\n}\n";
        if (bindingOut is not null && !string.IsNullOrWhiteSpace(bindingOut.Value)) {
            try {
                var parsed = JsonNode.Parse(bindingOut.Value);
                if (parsed is JsonObject j) { normalizedBinding = TwinBinding.toCanonicalJsonString(j); }
                else { normalizedBinding = "{\n  \"schema\": \"melronor-twin-binding/1\",\n  \"bindings\": []\n}\n"; }
            } catch (Exception) {
                normalizedBinding = "{\n  \"schema\": \"melronor-twin-binding/1\",\n  \"bindings\": []\n}\n";
            }
        }
        var twinBindingUtf8 = utf8NoBom.GetBytes(normalizedBinding);
        var twinBindingSha = "sha256:" + Convert.ToHexString(SHA256.HashData(twinBindingUtf8)).ToLowerInvariant();
        FSharpOption<string> uiSessionUtf8 = null;
        if (uiSessionJsonOpt is not null && !string.IsNullOrWhiteSpace(uiSessionJsonOpt.Value)) {
            var uiNorm = AasxPackageEngine.normalizeLf(uiSessionJsonOpt.Value);
            // The UI session JSON is not parsed; it is only LF-normalized and given exactly one
            // guaranteed trailing newline before it is stored as bytes.
            uiSessionUtf8 = FSharpOption<string>.Some(uiNorm.EndsWith("\n", StringComparison.Ordinal) ? uiNorm : uiNorm + "\n");
        }

        FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>> engineResult;
        // A blank source skips the parser entirely and becomes an error with a fixed code and a
        // fixed message.
        if (string.IsNullOrWhiteSpace(workSrc)) {
            engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewError(Tuple.Create("AAS-DRAFT_EMPTY", "빈 초안입니다."));
        }
        else {
            try {
                var built = CoreEngine.parseAndAnalyzeDs2(workSrc);
                var sdf = built.Item1;
                var diags = built.Item2;
                // Only diagnostics kept by ErrorDiagnosticFilter block the build; a non-null
                // TailOrNull means the list is non-empty, and only the first one's code and
                // message are kept.
                var blocking0 = ListModule.Filter<Diagnostic>(ErrorDiagnosticFilter.SharedInstance, diags);
                if (blocking0.TailOrNull is not null) {
                    engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewError(Tuple.Create(blocking0.Head.Code, blocking0.Head.Message));
                }
                else {
                    var proj = IrLowering.lowerSdfToIr(sdf, scanPer);
                    // No verification is actually run here; this placeholder report marked
                    // "NOT_RUN", with empty mutant and snapshot lists, is what the promotion
                    // policy and the hybrid environment receive.
                    var fastVerify = new VerificationReport("NOT_RUN", null, 0, scanPer, 0, 0, 0.0, FSharpList<MutantResult>.Empty, FSharpList<ScanSnapshot>.Empty, FSharpList<ScanSnapshot>.Empty);
                    var promo = SandboxPolicy.computeSandboxPromotion(proj, fastVerify);
                    engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewOk(Tuple.Create(sdf, proj, fastVerify, promo));
                }
            } catch (Exception e) {
                // Exceptions map to a code and message pair. A syntax error keeps its own code. A
                // static-validation error with at least one diagnostic reports the first of them.
                // Anything else, including a validation error whose list is empty, becomes
                // "DS2-DRAFT" with the exception message.
                switch (e) {
                    case Ds2SyntaxException syn:
                        engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewError(Tuple.Create(syn.code, syn.message));
                        break;
                    case Ds2StaticValidationException val1 when val1.diagnostics.TailOrNull is not null:
                        var diags = val1.diagnostics;
                        engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewError(Tuple.Create(diags.Head.Code, diags.Head.Message));
                        break;
                    case var ex:
                        engineResult = FSharpResult<Tuple<SdfDocument, ControlProjectIr, VerificationReport, SandboxPromotionResult>, Tuple<string, string>>.NewError(Tuple.Create("DS2-DRAFT", ex.Message));
                        break;
                }
            }
        }

        // cf decides, in both branches, whether the twin binding file, its hash and its JSON are
        // emitted. It is computed from the binding as it stands after consolidation.
        var cf = AasType2Model.hasExplicitTwinBinding(bindingOut);

        if (!engineResult.IsError) {
            var fastVerify = engineResult.ResultValue.Item3;
            var sdf = engineResult.ResultValue.Item1;
            var promo00 = engineResult.ResultValue.Item4;
            var proj = engineResult.ResultValue.Item2;
            var systemName = string.IsNullOrWhiteSpace(proj.ProjectName) ? "Project" : proj.ProjectName;
            // Strips one trailing .aasx, .melronor or .ds2 extension, ignoring case. For example,
            // " Line1.AASX " becomes "Line1" and "a.ds2.aasx" becomes "a.ds2". A blank requested
            // name falls back to the project name.
            var titleRaw =
                requestedNameOpt is not null && !string.IsNullOrWhiteSpace(requestedNameOpt.Value)
                ? Regex.Replace(requestedNameOpt.Value.Trim(), @"\.(?:aasx|melronor|ds2)$", "", RegexOptions.IgnoreCase).Trim()
                : systemName;
            // Enrichment uses the editor source rather than the working source; its seal supplies
            // the canonical DS2 hash and the seal digest passed to the environment builder.
            var enriched = CoreEngine.buildEnrichedSdfMetadata(editorSrc, sdf, scanPer);
            // Each tuple holds an id, a file name, a content type, a package path (without a
            // leading slash here) and the bytes. Optional entries start as null and are filtered
            // out, so the list holds one to three items with ModelDs2 always first.
            var artifactsList = ListModule.OfSeq(new[]{
              Tuple.Create<string, string, string, string, byte[]>("ModelDs2", "model.ds2", "text/plain", "aasx/files/00_source/model.ds2", ds2Bytes),
              cf
                ? Tuple.Create<string, string, string, string, byte[]>("TwinBindingJson", "twin.binding.json", "application/json", "aasx/files/00_source/twin.binding.json", twinBindingUtf8)
                : null!,
              uiSessionUtf8 is null ? null! : Tuple.Create<string, string, string, string, byte[]>("UiSessionJson", "ui-session.json", "application/json", "aasx/files/00_source/ui-session.json", utf8NoBom.GetBytes(uiSessionUtf8.Value)),
            }.Where(a => a is not null));
            var artifacts = artifactsList;
            // Both projections keep the artifact order; the indexed one produces the four-field
            // tuples that are returned as the last element of the result.
            var artifactEntries = ListModule.Map<Tuple<string, string, string, string, byte[]>, Tuple<string, string, string, string>>(ArtifactEntryMapper.SharedInstance, artifacts);
            var artifactsByPath = ListModule.MapIndexed<Tuple<string, string, string, string, byte[]>, Tuple<string, string, string, byte[]>>(DigitalFilePathFormatter.SharedInstance, artifacts);
            // Twin binding hash and JSON are passed only when cf is set; the work count comes from
            // the lowered project.
            var hybridDocs = AasType2Model.buildLeanHybridEnvironment(
              FSharpOption<SdfDocument>.Some(sdf),
              proj,
              fastVerify,
              promo00,
              FSharpOption<string>.Some(melronorSha),
              FSharpOption<string>.Some(enriched.Seal.CanonicalDs2Sha256),
              cf ? FSharpOption<string>.Some(twinBindingSha) : null,
              FSharpOption<string>.Some(enriched.Seal.SealDigest),
              cf ? FSharpOption<string>.Some(normalizedBinding) : null,
              FSharpOption<string>.Some("COMPILED"), proj.Works.Length, null, artifactEntries,
              false);
            var envShell = hybridDocs.Item1;
            var childShells = hybridDocs.Item2;
            var mainSm = hybridDocs.Item3;
            var hybridAll = hybridDocs.Item4;
            var envShellId = envShell.idValue;
            // When no main submodel matches the sequence-control predicate, an empty id is passed
            // on to the JSON builders.
            var seqSmOpt = ListModule.TryFind<AasSubmodelDoc>(SequenceControlSubmodelPredicate.SharedInstance, mainSm);
            var seqSmId = seqSmOpt is not null ? seqSmOpt.Value.idValue : "";
            var isSys = targetShellId.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal);
            // A system shell gets "system:" inserted unless the prefix already has it. For
            // example, shell "urn:melronor:aas:shell:system:L1" with prefix "L1" or "system:L1"
            // yields "urn:melronor:aas:sm:system:L1:SequenceControlData" either way.
            var hybridSmIdShort = isSys && !smPrefix.StartsWith("system:", StringComparison.Ordinal)
                ? $"urn:melronor:aas:sm:system:{smPrefix}:SequenceControlData"
                : $"urn:melronor:aas:sm:{smPrefix}:SequenceControlData";
            var smId0 = hybridSmIdShort;
            // Main submodels come before the hybrid ones in the emitted submodel list.
            var allSubmodels = ListModule.Append(mainSm, hybridAll);
            var jsonSubmodels = ListModule.Map<AasSubmodelDoc, JsonObject>(new SequenceSubmodelJsonBuilder(targetShellId, smPrefix, existingSystemIds, new FSharpRef<string>(workSrc), melronorSha, uiSessionUtf8, systemName, titleRaw, envShellId, seqSmId, smId0), allSubmodels);
            var topJ = ListModule.Map<AasShellDoc, JsonObject>(new ShellJsonBuilder(targetShellId, smPrefix, existingSystemIds, systemName, envShellId, seqSmId), childShells);
            // The shell's submodel references are built from the main submodels only, not from the
            // hybrid list.
            var sm2Refs = ListModule.Map<AasSubmodelDoc, string>(new SubmodelIdMapper(smPrefix), mainSm);
            // Shell URNs in the melronor namespace map to the matching asset URN. Any other shell
            // id gets "/asset" appended.
            var assetId = targetShellId.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal) ? ("urn:melronor:aas:asset:" + targetShellId["urn:melronor:aas:shell:".Length..]) : $"{targetShellId}/asset";
            // Keeps the generated shell's idShort and asset type but substitutes the caller's
            // shell id, the resolved title and the main submodel references.
            var shell = new AasShellDoc(targetShellId, envShell.idShortValue, FSharpOption<string>.Some(titleRaw), envShell.assetTypeValue, assetId, sm2Refs);
            var shJ = AasType2Model.shellToIdtaJson(shell);
            // A project UID of at least 16 characters supplies characters 4 to 15. For example, a
            // 20-character UID gives its fifth through sixteenth characters. Otherwise the first
            // 12 characters of the shell id's hash are used.
            var gid = proj.ProjectUid is not null && proj.ProjectUid.Length >= 16 ? proj.ProjectUid.Substring(4, 12) : sha256HexUtf8(targetShellId)[..12];
            var wrapTop = BuildNameplateSubmodel(targetShellId, smPrefix, titleRaw, gid);
            // The returned tuple holds the title, the state, the shell JSON, the child shells, the
            // submodels, the nameplate and the artifacts.
            return Tuple.Create(titleRaw, "COMPILED", shJ, topJ, jsonSubmodels, wrapTop, artifactsByPath);
        } else {
            var e = engineResult.ErrorValue;
            var diagCode = e.Item1;
            var diagMsg = e.Item2;
            // The title is derived as in the compiled branch, but a blank result falls back to a
            // fixed default title instead of a project name, since no project exists.
            var requestedTitle = requestedNameOpt is not null && !string.IsNullOrWhiteSpace(requestedNameOpt.Value) ? Regex.Replace(requestedNameOpt.Value.Trim(), @"\.(?:aasx|melronor|ds2)$", "", RegexOptions.IgnoreCase).Trim() : "";
            var titleRaw = string.IsNullOrWhiteSpace(requestedTitle) ? "새 흐름" : requestedTitle;
            var uiSessionBytes = uiSessionUtf8 is null ? null : utf8NoBom.GetBytes(uiSessionUtf8.Value);
            // In the draft, each artifact also carries its own prefixed hash in a sixth field; the
            // UI session hash is computed here because no other step produced one.
            var diagProps = ListModule.OfSeq(new[]{
              Tuple.Create<string, string, string, string, byte[], string>("ModelDs2", "model.ds2", "text/plain", "/aasx/files/00_source/model.ds2", ds2Bytes, melronorSha),
              cf
                ? Tuple.Create<string, string, string, string, byte[], string>("TwinBindingJson", "twin.binding.json", "application/json", "/aasx/files/00_source/twin.binding.json", twinBindingUtf8, twinBindingSha)
                : null!,
              uiSessionBytes is null
                ? null!
                : Tuple.Create<string, string, string, string, byte[], string>("UiSessionJson", "ui-session.json", "application/json", "/aasx/files/00_source/ui-session.json", uiSessionBytes, "sha256:" + Convert.ToHexString(SHA256.HashData(uiSessionBytes)).ToLowerInvariant()),
            }.Where(a => a is not null));
            var artifactsDiag = diagProps;
            var diagElClpN = ListModule.Map<Tuple<string, string, string, string, byte[], string>, AasElementNode>(ArtifactElementMapper.SharedInstance, artifactsDiag);
            var artifactsByPath = ListModule.MapIndexed<Tuple<string, string, string, string, byte[], string>, Tuple<string, string, string, byte[]>>(IndexedArtifactEntryMapper.SharedInstance, artifactsDiag);
            // The draft keeps the source text, the diagnostic and the hashes as plain properties
            // so the entry can be reopened and fixed later. ensureUniqueSiblings runs after the
            // null filter. UserAnnotations starts empty with a "user-shared" owner qualifier.
            var diagAllEls = ListModule.OfSeq(new[]{
              AasType2Model.propStr("SystemName", null, titleRaw),
              AasElementNode.NewAasSmc(AasType2Model.makeScopedIdShort("ControlArtifacts", "ControlArtifacts"), FSharpOption<string>.Some("Control Model, Twin & PLC Artifacts"),
                AasType2Model.ensureUniqueSiblings(ListModule.OfSeq(new[]{
                  AasType2Model.propStr("ArtifactGroupId", null, "DS2-ART-00-SOURCE-TWIN"),
                  AasType2Model.propStr("ArtifactState", null, "Draft"),
                  AasType2Model.propStr("AuthoringState", null, "DRAFT"),
                  AasType2Model.propStr("DocumentName", null, titleRaw),
                  AasType2Model.propStr("CompileDiagnosticCode", null, diagCode),
                  AasType2Model.propStr("CompileDiagnosticMessage", null, diagMsg),
                  AasType2Model.propStr("SourceSha256", null, AasType2Model.stripShaPrefix(melronorSha)),
                  AasType2Model.propStr("CanonicalDslSource", null, workSrc),
                  uiSessionUtf8 is null ? null! : AasType2Model.propStr("UiSessionJson", null, uiSessionUtf8.Value),
                  !cf
                    ? null!
                    : AasType2Model.propStr("TwinBindingSha256", null, AasType2Model.stripShaPrefix(twinBindingSha)),
                  !cf
                    ? null!
                    : AasType2Model.propStr("TwinBindingJson", null, normalizedBinding),
                  AasType2Model.SubmodelList("SourceAndTwinArtifacts","ArtifactFile","SourceAndTwinArtifacts", FSharpOption<string>.Some("DS2 Source, 3D Twin Binding & UI Session"), diagElClpN)
                }.Where(el => el is not null)))),
              AasElementNode.NewAasSmcQual("UserAnnotations", FSharpOption<string>.Some("User Annotations"), FSharpList<Tuple<string, string, string>>.Cons(Tuple.Create("melronor:owner", "xs:string", "user-shared"), FSharpList<Tuple<string, string, string>>.Empty), FSharpList<AasElementNode>.Empty),
            });
            // Unlike the compiled branch, this id never gets the "system:" segment inserted.
            var sm0Id = $"urn:melronor:aas:sm:{smPrefix}:SequenceControlData";
            var sm0 = new AasSubmodelDoc(sm0Id, "SequenceControlData", FSharpOption<string>.Some("SequenceControlData"), AasxSemantics.SequenceControlDataSubmodelUri, "Studio authoring draft SequenceControlData", MapModule.Empty<string, string>(), diagAllEls);
            var submodelsDiag = FSharpList<JsonObject>.Cons(AasType2Model.submodelToIdtaJson(sm0), FSharpList<JsonObject>.Empty);
            // The shell references exactly this one draft submodel, read back from its JSON id.
            var envSm2Refs = ListModule.Map<JsonObject, string>(JsonIdSelector.SharedInstance, submodelsDiag);
            var assetIdDiag =
              targetShellId.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal)
                ? "urn:melronor:aas:asset:" + targetShellId["urn:melronor:aas:shell:".Length..] : $"{targetShellId}/asset";
            // The draft shell always uses the CompositeProjectLine asset type and a scoped idShort
            // built from the title.
            var diagShell = new AasShellDoc(targetShellId, AasType2Model.makeScopedIdShort("Project", titleRaw), FSharpOption<string>.Some(titleRaw), "urn:melronor:aas:asset-type:CompositeProjectLine", assetIdDiag, envSm2Refs);
            var jsonShellDiag = AasType2Model.shellToIdtaJson(diagShell);
            // With no project UID available, the nameplate id always comes from the first 12
            // characters of the shell id's hash.
            var wrapDiag = BuildNameplateSubmodel(targetShellId, smPrefix, titleRaw, sha256HexUtf8(targetShellId).Substring(0, 12));
            // Drafts return no child shells.
            return Tuple.Create(titleRaw, "DRAFT", jsonShellDiag, ListModule.Empty<JsonObject>(), submodelsDiag, wrapDiag, artifactsByPath);
        }
    }
}
