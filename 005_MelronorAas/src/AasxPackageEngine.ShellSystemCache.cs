/*
 * Reads Asset Administration Shell JSON nodes, builds SequenceControlData submodel elements, and
 * fills per-system caches owned by the caller while shells and submodels are scanned. System names
 * are pulled out of ids by two regular expressions. Shell data, system uids and per-system
 * references are stored under both the plain name and its makeUrnSegment("System", name) form, so
 * a lookup with either spelling finds them. The shell and uid caches keep the first value stored
 * for a key, so the order in which shells are fed in decides which copy wins. F# lists are walked
 * with TailOrNull/HeadOrDefault, where a null tail marks the empty list.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
      /// <summary>
      /// Yields one string, the "value" of the first entry in the node's "keys" array, or nothing
      /// when "keys" is missing, not an array, empty, or its first entry lacks a value. rNode must
      /// be a JSON object, because AsObject throws otherwise. Later keys are never read.
      /// </summary>
      internal static IEnumerable<string> ReadFirstKeyValues(JsonNode rNode, Unit unitVar)
      {
        JsonObject asObject = rNode.AsObject();
        if (asObject.ContainsKey("keys") && asObject["keys"] != null && asObject["keys"] is JsonArray)
        {
          JsonArray keys = asObject["keys"].AsArray();
          if (keys.Count > 0 && keys[0] != null && keys[0] is JsonObject && keys[0]["value"] != null)
            return SeqModule.Singleton<string>(keys[0]["value"].GetValue<string>());
          return SeqModule.Empty<string>();
        }
        return SeqModule.Empty<string>();
      }
      
      /// <summary>
      /// Linear search of an F# list for sid using object.Equals, which is exact and
      /// case-sensitive. The walk stops when it reaches the empty-list node, whose TailOrNull is
      /// null, so an empty list gives false.
      /// </summary>
      internal static bool ListContainsId<a>(string sid, a e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
      {
        while (xs1.TailOrNull != null)
        {
          global::Microsoft.FSharp.Collections.FSharpList<string> unboxedTailOrNull = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> tailOrNull = unboxedTailOrNull.TailOrNull;
          string headOrDefault = unboxedTailOrNull.HeadOrDefault;
          if (object.Equals(sid, headOrDefault))
            return true;
          xs1 = tailOrNull;
        }
        return false;
      }
      
      /// <summary>
      /// True only when all of these hold: the submodel's id is one of the shell's referenced ids,
      /// its idShort is "SequenceControlData" in any letter case, and it has a submodelElements
      /// array with at least one element accepted by ControlArtifactsPredicate. The checks
      /// short-circuit in that order, so the list search runs first.
      /// </summary>
      internal static bool IsSequenceControlSubmodel(global::Microsoft.FSharp.Collections.FSharpList<string> shellRefIds, global::System.Text.Json.Nodes.JsonNode smNode, global::Microsoft.FSharp.Core.Unit unitVar)
      {
        global::System.Text.Json.Nodes.JsonObject asObject = smNode.AsObject();
        // A missing or null id becomes "", which then only matches if the shell reference list
        // itself holds "".
        string getValue1 = asObject.ContainsKey("id") && asObject["id"] != null ? asObject["id"].GetValue<string>() : "";
        string empty1 = asObject.ContainsKey("idShort") && asObject["idShort"] != null ? asObject["idShort"].GetValue<string>() : "";
        return ListContainsId<string>(getValue1, getValue1, shellRefIds) && empty1.Equals("SequenceControlData", StringComparison.OrdinalIgnoreCase) && asObject.ContainsKey("submodelElements") && asObject["submodelElements"] != null && asObject["submodelElements"] is global::System.Text.Json.Nodes.JsonArray && global::Microsoft.FSharp.Collections.SeqModule.Exists<global::System.Text.Json.Nodes.JsonNode>(ControlArtifactsPredicate.Instance, (IEnumerable<global::System.Text.Json.Nodes.JsonNode>) asObject["submodelElements"].AsArray());
      }

      /// <summary>
      /// Builds the Models3DRef ReferenceElement. Its semanticId is the SequenceControlData prefix
      /// plus the idShort. Its value is a ModelReference passed the Models3D URI as the optional
      /// argument and two keys in order: the Submodel key with the trimmed m3dId, then the
      /// SubmodelElementList key "Model3D".
      /// </summary>
      internal static JsonObject BuildModels3DRefElement(string m3dId)
      {
        JsonObject json = new JsonObject();
        json["modelType"] = (JsonNode) JsonValue.Create("ReferenceElement");
        json["idShort"] = (JsonNode) JsonValue.Create("Models3DRef");
        json["semanticId"] = (JsonNode) AasType2Model.buildExternalSemanticIdJson("https://vallezo.com/smt/SequenceControlData/1/0/" + "Models3DRef");
        json["value"] = (JsonNode) AasType2Model.buildFullRefJson("ModelReference", FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/1/0"), FSharpList<System.Tuple<string, string>>.Cons(Tuple.Create<string, string>("Submodel", m3dId.Trim()), FSharpList<System.Tuple<string, string>>.Cons(Tuple.Create<string, string>("SubmodelElementList", "Model3D"), FSharpList<System.Tuple<string, string>>.Empty)));
        return json;
      }
      
      /// <summary>
      /// Builds an xs:string Property whose semanticId is the shared SequenceControlData prefix
      /// with idShort appended. For example, idShort "Mode" gives the prefix followed by "Mode".
      /// </summary>
      internal static global::System.Text.Json.Nodes.JsonObject BuildStringPropertyElement(string idShort, string valStr)
      {
        return new global::System.Text.Json.Nodes.JsonObject()
        {
          ["modelType"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("Property"),
          ["idShort"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(idShort),
          ["semanticId"] = (global::System.Text.Json.Nodes.JsonNode) global::Melronor.Aas.AasType2Model.buildExternalSemanticIdJson("https://vallezo.com/smt/SequenceControlData/1/0/" + idShort),
          ["valueType"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("xs:string"),
          ["value"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(valStr)
        };
      }
      
      /// <summary>
      /// Same shape as BuildStringPropertyElement except valueType is xs:anyURI. valStr is stored
      /// as given, without any check that it parses as a URI.
      /// </summary>
      internal static global::System.Text.Json.Nodes.JsonObject BuildUriPropertyElement(string idShort, string valStr)
      {
        return new global::System.Text.Json.Nodes.JsonObject()
        {
          ["modelType"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("Property"),
          ["idShort"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(idShort),
          ["semanticId"] = (global::System.Text.Json.Nodes.JsonNode) global::Melronor.Aas.AasType2Model.buildExternalSemanticIdJson("https://vallezo.com/smt/SequenceControlData/1/0/" + idShort),
          ["valueType"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("xs:anyURI"),
          ["value"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(valStr)
        };
      }
      
      /// <summary>
      /// Builds the BoundSystem ReferenceElement. It is a ModelReference with no optional argument
      /// (null is F# None) and a single AssetAdministrationShell key holding the trimmed shellId.
      /// </summary>
      internal static global::System.Text.Json.Nodes.JsonObject BuildBoundSystemReference(string shellId)
      {
        return new global::System.Text.Json.Nodes.JsonObject()
        {
          ["modelType"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("ReferenceElement"),
          ["idShort"] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create("BoundSystem"),
          ["semanticId"] = (global::System.Text.Json.Nodes.JsonNode) global::Melronor.Aas.AasType2Model.buildExternalSemanticIdJson("https://vallezo.com/smt/SequenceControlData/1/0/" + "BoundSystem"),
          ["value"] = (global::System.Text.Json.Nodes.JsonNode) global::Melronor.Aas.AasType2Model.buildFullRefJson("ModelReference", (FSharpOption<string>) null, global::Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("AssetAdministrationShell", shellId.Trim()), global::Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>>.Empty))
        };
      }

      /// <summary>
      /// Precondition: eo["value"] must be a JSON object, or AsObject throws; ReadValueKeyText
      /// checks this before calling. Returns the trimmed first key value, or "" when there is no
      /// usable first key.
      /// </summary>
      internal static string ReadFirstKeyValueText(JsonObject eo, Unit unitVar)
      {
        JsonObject asObject = eo["value"].AsObject();
        if (asObject.ContainsKey("keys") && asObject["keys"] != null && asObject["keys"] is JsonArray)
        {
          JsonArray jsonArray = asObject["keys"].AsArray();
          if (jsonArray.Count > 0 && jsonArray[0] != null && jsonArray[0] is JsonObject && jsonArray[0]["value"] != null)
            return jsonArray[0]["value"].GetValue<string>().Trim();
          return "";
        }
        return "";
      }
      
      internal static string ReadValueKeyText(global::System.Text.Json.Nodes.JsonObject eo)
      {
        // Guarded entry point: any null eo, missing value, or value that is not an object yields
        // "" instead of an exception.
        return eo != null && eo.ContainsKey("value") && eo["value"] != null && eo["value"] is global::System.Text.Json.Nodes.JsonObject ? global::Melronor.Aas.AasxPackageEngine.ReadFirstKeyValueText(eo, (global::Microsoft.FSharp.Core.Unit) null) : "";
      }

      /// <summary>
      /// Same walk as ListContainsId but compares with string.Equals, which is ordinal and
      /// case-sensitive.
      /// </summary>
      internal static bool ListContainsSid<a>(string sid, a e, FSharpList<string> xs1)
      {
        while (xs1.TailOrNull != null)
        {
          var unboxedTailOrNull = xs1;
          var tailOrNull = unboxedTailOrNull.TailOrNull;
          var headOrDefault = unboxedTailOrNull.HeadOrDefault;
          if (string.Equals(sid, headOrDefault))
            return true;
          xs1 = tailOrNull;
        }
        return false;
      }
      
      /// <summary>
      /// Copies the shell's assetInformation object and extensions array into the two caches under
      /// each system key. DeepClone gives detached copies, so the cache can hold them even though
      /// shJson still owns the originals.
      /// </summary>
      internal static void CacheShellSystemData(System.Collections.Generic.Dictionary<string, JsonObject> baseShellAssetInfoBySys, System.Collections.Generic.Dictionary<string, JsonArray> baseShellExtensionsBySys, JsonObject shJson, string sysName, Unit unitVar)
      {
        string str1 = AasType2Model.makeUrnSegment("System", sysName);
        // Distinct collapses the pair to one key if makeUrnSegment returns sysName unchanged.
        FSharpList<string> fsharpList1 = ListModule.Distinct<string>(FSharpList<string>.Cons(sysName, FSharpList<string>.Cons(str1, FSharpList<string>.Empty)));
        for (FSharpList<string> tailOrNull = fsharpList1.TailOrNull; tailOrNull != null; tailOrNull = fsharpList1.TailOrNull)
        {
          string headOrDefault = fsharpList1.HeadOrDefault;
          if (shJson.ContainsKey("assetInformation") && shJson["assetInformation"] != null && shJson["assetInformation"] is JsonObject)
          {
            // First shell seen for a system wins; later shells for the same key are ignored.
            if (!baseShellAssetInfoBySys.ContainsKey(headOrDefault))
              baseShellAssetInfoBySys[headOrDefault] = shJson["assetInformation"].DeepClone().AsObject();
          }
          if (shJson.ContainsKey("extensions") && shJson["extensions"] != null && shJson["extensions"] is JsonArray)
          {
            if (!baseShellExtensionsBySys.ContainsKey(headOrDefault))
              baseShellExtensionsBySys[headOrDefault] = shJson["extensions"].DeepClone().AsArray();
          }
          fsharpList1 = tailOrNull;
        }
      }
      
      /// <summary>
      /// Does nothing for None (null), a blank name, or a null shell; otherwise caches under the
      /// name as held in the option.
      /// </summary>
      internal static void CacheShellForSystem(System.Collections.Generic.Dictionary<string, JsonObject> baseShellAssetInfoBySys, System.Collections.Generic.Dictionary<string, JsonArray> baseShellExtensionsBySys, FSharpOption<string> sysNameOpt, JsonObject shJson)
      {
        if (sysNameOpt != null)
        {
          var some1 = sysNameOpt;
          string unboxedValue = some1.Value;
          if (!string.IsNullOrWhiteSpace(unboxedValue) && shJson != null)
          {
            Melronor.Aas.AasxPackageEngine.CacheShellSystemData(baseShellAssetInfoBySys, baseShellExtensionsBySys, shJson, some1.Value, (Unit) null);
          }
        }
      }
      
      /// <summary>
      /// Records the system uid found in an id under both the plain system name and its URN segment
      /// form. Blank ids and ids without the pattern are ignored.
      /// </summary>
      internal static void RegisterSystemUid(System.Collections.Generic.Dictionary<string, string> baseSysUids, string rawId)
      {
        if (string.IsNullOrWhiteSpace(rawId))
          return;
        // Finds ":system:<name>:sys_" followed by exactly 12 hex digits, then a colon or the end.
        // For example, "urn:x:system:Press1:sys_0123456789ab" gives name "Press1" and uid
        // "sys_0123456789ab".
        var match = Regex.Match(rawId.Trim(), ":system:([^:]+):(sys_[0-9a-fA-F]{12})(?::|$)");
        if (!match.Success)
          return;
        string i1 = match.Groups[1].Value;
        string i2 = match.Groups[2].Value;
        if (string.IsNullOrWhiteSpace(i1))
          return;
        // Each key keeps its first uid. The URN-form key is checked separately, so it can still be
        // filled even when the plain key already existed.
        if (!baseSysUids.ContainsKey(i1))
          baseSysUids[i1] = i2;

        string str = AasType2Model.makeUrnSegment("System", i1);
        if (baseSysUids.ContainsKey(str))
          return;
        baseSysUids[str] = i2;
      }
      
      internal static FSharpList<string> ParseSystemNames(string rawId)
      {
        // "*" stands for "no specific system" whenever the id is blank or does not follow the
        // Melronor URN pattern.
        if (string.IsNullOrWhiteSpace(rawId))
          return FSharpList<string>.Cons("*", FSharpList<string>.Empty);
        // Case-sensitive and anchored at the start. "urn:melronor:aas:sm:system:Press1:Nameplate"
        // and "urn:melronor:aas:sm:Press1:Nameplate" both capture "Press1". Any other prefix, or
        // no colon after the name, falls back to "*".
        Match match = Regex.Match(rawId.Trim(), "^urn:melronor:aas:(?:sm|aid|nameplate):(?:system:)?([^:]+):");
        if (!match.Success || string.IsNullOrWhiteSpace(match.Groups[1].Value))
          return FSharpList<string>.Cons("*", FSharpList<string>.Empty);
        string str = match.Groups[1].Value;
        return ListModule.Distinct<string>(FSharpList<string>.Cons(str, FSharpList<string>.Cons(AasType2Model.makeUrnSegment("System", str), FSharpList<string>.Empty)));
      }

      internal static bool HasQualifiers(global::System.Text.Json.Nodes.JsonObject eo)
      {
        // Despite the name, this is true only when the qualifiers array holds an entry accepted by
        // ProvenanceOriginPredicate; other qualifiers don't count.
        return eo != null && eo.ContainsKey("qualifiers") && eo["qualifiers"] != null && eo["qualifiers"] is global::System.Text.Json.Nodes.JsonArray && global::Microsoft.FSharp.Collections.SeqModule.Exists<global::System.Text.Json.Nodes.JsonNode>(ProvenanceOriginPredicate.Instance, (IEnumerable<global::System.Text.Json.Nodes.JsonNode>) eo["qualifiers"].AsArray());
      }
      
      /// <summary>
      /// Sends a submodel's element array to exactly one cache, chosen by idShort or id. Submodels
      /// without a submodelElements array are skipped.
      /// </summary>
      internal static void ClassifySubmodelElements(Dictionary<string, JsonArray> baseUserAnnsBySys, Dictionary<string, JsonArray> baseAimcMappingsBySys, Dictionary<string, string> baseAidEndpointBySys, JsonObject smo)
      {
        if (smo != null && smo.ContainsKey("submodelElements") && smo["submodelElements"] != null && smo["submodelElements"] is JsonArray)
        {
          string str1;
          if (!smo.ContainsKey("id") || smo["id"] == null)
            str1 = "";
          else
            str1 = smo["id"].GetValue<string>();
          string str2 = str1;
          string str3;
          if (!smo.ContainsKey("idShort") || smo["idShort"] == null)
            str3 = "";
          else
            str3 = smo["idShort"].GetValue<string>();
          string str4 = str3;
          JsonArray jsonArray = smo["submodelElements"].AsArray();
          // The mapping-configuration test runs first, so an id that starts with the aid prefix
          // and ends with ":AssetInterfacesMappingConfiguration" is treated as a mapping
          // configuration, not as an interface description.
          if (str4.Equals("AssetInterfacesMappingConfiguration", StringComparison.OrdinalIgnoreCase) || str2.EndsWith(":AssetInterfacesMappingConfiguration", StringComparison.OrdinalIgnoreCase))
          {
            Melronor.Aas.AasxPackageEngine.CacheAimcMappings(baseAimcMappingsBySys, str2, jsonArray, (Unit) null);
            return;
          }
          if (str4.Equals("AssetInterfacesDescription", StringComparison.OrdinalIgnoreCase) || str2.StartsWith("urn:melronor:aas:aid:", StringComparison.OrdinalIgnoreCase))
          {
            Melronor.Aas.AasxPackageEngine.CacheAidEndpoint(baseAidEndpointBySys, str2, jsonArray, (Unit) null);
            return;
          }
          // Anything not recognised as either interface submodel is treated as user annotations.
          Melronor.Aas.AasxPackageEngine.CacheUserAnnotations(baseUserAnnsBySys, jsonArray, (Unit) null);
        }
      }
      
      /// <summary>
      /// Records an outside submodel reference. With a non-blank system name, it is appended once
      /// to that system's lists under both key forms, and the primary list is left alone. Otherwise
      /// it goes to the primary list.
      /// </summary>
      internal static void RegisterForeignRef(List<string> primaryForeignRefs, HashSet<string> seenPrimaryRefs, Dictionary<string, List<string>> foreignRefsBySys, FSharpOption<string> sysNameOpt, string smRefId, Unit unitVar)
      {
        if (sysNameOpt != null)
        {
          var some1 = sysNameOpt;
          string unboxedValue = some1.Value;
          if (!string.IsNullOrWhiteSpace(unboxedValue))
          {
            string sysName = some1.Value;
            string str1 = AasType2Model.makeUrnSegment("System", sysName);
            FSharpList<string> fsharpList1 = ListModule.Distinct<string>(FSharpList<string>.Cons(sysName, FSharpList<string>.Cons(str1, FSharpList<string>.Empty)));
            for (FSharpList<string> tailOrNull = fsharpList1.TailOrNull; tailOrNull != null; tailOrNull = fsharpList1.TailOrNull)
            {
              string headOrDefault = fsharpList1.HeadOrDefault;
              List<string> item1;
              List<string> some2 = null;
              List<string> stringList;
              // Creates and stores an empty list the first time a key is seen, so later
              // registrations append to the same instance.
              if (foreignRefsBySys.TryGetValue(headOrDefault, out some2))
              {
                stringList = some2;
              }
              else
              {
                List<string> list = new List<string>();
                foreignRefsBySys[headOrDefault] = list;
                stringList = list;
              }
              item1 = stringList;
              // List.Contains keeps each id once per system while preserving insertion order.
              if (!item1.Contains(smRefId))
                item1.Add(smRefId);
              fsharpList1 = tailOrNull;
            }
            return;
          }
        }
        // The HashSet gives constant-time de-duplication while the primary list keeps the order of
        // first appearance.
        if (!seenPrimaryRefs.Add(smRefId))
          return;
        primaryForeignRefs.Add(smRefId);
      }
      
      internal static void RegisterSubmodelRef(List<string> primaryForeignRefs, HashSet<string> seenPrimaryRefs, Dictionary<string, List<string>> foreignRefsBySys, FSharpOption<string> sysNameOpt, bool _isPrimary, string smRefId)
      {
        // Blank ids and ids recognised as Melronor's own submodels are never recorded as outside
        // references.
        if (string.IsNullOrWhiteSpace(smRefId) || Melronor.Aas.AasxPackageEngine.isMelronorSubmodelIdOrSemantic(smRefId, ""))
          return;
        // Whether the reference lands in a system bucket or the primary list is decided by
        // sysNameOpt inside RegisterForeignRef.
        Melronor.Aas.AasxPackageEngine.RegisterForeignRef(primaryForeignRefs, seenPrimaryRefs, foreignRefsBySys, sysNameOpt, smRefId, (global::Microsoft.FSharp.Core.Unit) null);
      }
    }
}
