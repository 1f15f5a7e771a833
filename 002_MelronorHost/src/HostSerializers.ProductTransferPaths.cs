/*
 * Helpers for the host serializers that do three jobs: pick the work product a command belongs to,
 * test whether an observation id can be reached from a command id over transfer edges of the
 * control IR, and keep per-root sets of origin pairs along with each pair's first recorded birth
 * scan. ResolveWorkProduct and hasProductTransferPath are read-only queries over F# maps, lists
 * and the IR. RecordOriginPair and CopyOriginPairs change dictionaries owned by the caller, and
 * GetOrAddSet creates a root's set the first time it is needed. The remaining types are small F#
 * function objects: predicates and selectors over API round records, admission receipts and
 * diagnostics, lookups into a work index map, and curried wrappers that pass each argument on to
 * an inner function one at a time. Closures without fields each expose one shared static Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host {
  public static partial class HostSerializers {
    /// <summary>
    /// Tries three sources in order: an entry for wid in kindOfCommand, then one in
    /// unambiguousWorkProduct, then the single name when productNames holds exactly one. If all
    /// fail it returns None, which F# represents as null. Example: if wid is in neither map and
    /// productNames is ["P"], the result is Some "P"; with ["P","Q"] the result is None.
    /// </summary>
    internal static FSharpOption<string> ResolveWorkProduct(FSharpMap<string, string> kindOfCommand, FSharpList<string> productNames, FSharpMap<string, string> unambiguousWorkProduct, string wid) {
      FSharpOption<string> dataTag = MapModule.TryFind(wid, kindOfCommand);
      // A null option means None, so the second map is read only when the first has no entry for
      // wid. An entry in kindOfCommand therefore wins even if unambiguousWorkProduct also maps
      // wid.
      FSharpOption<string> obj = dataTag == null ? MapModule.TryFind(wid, unambiguousWorkProduct) : dataTag;
      FSharpOption<string> dataTag0 = obj;
      FSharpOption<string> obj0;
      if (dataTag0 != null)
        obj0 = dataTag0; 
      else
        {
          // An empty productNames falls through to None here, and so does a list of two or more
          // names.
          if (productNames.Length == 1)
            return FSharpOption<string>.Some(productNames.Head); 
        
          obj0 = null; 
        
        }
      return obj0;
    }
    
    /// <summary>
    /// Breadth-first search that starts at cmdWid. From each node it follows edge groups that are
    /// transfers, are not explicit resets, and have a source matching that node, and it queues
    /// every non-exit target. It returns true once a non-exit target equals obsWid. It returns
    /// false when the IR has no edges or the search runs out of nodes. It does not return true just
    /// because cmdWid equals obsWid; hasProductTransferPath handles that case.
    /// </summary>
    internal static bool IsReachableViaTransfer(ControlProjectIr ir, string cmdWid, string obsWid, Unit unitVar) {
      // The visited set compares ordinally, the same way string.Equals does in the target test. It
      // keeps nodes on a cycle from being queued a second time, so the search ends.
      HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
      Queue<string> frontier = new Queue<string>();
      if (visited.Add(cmdWid))
        frontier.Enqueue(cmdWid); 
      
      bool found = false;
      
      // The found flag is checked only between nodes. The node that finds obsWid still finishes
      // scanning all its edge groups before the loop stops.
      while (frontier.Count > 0 && !found)
      {
        string cur = frontier.Dequeue();
        
        // Walks an F# list by hand: xs1 is the current cell and xsl1 is its tail. The empty list's
        // TailOrNull is null, so the loop visits each element and stops without reading the empty
        // cell's head.
        FSharpList<IrEdgeGroup> xs1 = ir.Edges;
        FSharpList<IrEdgeGroup> xsl1 = xs1.TailOrNull;
        
        while (xsl1 != null)
        {
          IrEdgeGroup e = xs1.HeadOrDefault;
          // An edge group is followed from cur only if all three hold: it is a transfer, it is not
          // an explicit reset, and at least one of its sources matches cur according to
          // HostStateModule.EndpointRefMatcher2.
          if (e.IsTransfer && !e.IsExplicitReset && ListModule.Exists(new HostStateModule.EndpointRefMatcher2(cur), e.Sources)) {
            FSharpList<Melronor.Core.EndpointItem> xs10 = e.Targets;
            FSharpList<Melronor.Core.EndpointItem> xsl0 = xs10.TailOrNull;
            
            while (xsl0 != null)
            {
              Melronor.Core.EndpointItem t = xs10.HeadOrDefault;
              // Targets in the exit role are neither compared with obsWid nor queued, so no path
              // continues through an exit endpoint.
              if (!t.Role.Equals(Melronor.Core.EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) {
                // The target is compared with the observation id before the visited check, so a
                // match sets found without obsWid being queued.
                if (string.Equals(t.Ref, obsWid))
                  found = true; 
                else
                  if (visited.Add(t.Ref))
                    frontier.Enqueue(t.Ref); 
              }
              // Moves to the next target cell. The same two-pointer walk as the outer loop ends
              // when the tail of the empty cell is null.
              xs10 = xsl0;
              xsl0 = xs10.TailOrNull;
            }
          }
          xs1 = xsl1;
          xsl1 = xs1.TailOrNull;
        }
      }
      return found;
    }
    
    /// <summary>
    /// A command id reaches itself without any edges. Otherwise the transfer-edge search decides.
    /// The null passed here is how F# represents the unit value ().
    /// </summary>
    internal static bool hasProductTransferPath(ControlProjectIr ir, string cmdWid, string obsWid) {
      return string.Equals(cmdWid, obsWid) || IsReachableViaTransfer(ir, cmdWid, obsWid, null);
    }
    
    /// <summary>
    /// Returns the set stored under key. If there is none, it creates an empty set that uses V's
    /// default equality, stores it and returns it. Callers can add to the result directly and the
    /// dictionary sees the change.
    /// </summary>
    internal static HashSet<V> GetOrAddSet<K, V>(Dictionary<K, HashSet<V>> dict, K key) {
      HashSet<V> existing;
      if (dict.TryGetValue(key, out existing))
        return existing;
      HashSet<V> created = new HashSet<V>();
      dict[key] = created;
      return created;
    }
    
    /// <summary>
    /// Records that the token (wid, birthRoot) has an origin in root rootId, and remembers the scan
    /// in which it was born. The call does nothing if rootId or birthRoot is zero or negative, or
    /// if wid is null or empty. Tuple compares by value, so adding the same pair again leaves the
    /// set unchanged.
    /// </summary>
    internal static void RecordOriginPair(Dictionary<int, HashSet<Tuple<string, int>>> originPairsByRoot, Dictionary<Tuple<string, int>, int> tokenBirthScans, int rootId, string wid, int birthRoot, int birthScan) {
      if (rootId > 0 && birthRoot > 0 && !string.IsNullOrEmpty(wid)) {
        GetOrAddSet(originPairsByRoot, rootId).Add(new Tuple<string, int>(wid, birthRoot));
        Tuple<string, int> key = new Tuple<string, int>(wid, birthRoot);
        // The first birth scan recorded is kept. Example: two calls for ("W", 2), first with
        // birthScan 10 and then with 12, leave tokenBirthScans[("W", 2)] at 10, and the set for
        // rootId holds the pair once.
        if (!tokenBirthScans.ContainsKey(key))
          tokenBirthScans[key] = birthScan;
      }
    }
    
    /// <summary>
    /// Adds every origin pair of srcRoot to dstRoot's set and leaves srcRoot's set as it was.
    /// Example: if root 1 holds {("A",1)} and root 4 holds {("B",4)}, copying 1 to 4 leaves root 4
    /// with {("B",4), ("A",1)}.
    /// </summary>
    internal static void CopyOriginPairs(Dictionary<int, HashSet<Tuple<string, int>>> originPairsByRoot, int srcRoot, int dstRoot) {
      // Ids that are zero or negative, and a root copied onto itself, are skipped, so nothing
      // changes in those cases.
      if (srcRoot > 0 && dstRoot > 0 && srcRoot != dstRoot) {
        HashSet<Tuple<string, int>> source;
        // If srcRoot has no set, or its set is empty, the call returns before GetOrAddSet, so no
        // empty entry is created for dstRoot.
        if (originPairsByRoot.TryGetValue(srcRoot, out source) && source.Count > 0) {
          HashSet<Tuple<string, int>> target = GetOrAddSet(originPairsByRoot, dstRoot);
          foreach (Tuple<string, int> pair in source)
            target.Add(pair);
        }
      }
    }
    
    /// <summary>
    /// Scans xs1 from the head and returns true at the first element equal to value under ordinal
    /// comparison. It returns false for an empty list or when nothing matches.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1) {
      // A cell whose TailOrNull is non-null holds an element, so this condition stops at the empty
      // cell that ends the list.
      while (xs1.TailOrNull != null)
      {
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xs1.TailOrNull;
      }
      return false;
    }
    
    /// <summary>
    /// Performs the same ordinal scan as ContainsValue and gives the same result for the same value
    /// and list.
    /// </summary>
    internal static bool ContainsString<T>(string value, T e, FSharpList<string> xs1) {
      while (xs1.TailOrNull != null)
      {
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xs1.TailOrNull;
      }
      return false;
    }
    
    /// <summary>
    /// Two-argument closure that turns an int i and a wid into the tuple (wid, i), swapping their
    /// order to match the Tuple&lt;string, int&gt; origin pairs above. Example: Invoke(3, "W")
    /// returns ("W", 3). Because it derives from the optimized closure form, callers can supply
    /// both arguments in one call.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class WidRootPairer : OptimizedClosures.FSharpFunc<int, string, Tuple<string, int>> {
      [DebuggerNonUserCode]
      internal WidRootPairer() {
      }
      
      public override Tuple<string, int> Invoke(int i, string wid) {
        return new Tuple<string, int>(wid, i);
      }
      
      internal static readonly WidRootPairer Instance = new WidRootPairer();
    }
    
    /// <summary>
    /// Second stage of IntToStringCurry: passes the second int to the function that the first
    /// application returned.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IntToStringClosure : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;
      
      [DebuggerNonUserCode]
      internal IntToStringClosure(FSharpFunc<int, string> clo2) {
        this.Inner = clo2;
      }
      
      public override string Invoke(int arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried two-int-to-string function. Invoke applies Inner to the first int and wraps the
    /// partial result, so curry.Invoke(a).Invoke(b) equals Inner.Invoke(a).Invoke(b). Each first
    /// application allocates one wrapper.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IntToStringCurry : FSharpFunc<int, FSharpFunc<int, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;
      
      [DebuggerNonUserCode]
      internal IntToStringCurry(FSharpFunc<int, FSharpFunc<int, string>> clo1) {
        this.Inner = clo1;
      }
      
      public override FSharpFunc<int, string> Invoke(int arg10) {
        FSharpFunc<int, string> result = Inner.Invoke(arg10);
        return new IntToStringClosure(result);
      }
    }

    /// <summary>
    /// Second stage of IntToStringCurryWrapper: passes the second int to the partially applied
    /// function.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;
      
      [DebuggerNonUserCode]
      internal IntToStringWrapper(FSharpFunc<int, string> clo2) {
        this.Inner = clo2;
      }
      
      public override string Invoke(int arg20) {
        return Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same currying as IntToStringCurry, but it wraps the partial result in IntToStringWrapper
    /// instead.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IntToStringCurryWrapper : FSharpFunc<int, FSharpFunc<int, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;
      
      [DebuggerNonUserCode]
      internal IntToStringCurryWrapper(FSharpFunc<int, FSharpFunc<int, string>> clo1) {
        this.Inner = clo1;
      }
      
      public override FSharpFunc<int, string> Invoke(int arg10) {
        FSharpFunc<int, string> result = Inner.Invoke(arg10);
        return new IntToStringWrapper(result);
      }
    }
    
    /// <summary>
    /// Predicate that is true for a wid with no key in the captured workIndices map, so as a filter
    /// it keeps the ids that have no index.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class MissingWorkIndexFilter : FSharpFunc<string, bool> {
      public FSharpMap<string, int> workIndices;
      
      [DebuggerNonUserCode]
      internal MissingWorkIndexFilter(FSharpMap<string, int> workIndices) {
        this.workIndices = workIndices;
      }
      
      public override bool Invoke(string wid) {
        return !MapModule.ContainsKey(wid, workIndices);
      }
    }

    /// <summary>
    /// Looks up a wid's index in the captured map. It returns Some index, or None (null) when the
    /// wid is absent.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class WorkIndexLookup : FSharpFunc<string, FSharpOption<int>> {
      public FSharpMap<string, int> workIndices;
      
      [DebuggerNonUserCode]
      internal WorkIndexLookup(FSharpMap<string, int> workIndices) {
        this.workIndices = workIndices;
      }
      
      public override FSharpOption<int> Invoke(string wid) {
        return MapModule.TryFind(wid, workIndices);
      }
    
    }

    /// <summary>
    /// A round counts as completed when its CompletedScan is not null.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class HasCompletedScan : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal HasCompletedScan() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        return r.CompletedScan != null;
      }
      
      internal static readonly HasCompletedScan Instance = new HasCompletedScan();
    }

    /// <summary>
    /// Exact ordinal match against "SELF_RESTART". A different case, or a null Origin, gives false.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IsSelfRestart : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal IsSelfRestart() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        return string.Equals(r.Origin, "SELF_RESTART");
      }
      
      internal static readonly IsSelfRestart Instance = new IsSelfRestart();
    }

    /// <summary>
    /// True for completed rounds that are not self-restarts. Together with PendingNonSelfRestart it
    /// splits the rounds that are not self-restarts: each one satisfies exactly one of the two, and
    /// self-restart rounds satisfy neither.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class CompletedNonSelfRestart : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal CompletedNonSelfRestart() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        if (r.CompletedScan != null) {
          return !string.Equals(r.Origin, "SELF_RESTART");
        }
        else {
          return false;
        }
      }
      
      internal static readonly CompletedNonSelfRestart Instance = new CompletedNonSelfRestart();
    }

    /// <summary>
    /// Projects a round to its API name.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class RoundApiName : FSharpFunc<ApiRoundRecord, string> {
      [DebuggerNonUserCode]
      internal RoundApiName() {
      }
      
      public override string Invoke(ApiRoundRecord r) {
        return r.ApiName;
      }
      
      internal static readonly RoundApiName Instance = new RoundApiName();
    }

    /// <summary>
    /// Uses the same completion test as HasCompletedScan: CompletedScan is not null.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class HasCompletedRound : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal HasCompletedRound() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        return r.CompletedScan != null;
      }
      
      internal static readonly HasCompletedRound Instance = new HasCompletedRound();
    }

    /// <summary>
    /// Projects a round to its API name, the same result RoundApiName gives.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class RoundApiNameSelector : FSharpFunc<ApiRoundRecord, string> {
      [DebuggerNonUserCode]
      internal RoundApiNameSelector() {
      }
      
      public override string Invoke(ApiRoundRecord r) {
        return r.ApiName;
      }
      
      internal static readonly RoundApiNameSelector Instance = new RoundApiNameSelector();
    }
    
    /// <summary>
    /// Same test as CompletedNonSelfRestart: the scan is completed and the origin is not
    /// "SELF_RESTART".
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class CompletedNonSelfRestartAlt : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal CompletedNonSelfRestartAlt() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        if (r.CompletedScan != null) {
          return !string.Equals(r.Origin, "SELF_RESTART");
        }
        else {
          return false;
        }
      }
      
      internal static readonly CompletedNonSelfRestartAlt Instance = new CompletedNonSelfRestartAlt();
    }

    /// <summary>
    /// True for rounds with no CompletedScan whose origin is not "SELF_RESTART". Example: a round
    /// with a null CompletedScan and Origin "USER" passes; the same round with Origin
    /// "SELF_RESTART" does not.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class PendingNonSelfRestart : FSharpFunc<ApiRoundRecord, bool> {
      [DebuggerNonUserCode]
      internal PendingNonSelfRestart() {
      }
      
      public override bool Invoke(ApiRoundRecord r) {
        if (r.CompletedScan == null) {
          return !string.Equals(r.Origin, "SELF_RESTART");
        }
        else {
          return false;
        }
      }
      
      internal static readonly PendingNonSelfRestart Instance = new PendingNonSelfRestart();
    }

    /// <summary>
    /// Projects an admission receipt to its API name.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class ReceiptApiName : FSharpFunc<ApiAdmissionReceipt, string> {
      [DebuggerNonUserCode]
      internal ReceiptApiName() {
      }
      
      public override string Invoke(ApiAdmissionReceipt r) {
        return r.ApiName;
      }
      
      internal static readonly ReceiptApiName Instance = new ReceiptApiName();
    }

    /// <summary>
    /// Projects an admission receipt to its status string.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class ReceiptStatus : FSharpFunc<ApiAdmissionReceipt, string> {
      [DebuggerNonUserCode]
      internal ReceiptStatus() {
      }
      
      public override string Invoke(ApiAdmissionReceipt r) {
        return r.Status;
      }
      
      internal static readonly ReceiptStatus Instance = new ReceiptStatus();
    }

    /// <summary>
    /// A receipt counts as admitted when its status is exactly "ACCEPTED" or "STARTED_FROM_QUEUE"
    /// under ordinal comparison. Any other status, including null, gives false.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IsReceiptAdmitted : FSharpFunc<ApiAdmissionReceipt, bool> {
      [DebuggerNonUserCode]
      internal IsReceiptAdmitted() {
      }
      
      public override bool Invoke(ApiAdmissionReceipt r) {
        if (string.Equals(r.Status, "ACCEPTED")) {
          return true;
        }
        else {
          return string.Equals(r.Status, "STARTED_FROM_QUEUE");
        }
      }
      
      internal static readonly IsReceiptAdmitted Instance = new IsReceiptAdmitted();
    }

    /// <summary>
    /// Passes each diagnostic to HostSerializers.isGrammarDiag and returns its answer.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class GrammarDiagnosticFilter : FSharpFunc<Melronor.Core.Diagnostic, bool> {
      [DebuggerNonUserCode]
      internal GrammarDiagnosticFilter() {
      }
      
      public override bool Invoke(Melronor.Core.Diagnostic d) {
        return HostSerializers.isGrammarDiag(d);
      }
      
      internal static readonly GrammarDiagnosticFilter Instance = new GrammarDiagnosticFilter();
    }
    
    /// <summary>
    /// Innermost stage of the FlowNodeFormat chain: passes the final string argument to the fully
    /// applied function.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class StringToStringWrapper : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      
      [DebuggerNonUserCode]
      internal StringToStringWrapper(FSharpFunc<string, string> clo4) {
        this.Inner = clo4;
      }
      
      public override string Invoke(string arg40) {
        return Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third stage of the FlowNodeFormat chain: applies the int argument and wraps the result in
    /// StringToStringWrapper.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class IntThenStringCurry : FSharpFunc<int, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;
      
      [DebuggerNonUserCode]
      internal IntThenStringCurry(FSharpFunc<int, FSharpFunc<string, string>> clo3) {
        this.Inner = clo3;
      }
      
      public override FSharpFunc<string, string> Invoke(int arg30) {
        FSharpFunc<string, string> result = Inner.Invoke(arg30);
        return new StringToStringWrapper(result);
      }
    }

    /// <summary>
    /// Second stage of the FlowNodeFormat chain: applies the second string and wraps the result in
    /// IntThenStringCurry.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class StringIntStringCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
      
      [DebuggerNonUserCode]
      internal StringIntStringCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> clo2) {
        this.Inner = clo2;
      }
      
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg20) {
        FSharpFunc<int, FSharpFunc<string, string>> result = Inner.Invoke(arg20);
        return new IntThenStringCurry(result);
      }
    }

    /// <summary>
    /// Curried function of (string, string, int, string) that returns a string.
    /// f.Invoke(a).Invoke(b).Invoke(n).Invoke(c) returns
    /// Inner.Invoke(a).Invoke(b).Invoke(n).Invoke(c). Each partial application allocates one
    /// wrapper from the chain of classes above.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class FlowNodeFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;
      
      [DebuggerNonUserCode]
      internal FlowNodeFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> clo1) {
        this.Inner = clo1;
      }
      
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> result = Inner.Invoke(arg10);
        return new StringIntStringCurry(result);
      }
    }

    /// <summary>
    /// Last stage of the FlowResetEdgeFormat chain: passes the third string argument to the
    /// partially applied function.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class StringToStringWrapperB : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      
      [DebuggerNonUserCode]
      internal StringToStringWrapperB(FSharpFunc<string, string> clo3) {
        this.Inner = clo3;
      }
      
      public override string Invoke(string arg30) {
        return Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Second stage of the FlowResetEdgeFormat chain: applies the second string and wraps the
    /// result in StringToStringWrapperB.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class StringPairCurry : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      
      [DebuggerNonUserCode]
      internal StringPairCurry(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.Inner = clo2;
      }
      
      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> result = Inner.Invoke(arg20);
        return new StringToStringWrapperB(result);
      }
    }

    /// <summary>
    /// Curried function of three strings that returns a string. f.Invoke(a).Invoke(b).Invoke(c)
    /// equals Inner.Invoke(a).Invoke(b).Invoke(c), with one wrapper allocated per partial
    /// application.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class FlowResetEdgeFormat : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      
      [DebuggerNonUserCode]
      internal FlowResetEdgeFormat(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.Inner = clo1;
      }
      
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> result = Inner.Invoke(arg10);
        return new StringPairCurry(result);
      }
    }

    /// <summary>
    /// Passes a single string argument to the captured Inner function and returns its result
    /// unchanged.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed class StringToStringWrapperC : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      
      [DebuggerNonUserCode]
      internal StringToStringWrapperC(FSharpFunc<string, string> clo3) {
        this.Inner = clo3;
      }
      
      public override string Invoke(string arg30) {
        return Inner.Invoke(arg30);
      }
    }
    
    [CompilationMapping(SourceConstructFlags.Closure)][Serializable]
    internal sealed partial class SecondArgClosure : FSharpFunc<string, FSharpFunc<string, string>> {
      /// <summary>
      /// Curried two-string function captured by the constructor; it is hidden from the debugger's
      /// variable view.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      
      [DebuggerNonUserCode]
      internal SecondArgClosure(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.Inner = clo2;
      }
    }
  }
}
