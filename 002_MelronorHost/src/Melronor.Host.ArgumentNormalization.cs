/*
 * Turns loosely written request arguments into canonical values and reads typed fields out of
 * optional JSON payloads. NormalizeArgument chooses a path from the argument key. Version-like
 * keys are matched against alias lists for ds2/v2 and ds2/v1. Language keys are reduced to a
 * two-letter code, and the catalog action verb is folded into search, providers or resolve.
 * NormalizeVersion uses the same version aliases, but blank input defaults to ds2/v2 and unknown
 * input gives None. The shown ListHas helpers each run the same exact-match scan over an F# list,
 * so callers lower-case the value before asking.
 */
namespace Melronor.Host {

  public static partial class HostStateModule {
    /// <summary>
    /// Walks the F# list from its head and returns true at the first element equal to l by ordinal,
    /// case-sensitive String.Equals, and false at the empty end. For example, l = "lookup" against
    /// [get; lookup; inspect] fails on "get" and then matches the second cell.
    /// </summary>
    internal static bool ListHasResolveVerb<T>(string l, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        // TailOrNull is null only on the empty list, so this test means a head element exists to
        // compare.
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(l, x)) {
            return true;
          } else {
            // Advancing the parameter instead of recursing keeps stack use constant for long
            // lists.
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }

    /// <summary>
    /// Returns a canonical form of rawVal for the argument argKey of operation op. Matching uses
    /// the trimmed, lower-cased text, while an unmatched value comes back trimmed with its original
    /// casing. rawVal must not be null, since Trim is called on it directly. Example: argKey
    /// "language" with rawVal " EN-us " gives "en", and argKey "language" with rawVal " Zh " gives
    /// "Zh".
    /// </summary>
    internal static string NormalizeArgument(string op, string argKey, string rawVal) {
      string lang = rawVal.Trim();
      string langL = lang.ToLowerInvariant();
      global::Microsoft.FSharp.Collections.FSharpList<string> xs1;
      // Version-like keys are handled in the final else branch; every other key goes through this
      // branch.
      if (!global::System.String.Equals(argKey, "languageVersion") && !global::System.String.Equals(argKey, "guideLanguage") && !global::System.String.Equals(argKey, "targetLanguageVersion")) {
        if (global::System.String.Equals(argKey, "lang") || global::System.String.Equals(argKey, "language")) {
          // Each supported code is accepted bare or with a suffix joined by '-' or '_', so "ko_KR"
          // and "ko-kr" both give "ko". A longer word such as "korean" matches none of the three
          // forms and is returned only trimmed.
          if (global::System.String.Equals(langL, "ko")) {
            return "ko";
          } else {
            if (langL.StartsWith("ko-", global::System.StringComparison.Ordinal) == true) {
              return "ko";
            } else {
              if (langL.StartsWith("ko_", global::System.StringComparison.Ordinal) == true) {
                return "ko";
              } else {
                if (global::System.String.Equals(langL, "en")) {
                  return "en";
                } else {
                  if (langL.StartsWith("en-", global::System.StringComparison.Ordinal) == true) {
                    return "en";
                  } else {
                    if (langL.StartsWith("en_", global::System.StringComparison.Ordinal) == true) {
                      return "en";
                    } else {
                      if (global::System.String.Equals(langL, "de")) {
                        return "de";
                      } else {
                        if (langL.StartsWith("de-", global::System.StringComparison.Ordinal) == true) {
                          return "de";
                        } else {
                          if (langL.StartsWith("de_", global::System.StringComparison.Ordinal) == true) {
                            return "de";
                          } else {
                            if (global::System.String.Equals(langL, "ja")) {
                              return "ja";
                            } else {
                              if (langL.StartsWith("ja-", global::System.StringComparison.Ordinal) == true) {
                                return "ja";
                              } else {
                                if (langL.StartsWith("ja_", global::System.StringComparison.Ordinal) == true) {
                                  return "ja";
                                } else {
                                  return lang;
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
        } else {
          // Verb aliases apply only to the action argument of the melronor.scene.catalog
          // operation; the same key under any other op is only trimmed.
          if (global::System.String.Equals(argKey, "action") && global::System.String.Equals(op, "melronor.scene.catalog")) {
            xs1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("list", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("find", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("browse", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("query", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
            // When ListHasName reports the lowered verb among list, find, browse and query, the
            // action becomes "search".
            if (global::Melronor.Host.HostStateModule.ListHasName<string>(langL, langL, xs1)) {
              return "search";
            } else {
              // The singular "provider" is widened to "providers"; "providers" itself is in no
              // list and passes through the trimmed fallback.
              if (global::System.String.Equals(langL, "provider")) {
                return "providers";
              } else {
                xs1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("get", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("lookup", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("inspect", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
                // get, lookup and inspect collapse to "resolve"; an unknown verb keeps its
                // original casing.
                if (global::Melronor.Host.HostStateModule.ListHasResolveVerb<string>(langL, langL, xs1)) {
                  return "resolve";
                } else {
                  return lang;
                }
              }
            }
          } else {
            // Any other key, e.g. "sceneId", is returned trimmed but otherwise untouched.
            return lang;
          }
        }
      } else {
        // The v2 aliases include "latest", "default", "current" and "auto", so those generic words
        // select ds2/v2. This list is checked before the v1 list.
        xs1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2.0.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v2;", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2-spec-v2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("latest", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("default", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("current", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))));
        if (global::Melronor.Host.HostStateModule.ListHasLabel<string>(langL, langL, xs1)) {
          return "ds2/v2";
        } else {
          // Only explicit v1 spellings select ds2/v1: " DS2 V1 " lowers to "ds2 v1" and maps to
          // "ds2/v1". Anything else, including an empty string, returns lang as trimmed.
          xs1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.1.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v1;", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2-spec-v1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
          if (global::Melronor.Host.HostStateModule.ListHasTag<string>(langL, langL, xs1)) {
            return "ds2/v1";
          } else {
            return lang;
          }
        }
      }
    }

    /// <summary>
    /// Same ordinal, case-sensitive linear scan as ListHasResolveVerb, comparing value with each
    /// element until a match or the empty end of the list.
    /// </summary>
    internal static bool ListHasItem<T>(string value, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(value, x)) {
            return true;
          } else {
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }

    /// <summary>
    /// Membership scan that NormalizeVersion uses for the v2 aliases, with the same exact,
    /// first-match rules as ListHasResolveVerb.
    /// </summary>
    internal static bool ListHasText<T>(string l, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(l, x)) {
            return true;
          } else {
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }

    /// <summary>
    /// Membership scan that NormalizeVersion uses for the v1 aliases, stopping at the first ordinal
    /// match.
    /// </summary>
    internal static bool ListHasEntry<T>(string l, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(l, x)) {
            return true;
          } else {
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }

    /// <summary>
    /// Maps a free-form version string to Some("ds2/v2"), Some("ds2/v1") or None, where the null
    /// return is F#'s None. Unlike the version branch of NormalizeArgument, blank input defaults to
    /// ds2/v2 and unknown input yields None instead of being echoed. Example: "  2.0.0 " becomes
    /// "2.0.0" and returns Some("ds2/v2"), while "v3" returns None.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<string> NormalizeVersion(string raw) {
      string langL;
      // A null argument is treated as empty, so it also receives the ds2/v2 default rather than
      // throwing.
      if (raw == null) {
        langL = "";
      } else {
        langL = raw.Trim().ToLowerInvariant();
      }
      // Whitespace-only input is empty after Trim, so it lands here too.
      if (global::System.String.IsNullOrEmpty(langL)) {
        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some("ds2/v2");
      }
      global::Microsoft.FSharp.Collections.FSharpList<string> xs1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("2.0.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v2", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v2;", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2-spec-v2.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("latest", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("default", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("current", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("auto", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))));
      if (global::Melronor.Host.HostStateModule.ListHasText<string>(langL, langL, xs1)) {
        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some("ds2/v2");
      }
      global::Microsoft.FSharp.Collections.FSharpList<string> xs1_1 = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2/v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("1.1.0", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("v1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v1", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2 v1;", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ds2-spec-v1.1", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
      if (global::Melronor.Host.HostStateModule.ListHasEntry<string>(langL, langL, xs1_1)) {
        return global::Microsoft.FSharp.Core.FSharpOption<string>.Some("ds2/v1");
      } else {
        // Returning null is how an F# None is represented, so callers must test for it rather than
        // read Value.
        return null;
      }
    }

    /// <summary>
    /// Returns Some with the string stored under key. It returns None when the payload is None, the
    /// key is absent, the value is JSON null, or GetValue&lt;string&gt; throws because the node
    /// holds something other than a string. An empty JSON string still yields Some("").
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<string> TryGetJsonString(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, string key) {
      if (payloadOpt != null) {
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> s = payloadOpt;
        global::System.Text.Json.Nodes.JsonObject b = s.Value;
        global::Microsoft.FSharp.Core.FSharpOption<string> matcherResult;
        if (b.ContainsKey(key) == true) {
          global::System.Text.Json.Nodes.JsonNode node = b[key];
          // GenericEqualityIntrinsic against null acts as a null test. A key present with a JSON
          // null value holds a null node, which must be caught before GetValue is called on it.
          if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(node, null)) {
            try {
              // Any conversion exception is swallowed and reported as None, so a wrongly typed
              // field cannot be told apart from a missing one.
              matcherResult = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(b[key].GetValue<string>());
            } catch (global::System.Exception) {
              matcherResult = null;
            }
          } else {
            matcherResult = null;
          }
        } else {
          matcherResult = null;
        }
        return matcherResult;
      } else {
        return null;
      }
    }

    /// <summary>
    /// Same lookup as TryGetJsonString, but for booleans. It falls back to dflt for a None payload,
    /// an absent key, a JSON null, or a value GetValue&lt;bool&gt; cannot convert. For example,
    /// {"dryRun": true} with key "dryRun" returns true whatever dflt is, while {} returns dflt.
    /// </summary>
    internal static bool TryGetJsonBool(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, string key, bool dflt) {
      if (payloadOpt != null) {
        global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> s = payloadOpt;
        global::System.Text.Json.Nodes.JsonObject b = s.Value;
        bool matcherResult;
        if (b.ContainsKey(key) == true) {
          global::System.Text.Json.Nodes.JsonNode node = b[key];
          if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(node, null)) {
            try {
              // A conversion failure is caught, so a malformed flag degrades to dflt instead of
              // propagating an exception to the caller.
              matcherResult = b[key].GetValue<bool>();
            } catch (global::System.Exception) {
              matcherResult = dflt;
            }
          } else {
            matcherResult = dflt;
          }
        } else {
          matcherResult = dflt;
        }
        return matcherResult;
      } else {
        return dflt;
      }
    }

    /// <summary>
    /// Another copy of the ordinal, case-sensitive membership scan; a null l matches only a null
    /// element, because String.Equals on two nulls is true.
    /// </summary>
    internal static bool ListHasWord<T>(string l, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(l, x)) {
            return true;
          } else {
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }

    /// <summary>
    /// Same scan again, with exact matching. A caller needing case-insensitive behavior must
    /// lower-case both l and the list entries first, as NormalizeArgument and NormalizeVersion do
    /// with their input.
    /// </summary>
    internal static bool ListHasString<T>(string l, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      bool tco_cont = true;
      bool tco_ret = default(bool);
      while (tco_cont) {
        if (xs1.TailOrNull != null) {
          global::Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
          global::Microsoft.FSharp.Collections.FSharpList<string> xsTl = xs2.TailOrNull;
          string x = xs2.HeadOrDefault;
          if (global::System.String.Equals(l, x)) {
            return true;
          } else {
            xs1 = xsTl;
          }
        } else {
          return false;
        }
      }
      return tco_ret;
    }
  }
}
