/*
 * Holds the function objects that CodegenEngine's other members pass around as F# functions. The
 * curried string wrappers each take one argument per Invoke, call the wrapped function with it,
 * and wrap what comes back in the wrapper for one fewer argument, ending in a plain
 * string-to-string wrapper. Stateless mappers and filters over endpoint items and works keep one
 * shared instance in a static Instance field. The two conflict predicates capture the same lookup
 * tables. ConflictingWorkPredicate builds a WorkPairConflictTest for each id it is given and asks
 * whether any id in its peer set conflicts with that id through IsMutexConflict.
 */
namespace Melronor.Codegen {

using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;


public static partial class CodegenEngine {
    internal sealed partial class StringClosureOne : FSharpFunc<string,string> {
      /// <summary>
      /// Last link of the two-argument chain that starts at StringClosureCurriedOne: it holds a
      /// function that already has its first string and needs only one more.
      /// </summary>
      [DebuggerNonUserCode]
      internal StringClosureOne(FSharpFunc<string,string> innerFunc) {
        this.InnerFunc = innerFunc;
      }
      /// <summary>
      /// Forwards the final string to the held function, so the result is whatever the fully
      /// applied function returns.
      /// </summary>
      public override string Invoke(string arg)
      {
        return InnerFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Wraps a two-string function and takes its arguments one at a time; the first Invoke hands
    /// back a StringClosureOne for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedOne : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedOne(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg)
      {
        // Partially applies the held function to the first string; nothing is computed beyond that
        // until the second string arrives.
        FSharpFunc<string,string> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureOne(next);
      }
    }
    /// <summary>
    /// Takes the final single argument for chains that reach it from StringClosureCurriedTwo, and
    /// so indirectly from StringClosureCurriedThree.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureTwo : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureTwo(FSharpFunc<string,string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override string Invoke(string arg)
      {
        // Returns the fully applied result unchanged, with no conversion or caching.
        return innerFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Middle link for two remaining string arguments: Invoke fixes one and returns a
    /// StringClosureTwo waiting for the last.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedTwo : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedTwo(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg)
      {
        FSharpFunc<string,string> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureTwo(next);
      }
    }
    /// <summary>
    /// Wraps a three-string function. For arguments a, b, c the path is Invoke(a) giving a
    /// StringClosureCurriedTwo over f a, then Invoke(b) giving a StringClosureTwo over f a b, then
    /// Invoke(c) returning f a b c.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedThree : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedThree(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg)
      {
        // Applies only the first of the three strings here; the remaining two stay pending in the
        // returned wrapper.
        FSharpFunc<string,FSharpFunc<string,string>> next =
        this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedTwo(next);
      }
    }
    /// <summary>
    /// Maps an endpoint item to its Ref string; it has no state, so one shared instance serves
    /// every caller.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMapper : FSharpFunc<Core.EndpointItem,string> {
      [DebuggerNonUserCode]
      internal EndpointRefMapper() {
      }
      public override string Invoke(Core.EndpointItem t) { return t.Ref; }
      internal static readonly EndpointRefMapper Instance = new CodegenEngine.EndpointRefMapper();
    }
    /// <summary>
    /// Keeps every endpoint item whose role is anything other than ExitRole.
    /// </summary>
    [Serializable]
    internal sealed class EndpointNotExitFilter : FSharpFunc<Core.EndpointItem,bool> {
      [DebuggerNonUserCode]
      internal EndpointNotExitFilter() {
      }
      public override bool Invoke(Core.EndpointItem t)
      {
        Core.EndpointRole role = t.Role;
        Core.EndpointRole exitRole = Core.EndpointRole.ExitRole;
        // F# generic equality compares the two role values structurally, so any role equal to
        // ExitRole is rejected and every other role passes.
        return !LanguagePrimitives.GenericEqualityComparer.Equals(role, exitRole);
      }
      internal static readonly EndpointNotExitFilter Instance = new CodegenEngine.EndpointNotExitFilter();
    }
    /// <summary>
    /// Selects a work's Id; like the other stateless selectors it is reached through its single
    /// static Instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector8 : FSharpFunc<Ir.IrWork,string> {
      [DebuggerNonUserCode]
      internal WorkIdSelector8() {
      }
      public override string Invoke(Ir.IrWork w) { return w.Id; }
      internal static readonly WorkIdSelector8 Instance = new CodegenEngine.WorkIdSelector8();
    }
    /// <summary>
    /// Projects an endpoint item to its Ref exactly as EndpointRefMapper does, but as a separate
    /// singleton type.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefProjector : FSharpFunc<Core.EndpointItem,string> {
      [DebuggerNonUserCode]
      internal EndpointRefProjector() {
      }
      public override string Invoke(Core.EndpointItem s) { return s.Ref; }
      internal static readonly EndpointRefProjector Instance = new CodegenEngine.EndpointRefProjector();
    }
    /// <summary>
    /// Checks whether one fixed work, leftId, conflicts with another work id given to Invoke. The
    /// captured tables are passed to IsMutexConflict unchanged on every call.
    /// </summary>
    [Serializable]
    internal sealed class WorkPairConflictTest : FSharpFunc<string,bool> {
      /// <summary>
      /// Lookup from work id to work; both ids must be keys here before any conflict check runs.
      /// </summary>
      public FSharpMap<string,Ir.IrWork> worksById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool includePassiveResources;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<string,FSharpList<string>> mutexPeersById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<string,FSharpList<Ir.IrWork>> passivePeersById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpList<Tuple<int,int,FSharpList<string>>> zonesIndexed;
      /// <summary>
      /// The fixed side of the pair; ConflictingWorkPredicate sets it to the id it is testing at
      /// the moment.
      /// </summary>
      public string leftId;
      [DebuggerNonUserCode]
      internal WorkPairConflictTest(FSharpMap<string,Ir.IrWork> worksById, bool includePassiveResources, FSharpMap<string,FSharpList<string>> mutexPeersById, FSharpMap<string,FSharpList<Ir.IrWork>> passivePeersById, FSharpList<Tuple<int,int,FSharpList<string>>> zonesIndexed, string leftId) {
        this.worksById = worksById;
        this.includePassiveResources = includePassiveResources;
        this.mutexPeersById = mutexPeersById;
        this.passivePeersById = passivePeersById;
        this.zonesIndexed = zonesIndexed;
        this.leftId = leftId;
      }
      /// <summary>
      /// Returns false as soon as either id is missing from worksById, and only then indexes the
      /// map. Indexing an FSharpMap with a missing key throws KeyNotFoundException, so the two
      /// ContainsKey checks must come first. For example, leftId "A" present and wb "Z" absent
      /// returns false without calling IsMutexConflict.
      /// </summary>
      public override bool Invoke(string wb)
      {
        FSharpMap<string,Ir.IrWork> works = this.worksById;
        bool hasLeft =
        MapModule.ContainsKey<string,Ir.IrWork>(this.leftId, works);
        if (hasLeft) {
          FSharpMap<string,Ir.IrWork> works2 = this.worksById;
          bool hasRight =
          MapModule.ContainsKey<string,Ir.IrWork>(wb, works2);
          if (hasRight) {
            // Both works are known, so the decision rests entirely on IsMutexConflict with the
            // captured tables and the passive-resource flag.
            return CodegenEngine.IsMutexConflict(this.includePassiveResources, this.mutexPeersById, this.passivePeersById, this.zonesIndexed, this.worksById[this.leftId], this.worksById[wb]);
          }
          else { return false; }
        }
        else { return false; }
      }
    }
    /// <summary>
    /// Answers, for a given work id, whether it conflicts with at least one id in peerSet. It
    /// shares its captured tables with every WorkPairConflictTest it creates.
    /// </summary>
    [Serializable]
    internal sealed class ConflictingWorkPredicate : FSharpFunc<string,bool> {
      public FSharpMap<string,Ir.IrWork> worksById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool includePassiveResources;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<string,FSharpList<string>> mutexPeersById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpMap<string,FSharpList<Ir.IrWork>> passivePeersById;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpList<Tuple<int,int,FSharpList<string>>> zonesIndexed;
      /// <summary>
      /// Ids the candidate is tested against; an empty set makes Invoke return false for every
      /// candidate.
      /// </summary>
      public FSharpSet<string> peerSet;
      [DebuggerNonUserCode]
      internal ConflictingWorkPredicate(FSharpMap<string,Ir.IrWork> worksById, bool includePassiveResources, FSharpMap<string,FSharpList<string>> mutexPeersById, FSharpMap<string,FSharpList<Ir.IrWork>> passivePeersById, FSharpList<Tuple<int,int,FSharpList<string>>> zonesIndexed, FSharpSet<string> peerSet) {
        this.worksById = worksById;
        this.includePassiveResources = includePassiveResources;
        this.mutexPeersById = mutexPeersById;
        this.passivePeersById = passivePeersById;
        this.zonesIndexed = zonesIndexed;
        this.peerSet = peerSet;
      }
      public override bool Invoke(string wa)
      {
        // Copies the map into a local before building the pair test; the test gets the same map
        // reference, not a new map.
        FSharpMap<string,Ir.IrWork> works =
        this.worksById;
        // A fresh pair test is built on each call because leftId differs per candidate; the tables
        // inside it are the same references each time.
        FSharpFunc<string,bool> pred =
        new CodegenEngine.WorkPairConflictTest(works, this.includePassiveResources, this.mutexPeersById, this.passivePeersById, this.zonesIndexed, wa);
        // SetModule.Exists stops at the first peer for which the pair test is true. Peers missing
        // from worksById count as no conflict, because the pair test returns false for them.
        return SetModule.Exists<string>(pred, this.peerSet);
      }
    }
    /// <summary>
    /// Final link of the int-to-string chain: holds a function that already has its first int and
    /// needs one more.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureOne : FSharpFunc<int,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int,string> innerFunc;
      [DebuggerNonUserCode]
      internal IntToStringClosureOne(FSharpFunc<int,string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override string Invoke(int arg)
      {
        // Forwards the last int and returns the string produced by the fully applied function.
        return innerFunc.Invoke(arg);
      }
    }
    /// <summary>
    /// Takes a two-int function one argument at a time; the first Invoke returns an
    /// IntToStringClosureOne for the second int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureCurried : FSharpFunc<int,FSharpFunc<int,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int,FSharpFunc<int,string>> innerFunc;
      [DebuggerNonUserCode]
      internal IntToStringClosureCurried(FSharpFunc<int,FSharpFunc<int,string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<int,string> Invoke(int arg)
      {
        // Partially applies the first int; the held function is not run to a string until the
        // second int is supplied.
        FSharpFunc<int,string> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.IntToStringClosureOne(next);
      }
    }
    /// <summary>
    /// Keeps an endpoint item only if its role is not ExitRole and its Ref is a key of worksById.
    /// </summary>
    [Serializable]
    internal sealed class KnownTargetFilter : FSharpFunc<Core.EndpointItem,bool> {
      public FSharpMap<string,Ir.IrWork> worksById;
      [DebuggerNonUserCode]
      internal KnownTargetFilter(FSharpMap<string,Ir.IrWork> worksById) {
        this.worksById = worksById;
      }
      public override bool Invoke(Core.EndpointItem t)
      {
        Core.EndpointRole role = t.Role;
        Core.EndpointRole exitRole = Core.EndpointRole.ExitRole;
        bool notExit =
        !LanguagePrimitives.GenericEqualityComparer.Equals(role, exitRole);
        // Exit items are rejected before any map lookup, so their Ref is never looked up.
        if (notExit) {
          FSharpMap<string,Ir.IrWork> works = this.worksById;
          // A non-exit item whose Ref names no known work is dropped here rather than failing
          // later when the work is fetched.
          return MapModule.ContainsKey<string,Ir.IrWork>(t.Ref, works);
        }
        else { return false; }
      }
    }
    /// <summary>
    /// Matches endpoint items whose Ref equals one captured peer id.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefEqualityTest : FSharpFunc<Core.EndpointItem,bool> {
      public string peer;
      [DebuggerNonUserCode]
      internal EndpointRefEqualityTest(string peer) {
        this.peer = peer;
      }
      public override bool Invoke(Core.EndpointItem wt)
      {
        // Static string.Equals compares ordinally and is case-sensitive, and two null strings
        // compare equal while a null and a non-null string do not.
        return string.Equals(wt.Ref, this.peer);
      }
    }
    /// <summary>
    /// Final one-argument link of the long chain that starts at StringClosureCurriedTen and passes
    /// down through StringClosureCurriedFour.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureFour : FSharpFunc<string,string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,string> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureFour(FSharpFunc<string,string> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override string Invoke(string arg) { return innerFunc.Invoke(arg); }
    }
    /// <summary>
    /// Two strings remain at this point; Invoke fixes one and returns a StringClosureFour for the
    /// last.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedFour : FSharpFunc<string,FSharpFunc<string,string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,string>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedFour(FSharpFunc<string,FSharpFunc<string,string>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,string> Invoke(string arg)
      {
        FSharpFunc<string,string> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureFour(next);
      }
    }
    /// <summary>
    /// Three strings remain; each level applies exactly one and returns the wrapper one level
    /// shorter, here StringClosureCurriedFour.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedFive : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedFive(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg)
      {
        FSharpFunc<string,FSharpFunc<string,string>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedFour(next);
      }
    }
    /// <summary>
    /// Four strings remain; Invoke returns a StringClosureCurriedFive over the partly applied
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedSix : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedSix(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(string arg)
      {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedFive(next);
      }
    }
    /// <summary>
    /// Five strings remain; Invoke returns a StringClosureCurriedSix after applying one.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedSeven : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedSeven(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Invoke(string arg)
      {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedSix(next);
      }
    }
    /// <summary>
    /// Six strings remain; Invoke returns a StringClosureCurriedSeven, still without running the
    /// underlying function.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedEight : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedEight(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> Invoke(string arg)
      {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedSeven(next);
      }
    }
    /// <summary>
    /// Seven strings remain; Invoke returns a StringClosureCurriedEight.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedNine : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedNine(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> Invoke(string arg)
      {
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedEight(next);
      }
    }
    /// <summary>
    /// Entry of the longest chain, for a function of eight strings. Each Invoke applies one string
    /// and steps down one wrapper: Ten, Nine, Eight, Seven, Six, Five, StringClosureCurriedFour,
    /// then StringClosureFour, whose Invoke with the eighth string returns the final string.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureCurriedTen : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>> innerFunc;
      [DebuggerNonUserCode]
      internal StringClosureCurriedTen(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>> innerFunc) {
        this.innerFunc = innerFunc;
      }
      public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> Invoke(string arg)
      {
        // Only the first of the eight strings is applied here; the held function produces its
        // string result only when the eighth argument reaches StringClosureFour.
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> next = this.innerFunc.Invoke(arg);
        return new CodegenEngine.StringClosureCurriedNine(next);
      }
    }
}
}
