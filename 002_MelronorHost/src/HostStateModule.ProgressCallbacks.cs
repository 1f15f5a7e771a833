/*
 * Small F# closure objects for the host state module: predicates over works, JSON nodes, strings
 * and scan snapshots, plus selectors, curried string-function wrappers and a progress callback
 * that does nothing. Most types derive from FSharpFunc. Values are captured in public fields when
 * the object is built and read on each Invoke. Stateless closures are shared through a static
 * Instance singleton. The curried wrappers form chains: a factory applies its inner function to
 * the first argument and wraps the partial result in a stage that forwards the next argument. One
 * type is instead a lazy string sequence over three JSON arrays.
 */
using System.Collections;
using System.Collections.Generic;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
  public static partial class HostStateModule {
    #nullable disable
    /// <summary>
    /// Stateless predicate that keeps works whose InitialFinished flag is set; the shared Instance
    /// can be reused because it captures nothing.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitialFinishedFilter : FSharpFunc<IrWork, bool> {
      internal static readonly InitialFinishedFilter Instance = new InitialFinishedFilter();

      internal InitialFinishedFilter() {
      }
      
      public override bool Invoke(IrWork w) => w.InitialFinished;
    }
    #nullable restore

    /// <summary>Yields the non-null string values of the added, updated and changed-transition arrays, in that order.</summary>
    #nullable disable
    [global::System.Serializable]
    internal sealed class ChangedRefNamesSequence : IEnumerable<string> {
      /// <summary>
      /// The three arrays are public and are read only when enumeration starts, so a replaced field
      /// or an edited array is seen by later enumerations.
      /// </summary>
      public System.Text.Json.Nodes.JsonArray addedArr;
      
      public System.Text.Json.Nodes.JsonArray updatedArr;
      
      public System.Text.Json.Nodes.JsonArray changedTransArr;
      
      public ChangedRefNamesSequence(System.Text.Json.Nodes.JsonArray addedArr, System.Text.Json.Nodes.JsonArray updatedArr, System.Text.Json.Nodes.JsonArray changedTransArr) {
        this.addedArr = addedArr;
        this.updatedArr = updatedArr;
        this.changedTransArr = changedTransArr;
      }
      
      public ChangedRefNamesSequence(System.Text.Json.Nodes.JsonArray addedArr, System.Text.Json.Nodes.JsonArray updatedArr, System.Text.Json.Nodes.JsonArray changedTransArr, IEnumerator<System.Text.Json.Nodes.JsonNode> addedEnum, IEnumerator<System.Text.Json.Nodes.JsonNode> updatedEnum, IEnumerator<System.Text.Json.Nodes.JsonNode> changedTransEnum, int resumeState, string current)
        : this(addedArr, updatedArr, changedTransArr) {
      }
      
      /// <summary>
      /// The iterator is lazy and restarts from addedArr on every call. A null array throws
      /// NullReferenceException at its foreach. A non-null node that is not a JSON string makes
      /// GetValue&lt;string&gt; throw in the middle of enumeration, after earlier items have been
      /// yielded. Duplicates across arrays are not removed: a name in both added and updated is
      /// yielded twice.
      /// </summary>
      public IEnumerator<string> GetEnumerator() {
        foreach (System.Text.Json.Nodes.JsonNode a in addedArr) {
          if (!ReferenceEquals(a, null))
            yield return a.GetValue<string>();
        }
        
        foreach (System.Text.Json.Nodes.JsonNode a in updatedArr) {
          if (!ReferenceEquals(a, null))
            yield return a.GetValue<string>();
        }
        
        foreach (System.Text.Json.Nodes.JsonNode a in changedTransArr) {
          if (!ReferenceEquals(a, null))
            yield return a.GetValue<string>();
        }
      }
      
      IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Keeps works whose SystemName is an exact, case-sensitive member of the captured set; the
    /// membership lookup runs on each call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SystemChangedFilter : FSharpFunc<IrWork, bool> {
      public FSharpSet<string> changedSysSet;
      
      internal SystemChangedFilter(FSharpSet<string> changedSysSet) {
        this.changedSysSet = changedSysSet;
      }
      
      public override bool Invoke(IrWork w) => SetModule.Contains<string>(w.SystemName, changedSysSet);
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Projects a (name, number) pair to its name, dropping the number: ("Pump", 0.75) gives
    /// "Pump".
    /// </summary>
    [global::System.Serializable]
    internal sealed class FirstItemSelector2 : FSharpFunc<global::System.Tuple<string, double>, string> {
      internal static readonly FirstItemSelector2 Instance = new FirstItemSelector2();

      internal FirstItemSelector2() {
      }
      
      public override string Invoke(global::System.Tuple<string, double> tupledArg) => tupledArg.Item1;
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Stateless selector that maps a diagnostic to its Message text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DiagnosticMessageSelector3 : FSharpFunc<ExportDiagnostic, string> {
      internal static readonly DiagnosticMessageSelector3 Instance = new DiagnosticMessageSelector3();

      internal DiagnosticMessageSelector3() {
      }
      
      public override string Invoke(ExportDiagnostic d) => d.Message;
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Second stage of the int-then-string chain: it forwards the string to the partial function it
    /// holds and returns that result unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApplyStringFunc2 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> innerFunc;
      
      internal ApplyStringFunc2(FSharpFunc<string, string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override string Invoke(string arg20) => innerFunc.Invoke(arg20);
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Wraps a curried int -&gt; string -&gt; string function without changing its results.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApplyIntStringFunc : FSharpFunc<int, FSharpFunc<string, string>> {
      public FSharpFunc<int, FSharpFunc<string, string>> innerFunc;
      
      internal ApplyIntStringFunc(FSharpFunc<int, FSharpFunc<string, string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// For f 3 "x", Invoke(3) calls innerFunc.Invoke(3) to get g and returns a wrapper over g;
      /// invoking that wrapper with "x" returns g("x").
      /// </summary>
      public override FSharpFunc<string, string> Invoke(int arg10) {
        FSharpFunc<string, string> partialApplication = innerFunc.Invoke(arg10);
        return new ApplyStringFunc2(partialApplication);
      }
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Final stage of the two-string chain built by StringCurryFactory; it forwards the second
    /// argument to the partial function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryStage2 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> innerFunc;
      
      internal StringCurryStage2(FSharpFunc<string, string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override string Invoke(string arg20) => innerFunc.Invoke(arg20);
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Wraps a curried string -&gt; string -&gt; string function; the result equals calling
    /// innerFunc with both strings directly.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      
      internal StringCurryFactory(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Applies only the first string now, so innerFunc runs once per first argument; the returned
      /// stage can be invoked many times.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> partialApplication = innerFunc.Invoke(arg10);
        return new StringCurryStage2(partialApplication);
      }
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Final stage for StringCurryTailFactory; it passes its argument straight through.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryTail : FSharpFunc<string, string> {
      public FSharpFunc<string, string> innerFunc;
      
      internal StringCurryTail(FSharpFunc<string, string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override string Invoke(string arg20) => innerFunc.Invoke(arg20);
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Same two-string wrapping as StringCurryFactory, but its partial results are held in
    /// StringCurryTail.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryTailFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      
      internal StringCurryTailFactory(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> partialApplication = innerFunc.Invoke(arg10);
        return new StringCurryTail(partialApplication);
      }
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Final stage for StringCurryLeafFactory; it passes its argument straight through.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLeaf : FSharpFunc<string, string> {
      public FSharpFunc<string, string> innerFunc;
      
      internal StringCurryLeaf(FSharpFunc<string, string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override string Invoke(string arg20) => innerFunc.Invoke(arg20);
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Same two-string wrapping as StringCurryFactory, but its partial results are held in
    /// StringCurryLeaf.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryLeafFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      
      internal StringCurryLeafFactory(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> partialApplication = innerFunc.Invoke(arg10);
        return new StringCurryLeaf(partialApplication);
      }
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Innermost stage of the three-string chain; it receives the third argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryEnd : FSharpFunc<string, string> {
      public FSharpFunc<string, string> innerFunc;
      
      internal StringCurryEnd(FSharpFunc<string, string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override string Invoke(string arg30) => innerFunc.Invoke(arg30);
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Middle stage of the three-string chain; it holds innerFunc already applied to the first
    /// string and takes the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryEndFactory : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;
      
      internal StringCurryEndFactory(FSharpFunc<string, FSharpFunc<string, string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> partialApplication = innerFunc.Invoke(arg20);
        return new StringCurryEnd(partialApplication);
      }
    }
    #nullable restore
    
    #nullable disable
    /// <summary>
    /// Wraps a curried three-string function. For f "a" "b" "c": root applies "a",
    /// StringCurryEndFactory applies "b", and StringCurryEnd applies "c".
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryRootFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;
      
      internal StringCurryRootFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      
      /// <summary>
      /// Only the first argument is applied here; the returned StringCurryEndFactory carries the
      /// partial function forward.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> partialApplication = innerFunc.Invoke(arg10);
        return new StringCurryEndFactory(partialApplication);
      }
    }
    #nullable restore

    /// <summary>Returns true if node is a reference (an object with a "ref" field, or a plain string) to a kept work qualified id or id.</summary>
    #nullable disable
    [global::System.Serializable]
    internal sealed class KeptWorkEndpointFilter : FSharpFunc<System.Text.Json.Nodes.JsonNode, bool> {
      /// <summary>
      /// Compared against the extracted reference first; keptWorkIds is consulted only when this
      /// set has no match.
      /// </summary>
      public HashSet<string> keptWorkQids;
      
      public HashSet<string> keptWorkIds;
      
      internal KeptWorkEndpointFilter(HashSet<string> keptWorkQids, HashSet<string> keptWorkIds) {
        this.keptWorkQids = keptWorkQids;
        this.keptWorkIds = keptWorkIds;
      }
      
      public override bool Invoke(System.Text.Json.Nodes.JsonNode x) {
        if (ReferenceEquals(x, null))
          return false;
        
        string r;
        switch (x) {
          // Only an object whose "ref" is present and not JSON null takes this branch. A ref that
          // is not a string, such as a number, makes GetValue throw; that is caught and becomes
          // "", so the node is rejected.
          case System.Text.Json.Nodes.JsonObject o when o.ContainsKey("ref") && !ReferenceEquals(((System.Text.Json.Nodes.JsonNode)o)["ref"], null):
            try {
              r = ((System.Text.Json.Nodes.JsonNode)o)["ref"].GetValue<string>();
            }
            catch (global::System.Exception) {
              r = "";
            }
            break;
          // Plain string nodes are read directly. Objects without a usable "ref", and arrays, make
          // GetValue throw; that becomes "", so they are rejected.
          default:
            try {
              r = x.GetValue<string>();
            }
            catch (global::System.Exception) {
              r = "";
            }
            break;
        }
        // An empty reference never matches, even if "" is present in either set.
        if (string.IsNullOrEmpty(r))
          return false;
        
        // For example, {"ref":"S.F.W"} passes when "S.F.W" is a kept qualified id, and the plain
        // string "W" passes when "W" is a kept id.
        return keptWorkQids.Contains(r) || keptWorkIds.Contains(r);
      }
    }
    #nullable restore
    
    #nullable disable
    [global::System.Serializable]
    internal sealed class WorkTargetMatcher : FSharpFunc<IrWork, bool> {
      public System.String targetId;
      
      internal WorkTargetMatcher(System.String targetId) {
        this.targetId = targetId;
      }
      
      /// <summary>
      /// Checks Id, QualifiedId and Uid in that order and stops at the first hit. string.Equals is
      /// ordinal, and two nulls count as equal, so a null targetId matches a work with any null
      /// identifier.
      /// </summary>
      public override bool Invoke(IrWork w) {
        if (string.Equals(w.Id, targetId))
          return true;
        
        if (string.Equals(w.QualifiedId, targetId))
          return true;
        
        return string.Equals(w.Uid, targetId);
      }
    }
    #nullable restore
    
    #nullable disable
    [global::System.Serializable]
    internal sealed class QualifiedSourceMatcher : FSharpFunc<IrWork, bool> {
      public System.String targetId;
      
      internal QualifiedSourceMatcher(System.String targetId) {
        this.targetId = targetId;
      }
      
      /// <summary>
      /// Builds "System.Flow.Source" and compares it ordinally, so "Plant", "Main", "Sensor"
      /// matches "Plant.Main.Sensor". A null part concatenates as empty: null FlowName gives
      /// "Plant..Sensor".
      /// </summary>
      public override bool Invoke(IrWork w) => string.Equals(w.SystemName + "." + w.FlowName + "." + w.SourceName, targetId);
    }
    #nullable restore
    
    #nullable disable
    [global::System.Serializable]
    internal sealed class EndpointRefMatcher4 : FSharpFunc<System.Text.Json.Nodes.JsonNode, bool> {
      public IrWork Work6;
      
      internal EndpointRefMatcher4(IrWork work) {
        this.Work6 = work;
      }
      
      /// <summary>
      /// Requires endpoint to be an object whose "ref" holds a string. Otherwise the indexer or
      /// GetValue throws. It matches against the work's Id first, then its QualifiedId.
      /// </summary>
      public override bool Invoke(System.Text.Json.Nodes.JsonNode endpoint) {
        if (string.Equals(endpoint["ref"].GetValue<string>(), Work6.Id))
          return true;
        
        return string.Equals(endpoint["ref"].GetValue<string>(), Work6.QualifiedId);
      }
    }
    #nullable restore

    #nullable disable
    [global::System.Serializable]
    internal sealed class ProgressCallbacks : FSharpFunc<global::System.Tuple<int, int>, Unit> {
      internal static readonly ProgressCallbacks Instance = new ProgressCallbacks();

      internal ProgressCallbacks() {
      }
      
      /// <summary>
      /// Ignores the (int, int) progress pair and returns null, which is how F# represents unit, so
      /// progress reports passed here are dropped.
      /// </summary>
      public override Unit Invoke(global::System.Tuple<int, int> _arg221) => null;
    }
    #nullable restore

    #nullable disable
    [global::System.Serializable]
    internal sealed class JsonKeyPresenceCheck : FSharpFunc<string, bool> {
      public System.Text.Json.Nodes.JsonObject source2;
      
      internal JsonKeyPresenceCheck(System.Text.Json.Nodes.JsonObject source2) {
        this.source2 = source2;
      }
      
      /// <summary>
      /// Returns true only when the key exists and its value is not JSON null. For {"a":null}, "a"
      /// gives false, because JsonObject stores JSON null as a null node.
      /// </summary>
      public override bool Invoke(string k) {
        if (source2.ContainsKey(k)) {
          System.Text.Json.Nodes.JsonNode value = ((System.Text.Json.Nodes.JsonNode)source2)[k];
          return !ReferenceEquals(value, null);
        }
        
        return false;
      }
    }
    #nullable restore

    #nullable disable
    /// <summary>
    /// Stateless predicate: null and "" are rejected, while whitespace-only strings pass.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonEmptyStringPredicate2 : FSharpFunc<string, bool> {
      internal static readonly NonEmptyStringPredicate2 Instance = new NonEmptyStringPredicate2();

      internal NonEmptyStringPredicate2() {
      }
      
      public override bool Invoke(string s) => !string.IsNullOrEmpty(s);
    }
    #nullable restore

    /// <summary>Returns the trimmed string value of a JsonNode, or None if node is null.</summary>
    #nullable disable
    [global::System.Serializable]
    internal sealed class TrimmedStringOption : FSharpFunc<System.Text.Json.Nodes.JsonNode, FSharpOption<string>> {
      internal static readonly TrimmedStringOption Instance = new TrimmedStringOption();

      internal TrimmedStringOption() {
      }
      
      /// <summary>
      /// A null node yields null, the F# None value. Otherwise the string is trimmed: " x " gives
      /// Some "x". A node that is not a JSON string makes GetValue throw.
      /// </summary>
      public override FSharpOption<string> Invoke(System.Text.Json.Nodes.JsonNode n) {
        if (!ReferenceEquals(n, null))
          return FSharpOption<string>.Some(n.GetValue<string>().Trim());
        
        return null;
      }
    }
    #nullable restore

    #nullable disable
    [global::System.Serializable]
    internal sealed class ScanRangeFilter2 : FSharpFunc<ScanSnapshot, bool> {
      public int fromScan;
      
      public int toScan;
      
      internal ScanRangeFilter2(int fromScan, int toScan) {
        this.fromScan = fromScan;
        this.toScan = toScan;
      }
      
      /// <summary>
      /// Both bounds are inclusive. With fromScan 3 and toScan 5, scans 3, 4 and 5 pass. If
      /// fromScan is greater than toScan, nothing passes.
      /// </summary>
      public override bool Invoke(ScanSnapshot s) {
        if (s.Scan >= fromScan)
          return s.Scan <= toScan;
        
        return false;
      }
    }
    #nullable restore
    
    #nullable disable
    [global::System.Serializable]
    internal sealed class DottedSuffixMatcher : FSharpFunc<string, bool> {
      public string key;
      
      internal DottedSuffixMatcher(string key) {
        this.key = key;
      }
      
      /// <summary>
      /// The captured key is tested against the argument, which is a watched name. The dot is
      /// required: key "Sys.Flow.Pump" matches "Pump" but not "ump". The comparison is ordinal.
      /// </summary>
      public override bool Invoke(string w) => key.EndsWith("." + w, global::System.StringComparison.Ordinal);
    }
    #nullable restore

    /// <summary>Returns true if the key is in the watched set or ends with "." followed by a watched name.</summary>
    #nullable disable
    [global::System.Serializable]
    internal sealed class WatchedKeyFilter<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, T, bool> {
      public FSharpSet<string> watchedSet;
      
      internal WatchedKeyFilter(FSharpSet<string> watchedSet) {
        this.watchedSet = watchedSet;
      }
      
      /// <summary>
      /// The second argument is ignored, which suits key-and-value filters over maps. An exact
      /// membership test runs first. Only on a miss does it scan the whole set for a dotted suffix,
      /// building a new DottedSuffixMatcher each call. With watched {"Pump"}, "Pump" and "A.Pump"
      /// pass but "APump" fails.
      /// </summary>
      public override bool Invoke(string k, T _arg222) {
        if (SetModule.Contains<string>(k, watchedSet))
          return true;
        
        return SetModule.Exists((FSharpFunc<string, bool>)(new DottedSuffixMatcher(k)), watchedSet);
      }
    }
    #nullable restore

    #nullable disable
    [global::System.Serializable]
    internal sealed class JsonNonNullKeyCheck : FSharpFunc<string, bool> {
      public System.Text.Json.Nodes.JsonObject source3;
      
      internal JsonNonNullKeyCheck(System.Text.Json.Nodes.JsonObject source3) {
        this.source3 = source3;
      }
      
      /// <summary>
      /// Same rule as JsonKeyPresenceCheck: a key counts only if it is present and its value is not
      /// JSON null.
      /// </summary>
      public override bool Invoke(string k) {
        if (source3.ContainsKey(k)) {
          System.Text.Json.Nodes.JsonNode value = ((System.Text.Json.Nodes.JsonNode)source3)[k];
          return !ReferenceEquals(value, null);
        }
        
        return false;
      }
    }
    #nullable restore
  }
}
