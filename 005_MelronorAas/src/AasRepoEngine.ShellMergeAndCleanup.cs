/*
 * Holds the function objects that the repository engine hands to F# collection functions such as
 * map, choose, filter and fold. Together they merge incoming submodels with earlier copies, pick
 * and test ids, skip unchanged files, delete stale child shells and submodels, and track which
 * foreign documents have gone stale. Each object takes the state it needs through its constructor
 * and keeps it in public fields. The collections are immutable F# maps and sets, so every step
 * returns a new collection rather than changing its input. The two delete folds carry an F# Result
 * from item to item: after the first error, later items make no backend calls and the error comes
 * out at the end.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// Runs once per incoming submodel and returns the version to store: merged with an earlier
        /// copy for three known idShort values, and unchanged for any other. The optional fields
        /// follow the F# convention that None is null, so each "!= null" test means the option has
        /// a value.
        /// </summary>
        internal sealed class ShellMerger : FSharpFunc<JsonObject, JsonObject>
        {
            /// <summary>
            /// Submodels already stored, keyed by id; the first place where an earlier copy is
            /// looked up.
            /// </summary>
            public FSharpMap<string, JsonObject> currentModels;
            public FSharpOption<JsonObject> existingSeqOpt;
            public FSharpOption<JsonObject> existingAimcOpt;
            public FSharpOption<JsonObject> existingDocsOpt;
            public FSharpOption<JsonObject> existingIoOpt;
            public FSharpOption<JsonObject> existingSpatialOpt;
            /// <summary>
            /// Every id owned in the earlier state. Used only to search for a foreign sequence
            /// submodel whose id has changed.
            /// </summary>
            public FSharpSet<string> prevAllOwnedSet;
            /// <summary>
            /// Ids owned by the primary shell; a sequence submodel whose id is missing here counts
            /// as foreign.
            /// </summary>
            public FSharpSet<string> primaryOwnedIdSet;

            internal ShellMerger(
                FSharpMap<string, JsonObject> currentModels,
                FSharpOption<JsonObject> existingSeqOpt,
                FSharpOption<JsonObject> existingAimcOpt,
                FSharpOption<JsonObject> existingDocsOpt,
                FSharpOption<JsonObject> existingIoOpt,
                FSharpOption<JsonObject> existingSpatialOpt,
                FSharpSet<string> prevAllOwnedSet,
                FSharpSet<string> primaryOwnedIdSet)
            {
                this.currentModels = currentModels;
                this.existingSeqOpt = existingSeqOpt;
                this.existingAimcOpt = existingAimcOpt;
                this.existingDocsOpt = existingDocsOpt;
                this.existingIoOpt = existingIoOpt;
                this.existingSpatialOpt = existingSpatialOpt;
                this.prevAllOwnedSet = prevAllOwnedSet;
                this.primaryOwnedIdSet = primaryOwnedIdSet;
            }

            /// <summary>
            /// The order of the idShort tests has no effect, because each one returns and the names
            /// are distinct. An idShort that matches none of them passes through as the same
            /// object.
            /// </summary>
            public override JsonObject Invoke(JsonObject smo)
            {
                string idShort = jStr(smo, "idShort");
                string id = jStr(smo, "id");
                if (string.Equals(idShort, "SequenceControlData"))
                {
                    // A foreign sequence submodel can come from another system, so it cannot rely
                    // on the single existingSeqOpt slot, which belongs to the primary shell.
                    bool isForeign = !SetModule.Contains(id, primaryOwnedIdSet);
                    FSharpOption<string> systemNameOpt = tryReadTopLevelProperty(smo, "SystemName");
                    // A missing SystemName property becomes the empty string, and that empty name
                    // is still passed to the system-name filter below.
                    string systemName = systemNameOpt != null ? systemNameOpt.Value : "";

                    // An exact id match in the stored models comes first, whether or not the
                    // submodel is foreign.
                    FSharpOption<JsonObject> currentOpt = MapModule.TryFind(id, currentModels);
                    FSharpOption<JsonObject> existingOpt;
                    if (currentOpt != null)
                    {
                        existingOpt = FSharpOption<JsonObject>.Some(currentOpt.Value);
                    }
                    else if (isForeign)
                    {
                        // Turns the earlier owned ids into stored models (ids with no stored model
                        // are dropped) and takes the first one that SystemNameMatchFilter accepts
                        // for this name. If none is accepted, existingOpt is None.
                        existingOpt = SeqModule.TryFind<JsonObject>(
                            new SystemNameMatchFilter(systemName),
                            SeqModule.Choose<string, JsonObject>(new ExistingModelLookup(currentModels), prevAllOwnedSet));
                    }
                    else
                    {
                        existingOpt = existingSeqOpt;
                    }

                    // mergeSequenceUserAnnotations gets None when no earlier copy was found, so
                    // both merge helpers must cope with an empty option.
                    JsonObject merged = mergeSequenceUserAnnotations(existingOpt, smo);
                    if (isForeign)
                    {
                        // Foreign sequence submodels keep their annotations but skip the
                        // handover-document merge.
                        return merged;
                    }
                    // For a primary-owned sequence submodel, documents come from the earlier
                    // sequence copy when there is one, else from the earlier HandoverDocumentation
                    // submodel.
                    FSharpOption<JsonObject> docsSource = existingSeqOpt != null ? existingSeqOpt : existingDocsOpt;
                    return mergeHandoverDocs(docsSource, merged);
                }
                if (string.Equals(idShort, "AssetInterfacesMappingConfiguration"))
                {
                    // Receives the earlier interface-mapping, IO and spatial submodels, each
                    // possibly None.
                    return mergeAimcMappings(existingAimcOpt, existingIoOpt, existingSpatialOpt, smo);
                }
                if (string.Equals(idShort, "HandoverDocumentation"))
                {
                    return mergeHandoverDocs(existingDocsOpt, smo);
                }
                return smo;
            }
        }

        /// <summary>
        /// For choose: keeps the first string of the nested pair and drops the entry when that
        /// string is null, empty or only whitespace. For example ("k", ("  ", "x")) gives None and
        /// ("k", ("abc", "x")) gives Some "abc".
        /// </summary>
        internal sealed class IdentityTupleSelector : FSharpFunc<Tuple<string, Tuple<string, string>>, FSharpOption<string>>
        {
            internal IdentityTupleSelector()
            {
            }

            public override FSharpOption<string> Invoke(Tuple<string, Tuple<string, string>> tupledArg)
            {
                string value = tupledArg.Item2.Item1;
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }
                return FSharpOption<string>.Some(value);
            }

            internal static readonly IdentityTupleSelector Instance = new IdentityTupleSelector();
        }

        /// <summary>
        /// Fold step that adds the id of each shell entry to the set when the id starts with
        /// childPref. The check is ordinal and case-sensitive, and ids seen twice appear once in
        /// the result.
        /// </summary>
        internal sealed class ChildIdCollector : OptimizedClosures.FSharpFunc<FSharpSet<string>, Tuple<JsonObject, FSharpOption<string>>, FSharpSet<string>>
        {
            public string childPref;

            internal ChildIdCollector(string childPref)
            {
                this.childPref = childPref;
            }

            public override FSharpSet<string> Invoke(FSharpSet<string> acc, Tuple<JsonObject, FSharpOption<string>> tupledArg)
            {
                string id = jStr(tupledArg.Item1, "id");
                if (id.StartsWith(childPref, StringComparison.Ordinal))
                {
                    return acc.Add(id);
                }
                return acc;
            }
        }

        /// <summary>
        /// Predicate for submodel ids. An id with the fixed nameplate URN prefix matches at once;
        /// any other id matches only if a stored model with that id passes the package engine's
        /// nameplate predicate.
        /// </summary>
        internal sealed class IsNameplateSubmodelById : FSharpFunc<string, bool>
        {
            public FSharpMap<string, JsonObject> currentModels;

            internal IsNameplateSubmodelById(FSharpMap<string, JsonObject> currentModels)
            {
                this.currentModels = currentModels;
            }

            public override bool Invoke(string rid)
            {
                if (rid.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal))
                {
                    return true;
                }
                FSharpOption<JsonObject> modelOpt = MapModule.TryFind(rid, currentModels);
                if (modelOpt != null)
                {
                    return AasxPackageEngine.NameplateSubmodelPredicate.Instance.Invoke(modelOpt.Value);
                }
                // An id that has neither the prefix nor a stored model counts as not a nameplate.
                return false;
            }
        }

        /// <summary>
        /// Returns true exactly when the id is in primaryOwnedIdSet; the filter keeps ids owned by
        /// the primary shell.
        /// </summary>
        internal sealed class ForeignSubmodelFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> primaryOwnedIdSet;

            internal ForeignSubmodelFilter(FSharpSet<string> primaryOwnedIdSet)
            {
                this.primaryOwnedIdSet = primaryOwnedIdSet;
            }

            public override bool Invoke(string id)
            {
                return SetModule.Contains(id, primaryOwnedIdSet);
            }
        }

        /// <summary>
        /// Reads the "id" string of a JSON object, for use as a mapping or key function.
        /// </summary>
        internal sealed class JsonIdSelector2 : FSharpFunc<JsonObject, string>
        {
            internal JsonIdSelector2()
            {
            }

            public override string Invoke(JsonObject o)
            {
                return jStr(o, "id");
            }

            internal static readonly JsonIdSelector2 Instance = new JsonIdSelector2();
        }

        /// <summary>
        /// Filter over (key, _, _, bytes) file tuples that keeps a file unless its earlier recorded
        /// SHA-256 equals the hash of its current bytes. Keys with no earlier hash are always kept.
        /// </summary>
        internal sealed class DigitalFileShaFilter : FSharpFunc<Tuple<string, string, string, byte[]>, bool>
        {
            public FSharpMap<string, string> prevFileShas;

            internal DigitalFileShaFilter(FSharpMap<string, string> prevFileShas)
            {
                this.prevFileShas = prevFileShas;
            }

            public override bool Invoke(Tuple<string, string, string, byte[]> tupledArg)
            {
                string key = tupledArg.Item1;
                byte[] bytes = tupledArg.Item4;
                FSharpOption<string> prevShaOpt = MapModule.TryFind(key, prevFileShas);
                if (prevShaOpt != null)
                {
                    // Convert.ToHexString returns uppercase hex, so it is lowercased to match the
                    // "sha256:" text form. Both sides then go through stripShaPrefix, so an
                    // earlier value stored with or without the prefix compares equal.
                    string currentSha = string.Concat("sha256:", Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant());
                    if (string.Equals(AasType2Model.stripShaPrefix(prevShaOpt.Value), AasType2Model.stripShaPrefix(currentSha)))
                    {
                        // Returning false drops an unchanged file from the upload set.
                        return false;
                    }
                }
                return true;
            }
        }

        internal sealed class SubmodelIdMapper2 : FSharpFunc<JsonObject, string>
        {
            internal SubmodelIdMapper2()
            {
            }

            public override string Invoke(JsonObject o)
            {
                return jStr(o, "id");
            }

            internal static readonly SubmodelIdMapper2 Instance = new SubmodelIdMapper2();
        }

        /// <summary>
        /// Predicate that negates the ownership check on a submodel id, so a filter keeps only ids
        /// that check rejects.
        /// </summary>
        internal sealed class IsNotMelronorOwnedSubmodel : FSharpFunc<string, bool>
        {
            internal IsNotMelronorOwnedSubmodel()
            {
            }

            public override bool Invoke(string rid)
            {
                return !isMelronorOwnedSubmodelId(rid);
            }

            internal static readonly IsNotMelronorOwnedSubmodel Instance = new IsNotMelronorOwnedSubmodel();
        }

        /// <summary>
        /// Fold step over the shell entries in the registry. It deletes shells that carry the
        /// child-shell prefix and are missing from the next set of child shells; shells without the
        /// prefix are never touched.
        /// </summary>
        internal sealed class DeleteChildShellsFold : OptimizedClosures.FSharpFunc<FSharpResult<Unit, Tuple<int, string, string>>, Tuple<JsonObject, FSharpOption<string>>, FSharpResult<Unit, Tuple<int, string, string>>>
        {
            public IAasPart2Backend backend;
            public HashSet<string> nextChildShellIds;
            public string childShellPrefix;

            internal DeleteChildShellsFold(IAasPart2Backend backend, HashSet<string> nextChildShellIds, string childShellPrefix)
            {
                this.backend = backend;
                this.nextChildShellIds = nextChildShellIds;
                this.childShellPrefix = childShellPrefix;
            }

            public override FSharpResult<Unit, Tuple<int, string, string>> Invoke(FSharpResult<Unit, Tuple<int, string, string>> acc, Tuple<JsonObject, FSharpOption<string>> tupledArg)
            {
                // Once an error is in the accumulator it is passed on as it is, so later entries
                // cause no deletes and the first failure is the result.
                if (acc.IsError)
                {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewError(acc.ErrorValue);
                }
                string id = jStr(tupledArg.Item1, "id");
                if (id.StartsWith(childShellPrefix, StringComparison.Ordinal) && !nextChildShellIds.Contains(id))
                {
                    // The optional second element of the entry is passed through to DeleteShell as
                    // it is.
                    FSharpResult<bool, Tuple<int, string, string>> deleted = backend.DeleteShell(id, tupledArg.Item2);
                    // A 404 means the shell is already gone, which counts as success. Any other
                    // error code stops the remaining deletes.
                    if (deleted.IsError && deleted.ErrorValue.Item1 != 404)
                    {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(deleted.ErrorValue);
                    }
                }
                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
            }
        }

        /// <summary>
        /// Fold step over the ids owned in the earlier state that deletes each submodel id missing
        /// from the next owned set. It short-circuits on errors and treats 404 like the shell fold.
        /// </summary>
        internal sealed class DeleteStaleSubmodelsFold : OptimizedClosures.FSharpFunc<FSharpResult<Unit, Tuple<int, string, string>>, string, FSharpResult<Unit, Tuple<int, string, string>>>
        {
            public IAasPart2Backend backend;
            public FSharpSet<string> nextAllOwnedSet;

            internal DeleteStaleSubmodelsFold(IAasPart2Backend backend, FSharpSet<string> nextAllOwnedSet)
            {
                this.backend = backend;
                this.nextAllOwnedSet = nextAllOwnedSet;
            }

            public override FSharpResult<Unit, Tuple<int, string, string>> Invoke(FSharpResult<Unit, Tuple<int, string, string>> acc, string oldMelronorId)
            {
                if (acc.IsError)
                {
                    return FSharpResult<Unit, Tuple<int, string, string>>.NewError(acc.ErrorValue);
                }
                if (!SetModule.Contains(oldMelronorId, nextAllOwnedSet))
                {
                    // Called with null, which is F# None, as the optional second argument.
                    FSharpResult<bool, Tuple<int, string, string>> deleted = backend.DeleteSubmodel(oldMelronorId, null);
                    if (deleted.IsError && deleted.ErrorValue.Item1 != 404)
                    {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(deleted.ErrorValue);
                    }
                }
                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
            }
        }

        /// <summary>
        /// Lookup for choose: gives the stored model for an id, or None so that choose drops the
        /// id.
        /// </summary>
        internal sealed class ExistingModelLookup : FSharpFunc<string, FSharpOption<JsonObject>>
        {
            public FSharpMap<string, JsonObject> currentModels;

            internal ExistingModelLookup(FSharpMap<string, JsonObject> currentModels)
            {
                this.currentModels = currentModels;
            }

            public override FSharpOption<JsonObject> Invoke(string rid)
            {
                return MapModule.TryFind(rid, currentModels);
            }
        }

        /// <summary>
        /// Fold step over foreign document entries (docKey, sourceRef, optional SHA) that builds
        /// the map of stale documents, each mapped to (sourceRef, baseSha, nextCanonSha).
        /// </summary>
        internal sealed class StaleForeignDocCollector : OptimizedClosures.FSharpFunc<FSharpMap<string, Tuple<string, string, string>>, Tuple<string, string, FSharpOption<string>>, FSharpMap<string, Tuple<string, string, string>>>
        {
            public string prevCanonSha;
            public string rawSourceSha;
            public string nextCanonSha;
            public FSharpMap<string, Tuple<string, string, string>> prevTracked;

            internal StaleForeignDocCollector(string prevCanonSha, string rawSourceSha, string nextCanonSha, FSharpMap<string, Tuple<string, string, string>> prevTracked)
            {
                this.prevCanonSha = prevCanonSha;
                this.rawSourceSha = rawSourceSha;
                this.nextCanonSha = nextCanonSha;
                this.prevTracked = prevTracked;
            }

            public override FSharpMap<string, Tuple<string, string, string>> Invoke(FSharpMap<string, Tuple<string, string, string>> acc, Tuple<string, string, FSharpOption<string>> tupledArg)
            {
                string docKey = tupledArg.Item1;
                string sourceRef = tupledArg.Item2;
                FSharpOption<string> docShaOpt = tupledArg.Item3;
                // A document whose SHA equals the new canonical hash or the raw source hash is
                // current, so any tracking entry for it is removed.
                if (docShaOpt != null && (string.Equals(docShaOpt.Value, nextCanonSha) || string.Equals(docShaOpt.Value, rawSourceSha)))
                {
                    return acc.Remove(docKey);
                }
                FSharpOption<Tuple<string, string, string>> prevOpt = MapModule.TryFind(docKey, prevTracked);
                // The base hash carries over from the earlier tracking only if that entry came
                // from the same sourceRef; otherwise the earlier canonical hash is the base.
                // Example: earlier entry ("A","s1","s2") with sourceRef "A" gives base "s1", and
                // with sourceRef "B" it gives prevCanonSha.
                string baseSha =
                    prevOpt != null && string.Equals(prevOpt.Value.Item1, sourceRef)
                        ? prevOpt.Value.Item2
                        : prevCanonSha;
                // Map.Add replaces any entry already under docKey, so the last entry for a key
                // wins.
                return acc.Add(docKey, new Tuple<string, string, string>(sourceRef, baseSha, nextCanonSha));
            }
        }

        /// <summary>
        /// Similar to the collector, but it only adds entries and never removes them. A stale
        /// document is recorded only if it was tracked before, from the same sourceRef, and with a
        /// base hash that differs from the new canonical hash.
        /// </summary>
        internal sealed class StaleForeignDocPruner : OptimizedClosures.FSharpFunc<FSharpMap<string, Tuple<string, string, string>>, Tuple<string, string, FSharpOption<string>>, FSharpMap<string, Tuple<string, string, string>>>
        {
            public string rawSourceSha;
            public string nextCanonSha;
            /// <summary>
            /// A mutable F# ref cell whose contents are read on every call, so a change to the cell
            /// between calls changes later results.
            /// </summary>
            public FSharpRef<FSharpMap<string, Tuple<string, string, string>>> prevTracked;

            internal StaleForeignDocPruner(string rawSourceSha, string nextCanonSha, FSharpRef<FSharpMap<string, Tuple<string, string, string>>> prevTracked)
            {
                this.rawSourceSha = rawSourceSha;
                this.nextCanonSha = nextCanonSha;
                this.prevTracked = prevTracked;
            }

            public override FSharpMap<string, Tuple<string, string, string>> Invoke(FSharpMap<string, Tuple<string, string, string>> acc, Tuple<string, string, FSharpOption<string>> tupledArg)
            {
                string docKey = tupledArg.Item1;
                string sourceRef = tupledArg.Item2;
                FSharpOption<string> docShaOpt = tupledArg.Item3;
                if (docShaOpt != null && (string.Equals(docShaOpt.Value, nextCanonSha) || string.Equals(docShaOpt.Value, rawSourceSha)))
                {
                    // Current documents leave the accumulator unchanged here, while the collector
                    // removes them.
                    return acc;
                }
                FSharpOption<Tuple<string, string, string>> prevOpt = MapModule.TryFind(docKey, prevTracked.contents);
                if (prevOpt != null)
                {
                    string baseSha = prevOpt.Value.Item2;
                    // Example: an earlier entry ("A","s1","s2") with sourceRef "A" and
                    // nextCanonSha "s3" is kept as ("A","s1","s3"). The same entry with
                    // nextCanonSha "s1" is dropped.
                    if (string.Equals(prevOpt.Value.Item1, sourceRef) && !string.Equals(baseSha, nextCanonSha))
                    {
                        return acc.Add(docKey, new Tuple<string, string, string>(sourceRef, baseSha, nextCanonSha));
                    }
                }
                return acc;
            }
        }

        /// <summary>
        /// Turns a (model, _) pair into an (id, model) pair, ready to build a map keyed by id.
        /// </summary>
        internal sealed class PairByIdSelector : FSharpFunc<Tuple<JsonObject, string>, Tuple<string, JsonObject>>
        {
            internal PairByIdSelector()
            {
            }

            public override Tuple<string, JsonObject> Invoke(Tuple<JsonObject, string> tupledArg)
            {
                JsonObject model = tupledArg.Item1;
                return new Tuple<string, JsonObject>(jStr(model, "id"), model);
            }

            internal static readonly PairByIdSelector Instance = new PairByIdSelector();
        }

        /// <summary>
        /// Fold step that adds a submodel to the map under its id. A later submodel with the same
        /// id replaces the earlier one.
        /// </summary>
        internal sealed class AddModelById : OptimizedClosures.FSharpFunc<FSharpMap<string, JsonObject>, JsonObject, FSharpMap<string, JsonObject>>
        {
            internal AddModelById()
            {
            }

            public override FSharpMap<string, JsonObject> Invoke(FSharpMap<string, JsonObject> models, JsonObject sm)
            {
                string id = jStr(sm, "id");
                return models.Add(id, sm);
            }

            internal static readonly AddModelById Instance = new AddModelById();
        }

        /// <summary>
        /// Fold step that removes an id from the model map; an id that is not in the map leaves the
        /// map as it was.
        /// </summary>
        internal sealed class ModelMapRemover : OptimizedClosures.FSharpFunc<FSharpMap<string, JsonObject>, string, FSharpMap<string, JsonObject>>
        {
            internal ModelMapRemover()
            {
            }

            public override FSharpMap<string, JsonObject> Invoke(FSharpMap<string, JsonObject> models, string id)
            {
                return models.Remove(id);
            }

            internal static readonly ModelMapRemover Instance = new ModelMapRemover();
        }

        /// <summary>
        /// Keeps the JSON object of a (shell, optional string) pair and drops the option.
        /// </summary>
        internal sealed class FirstItemSelector : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, JsonObject>
        {
            internal FirstItemSelector()
            {
            }

            public override JsonObject Invoke(Tuple<JsonObject, FSharpOption<string>> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        /// <summary>
        /// Ordinal, case-sensitive prefix test that picks out child-shell ids.
        /// </summary>
        internal sealed class HasChildShellPrefix : FSharpFunc<string, bool>
        {
            public string childShellPrefix;

            internal HasChildShellPrefix(string childShellPrefix)
            {
                this.childShellPrefix = childShellPrefix;
            }

            public override bool Invoke(string id)
            {
                return id.StartsWith(childShellPrefix, StringComparison.Ordinal);
            }
        }

        internal sealed class ShellIdSelector : FSharpFunc<JsonObject, string>
        {
            internal ShellIdSelector()
            {
            }

            public override string Invoke(JsonObject o)
            {
                return jStr(o, "id");
            }

            internal static readonly ShellIdSelector Instance = new ShellIdSelector();
        }

        /// <summary>
        /// Wraps extractShellSubmodelRefs so that it can be passed as an F# function over shell
        /// objects, for example in a collect.
        /// </summary>
        internal sealed class ExtractSubmodelRefs : FSharpFunc<JsonObject, FSharpList<string>>
        {
            internal ExtractSubmodelRefs()
            {
            }

            public override FSharpList<string> Invoke(JsonObject shObj)
            {
                return extractShellSubmodelRefs(shObj);
            }

            internal static readonly ExtractSubmodelRefs Instance = new ExtractSubmodelRefs();
        }

        /// <summary>
        /// Filter for shell objects that are neither the shell itself nor one of its child shells,
        /// judged only by their "id" value.
        /// </summary>
        internal sealed class IsForeignShellEntry : FSharpFunc<JsonObject, bool>
        {
            public string shellId;
            public FSharpSet<string> childShellIds;

            internal IsForeignShellEntry(string shellId, FSharpSet<string> childShellIds)
            {
                this.shellId = shellId;
                this.childShellIds = childShellIds;
            }

            public override bool Invoke(JsonObject o)
            {
                string id = jStr(o, "id");
                if (!string.Equals(id, shellId))
                {
                    return !SetModule.Contains(id, childShellIds);
                }
                return false;
            }
        }

        internal sealed partial class ShellIdFilter : FSharpFunc<Tuple<string, JsonObject>, FSharpOption<string>>
        {
            public string smIdNamespace;
            public string exactId;
        }
    }
}
