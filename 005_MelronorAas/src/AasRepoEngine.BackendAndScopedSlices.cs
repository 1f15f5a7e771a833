/*
 * Connects the repository engine to a chosen backend and cuts submodels down to scoped slices.
 * createBackend reads the connection config and returns either the builtin backend or an HTTP
 * backend with validated URLs and an optional auth header. CreateSubmodel posts to that HTTP
 * backend and falls back to PutSubmodel when the server answers 409. referencedConceptDescriptions
 * walks concept-description references from a set of root objects through the backend.
 * projectScopedSliceSubmodel and its Prune helpers work on a deep clone and strip elements in
 * place. The clone is taken before pruning, so the caller's object is not changed.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net.Http;
using System.Net;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
  public static partial class AasRepoEngine
  {
    /// <summary>
    /// Sends the payload as a POST to prefix + "/submodels" with the given headers. On success it
    /// returns the submodel as the server stored it, together with the POST ETag. A transport-level
    /// error from sendReqWithHeaders is passed back unchanged.
    /// </summary>
    internal static FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> CreateSubmodel(HttpPart2Backend _this, JsonObject smObj, FSharpOption<string> ifMatchOpt, string prefix, string smId, string payload, FSharpList<Tuple<string, string>> cwHeaders, Unit unitVar0)
    {
      var res = _this.sendReqWithHeaders(HttpMethod.Post, prefix + "/submodels", FSharpOption<string>.Some(payload), null, cwHeaders);
      if (res.IsError) {
        return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(res.ErrorValue);
      }
      else {
        // The send result is a tuple: Item1 is the HTTP status, Item2 is the optional ETag and
        // Item3 is the response body.
        FSharpOption<string> postEtagOpt = res.ResultValue.Item2;
        int st = res.ResultValue.Item1;
        string body = res.ResultValue.Item3;
        // A 409 means the submodel already exists, so the same arguments, including ifMatchOpt, go
        // to PutSubmodel and its result is returned as is.
        if (st == 409) {
          return AasRepoEngine.PutSubmodel(_this, smObj, ifMatchOpt, prefix, smId, payload, cwHeaders, null);
        }
        else if (st == 200 || st == 201 || st == 204) {
          JsonObject effective;
          // When the server sends no usable body, the local object is used as the stored state. It
          // is cloned so the caller's smObj is not shared with the result.
          if (st == 204 || string.IsNullOrWhiteSpace(body)) {
            effective = (JsonObject)smObj.DeepClone();
          }
          else {
            // Parse can return null (for a literal "null" body), and AsObject throws on an array
            // or scalar body. The catch handles both cases, along with malformed JSON, by falling
            // back to the clone.
            try {
              effective = JsonNode.Parse(body, (JsonNodeOptions?)null, default(JsonDocumentOptions)).AsObject();
            }
            catch (Exception) {
              effective = (JsonObject)smObj.DeepClone();
            }
          }

          return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>(effective, postEtagOpt));
        }
        else {
          FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("외부 AAS Repository Submodel 생성 실패 (HTTP %d): %s"));
          // Only the first 240 characters of the body go into the message. For example, a
          // 1000-character error page adds 240 characters.
          string bodyHead = body.Length > 240 ? body.Substring(0, 240) : body;
          // Any status other than 409, 200, 201 or 204 is reported as a 502 with a fixed error
          // code. The original status appears only inside the message text.
          return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(502, "AAS-REPO-E502_POST_SUBMODEL_FAILED", FSharpFunc<int, string>.InvokeFast<string>(format, st, bodyHead)));
        }
      }
    }

    /// <summary>
    /// Escapes each dot-separated segment on its own, so the dots stay as separators. For example,
    /// "a b.c/d" becomes "a%20b.c%2Fd". Empty segments are kept, so "a..b" keeps both dots.
    /// </summary>
    internal static string EscapePathSegments(string rawPath)
    {
      string sep = ".";
      string[] array = rawPath.Split('.', StringSplitOptions.None);
      string[] escaped = new string[array.Length];
      string s = sep;
      for (int i = 0; i <= escaped.Length - 1; i++) {
        escaped[i] = Uri.EscapeDataString(array[i]);
      }

      return string.Join(s, escaped);
    }

    /// <summary>
    /// Walks an F# list and returns true on the first ordinal, case-sensitive match of value. The e
    /// argument is not read.
    /// </summary>
    internal static bool ListContainsString<T>(string value, T e, FSharpList<string> xs1)
    {
      while (true) {
        // An F# list ends at a node with a null tail, so reaching that node means the value was
        // not found. An empty list returns false right away.
        if (xs1.TailOrNull == null) {
          return false;
        }

        FSharpList<string> t = xs1.TailOrNull;
        string x = xs1.HeadOrDefault;
        if (string.Equals(value, x)) {
          return true;
        }

        xs1 = t;
      }
    }

    /// <summary>
    /// Does the same ordinal walk as ListContainsString and returns true on the first element equal
    /// to value.
    /// </summary>
    internal static bool ListHasString<T>(string value, T e, FSharpList<string> xs1)
    {
      while (true) {
        if (xs1.TailOrNull == null) {
          return false;
        }

        FSharpList<string> t = xs1.TailOrNull;
        string x = xs1.HeadOrDefault;
        if (string.Equals(value, x)) {
          return true;
        }

        xs1 = t;
      }
    }

    /// <summary>
    /// Does a breadth-style walk over concept-description ids, starting from the semantic
    /// references of every root. It stops at the first backend error, and that error becomes the
    /// whole result.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static FSharpResult<FSharpList<JsonObject>, Tuple<int, string, string>> referencedConceptDescriptions(AasRepoEngine.IAasPart2Backend backend, FSharpList<JsonObject> roots)
    {
      // A SortedSet makes the fetch order ordinal by id rather than insertion order, so repeated
      // runs call the backend in the same order.
      SortedSet<string> queue = new SortedSet<string>(StringComparer.Ordinal);
      HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
      var byId = new SortedDictionary<string, JsonObject>(StringComparer.Ordinal);
      for (FSharpList<JsonObject> root = roots; root.TailOrNull != null; root = root.TailOrNull) {
        EnqueueSemanticReferences(queue, seen, root.HeadOrDefault);
      }

      FSharpOption<Tuple<int, string, string>> errOpt = null;
      while (!(queue.Count <= 0 || errOpt != null)) {
        string next = queue.Min;
        queue.Remove(next);
        // seen.Add returns false for an id already handled, so each id is fetched at most once
        // even if several objects reference it.
        if (seen.Add(next)) {
          var res = backend.TryGetConceptDescription(next);
          if (res.IsError) {
            errOpt = FSharpOption<Tuple<int, string, string>>.Some(res.ErrorValue);
          }
          else if (res.ResultValue != null) {
            JsonObject cd = res.ResultValue.Value;
            byId[next] = cd;
            EnqueueSemanticReferences(queue, seen, cd);
          }
        }
      }

      if (errOpt != null) {
        Tuple<int, string, string> eo = errOpt.Value;
        return FSharpResult<FSharpList<JsonObject>, Tuple<int, string, string>>.NewError(eo);
      }
      else {
        // The SortedDictionary yields descriptions ordered by id, so the returned list is
        // deterministic.
        SortedDictionary<string, JsonObject>.ValueCollection keys = byId.Values;
        return FSharpResult<FSharpList<JsonObject>, Tuple<int, string, string>>.NewOk(SeqModule.ToList<JsonObject>(keys));
      }
    }

    /// <summary>
    /// Returns the backend, its mode name ("builtin" or "external") and, for external mode, the
    /// validated base URL.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>> createBackend(TriPlaneAasRepository builtinRepo, AasRepoConnectionConfig cfg)
    {
      // A missing mode counts as builtin. Trimming and lowercasing mean " External " is accepted
      // as "external".
      string modeN = (cfg.mode == null ? "builtin" : cfg.mode).Trim().ToLowerInvariant();
      if (string.Equals(modeN, "") || string.Equals(modeN, "builtin") || string.Equals(modeN, "local")) {
        return FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>((AasRepoEngine.IAasPart2Backend)(new AasRepoEngine.BuiltinPart2Backend(builtinRepo)), "builtin", (FSharpOption<string>)null));
      }
      else if (string.Equals(modeN, "external")) {
        // A missing aasRepoUrl becomes "" and is handed to validateExternalEndpointUrl, which
        // decides whether it is rejected.
        string baseRaw = Operators.DefaultArg<string>(cfg.aasRepoUrl, "");
        var res = validateExternalEndpointUrl(baseRaw, cfg.allowPrivateNetwork);
        if (res.IsError) {
          return FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>>.NewError(res.ErrorValue);
        }
        else {
          string baseValidatedStr = res.ResultValue;
          FSharpOption<string> part3UrlSrc = cfg.submodelRepoUrl;
          FSharpResult<string, Tuple<int, string, string>> res3;
          // A blank submodelRepoUrl falls back to the validated base URL, so both endpoints can
          // point at the same server.
          if (part3UrlSrc != null && !string.IsNullOrWhiteSpace(part3UrlSrc.Value)) {
            res3 = validateExternalEndpointUrl(part3UrlSrc.Value, cfg.allowPrivateNetwork);
          }
          else {
            res3 = FSharpResult<string, Tuple<int, string, string>>.NewOk(baseValidatedStr);
          }

          if (res3.IsError) {
            return FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>>.NewError(res3.ErrorValue);
          }
          else {
            string part3Validated = res3.ResultValue;
            FSharpOption<string> headerNameOpt = cfg.authHeaderName;
            FSharpOption<string> headerValueOpt = cfg.authHeaderValue;
            FSharpOption<Tuple<string, string>> auth;
            // When only a value is given, it goes into the Authorization header. A value with no
            // space gets "Bearer " in front: "abc" becomes "Bearer abc", while "Basic xyz" is kept
            // as is.
            if (headerNameOpt == null) {
              if (headerValueOpt != null && !string.IsNullOrWhiteSpace(headerValueOpt.Value)) {
                string toksN = headerValueOpt.Value.Trim();
                string hv = toksN.Contains(' ') ? toksN : ("Bearer " + toksN);
                auth = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("Authorization", hv));
              }
              else {
                auth = null;
              }
            }
            else if (headerValueOpt != null && !string.IsNullOrWhiteSpace(headerNameOpt.Value) && !string.IsNullOrWhiteSpace(headerValueOpt.Value)) {
              auth = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(headerNameOpt.Value.Trim(), headerValueOpt.Value.Trim()));
            }
            else {
              auth = null;
            }

            return FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>((AasRepoEngine.IAasPart2Backend)(new AasRepoEngine.HttpPart2Backend(baseValidatedStr, part3Validated, auth)), "external", FSharpOption<string>.Some(baseValidatedStr)));
          }
        }
      }
      else {
        return FSharpResult<Tuple<AasRepoEngine.IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-REPO-E400_INVALID_MODE", "저장소 모드는 'builtin' 또는 'external'이어야 합니다."));
      }
    }

    /// <summary>
    /// Picks a stable prefix for a shell. It first tries StudioRefPicker over existingRefIds, then
    /// ControlDataUrnFilter, and only then derives a prefix from shellId itself.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static string deriveStablePrefixForShell(string shellId, FSharpList<string> existingRefIds)
    {
      FSharpOption<string> exact = ListModule.TryPick<string, string>(AasRepoEngine.StudioRefPicker.Instance, existingRefIds);
      FSharpOption<string> picked;
      if (exact != null) {
        picked = exact;
      }
      else {
        picked = ListModule.TryPick<string, string>(AasRepoEngine.ControlDataUrnFilter.Instance, existingRefIds);
      }

      FSharpOption<string> ex = picked;
      if (ex != null) {
        return ex.Value;
      }
      else if (shellId.StartsWith("urn:melronor:aas:shell:studio-repo:", StringComparison.Ordinal)) {
        return "studio-repo:" + shellId.Substring("urn:melronor:aas:shell:studio-repo:".Length);
      }
      else if (shellId.StartsWith("urn:melronor:aas:shell:studio-draft:", StringComparison.Ordinal)) {
        return "studio-draft:" + shellId.Substring("urn:melronor:aas:shell:studio-draft:".Length);
      }
      else if (shellId.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal)) {
        return "system:" + shellId.Substring("urn:melronor:aas:shell:system:".Length);
      }
      else {
        // Any other id is reduced to the first 32 characters of sha256HexUtf8(shellId). The same
        // shellId always gives the same "asset:" prefix.
        return "asset:" + AasRepoEngine.sha256HexUtf8(shellId).Substring(0, 32);
      }
    }

    /// <summary>
    /// Builds a map from the entries that IdentifiedObjectSelector picks out of the rows. If two
    /// rows give the same key, Map.ofList keeps the later one.
    /// </summary>
    internal static FSharpMap<string, JsonObject> submodelMap(FSharpList<Tuple<JsonObject, FSharpOption<string>>> rows)
    {
      return MapModule.OfList<string, JsonObject>(ListModule.Choose<Tuple<JsonObject, FSharpOption<string>>, Tuple<string, JsonObject>>(AasRepoEngine.IdentifiedObjectSelector.Instance, rows));
    }

    /// <summary>
    /// Dispatches to the list or collection normalizer by modelType. This happens only when "value"
    /// is a non-null JSON array; otherwise the object is left unchanged.
    /// </summary>
    internal static void normalizeRemoteCompilerFilePaths(JsonObject groupObj)
    {
      if (groupObj != null && groupObj.ContainsKey("value")) {
        JsonNode fsharpPatternInput = groupObj["value"];
        if (fsharpPatternInput != null) {
          object i = groupObj["value"];
          if (i is JsonArray) {
            string mt = AasRepoEngine.jStr(groupObj, "modelType");
            if (string.Equals(mt, "SubmodelElementList")) {
              AasRepoEngine.NormalizeListFilePaths(groupObj, null);
            }
            else {
              AasRepoEngine.NormalizeCollectionFilePaths(groupObj, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Requires cloned["submodelElements"] to be a JSON array, since AsArray throws otherwise.
    /// projectScopedSliceSubmodel checks this before calling.
    /// </summary>
    internal static void PruneSubmodelElements(bool remote, JsonObject cloned, Unit unitVar)
    {
      JsonArray arr1 = cloned["submodelElements"].AsArray();
      // Iterates backwards so that RemoveAt shifts only entries already visited. Null and
      // non-object entries are left in place.
      for (int ib = arr1.Count - 1; ib >= 0; ib--) {
        JsonNode fsharpPatternInput = arr1[ib];
        if (fsharpPatternInput != null) {
          object i = arr1[ib];
          if (i is JsonObject) {
            JsonObject sm = arr1[ib].AsObject();
            string idShort = AasRepoEngine.jStr(sm, "idShort");
            // UserAnnotations is matched case-insensitively and removed completely.
            if (idShort.Equals("UserAnnotations", StringComparison.OrdinalIgnoreCase)) {
              arr1.RemoveAt(ib);
            }
            else {
              if ((idShort.Equals("ControlArtifacts", StringComparison.OrdinalIgnoreCase) || idShort.Equals("Documents", StringComparison.OrdinalIgnoreCase)) && sm.ContainsKey("value")) {
                JsonNode fsharpPatternInput0 = sm["value"];
                if (fsharpPatternInput0 != null) {
                  object i0 = sm["value"];
                  if (i0 is JsonArray) {
                    JsonArray arr2 = sm["value"].AsArray();
                    for (int kb = arr2.Count - 1; kb >= 0; kb--) {
                      JsonNode fsharpPatternInput1 = arr2[kb];
                      if (fsharpPatternInput1 != null) {
                        object i1 = arr2[kb];
                        if (i1 is JsonObject) {
                          JsonObject vobj = arr2[kb].AsObject();
                          // Inside ControlArtifacts or Documents, entries that fail
                          // hasDs2CompilerOwnerQualifier are removed. Kept entries get their file
                          // paths normalized only when remote is true.
                          if (!AasRepoEngine.hasDs2CompilerOwnerQualifier(vobj)) {
                            arr2.RemoveAt(kb);
                          }
                          else if (remote) {
                            AasRepoEngine.normalizeRemoteCompilerFilePaths(vobj);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Keeps only the element whose idShort is exactly "Documents". The match is ordinal and
    /// case-sensitive, unlike PruneSubmodelElements. Every other object element is removed.
    /// </summary>
    internal static void PruneHandoverDocuments(bool remote, JsonObject cloned, Unit unitVar)
    {
      JsonArray arr1 = cloned["submodelElements"].AsArray();
      for (int ib = arr1.Count - 1; ib >= 0; ib--) {
        JsonNode fsharpPatternInput = arr1[ib];
        if (fsharpPatternInput != null) {
          object i = arr1[ib];
          if (i is JsonObject) {
            JsonObject sm = arr1[ib].AsObject();
            if (!string.Equals(AasRepoEngine.jStr(sm, "idShort"), "Documents")) {
              arr1.RemoveAt(ib);
            }
            else {
              if (sm.ContainsKey("value")) {
                JsonNode fsharpPatternInput0 = sm["value"];
                if (fsharpPatternInput0 != null) {
                  object i0 = sm["value"];
                  if (i0 is JsonArray) {
                    JsonArray arr2 = sm["value"].AsArray();
                    for (int kb = arr2.Count - 1; kb >= 0; kb--) {
                      JsonNode fsharpPatternInput1 = arr2[kb];
                      if (fsharpPatternInput1 != null) {
                        object i1 = arr2[kb];
                        if (i1 is JsonObject) {
                          JsonObject vobj = arr2[kb].AsObject();
                          // Applies the same qualifier filter and remote path normalization to the
                          // Documents entries as PruneSubmodelElements does.
                          if (!AasRepoEngine.hasDs2CompilerOwnerQualifier(vobj)) {
                            arr2.RemoveAt(kb);
                          }
                          else if (remote) {
                            AasRepoEngine.normalizeRemoteCompilerFilePaths(vobj);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns a pruned deep copy of smObj. A sequence-control submodel gets the sequence pruning,
    /// a HandoverDocumentation submodel gets document pruning, and anything else comes back as an
    /// untouched clone.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    internal static JsonObject projectScopedSliceSubmodel(bool remote, JsonObject smObj)
    {
      JsonObject cloned = (JsonObject)smObj.DeepClone();
      string idTrim = AasRepoEngine.jStr(cloned, "idShort");
      // The sequence-control check runs first, so a submodel that matches it is never handled as
      // HandoverDocumentation, whatever its idShort.
      if (AasRepoEngine.isSequenceControlSubmodelJson(cloned)) {
        if (cloned.ContainsKey("submodelElements")) {
          JsonNode fsharpPatternInput = cloned["submodelElements"];
          if (fsharpPatternInput != null) {
            object i = cloned["submodelElements"];
            if (i is JsonArray) {
              AasRepoEngine.PruneSubmodelElements(remote, cloned, null);
            }
          }
        }

        return cloned;
      }
      else if (idTrim.Equals("HandoverDocumentation", StringComparison.OrdinalIgnoreCase)) {
        if (cloned.ContainsKey("submodelElements")) {
          JsonNode fsharpPatternInput0 = cloned["submodelElements"];
          if (fsharpPatternInput0 != null) {
            object i0 = cloned["submodelElements"];
            if (i0 is JsonArray) {
              AasRepoEngine.PruneHandoverDocuments(remote, cloned, null);
            }
          }
        }

        return cloned;
      }
      else {
        return cloned;
      }
    }

    /// <summary>
    /// Builds the system identity map from an existing sequence submodel. A missing submodel, a
    /// null object or a submodelElements that is not an array gives an empty map instead of an
    /// error.
    /// </summary>
    internal static FSharpMap<string, Tuple<string, string>> extractExistingSystemIdentityMap(FSharpOption<JsonObject> seqOpt)
    {
      FSharpOption<JsonObject> seqOptF = seqOpt;
      JsonObject seqObj;
      if (seqOptF != null) {
        FSharpOption<JsonObject> seqOut = seqOptF;
        JsonObject seqObjV = seqOut.Value;
        if (((object)seqObjV != null && seqObjV.ContainsKey("submodelElements")) && (seqObjV["submodelElements"] != null && (seqObjV["submodelElements"] is JsonArray))) {
          seqObj = seqOut.Value;
          return AasRepoEngine.BuildSystemIdentityMap(seqObj, null);
        }
        else {
          return MapModule.Empty<string, Tuple<string, string>>();
        }
      }
      else {
        return MapModule.Empty<string, Tuple<string, string>>();
      }
    }
  }
}
