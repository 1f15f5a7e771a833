/*
 * Nested F# function objects for the import and shell-grouping logic of AasRepoEngine: id filters,
 * (id, object) pairers, map lookups, and transformers that copy or merge submodel JSON. Each
 * captures its inputs as public fields in the constructor and does its work in Invoke, so it can
 * be handed to F# collection functions such as ListModule.Choose or SetModule.Exists. Stateless
 * ones expose a shared static Instance, so they need not be allocated per call. AttachmentLookup
 * also reports back to its caller by writing an error into a shared FSharpRef while it runs.
 * Returning null from an FSharpOption-typed Invoke is F#'s None, which makes Choose drop the
 * element.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using EnvironmentBundle = global::AasxEnvironmentBundle<
    Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>,
    Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, byte[]>>,
    Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>,
    Microsoft.FSharp.Core.FSharpOption<string>,
    Microsoft.FSharp.Collections.FSharpList<System.Text.Json.Nodes.JsonObject>,
    Microsoft.FSharp.Core.FSharpOption<string>,
    Microsoft.FSharp.Core.FSharpOption<string>>;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        internal sealed partial class ShellIdFilter : FSharpFunc<Tuple<string, JsonObject>, FSharpOption<string>>
        {
            internal ShellIdFilter(string smIdNamespace, string exactId)
            {
                this.smIdNamespace = smIdNamespace;
                this.exactId = exactId;
            }

            /// <summary>
            /// Keeps an id when it starts with smIdNamespace (ordinal, case-sensitive) or equals
            /// exactId exactly; otherwise None. With smIdNamespace "urn:x:sm:", "urn:x:sm:7" is
            /// kept and "urn:X:sm:7" is not. An empty smIdNamespace matches every id, because an
            /// ordinal StartsWith with an empty prefix is always true.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, JsonObject> entry)
            {
                string id = entry.Item1;
                if (id.StartsWith(smIdNamespace, StringComparison.Ordinal) || string.Equals(id, exactId))
                {
                    return FSharpOption<string>.Some(id);
                }
                return null;
            }
        }

        /// <summary>
        /// Predicate that is true for an owned or nameplate id that does not appear in the captured
        /// otherRefs set.
        /// </summary>
        internal sealed class UnreferencedOwnedIdFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> otherRefs;

            internal UnreferencedOwnedIdFilter(FSharpSet<string> otherRefs)
            {
                this.otherRefs = otherRefs;
            }

            public override bool Invoke(string rid)
            {
                // Only owned submodel ids and nameplate ids under "urn:melronor:aas:nameplate:" are
                // candidates. Any other id yields false regardless of references.
                if (isMelronorOwnedSubmodelId(rid) || rid.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal))
                {
                    // F# sets compare strings ordinally, so membership is exact and
                    // case-sensitive.
                    return !SetModule.Contains(rid, otherRefs);
                }
                return false;
            }
        }

        /// <summary>
        /// Wraps isMelronorOwnedSubmodelId as an F# function value, so it can be passed to F#
        /// collection functions without creating a new closure.
        /// </summary>
        internal sealed class OwnedSubmodelIdPredicate : FSharpFunc<string, bool>
        {
            internal OwnedSubmodelIdPredicate()
            {
            }

            public override bool Invoke(string smId)
            {
                return isMelronorOwnedSubmodelId(smId);
            }

            internal static readonly OwnedSubmodelIdPredicate Instance = new OwnedSubmodelIdPredicate();
        }

        internal sealed class ShellIdPairer : FSharpFunc<JsonObject, Tuple<string, JsonObject>>
        {
            internal ShellIdPairer()
            {
            }

            /// <summary>
            /// Pairs each object with its "id" read through jStr, giving the (id, object) shape
            /// that ShellIdFilter takes.
            /// </summary>
            public override Tuple<string, JsonObject> Invoke(JsonObject sm)
            {
                return new Tuple<string, JsonObject>(jStr(sm, "id"), sm);
            }

            internal static readonly ShellIdPairer Instance = new ShellIdPairer();
        }

        internal sealed class ImportedModelLookup : FSharpFunc<string, FSharpOption<JsonObject>>
        {
            public FSharpMap<string, JsonObject> importedModels;

            internal ImportedModelLookup(FSharpMap<string, JsonObject> importedModels)
            {
                this.importedModels = importedModels;
            }

            /// <summary>
            /// Unknown ids give None, so when this runs under Choose, a reference to a submodel
            /// that was not imported is dropped and raises no error.
            /// </summary>
            public override FSharpOption<JsonObject> Invoke(string id)
            {
                return MapModule.TryFind(id, importedModels);
            }
        }

        internal sealed class ShellGroupMapper : FSharpFunc<JsonObject, Tuple<string, FSharpList<JsonObject>>>
        {
            public FSharpMap<string, JsonObject> importedModels;

            internal ShellGroupMapper(FSharpMap<string, JsonObject> importedModels)
            {
                this.importedModels = importedModels;
            }

            /// <summary>
            /// Builds one group per shell, with the shell first and then its resolved submodels in
            /// reference order. For example, if a shell references A, B and C and only A and C are
            /// in importedModels, the result is (shellId, [shell, A, C]).
            /// </summary>
            public override Tuple<string, FSharpList<JsonObject>> Invoke(JsonObject sh)
            {
                FSharpList<JsonObject> submodels = ListModule.Choose(new ImportedModelLookup(importedModels), extractShellSubmodelRefs(sh));
                return new Tuple<string, FSharpList<JsonObject>>(jStr(sh, "id"), FSharpList<JsonObject>.Cons(sh, submodels));
            }
        }

        internal sealed class AttachmentLookup : FSharpFunc<string, FSharpOption<Tuple<string, byte[]>>>
        {
            public FSharpMap<string, byte[]> available;
            public FSharpRef<FSharpOption<Tuple<int, string, string>>> error;

            internal AttachmentLookup(FSharpMap<string, byte[]> available, FSharpRef<FSharpOption<Tuple<int, string, string>>> error)
            {
                this.available = available;
                this.error = error;
            }

            /// <summary>
            /// On a hit, returns (path, bytes). On a miss, it stores a 422 error in the shared ref
            /// and returns None, so Choose keeps going. Because each later miss overwrites the ref,
            /// only the last missing path is reported. The ref therefore has to be read after the
            /// whole traversal, not per element.
            /// </summary>
            public override FSharpOption<Tuple<string, byte[]>> Invoke(string path)
            {
                FSharpOption<byte[]> found = MapModule.TryFind(path, available);
                if (found is not null)
                {
                    return FSharpOption<Tuple<string, byte[]>>.Some(new Tuple<string, byte[]>(path, found.Value));
                }
                error.contents = FSharpOption<Tuple<int, string, string>>.Some(
                    new Tuple<int, string, string>(422, "AAS-REPO-E422_ATTACHMENT_MISSING", $"Referenced attachment '{path}' is absent from the input AASX."));
                return null;
            }
        }

        internal sealed class ControlArtifactSequencePredicate : FSharpFunc<JsonObject, bool>
        {
            internal ControlArtifactSequencePredicate()
            {
            }

            /// <summary>
            /// True only for a sequence-control submodel that already carries control artifacts;
            /// every other submodel is false.
            /// </summary>
            public override bool Invoke(JsonObject s)
            {
                if (isSequenceControlSubmodelJson(s))
                {
                    return hasControlArtifactsJson(s);
                }
                return false;
            }

            internal static readonly ControlArtifactSequencePredicate Instance = new ControlArtifactSequencePredicate();
        }

        internal sealed class SubmodelEnrichment : FSharpFunc<JsonObject, JsonObject>
        {
            /// <summary>
            /// Source of TwinBindingJsonOpt and the bundle passed on to
            /// UpsertOptionalArtifactProperties.
            /// </summary>
            public EnvironmentBundle env;
            /// <summary>
            /// Whether any sequence-control submodel in the input has artifacts; this decides
            /// whether system-scoped sequence submodels without artifacts are skipped.
            /// </summary>
            public bool anySeqHasArtifacts;

            internal SubmodelEnrichment(EnvironmentBundle env, bool anySeqHasArtifacts)
            {
                this.env = env;
                this.anySeqHasArtifacts = anySeqHasArtifacts;
            }

            public override JsonObject Invoke(JsonObject sm)
            {
                // Works on a deep clone so the caller's JSON tree is never changed; every path
                // below returns this copy.
                JsonObject copy = sm.DeepClone().AsObject();
                if (isSequenceControlSubmodelJson(copy))
                {
                    // Non-system ids are always enriched. A ":system:" id is enriched only if it
                    // already has artifacts or if no sequence submodel has any. Example: a system
                    // id without artifacts while anySeqHasArtifacts is true skips the upsert and
                    // falls through to the idShort checks.
                    bool upsertArtifacts =
                        !jStr(copy, "id").Contains(":system:", StringComparison.Ordinal)
                        || hasControlArtifactsJson(copy)
                        || !anySeqHasArtifacts;
                    if (upsertArtifacts)
                    {
                        UpsertOptionalArtifactProperties(env, copy, null);
                        return copy;
                    }
                }

                // idShort is matched case-insensitively, and the id must also be owned. The value
                // from the bundle is added only when the bundle has one and none exists yet, so an
                // existing value is never overwritten. This branch checks for an existing value
                // with tryReadNestedProperty, unlike the top-level check in the
                // Spatial3DAndKinematics branch.
                if (jStr(copy, "idShort").Equals("HandoverDocumentation", StringComparison.OrdinalIgnoreCase)
                    && isMelronorOwnedSubmodelId(jStr(copy, "id")))
                {
                    FSharpOption<string> twinBinding = env.TwinBindingJsonOpt;
                    if (twinBinding is not null && tryReadNestedProperty(copy, "TwinBindingJson") is null)
                    {
                        upsertTopLevelProperty(copy, "TwinBindingJson", "xs:string", twinBinding.Value);
                    }
                }
                else if (jStr(copy, "idShort").Equals("Spatial3DAndKinematics", StringComparison.OrdinalIgnoreCase)
                    && isMelronorOwnedSubmodelId(jStr(copy, "id")))
                {
                    // Same insert-if-absent rule as above, but an existing value is looked for
                    // only at the top level of the submodel.
                    FSharpOption<string> twinBinding = env.TwinBindingJsonOpt;
                    if (twinBinding is not null && tryReadTopLevelProperty(copy, "TwinBindingJson") is null)
                    {
                        upsertTopLevelProperty(copy, "TwinBindingJson", "xs:string", twinBinding.Value);
                    }
                }
                return copy;
            }
        }

        internal sealed class FirstItemSelector2 : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, JsonObject>
        {
            internal FirstItemSelector2()
            {
            }

            /// <summary>
            /// Drops the optional string from a (shell, option) pair and keeps only the JSON
            /// object.
            /// </summary>
            public override JsonObject Invoke(Tuple<JsonObject, FSharpOption<string>> entry)
            {
                return entry.Item1;
            }

            internal static readonly FirstItemSelector2 Instance = new FirstItemSelector2();
        }

        internal sealed class NonBlankIdSelector : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal NonBlankIdSelector()
            {
            }

            /// <summary>
            /// Yields the id only when it has a non-whitespace character, so null, "" and "   " all
            /// give None.
            /// </summary>
            public override FSharpOption<string> Invoke(JsonObject sm)
            {
                string id = jStr(sm, "id");
                if (string.IsNullOrWhiteSpace(id))
                {
                    return null;
                }
                return FSharpOption<string>.Some(id);
            }

            internal static readonly NonBlankIdSelector Instance = new NonBlankIdSelector();
        }

        internal sealed class NonBlankShellIdSelector : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal NonBlankShellIdSelector()
            {
            }

            /// <summary>
            /// Same rule as NonBlankIdSelector, applied to shells: ids that are blank or
            /// whitespace-only are skipped.
            /// </summary>
            public override FSharpOption<string> Invoke(JsonObject sh)
            {
                string id = jStr(sh, "id");
                if (string.IsNullOrWhiteSpace(id))
                {
                    return null;
                }
                return FSharpOption<string>.Some(id);
            }

            internal static readonly NonBlankShellIdSelector Instance = new NonBlankShellIdSelector();
        }

        internal sealed class SystemPrefixMatcher : FSharpFunc<string, bool>
        {
            public string rid;

            internal SystemPrefixMatcher(string rid)
            {
                this.rid = rid;
            }

            public override bool Invoke(string bid)
            {
                // True when the captured rid lies in the system namespace of bid. For rid
                // "urn:a:system:b", bid "urn:a" gives true, but bid "urn:a:system" gives false,
                // because its probe prefix is "urn:a:system:system:".
                return rid.StartsWith(bid + ":system:", StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Two-argument fold step (the optimized closure form), adding to the accumulated set each
        /// shell id that lies in the system namespace of any id in baseIds.
        /// </summary>
        internal sealed class OwnedIdAccumulator : OptimizedClosures.FSharpFunc<FSharpSet<string>, JsonObject, FSharpSet<string>>
        {
            public FSharpSet<string> baseIds;

            internal OwnedIdAccumulator(FSharpSet<string> baseIds)
            {
                this.baseIds = baseIds;
            }

            public override FSharpSet<string> Invoke(FSharpSet<string> acc, JsonObject rsh)
            {
                string id = jStr(rsh, "id");
                if (SetModule.Exists(new SystemPrefixMatcher(id), baseIds))
                {
                    // Set.Add returns a new set; adding an id that is already present leaves the
                    // set as it was, so duplicate shells are harmless.
                    return acc.Add(id);
                }
                return acc;
            }
        }

        internal sealed class KeyedSubmodelSelector : FSharpFunc<JsonObject, FSharpOption<Tuple<string, JsonObject>>>
        {
            internal KeyedSubmodelSelector()
            {
            }

            /// <summary>
            /// Unlike NonBlankIdSelector, only a zero-length id is rejected, so a whitespace-only
            /// id becomes a map key.
            /// </summary>
            public override FSharpOption<Tuple<string, JsonObject>> Invoke(JsonObject smo)
            {
                string id = jStr(smo, "id");
                if (id.Length == 0)
                {
                    return null;
                }
                return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(id, smo));
            }

            internal static readonly KeyedSubmodelSelector Instance = new KeyedSubmodelSelector();
        }

        internal sealed class LegacyShellMatcher : FSharpFunc<JsonObject, bool>
        {
            public FSharpMap<string, JsonObject> importedSmMap;
            public FSharpSet<string> legacyChildShellIds;
            public FSharpList<JsonObject> allShells;

            internal LegacyShellMatcher(FSharpMap<string, JsonObject> importedSmMap, FSharpSet<string> legacyChildShellIds, FSharpList<JsonObject> allShells)
            {
                this.importedSmMap = importedSmMap;
                this.legacyChildShellIds = legacyChildShellIds;
                this.allShells = allShells;
            }

            /// <summary>
            /// Passes the captured repository context together with the shell to
            /// isPrimaryOrActiveShellInRepo, so it can serve as a one-argument filter.
            /// </summary>
            public override bool Invoke(JsonObject shObj)
            {
                return isPrimaryOrActiveShellInRepo(allShells, importedSmMap, legacyChildShellIds, shObj);
            }
        }

        internal sealed class NonEmptyIdOption : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            internal NonEmptyIdOption()
            {
            }

            /// <summary>
            /// Same empty-only rule as KeyedSubmodelSelector: whitespace-only ids are kept.
            /// </summary>
            public override FSharpOption<string> Invoke(JsonObject s)
            {
                string id = jStr(s, "id");
                if (id.Length > 0)
                {
                    return FSharpOption<string>.Some(id);
                }
                return null;
            }

            internal static readonly NonEmptyIdOption Instance = new NonEmptyIdOption();
        }

        internal sealed class EmptyIdMatcher : FSharpFunc<Tuple<string, FSharpList<Tuple<string, byte[]>>>, bool>
        {
            internal EmptyIdMatcher()
            {
            }

            /// <summary>
            /// The static string.Equals is ordinal, so only an exactly empty key matches; a key of
            /// spaces does not.
            /// </summary>
            public override bool Invoke(Tuple<string, FSharpList<Tuple<string, byte[]>>> entry)
            {
                return string.Equals(entry.Item1, "");
            }

            internal static readonly EmptyIdMatcher Instance = new EmptyIdMatcher();
        }

        internal sealed class ComposedFunctionA : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal ComposedFunctionA(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Forwards the call unchanged to the wrapped function.
            /// </summary>
            public override string Invoke(string value)
            {
                return innerFunction.Invoke(value);
            }
        }

        internal sealed class CurriedFunctionA : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outerFunction;

            internal CurriedFunctionA(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
            {
                this.outerFunction = outerFunction;
            }

            /// <summary>
            /// Applying the first argument yields the outer function's partial application wrapped
            /// in a ComposedFunctionA, so two-step results equal those of outerFunction alone.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> inner = outerFunction.Invoke(value);
                return new ComposedFunctionA(inner);
            }
        }

        internal sealed class ComposedFunctionB : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal ComposedFunctionB(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            /// <summary>
            /// Forwards the call unchanged, like ComposedFunctionA.
            /// </summary>
            public override string Invoke(string value)
            {
                return innerFunction.Invoke(value);
            }
        }

        internal sealed class CurriedFunctionB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> outerFunction;

            internal CurriedFunctionB(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
            {
                this.outerFunction = outerFunction;
            }

            /// <summary>
            /// Same two-step wrapping as CurriedFunctionA, producing ComposedFunctionB.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> inner = outerFunction.Invoke(value);
                return new ComposedFunctionB(inner);
            }
        }

        internal sealed class SuffixMatcher2 : FSharpFunc<string, bool>
        {
            public string suffix;

            internal SuffixMatcher2(string suffix)
            {
                this.suffix = suffix;
            }

            /// <summary>
            /// Requires a colon before the suffix, so with suffix "io", "urn:x:io" matches but
            /// "urn:x:radio" does not.
            /// </summary>
            public override bool Invoke(string r)
            {
                return r.EndsWith(":" + suffix, StringComparison.Ordinal);
            }
        }

        internal sealed class BackendSubmodelFetcher : FSharpFunc<string, FSharpOption<JsonObject>>
        {
            public IAasPart2Backend backend;

            internal BackendSubmodelFetcher(IAasPart2Backend backend)
            {
                this.backend = backend;
            }

            public override FSharpOption<JsonObject> Invoke(string rid)
            {
                // Gives Some only when the backend call succeeded, the submodel exists, and it is
                // not owned. Failures, absent ids and owned submodels all give None, so under
                // Choose only externally owned submodels are kept and backend errors are dropped.
                FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> result = backend.TryGetSubmodel(rid);
                if (result.IsOk && result.ResultValue is not null)
                {
                    JsonObject submodel = result.ResultValue.Value.Item1;
                    if (!isMelronorOwnedSubmodelJson(submodel))
                    {
                        return FSharpOption<JsonObject>.Some(submodel);
                    }
                }
                return null;
            }
        }

        internal sealed class NonOwnedIdPredicate : FSharpFunc<string, bool>
        {
            internal NonOwnedIdPredicate()
            {
            }

            /// <summary>
            /// Negation of isMelronorOwnedSubmodelId, used to keep only external references.
            /// </summary>
            public override bool Invoke(string rid)
            {
                return !isMelronorOwnedSubmodelId(rid);
            }

            internal static readonly NonOwnedIdPredicate Instance = new NonOwnedIdPredicate();
        }

        internal sealed class ShellPatchFunction : FSharpFunc<JsonObject, JsonObject>
        {
            public FSharpOption<JsonObject> spOpt;
            public FSharpOption<JsonObject> seqOpt;
            public FSharpOption<JsonObject> ioOpt;
            public FSharpOption<JsonObject> docsOpt;
            public FSharpOption<JsonObject> aimcOpt;

            internal ShellPatchFunction(FSharpOption<JsonObject> spOpt, FSharpOption<JsonObject> seqOpt, FSharpOption<JsonObject> ioOpt, FSharpOption<JsonObject> docsOpt, FSharpOption<JsonObject> aimcOpt)
            {
                this.spOpt = spOpt;
                this.seqOpt = seqOpt;
                this.ioOpt = ioOpt;
                this.docsOpt = docsOpt;
                this.aimcOpt = aimcOpt;
            }

            /// <summary>
            /// Dispatches on an exact, case-sensitive idShort match, unlike SubmodelEnrichment,
            /// which ignores case. A submodel whose idShort matches none of the three names is
            /// returned as is.
            /// </summary>
            public override JsonObject Invoke(JsonObject smo)
            {
                string idShort = jStr(smo, "idShort");
                string id = jStr(smo, "id");
                if (string.Equals(idShort, "SequenceControlData"))
                {
                    // Same system-namespace rule as in SubmodelEnrichment, but with no fallback
                    // for the case where no sequence submodel has artifacts. A system sequence
                    // submodel without artifacts skips the later checks, because its idShort
                    // matches neither of them, and is returned unmerged.
                    bool merge = !id.Contains(":system:", StringComparison.Ordinal) || hasControlArtifactsJson(smo);
                    if (merge)
                    {
                        JsonObject annotated = mergeSequenceUserAnnotations(seqOpt, smo);
                        // Handover documents are taken from the sequence source when it is
                        // present, and from docsOpt otherwise.
                        FSharpOption<JsonObject> docsSource = seqOpt is not null ? seqOpt : docsOpt;
                        return mergeHandoverDocs(docsSource, annotated);
                    }
                }
                if (string.Equals(idShort, "AssetInterfacesMappingConfiguration"))
                {
                    return mergeAimcMappings(aimcOpt, ioOpt, spOpt, smo);
                }
                if (string.Equals(idShort, "HandoverDocumentation"))
                {
                    return mergeHandoverDocs(docsOpt, smo);
                }
                return smo;
            }
        }

        internal sealed class ShellIdMatcher : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, bool>
        {
            public string token;

            internal ShellIdMatcher(string token)
            {
                this.token = token;
            }

            /// <summary>
            /// Resolves a user token against several shell naming forms. With token "Press1", it
            /// matches an id equal to "Press1"; an idShort of "press1", "AAS_System_Press1" or
            /// "System_Press1" (ignoring case); a display name "Press1"; or an id containing
            /// ":system:Press1:" or ending in ":system:Press1". The id checks are case-sensitive.
            /// The trailing colon in the Contains check keeps "Press10" from matching.
            /// </summary>
            public override bool Invoke(Tuple<JsonObject, FSharpOption<string>> entry)
            {
                JsonObject shell = entry.Item1;
                string id = jStr(shell, "id");
                string idShort = jStr(shell, "idShort");
                FSharpOption<string> displayNameOpt = extractDisplayName(shell);
                string displayName = displayNameOpt is not null ? displayNameOpt.Value : "";
                return id.Equals(token, StringComparison.Ordinal)
                    || idShort.Equals(token, StringComparison.OrdinalIgnoreCase)
                    || idShort.Equals("AAS_System_" + token, StringComparison.OrdinalIgnoreCase)
                    || idShort.Equals("System_" + token, StringComparison.OrdinalIgnoreCase)
                    || displayName.Equals(token, StringComparison.OrdinalIgnoreCase)
                    || id.Contains(":system:" + token + ":", StringComparison.Ordinal)
                    || id.EndsWith(":system:" + token, StringComparison.Ordinal);
            }
        }
    }
}
