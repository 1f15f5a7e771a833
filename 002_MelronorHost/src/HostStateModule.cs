/*
 * Helpers for the host state module: collecting sealed PLC bundles into a deduplicated match list,
 * checking membership in F# string lists, shaping engineering options from a request payload, and
 * checking that request payloads carry required fields. The option helpers edit the JsonObject
 * they are given in place. When they copy a value in from another object, they deep-clone it, so
 * the source tree is never re-parented. ResolveEngineeringOptions reports problems as an F# Result
 * carrying an error code and message instead of throwing. The field checks fall back from specific
 * operation and key pairs to a generic non-blank test.
 */
namespace Melronor.Host;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Aas;

public static partial class HostStateModule
{
    /// <summary>
    /// Looks up key k in the host's sealed bundle map and keeps the bundle only if
    /// bundleMatchesLookupPair accepts it for the given key and value. A bundle whose bundleId is
    /// already in seenBundleIds is skipped, so a bundle reachable through several keys lands in
    /// allMatches once. The tuple's DateTime slot is filled with the default DateTime value rather
    /// than anything read from the bundle.
    /// </summary>
    internal static void CollectMatchingBundle(HostStateModule.HostState @this, string primaryVal, string primaryKey, System.Collections.Generic.HashSet<string> seenBundleIds, System.Collections.Generic.List<System.Tuple<System.DateTime, HostStateModule.SealedPlcBundle>> allMatches, string k) {
      HostStateModule.SealedPlcBundle b = null;
      if (@this.sealedPlcBundles.TryGetValue(k, out b) && 
        @this.bundleMatchesLookupPair(b, primaryKey, primaryVal)) {
        HostStateModule.SealedPlcBundle b0 = b;
        if (seenBundleIds.Add(b0.bundleId)) {
          allMatches.Add(System.Tuple.Create<System.DateTime, HostStateModule.SealedPlcBundle>(new System.DateTime(), b0));
          return;
        }
        return;
      }
    }

    /// <summary>
    /// Walks the F# list node by node and returns true at the first element equal to "optimizer",
    /// using ordinal, case-sensitive comparison. An empty list has a null TailOrNull, so the loop
    /// never runs and the result is false.
    /// </summary>
    internal static bool ListHasOptimizer<K>(K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals("optimizer", v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Same walk as ListHasOptimizer, but the target is the exact string "scene3d-html".
    /// </summary>
    internal static bool ListHasScene3dHtml<K>(K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals("scene3d-html", v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Same walk as ListHasOptimizer, but the target is the exact string "film".
    /// </summary>
    internal static bool ListHasFilm<K>(K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals("film", v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Returns true when fam occurs in the list, compared ordinally; an empty list gives false.
    /// </summary>
    internal static bool ListHasFamily<K>(string fam, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(fam, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Copies the top-level twin binding into the options object of each twin-capable family,
    /// "scene3d-html" and "film", but only for families present in the families list. topTwinOpt
    /// must be Some, because .Value is read unconditionally. No family is touched when allOptions
    /// already has a "cad-twin-media" entry.
    /// </summary>
    internal static void EnsureTwinBindingDefaults(Microsoft.FSharp.Collections.FSharpList<string> families, System.Text.Json.Nodes.JsonObject allOptions, Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> topTwinOpt, Microsoft.FSharp.Core.Unit unitVar) {
      var option = topTwinOpt;
      System.Text.Json.Nodes.JsonObject twin = option.Value;
      // Hand-built F# list of the two families; the loop below stops when it reaches the empty
      // tail.
      Microsoft.FSharp.Collections.FSharpList<string> xs = Microsoft.FSharp.Collections.FSharpList<string>.Cons("scene3d-html", Microsoft.FSharp.Collections.FSharpList<string>.Cons("film", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
      while ((object)xs.TailOrNull != null) {
        string f = xs.HeadOrDefault;
        if (ListHasFamily<string>(f, f, families) && !allOptions.ContainsKey("cad-twin-media")) {
          // An absent key and a JSON null both read back as null here, so both get a fresh object.
          // A family entry that is an array or a scalar is left alone and skipped.
          System.Text.Json.Nodes.JsonNode option0 = allOptions[f];
          System.Text.Json.Nodes.JsonObject obj;
          if (option0 is System.Text.Json.Nodes.JsonObject) {
            obj = (System.Text.Json.Nodes.JsonObject)option0;
          }
          else if ((object)option0 == null) {
            System.Text.Json.Nodes.JsonObject jsonObject = new System.Text.Json.Nodes.JsonObject((System.Text.Json.Nodes.JsonNodeOptions?)null);
            allOptions[f] = jsonObject;
            obj = jsonObject;
          }
          else {
            obj = null;
          }
          if ((object)obj != null) {
            var target = obj;
            // Either spelling counts as an existing binding, so one set by the caller is never
            // overwritten.
            if ((object)target["twinBinding"] == null && (object)target["twin_binding"] == null) {
              // Each family gets its own clone. A JsonNode can belong to only one parent, so
              // assigning the same twin node twice would throw.
              target["twinBinding"] = twin.DeepClone();
            }
          }
        }
        xs = xs.TailOrNull;
      }
    }

    /// <summary>
    /// Ordinal membership test of value in the list; false for an empty list.
    /// </summary>
    internal static bool ListHasValue<K>(string value, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(value, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Builds the effective engineering options and the requested locale from an optional payload.
    /// It returns Ok (options, locale) or Error (code, message). The options object is always new
    /// or a deep clone, so later edits never reach the payload.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpResult<System.Tuple<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpOption<string>>, System.Tuple<string, string>> ResolveEngineeringOptions(Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> payloadOpt, Microsoft.FSharp.Core.Unit unitVar0) {
      FSharpOption<Tuple<string, string>> errOpt = null;
      FSharpOption<JsonNode> engOpt0;
      if ((object)payloadOpt != null) {
        System.Text.Json.Nodes.JsonObject p = payloadOpt.Value;
        var option0 = p["engineeringOptions"];
        engOpt0 = (object)option0 != null ? Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonNode>.Some(option0) : null;
      }
      else {
        engOpt0 = null;
      }
      System.Text.Json.Nodes.JsonObject opts;
      if ((object)engOpt0 != null) {
        System.Text.Json.Nodes.JsonNode eo = engOpt0.Value;
        var option3 = eo as System.Text.Json.Nodes.JsonObject;
        // Rejects a non-object engineeringOptions, or one whose serialized UTF-8 form exceeds
        // 8388608 bytes (8 × 1024 × 1024). For example, 8388608 bytes passes and 8388609 fails.
        if ((object)option3 == null || System.Text.Encoding.UTF8.GetByteCount(((System.Text.Json.Nodes.JsonNode)option3).ToJsonString((System.Text.Json.JsonSerializerOptions)null)) > 8388608) {
          errOpt = Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string>>.Some(System.Tuple.Create<string, string>("EXPORT-E400_INVALID_OPTIONS", "engineeringOptions must be a JSON object of at most 8 MiB."));
          // On failure an empty object is still assigned, so opts is defined; the error branch at
          // the end discards it.
          opts = new System.Text.Json.Nodes.JsonObject((System.Text.Json.Nodes.JsonNodeOptions?)null);
        }
        else {
          opts = option3.DeepClone().AsObject();
        }
      }
      else {
        opts = new System.Text.Json.Nodes.JsonObject((System.Text.Json.Nodes.JsonNodeOptions?)null);
      }
      // The twin binding is examined only when engineeringOptions was valid, so at most one error
      // is ever reported.
      if ((object)errOpt == null) {
        FSharpOption<JsonNode> twinOpt0;
        if ((object)payloadOpt != null) {
          System.Text.Json.Nodes.JsonObject p0 = payloadOpt.Value;
          System.Text.Json.Nodes.JsonNode tw = p0["twinBinding"];
          if ((object)tw == null) {
            // "twin_binding" is consulted only when "twinBinding" is absent or JSON null.
            tw = p0["twin_binding"];
          }
          twinOpt0 = (object)tw != null ? Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonNode>.Some(tw) : null;
        }
        else {
          twinOpt0 = null;
        }
        if ((object)twinOpt0 != null) {
          var twin = twinOpt0.Value as System.Text.Json.Nodes.JsonObject;
          if ((object)twin != null) {
            // A missing or non-object "cad-twin-media" entry is replaced by a new object before
            // the binding is stored inside it.
            System.Text.Json.Nodes.JsonNode tmp = opts["cad-twin-media"];
            System.Text.Json.Nodes.JsonObject tmp0;
            if (tmp is System.Text.Json.Nodes.JsonObject) {
              System.Text.Json.Nodes.JsonObject value0 = (System.Text.Json.Nodes.JsonObject)tmp;
              tmp0 = value0;
            }
            else {
              System.Text.Json.Nodes.JsonObject jsonObject0 = new System.Text.Json.Nodes.JsonObject((System.Text.Json.Nodes.JsonNodeOptions?)null);
              opts["cad-twin-media"] = jsonObject0;
              tmp0 = jsonObject0;
            }
            var cam = tmp0;
            // A twinBinding already present in the engineering options wins over the top-level
            // one.
            if (!cam.ContainsKey("twinBinding")) {
              cam["twinBinding"] = twin.DeepClone();
            }
          }
          else {
            // A twin binding that is present but not an object, such as a string or array, is an
            // error rather than being ignored.
            errOpt = Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string>>.Some(System.Tuple.Create<string, string>("EXPORT-E400_INVALID_OPTIONS", "twinBinding must be a JSON object."));
          }
        }
      }
      // The locale is worked out even on the error path, but only the Ok result carries it.
      FSharpOption<string> localeOpt0 = null;
      if ((object)payloadOpt != null) {
        System.Text.Json.Nodes.JsonObject p1 = payloadOpt.Value;
        // "lang" is used only when "language" is not a JSON value. A non-string "language" value
        // makes GetValue throw, which yields None without falling back to "lang".
        var jv = p1["language"] as System.Text.Json.Nodes.JsonValue;
        if ((object)jv != null) {
          FSharpOption<string> option21;
          try {
            option21 = Microsoft.FSharp.Core.FSharpOption<string>.Some(jv.GetValue<string>().Trim());
          }
          catch (System.Exception) {
            option21 = null;
          }
          localeOpt0 = option21;
        }
        else {
          var jv0 = p1["lang"] as System.Text.Json.Nodes.JsonValue;
          if ((object)jv0 != null) {
            FSharpOption<string> option27;
            try {
              option27 = Microsoft.FSharp.Core.FSharpOption<string>.Some(jv0.GetValue<string>().Trim());
            }
            catch (System.Exception) {
              option27 = null;
            }
            localeOpt0 = option27;
          }
        }
      }
      var localeOpt = localeOpt0;
      if ((object)errOpt != null) {
        Tuple<string, string> code = errOpt.Value;
        return Microsoft.FSharp.Core.FSharpResult<System.Tuple<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpOption<string>>, System.Tuple<string, string>>.NewError(code);
      }
      return Microsoft.FSharp.Core.FSharpResult<System.Tuple<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpOption<string>>, System.Tuple<string, string>>.NewOk(System.Tuple.Create<System.Text.Json.Nodes.JsonObject, Microsoft.FSharp.Core.FSharpOption<string>>(opts, localeOpt));
    }

    /// <summary>
    /// Ordinal membership test of value among the list's keys; false for an empty list.
    /// </summary>
    internal static bool ListHasKey<K>(string value, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(value, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Returns merged["buildShow"] when it is an object. Otherwise it stores and returns a new
    /// empty object, replacing any non-object value found there. The returned node is the live
    /// child, so writes to it appear in merged.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonObject GetOrCreateBuildShow(System.Text.Json.Nodes.JsonObject merged, Microsoft.FSharp.Core.Unit unitVar0) {
      System.Text.Json.Nodes.JsonNode tmp = merged["buildShow"];
      System.Text.Json.Nodes.JsonObject tmp0;
      if (tmp is System.Text.Json.Nodes.JsonObject) {
        System.Text.Json.Nodes.JsonObject value = (System.Text.Json.Nodes.JsonObject)tmp;
        tmp0 = value;
      }
      else {
        System.Text.Json.Nodes.JsonObject jsonObject = new System.Text.Json.Nodes.JsonObject((System.Text.Json.Nodes.JsonNodeOptions?)null);
        merged["buildShow"] = jsonObject;
        tmp0 = jsonObject;
      }
      return tmp0;
    }

    /// <summary>
    /// Fills gaps in merged from the payload p without overriding anything merged already holds.
    /// The nine listed keys are copied at top level. "lang" acts as an alias for "language".
    /// "cleanShortsMode" and "subPartAssembly" go under buildShow.
    /// </summary>
    internal static void MergeDefaultOptions(System.Text.Json.Nodes.JsonObject merged, System.Text.Json.Nodes.JsonObject p, Microsoft.FSharp.Core.Unit unitVar) {
      Microsoft.FSharp.Collections.FSharpList<string> xs = Microsoft.FSharp.Collections.FSharpList<string>.Cons("customAssets", Microsoft.FSharp.Collections.FSharpList<string>.Cons("packedAssets", Microsoft.FSharp.Collections.FSharpList<string>.Cons("preferGlbAssets", Microsoft.FSharp.Collections.FSharpList<string>.Cons("language", Microsoft.FSharp.Collections.FSharpList<string>.Cons("aspectPreset", Microsoft.FSharp.Collections.FSharpList<string>.Cons("width", Microsoft.FSharp.Collections.FSharpList<string>.Cons("height", Microsoft.FSharp.Collections.FSharpList<string>.Cons("durationSeconds", Microsoft.FSharp.Collections.FSharpList<string>.Cons("bpm", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))));
      while ((object)xs.TailOrNull != null) {
        string k = xs.HeadOrDefault;
        System.Text.Json.Nodes.JsonNode obj0 = p[k];
        // ContainsKey is true even for a key holding JSON null, so an explicit null in merged
        // blocks the copy.
        if ((object)obj0 != null && !merged.ContainsKey(k)) {
          merged[k] = p[k].DeepClone();
        }
        xs = xs.TailOrNull;
      }
      // Runs after the loop, so a payload with both "language" and "lang" keeps the "language"
      // value.
      System.Text.Json.Nodes.JsonNode obj = p["lang"];
      if ((object)obj != null && !merged.ContainsKey("language")) {
        merged["language"] = p["lang"].DeepClone();
      }
      xs = Microsoft.FSharp.Collections.FSharpList<string>.Cons("cleanShortsMode", Microsoft.FSharp.Collections.FSharpList<string>.Cons("subPartAssembly", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
      while ((object)xs.TailOrNull != null) {
        string k = xs.HeadOrDefault;
        System.Text.Json.Nodes.JsonNode tmp1 = p[k];
        if ((object)tmp1 != null) {
          // buildShow is created only when p actually has one of these keys, so merged gains no
          // empty buildShow otherwise.
          System.Text.Json.Nodes.JsonObject bsobj = GetOrCreateBuildShow(merged, null);
          System.Text.Json.Nodes.JsonNode obj0 = bsobj[k];
          // Unlike the top-level copy, this test treats a JSON null already in buildShow as
          // missing and overwrites it.
          if ((object)obj0 == null) {
            bsobj[k] = p[k].DeepClone();
          }
        }
        xs = xs.TailOrNull;
      }
    }

    /// <summary>
    /// True only for the JSON literal true; a string "true", the number 1 or a missing key all give
    /// false.
    /// </summary>
    internal static bool IsBooleanTrue(System.Text.Json.Nodes.JsonObject p, string k) {
      var option = p[k] as System.Text.Json.Nodes.JsonValue;
      return (object)option != null && option.GetValueKind() == System.Text.Json.JsonValueKind.True;
    }

    /// <summary>
    /// Adds the trimmed text of a JSON string node to ids. Non-strings, null nodes and strings that
    /// trim to nothing are ignored. Once the set holds 16 entries, further ids are dropped.
    /// </summary>
    internal static void AddTrimmedStringId(System.Collections.Generic.HashSet<string> ids, System.Text.Json.Nodes.JsonNode node) {
      if ((object)node != null && node.GetValueKind() == System.Text.Json.JsonValueKind.String) {
        string t = node.GetValue<string>().Trim();
        if (!string.Equals(t, "") && ids.Count < 16) {
          ids.Add(t);
        }
      }
    }

    /// <summary>
    /// Tries the keys in order with the JsonKeyLookup picker and returns the first value it yields.
    /// If none matches, the result is "" rather than null.
    /// </summary>
    internal static string FirstStringValue(System.Text.Json.Nodes.JsonObject o, Microsoft.FSharp.Collections.FSharpList<string> keys) {
      Microsoft.FSharp.Core.FSharpOption<string> option = Microsoft.FSharp.Collections.ListModule.TryPick<string, string>(new HostStateModule.JsonKeyLookup(o), keys);
      if ((object)option == null) {
        return "";
      }
      return option.Value;
    }

    /// <summary>
    /// Ordinal membership test of op in the list; false for an empty list.
    /// </summary>
    internal static bool ListHasOperation<K>(string op, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(op, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// True when the key exists with a non-null value whose ToString text isn't whitespace. A JSON
    /// string "  " is blank, while numbers, booleans and objects count as non-blank.
    /// </summary>
    internal static bool HasNonBlankValue(System.Text.Json.Nodes.JsonObject pEff, string k) {
      if (pEff.ContainsKey(k)) {
        System.Text.Json.Nodes.JsonNode obj = pEff[k];
        if ((object)obj != null) {
          return !string.IsNullOrWhiteSpace(((object)pEff[k]).ToString());
        }
      }
      return false;
    }

    /// <summary>
    /// Decides whether a payload satisfies one required key of an operation. Several operation and
    /// key pairs accept aliases or a looser test; anything else falls through to HasNonBlankValue.
    /// Operation names are compared ordinally, and docs operations are matched in both short and
    /// "melronor." forms.
    /// </summary>
    internal static bool HasRequiredField(string op, System.Text.Json.Nodes.JsonObject pEff, bool isLibraryDownloadOp, Microsoft.FSharp.Core.FSharpFunc<string, bool> hasNonEmptyStr, string reqKey) {
      // These two keys always pass, whatever the payload holds.
      if (string.Equals(reqKey, "expected_revision") || string.Equals(reqKey, "idempotency_key")) {
        return true;
      }
      if (string.Equals(reqKey, "query") && (string.Equals(op, "docs_search") || string.Equals(op, "melronor.docs.search"))) {
        // Any non-null query passes, including an empty string.
        return pEff.ContainsKey("query") && (object)pEff["query"] != null;
      }
      if (string.Equals(reqKey, "name") && (string.Equals(op, "melronor.artifact.get") || string.Equals(op, "melronor.artifact.publish_link") || string.Equals(op, "melronor.artifact.revoke_link"))) {
        // Example: op "melronor.artifact.get" with {"kind":"report"} and no "name" passes through
        // the "kind" alias.
        return HasNonBlankValue(pEff, "name") || HasNonBlankValue(pEff, "artifactId") || HasNonBlankValue(pEff, "kind");
      }
      if (string.Equals(reqKey, "linkId") && string.Equals(op, "melronor.artifact.revoke_link")) {
        return HasNonBlankValue(pEff, "linkId") || HasNonBlankValue(pEff, "name") || HasNonBlankValue(pEff, "artifactId");
      }
      if (string.Equals(reqKey, "address") && string.Equals(op, "melronor.plc.write")) {
        return HasNonBlankValue(pEff, "address") || HasNonBlankValue(pEff, "tag");
      }
      if (string.Equals(reqKey, "value") && string.Equals(op, "melronor.plc.write")) {
        // Any non-null JSON value passes, so false, 0 and "" are all acceptable write values.
        return pEff.ContainsKey("value") && (object)pEff["value"] != null;
      }
      if (string.Equals(reqKey, "document_id") && (string.Equals(op, "docs_read") || string.Equals(op, "melronor.docs.read"))) {
        // Passes when the supplied hasNonEmptyStr predicate accepts any of the ten aliases.
        return Microsoft.FSharp.Collections.ListModule.Exists<string>(hasNonEmptyStr, Microsoft.FSharp.Collections.FSharpList<string>.Cons("document_id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("documentId", Microsoft.FSharp.Collections.FSharpList<string>.Cons("docId", Microsoft.FSharp.Collections.FSharpList<string>.Cons("name", Microsoft.FSharp.Collections.FSharpList<string>.Cons("id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("document", Microsoft.FSharp.Collections.FSharpList<string>.Cons("doc_id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("path", Microsoft.FSharp.Collections.FSharpList<string>.Cons("file", Microsoft.FSharp.Collections.FSharpList<string>.Cons("title", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
      }
      if (string.Equals(reqKey, "id")) {
        if (string.Equals(op, "melronor.examples.get")) {
          // Same approach for example lookup, over thirteen aliases including free-text "query"
          // and "q".
          return Microsoft.FSharp.Collections.ListModule.Exists<string>(hasNonEmptyStr, Microsoft.FSharp.Collections.FSharpList<string>.Cons("id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("exampleId", Microsoft.FSharp.Collections.FSharpList<string>.Cons("key", Microsoft.FSharp.Collections.FSharpList<string>.Cons("filename", Microsoft.FSharp.Collections.FSharpList<string>.Cons("example_id", Microsoft.FSharp.Collections.FSharpList<string>.Cons("name", Microsoft.FSharp.Collections.FSharpList<string>.Cons("example", Microsoft.FSharp.Collections.FSharpList<string>.Cons("example_name", Microsoft.FSharp.Collections.FSharpList<string>.Cons("path", Microsoft.FSharp.Collections.FSharpList<string>.Cons("target", Microsoft.FSharp.Collections.FSharpList<string>.Cons("file", Microsoft.FSharp.Collections.FSharpList<string>.Cons("query", Microsoft.FSharp.Collections.FSharpList<string>.Cons("q", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))));
        }
        // For other operations, "id" passes through the asset-type and model aliases only when the
        // caller flags a library download. Otherwise it falls to the generic test.
        if (isLibraryDownloadOp) {
          return HasNonBlankValue(pEff, "id") || HasNonBlankValue(pEff, "assetTypeId") || HasNonBlankValue(pEff, "asset_type_id") || HasNonBlankValue(pEff, "modelId") || HasNonBlankValue(pEff, "model_id");
        }
      }
      return HasNonBlankValue(pEff, reqKey);
    }

    /// <summary>
    /// Ordinal membership test of label l in the list; false for an empty list.
    /// </summary>
    internal static bool ListHasLabel<K>(string l, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(l, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Same ordinal walk, used for tags.
    /// </summary>
    internal static bool ListHasTag<K>(string l, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(l, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }

    /// <summary>
    /// Same ordinal walk, used for names.
    /// </summary>
    internal static bool ListHasName<K>(string l, K e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while ((object)xs1.TailOrNull != null) {
        var xs0 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs = xs0.TailOrNull;
        string v = xs0.HeadOrDefault;
        if (string.Equals(l, v)) {
          return true;
        }
        xs1 = xs;
      }
      return false;
    }
}
