/*
 * Supplies small F# function objects for the package engine: predicates, a collector, comparers
 * and mappers that callers pass to F# collection functions. The predicates test JSON nodes for
 * idShort, text, type and value fields, XML elements for a local name, and package entries given
 * as (path, bytes) tuples. ForeignRefCollector holds references to three caller-owned collections
 * and forwards each call to RegisterSubmodelRef, so every call adds to the same shared objects.
 * The stateless classes expose a static Instance. The stateful ones capture fields at
 * construction, and the StringCurryLevel and forwarder classes peel one argument of a curried
 * string function per call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    /// <summary>
    /// Tests a string triple. Only the second element decides: it must equal the package thumbnail
    /// relationship type URI exactly. The first and third elements are read but play no part in the
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ThumbnailRelationshipPredicate : FSharpFunc<global::System.Tuple<string, string, string>, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ThumbnailRelationshipPredicate()
      {
      }

      public override bool Invoke(global::System.Tuple<string, string, string> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        string item3 = tupledArg.Item3;
        // The ordinal, case-sensitive comparison means a URI that differs only in letter case, or
        // has a trailing slash, yields false.
        return string.Equals(item2, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
      }

      /// <summary>
      /// This class has no fields, so this one shared object can serve every caller.
      /// </summary>
      internal static readonly ThumbnailRelationshipPredicate Instance = new ThumbnailRelationshipPredicate();
    }

    /// <summary>
    /// Matches a JSON object whose "text" value, once trimmed, equals the target ignoring case. For
    /// example, with target "Start", {"text":"  start "} gives true, while {"text":null}, {} or an
    /// array node gives false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TextMatchPredicate : FSharpFunc<JsonNode, bool>
    {
      /// <summary>
      /// Set once in the constructor. Only the node's text is trimmed, not the target, so a target
      /// with leading or trailing spaces cannot match any node.
      /// </summary>
      public string target;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TextMatchPredicate(string target)
      {
        this.target = target;
      }

      public override bool Invoke(JsonNode dn)
      {
        if (dn != null && dn is JsonObject)
        {
          // The JsonObject indexer gives null both for a missing key and for an explicit JSON
          // null. Both cases set num to 1 and end in false.
          JsonNode obj = dn["text"];
          int num;
          if (obj == null)
          {
            num = 1;
          }
          else
          {
            num = 0;
          }

          if (num == 0)
          {
            // GetValue<string> throws InvalidOperationException when "text" holds a number,
            // boolean, object or array rather than a string.
            return dn["text"].GetValue<string>().Trim().Equals(target, StringComparison.OrdinalIgnoreCase);
          }
        }

        return false;
      }
    }

    /// <summary>
    /// True for a JSON object whose idShort is exactly "ControlArtifacts" under an ordinal,
    /// case-sensitive test, so "controlArtifacts" is rejected. Non-objects and objects without a
    /// usable idShort give false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ControlArtifactsPredicate : FSharpFunc<JsonNode, bool>
    {
      internal static readonly ControlArtifactsPredicate Instance = new ControlArtifactsPredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ControlArtifactsPredicate()
      {
      }

      public override bool Invoke(JsonNode el)
      {
        if (el != null && el is JsonObject)
        {
          JsonObject jsonObject = el.AsObject();
          // ContainsKey comes first and the null check second. A missing key and a key holding
          // JSON null therefore both fall through to false instead of reaching GetValue.
          if (jsonObject.ContainsKey("idShort"))
          {
            JsonNode obj = jsonObject["idShort"];
            int num;
            if (obj == null)
            {
              num = 1;
            }
            else
            {
              num = 0;
            }

            if (num == 0)
            {
              // A non-string idShort, such as a number, makes GetValue throw rather than return
              // false.
              return string.Equals(jsonObject["idShort"].GetValue<string>(), "ControlArtifacts");
            }
          }

          return false;
        }

        return false;
      }
    }

    /// <summary>
    /// Rejects null and non-object nodes up front. Every JSON object is then judged by
    /// IsSequenceControlSubmodel, using the shell ids captured at construction and null as the
    /// third argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShellReferencePredicate : FSharpFunc<JsonNode, bool>
    {
      /// <summary>
      /// An immutable F# list fixed at construction, so every call to this instance tests against
      /// the same ids.
      /// </summary>
      public FSharpList<string> shellRefIds;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ShellReferencePredicate(FSharpList<string> shellRefIds)
      {
        this.shellRefIds = shellRefIds;
      }

      public override bool Invoke(JsonNode smNode)
      {
        if (smNode == null || !(smNode is JsonObject))
        {
          return false;
        }

        return AasxPackageEngine.IsSequenceControlSubmodel(shellRefIds, smNode, null);
      }
    }

    /// <summary>
    /// Keeps JSON objects whose idShort is none of InstanceId, BoundSystem, BoundSystemRef or
    /// AssetTypeId. For example, {"idShort":"Foo"} gives true, {"idShort":"BoundSystem"} gives
    /// false, {} gives true and a non-object gives false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SkipBindingKeyPredicate : FSharpFunc<JsonNode, bool>
    {
      internal static readonly SkipBindingKeyPredicate Instance = new SkipBindingKeyPredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SkipBindingKeyPredicate()
      {
      }

      public override bool Invoke(JsonNode n)
      {
        if (n != null && n is JsonObject)
        {
          JsonObject jsonObject = n.AsObject();
          string a;
          // Defaults to the empty string, so an object with no idShort, or with idShort set to
          // JSON null, is kept.
          string obj = "";
          if (jsonObject.ContainsKey("idShort"))
          {
            JsonNode obj2 = jsonObject["idShort"];
            int num;
            if (obj2 == null)
            {
              num = 1;
            }
            else
            {
              num = 0;
            }

            if (num == 0)
            {
              obj = jsonObject["idShort"].GetValue<string>();
            }
          }

          a = obj;

          // The first three names short-circuit to false. Otherwise the result is the negated test
          // against the fourth name, AssetTypeId.
          if (!string.Equals(a, "InstanceId") && !string.Equals(a, "BoundSystem") && !string.Equals(a, "BoundSystemRef"))
          {
            return !string.Equals(a, "AssetTypeId");
          }

          return false;
        }

        return false;
      }
    }

    /// <summary>
    /// Matches a qualifier-shaped object whose type passes
    /// AasxSemantics.isProvenanceOriginQualifierType and whose value is exactly "Auto". Missing or
    /// null fields read as the empty string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProvenanceOriginPredicate : FSharpFunc<JsonNode, bool>
    {
      internal static readonly ProvenanceOriginPredicate Instance = new ProvenanceOriginPredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProvenanceOriginPredicate()
      {
      }

      public override bool Invoke(JsonNode qn)
      {
        if (qn == null || !(qn is JsonObject))
        {
          return false;
        }

        JsonObject jsonObject = qn.AsObject();
        // The empty default is what the type check receives when "type" is missing or JSON null.
        string obj = "";
        if (jsonObject.ContainsKey("type"))
        {
          JsonNode obj2 = jsonObject["type"];
          int num;
          if (obj2 == null)
          {
            num = 1;
          }
          else
          {
            num = 0;
          }

          if (num == 0)
          {
            obj = jsonObject["type"].GetValue<string>();
          }
        }

        string a = obj;
        // The empty default means a missing value never equals "Auto", so such objects give false.
        string obj2b = "";
        if (jsonObject.ContainsKey("value"))
        {
          JsonNode obj3 = jsonObject["value"];
          int num;
          if (obj3 == null)
          {
            num = 1;
          }
          else
          {
            num = 0;
          }

          if (num == 0)
          {
            // The value is read before the type is tested. A non-string "value" therefore throws
            // even on objects whose type would not qualify.
            obj2b = jsonObject["value"].GetValue<string>();
          }
        }

        string a2 = obj2b;
        if (AasxSemantics.isProvenanceOriginQualifierType(a))
        {
          // The comparison is ordinal and case-sensitive: "auto" or "AUTO" gives false.
          return string.Equals(a2, "Auto");
        }

        return false;
      }
    }

    /// <summary>
    /// A three-argument optimized closure that binds three caller-owned collections to
    /// RegisterSubmodelRef. Each Invoke passes those same objects along with its arguments, so any
    /// changes RegisterSubmodelRef makes land in collections that the holder of the originals can
    /// see.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForeignRefCollector : OptimizedClosures.FSharpFunc<FSharpOption<string>, bool, string, Unit>
    {
      /// <summary>
      /// This field and the two below hold the references passed to the constructor, not copies, so
      /// every call to this instance works on the same three collections.
      /// </summary>
      public List<string> primaryForeignRefs;

      public HashSet<string> seenPrimaryRefs;

      public Dictionary<string, List<string>> foreignRefsBySys;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ForeignRefCollector(List<string> primaryForeignRefs, HashSet<string> seenPrimaryRefs, Dictionary<string, List<string>> foreignRefsBySys)
      {
        this.primaryForeignRefs = primaryForeignRefs;
        this.seenPrimaryRefs = seenPrimaryRefs;
        this.foreignRefsBySys = foreignRefsBySys;
      }

      public override Unit Invoke(FSharpOption<string> sysNameOpt, bool _isPrimary, string smRefId)
      {
        AasxPackageEngine.RegisterSubmodelRef(primaryForeignRefs, seenPrimaryRefs, foreignRefsBySys, sysNameOpt, _isPrimary, smRefId);
        // F# represents the unit value as null when seen from C#, so null stands for "no result".
        return null;
      }
    }

    /// <summary>
    /// Matches an XElement whose local name is "key". The namespace is ignored but letter case is
    /// not, so "Key" does not match.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyElementPredicate : FSharpFunc<XElement, bool>
    {
      internal static readonly KeyElementPredicate Instance = new KeyElementPredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyElementPredicate()
      {
      }

      public override bool Invoke(XElement k)
      {
        return string.Equals(k.Name.LocalName, "key");
      }
    }

    /// <summary>
    /// Applies the same test as KeyElementPredicate: local name "key", any namespace,
    /// case-sensitive. The two singletons give equal results for every element.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyElementMatcher : FSharpFunc<XElement, bool>
    {
      internal static readonly KeyElementMatcher Instance = new KeyElementMatcher();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyElementMatcher()
      {
      }

      public override bool Invoke(XElement k)
      {
        return string.Equals(k.Name.LocalName, "key");
      }
    }

    /// <summary>
    /// Compares the path captured at construction with the path of the argument tuple, ordinally
    /// and ignoring the byte array. For example, with Prefix "a/b.xml", the argument ("a/c.xml",
    /// bytes) returns a negative number, and ("a/b.xml", other bytes) returns 0.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrdinalPathComparer : FSharpFunc<global::System.Tuple<string, byte[]>, int>
    {
      /// <summary>
      /// The captured path is always the left operand, so the sign tells whether the captured path
      /// sorts before (negative) or after (positive) the argument's path.
      /// </summary>
      public string Prefix;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OrdinalPathComparer(string a)
      {
        this.Prefix = a;
      }

      public override int Invoke(global::System.Tuple<string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        _ = tupledArg.Item2;
        return StringComparer.Ordinal.Compare(Prefix, item);
      }
    }

    /// <summary>
    /// The curried form of the path comparer. Calling Invoke(x) and then Invoke(y) on the result
    /// compares x.Item1 with y.Item1 ordinally, and both byte arrays are ignored.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrdinalPathComparerFactory : FSharpFunc<global::System.Tuple<string, byte[]>, FSharpFunc<global::System.Tuple<string, byte[]>, int>>
    {
      internal static readonly OrdinalPathComparerFactory Instance = new OrdinalPathComparerFactory();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OrdinalPathComparerFactory()
      {
      }

      public override FSharpFunc<global::System.Tuple<string, byte[]>, int> Invoke(global::System.Tuple<string, byte[]> tupledArg)
      {
        string text = tupledArg.Item1;
        byte[] array = tupledArg.Item2;
        return new OrdinalPathComparer(text);
      }
    }

    /// <summary>
    /// Keeps (path, bytes) entries unless the path is in excludedPaths or is flagged by the
    /// engine's managed supplementary-path check. A path ending in .rels is also dropped when it
    /// contains "_rels/". For example, "/aasx/_rels/a.xml.rels" gives false, "/a.rels" gives true
    /// and "/aasx/data.json" gives true unless it is excluded.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PackagePartFilter : FSharpFunc<global::System.Tuple<string, byte[]>, bool>
    {
      /// <summary>
      /// Membership follows the set's own comparer, so whether case matters depends on how the
      /// caller built this set.
      /// </summary>
      public HashSet<string> excludedPaths;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PackagePartFilter(HashSet<string> excludedPaths)
      {
        this.excludedPaths = excludedPaths;
      }

      public override bool Invoke(global::System.Tuple<string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        _ = tupledArg.Item2;
        // The cheap set lookup runs before the managed-path check, and either one alone excludes
        // the entry.
        if (!excludedPaths.Contains(item) && !AasxPackageEngine.isMelronorManagedSupplPath(item))
        {
          if (item.EndsWith(".rels", StringComparison.OrdinalIgnoreCase))
          {
            // The .rels suffix test ignores case, but "_rels/" is matched ordinally with a forward
            // slash. A path that uses backslashes or "_RELS/" is therefore kept.
            return !item.Contains("_rels/", StringComparison.Ordinal);
          }

          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Turns a dictionary entry into a (key, F# list) tuple by building an immutable F# list from
    /// the List&lt;string&gt; values, keeping their order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValueToListTuple : FSharpFunc<KeyValuePair<string, List<string>>, global::System.Tuple<string, FSharpList<string>>>
    {
      internal static readonly KeyValueToListTuple Instance = new KeyValueToListTuple();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyValueToListTuple()
      {
      }

      public override global::System.Tuple<string, FSharpList<string>> Invoke(KeyValuePair<string, List<string>> kv)
      {
        return new global::System.Tuple<string, FSharpList<string>>(kv.Key, SeqModule.ToList<string>(kv.Value));
      }
    }

    /// <summary>
    /// Repackages a string-to-string entry as a Tuple holding the same key and value, so F# code
    /// can pattern-match it as a pair.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPairToTuple : FSharpFunc<KeyValuePair<string, string>, global::System.Tuple<string, string>>
    {
      internal static readonly StringPairToTuple Instance = new StringPairToTuple();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPairToTuple()
      {
      }

      public override global::System.Tuple<string, string> Invoke(KeyValuePair<string, string> kv)
      {
        return new global::System.Tuple<string, string>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// Repackages the entry as a Tuple. The JsonArray is the same instance, so changes made through
    /// the tuple also show in the source dictionary.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonArrayKvToTuple : FSharpFunc<KeyValuePair<string, JsonArray>, global::System.Tuple<string, JsonArray>>
    {
      internal static readonly JsonArrayKvToTuple Instance = new JsonArrayKvToTuple();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonArrayKvToTuple()
      {
      }

      public override global::System.Tuple<string, JsonArray> Invoke(KeyValuePair<string, JsonArray> kv)
      {
        return new global::System.Tuple<string, JsonArray>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// Produces the same result as JsonArrayKvToTuple: a tuple sharing the entry's key and its
    /// JsonArray instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonArrayKvConverter : FSharpFunc<KeyValuePair<string, JsonArray>, global::System.Tuple<string, JsonArray>>
    {
      internal static readonly JsonArrayKvConverter Instance = new JsonArrayKvConverter();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonArrayKvConverter()
      {
      }

      public override global::System.Tuple<string, JsonArray> Invoke(KeyValuePair<string, JsonArray> kv)
      {
        return new global::System.Tuple<string, JsonArray>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// Produces the same result as StringPairToTuple: a (key, value) Tuple built from a string
    /// entry.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringKvToTuple : FSharpFunc<KeyValuePair<string, string>, global::System.Tuple<string, string>>
    {
      internal static readonly StringKvToTuple Instance = new StringKvToTuple();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringKvToTuple()
      {
      }

      public override global::System.Tuple<string, string> Invoke(KeyValuePair<string, string> kv)
      {
        return new global::System.Tuple<string, string>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// Repackages the entry as a Tuple. The JsonObject is the same instance, so edits made through
    /// either one affect both.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonObjectKvToTuple : FSharpFunc<KeyValuePair<string, JsonObject>, global::System.Tuple<string, JsonObject>>
    {
      internal static readonly JsonObjectKvToTuple Instance = new JsonObjectKvToTuple();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonObjectKvToTuple()
      {
      }

      public override global::System.Tuple<string, JsonObject> Invoke(KeyValuePair<string, JsonObject> kv)
      {
        return new global::System.Tuple<string, JsonObject>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// Produces the same result as the other JsonArray entry mappers: a tuple that shares the
    /// entry's JsonArray.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonArrayKvMapper : FSharpFunc<KeyValuePair<string, JsonArray>, global::System.Tuple<string, JsonArray>>
    {
      internal static readonly JsonArrayKvMapper Instance = new JsonArrayKvMapper();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonArrayKvMapper()
      {
      }

      public override global::System.Tuple<string, JsonArray> Invoke(KeyValuePair<string, JsonArray> kv)
      {
        return new global::System.Tuple<string, JsonArray>(kv.Key, kv.Value);
      }
    }

    /// <summary>
    /// The innermost step of a two-argument curried chain. It passes its string straight to the
    /// wrapped function and returns that result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToStringForwarder(FSharpFunc<string, string> clo2)
      {
        this.InnerFunc = clo2;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the wrapped curried function to the first string and wraps the partial result in
    /// StringToStringForwarder. Invoke(a).Invoke(b) therefore returns the same value as
    /// inner(a)(b).
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.InnerFunc = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> arg = InnerFunc.Invoke(arg10);
        return new StringToStringForwarder(arg);
      }
    }

    /// <summary>
    /// The last step under StringCurryLevel2. It forwards its string to the wrapped one-argument
    /// function unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder2 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToStringForwarder2(FSharpFunc<string, string> clo5)
      {
        this.InnerFunc = clo5;
      }

      public override string Invoke(string arg50)
      {
        return InnerFunc.Invoke(arg50);
      }
    }

    /// <summary>
    /// Peels one argument from a two-level curried function and wraps the remainder in
    /// StringToStringForwarder2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel2(FSharpFunc<string, FSharpFunc<string, string>> clo4)
      {
        this.InnerFunc = clo4;
      }

      public override FSharpFunc<string, string> Invoke(string arg40)
      {
        FSharpFunc<string, string> arg = InnerFunc.Invoke(arg40);
        return new StringToStringForwarder2(arg);
      }
    }

    /// <summary>
    /// Peels one argument from a three-level curried function and hands the remainder to
    /// StringCurryLevel2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3)
      {
        this.InnerFunc = clo3;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, string>> arg = InnerFunc.Invoke(arg30);
        return new StringCurryLevel2(arg);
      }
    }

    /// <summary>
    /// Peels one argument from a four-level curried function and hands the remainder to
    /// StringCurryLevel3.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarder3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2)
      {
        this.InnerFunc = clo2;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> arg = InnerFunc.Invoke(arg20);
        return new StringCurryLevel3(arg);
      }
    }

    /// <summary>
    /// The outer end of a five-argument chain. Each Invoke applies one string and wraps the rest,
    /// passing through StringForwarder3, StringCurryLevel3, StringCurryLevel2 and
    /// StringToStringForwarder2. The fifth argument then yields inner(a)(b)(c)(d)(e).
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo1)
      {
        this.InnerFunc = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> arg = InnerFunc.Invoke(arg10);
        return new StringForwarder3(arg);
      }
    }

    /// <summary>
    /// True when otherSys differs from targetSys and its id set contains the ref cell's current
    /// shell id. For example, with targetSys "A" and the cell holding "s1", ("B", {s1, s2}) gives
    /// true, ("A", {s1}) gives false and ("B", {s2}) gives false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SharedShellIdMatcher : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, bool>
    {
      /// <summary>
      /// The cell is read on each call rather than copied at construction, so changing its contents
      /// between calls changes which id is looked up.
      /// </summary>
      public FSharpRef<string> refShellId;

      public string targetSys;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SharedShellIdMatcher(FSharpRef<string> refShellId, string targetSys)
      {
        this.refShellId = refShellId;
        this.targetSys = targetSys;
      }

      public override bool Invoke(string otherSys, FSharpSet<string> ids)
      {
        if (!string.Equals(otherSys, targetSys))
        {
          // The target system is skipped first, so its own id set is never consulted, whether or
          // not it contains the id.
          return ids.Contains(refShellId.contents);
        }

        return false;
      }
    }

    /// <summary>
    /// The innermost step under StringCurryLevel5. It passes its string to the wrapped function
    /// unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder3 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringToStringForwarder3(FSharpFunc<string, string> clo5)
      {
        this.InnerFunc = clo5;
      }

      public override string Invoke(string arg50)
      {
        return InnerFunc.Invoke(arg50);
      }
    }

    /// <summary>
    /// Applies one string to the wrapped two-level function and wraps the result in
    /// StringToStringForwarder3.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel5(FSharpFunc<string, FSharpFunc<string, string>> clo4)
      {
        this.InnerFunc = clo4;
      }

      public override FSharpFunc<string, string> Invoke(string arg40)
      {
        FSharpFunc<string, string> arg = InnerFunc.Invoke(arg40);
        return new StringToStringForwarder3(arg);
      }
    }

    /// <summary>
    /// The outer end of a three-argument chain. Invoke(a).Invoke(b).Invoke(c) passes through
    /// StringCurryLevel5 and StringToStringForwarder3 and returns inner(a)(b)(c).
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLevel6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringCurryLevel6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3)
      {
        this.InnerFunc = clo3;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, string>> arg = InnerFunc.Invoke(arg30);
        return new StringCurryLevel5(arg);
      }
    }

    [global::System.Serializable]
    internal sealed partial class CurriedStage2Of4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      /// <summary>
      /// A four-level curried string function captured at construction. This class applies its
      /// arguments one at a time.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurriedStage2Of4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2)
      {
        this.InnerFunc = clo2;
      }
    }
  }
}
