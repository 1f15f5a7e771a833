/*
 * Saves one asset shell and the submodels built from a raw source text into an IAasPart2Backend,
 * then returns a JSON save report. The shell id and any earlier stored source are recovered first,
 * so the existing shell's submodels can be matched, rebuilt from the source, merged with what is
 * stored, and checked for name clashes. Writes go in this order: the sequence submodel (new shells
 * only), the other submodels, the shell, then attachments, child shells and stale-model deletion.
 * A failure after the first write passes the submodel ids written so far to
 * RollbackUpsertedSubmodels. The static staleForeignDocsByShell map, keyed by shell id, carries
 * stale foreign-document tracking from one save to the next.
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
    /// Returns Ok with the report object, or Error with the backend's (int, string, string) error
    /// tuple. A null existingPairOpt (F# None) means the shell is created; otherwise it holds the
    /// stored shell and its etag.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> SaveShellToRepository(string rawSource, string resolvedMode, IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> builtinOpt, FSharpOption<string> requestedShellIdOpt, FSharpOption<string> requestedNameOpt, FSharpOption<string> uiOpt, FSharpOption<string> twinOpt, int scanPeriodMs, FSharpOption<Tuple<JsonObject, FSharpOption<string>>> existingPairOpt, FSharpMap<string, JsonObject> currentModels, Unit unitVar)
    {
      bool isNewShell;
      string shellId;
      FSharpOption<JsonObject> existingShellOpt;
      // New shell: it uses the requested id if one is given, otherwise a fresh URN ending in a
      // 32-hex-digit GUID ("N" format has no hyphens).
      if (existingPairOpt == null)
      {
        isNewShell = true;
        if (requestedShellIdOpt != null)
        {
          shellId = requestedShellIdOpt.Value;
        }
        else
        {
          shellId = "urn:melronor:aas:shell:studio-repo:" + Guid.NewGuid().ToString("N");
        }
        existingShellOpt = null;
      }
      else
      {
        JsonObject existingShell = existingPairOpt.Value.Item1;
        isNewShell = false;
        // An existing shell always keeps its stored id, so requestedShellIdOpt is ignored on
        // update.
        shellId = jStr(existingShell, "id");
        existingShellOpt = FSharpOption<JsonObject>.Some(existingShell);
      }

      FSharpList<string> initialRefs;
      if (existingShellOpt != null)
      {
        initialRefs = extractShellSubmodelRefs(existingShellOpt.Value);
      }
      else
      {
        initialRefs = FSharpList<string>.Empty;
      }
      // Partition puts refs that match the predicate first (ownedRefs) and all other refs second
      // (nonDs2Refs); the second list is kept unchanged on the saved shell.
      Tuple<FSharpList<string>, FSharpList<string>> partitionedRefs = ListModule.Partition<string>(OwnedSubmodelIdPredicate.Instance, initialRefs);
      FSharpList<string> ownedRefs = partitionedRefs.Item1;
      FSharpList<string> nonDs2Refs = partitionedRefs.Item2;
      // All owned ids hang off the stable prefix; for a prefix "p" the submodel prefix is
      // "urn:melronor:aas:sm:p:" and the mapping target is "urn:melronor:aas:aid:p".
      string stablePrefix = deriveStablePrefixForShell(shellId, initialRefs);
      string smPrefix = "urn:melronor:aas:sm:" + stablePrefix + ":";
      string aimcSmIdTarget = "urn:melronor:aas:aid:" + stablePrefix;
      // Each lookup returns None when no owned model of that kind exists; the results later feed
      // ShellMerger, the stored-source search and the file-hash comparison.
      FSharpOption<JsonObject> existingSequenceOpt = FindExistingModel(currentModels, ownedRefs, stablePrefix, "SequenceControlData");
      FSharpOption<JsonObject> existingAimcOpt = FindExistingModel(currentModels, ownedRefs, stablePrefix, "AssetInterfacesMappingConfiguration");
      FSharpOption<JsonObject> existingHandoverOpt = FindExistingModel(currentModels, ownedRefs, stablePrefix, "HandoverDocumentation");
      FSharpOption<JsonObject> existingOpcUaIoOpt = FindExistingModel(currentModels, ownedRefs, stablePrefix, "OpcUaAndIoBinding");
      FSharpOption<JsonObject> existingSpatial3DKinematicsOpt = FindExistingModel(currentModels, ownedRefs, stablePrefix, "Spatial3DAndKinematics");

      FSharpOption<string> existingDs2Opt;
      // The earlier source is used only for change detection. It is searched in this order: a
      // CanonicalDslSource property on the sequence model, then a source attachment of that model,
      // then the handover document attachment, then reconstruction.
      if (isNewShell)
      {
        existingDs2Opt = null;
      }
      else
      {
        FSharpOption<string> embeddedRawOpt;
        if (existingSequenceOpt == null)
        {
          embeddedRawOpt = null;
        }
        else
        {
          JsonObject seqObj = existingSequenceOpt.Value;
          FSharpOption<string> canonicalOpt = tryReadTopLevelProperty(seqObj, "CanonicalDslSource");
          // The top-level property wins, and the nested lookup runs only when it is absent.
          if (canonicalOpt == null)
          {
            canonicalOpt = tryReadNestedProperty(seqObj, "CanonicalDslSource");
          }
          if (canonicalOpt != null)
          {
            embeddedRawOpt = canonicalOpt;
          }
          else
          {
            string seqId = jStr(seqObj, "id");
            // TryPick tries the candidate artifact paths in order and stops at the first one whose
            // read returns bytes.
            FSharpOption<byte[]> artifactBytesOpt = ListModule.TryPick<string, byte[]>(new AttachmentReader(backend, seqId), candidateSourceArtifactPaths(seqObj, "ModelDs2", "model.ds2", "DigitalFile_ModelDs2"));
            if (artifactBytesOpt != null)
            {
              embeddedRawOpt = FSharpOption<string>.Some(utf8NoBom.GetString(artifactBytesOpt.Value));
            }
            else
            {
              embeddedRawOpt = null;
            }
          }
        }

        FSharpOption<string> rawOpt;
        if (embeddedRawOpt != null)
        {
          rawOpt = embeddedRawOpt;
        }
        else if (existingHandoverOpt == null)
        {
          rawOpt = null;
        }
        else
        {
          JsonObject handoverObj = existingHandoverOpt.Value;
          // The handover fallback reads one fixed attachment path and decodes it as UTF-8, like
          // the sequence artifact.
          FSharpOption<byte[]> handoverBytesOpt = backend.TryReadAttachment(jStr(handoverObj, "id"), "Documents.Document_DS2_SourceAndTwin.DigitalFile_ModelDs2");
          if (handoverBytesOpt != null)
          {
            rawOpt = FSharpOption<string>.Some(utf8NoBom.GetString(handoverBytesOpt.Value));
          }
          else
          {
            rawOpt = null;
          }
        }

        // Whitespace-only text counts as no source. Reconstruction is tried only when both the
        // shell and its sequence model exist.
        if (rawOpt != null && !string.IsNullOrWhiteSpace(rawOpt.Value))
        {
          existingDs2Opt = FSharpOption<string>.Some(rawOpt.Value);
        }
        else if (existingShellOpt != null && existingSequenceOpt != null)
        {
          existingDs2Opt = tryReconstructOrResolveRepoShellDs2(backend, existingShellOpt.Value, currentModels, null);
        }
        else
        {
          existingDs2Opt = null;
        }
      }

      string ds2Sha;
      if (existingDs2Opt != null)
      {
        ds2Sha = computeNormalizedSourceSha(existingDs2Opt.Value);
      }
      else
      {
        // An empty hash means there is no earlier source; the stale-document branch below requires
        // both hashes to be non-empty, so an empty one turns that comparison off.
        ds2Sha = "";
      }

      // Twin identities recorded in the old sequence model are carried into the rebuild;
      // SubmodelIdFilter chooses which of them, checked against currentModels, join the repository
      // id list.
      FSharpMap<string, Tuple<string, string>> preservedTwinMap = extractExistingSystemIdentityMap(existingSequenceOpt);
      FSharpList<string> preservedTwinShellIds = ListModule.Choose<Tuple<string, Tuple<string, string>>, string>(new SubmodelIdFilter(currentModels), MapModule.ToList<string, Tuple<string, string>>(preservedTwinMap));
      FSharpList<string> repositorySubmodelIds;
      // A new shell has no stored submodels of its own. An existing shell collects stored ids
      // accepted by ShellIdFilter for its prefix and mapping target, plus preserved twin ids, with
      // duplicates removed.
      if (isNewShell)
      {
        repositorySubmodelIds = FSharpList<string>.Empty;
      }
      else
      {
        repositorySubmodelIds = ListModule.Distinct<string>(ListModule.Append<string>(ListModule.Choose<Tuple<string, JsonObject>, string>(new ShellIdFilter(smPrefix, aimcSmIdTarget), MapModule.ToList<string, JsonObject>(currentModels)), preservedTwinShellIds));
      }
      // subIdSet holds every id that counts as already stored for this shell; it decides the
      // create-or-update flag of each upsert and lists the candidates for stale deletion.
      FSharpSet<string> subIdSet = new FSharpSet<string>(ListModule.Append<string>(ownedRefs, repositorySubmodelIds));

      // The build returns, in order: nameplate product name, authoring state, shell template,
      // child shells, owned submodels, the sequence submodel, and staged files as 4-tuples ending
      // in their bytes.
      Tuple<string, string, JsonObject, FSharpList<JsonObject>, FSharpList<JsonObject>, JsonObject, FSharpList<Tuple<string, string, string, byte[]>>> ownedBuild = buildMelronorOwnedModelsForRepo(rawSource, requestedNameOpt, shellId, stablePrefix, preservedTwinMap, twinOpt, uiOpt, scanPeriodMs);
      string namePlateProduct = ownedBuild.Item1;
      string authoringState = ownedBuild.Item2;
      JsonObject shellTemplate = ownedBuild.Item3;
      FSharpList<JsonObject> childShells = ownedBuild.Item4;
      FSharpList<JsonObject> melronorModels = ownedBuild.Item5;
      JsonObject seqModel = ownedBuild.Item6;
      FSharpList<Tuple<string, string, string, byte[]>> stagedForeignFiles = ownedBuild.Item7;

      FSharpOption<JsonObject> currentAimcOpt;
      // The mapping config that currently lives in the repository is looked up under the fixed
      // target id, or else under the first owned ref that passes AidUrnPrefixFilter; None when
      // neither is found.
      if (ContainsAssetId<string>(aimcSmIdTarget, aimcSmIdTarget, ownedRefs))
      {
        currentAimcOpt = MapModule.TryFind<string, JsonObject>(aimcSmIdTarget, currentModels);
      }
      else
      {
        FSharpOption<string> aidRefOpt = ListModule.TryFind<string>(AidUrnPrefixFilter.Instance, ownedRefs);
        if (aidRefOpt != null)
        {
          currentAimcOpt = MapModule.TryFind<string, JsonObject>(aidRefOpt.Value, currentModels);
        }
        else
        {
          currentAimcOpt = null;
        }
      }

      // User edits to the stored mapping config are kept only when the new build produces no
      // mapping config of its own.
      bool protectUserCustomizedAimcSmIdReferences = hasUserCustomizedAimcJson(existingAimcOpt) && !ListModule.Exists<JsonObject>(AssetInterfacesMappingConfigFilter.Instance, melronorModels);
      FSharpList<JsonObject> builtinIdentityModels;
      if (protectUserCustomizedAimcSmIdReferences)
      {
        FSharpList<JsonObject> keptAidModels;
        // The current interface description is kept only if the build produced none, so the built
        // one is not stored twice.
        if (currentAimcOpt != null && !ListModule.Exists<JsonObject>(AssetInterfacesDescriptionFilter.Instance, melronorModels))
        {
          keptAidModels = FSharpList<JsonObject>.Cons(currentAimcOpt.Value.DeepClone().AsObject(), FSharpList<JsonObject>.Empty);
        }
        else
        {
          keptAidModels = FSharpList<JsonObject>.Empty;
        }
        FSharpList<JsonObject> keptAimcModels;
        if (existingAimcOpt != null)
        {
          keptAimcModels = FSharpList<JsonObject>.Cons(existingAimcOpt.Value.DeepClone().AsObject(), FSharpList<JsonObject>.Empty);
        }
        else
        {
          keptAimcModels = FSharpList<JsonObject>.Empty;
        }
        // The resulting order is the kept interface description, then the built models, then the
        // kept mapping config. The kept models are deep clones, so they are separate nodes from
        // the objects held in currentModels.
        builtinIdentityModels = ListModule.Append<JsonObject>(keptAidModels, ListModule.Append<JsonObject>(melronorModels, keptAimcModels));
      }
      else
      {
        builtinIdentityModels = melronorModels;
      }

      // These are the ids the new shell will reference before merging. When edits are protected,
      // the ids of the kept models are added, and ShellMerger and the later owned-id filter both
      // see them.
      FSharpSet<string> shellSmRefSet = new FSharpSet<string>(extractShellSubmodelRefs(shellTemplate));
      FSharpSet<string> preInjectionSmIds;
      if (protectUserCustomizedAimcSmIdReferences)
      {
        FSharpSet<string> withKeptAimc;
        if (existingAimcOpt != null)
        {
          withKeptAimc = shellSmRefSet.Add(jStr(existingAimcOpt.Value, "id"));
        }
        else
        {
          withKeptAimc = shellSmRefSet;
        }
        if (currentAimcOpt != null)
        {
          preInjectionSmIds = withKeptAimc.Add(jStr(currentAimcOpt.Value, "id"));
        }
        else
        {
          preInjectionSmIds = withKeptAimc;
        }
      }
      else
      {
        preInjectionSmIds = shellSmRefSet;
      }

      FSharpList<JsonObject> injectedModels = ListModule.Map<JsonObject, JsonObject>(new ShellMerger(currentModels, existingSequenceOpt, existingAimcOpt, existingHandoverOpt, existingOpcUaIoOpt, existingSpatial3DKinematicsOpt, subIdSet, preInjectionSmIds), builtinIdentityModels);
      // Known shell ids are this shell plus the ids IdentityTupleSelector picks from the preserved
      // twin identities.
      FSharpSet<string> knownShellIds = new FSharpSet<string>(FSharpList<string>.Cons(shellId, ListModule.Choose<Tuple<string, Tuple<string, string>>, string>(IdentityTupleSelector.Instance, MapModule.ToList<string, Tuple<string, string>>(preservedTwinMap))));

      FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shellsBefore = backend.ListShells();
      FSharpSet<string> issuedSmIds;
      // Tag 1 is the F# Error case. A failed listing does not stop the save, and only the known
      // ids are used for the uniqueness check.
      if (shellsBefore.Tag == 1)
      {
        issuedSmIds = knownShellIds;
      }
      else
      {
        string repoScopedSmIdPrefix = shellId + ":system:";
        // With a successful listing, ChildIdCollector folds in ids from listed shells, using the
        // prefix shellId + ":system:", e.g. "urn:x" gives "urn:x:system:".
        issuedSmIds = ListModule.Fold<Tuple<JsonObject, FSharpOption<string>>, FSharpSet<string>>(new ChildIdCollector(repoScopedSmIdPrefix), knownShellIds, shellsBefore.ResultValue);
      }

      // The uniqueness check runs before any write, so its error is returned without a rollback.
      FSharpResult<Unit, Tuple<int, string, string>> uniquenessResult = checkRepositorySystemNameUniqueness(backend, injectedModels, subIdSet, issuedSmIds);
      if (uniquenessResult.Tag != 0)
      {
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(uniquenessResult.ErrorValue);
      }

      bool sequencePreExists = ListModule.Exists<string>(new IsNameplateSubmodelById(currentModels), nonDs2Refs);
      // The sequence submodel is created only for a new shell whose other refs contain no model
      // that IsNameplateSubmodelById accepts.
      bool isNewSequenceSubmodel = isNewShell && !sequencePreExists;

      // After the first failure, failureOpt makes the loop skip all remaining models.
      // upsertedSmIds lists only the writes that succeeded, and that list is what the rollback
      // receives.
      FSharpOption<Tuple<int, string, string>> failureOpt = null;
      FSharpList<string> createdSequenceSmIds = FSharpList<string>.Empty;
      List<string> upsertedSmIds = new List<string>();
      if (isNewSequenceSubmodel)
      {
        string seqId = jStr(seqModel, "id");
        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> seqResult = backend.UpsertSubmodel(seqModel, true, null);
        if (seqResult.Tag == 1)
        {
          failureOpt = FSharpOption<Tuple<int, string, string>>.Some(seqResult.ErrorValue);
        }
        else
        {
          createdSequenceSmIds = FSharpList<string>.Cons(seqId, FSharpList<string>.Empty);
          upsertedSmIds.Add(seqId);
        }
      }
      foreach (JsonObject model in injectedModels)
      {
        if (failureOpt == null)
        {
          string modelId = jStr(model, "id");
          // A model whose id is not in subIdSet is sent with the create flag; every other model is
          // sent as an update.
          bool isNewModel = !SetModule.Contains<string>(modelId, subIdSet);
          FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> modelResult = backend.UpsertSubmodel(model, isNewModel, null);
          if (modelResult.Tag == 1)
          {
            failureOpt = FSharpOption<Tuple<int, string, string>>.Some(modelResult.ErrorValue);
          }
          else
          {
            upsertedSmIds.Add(modelId);
          }
        }
      }
      if (failureOpt != null)
      {
        RollbackUpsertedSubmodels(backend, currentModels, upsertedSmIds, null);
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(failureOpt.Value);
      }

      // Final shell refs are the kept owned ids, then the created sequence id, then the other
      // refs, with the first occurrence kept. For example, owned [a,b], sequence [s] and others
      // [b,c] give [a,b,s,c].
      FSharpList<string> melronorSmIds = ListModule.Filter<string>(new ForeignSubmodelFilter(preInjectionSmIds), ListModule.Map<JsonObject, string>(JsonIdSelector2.Instance, injectedModels));
      FSharpList<string> foreignSmIds = ListModule.Distinct<string>(ListModule.Append<string>(createdSequenceSmIds, nonDs2Refs));
      FSharpList<string> shellSmRefsFinal = ListModule.Distinct<string>(ListModule.Append<string>(melronorSmIds, ListModule.Append<string>(createdSequenceSmIds, nonDs2Refs)));

      JsonObject shellObj;
      if (existingShellOpt == null)
      {
        // A new shell starts from a clone of the template. An existing shell is cloned so the
        // caller's object stays unchanged; its display name is replaced when the id has the
        // built-in shell prefix or when it has no display name.
        shellObj = shellTemplate.DeepClone().AsObject();
      }
      else
      {
        shellObj = existingShellOpt.Value.DeepClone().AsObject();
        if (shellId.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal) || extractDisplayName(shellObj) == null)
        {
          shellObj["displayName"] = buildLangArray(namePlateProduct);
        }
      }
      JsonArray submodelRefs = new JsonArray();
      foreach (string smId in shellSmRefsFinal)
      {
        submodelRefs.Add(buildSubmodelRefJson(smId));
      }
      // The submodel list is replaced as a whole, so refs left out of shellSmRefsFinal are dropped
      // from the shell.
      shellObj["submodels"] = submodelRefs;

      // The stored etag goes only with an update; a new shell is sent without one.
      FSharpOption<string> shellEtagOpt = existingPairOpt != null ? existingPairOpt.Value.Item2 : null;
      FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> shellResult = backend.UpsertShell(shellObj, isNewShell, shellEtagOpt);
      if (shellResult.Tag != 0)
      {
        RollbackUpsertedSubmodels(backend, currentModels, upsertedSmIds, null);
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(shellResult.ErrorValue);
      }
      JsonObject savedShell = shellResult.ResultValue.Item1;

      string sequenceSmId;
      // System shells whose prefix lacks "system:" get it added; with prefix "p" the id is
      // "urn:melronor:aas:sm:system:p:SequenceControlData".
      if (shellId.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal) && !stablePrefix.StartsWith("system:", StringComparison.Ordinal))
      {
        sequenceSmId = "urn:melronor:aas:sm:system:" + stablePrefix + ":SequenceControlData";
      }
      else
      {
        sequenceSmId = "urn:melronor:aas:sm:" + stablePrefix + ":SequenceControlData";
      }

      // The old file hashes come from the sequence model, or from the handover model when there is
      // no sequence model; only staged files accepted by DigitalFileShaFilter against those hashes
      // are synced.
      FSharpMap<string, string> oldDigitalFileShas = extractDigitalFileShas(existingSequenceOpt != null ? existingSequenceOpt : existingHandoverOpt);
      FSharpList<Tuple<string, string, string, byte[]>> changedStagedFiles = ListModule.Filter<Tuple<string, string, string, byte[]>>(new DigitalFileShaFilter(oldDigitalFileShas), stagedForeignFiles);

      FSharpResult<Unit, Tuple<int, string, string>> aasxRepairResult;
      // The thumbnail is stored only on the built-in repository, for a new shell whose template
      // has assetInformation.defaultThumbnail. Its result is held and checked together with the
      // attachment sync.
      if (builtinOpt != null && isNewShell && shellTemplate["assetInformation"] != null && shellTemplate["assetInformation"]["defaultThumbnail"] != null)
      {
        TriPlaneAasRepository builtin = builtinOpt.Value;
        aasxRepairResult = builtin.StoreStudioForeignFiles(shellId, FSharpList<Tuple<string, byte[]>>.Cons(new Tuple<string, byte[]>("aasx/ds_aasx_thumbnail_icon.png", DsAasxThumbnail.bytes()), FSharpList<Tuple<string, byte[]>>.Empty));
      }
      else
      {
        aasxRepairResult = FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
      }

      // Every merged model counts as owned here; stale deletion and the local etag both use this
      // set.
      FSharpSet<string> melronorOwnedIdsSet = new FSharpSet<string>(ListModule.Map<JsonObject, string>(SubmodelIdMapper2.Instance, injectedModels));

      FSharpResult<Unit, Tuple<int, string, string>> syncResult = backend.SyncAttachments(sequenceSmId, changedStagedFiles);
      // The attachment sync always runs. Its error takes precedence; when it succeeds, the
      // thumbnail result decides whether cleanup continues.
      FSharpResult<Unit, Tuple<int, string, string>> attachmentsResult = syncResult.Tag == 0 ? aasxRepairResult : syncResult;

      FSharpResult<Unit, Tuple<int, string, string>> cleanupResult;
      if (attachmentsResult.Tag != 0)
      {
        cleanupResult = attachmentsResult;
      }
      else
      {
        // UpsertShellsWithSubmodels fills keptChildShellIds, and the delete fold then uses it to
        // spare those children. The listing must therefore come after the child upsert, and unlike
        // the listing before the writes, a failure here aborts the save.
        HashSet<string> keptChildShellIds = new HashSet<string>(StringComparer.Ordinal);
        FSharpResult<Unit, Tuple<int, string, string>> childShellsResult;
        FSharpResult<Unit, Tuple<int, string, string>> upsertChildrenResult = UpsertShellsWithSubmodels(backend, keptChildShellIds, childShells);
        if (upsertChildrenResult.Tag != 0)
        {
          childShellsResult = upsertChildrenResult;
        }
        else
        {
          FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shellsAfter = backend.ListShells();
          if (shellsAfter.Tag != 0)
          {
            childShellsResult = FSharpResult<Unit, Tuple<int, string, string>>.NewError(shellsAfter.ErrorValue);
          }
          else
          {
            string childShellPrefix = shellId + ":system:";
            childShellsResult = ListModule.Fold<Tuple<JsonObject, FSharpOption<string>>, FSharpResult<Unit, Tuple<int, string, string>>>(new DeleteChildShellsFold(backend, keptChildShellIds, childShellPrefix), FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null), shellsAfter.ResultValue);
          }
        }
        if (childShellsResult.Tag != 0)
        {
          cleanupResult = childShellsResult;
        }
        else
        {
          // The fold carries the first error forward from an Ok start; DeleteStaleSubmodelsFold
          // gets every id in subIdSet along with the owned set.
          cleanupResult = ListModule.Fold<string, FSharpResult<Unit, Tuple<int, string, string>>>(new DeleteStaleSubmodelsFold(backend, melronorOwnedIdsSet), FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null), SetModule.ToList<string>(subIdSet));
        }
      }
      // RollbackUpsertedSubmodels receives only submodel ids; the shell saved above is not among
      // them.
      if (cleanupResult.Tag != 0)
      {
        RollbackUpsertedSubmodels(backend, currentModels, upsertedSmIds, null);
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(cleanupResult.ErrorValue);
      }

      // A null source is treated as empty. The raw hash is "sha256:" plus 64 lowercase hex digits
      // over the UTF-8 bytes without a BOM, and the normalized hash is computed separately.
      byte[] sourceBytes = utf8NoBom.GetBytes(rawSource ?? "");
      string sourceSha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(sourceBytes)).ToLowerInvariant();
      string currentDs2Sha = computeNormalizedSourceSha(rawSource ?? "");

      // Foreign ids contribute only models present in currentModels; ExistingModelLookup chooses
      // them by id.
      FSharpList<JsonObject> allModels = ListModule.Append<JsonObject>(injectedModels, ListModule.Choose<string, JsonObject>(new ExistingModelLookup(currentModels), foreignSmIds));
      FSharpList<Tuple<string, string, FSharpOption<string>>> foreignDocEntries = extractForeignHandoverDocEntries(allModels);
      // There are three cases. With no foreign documents, the shell's entry is removed. When an
      // existing shell's normalized source changed, the entry is rebuilt by
      // StaleForeignDocCollector from the current documents and the earlier entry. Otherwise the
      // tracked entries are pruned, and the key is removed once nothing is left.
      if (foreignDocEntries.IsEmpty)
      {
        staleForeignDocsByShell.TryRemove(shellId, out _);
      }
      else if (!isNewShell && ds2Sha != "" && currentDs2Sha != "" && ds2Sha != currentDs2Sha)
      {
        FSharpMap<string, Tuple<string, string, string>> previousStale;
        if (!staleForeignDocsByShell.TryGetValue(shellId, out previousStale))
        {
          previousStale = MapModule.Empty<string, Tuple<string, string, string>>();
        }
        staleForeignDocsByShell[shellId] = ListModule.Fold<Tuple<string, string, FSharpOption<string>>, FSharpMap<string, Tuple<string, string, string>>>(new StaleForeignDocCollector(ds2Sha, sourceSha256, currentDs2Sha, previousStale), MapModule.Empty<string, Tuple<string, string, string>>(), foreignDocEntries);
      }
      else
      {
        FSharpMap<string, Tuple<string, string, string>> trackedStale;
        if (staleForeignDocsByShell.TryGetValue(shellId, out trackedStale))
        {
          FSharpMap<string, Tuple<string, string, string>> prunedStale = ListModule.Fold<Tuple<string, string, FSharpOption<string>>, FSharpMap<string, Tuple<string, string, string>>>(new StaleForeignDocPruner(sourceSha256, currentDs2Sha, new FSharpRef<FSharpMap<string, Tuple<string, string, string>>>(trackedStale)), MapModule.Empty<string, Tuple<string, string, string>>(), foreignDocEntries);
          if (prunedStale.IsEmpty)
          {
            staleForeignDocsByShell.TryRemove(shellId, out _);
          }
          else
          {
            staleForeignDocsByShell[shellId] = prunedStale;
          }
        }
      }

      // Advisories are listed in this order: mutex advisories from the source and scan period,
      // then unlinked mapping advisories, then stale handover-document advisories.
      FSharpList<Melronor.Ir.CommissioningAdvisory> advisories = ListModule.Append<Melronor.Ir.CommissioningAdvisory>(computeIrMutexAdvisories(rawSource ?? "", scanPeriodMs), ListModule.Append<Melronor.Ir.CommissioningAdvisory>(extractUnlinkedAimcAdvisories(allModels), computeHandoverForeignStaleAdvisories(shellId, currentDs2Sha, sourceSha256, allModels)));
      FSharpOption<string> savedDisplayNameOpt = extractDisplayName(savedShell);
      // The display name stored by the backend takes precedence, and the nameplate product name is
      // used only when the saved shell has none.
      string displayName = savedDisplayNameOpt != null ? savedDisplayNameOpt.Value : namePlateProduct;

      JsonObject response = new JsonObject();
      response["schema"] = JsonValue.Create("melronor-aas-repo-save/1");
      response["status"] = JsonValue.Create("OK");
      response["mode"] = JsonValue.Create(resolvedMode);
      response["shellId"] = JsonValue.Create(shellId);
      response["b64ShellId"] = JsonValue.Create(encodeIdtaBase64Url(shellId));
      response["idShort"] = JsonValue.Create(jStr(savedShell, "idShort"));
      response["displayName"] = JsonValue.Create(displayName);
      // projectName carries the same value as displayName, and the two counts are the lengths of
      // the ref lists computed above.
      response["projectName"] = JsonValue.Create(displayName);
      response["authoringState"] = JsonValue.Create(authoringState);
      response["melronorSubmodelCount"] = JsonValue.Create(melronorSmIds.Length);
      response["foreignSubmodelCount"] = JsonValue.Create(foreignSmIds.Length);
      response["sourceSha256"] = JsonValue.Create(sourceSha256);
      response["preflightAdvisories"] = Melronor.Ir.CommissioningPreflight.toJsonArray(advisories);

      string etag;
      // With the built-in repository, the etag comes from the saved shell and that repository's
      // full submodel listing, keyed by id.
      if (builtinOpt != null)
      {
        TriPlaneAasRepository builtin = builtinOpt.Value;
        etag = studioProjectEtag(FSharpOption<TriPlaneAasRepository>.Some(builtin), false, savedShell, MapModule.OfList<string, JsonObject>(ListModule.Map<Tuple<JsonObject, string>, Tuple<string, JsonObject>>(PairByIdSelector.Instance, builtin.ListSubmodelsIdtaWithEtag(false))));
      }
      else
      {
        FSharpMap<string, JsonObject> modelsWithSequence;
        if (isNewSequenceSubmodel)
        {
          // Without it, the etag is built from a local view: current models, plus the new sequence
          // model, with each merged model added by id on top.
          modelsWithSequence = currentModels.Add(jStr(seqModel, "id"), seqModel);
        }
        else
        {
          modelsWithSequence = currentModels;
        }
        FSharpMap<string, JsonObject> modelsAfterSave = ListModule.Fold<JsonObject, FSharpMap<string, JsonObject>>(AddModelById.Instance, modelsWithSequence, injectedModels);
        // The set difference takes out ids that were stored but are no longer owned; for example
        // subIdSet {a,b,c} minus owned {a,b} removes c.
        etag = studioProjectEtag(null, true, shellObj, SetModule.Fold<string, FSharpMap<string, JsonObject>>(ModelMapRemover.Instance, modelsAfterSave, subIdSet - melronorOwnedIdsSet));
      }
      response["etag"] = JsonValue.Create(etag);

      if (aasxRepairResult.Tag != 0)
      {
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(aasxRepairResult.ErrorValue);
      }
      return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(response);
    }
  }
}
