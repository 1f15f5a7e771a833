/*
 * F# function objects that repository helpers pass to MapModule and SeqModule functions. Each type
 * keeps a few captured values in public fields and does its work in Invoke. The types fall into
 * curried string wrappers, predicates and choosers over JSON nodes, shells and submodels, and
 * projections out of key/value pairs. ChangedFileFilter, the lookup types and ShellFallbackFinder
 * read maps from a shared TriPlaneAasRepository (shells, submodels, studioForeignFiles, fileSha)
 * each time Invoke runs. The types built without a constructor need their Repository field
 * assigned before the first Invoke, or reading the map throws NullReferenceException.
 */
#pragma warning disable 3066
namespace AasRepositoryHelpers
{
  using System;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO.Compression;
  using System.Net.Http;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using Microsoft.FSharp.Reflection;
  using Melronor.Aas;
  internal static partial class AasFunctions
  {
    /// <summary>
    /// Wraps a curried two-string function so the second argument goes through
    /// StringFuncForwarderA. For any a and b, applying it as f.Invoke(a).Invoke(b) gives the same
    /// string as Inner.Invoke(a).Invoke(b).
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairA : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairA(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        // The inner function is applied to the first argument at once, so any work it does then
        // happens here, not when the second argument arrives.
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderA(next));
      }
    }

    /// <summary>
    /// Chooser over JSON nodes that returns the node as a JsonObject only when its idShort property
    /// equals parentShort. A null node returns null, which F# reads as None, so null entries in a
    /// JsonArray are skipped without throwing.
    /// </summary>
    [Serializable]
    internal sealed class IdShortMatcher : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
    {
      public string parentShort;
      [DebuggerNonUserCode]
      internal IdShortMatcher(string parentShort)
      {
          this.parentShort = parentShort;
      }

      public override FSharpOption<JsonObject> Invoke(JsonNode n)
      {
        if (object.Equals(n, null))
        {
          return null;
        }
        // AsObject throws InvalidOperationException for arrays and primitive values, so the
        // sequence being filtered must hold only objects or nulls.
        JsonObject obj = n.AsObject();
        string idShort;
        {
          // A missing idShort key and a JSON null value both leave the default in place, so
          // neither case throws.
          string value = "";
          if (obj.ContainsKey("idShort"))
          {
            JsonNode idShortNode = obj["idShort"];
            if (!object.Equals(idShortNode, null))
            {
              // GetValue<string> throws if idShort holds a number, boolean or object rather than a
              // string.
              value = obj["idShort"].GetValue<string>();
            }
          }
          idShort = value;
        }
        // Ordinal comparison is case- and culture-sensitive: an idShort of "Motor" does not match
        // a parentShort of "motor".
        if (string.Equals(idShort, this.parentShort, StringComparison.Ordinal))
        {
          return FSharpOption<JsonObject>.Some(obj);
        }
        return null;
      }
    }

    /// <summary>
    /// Second stage of CurriedStringPairA and CurriedStringPairB, passing the remaining argument
    /// straight to the partly applied inner function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderA : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarderA(FSharpFunc<string, string> inner)
      {
          this.Inner = inner;
      }

      public override string Invoke(string second)
      {
        return this.Inner.Invoke(second);
      }
    }

    /// <summary>
    /// Same shape as CurriedStringPairA, and it also hands its second stage to
    /// StringFuncForwarderA.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairB : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairB(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderA(next));
      }
    }

    /// <summary>
    /// Predicate that keeps every string other than smId. string.Equals here is ordinal, and a null
    /// input against a non-null smId counts as different, so it is kept.
    /// </summary>
    [Serializable]
    internal sealed class NotEqualToIdFilter : FSharpFunc<string, bool>
    {
      public string smId;
      [DebuggerNonUserCode]
      internal NotEqualToIdFilter(string smId)
      {
          this.smId = smId;
      }

      public override bool Invoke(string x)
      {
        return !string.Equals(x, this.smId);
      }
    }

    /// <summary>
    /// Deferred parse: the raw text is stored at construction and only parsed when Invoke is called
    /// with unit. The result is a one-element sequence.
    /// </summary>
    [Serializable]
    internal sealed class RawJsonParser : FSharpFunc<Unit, IEnumerable<JsonObject>>
    {
      public string raw;
      [DebuggerNonUserCode]
      internal RawJsonParser(string raw)
      {
          this.raw = raw;
      }

      public override IEnumerable<JsonObject> Invoke(Unit unit)
      {
        string text = this.raw;
        JsonNodeOptions? nodeOptions = default(JsonNodeOptions?);
        JsonDocumentOptions documentOptions = default(JsonDocumentOptions);
        // Malformed text throws JsonException, and a root that is an array or scalar makes
        // AsObject throw InvalidOperationException. Both escape to the caller, so it needs its own
        // error handler, such as EmptyJsonOnError.
        return SeqModule.Singleton<JsonObject>(JsonNode.Parse(text, nodeOptions, documentOptions).AsObject());
      }
    }

    /// <summary>
    /// Error handler that turns any exception into an empty sequence of objects. It ignores the
    /// exception, so a caller gets no signal about what failed.
    /// </summary>
    [Serializable]
    internal sealed class EmptyJsonOnError : FSharpFunc<Exception, IEnumerable<JsonObject>>
    {
      [DebuggerNonUserCode]
      internal EmptyJsonOnError()
      {
      }

      public override IEnumerable<JsonObject> Invoke(Exception error)
      {
        return SeqModule.Empty<JsonObject>();
      }

      /// <summary>
      /// The type has no state, so this single shared instance is enough for every call.
      /// </summary>
      internal static readonly AasFunctions.EmptyJsonOnError Instance = new AasFunctions.EmptyJsonOnError();
    }

    /// <summary>
    /// Predicate over (path, content) pairs that picks files changed since the previous snapshot.
    /// The snapshot maps each path to (hash, length, optional bytes).
    /// </summary>
    [Serializable]
    internal sealed class ChangedFileFilter : FSharpFunc<Tuple<string, byte[]>, bool>
    {
      public TriPlaneAasRepository Repository;
      public FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> previous;
      [DebuggerNonUserCode]
      internal ChangedFileFilter(TriPlaneAasRepository repository, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>> previous)
      {
          this.Repository = repository;
          this.previous = previous;
      }

      public override bool Invoke(Tuple<string, byte[]> pair)
      {
        string path = pair.Item1;
        byte[] content = pair.Item2;
        // A path absent from the previous snapshot returns false at the end, so newly added files
        // are never reported as changed here.
        FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> known = MapModule.TryFind<string, Tuple<string, int, FSharpOption<byte[]>>>(path, this.previous);
        if (FSharpOption<Tuple<string, int, FSharpOption<byte[]>>>.get_IsSome(known))
        {
          FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> entry = known;
          int knownLength = entry.Value.Item2;
          string knownSha = entry.Value.Item1;
          // The hash is recomputed with the repository's fileSha on every call and compared
          // ordinally with the stored hash. A mismatch alone is enough to report a change.
          if (!string.Equals(knownSha, this.Repository.fileSha(content)))
          {
            return true;
          }
          // With equal hashes the length still decides. For example, a stored length of 10 and a
          // 10-byte content gives false, while 12 bytes gives true.
          return !(knownLength == content.Length);
        }
        return false;
      }
    }

    /// <summary>
    /// Second stage for CurriedStringPairC; it only forwards the argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderB : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarderB(FSharpFunc<string, string> inner)
      {
          this.Inner = inner;
      }

      public override string Invoke(string second)
      {
        return this.Inner.Invoke(second);
      }
    }

    /// <summary>
    /// Curried wrapper like CurriedStringPairA, but its second stage is StringFuncForwarderB.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairC : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairC(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderB(next));
      }
    }

    /// <summary>
    /// Chooser over (shellId, shell) pairs that returns the shell id when ContainsSmIdInList finds
    /// smId among the shell's submodel references. Otherwise it returns None, so picking through
    /// all shells gives the ids of those that reference the submodel.
    /// </summary>
    [Serializable]
    internal sealed class ShellIdSelectorA : FSharpFunc<Tuple<string, AasShellDoc>, FSharpOption<string>>
    {
      public string smId;
      [DebuggerNonUserCode]
      internal ShellIdSelectorA(string smId)
      {
          this.smId = smId;
      }

      public override FSharpOption<string> Invoke(Tuple<string, AasShellDoc> pair)
      {
        string shellId = pair.Item1;
        AasShellDoc shell = pair.Item2;
        FSharpList<string> submodelRefs = shell.submodelRefsValue;
        if (AasFunctions.ContainsSmIdInList<string>(this.smId, this.smId, submodelRefs))
        {
          return FSharpOption<string>.Some(shellId);
        }
        return null;
      }
    }

    /// <summary>
    /// Projects the shell id out of a (shellId, foreign-file map) pair; one shared stateless
    /// instance serves all callers.
    /// </summary>
    [Serializable]
    internal sealed class TupleFirstItem : FSharpFunc<Tuple<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>, string>
    {
      [DebuggerNonUserCode]
      internal TupleFirstItem()
      {
      }

      public override string Invoke(Tuple<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> pair)
      {
        return pair.Item1;
      }

      internal static readonly AasFunctions.TupleFirstItem Instance = new AasFunctions.TupleFirstItem();
    }

    /// <summary>
    /// Takes a shell id, fetches that shell's foreign-file map from studioForeignFiles, and
    /// searches it with FindFileByNormPath using normPath. There is no constructor, so Repository
    /// and normPath must be assigned before use.
    /// </summary>
    [Serializable]
    internal sealed class ForeignFileLookup : FSharpFunc<string, FSharpOption<Tuple<string, int, FSharpOption<byte[]>>>>
    {
      public TriPlaneAasRepository Repository;
      public string normPath;
      public override FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> Invoke(string shId)
      {
        // The repository field is read on each call, so the lookup sees whatever map the
        // repository holds at that moment.
        FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> files = MapModule.TryFind<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>(shId, this.Repository.studioForeignFiles);
        if (!FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>.get_IsSome(files))
        {
          // A shell with no foreign-file entry gives None without searching.
          return null;
        }
        FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> found = files;
        return AasFunctions.FindFileByNormPath(this.normPath, found.Value);
      }
    }

    /// <summary>
    /// Second stage for CurriedStringPairD; it only forwards the argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderC : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarderC(FSharpFunc<string, string> inner)
      {
          this.Inner = inner;
      }

      public override string Invoke(string second)
      {
        return this.Inner.Invoke(second);
      }
    }

    /// <summary>
    /// Curried wrapper that hands its second stage to StringFuncForwarderC.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairD(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderC(next));
      }
    }

    /// <summary>
    /// Second stage for CurriedStringPairE; it only forwards the argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderD : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarderD(FSharpFunc<string, string> inner)
      {
          this.Inner = inner;
      }

      public override string Invoke(string second)
      {
        return this.Inner.Invoke(second);
      }
    }

    /// <summary>
    /// Curried wrapper that hands its second stage to StringFuncForwarderD.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairE : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairE(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderD(next));
      }
    }

    /// <summary>
    /// Second stage for CurriedStringPairF; it only forwards the argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderE : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringFuncForwarderE(FSharpFunc<string, string> inner)
      {
          this.Inner = inner;
      }

      public override string Invoke(string second)
      {
        return this.Inner.Invoke(second);
      }
    }

    /// <summary>
    /// Curried wrapper that hands its second stage to StringFuncForwarderE.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairF : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringPairF(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
          this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string first)
      {
        FSharpFunc<string, string> next = this.Inner.Invoke(first);
        return (new AasFunctions.StringFuncForwarderE(next));
      }
    }

    /// <summary>
    /// Same chooser as ShellIdSelectorA, but membership is decided by ContainsIdentifierInList, so
    /// the two can disagree on which shells match.
    /// </summary>
    [Serializable]
    internal sealed class ShellIdSelectorB : FSharpFunc<Tuple<string, AasShellDoc>, FSharpOption<string>>
    {
      public string smId;
      [DebuggerNonUserCode]
      internal ShellIdSelectorB(string smId)
      {
          this.smId = smId;
      }

      public override FSharpOption<string> Invoke(Tuple<string, AasShellDoc> pair)
      {
        string shellId = pair.Item1;
        AasShellDoc shell = pair.Item2;
        FSharpList<string> submodelRefs = shell.submodelRefsValue;
        if (AasFunctions.ContainsIdentifierInList<string>(this.smId, this.smId, submodelRefs))
        {
          return FSharpOption<string>.Some(shellId);
        }
        return null;
      }
    }

    /// <summary>
    /// Predicate that drops null, empty and whitespace-only strings; one shared instance is kept.
    /// </summary>
    [Serializable]
    internal sealed class NonBlankFilter : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal NonBlankFilter()
      {
      }

      public override bool Invoke(string s)
      {
        return !string.IsNullOrWhiteSpace(s);
      }

      internal static readonly AasFunctions.NonBlankFilter Instance = new AasFunctions.NonBlankFilter();
    }

    /// <summary>
    /// Variant of ForeignFileLookup that matches on the unnormalised path through
    /// FindFileByRawPath, which takes the map first and the path second. Its constructor sets both
    /// fields.
    /// </summary>
    [Serializable]
    internal sealed class ForeignFileEntryLookup : FSharpFunc<string, FSharpOption<Tuple<string, int, FSharpOption<byte[]>>>>
    {
      public TriPlaneAasRepository Repository;
      public string path;
      [DebuggerNonUserCode]
      internal ForeignFileEntryLookup(TriPlaneAasRepository repository, string path)
      {
          this.Repository = repository;
          this.path = path;
      }

      public override FSharpOption<Tuple<string, int, FSharpOption<byte[]>>> Invoke(string sid)
      {
        FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> files = MapModule.TryFind<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>(sid, this.Repository.studioForeignFiles);
        if (!FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>.get_IsSome(files))
        {
          return null;
        }
        FSharpOption<FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> found = files;
        return AasFunctions.FindFileByRawPath(found.Value, this.path);
      }
    }

    /// <summary>
    /// Looks a shell up by its exact map key. An unknown key gives None, and Repository must be set
    /// first because there is no constructor.
    /// </summary>
    [Serializable]
    internal sealed class ShellLookup : FSharpFunc<string, FSharpOption<AasShellDoc>>
    {
      public TriPlaneAasRepository Repository;
      public override FSharpOption<AasShellDoc> Invoke(string k)
      {
        return MapModule.TryFind<string, AasShellDoc>(k, this.Repository.shells);
      }
    }

    /// <summary>
    /// Projects the shell document out of a (key, shell) pair, dropping the key.
    /// </summary>
    [Serializable]
    internal sealed class ShellFromTuple : FSharpFunc<Tuple<string, AasShellDoc>, AasShellDoc>
    {
      [DebuggerNonUserCode]
      internal ShellFromTuple()
      {
      }

      public override AasShellDoc Invoke(Tuple<string, AasShellDoc> pair)
      {
        return pair.Item2;
      }

      internal static readonly AasFunctions.ShellFromTuple Instance = new AasFunctions.ShellFromTuple();
    }

    /// <summary>
    /// Looks a submodel up by its exact key in the repository's submodels map; Repository must be
    /// set before Invoke.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelLookup2 : FSharpFunc<string, FSharpOption<AasSubmodelDoc>>
    {
      public TriPlaneAasRepository Repository;
      public override FSharpOption<AasSubmodelDoc> Invoke(string k)
      {
        return MapModule.TryFind<string, AasSubmodelDoc>(k, this.Repository.submodels);
      }
    }

    /// <summary>
    /// Projects the submodel document out of a (key, submodel) pair.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelFromTuple : FSharpFunc<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc>
    {
      [DebuggerNonUserCode]
      internal SubmodelFromTuple()
      {
      }

      public override AasSubmodelDoc Invoke(Tuple<string, AasSubmodelDoc> pair)
      {
        return pair.Item2;
      }

      internal static readonly AasFunctions.SubmodelFromTuple Instance = new AasFunctions.SubmodelFromTuple();
    }

    /// <summary>
    /// Projects a shell to its idValue, which need not equal the map key it was stored under.
    /// </summary>
    [Serializable]
    internal sealed class ShellIdentifierSelector : FSharpFunc<AasShellDoc, string>
    {
      [DebuggerNonUserCode]
      internal ShellIdentifierSelector()
      {
      }

      public override string Invoke(AasShellDoc cs)
      {
        return cs.idValue;
      }

      internal static readonly AasFunctions.ShellIdentifierSelector Instance = new AasFunctions.ShellIdentifierSelector();
    }

    /// <summary>
    /// Projects a submodel to its idValue.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelIdSelector : FSharpFunc<AasSubmodelDoc, string>
    {
      [DebuggerNonUserCode]
      internal SubmodelIdSelector()
      {
      }

      public override string Invoke(AasSubmodelDoc sm)
      {
        return sm.idValue;
      }

      internal static readonly AasFunctions.SubmodelIdSelector Instance = new AasFunctions.SubmodelIdSelector();
    }

    /// <summary>
    /// Same exact-key shell lookup as ShellLookup.
    /// </summary>
    [Serializable]
    internal sealed class ShellMapLookup : FSharpFunc<string, FSharpOption<AasShellDoc>>
    {
      public TriPlaneAasRepository Repository;
      public override FSharpOption<AasShellDoc> Invoke(string k)
      {
        return MapModule.TryFind<string, AasShellDoc>(k, this.Repository.shells);
      }
    }

    /// <summary>
    /// Same projection as ShellFromTuple.
    /// </summary>
    [Serializable]
    internal sealed class ShellFromPairA : FSharpFunc<Tuple<string, AasShellDoc>, AasShellDoc>
    {
      [DebuggerNonUserCode]
      internal ShellFromPairA()
      {
      }

      public override AasShellDoc Invoke(Tuple<string, AasShellDoc> pair)
      {
        return pair.Item2;
      }

      internal static readonly AasFunctions.ShellFromPairA Instance = new AasFunctions.ShellFromPairA();
    }

    /// <summary>
    /// Same exact-key submodel lookup as SubmodelLookup2.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelMapLookup : FSharpFunc<string, FSharpOption<AasSubmodelDoc>>
    {
      public TriPlaneAasRepository Repository;
      public override FSharpOption<AasSubmodelDoc> Invoke(string k)
      {
        return MapModule.TryFind<string, AasSubmodelDoc>(k, this.Repository.submodels);
      }
    }

    /// <summary>
    /// Same projection as SubmodelFromTuple.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelFromPair : FSharpFunc<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc>
    {
      [DebuggerNonUserCode]
      internal SubmodelFromPair()
      {
      }

      public override AasSubmodelDoc Invoke(Tuple<string, AasSubmodelDoc> pair)
      {
        return pair.Item2;
      }

      internal static readonly AasFunctions.SubmodelFromPair Instance = new AasFunctions.SubmodelFromPair();
    }

    /// <summary>
    /// Same projection as ShellIdentifierSelector.
    /// </summary>
    [Serializable]
    internal sealed class ShellIdentifierProjector : FSharpFunc<AasShellDoc, string>
    {
      [DebuggerNonUserCode]
      internal ShellIdentifierProjector()
      {
      }

      public override string Invoke(AasShellDoc s)
      {
        return s.idValue;
      }

      internal static readonly AasFunctions.ShellIdentifierProjector Instance = new AasFunctions.ShellIdentifierProjector();
    }

    /// <summary>
    /// Predicate matching shells whose idShortValue equals q under ordinal comparison;
    /// ShellFallbackFinder uses it for its second pass.
    /// </summary>
    [Serializable]
    internal sealed class ShellFieldMatcher : FSharpFunc<AasShellDoc, bool>
    {
      public string q;
      [DebuggerNonUserCode]
      internal ShellFieldMatcher(string q)
      {
          this.q = q;
      }

      public override bool Invoke(AasShellDoc s)
      {
        return string.Equals(s.idShortValue, this.q);
      }
    }

    /// <summary>
    /// Projection used by ShellFallbackFinder to turn the map's pairs into shell documents.
    /// </summary>
    [Serializable]
    internal sealed class ShellFromPairB : FSharpFunc<Tuple<string, AasShellDoc>, AasShellDoc>
    {
      [DebuggerNonUserCode]
      internal ShellFromPairB()
      {
      }

      public override AasShellDoc Invoke(Tuple<string, AasShellDoc> pair)
      {
        return pair.Item2;
      }

      internal static readonly AasFunctions.ShellFromPairB Instance = new AasFunctions.ShellFromPairB();
    }

    /// <summary>
    /// Resolves a query to a shell by trying it first as a map key and then as an idShort. For
    /// example, with shells holding "urn:a" mapped to a shell with idShort "Pump", both "urn:a" and
    /// "Pump" find it, but "pump" gives None.
    /// </summary>
    [Serializable]
    internal sealed class ShellFallbackFinder : FSharpFunc<string, FSharpOption<AasShellDoc>>
    {
      public TriPlaneAasRepository Repository;
      public override FSharpOption<AasShellDoc> Invoke(string q)
      {
        FSharpOption<AasShellDoc> byKey = MapModule.TryFind<string, AasShellDoc>(q, this.Repository.shells);
        if (FSharpOption<AasShellDoc>.get_IsSome(byKey))
        {
          FSharpOption<AasShellDoc> found = byKey;
          // The found shell is wrapped again in a new option rather than returning the lookup
          // result itself.
          return FSharpOption<AasShellDoc>.Some(found.Value);
        }
        // The fallback walks every shell in the map's key order and stops at the first idShort
        // match. The cost therefore grows with the number of shells, and if idShorts repeat, the
        // shell with the lowest key wins.
        return SeqModule.TryFind<AasShellDoc>(new AasFunctions.ShellFieldMatcher(q), SeqModule.Map<Tuple<string, AasShellDoc>, AasShellDoc>(AasFunctions.ShellFromPairB.Instance, MapModule.ToSeq<string, AasShellDoc>(this.Repository.shells)));
      }
    }
  }
}
