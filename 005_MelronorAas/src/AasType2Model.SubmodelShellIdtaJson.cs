/*
 * Converts in-memory submodel and shell documents into JSON objects with the key layout of the
 * Asset Administration Shell JSON format, plus helpers for embedded IEC 61360 data specifications
 * and concept idShorts. submodelToIdtaJson trims the semantic id, derives the kind, and picks an
 * administration block through an if-chain. That chain falls through to
 * ApplySubmodelAdministration and then ApplyKnownSubmodelAdministration. It then appends the
 * semantic id, qualifiers and serialized elements. shellToIdtaJson derives assetKind and a
 * normalized asset type from the shell's asset type value and adds an optional thumbnail and
 * submodel references. Every call builds fresh JsonObject instances, and nothing here keeps state
 * between calls.
 */
namespace Melronor.Aas {
  using System;
  using System.Collections.Concurrent;
  using System.IO;
  using System.IO.Compression;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;

  public static partial class AasType2Model {
    /// <summary>
    /// Writes an "administration" block onto smObj by exact, case-sensitive match on sem, returning
    /// at the first hit; one case also writes supplementalSemanticIds. A URI differing only by case
    /// or a trailing slash misses every branch and is handed to ApplyKnownSubmodelAdministration.
    /// </summary>
    internal static void ApplySubmodelAdministration(JsonObject smObj, string sem, Unit unitVar) {
      if (string.Equals(sem, "https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/Submodel", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/AssetInterfacesMappingConfiguration/1/0/"));
        return;
      }
      // Three spellings of the same 3D-model semantic id share one administration block, so a
      // submodel tagged with any of them serializes identically.
      if (string.Equals(sem, "https://admin-shell.io/idta/Models3D/1/0", StringComparison.Ordinal) || string.Equals(sem, "https://admin-shell.io/idta/Models3D/1/0/Submodel", StringComparison.Ordinal) || string.Equals(sem, "https://admin-shell.io/idta/Models3D/1/0/Template", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/ProvisionOf3DModels/1/0"));
        return;
      }
      if (string.Equals(sem, "https://admin-shell.io/idta/cds/dppMetadata/1", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/IDTA-02099-1-0"));
        return;
      }
      if (string.Equals(sem, "https://admin-shell.io/idta/HierarchicalStructures/1/1/Submodel", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "1", FSharpOption<string>.Some("https://admin-shell.io/IDTA-02011-1-1"));
        return;
      }
      if (string.Equals(sem, "https://admin-shell.io/idta/ExecutedProcesses/1/0", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/IDTA-02031-2"));
        return;
      }
      // Both accepted technical-data ids get version 2.0. supplementalSemanticIds lists the second
      // accepted id as a one-element external reference list, so that id appears there even when
      // the first id was matched.
      if (string.Equals(sem, "0173-1#01-AHX837#002", StringComparison.Ordinal) || string.Equals(sem, "https://admin-shell.io/ZVEI/TechnicalData/Submodel/1/2", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("2", "0", FSharpOption<string>.Some("https://admin-shell.io/idta-02003-2-0"));
        smObj["supplementalSemanticIds"] = buildExternalRefListJson(FSharpList<string>.Cons("https://admin-shell.io/ZVEI/TechnicalData/Submodel/1/2", FSharpList<string>.Empty));
        return;
      }
      // Any semantic id not matched above, including the empty string, is handed on here.
      ApplyKnownSubmodelAdministration(smObj, sem, null);
    }

    /// <summary>
    /// Returns a new submodel JSON object; keys are written in a fixed order, and displayName,
    /// semanticId, qualifiers and submodelElements are left out when their source is empty.
    /// </summary>
    public static JsonObject submodelToIdtaJson(AasSubmodelDoc sm) {
      JsonObject smObj;
      smObj = new JsonObject();
      string semRaw;
      string sem;
      // A null semantic id becomes "", so the later StartsWith and Equals calls never see null.
      if (sm.semanticIdValue == null) {
        semRaw = "";
      } else {
        semRaw = sm.semanticIdValue.Trim();
      }
      // The kind is "Template" when either the untrimmed id or the trimmed semantic id equals one
      // of the two template URIs. Any other value gives "Instance"; the variable sem holds this
      // kind, not a semantic id.
      if (string.Equals(sm.idValue, "https://vallezo.com/smt/SequenceControlData/1/0/Template", StringComparison.Ordinal) || string.Equals(sm.idValue, "https://vallezo.com/smt/SequenceControlData/1/0/SystemTemplate", StringComparison.Ordinal) || string.Equals(semRaw, "https://vallezo.com/smt/SequenceControlData/1/0/Template", StringComparison.Ordinal) || string.Equals(semRaw, "https://vallezo.com/smt/SequenceControlData/1/0/SystemTemplate", StringComparison.Ordinal)) {
        sem = "Template";
      } else {
        sem = "Instance";
      }
      smObj["modelType"] = JsonValue.Create("Submodel");
      smObj["id"] = JsonValue.Create(sm.idValue);
      smObj["idShort"] = JsonValue.Create(makeScopedIdShort("Submodel", sm.idShortValue));
      smObj["kind"] = JsonValue.Create(sem);
      FSharpOption<JsonArray> displayNameArr;
      // The F# option comes back as null for None, so displayName is only written when a value
      // exists.
      displayNameArr = buildDisplayNameJson(sm.displayNameValue);
      if (!(displayNameArr == null)) {
        JsonArray da;
        da = displayNameArr.Value;
        smObj["displayName"] = da;
      }
      JsonArray descArr;
      JsonObject descEntry;
      // Description is always a single English entry. A null summary falls back to the idShort,
      // while an empty summary is kept as it is.
      descArr = new JsonArray();
      descEntry = new JsonObject();
      descEntry["language"] = JsonValue.Create("en");
      descEntry["text"] = JsonValue.Create((sm.summaryValue == null ? sm.idShortValue : sm.summaryValue));
      descArr.Add(descEntry);
      smObj["description"] = descArr;
      // The branch order sets precedence. The sequence-control predicate is tested first, then the
      // nameplate 3.0 prefix, then exact matches for interface description 1.1 and 1.0. Anything
      // else goes through the helper chain.
      if (AasxSemantics.isSequenceControlDataSemanticUri(semRaw)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/Template"));
      } else if (semRaw.StartsWith("https://admin-shell.io/idta/nameplate/3/0/", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("3", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/DigitalNameplate/3/0"));
      } else if (string.Equals(semRaw, "https://admin-shell.io/idta/AssetInterfacesDescription/1/1/Submodel", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "1", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/AssetInterfacesDescription/1/1"));
      } else if (string.Equals(semRaw, "https://admin-shell.io/idta/AssetInterfacesDescription/1/0/Submodel", StringComparison.Ordinal)) {
        smObj["administration"] = buildAdministrationJson("1", "0", FSharpOption<string>.Some("https://admin-shell.io/idta/SubmodelTemplate/AssetInterfacesDescription/1/0"));
      } else {
        ApplySubmodelAdministration(smObj, semRaw, null);
      }
      // semanticId is omitted for blank ids, although the administration chain above still ran
      // with the empty string.
      if (!string.IsNullOrWhiteSpace(semRaw)) {
        smObj["semanticId"] = buildExternalSemanticIdJson(semRaw);
      }
      FSharpList<Tuple<string, string, string>> submodelQuals;
      // Each qualifier triple is passed to buildQualifierJson in list order, head to tail, so the
      // JSON order matches the list order.
      submodelQuals = submodelQualifiers(sm);
      if (!submodelQuals.IsEmpty) {
        JsonArray qualsArr;
        FSharpList<Tuple<string, string, string>> qualsRest;
        qualsArr = new JsonArray();
        qualsRest = submodelQuals;
        while (!qualsRest.IsEmpty) {
          Tuple<string, string, string> triple;
          triple = qualsRest.HeadOrDefault;
          string vt;
          string qk;
          qk = triple.Item1;
          vt = triple.Item2;
          qualsArr.Add(buildQualifierJson(qk, vt, triple.Item3));
          qualsRest = qualsRest.TailOrNull;
        }
        smObj["qualifiers"] = qualsArr;
      }
      FSharpList<AasElementNode> sortedElems;
      // Existing structured elements are run through ensureUniqueSiblings. When there are none,
      // flat properties are synced into a structured form, and that result's elements are used
      // instead.
      if (!sm.structuredElementsValue.IsEmpty) {
        sortedElems = ensureUniqueSiblings(sm.structuredElementsValue);
      } else {
        sortedElems = syncFlatPropsIntoStructured(sm).structuredElementsValue;
      }
      if (!sortedElems.IsEmpty) {
        JsonArray elArr;
        FSharpList<AasElementNode> remaining;
        elArr = new JsonArray();
        remaining = sortedElems;
        while (!remaining.IsEmpty) {
          AasElementNode el;
          el = remaining.HeadOrDefault;
          // Each element is serialized with the submodel's semantic id and kind as context; the
          // remaining context arguments are null or false.
          elArr.Add(elementToIdtaJsonWithContext(semRaw, sem, null, null, false, null, el));
          remaining = remaining.TailOrNull;
        }
        smObj["submodelElements"] = elArr;
      }
      return smObj;
    }

    /// <summary>
    /// Returns a new shell JSON object; assetInformation is always present, while displayName and
    /// submodels appear only when there is data for them.
    /// </summary>
    public static JsonObject shellToIdtaJson(AasShellDoc sh) {
      JsonObject shellObj;
      JsonObject assetInfo;
      shellObj = new JsonObject();
      shellObj["modelType"] = JsonValue.Create("AssetAdministrationShell");
      shellObj["id"] = JsonValue.Create(sh.idValue);
      shellObj["idShort"] = JsonValue.Create(makeScopedIdShort("AAS", sh.idShortValue));
      FSharpOption<JsonArray> displayNameArr;
      displayNameArr = buildDisplayNameJson(sh.displayNameValue);
      if (!(displayNameArr == null)) {
        JsonArray da;
        da = displayNameArr.Value;
        shellObj["displayName"] = da;
      }
      assetInfo = new JsonObject();
      string assetKind;
      string normalizedAssetType;
      // The template case wins first: the asset type is "TemplateType" or its URN form, or the id
      // ends with "/TemplateShell". sh.idValue must be non-null here because EndsWith is called on
      // it.
      if (string.Equals(sh.assetTypeValue, "TemplateType", StringComparison.Ordinal) || string.Equals(sh.assetTypeValue, "urn:melronor:aas:asset-type:TemplateType", StringComparison.Ordinal) || sh.idValue.EndsWith("/TemplateShell", StringComparison.Ordinal)) {
        assetKind = "Type";
        normalizedAssetType = "urn:melronor:aas:asset-type:TemplateType";
      } else if (sh.assetTypeValue != null && sh.assetTypeValue.StartsWith("Type:", StringComparison.Ordinal)) {
        string typeNameRaw;
        string typeName;
        typeNameRaw = sh.assetTypeValue.Substring("Type:".Length);
        // A bare "Type:" or "Type:" followed only by spaces leaves a blank name, which maps to the
        // equipment-type URN without normalization.
        if (string.IsNullOrWhiteSpace(typeNameRaw)) {
          typeName = "urn:melronor:aas:asset-type:EquipmentType";
        } else {
          typeName = AasxSemantics.normalizeMelronorAssetType(typeNameRaw);
        }
        assetKind = "Type";
        normalizedAssetType = typeName;
      } else {
        string inferred;
        // A null or blank asset type defaults to "CompositeProjectLine" before normalization, and
        // the shell is then treated as an Instance.
        if (string.IsNullOrWhiteSpace(sh.assetTypeValue)) {
          inferred = "CompositeProjectLine";
        } else {
          inferred = sh.assetTypeValue;
        }
        assetKind = "Instance";
        normalizedAssetType = AasxSemantics.normalizeMelronorAssetType(inferred);
      }
      assetInfo["assetKind"] = JsonValue.Create(assetKind);
      assetInfo["globalAssetId"] = JsonValue.Create(sh.globalAssetIdValue);
      assetInfo["assetType"] = JsonValue.Create(normalizedAssetType);
      // The thumbnail entry only points at a fixed PNG path inside the package; this method does
      // not write the image itself.
      if (DsAasxThumbnail.ownsShell(sh)) {
        JsonObject defThumb;
        defThumb = new JsonObject();
        defThumb["path"] = JsonValue.Create("/aasx/ds_aasx_thumbnail_icon.png");
        defThumb["contentType"] = JsonValue.Create("image/png");
        assetInfo["defaultThumbnail"] = defThumb;
      }
      shellObj["assetInformation"] = assetInfo;
      // Each submodel id becomes a model reference of type "Submodel", in list order; the key is
      // absent when the list is empty.
      if (!sh.submodelRefsValue.IsEmpty) {
        JsonArray refsArr;
        FSharpList<string> refsRemaining;
        refsArr = new JsonArray();
        refsRemaining = sh.submodelRefsValue;
        while (!refsRemaining.IsEmpty) {
          string curRef;
          curRef = refsRemaining.HeadOrDefault;
          refsArr.Add(buildModelRefJson("Submodel", curRef));
          refsRemaining = refsRemaining.TailOrNull;
        }
        shellObj["submodels"] = refsArr;
      }
      return shellObj;
    }

    /// <summary>
    /// Builds a one-element array holding a single IEC 61360 embedded data specification.
    /// preferredName and definition are always written, but each contains only the non-blank texts
    /// among en, de and ko, so either may be an empty array.
    /// </summary>
    internal static JsonArray buildIec61360EmbeddedDataSpecJsonFull(
      string prefEn,
      string prefDe,
      string prefKo,
      string shortName,
      FSharpOption<string> dataTypeOpt,
      FSharpOption<Tuple<string, string>> unitOpt,
      string defEn,
      string defDe,
      string defKo
    ) {
      var dspecArr = new JsonArray();
      var dspecEntry = new JsonObject();
      dspecEntry["dataSpecification"] = buildExternalSemanticIdJson("https://admin-shell.io/DataSpecificationTemplates/DataSpecificationIec61360/3");
      var dspecEmb = new JsonObject();
      dspecEmb["modelType"] = JsonValue.Create("DataSpecificationIec61360");
      var prefNameArr = new JsonArray();
      FSharpList<Tuple<string, string>> labelLangs;
      // The language order is fixed at en, de, ko, and that order carries into the JSON arrays.
      labelLangs = FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", prefEn), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("de", prefDe), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("ko", prefKo), FSharpList<Tuple<string, string>>.Empty)));
      var langRest2 = labelLangs;
      while (!langRest2.IsEmpty) {
        var pair2 = langRest2.HeadOrDefault;
        var tRaw2 = pair2.Item2;
        var lang2 = pair2.Item1;
        if (!string.IsNullOrWhiteSpace(tRaw2)) {
          var entry2 = new JsonObject();
          entry2["language"] = JsonValue.Create(lang2);
          entry2["text"] = JsonValue.Create(tRaw2);
          prefNameArr.Add(entry2);
        }
        langRest2 = langRest2.TailOrNull;
      }
      dspecEmb["preferredName"] = prefNameArr;
      var snArr = new JsonArray();
      var snEntry = new JsonObject();
      snEntry["language"] = JsonValue.Create("en");
      // shortName always has exactly one English entry; a blank input becomes "Concept" before
      // toIecShortName reformats it.
      var sn = string.IsNullOrWhiteSpace(shortName) ? "Concept" : shortName;
      snEntry["text"] = JsonValue.Create(Ds2AasSubmodel1.toIecShortName(sn));
      snArr.Add(snEntry);
      dspecEmb["shortName"] = snArr;
      // A null option means None. Otherwise Item1 is written as the unit text and Item2 as the
      // unitId external reference.
      if (unitOpt != null) {
        var u = unitOpt;
        dspecEmb["unit"] = JsonValue.Create(u.Value.Item1);
        dspecEmb["unitId"] = buildExternalSemanticIdJson(u.Value.Item2);
      }
      // dataType is written only when the option exists and its text is non-blank, so Some("")
      // leaves the key absent.
      if (dataTypeOpt != null) {
        var dt = dataTypeOpt;
        if (!string.IsNullOrWhiteSpace(dt.Value)) {
          dspecEmb["dataType"] = JsonValue.Create(dt.Value);
        }
      }
      var defArr = new JsonArray();
      FSharpList<Tuple<string, string>> defLangs;
      defLangs = FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", defEn), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("de", defDe), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("ko", defKo), FSharpList<Tuple<string, string>>.Empty)));
      var defRest = defLangs;
      while (!defRest.IsEmpty) {
        var defPair = defRest.HeadOrDefault;
        var defText = defPair.Item2;
        var defLang = defPair.Item1;
        if (!string.IsNullOrWhiteSpace(defText)) {
          var defEntry = new JsonObject();
          defEntry["language"] = JsonValue.Create(defLang);
          defEntry["text"] = JsonValue.Create(defText);
          defArr.Add(defEntry);
        }
        defRest = defRest.TailOrNull;
      }
      dspecEmb["definition"] = defArr;
      dspecEntry["dataSpecificationContent"] = dspecEmb;
      dspecArr.Add(dspecEntry);
      return dspecArr;
    }

    /// <summary>
    /// Maps a concept URI to an idShort. Known prefixes give "CD"-scoped names, and an empty
    /// remainder gives a fixed fallback name. For example, "urn:melronor:cd:Speed:2" gives the
    /// scoped form of "Speed".
    /// </summary>
    internal static string ResolveConceptIdShort(string conceptUri, Unit unitVar) {
      // Prefixes are tested in order, and each has its own fallback name when nothing follows the
      // prefix. conceptUri must be non-null.
      if (conceptUri.StartsWith("https://vallezo.com/smt/SequenceControlData/1/0/", StringComparison.Ordinal)) {
        var cdName = conceptUri.Substring("https://vallezo.com/smt/SequenceControlData/1/0/".Length);
        return string.IsNullOrWhiteSpace(cdName) ? "SequenceControlData" : makeScopedIdShort("CD", cdName);
      }
      if (conceptUri.StartsWith("https://vallezo.com/smt/SequenceControlData/2/0/", StringComparison.Ordinal)) {
        var cdName = conceptUri.Substring("https://vallezo.com/smt/SequenceControlData/2/0/".Length);
        return string.IsNullOrWhiteSpace(cdName) ? "SequenceControlData" : makeScopedIdShort("CD", cdName);
      }
      if (conceptUri.StartsWith("https://vallezo.com/aas/aimc/1/0/", StringComparison.Ordinal)) {
        var cdName = conceptUri.Substring("https://vallezo.com/aas/aimc/1/0/".Length);
        return string.IsNullOrWhiteSpace(cdName) ? "AimcExtension" : makeScopedIdShort("CD", cdName);
      }
      if (conceptUri.StartsWith("https://vallezo.com/aas/qualifier/1/0/", StringComparison.Ordinal)) {
        var cdName = conceptUri.Substring("https://vallezo.com/aas/qualifier/1/0/".Length);
        return string.IsNullOrWhiteSpace(cdName) ? "Qualifier" : makeScopedIdShort("CD", cdName);
      }
      // The name is cut at the first colon only when that colon is past index 0.
      // "urn:melronor:cd:" gives "Concept", and "urn:melronor:cd::2" leaves local as ":2", which
      // is scoped unchanged.
      if (conceptUri.StartsWith("urn:melronor:cd:", StringComparison.Ordinal)) {
        var local = conceptUri.Substring("urn:melronor:cd:".Length);
        int colonIdx = local.IndexOf(':');
        string cdName;
        if (colonIdx > 0) {
          cdName = local.Substring(0, colonIdx);
        } else {
          cdName = local;
        }
        return string.IsNullOrWhiteSpace(cdName) ? "Concept" : makeScopedIdShort("CD", cdName);
      }
      // Any URI with none of the known prefixes maps to the generic "Concept".
      return "Concept";
    }
  }
}
