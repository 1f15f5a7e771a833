/*
 * Builds JSON views of the asset administration shell repository held in aasRepo, together with
 * id-based lookups and AASX export. List methods wrap repository results in an object with an
 * empty paging_metadata object and a result array. When the repository lists shells or submodels
 * as empty, they fall back to the shell and submodels in lastAasReg. Single-item lookups first
 * pass the raw id through decodeIdtaIdentifier and then query aasRepo. The shell-by-id lookup also
 * merges globalAssetId and submodelRefs from the domain shell into the returned body.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
    public partial class HostState
    {
        /// <summary>
        /// Public pass-through to the module-level decoder, so callers outside the class use the
        /// same id decoding as the lookups below.
        /// </summary>
        public string DecodeIdtaIdentifier(string rawId) => decodeIdtaIdentifier(rawId);

        /// <summary>
        /// Strict variant: the FSharpResult carries either the decoded id or an error string
        /// instead of a fallback value.
        /// </summary>
        public FSharpResult<string, string> TryDecodeIdtaIdentifierStrict(string rawId) => tryDecodeIdtaIdentifierStrict(rawId);

        /// <summary>
        /// Returns None (null in C#) when the decoder yields no value, and Some with the decoded
        /// text otherwise.
        /// </summary>
        public FSharpOption<string> TryDecodeBase64UrlUtf8(string rawId) => tryDecodeBase64UrlUtf8(rawId);

        /// <summary>
        /// The profile list is fixed and does not depend on repository state. It always contains
        /// the same five entries: two shell-repository, two submodel-repository and one
        /// concept-description-repository profile.
        /// </summary>
        public JsonObject GetPart2ServiceDescriptionJson()
        {
            var jsonObject = new JsonObject();
            var jsonArray = new JsonArray();
            jsonArray.Add(JsonValue.Create("https://admin-shell.io/aas/API/3/0/AssetAdministrationShellRepositoryServiceSpecification/SSP-001"));
            jsonArray.Add(JsonValue.Create("https://admin-shell.io/aas/API/3/0/AssetAdministrationShellRepositoryServiceSpecification/SSP-002"));
            jsonArray.Add(JsonValue.Create("https://admin-shell.io/aas/API/3/0/SubmodelRepositoryServiceSpecification/SSP-001"));
            jsonArray.Add(JsonValue.Create("https://admin-shell.io/aas/API/3/0/SubmodelRepositoryServiceSpecification/SSP-002"));
            jsonArray.Add(JsonValue.Create("https://admin-shell.io/aas/API/3/0/ConceptDescriptionRepositoryServiceSpecification/SSP-001"));
            jsonObject["profiles"] = jsonArray;
            return jsonObject;
        }

        public JsonObject GetPart2ShellsJson()
        {
            var jsonObject = new JsonObject();
            
            jsonObject["paging_metadata"] = new JsonObject();
            
            var jsonArray = new JsonArray();
            
            // Each element pairs the stored JSON body (Item1) with its ETag. Only the body is
            // emitted here.
            var shellsWithEtag = aasRepo.ListShellsIdtaWithEtag();
            
            // An F# list's TailOrNull is null only for the empty list, so this test means "no
            // stored shells".
            if (shellsWithEtag.TailOrNull == null) {
                // No persisted shells yet; return the just-registered one in IDTA-wire form.
                jsonArray.Add(AasType2Model.shellToIdtaJson(lastAasReg.Shell));
            } else {
                foreach (var item in shellsWithEtag) {
                    jsonArray.Add(item.Item1);
                }
            }
            
            jsonObject["result"] = jsonArray;
            
            return jsonObject;
        }

        public JsonObject GetPart2SubmodelsJson()
        {
            var jsonObject = new JsonObject();
            
            jsonObject["paging_metadata"] = new JsonObject();
            
            var jsonArray = new JsonArray();
            
            // The true argument is passed straight through to the repository. The same flag is
            // used for the single-submodel lookup further down.
            var submodelsWithEtag = aasRepo.ListSubmodelsIdtaWithEtag(true);
            
            // Same empty-list test as for shells. Here every submodel of the last registration is
            // converted, so an empty Submodels list yields an empty result.
            if (submodelsWithEtag.TailOrNull == null) {
                // No persisted submodels yet; return the just-registered ones in IDTA-wire form.
                foreach (var submodel in lastAasReg.Submodels)
                {
                    jsonArray.Add(AasType2Model.submodelToIdtaJson(submodel));
                }
            } else {
                foreach (var item in submodelsWithEtag) {
                    jsonArray.Add(item.Item1);
                }
            }
            
            jsonObject["result"] = jsonArray;
            
            return jsonObject;
        }

        public JsonObject GetPart2ConceptDescriptionsJson()
        {
            var jsonObject = new JsonObject();
            
            jsonObject["paging_metadata"] = new JsonObject();
            
            // Unlike shells and submodels, concept descriptions have no fallback, so an empty
            // repository yields an empty result array.
            var items = aasRepo.ListConceptDescriptionsIdtaJson();
            var itemsForEach = items.TailOrNull;
            var jsonArray = new JsonArray();
            // Walks the F# list cell by cell. The loop stops at the empty list, whose TailOrNull
            // is null, so each element is added exactly once.
            while (itemsForEach != null) {
                var itemJson = items.HeadOrDefault;
                jsonArray.Add(itemJson);
                
                items = itemsForEach;
                itemsForEach = items.TailOrNull;
            }
            
            jsonObject["result"] = jsonArray;
            
            return jsonObject;
        }

        /// <summary>
        /// Returns the same result array as the shell listing, plus a separate "shells" array of
        /// simplified domain objects built from aasRepo.GetShells().
        /// </summary>
        public JsonObject GetShellsJson()
        {
            var jsonObject = new JsonObject();
            
            jsonObject["paging_metadata"] = new JsonObject(); 
            
            var jsonArray = new JsonArray();
            var currentShellsWithEtag = aasRepo.ListShellsIdtaWithEtag();
            // Empty stored list means the loop body never runs and result stays empty until the
            // fallback below.
            var itemsWithEtagForEach = currentShellsWithEtag.TailOrNull;
            while (itemsWithEtagForEach != null) {
                var item = currentShellsWithEtag.HeadOrDefault;
                var itemJson = item.Item1;
                jsonArray.Add(itemJson);

                currentShellsWithEtag = itemsWithEtagForEach;
                itemsWithEtagForEach = currentShellsWithEtag.TailOrNull;
            }
            jsonObject["result"] = jsonArray;
            
            // Separate array for domain shapes (not part of Part2)
            JsonArray arr = new JsonArray();

            var currentShells = aasRepo.GetShells();
            // A non-empty domain list is used as is. Otherwise it becomes a one-element list
            // holding the last registered shell, so "shells" is never empty.
            var shells = currentShells.TailOrNull != null ? currentShells : (currentShells.TailOrNull == null ? FSharpList<AasShellDoc>.Cons(lastAasReg.Shell, FSharpList<AasShellDoc>.Empty) : currentShells);

            // If materialized repo is empty but we have a registration response, synthesize from that.
            if (jsonArray.Count == 0)
            {
                // Fallback happens after the loop, so it only fires when the repository listed no
                // shells at all.
                jsonArray.Add(Melronor.Aas.AasType2Model.shellToIdtaJson(lastAasReg.Shell));
            }
            
            var enumerator = shells;
            var enumeratorForEach = enumerator.TailOrNull;
            while (enumeratorForEach != null) {
                var shell = enumerator.HeadOrDefault;
                var obj = new JsonObject();

                // Each domain shell becomes {id, idShort, globalAssetId, submodelRefs}, with
                // submodelRefs copied element by element from the F# list.
                obj["id"] = JsonValue.Create(shell.Id);
                obj["idShort"] = JsonValue.Create(shell.IdShort);
                obj["globalAssetId"] = JsonValue.Create(shell.GlobalAssetId);
                var refs = new JsonArray();
                var srs = shell.SubmodelRefs;
                var srsForEach = srs.TailOrNull;
                while (srsForEach != null) {
                    var r = srs.HeadOrDefault;
                    refs.Add(JsonValue.Create(r));
                    srs = srsForEach;
                    srsForEach = srs.TailOrNull;
                }
                obj["submodelRefs"] = refs;
                arr.Add(obj);
                
                enumerator = enumeratorForEach;
                enumeratorForEach = enumerator.TailOrNull;
            }
            jsonObject["shells"] = arr;
            return jsonObject;
        }        

        public FSharpOption<Tuple<JsonObject, string>> TryGetPart2ShellWithEtag(string rawId)
        {
            // The raw id is decoded before lookup, so callers can pass the encoded form taken from
            // a URL segment.
            var id = decodeIdtaIdentifier(rawId);
            return aasRepo.TryGetShellIdtaWithEtag(id);
        }

        public FSharpOption<Tuple<JsonObject, string>> TryGetPart2SubmodelWithEtag(string rawId)
        {
            var id = decodeIdtaIdentifier(rawId);
            // The true flag matches the one used by the submodel listing.
            return aasRepo.TryGetSubmodelIdtaWithEtag(id, true);
        }

        public FSharpOption<Tuple<JsonObject, string>> TryGetPart2ConceptDescriptionWithEtag(string rawId)
        {
            var id = decodeIdtaIdentifier(rawId);
            return aasRepo.TryGetConceptDescriptionIdtaWithEtag(id);
        }

        public FSharpOption<JsonObject> TryGetShellByIdJson(string rawId)
        {
            var id = decodeIdtaIdentifier(rawId);
            var itemOption = aasRepo.TryGetShellIdtaWithEtag(id);
            // Return the persisted body directly unless the id has the urn:melronor:aas: form.
            if (itemOption != null) {
                // Ids of the urn:melronor:aas: form skip this early return. They go on to have
                // globalAssetId and submodelRefs filled in from the domain shell, even when a
                // stored body exists.
                if (!id.StartsWith("urn:melronor:aas:", StringComparison.Ordinal)) {
                    return FSharpOption<JsonObject>.Some(itemOption.Value.Item1);
                }
            }
            // Resolve the domain shell by id, then through the repository's shell list.
            var shellOpt = aasRepo.TryGetShell(id);
            // A direct id lookup is tried first. If it misses, the full shell list is scanned with
            // AasShellIdMatcher as the predicate.
            FSharpOption<Melronor.Aas.AasShellDoc> resolved;
            if (shellOpt == null)
                resolved = ListModule.TryFind<AasShellDoc>(new AasShellIdMatcher(id), aasRepo.GetShells());
            else
                resolved = FSharpOption<Melronor.Aas.AasShellDoc>.Some(shellOpt.Value);
            if (resolved != null) {
                var shell = resolved.Value;
                // The stored body is preferred when one exists, so only globalAssetId and
                // submodelRefs are overwritten on it. Without a stored body, a fresh body is
                // generated from the domain shell.
                var json = itemOption != null ? itemOption.Value.Item1 : Melronor.Aas.AasType2Model.shellToIdtaJson(shell);
                json["globalAssetId"] = JsonValue.Create(shell.GlobalAssetId);
                var refs = new JsonArray();
                var current = shell.SubmodelRefs;
                // The loop runs while the current cell is non-empty, so every reference is copied.
                // An empty SubmodelRefs gives an empty array.
                while (current.TailOrNull != null) {
                    refs.Add(JsonValue.Create(current.HeadOrDefault));
                    current = current.TailOrNull;
                }
                json["submodelRefs"] = refs;
                return FSharpOption<JsonObject>.Some(json);
            }
            // Final fallback: the last registered shell, matched by id or by IdShort ignoring case.
            if (string.Equals(lastAasReg.Shell.Id, id) || string.Equals(lastAasReg.Shell.IdShort, id, StringComparison.OrdinalIgnoreCase)) {
                var shell = lastAasReg.Shell;
                var json = itemOption != null ? itemOption.Value.Item1 : Melronor.Aas.AasType2Model.shellToIdtaJson(shell);
                json["globalAssetId"] = JsonValue.Create(shell.GlobalAssetId);
                var refs = new JsonArray();
                var current = shell.SubmodelRefs;
                while (current.TailOrNull != null) {
                    refs.Add(JsonValue.Create(current.HeadOrDefault));
                    current = current.TailOrNull;
                }
                json["submodelRefs"] = refs;
                return FSharpOption<JsonObject>.Some(json);
            }
            // Reached when no domain shell matched. A stored body is still returned unmerged, and
            // otherwise the result is None, which is null in C#.
            if (itemOption != null) {
                return FSharpOption<JsonObject>.Some(itemOption.Value.Item1);
            } else
                return null;
        }

        public FSharpOption<JsonObject> TryGetSubmodelValueOnlyByIdJson(string rawId)
        {
            var id = decodeIdtaIdentifier(rawId);
            // Only the id is decoded here. Building the value-only form is left entirely to the
            // repository.
            return aasRepo.TryGetSubmodelValueOnlyJson(id);
        }

        public FSharpOption<JsonNode> TryGetSubmodelElementByPathJson(string rawId, string rawPath, bool valueOnly)
        {
            var id = decodeIdtaIdentifier(rawId);
            string pathDecoded;
            try
            {
                // The path is percent-decoded, so "a%2Fb" becomes "a/b". A null path is treated as
                // empty.
                pathDecoded = Uri.UnescapeDataString(rawPath ?? "");
            }
            catch (Exception)
            {
                // If unescaping throws, the raw path is passed on unchanged instead of failing the
                // lookup.
                pathDecoded = rawPath ?? "";
            }
            return aasRepo.TryGetSubmodelElementJson(id, pathDecoded, valueOnly);
        }

        public FSharpOption<Tuple<string, byte[]>> TrySerializeType2AasxWithOptions(FSharpList<string> rawAasIds, FSharpList<string> rawSubmodelIds, bool includeConceptDescriptions)
        {
            // Each id list is filtered first and only the surviving entries are decoded. Shell ids
            // and submodel ids use different predicate and decoder instances.
            var aasIds = 
                ListModule.Map<string, string>(new AasIdDecoder(this), 
                ListModule.Filter<string>(AasIdFilterHolder.Instance, rawAasIds));
            var submodelIds = ListModule.Map<string, string>(new IdtaIdentifierDecoderB(this), 
                ListModule.Filter<string>(NonBlankStringPredicateB.Instance, rawSubmodelIds));
            // The result holds a string alongside the AASX bytes, or None when the repository
            // cannot serialize.
            return aasRepo.TrySerializeEnvironmentAasxWithOptions(aasIds, submodelIds, includeConceptDescriptions);
        }

        public FSharpOption<Tuple<string, byte[]>> TrySerializeType2Aasx(FSharpList<string> rawAasIds, FSharpList<string> rawSubmodelIds)
        {
            // Convenience overload: concept descriptions are always included.
            return TrySerializeType2AasxWithOptions(rawAasIds, rawSubmodelIds, true);
        }
    }
}
