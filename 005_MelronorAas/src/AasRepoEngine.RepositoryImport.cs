/*
 * Runs the checks and data assembly behind importing a package environment into the repository.
 * Foreign files are grouped per shell and staged. Optional artifact strings are written into
 * submodel clones and into the response. Call-target references and system-name uniqueness are
 * checked before anything is written. Shell-linked submodels are fetched and inlined into a
 * package byte array. Failures travel as an F# Result whose error is a tuple of HTTP-style status,
 * a short code string and a message; the code shows 422 for bad file references and 409 for
 * call-target conflicts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// Returns, per shell, the foreign files its submodels reference, as (shellId, list of
        /// (path, bytes)), in shell order, or the first error met.
        /// </summary>
        internal static FSharpResult<FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>, Tuple<int, string, string>> BuildForeignFileGroups(FSharpOption<TriPlaneAasRepository> builtinOpt, AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env, Unit unitVar)
        {
            FSharpOption<TriPlaneAasRepository> a = builtinOpt;
            // Precondition: builtinOpt must be Some, because its value is read without a None
            // check.
            TriPlaneAasRepository repo = a.Value;
            // Map.ofList keeps the last entry when two foreign files share a path.
            FSharpMap<string, byte[]> fileMap = MapModule.OfList<string, byte[]>(env.ForeignFiles);
            // Keys each submodel by what ShellIdPairer returns so ShellGroupMapper can look
            // submodels up per shell.
            FSharpMap<string, JsonObject> submodelMap = MapModule.OfList<string, JsonObject>(
                ListModule.Map<JsonObject, Tuple<string, JsonObject>>(AasRepoEngine.ShellIdPairer.Instance, env.Submodels)
            );
            FSharpList<Tuple<string, FSharpList<JsonObject>>> shellStubs;
            // TailOrNull is null only on the empty list, so this branch means the package has no
            // shells.
            if (env.Shells.TailOrNull == null)
            {
                // With no shells, all submodels fall into one group under the empty shell id, so
                // their files are still checked and staged.
                shellStubs = FSharpList<Tuple<string, FSharpList<JsonObject>>>.Cons(new Tuple<string, FSharpList<JsonObject>>("", env.Submodels),
                FSharpList<Tuple<string, FSharpList<JsonObject>>>.Empty);
            }
            else
            {
                // One group per shell, in env.Shells order; ShellGroupMapper decides which
                // submodels from submodelMap belong to each.
                shellStubs = ListModule.Map<JsonObject, Tuple<string, FSharpList<JsonObject>>>(
                new AasRepoEngine.ShellGroupMapper(submodelMap), env.Shells);
            }
            FSharpList<Tuple<string, FSharpList<JsonObject>>> shellsWithStubs = shellStubs;
            // Error cell shared with AttachmentLookup, so a failure found inside the Choose
            // callback is seen here; null means None, meaning no error yet.
            FSharpRef<FSharpOption<Tuple<int, string, string>>> ownerError = new FSharpRef<FSharpOption<Tuple<int, string, string>>>(null);
            System.Collections.Generic.List<Tuple<string, FSharpList<Tuple<string, byte[]>>>> stawNets = new System.Collections.Generic.List<Tuple<string, FSharpList<Tuple<string, byte[]>>>>();
            FSharpList<Tuple<string, FSharpList<JsonObject>>> _stawLoop = shellsWithStubs;
            // F# list walk: a non-null tail means the current node holds a head, so the loop ends
            // on the empty list.
            FSharpList<Tuple<string, FSharpList<JsonObject>>> _stawB1 = _stawLoop.TailOrNull;
            while (_stawB1 != null) {
                Tuple<string, FSharpList<JsonObject>> _stawB0 = _stawLoop.HeadOrDefault;
                string shellId = _stawB0.Item1;
                FSharpList<JsonObject> shellSubmodels = _stawB0.Item2;
                // Once an error is recorded, later groups are skipped but still walked; only the
                // first error is reported.
                if (ownerError.contents == null) {
                    FSharpResult<FSharpList<string>, Tuple<string, string>> collectResult = AasxPackageEngine.referencedForeignFilePaths(shellSubmodels);
                    if (collectResult.Tag != 0) {
                        Tuple<string, string> e = collectResult.ErrorValue;
                        string msg = e.Item2;
                        string st = e.Item1;
                        ownerError.contents = FSharpOption<Tuple<int, string, string>>.Some(new Tuple<int, string, string>(422, st, msg));
                    }
                    else {
                        FSharpList<string> refs = collectResult.ResultValue;
                        // Choose keeps the paths AttachmentLookup resolves in fileMap and drops
                        // the rest; the lookup may also set ownerError.
                        FSharpList<Tuple<string, byte[]>> net = ListModule.Choose<string, Tuple<string, byte[]>>(
                            new AasRepoEngine.AttachmentLookup(fileMap, ownerError), refs);
                        // Re-checked because the Choose callback above may have just recorded an
                        // error.
                        if (ownerError.contents == null) {
                            // The repository checks whether this shell's file set may be imported;
                            // its own error triple is passed through unchanged.
                            FSharpResult<Unit, Tuple<int, string, string>> stageResult = repo.CheckStudioForeignFilesImport(shellId, net);
                            if (stageResult.Tag != 0) {
                                Tuple<int, string, string> oe = stageResult.ErrorValue;
                                ownerError.contents = FSharpOption<Tuple<int, string, string>>.Some(oe);
                            }
                            else {
                                // Only groups that passed every check are kept, so the Ok list
                                // never holds a rejected shell.
                                stawNets.Add(new Tuple<string, FSharpList<Tuple<string, byte[]>>>(shellId, net));
                            }
                        }
                    }
                }
                _stawLoop = _stawB1;
                _stawB1 = _stawLoop.TailOrNull;
            }
            // A staged group earlier in the list does not hide a later error: any recorded error
            // replaces the whole result.
            FSharpOption<Tuple<int, string, string>> oeMaybe = ownerError.contents;
            if (oeMaybe != null)
            {
                FSharpOption<Tuple<int, string, string>> oe2 = oeMaybe;
                return FSharpResult<FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>, Tuple<int, string, string>>.NewError(oe2.Value);
            }
            // The List keeps insertion order, so the Ok result follows the shell order of the
            // walk.
            return FSharpResult<FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>, Tuple<int, string, string>>.NewOk(SeqModule.ToList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>(stawNets));
        }

        /// <summary>
        /// Mutates smClone in place, writing each optional env string as an xs:string property
        /// unless a property with that name is already present.
        /// </summary>
        internal static void UpsertOptionalArtifactProperties(AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env, JsonObject smClone, Unit unitVar)
        {
            FSharpOption<string> a = env.SourceDs2Opt;
            FSharpOption<string> v;
            string v2;
            if (a != null)
            {
                v = a;
                // The value is written only when the name is absent both at top level and nested,
                // so a value already carried by the package wins.
                if (tryReadTopLevelProperty(smClone, "CanonicalDslSource") == null && tryReadNestedProperty(smClone, "CanonicalDslSource") == null)
                {
                    v2 = v.Value;
                    upsertArtifactSourceProperty(smClone, "CanonicalDslSource", "xs:string", v2);
                }
            }
            a = env.UiSessionJsonOpt;
            if (a != null)
            {
                v = a;
                if (tryReadTopLevelProperty(smClone, "UiSessionJson") == null && tryReadNestedProperty(smClone, "UiSessionJson") == null)
                {
                    v2 = v.Value;
                    upsertArtifactSourceProperty(smClone, "UiSessionJson", "xs:string", v2);
                }
            }
            a = env.TwinBindingJsonOpt;
            if (a != null)
            {
                v = a;
                // Unlike the two names above, TwinBindingJson is checked only in nested form, so a
                // top-level property of that name does not stop the write.
                if (tryReadNestedProperty(smClone, "TwinBindingJson") == null)
                {
                    v2 = v.Value;
                    upsertArtifactSourceProperty(smClone, "TwinBindingJson", "xs:string", v2);
                }
            }
        }

        /// <summary>
        /// Checks an import before it is written: first call-target shell references against
        /// everything the repository and package know, then system-name uniqueness; Ok(unit) means
        /// both passed.
        /// </summary>
        internal static FSharpResult<Unit, Tuple<int, string, string>> ValidateRepositoryImport(AasRepoEngine.IAasPart2Backend backend, AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env, bool allowOverwrite, FSharpList<JsonObject> preparedSubmodels, FSharpList<Tuple<JsonObject, FSharpOption<string>>> repoSmRows, FSharpList<Tuple<JsonObject, FSharpOption<string>>> repoShRows, Unit unitVar)
        {
            FSharpList<JsonObject> existingShells = ListModule.Map<Tuple<JsonObject, FSharpOption<string>>, JsonObject>(
                AasRepoEngine.FirstItemSelector2.Instance, repoShRows);
            // Map of the repository's submodels, used with the existing shells to build the system
            // shell ids known per reference.
            FSharpMap<string, JsonObject> repoSubmodelMap = submodelMap(repoSmRows);
            FSharpMap<string, FSharpSet<string>> allKnownSystemRefMap = buildKnownRepoSystemShellIds(existingShells, repoSubmodelMap);
            // Builds a throwaway environment JSON shaped like a package so the call-target check
            // can read shells and submodels from one object.
            JsonObject callTargetCheckEnv = new JsonObject();
            JsonArray cteShArr = new JsonArray();
            FSharpList<JsonObject> _ctteL1 = env.Shells;
            FSharpList<JsonObject> _ctteL2 = _ctteL1.TailOrNull;
            while (_ctteL2 != null) {
                JsonObject _ctteH = _ctteL1.HeadOrDefault;
                // DeepClone is needed because a JsonNode that already has a parent cannot be added
                // to another JsonArray; it also keeps the check from touching the caller's
                // objects.
                cteShArr.Add(_ctteH.DeepClone());
                _ctteL1 = _ctteL2;
                _ctteL2 = _ctteL1.TailOrNull;
            }
            JsonArray cteSmArr = new JsonArray();
            _ctteL1 = preparedSubmodels;
            _ctteL2 = _ctteL1.TailOrNull;
            while (_ctteL2 != null) {
                JsonObject _ctteH = _ctteL1.HeadOrDefault;
                cteSmArr.Add(_ctteH.DeepClone());
                _ctteL1 = _ctteL2;
                _ctteL2 = _ctteL1.TailOrNull;
            }
            callTargetCheckEnv["assetAdministrationShells"] = cteShArr;
            callTargetCheckEnv["submodels"] = cteSmArr;
            // The check sees the prepared submodels, not env.Submodels, so it validates what will
            // actually be stored.
            FSharpResult<Unit, Tuple<string, string>> callRefCheck = AasxPackageEngine.verifyCallTargetShellRefsInJson(allKnownSystemRefMap, callTargetCheckEnv);
            if (callRefCheck.Tag != 0) {
                Tuple<string, string> e = callRefCheck.ErrorValue;
                string msg = e.Item2;
                string st = e.Item1;
                // A failed reference check becomes a 409, keeping the engine's code and message
                // strings.
                return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(409, st, msg));
            }
            FSharpList<string> preparedIds = ListModule.Choose<JsonObject, string>(AasRepoEngine.NonBlankIdSelector.Instance, preparedSubmodels);
            FSharpSet<string> preparedIdSet = new FSharpSet<string>(preparedIds);
            // These ids come from the package's shells, not the repository's, despite the variable
            // name.
            FSharpList<string> existingIds = ListModule.Choose<JsonObject, string>(AasRepoEngine.NonBlankShellIdSelector.Instance, env.Shells);
            FSharpSet<string> existingIdSet = new FSharpSet<string>(existingIds);
            // With allowOverwrite, ids that OwnedIdAccumulator adds from repository shells, seeded
            // with the package's shell ids, may be excluded from uniqueness checks; without it the
            // set is empty, so every existing name counts.
            FSharpSet<string> existingUris = allowOverwrite ? ListModule.Fold<JsonObject, FSharpSet<string>>(new AasRepoEngine.OwnedIdAccumulator(existingIdSet), existingIdSet, existingShells) : SetModule.Empty<string>();
            return checkRepositorySystemNameUniqueness(backend, preparedSubmodels, preparedIdSet, existingUris);
        }

        /// <summary>
        /// Precondition: matchValue must be Ok, because ResultValue is read without checking the
        /// tag. The response object is mutated and returned.
        /// </summary>
        internal static FSharpResult<JsonObject, Tuple<int, string, string>> StampImportMetadata(string resolvedMode, AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env, FSharpResult<JsonObject, Tuple<int, string, string>> matchValue, Unit unitVar)
        {
            JsonObject response = matchValue.ResultValue;
            // A value already present and non-empty in the response is kept; the env value only
            // fills gaps.
            if (string.IsNullOrEmpty(jStr(response, "source")) && env.SourceDs2Opt != null) { response["source"] = env.SourceDs2Opt.Value; }
            if (string.IsNullOrEmpty(jStr(response, "uiSessionJson")) && env.UiSessionJsonOpt != null) { response["uiSessionJson"] = env.UiSessionJsonOpt.Value; }
            if (string.IsNullOrEmpty(jStr(response, "twinBindingJson")) && env.TwinBindingJsonOpt != null) { response["twinBindingJson"] = env.TwinBindingJsonOpt.Value; }
            // Mode and both counts are always overwritten; the counts are list lengths of the
            // package, e.g. 2 shells and 5 submodels give 2 and 5.
            response["mode"] = resolvedMode;
            response["importedShellCount"] = env.Shells.Length;
            response["importedSubmodelCount"] = env.Submodels.Length;
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(response);
        }

        /// <summary>
        /// Linear, ordinal membership test over an F# list; the empty list returns false. The
        /// second argument does not affect the result.
        /// </summary>
        internal static bool ContainsFirstId<T>(string sid1, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                FSharpList<string> _vm0rest = xs1.TailOrNull;
                string _vm0x = xs1.HeadOrDefault;
                if (string.Equals(sid1, _vm0x)) { return true; }
                xs1 = _vm0rest;
            }
            return false;
        }

        internal static bool ContainsSecondId<T>(string sid2, T s, FSharpList<string> xs2)
        {
            while (xs2.TailOrNull != null)
            {
                FSharpList<string> _vm1rest = xs2.TailOrNull;
                string _vm1x = xs2.HeadOrDefault;
                if (string.Equals(sid2, _vm1x)) { return true; }
                xs2 = _vm1rest;
            }
            return false;
        }

        /// <summary>
        /// Picks one id from refs in this order: the exact id, then the system-form id, then the
        /// first id SuffixMatcher2 accepts. For example, smPref "p" and suffix "s" try
        /// "urn:melronor:aas:sm:p:s", then "urn:melronor:aas:sm:system:p:s".
        /// </summary>
        internal static FSharpOption<JsonObject> ResolveSubmodelForSuffix(AasRepoEngine.IAasPart2Backend backend, FSharpList<string> refs, string smPref, string suffix)
        {
            // With smPref "p" and suffix "s", exact is "urn:melronor:aas:sm:p:s" and systemExact
            // is "urn:melronor:aas:sm:system:p:s".
            string exact = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:%s:%s")), smPref, suffix);
            string systemExact = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:system:%s:%s")), smPref, suffix);
            FSharpOption<string> match;
            FSharpOption<string> match_1;
            if (ContainsFirstId<string>(exact, exact, refs)) {
                match_1 = FSharpOption<string>.Some(exact);
            }
            else {
                if (ContainsSecondId<string>(systemExact, systemExact, refs)) {
                    match_1 = FSharpOption<string>.Some(systemExact);
                }
                else {
                    // Fallback returns the first ref in list order that SuffixMatcher2 accepts, or
                    // None.
                    match_1 = ListModule.TryFind<string>(new AasRepoEngine.SuffixMatcher2(suffix), refs);
                }
            }
            match = match_1;
            if (match != null) {
                FSharpOption<string> suffixMatch = match;
                string matchValue = suffixMatch.Value;
                // Only the chosen id is fetched; if it is missing there, no other candidate is
                // tried.
                FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> dlWrap = backend.TryGetSubmodel(matchValue);
                if (dlWrap.Tag == 0 && dlWrap.ResultValue != null) {
                    return FSharpOption<JsonObject>.Some(dlWrap.ResultValue.Value.Item1);
                }
                // A backend error and a missing submodel both give None, so callers cannot tell
                // them apart.
                return null;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Starting from bytes0, inlines repository submodels linked to the package's shells and
        /// returns the new bytes; secRootObjs and secCustodyShellIds are filled in place as a side
        /// output.
        /// </summary>
        internal static byte[] CollectSecurityBundle(AasRepoEngine.IAasPart2Backend backend, System.Collections.Generic.List<JsonObject> secRootObjs, System.Collections.Generic.List<string> secCustodyShellIds, byte[] bytes0, FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>> matchValue, Unit unitVar)
        {
            AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env = matchValue.ResultValue;
            byte[] wbg = bytes0;
            // The first shell is skipped; Skip 1 is guarded because List.skip throws when asked to
            // skip past the end.
            FSharpList<JsonObject> _ifeL1 = env.Shells.IsEmpty ? env.Shells : ListModule.Skip<JsonObject>(1, env.Shells);
            FSharpList<JsonObject> _ifeL2 = _ifeL1.TailOrNull;
            while (_ifeL2 != null) {
                JsonObject shW = _ifeL1.HeadOrDefault;
                string shWid = jStr(shW, "id");
                if (!string.IsNullOrWhiteSpace(shWid)) {
                    FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shLkp = backend.TryGetShell(shWid);
                    if (shLkp.Tag == 0 && shLkp.ResultValue != null) {
                        JsonObject w2shObj = shLkp.ResultValue.Value.Item1;
                        // Shell id and object are recorded before its submodels are looked at, so
                        // a shell is listed even when none of its submodels are inlined.
                        secCustodyShellIds.Add(shWid);
                        secRootObjs.Add(w2shObj);
                        FSharpList<string> shSmRefs = extractShellSubmodelRefs(w2shObj);
                        FSharpList<string> _ifeL4 = shSmRefs;
                        FSharpList<string> _ifeL5 = _ifeL4.TailOrNull;
                        while (_ifeL5 != null) {
                            string smW = _ifeL4.HeadOrDefault;
                            // Refs that isMelronorOwnedSubmodelId accepts or that start with the
                            // nameplate prefix are not fetched.
                            if (!(isMelronorOwnedSubmodelId(smW) || smW.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal))) {
                                FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> smLkp = backend.TryGetSubmodel(smW);
                                if (smLkp.Tag == 0 && smLkp.ResultValue != null) {
                                    JsonObject smObj = smLkp.ResultValue.Value.Item1;
                                    // A second owned check on the fetched JSON catches submodels
                                    // whose id alone did not show it.
                                    if (!isMelronorOwnedSubmodelJson(smObj)) {
                                        secRootObjs.Add(smObj);
                                        // Inlined with an empty file list, so no attachments are
                                        // added along with the submodel.
                                        FSharpResult<byte[], Tuple<string, string>> inlRes = AasxPackageEngine.addSubmodelToSystemInAasx(wbg, shWid, smObj, ListModule.Empty<Tuple<string, byte[]>>());
                                        // If inlining fails, wbg keeps its previous bytes and the
                                        // walk goes on, though smObj has already been added to
                                        // secRootObjs.
                                        if (inlRes.Tag == 0) { wbg = inlRes.ResultValue; }
                                    }
                                }
                            }
                            _ifeL4 = _ifeL5;
                            _ifeL5 = _ifeL4.TailOrNull;
                        }
                    }
                }
                _ifeL1 = _ifeL2;
                _ifeL2 = _ifeL1.TailOrNull;
            }
            // Returns bytes0 unchanged when no shell after the first yields an inlined submodel.
            return wbg;
        }
    }
}
