/*
 * Holds the immutable Bundle record with its equality, hashing and printing, plus a set of small
 * F# function objects that filter asset paths, pick keys out of (path, Asset) pairs and read typed
 * values from System.Text.Json nodes. The path predicates split names by the "dsl/" and
 * "line-kit/dsl/" prefixes and the ".ds2" suffix. The JSON factories take a JsonObject, build a
 * typed reader through CreateStringReader, CreateIntReader or CreateDoubleReader, and wrap it so
 * it can be passed on as an F# function. The joint predicates compare numbers under a "state"
 * object, either against a fixed initial value or between neighbouring entries of a keys array.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Host
{
  public static partial class HostLibrary
  {
    internal sealed partial class Bundle : IEquatable<Bundle>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Each property returns one readonly backing field that is set once in the constructor. The
      /// CompilationMapping index (0 through 18) gives the field's position in the F# record and
      /// follows the constructor parameter order. Property names and field names differ (Files
      /// reads assetsByPath, ModelIds reads assetPathSet), so trace values by the getter body, not
      /// by the name.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, Asset> Files
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return assetsByPath;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> ModelIds
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return assetPathSet;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int ModelCount
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return count;
        }
      }

      /// <summary>
      /// An F# option: None is represented as null, so callers test IsSome or IsNone rather than
      /// comparing with zero.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal global::Microsoft.FSharp.Core.FSharpOption<int> Ds2Count
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ds2Count;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal string ManifestSha256
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return manifestSha256;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal JsonObject ManifestMeta
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return manifest2;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      internal JsonArray CatalogItems
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return catalogItems;
        }
      }

      /// <summary>
      /// FSharpMap lookups and iteration use F# structural comparison, which is ordinal for
      /// strings, so keys are case-sensitive and enumerate in ordinal order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, JsonObject> CatalogById
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return catalogById;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, Asset> Thumbnails
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return assetsByRelativePath;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, JsonObject> OpenById
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return indexByPath;
        }
      }

      /// <summary>
      /// FSharpList keeps the order in which the pairs were built, unlike the FSharpMap properties,
      /// which enumerate in key order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
      internal global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> CategoryCounts
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return categoryCounts;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
      internal string Health
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return health;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
      internal string ScriptPolicy
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return prefix2;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
      internal string LineScriptPolicy
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return lineScriptPolicy;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, string> LineDocumentPolicies
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return aliases;
        }
      }

      /// <summary>
      /// FSharpSet membership uses the same ordinal comparison, so "A" and "a" are separate
      /// members.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> LinePrefabIds
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return allowedExtensions;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> ExperimentalCapabilities
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return excludedPaths;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
      internal global::Microsoft.FSharp.Collections.FSharpSet<string> CrankCapabilities
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return ignoredPaths;
        }
      }

      /// <summary>
      /// Optional object; None (null) when there is no value.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
      internal global::Microsoft.FSharp.Core.FSharpOption<JsonObject> OpenIndex
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return fallbackManifest;
        }
      }

      /// <summary>
      /// DynamicDependency keeps every public and non-public field and property of Bundle from
      /// being trimmed, so reflection-based "%A" printing in ToString still finds them. Arguments
      /// are stored exactly as passed with no null or consistency checks; for instance modelCount
      /// is not derived from modelIds.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Bundle))]
      internal Bundle(global::Microsoft.FSharp.Collections.FSharpMap<string, Asset> files, global::Microsoft.FSharp.Collections.FSharpSet<string> modelIds, int modelCount, global::Microsoft.FSharp.Core.FSharpOption<int> ds2Count, string manifestSha256, JsonObject manifestMeta, JsonArray catalogItems, global::Microsoft.FSharp.Collections.FSharpMap<string, JsonObject> catalogById, global::Microsoft.FSharp.Collections.FSharpMap<string, Asset> thumbnails, global::Microsoft.FSharp.Collections.FSharpMap<string, JsonObject> openById, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> categoryCounts, string health, string scriptPolicy, string lineScriptPolicy, global::Microsoft.FSharp.Collections.FSharpMap<string, string> lineDocumentPolicies, global::Microsoft.FSharp.Collections.FSharpSet<string> linePrefabIds, global::Microsoft.FSharp.Collections.FSharpSet<string> experimentalCapabilities, global::Microsoft.FSharp.Collections.FSharpSet<string> crankCapabilities, global::Microsoft.FSharp.Core.FSharpOption<JsonObject> openIndex)
      {
        // Assignments follow parameter order; parameter names match the property names, not the
        // backing field names.
        assetsByPath = files;
        assetPathSet = modelIds;
        count = modelCount;
        this.ds2Count = ds2Count;
        this.manifestSha256 = manifestSha256;
        manifest2 = manifestMeta;
        this.catalogItems = catalogItems;
        this.catalogById = catalogById;
        assetsByRelativePath = thumbnails;
        indexByPath = openById;
        this.categoryCounts = categoryCounts;
        this.health = health;
        prefix2 = scriptPolicy;
        this.lineScriptPolicy = lineScriptPolicy;
        aliases = lineDocumentPolicies;
        allowedExtensions = linePrefabIds;
        excludedPaths = experimentalCapabilities;
        ignoredPaths = crankCapabilities;
        fallbackManifest = openIndex;
      }

      public override string ToString()
      {
        // "%+A" prints the record structurally with field names and nested values; the format
        // object and printing function are built again on every call.
        return PrintFormatToString<FSharpFunc<Bundle, string>>(new PrintfFormat<FSharpFunc<Bundle, string>, Unit, string, string, Bundle>("%+A")).Invoke(this);
      }

      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        // Delegates to HashBundle with the caller's comparer; the trailing null is passed through
        // as given.
        return HashBundle(comp, this, null);
      }

      public sealed override int GetHashCode()
      {
        // Routes through F#'s generic equality comparer so the parameterless hash agrees with the
        // comparer overload under default equality, as Equals(object) requires.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares field by field and stops early: the asset map first, then the model-id set, and
      /// only when both match does BundleEqualsWithComparer give the answer. A null argument
      /// returns false instead of throwing.
      /// </summary>
      internal bool Equals(Bundle obj, global::System.Collections.IEqualityComparer comp)
      {
        if (obj != null)
        {
          // Structural comparison of the two maps, passing comp down for nested equality of keys
          // and values.
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, Asset>>(comp, assetsByPath, obj.assetsByPath))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, assetPathSet, obj.assetPathSet))
            {
              return BundleEqualsWithComparer(this, obj, comp, null);
            }

            return false;
          }

          return false;
        }

        return false;
      }

      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        // The type test fails for null and for any non-Bundle object, so both return false.
        if (obj is Bundle bundle)
        {
          return Equals(bundle, comp);
        }

        return false;
      }

      public bool Equals(Bundle obj)
      {
        if (obj != null)
        {
          // Default equality hands off directly to BundleEqualsChecked, without the map and set
          // pre-checks of the comparer overload.
          return BundleEqualsChecked(this, obj, null);
        }

        return false;
      }

      public sealed override bool Equals(object obj)
      {
        if (obj is Bundle bundle)
        {
          return Equals(bundle);
        }

        return false;
      }
    }

    /// <summary>
    /// Matches .ds2 files under line-kit/dsl/. The prefix test is ordinal and case-sensitive while
    /// the extension test ignores case: "line-kit/dsl/a.DS2" passes, but "Line-Kit/dsl/a.ds2" and
    /// "line-kit/dsl/a.txt" do not. A null name throws NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class LineKitDslPathPredicate : FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LineKitDslPathPredicate()
      {
      }

      public override bool Invoke(string name)
      {
        if (name.StartsWith("line-kit/dsl/", StringComparison.Ordinal))
        {
          return name.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase);
        }

        return false;
      }

      /// <summary>
      /// Stateless, so one shared instance can be reused in place of allocating new ones.
      /// </summary>
      internal static readonly LineKitDslPathPredicate Instance = new LineKitDslPathPredicate();
    }

    /// <summary>
    /// Projects a (path, Asset) pair to its path so entries can be keyed or compared by path; the
    /// Asset is ignored.
    /// </summary>
    [Serializable]
    internal sealed class TupleKeySelector : FSharpFunc<global::System.Tuple<string, Asset>, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TupleKeySelector()
      {
      }

      public override string Invoke(global::System.Tuple<string, Asset> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly TupleKeySelector Instance = new TupleKeySelector();
    }

    /// <summary>
    /// Accepts any name ending in .ds2, ignoring case. When hasLineComposition is true it also
    /// rejects names under the ordinal prefix line-kit/dsl/, making it the complement of
    /// LineKitDslPathPredicate among .ds2 names: with the flag set, "line-kit/dsl/x.ds2" is false
    /// here and true there, while "dsl/x.ds2" is true here and false there. With the flag cleared
    /// both names pass.
    /// </summary>
    [Serializable]
    internal sealed class Ds2FilterPredicate : FSharpFunc<string, bool>
    {
      /// <summary>
      /// Fixed at construction; because the result depends on it, there is no shared Instance and
      /// each flag value needs its own object.
      /// </summary>
      public readonly bool hasLineComposition;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Ds2FilterPredicate(bool hasLineComposition)
      {
        this.hasLineComposition = hasLineComposition;
      }

      public override bool Invoke(string name)
      {
        bool result;
        
        if (name.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
        {
          if (hasLineComposition)
          {
            result = !name.StartsWith("line-kit/dsl/", StringComparison.Ordinal);
            
          }
          else
          {
            result = true;
            
          }
          
        }
        else
        {
          result = false;
          
        }
        
        return result;
      }
    }

    /// <summary>
    /// Same projection as TupleKeySelector: returns the path from a (path, Asset) pair and ignores
    /// the Asset.
    /// </summary>
    [Serializable]
    internal sealed class EntryKeySelector : FSharpFunc<global::System.Tuple<string, Asset>, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EntryKeySelector()
      {
      }

      public override string Invoke(global::System.Tuple<string, Asset> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly EntryKeySelector Instance = new EntryKeySelector();
    }

    /// <summary>
    /// Curried two-argument test over a name and an Asset in which only the name matters.
    /// "line-kit/dsl/x.ds2" fails because it does not begin with "dsl/", and "DSL/x" fails because
    /// the ordinal check is case-sensitive.
    /// </summary>
    [Serializable]
    internal sealed class DslPathPredicate : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, Asset, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DslPathPredicate()
      {
      }

      public override bool Invoke(string name, Asset asset)
      {
        return name.StartsWith("dsl/", StringComparison.Ordinal);
      }

      internal static readonly DslPathPredicate Instance = new DslPathPredicate();
    }

    /// <summary>
    /// True when the item is a JSON object that has a "ds2" property, even if that property's value
    /// is null. AsObject throws InvalidOperationException for arrays and plain values, and a null
    /// item throws NullReferenceException, so every item must be an object.
    /// </summary>
    [Serializable]
    internal sealed class HasDs2KeyPredicate : FSharpFunc<JsonNode, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal HasDs2KeyPredicate()
      {
      }

      public override bool Invoke(JsonNode item)
      {
        return item.AsObject().ContainsKey("ds2");
      }

      internal static readonly HasDs2KeyPredicate Instance = new HasDs2KeyPredicate();
    }

    /// <summary>
    /// Reads a string property of the captured node by name. A missing property yields a null node
    /// and thus a NullReferenceException, and a value that is not a JSON string makes GetValue
    /// throw; no default is substituted.
    /// </summary>
    [Serializable]
    internal sealed class NodeStringReader : FSharpFunc<string, string>
    {
      public readonly JsonNode node;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NodeStringReader(JsonNode node)
      {
        this.node = node;
      }

      public override string Invoke(string name)
      {
        return node[name].GetValue<string>();
      }
    }

    /// <summary>
    /// Same lookup as NodeStringReader, but converted to int: 3 reads as 3, while 3.5 or the string
    /// "3" makes GetValue throw, and a missing name throws NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class IntFieldReader : FSharpFunc<string, int>
    {
      public readonly JsonNode node;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntFieldReader(JsonNode node)
      {
        this.node = node;
      }

      public override int Invoke(string name)
      {
        return node[name].GetValue<int>();
      }
    }

    /// <summary>
    /// Reads a numeric property as a double; an integer such as 2 comes back as 2.0. A missing name
    /// throws NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class DoubleFieldReader : FSharpFunc<string, double>
    {
      public readonly JsonNode node;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DoubleFieldReader(JsonNode node)
      {
        this.node = node;
      }

      public override double Invoke(string name)
      {
        return node[name].GetValue<double>();
      }
    }

    /// <summary>
    /// Flags Unicode control characters (U+0000 to U+001F and U+007F to U+009F): '\n' and '\t' give
    /// true, while space and letters give false. Format characters such as the zero-width space are
    /// not control characters and give false.
    /// </summary>
    [Serializable]
    internal sealed class ControlCharFilter : FSharpFunc<char, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ControlCharFilter()
      {
      }

      public override bool Invoke(char c)
      {
        return char.IsControl(c);
      }

      internal static readonly ControlCharFilter Instance = new ControlCharFilter();
    }

    /// <summary>
    /// Passes each key straight through to the wrapped function and returns its result unchanged;
    /// it keeps no state of its own.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringFuncWrapper(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string key)
      {
        return inner.Invoke(key);
      }
    }

    /// <summary>
    /// Turns a JsonObject into a string lookup by calling CreateStringReader and wrapping the
    /// result in StringFuncWrapper; each call builds a new reader and a new wrapper.
    /// </summary>
    [Serializable]
    internal sealed class JsonStringLookupFactory : FSharpFunc<JsonObject, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonStringLookupFactory()
      {
      }

      public override FSharpFunc<string, string> Invoke(JsonObject json)
      {
        return new StringFuncWrapper(CreateStringReader(json));
      }

      internal static readonly JsonStringLookupFactory Instance = new JsonStringLookupFactory();
    }

    /// <summary>
    /// Maps a (first, second) string pair to (second, 0) and drops the first element: ("k",
    /// "Props") becomes ("Props", 0). The zero gives the same (string, int) shape as
    /// CategoryCounts; no counting happens here.
    /// </summary>
    [Serializable]
    internal sealed class TupleToCountPairMapper : FSharpFunc<global::System.Tuple<string, string>, global::System.Tuple<string, int>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TupleToCountPairMapper()
      {
      }

      public override global::System.Tuple<string, int> Invoke(global::System.Tuple<string, string> tupledArg)
      {
        string name = tupledArg.Item2;

        return new global::System.Tuple<string, int>(name, 0);
      }

      internal static readonly TupleToCountPairMapper Instance = new TupleToCountPairMapper();
    }

    /// <summary>
    /// Forwards to the wrapped int lookup without changing key or result.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapper : FSharpFunc<string, int>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpFunc<string, int> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntFuncWrapper(FSharpFunc<string, int> inner)
      {
        this.inner = inner;
      }

      public override int Invoke(string key)
      {
        return inner.Invoke(key);
      }
    }

    /// <summary>
    /// Builds an int lookup for the given object with CreateIntReader and wraps it in
    /// IntFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class JsonIntLookupFactory : FSharpFunc<JsonObject, FSharpFunc<string, int>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonIntLookupFactory()
      {
      }

      public override FSharpFunc<string, int> Invoke(JsonObject json)
      {
        return new IntFuncWrapper(CreateIntReader(json));
      }

      internal static readonly JsonIntLookupFactory Instance = new JsonIntLookupFactory();
    }

    /// <summary>
    /// Forwards to the wrapped int lookup, the same way IntFuncWrapper does.
    /// </summary>
    [Serializable]
    internal sealed class IntLookupWrapper : FSharpFunc<string, int>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpFunc<string, int> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntLookupWrapper(FSharpFunc<string, int> inner)
      {
        this.inner = inner;
      }

      public override int Invoke(string key)
      {
        return inner.Invoke(key);
      }
    }

    /// <summary>
    /// Works like JsonIntLookupFactory but wraps the CreateIntReader result in IntLookupWrapper;
    /// both forward every call to that reader.
    /// </summary>
    [Serializable]
    internal sealed class JsonIntLookupFactoryAlt : FSharpFunc<JsonObject, FSharpFunc<string, int>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonIntLookupFactoryAlt()
      {
      }

      public override FSharpFunc<string, int> Invoke(JsonObject json)
      {
        return new IntLookupWrapper(CreateIntReader(json));
      }

      internal static readonly JsonIntLookupFactoryAlt Instance = new JsonIntLookupFactoryAlt();
    }

    /// <summary>
    /// Tests membership in the set captured at construction. F# set lookup on strings is ordinal,
    /// so "A.ds2" and "a.ds2" count as different values.
    /// </summary>
    [Serializable]
    internal sealed class SetMembershipPredicate : FSharpFunc<string, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpSet<string> objectArg;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SetMembershipPredicate(FSharpSet<string> objectArg)
      {
        this.objectArg = objectArg;
      }

      public override bool Invoke(string value)
      {
        return objectArg.Contains(value);
      }
    }

    /// <summary>
    /// Lets every entry outside "dsl/" through and keeps a "dsl/" entry only if its name is in
    /// paths or in dslExtraPaths. With paths = {"dsl/a.ds2"} and dslExtraPaths = {"dsl/b.ds2"}:
    /// "dsl/a.ds2" and "dsl/b.ds2" pass, "dsl/c.ds2" fails, and "models/c.glb" passes without any
    /// set being consulted.
    /// </summary>
    [Serializable]
    internal sealed class DslPathAllowPredicate : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, Asset, bool>
    {
      /// <summary>
      /// Both sets sit in F# ref cells that are read on every Invoke, so assigning new contents
      /// after construction changes what the predicate accepts.
      /// </summary>
      public readonly FSharpRef<FSharpSet<string>> paths;

      public readonly FSharpRef<FSharpSet<string>> dslExtraPaths;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DslPathAllowPredicate(FSharpRef<FSharpSet<string>> paths, FSharpRef<FSharpSet<string>> dslExtraPaths)
      {
        this.paths = paths;
        this.dslExtraPaths = dslExtraPaths;
      }

      public override bool Invoke(string name, Asset asset)
      {
        bool result;
        
        if (name.StartsWith("dsl/", StringComparison.Ordinal))
        {
          // paths is checked first, and dslExtraPaths only when the name is not found there.
          if (paths.contents.Contains(name))
          {
            result = true;
            
          }
          else
          {
            result = dslExtraPaths.contents.Contains(name);
            
          }
          
        }
        else
        {
          result = true;
          
        }
        
        return result;
      }
    }

    [Serializable]
    internal sealed class StringLookupWrapper : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringLookupWrapper(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      public override string Invoke(string key)
      {
        return inner.Invoke(key);
      }
    }

    [Serializable]
    internal sealed class JsonStringLookupFactoryAlt : FSharpFunc<JsonObject, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonStringLookupFactoryAlt()
      {
      }

      public override FSharpFunc<string, string> Invoke(JsonObject json)
      {
        return new StringLookupWrapper(CreateStringReader(json));
      }

      internal static readonly JsonStringLookupFactoryAlt Instance = new JsonStringLookupFactoryAlt();
    }

    /// <summary>
    /// Reads the "id" property as a string. A missing id throws NullReferenceException, and a
    /// non-string id makes GetValue throw.
    /// </summary>
    [Serializable]
    internal sealed class JsonIdReader : FSharpFunc<JsonNode, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JsonIdReader()
      {
      }

      public override string Invoke(JsonNode item)
      {
        return item["id"].GetValue<string>();
      }

      internal static readonly JsonIdReader Instance = new JsonIdReader();
    }

    /// <summary>
    /// False for NaN and for positive or negative infinity; true for every other double, including
    /// zero and negative values.
    /// </summary>
    [Serializable]
    internal sealed class FiniteDoublePredicate : FSharpFunc<double, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FiniteDoublePredicate()
      {
      }

      public override bool Invoke(double d)
      {
        return double.IsFinite(d);
      }

      internal static readonly FiniteDoublePredicate Instance = new FiniteDoublePredicate();
    }

    /// <summary>
    /// Forwards to the wrapped double lookup without changing key or result.
    /// </summary>
    [Serializable]
    internal sealed class DoubleLookupWrapper : FSharpFunc<string, double>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public readonly FSharpFunc<string, double> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DoubleLookupWrapper(FSharpFunc<string, double> inner)
      {
        this.inner = inner;
      }

      public override double Invoke(string key)
      {
        return inner.Invoke(key);
      }
    }

    /// <summary>
    /// Creates a double lookup for the object with CreateDoubleReader and wraps it in
    /// DoubleLookupWrapper.
    /// </summary>
    [Serializable]
    internal sealed class DoubleLookupFactory : FSharpFunc<JsonObject, FSharpFunc<string, double>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DoubleLookupFactory()
      {
      }

      public override FSharpFunc<string, double> Invoke(JsonObject json)
      {
        return new DoubleLookupWrapper(CreateDoubleReader(json));
      }

      internal static readonly DoubleLookupFactory Instance = new DoubleLookupFactory();
    }

    /// <summary>
    /// For a key node, reads key["state"][jointId] as a double and reports whether it differs from
    /// initial. The comparison is exact: initial 0.0 with state 0.5 gives true, 0.0 with 0.0 gives
    /// false, and a NaN state gives true because NaN equals nothing. A missing state or joint entry
    /// throws NullReferenceException.
    /// </summary>
    [Serializable]
    internal sealed class JointStateChangedPredicate : FSharpFunc<JsonNode, bool>
    {
      public readonly string jointId;

      public readonly double initial;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JointStateChangedPredicate(string jointId, double initial)
      {
        this.jointId = jointId;
        this.initial = initial;
      }

      public override bool Invoke(JsonNode key)
      {
        JsonNode state = key["state"];
        
        return !(state[jointId].GetValue<double>() == initial);
      }
    }

    /// <summary>
    /// For a joint node, reads its id and compares that joint's value in keys[index - 1].state with
    /// its value in keys[index].state, returning true when they differ. index must lie between 1
    /// and keys.Count - 1; index 0 asks for keys[-1] and throws ArgumentOutOfRangeException.
    /// Example: a previous value of 0.25 and a current value of 0.75 give true.
    /// </summary>
    [Serializable]
    internal sealed class JointStateDeltaPredicate : FSharpFunc<JsonNode, bool>
    {
      public readonly JsonArray keys;

      public readonly int index;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JointStateDeltaPredicate(JsonArray keys, int index)
      {
        this.keys = keys;
        this.index = index;
      }

      public override bool Invoke(JsonNode joint)
      {
        string jointId = joint["id"].GetValue<string>();
        JsonNode state = keys[index - 1]["state"];
        
        double previous = state[jointId].GetValue<double>();
        
        // The state variable is reused for the current key only after the previous value has been
        // read from it.
        state = keys[index]["state"];
        
        return !(previous == state[jointId].GetValue<double>());
      }
    }

    [Serializable]
    internal sealed partial class JointKeysFilter : FSharpFunc<JsonNode, bool>
    {
      /// <summary>
      /// Holds a keys array and a position in it, the same pair of values that
      /// JointStateDeltaPredicate captures.
      /// </summary>
      public readonly JsonArray keys;

      public readonly int index;
    }
  }
}
