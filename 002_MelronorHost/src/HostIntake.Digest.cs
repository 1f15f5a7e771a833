/*
 * Reads values out of JSON nodes and defines two record-like types that hold what is read. RunView
 * is an immutable record of a run's compile, verify, evidence, round, plan and timing data; its
 * equality and hashing go through comparer-aware helpers. The small FSharpFunc subclasses are
 * stateless selectors, each with one shared Instance, that can be passed to F# list, map and
 * option functions. Each selector reads one shape of JSON item or key/value entry and returns Some
 * when the needed parts are present, otherwise null (None), so a caller can keep only the matches.
 * BranchPosition is a three-case union, NoBranches, At and Outside, with debug printing and
 * structural hashing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using printf = Microsoft.FSharp.Core.ExtraTopLevelOperators;
namespace Melronor.Host
{
  public static partial class HostIntake
  {
    internal sealed partial class RunView : global::System.IEquatable<global::Melronor.Host.HostIntake.RunView>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Builds a RunView by copying each argument into its property with no checks, so null
      /// strings or lists are stored as given. Two arguments are stored under different names: rt
      /// becomes Runtime and planCapped becomes PlanExceedsCap. The DynamicDependency attribute
      /// keeps RunView's fields and properties when the assembly is trimmed, because the %A
      /// printing in ToString reads them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
        (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties),
        typeof(global::Melronor.Host.HostIntake.RunView))]
      internal RunView(
        bool compileOk,
        string verifyStatus,
        string verifyCode,
        FSharpOption<JsonObject> hint,
        string semantic,
        string evidence,
        string verdict,
        FSharpOption<bool> roundEvidence,
        FSharpList<string> unreached,
        FSharpList<string> assumedInputs,
        FSharpList<global::System.Tuple<string, JsonNode>> assumedValues,
        string rt,
        FSharpList<global::Melronor.Host.HostIntake.ApiRound> apiRounds,
        int inFlight,
        int defaultRounds,
        FSharpMap<string, int> plannedCommands,
        bool planCapped,
        FSharpMap<string, int> normal,
        FSharpList<string> goingWorks,
        FSharpList<string> unmeasured,
        FSharpList<global::System.Tuple<string, int>> roundTimes)
      {
        this.CompileOk2 = compileOk;
        this.VerifyStatus2 = verifyStatus;
        this.VerifyCode2 = verifyCode;
        this.Hint2 = hint;
        this.Semantic2 = semantic;
        this.Evidence2 = evidence;
        this.Verdict2 = verdict;
        this.RoundEvidence2 = roundEvidence;
        this.Unreached2 = unreached;
        this.AssumedInputs2 = assumedInputs;
        this.AssumedValues2 = assumedValues;
        this.Runtime = rt;
        this.ApiRounds2 = apiRounds;
        this.InFlight2 = inFlight;
        this.DefaultRounds2 = defaultRounds;
        this.PlannedCommands2 = plannedCommands;
        this.PlanExceedsCap = planCapped;
        this.Normal2 = normal;
        this.GoingWorks2 = goingWorks;
        this.Unmeasured2 = unmeasured;
        this.RoundTimes2 = roundTimes;
      }
      /// <summary>
      /// Renders the record with F#'s structured "%+A" format, which lists each field by name.
      /// </summary>
      public override string ToString()
      {
        return printf.PrintFormatToString<FSharpFunc<global::Melronor.Host.HostIntake.RunView, string>>(
          new PrintfFormat<FSharpFunc<global::Melronor.Host.HostIntake.RunView, string>, Unit, string, string, global::Melronor.Host.HostIntake.RunView>(
            "%+A")).Invoke(this);
      }
      /// <summary>
      /// HashRunView does the structural hashing with the comparer the caller supplies.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        return this == null ? 0 : HashRunView(comp, this, null);
      }
#nullable disable
      /// <summary>
      /// Hashes with F#'s generic equality comparer, so ordinary .NET hashing and the
      /// comparer-aware overload take the same path.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Comparer-aware equality. It checks the cheap fields first (CompileOk2, VerifyStatus2,
      /// VerifyCode2), then Hint2 through the comparer, then Semantic2 and Evidence2, and it passes
      /// the rest to EqualsRoundAndPlan. Because &amp;&amp; short-circuits, the first mismatch
      /// stops the comparison. Static string.Equals is ordinal and counts two nulls as equal. A
      /// null argument is unequal to any instance.
      /// </summary>
      internal bool Equals(global::Melronor.Host.HostIntake.RunView obj, IEqualityComparer comp)
      {
        return this != null ? obj != null
        && (((this.CompileOk2 == obj.CompileOk2)
        && string.Equals(this.VerifyStatus2, obj.VerifyStatus2))
        && string.Equals(this.VerifyCode2, obj.VerifyCode2))
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<JsonObject>>(comp, this.Hint2, obj.Hint2)
        && string.Equals(this.Semantic2, obj.Semantic2)
        && string.Equals(this.Evidence2, obj.Evidence2)
        && EqualsRoundAndPlan(this, obj, comp, null) : obj == null;
      }

      /// <summary>
      /// The as-cast turns an argument of any other type into null, so such an argument compares
      /// unequal.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        return this.Equals(obj as global::Melronor.Host.HostIntake.RunView, comp);
      }
      /// <summary>
      /// Comparer-free equality checks only CompileOk2 and VerifyStatus2 here and passes the
      /// remaining fields to EqualsRunViewStructuralTail. Its split differs from the comparer path
      /// above, so a new field has to be added to the helper that each path uses.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostIntake.RunView obj)
      {
        return this != null ? obj != null
        && ((this.CompileOk2 == obj.CompileOk2)
        && string.Equals(this.VerifyStatus2, obj.VerifyStatus2))
        && EqualsRunViewStructuralTail(this, obj, null) : obj == null;
      }
      /// <summary>
      /// Uses the same as-cast pattern as the comparer overload: a value of another type compares
      /// unequal.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        return this.Equals(obj as global::Melronor.Host.HostIntake.RunView);
      }
    }

    /// <summary>
    /// Maps one JSON node to its string through stringOf, for lists whose elements are the strings
    /// themselves. The class holds no state, so one shared Instance is enough.
    /// </summary>
    [Serializable]
    internal sealed class ArrayTextSelectors : FSharpFunc<JsonNode, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ArrayTextSelectors()
      {
      }
      public override FSharpOption<string> Invoke(JsonNode node) { return stringOf(node); }
      internal static readonly ArrayTextSelectors Instance = new ArrayTextSelectors();
    }

    /// <summary>
    /// Reads the "shortName" child of an item. It gives None when stringOf does not yield a string
    /// for that child.
    /// </summary>
    [Serializable]
    internal sealed class AssumedInputSelectors : FSharpFunc<JsonNode, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AssumedInputSelectors()
      {
      }
      public override FSharpOption<string> Invoke(JsonNode item) { return stringOf(child(item, "shortName")); }
      internal static readonly AssumedInputSelectors Instance = new AssumedInputSelectors();
    }

    /// <summary>
    /// Pairs an item's shortName with its "value" node. The pair is produced only when shortName
    /// resolves. The value node is whatever child returns and is not checked, so callers must
    /// handle its content themselves.
    /// </summary>
    [Serializable]
    internal sealed class AssumedInputPairSelectors : FSharpFunc<JsonNode, FSharpOption<global::System.Tuple<string, JsonNode>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AssumedInputPairSelectors()
      {
      }
      public override FSharpOption<global::System.Tuple<string, JsonNode>> Invoke(JsonNode item)
      {
        FSharpOption<string> spec_1 = stringOf(child(item, "shortName"));

        return spec_1 != null ? FSharpOption<global::System.Tuple<string, JsonNode>>.Some(
          new global::System.Tuple<string, JsonNode>(
            spec_1.Value,
            child(item, "value"))) : null;
      }
      internal static readonly AssumedInputPairSelectors Instance = new AssumedInputPairSelectors();
    }

    [Serializable]
    internal sealed class ApiRoundParser : FSharpFunc<JsonNode, FSharpOption<global::Melronor.Host.HostIntake.ApiRound>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ApiRoundParser()
      {
      }
      /// <summary>
      /// Turns one row into an ApiRound. Only JSON objects are accepted, so any other node gives
      /// None. Missing or non-integer counts default to 0 instead of dropping the row. productBound
      /// is true only when kindOf reports JsonValueKind.True; any other kind gives false. Example:
      /// {"api":"a","roundsCompleted":3} gives an ApiRound with api "a", 3 rounds, 0 normal
      /// completions and bound false, with the two work ids taken from nodeString.
      /// </summary>
      public override FSharpOption<global::Melronor.Host.HostIntake.ApiRound> Invoke(JsonNode row)
      {
        JsonObject spec = row as JsonObject;

        if (spec != null) {
          var o = spec as JsonObject;
          string api = nodeString(child(o, "api"));
          string cmdWork = nodeString(child(o, "commandWorkId"));
          string obsWork = nodeString(child(o, "observeWorkId"));
          FSharpOption<int> roundsOpt = intOf(child(o, "roundsCompleted"));
          int rounds = roundsOpt != null ? roundsOpt.Value : 0;
          FSharpOption<int> normalsOpt = intOf(child(o, "observeNormalCompletions"));
          int normals = normalsOpt != null ? normalsOpt.Value : 0;
          int bound = kindOf(child(o, "productBound")) == JsonValueKind.True ? 1 : 0;

          return FSharpOption<global::Melronor.Host.HostIntake.ApiRound>.Some(new global::Melronor.Host.HostIntake.ApiRound(api, cmdWork, obsWork, rounds, normals,
            bound != 0));
        }

        return null;
      }
      internal static readonly ApiRoundParser Instance = new ApiRoundParser();
    }

    /// <summary>
    /// Identity on strings, for calls that need a key selector when each value is its own key.
    /// </summary>
    [Serializable]
    internal sealed class PlannedCommandKeySelectors : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlannedCommandKeySelectors()
      {
      }
      public override string Invoke(string x) { return x; }
      internal static readonly PlannedCommandKeySelectors Instance = new PlannedCommandKeySelectors();
    }

    /// <summary>
    /// Picks the "api" string from an item and gives None when stringOf finds none.
    /// </summary>
    [Serializable]
    internal sealed class ApiNameSelector : FSharpFunc<JsonNode, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ApiNameSelector()
      {
      }
      public override FSharpOption<string> Invoke(JsonNode item) { return stringOf(child(item, "api")); }
      internal static readonly ApiNameSelector Instance = new ApiNameSelector();
    }

    [Serializable]
    internal sealed class IntEntryParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<global::System.Tuple<string, int>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntEntryParser()
      {
      }
      /// <summary>
      /// Keeps an entry as (key, number) when intOf reads an integer from its value. Example:
      /// "build": 4 gives ("build", 4); an entry whose value intOf rejects gives None.
      /// </summary>
      public override FSharpOption<global::System.Tuple<string, int>> Invoke(KeyValuePair<string, JsonNode> kv)
      {
        FSharpOption<int> spec_1 = intOf(kv.Value);

        return spec_1 != null ? FSharpOption<global::System.Tuple<string, int>>.Some(
          new global::System.Tuple<string, int>(
            kv.Key,
            spec_1.Value)) : null;
      }
      internal static readonly IntEntryParser Instance = new IntEntryParser();
    }

    [Serializable]
    internal sealed class FinalPhaseSelectors : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FinalPhaseSelectors()
      {
      }
      /// <summary>
      /// Selects the key when its value reads exactly "Going". The comparison is ordinal and
      /// case-sensitive, so "going" is rejected. Example: {"w1":"Going","w2":"Done"} yields only
      /// "w1".
      /// </summary>
      public override FSharpOption<string> Invoke(KeyValuePair<string, JsonNode> kv)
      {
        bool going = string.Equals(nodeString(kv.Value), "Going");

        return going ? FSharpOption<string>.Some(kv.Key) : null;
      }
      internal static readonly FinalPhaseSelectors Instance = new FinalPhaseSelectors();
    }

    [Serializable]
    internal sealed class NameOrStringSelector : FSharpFunc<JsonNode, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NameOrStringSelector()
      {
      }
      /// <summary>
      /// Accepts either a bare string element or an object with a "name" field. The bare-string
      /// reading is tried first. Example: "x" gives "x", and {"name":"y"} gives "y".
      /// </summary>
      public override FSharpOption<string> Invoke(JsonNode item)
      {
        FSharpOption<string> spec_1 = stringOf(item);

        return spec_1 != null ? spec_1 : stringOf(child(item, "name"));
      }
      internal static readonly NameOrStringSelector Instance = new NameOrStringSelector();
    }

    [Serializable]
    internal sealed class ApiAdmissionSelectors : FSharpFunc<JsonNode, FSharpOption<global::System.Tuple<string, int>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ApiAdmissionSelectors()
      {
      }
      /// <summary>
      /// Produces (api, elapsedMs) only when all three conditions hold: api is a string, elapsedMs
      /// is an integer, and a completedScan child exists. The content of completedScan is never
      /// read; only its presence counts. Example: {"api":"q","elapsedMs":40,"completedScan":{}}
      /// gives ("q", 40), and the same item without completedScan gives None.
      /// </summary>
      public override FSharpOption<global::System.Tuple<string, int>> Invoke(JsonNode round)
      {
        FSharpOption<string> spec_1 = stringOf(child(round, "api"));

        FSharpOption<int> spec_2 = intOf(child(round, "elapsedMs"));

        if (spec_1 != null) {
          if (spec_2 != null) {
            JsonNode completedScan = child(round, "completedScan");

            if (completedScan != null) {
              int ms = spec_2.Value;
              string api_1 = spec_1.Value;

              return FSharpOption<global::System.Tuple<string, int>>.Some(
                new global::System.Tuple<string, int>(
                  api_1,
                  ms));
            }
          }
        }

        return null;
      }
      internal static readonly ApiAdmissionSelectors Instance = new ApiAdmissionSelectors();
    }

    /// <summary>
    /// Second stage of a two-argument comparison over (key, nodes) pairs. It holds the first pair's
    /// key in Prefix and compares it ordinally with the second pair's key, ignoring both node
    /// lists. The result is negative, zero or positive as Prefix sorts before, equal to or after
    /// that key.
    /// </summary>
    [Serializable]
    internal sealed class OrdinalKeyComparer : FSharpFunc<System.Tuple<string, FSharpList<JsonNode>>, int>
    {
      public string Prefix;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OrdinalKeyComparer(string a)
      {
        this.Prefix = a;
      }

      public override int Invoke(global::System.Tuple<string, FSharpList<JsonNode>> tupledArg)
      {
        string k1 = tupledArg.Item1;

        return string.CompareOrdinal(Prefix, k1);
      }
    }

    [Serializable]
    internal sealed class BranchSignalOrdering : FSharpFunc<global::System.Tuple<string, FSharpList<JsonNode>>, FSharpFunc<global::System.Tuple<string, FSharpList<JsonNode>>, int>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BranchSignalOrdering()
      {
      }
      /// <summary>
      /// First stage of the comparison. Given the first pair, it returns an OrdinalKeyComparer
      /// closed over that pair's key, so applying both pairs yields string.CompareOrdinal(a.Item1,
      /// b.Item1). Example: keys "b2" and "b10" give a positive result, because ordinal comparison
      /// goes character by character and '2' sorts after '1'.
      /// </summary>
      public override FSharpFunc<global::System.Tuple<string, FSharpList<JsonNode>>, int> Invoke(global::System.Tuple<string, FSharpList<JsonNode>> tupledArg)
      {
        string k = tupledArg.Item1;

        return new global::Melronor.Host.HostIntake.OrdinalKeyComparer(k);
      }
      internal static readonly BranchSignalOrdering Instance = new BranchSignalOrdering();
    }

    [Serializable]
    internal sealed class BranchSignalKeySelectors : FSharpFunc<global::System.Tuple<string, FSharpList<JsonNode>>, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BranchSignalKeySelectors()
      {
      }
      /// <summary>
      /// Projects a pair to its key, for grouping or sorting by key while ignoring the nodes.
      /// </summary>
      public override string Invoke(global::System.Tuple<string, FSharpList<JsonNode>> tupledArg) { return tupledArg.Item1; }
      internal static readonly BranchSignalKeySelectors Instance = new BranchSignalKeySelectors();
    }

    [Serializable]
    internal sealed partial class RowPairSelector : FSharpFunc<Row, FSharpOption<global::System.Tuple<string, FSharpList<JsonNode>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RowPairSelector()
      {
      }
      internal static readonly RowPairSelector Instance = new RowPairSelector();
    }

    [Serializable]
    internal sealed class NotLampFilter : FSharpFunc<Row, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NotLampFilter()
      {
      }
      /// <summary>
      /// Keeps every row whose ReadString result for "kind" is not exactly "lamp". Any other result
      /// passes, including null, since null never equals "lamp".
      /// </summary>
      public override bool Invoke(Row row) { return !string.Equals(ReadString(row, "kind"), "lamp"); }
      internal static readonly NotLampFilter Instance = new NotLampFilter();
    }

    /// <summary>
    /// Matches entries whose key equals a target key after both go through plainKey, so the match
    /// is exactly as loose as plainKey's normalization. The target is fixed at construction and
    /// normalized again on every call.
    /// </summary>
    [Serializable]
    internal sealed class PlainKeyMatcher : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
      public string key;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlainKeyMatcher(string key)
      {
        this.key = key;
      }
      public override bool Invoke(KeyValuePair<string, JsonNode> kv) { return string.Equals(plainKey(kv.Key), plainKey(key)); }
    }

    [Serializable]
    internal sealed class PlainKeyPairMatcher : FSharpFunc<global::System.Tuple<string, JsonNode>, bool>
    {
      public KeyValuePair<string, JsonNode> Pair;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlainKeyPairMatcher(KeyValuePair<string, JsonNode> kv)
      {
        this.Pair = kv;
      }

      /// <summary>
      /// Same plainKey match in the other direction: the captured entry's key is compared with the
      /// name in each (name, node) tuple.
      /// </summary>
      public override bool Invoke(global::System.Tuple<string, JsonNode> tupledArg)
      {
        string name = tupledArg.Item1;

        return string.Equals(plainKey(name), plainKey(Pair.Key));
      }
    }

    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [Serializable]
    internal abstract partial class BranchPosition : global::System.IEquatable<global::Melronor.Host.HostIntake.BranchPosition>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// NoBranches and Outside carry no data, and each is one shared object returned by its
      /// property. At is built as Located and carries an index, an optional next list of (name,
      /// node) pairs and a list of pending such lists. The Is* checks use type tests, so they hold
      /// for any instance of a case, not only the shared ones.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.Host.HostIntake.BranchPosition _unique_NoBranches =
        new _NoBranches();

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.Host.HostIntake.BranchPosition _unique_Outside =
        new _Outside();
      /// <summary>
      /// Keeps the case subclasses, fields and properties when the assembly is trimmed, because %A
      /// printing in ToString and __DebugDisplay reads them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
      (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
      | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties),
      typeof(global::Melronor.Host.HostIntake.BranchPosition))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BranchPosition()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static global::Melronor.Host.HostIntake.BranchPosition NoBranches
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_NoBranches; }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsNoBranches
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this is _NoBranches; }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal static global::Melronor.Host.HostIntake.BranchPosition NewAt(int _index, FSharpOption<FSharpList<global::System.Tuple<string, JsonNode>>> _next, FSharpList<FSharpList<global::System.Tuple<string, JsonNode>>> _pending)
      {
        return new Located(_index, _next, _pending);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsAt
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this is Located; }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static global::Melronor.Host.HostIntake.BranchPosition Outside
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Outside; }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsOutside
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this is _Outside; }
      }

      /// <summary>
      /// Tag numbers match the UnionCase indexes in the attributes: 0 for NoBranches, 1 for At, 2
      /// for Outside. Because of the test order, any instance that is neither Outside nor Located
      /// reports 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int Tag
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this is _Outside ? 2 : this is Located ? 1 : 0; }
      }

      /// <summary>
      /// Supplies the text for the class's DebuggerDisplay attribute, printing the case with F#'s
      /// %A structured format.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return printf.PrintFormatToString<FSharpFunc<
          global::Melronor.Host.HostIntake.BranchPosition,
          string>>(
            new PrintfFormat<FSharpFunc<
              global::Melronor.Host.HostIntake.BranchPosition,
              string>,
              Unit,
              string,
              string,
              string>(
                "%+0.8A")).Invoke(this);
      }
      public override string ToString()
      {
        return printf.PrintFormatToString<FSharpFunc<
          global::Melronor.Host.HostIntake.BranchPosition,
          string>>(
            new PrintfFormat<FSharpFunc<
              global::Melronor.Host.HostIntake.BranchPosition,
              string>,
              Unit,
              string,
              string,
              global::Melronor.Host.HostIntake.BranchPosition>(
                "%+A")).Invoke(this);
      }
      /// <summary>
      /// Structural hash. For At it starts at 1 and folds in pending, then next (hashed through the
      /// comparer), then index. Each step adds a fixed constant, the new part and (hash &lt;&lt; 6)
      /// + (hash &gt;&gt; 2) of the previous value. Example: the first step from 1 gives
      /// -1640531527 + pendingHash + 64 + 0. The arithmetic wraps on overflow in C#'s default
      /// unchecked context.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null) {
          int hash = 0;

          if (this is Located located) {
            hash = 1;
            hash = -1640531527 + (located._pending.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527
              + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<FSharpList<global::System.Tuple<string, JsonNode>>>>(
                comp, located._next) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (located._index + ((hash << 6) + (hash >> 2)));

            return hash;
          }

          // Only data-free cases reach this line, so it yields 0 for NoBranches and 2 for Outside.
          return this is _Outside ? 2 : this is Located ? 1 : 0;
        }

        return 0;
      }
#nullable disable
      /// <summary>
      /// The default hash goes through F#'s generic equality comparer, so it takes the same path as
      /// the comparer overload.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }
  }
}
