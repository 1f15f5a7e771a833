/*
 * Supplies the small function objects that the runtime engine hands to F# list, set and map
 * operations when it sorts command groups, joins and edge groups. Most are predicates over a
 * DefaultCmdGroup that split groups by their self-looping, product-only, repeat and watch flags.
 * The others project ids, build key/value tuples, or expand an edge group into source–target
 * pairs. Stateful ones keep a map, set, dictionary, ScanState or the project IR in public fields
 * set by the constructor and only read them, so they see whatever those objects hold when invoked.
 * Most parameterless ones expose a shared static Instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime {
  public static partial class RuntimeEngine {
    /// <summary>
    /// Chooser over API rounds: keeps only the rounds of one command work and tags each with its
    /// product's self-loop flag.
    /// </summary>
    internal sealed class ProductSelfLoopRoundChooser : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrApiRound, Microsoft.FSharp.Core.FSharpOption<System.Tuple<Melronor.Ir.IrApiRound, bool, bool>>> {
      /// <summary>
      /// Self-loop flag per product, keyed by (SystemName, ApiName), the same key shape
      /// RewindFlagMapper emits.
      /// </summary>
      public FSharpMap<Tuple<string, string>, bool> prodSelfLooping;

      /// <summary>
      /// Command work id that a round's CommandWorkId must equal for the round to be kept.
      /// </summary>
      public string cmdId;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ProductSelfLoopRoundChooser(FSharpMap<Tuple<string, string>, bool> prodSelfLooping, string cmdId) {
        this.prodSelfLooping = prodSelfLooping;
        this.cmdId = cmdId;
      }

      /// <summary>
      /// Returns Some for a kept round and null (F# None) otherwise, so a choose call drops rounds
      /// of other commands.
      /// </summary>
      public override FSharpOption<Tuple<Melronor.Ir.IrApiRound, bool, bool>> Invoke(Melronor.Ir.IrApiRound r) {
        // string.Equals is ordinal here; two null ids also count as equal.
        if (string.Equals(r.CommandWorkId, cmdId)) {
          Melronor.Ir.IrApiRound r2 = r;
          var prodKey = new Tuple<string, string>(r.SystemName, r.ApiName);
          // A product missing from the map is not an error. It falls through to the false branch
          // below, so unknown products are treated as not self-looping.
          var prodLoop = Microsoft.FSharp.Collections.MapModule.TryFind(prodKey, prodSelfLooping);
          bool prodLoop2;
          if (prodLoop != null) {
            prodLoop2 = prodLoop.Value;
          }
          else {
            prodLoop2 = false;
          }

          // The tuple is (round, self-loop flag, true). The third item is the literal true on
          // every path that returns Some.
          return FSharpOption<Tuple<Melronor.Ir.IrApiRound, bool, bool>>.Some(new Tuple<Melronor.Ir.IrApiRound, bool, bool>(r2, prodLoop2, true));
        }

        return null;
      }
    }

    /// <summary>
    /// Keeps groups that are neither all-self-looping nor product-only. With ExcludedFlagFilter and
    /// RewindFlagFilter it splits groups into three disjoint classes.
    /// </summary>
    internal sealed class NotExcludedFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NotExcludedFilter() {
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // allSelfLooping is tested first, so a group with both flags set is rejected here and is
        // claimed by RewindFlagFilter, not ExcludedFlagFilter.
        if (!g.allSelfLooping) {
          return !g.isProductOnly;
        }

        return false;
      }

      internal static readonly NotExcludedFilter Instance = new NotExcludedFilter();
    }

    /// <summary>
    /// Keeps groups whose command work counts as watched in the given works map. Together with the
    /// two Unwatched filters below, each group passes exactly one of the three.
    /// </summary>
    internal sealed class IsWatchedWorkFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public FSharpMap<string, IrWork> worksByIdForWatch;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsWatchedWorkFilter(FSharpMap<string, IrWork> worksByIdForWatch) {
        this.worksByIdForWatch = worksByIdForWatch;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // The watch decision is made entirely by isWatchWork on the group's command work id.
        return RuntimeEngine.isWatchWork(worksByIdForWatch, g.commandWorkId);
      }
    }

    /// <summary>
    /// Keeps unwatched groups whose repeatDeclared flag is set.
    /// </summary>
    internal sealed class UnwatchedFlaggedFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public FSharpMap<string, IrWork> worksByIdForWatch;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UnwatchedFlaggedFilter(FSharpMap<string, IrWork> worksByIdForWatch) {
        this.worksByIdForWatch = worksByIdForWatch;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // Watched groups are rejected before the flag is read, so watched groups never land here,
        // whatever their flag.
        if (RuntimeEngine.isWatchWork(worksByIdForWatch, g.commandWorkId)) {
          return false;
        }

        return g.repeatDeclared;
      }
    }

    /// <summary>
    /// Keeps unwatched groups without repeatDeclared, the complement of UnwatchedFlaggedFilter
    /// within unwatched groups.
    /// </summary>
    internal sealed class UnwatchedUnflaggedFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public FSharpMap<string, IrWork> worksByIdForWatch;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UnwatchedUnflaggedFilter(FSharpMap<string, IrWork> worksByIdForWatch) {
        this.worksByIdForWatch = worksByIdForWatch;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        if (RuntimeEngine.isWatchWork(worksByIdForWatch, g.commandWorkId)) {
          return false;
        }

        return !g.repeatDeclared;
      }
    }

    /// <summary>
    /// Matches an endpoint whose Ref equals the captured id by ordinal comparison. It behaves the
    /// same as SourceRefMatchFilter.
    /// </summary>
    internal sealed class ForwardEndpointMatcher : Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool> {
      public string cur;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ForwardEndpointMatcher(string cur) {
        this.cur = cur;
      }

      public override bool Invoke(EndpointItem s) {
        return string.Equals(s.Ref, cur);
      }
    }

    /// <summary>
    /// Maps a command group to its id paired with every work it can affect: endpoints reachable
    /// from its command work plus its observed works.
    /// </summary>
    internal sealed class CmdReachSelector : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, Tuple<string, FSharpSet<string>>> {
      public ControlProjectIr ir;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CmdReachSelector(ControlProjectIr ir) {
        this.ir = ir;
      }

      public override Tuple<string, FSharpSet<string>> Invoke(DefaultCmdGroup g) {
        string item = g.commandWorkId;
        // Reachability is computed afresh from the IR for each group; nothing is cached between
        // calls.
        var aw = RuntimeEngine.ReachableEndpointRefs(ir, g.commandWorkId);
        var bw = new FSharpSet<string>(g.observeWorkIds);
        // Union removes overlap. With reachable {A, B} and observeWorkIds [B, C], the result is
        // (id, {A, B, C}).
        return new Tuple<string, FSharpSet<string>>(item, SetModule.Union<string>(aw, bw));
      }
    }

    /// <summary>
    /// Projects an endpoint to its Ref string.
    /// </summary>
    internal sealed class EndpointRefSelector8 : Microsoft.FSharp.Core.FSharpFunc<EndpointItem, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EndpointRefSelector8() {
      }

      public override string Invoke(EndpointItem t) {
        return t.Ref;
      }

      internal static readonly EndpointRefSelector8 Instance = new EndpointRefSelector8();
    }

    /// <summary>
    /// Lists the Ref of every target of an edge group, in target order, keeping duplicates.
    /// </summary>
    internal sealed class EdgeTargetRefs : Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, FSharpList<string>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeTargetRefs() {
      }

      public override FSharpList<string> Invoke(IrEdgeGroup ed) {
        return ListModule.Map(RuntimeEngine.EndpointRefSelector8.Instance, ed.Targets);
      }

      internal static readonly EdgeTargetRefs Instance = new EdgeTargetRefs();
    }

    /// <summary>
    /// Marks real joins: edge groups that are neither explicit resets nor self cycles and that have
    /// at least two sources.
    /// </summary>
    internal sealed class MultiSourceJoinEdge : Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MultiSourceJoinEdge() {
      }

      public override bool Invoke(IrEdgeGroup ed) {
        // Reset and self-cycle groups are rejected before Sources is read, so they never count as
        // joins, whatever their source count.
        if (!ed.IsExplicitReset && !ed.IsSelfCycle) {
          // A group with sources [A, B] passes; one with a single source fails.
          return ed.Sources.Length >= 2;
        }

        return false;
      }

      internal static readonly MultiSourceJoinEdge Instance = new MultiSourceJoinEdge();
    }

    /// <summary>
    /// Projects a group to its command work id.
    /// </summary>
    internal sealed class CmdIdSelector : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CmdIdSelector() {
      }

      public override string Invoke(DefaultCmdGroup g) {
        return g.commandWorkId;
      }

      internal static readonly CmdIdSelector Instance = new CmdIdSelector();
    }

    /// <summary>
    /// Decides whether a work id is a multi-join target, either by its own join count or by
    /// membership in a precomputed set.
    /// </summary>
    internal sealed class MultiJoinTargetTest : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      /// <summary>
      /// Join count per work id. Ids that are absent count as 0, not as an error.
      /// </summary>
      public System.Collections.Generic.Dictionary<string, int> joinCounts;

      public FSharpSet<string> multiJoinTargets;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MultiJoinTargetTest(System.Collections.Generic.Dictionary<string, int> joinCounts, FSharpSet<string> multiJoinTargets) {
        this.joinCounts = joinCounts;
        this.multiJoinTargets = multiJoinTargets;
      }

      public override bool Invoke(string w) {
        // ContainsKey guards the indexer, so an unknown id reads as 0 instead of throwing
        // KeyNotFoundException.
        var joinCountValue = joinCounts.ContainsKey(w) ? joinCounts[w] : 0;
        // Two joins are enough. With joinCounts {X: 2}, X passes here. With {X: 1}, the set below
        // decides.
        if (joinCountValue >= 2) {
          return true;
        }

        return SetModule.Contains(w, multiJoinTargets);
      }
    }

    /// <summary>
    /// Tests whether any work reachable from a group's command is a multi-join target by
    /// MultiJoinTargetTest's rules.
    /// </summary>
    internal sealed class ReachesMultiJoinTest : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      /// <summary>
      /// Reach set per command work id. It must hold an entry for every group tested.
      /// </summary>
      public FSharpMap<string, FSharpSet<string>> reachByCmd;

      public System.Collections.Generic.Dictionary<string, int> joinCounts;

      public FSharpSet<string> multiJoinTargets;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ReachesMultiJoinTest(FSharpMap<string, FSharpSet<string>> reachByCmd, System.Collections.Generic.Dictionary<string, int> joinCounts, FSharpSet<string> multiJoinTargets) {
        this.reachByCmd = reachByCmd;
        this.joinCounts = joinCounts;
        this.multiJoinTargets = multiJoinTargets;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // The F# Map indexer throws KeyNotFoundException if the group's id has no reach entry. An
        // empty reach set yields false. A fresh MultiJoinTargetTest is built per call and shares
        // the same dictionary and set.
        return SetModule.Exists(new RuntimeEngine.MultiJoinTargetTest(joinCounts, multiJoinTargets), reachByCmd[g.commandWorkId]);
      }
    }

    /// <summary>
    /// Keeps groups whose command work id is in the captured set of joined-token command ids.
    /// </summary>
    internal sealed class JoinedTokenCmdTest : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public FSharpSet<string> joinedTokCmdIds;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal JoinedTokenCmdTest(FSharpSet<string> joinedTokCmdIds) {
        this.joinedTokCmdIds = joinedTokCmdIds;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        return SetModule.Contains(g.commandWorkId, joinedTokCmdIds);
      }
    }

    /// <summary>
    /// Keeps product-only groups that are not all-self-looping. It is the middle class of the
    /// three-way split with NotExcludedFilter and RewindFlagFilter.
    /// </summary>
    internal sealed class ExcludedFlagFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ExcludedFlagFilter() {
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // For a group with allSelfLooping false and isProductOnly true, it returns true here,
        // while NotExcludedFilter returns false for the same group.
        if (!g.allSelfLooping) {
          return g.isProductOnly;
        }

        return false;
      }

      internal static readonly ExcludedFlagFilter Instance = new ExcludedFlagFilter();
    }

    /// <summary>
    /// Keeps groups with repeatDeclared set, ignoring watch status.
    /// </summary>
    internal sealed class FlaggedFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FlaggedFilter() {
      }

      public override bool Invoke(DefaultCmdGroup g) {
        return g.repeatDeclared;
      }

      internal static readonly FlaggedFilter Instance = new FlaggedFilter();
    }

    /// <summary>
    /// Keeps groups without repeatDeclared, the exact complement of FlaggedFilter.
    /// </summary>
    internal sealed class UnflaggedFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UnflaggedFilter() {
      }

      public override bool Invoke(DefaultCmdGroup g) {
        return !g.repeatDeclared;
      }

      internal static readonly UnflaggedFilter Instance = new UnflaggedFilter();
    }

    /// <summary>
    /// Keeps groups whose command work isDropFeederCommandWork accepts against the captured IR.
    /// </summary>
    internal sealed class DropFeederFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public ControlProjectIr ir;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DropFeederFilter(ControlProjectIr ir) {
        this.ir = ir;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        return RuntimeEngine.isDropFeederCommandWork(ir, g.commandWorkId);
      }
    }

    /// <summary>
    /// Keeps all-self-looping groups, regardless of isProductOnly.
    /// </summary>
    internal sealed class RewindFlagFilter : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RewindFlagFilter() {
      }

      public override bool Invoke(DefaultCmdGroup g) {
        return g.allSelfLooping;
      }

      internal static readonly RewindFlagFilter Instance = new RewindFlagFilter();
    }

    /// <summary>
    /// Predicate over an int that rejects every value, so filtering with it yields an empty result
    /// and an exists test yields false.
    /// </summary>
    internal sealed class AlwaysFalseFilter : Microsoft.FSharp.Core.FSharpFunc<int, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AlwaysFalseFilter() {
      }

      public override bool Invoke(int _arg1) {
        return false;
      }

      internal static readonly AlwaysFalseFilter Instance = new AlwaysFalseFilter();
    }

    /// <summary>
    /// Matches a source endpoint whose Ref equals the captured id by ordinal comparison.
    /// </summary>
    internal sealed class SourceRefMatchFilter : Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool> {
      public string cur;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SourceRefMatchFilter(string cur) {
        this.cur = cur;
      }

      public override bool Invoke(EndpointItem src) {
        return string.Equals(src.Ref, cur);
      }
    }

    /// <summary>
    /// Applies the same watch test as IsWatchedWorkFilter, but to a bare work id instead of a
    /// group.
    /// </summary>
    internal sealed class IsWorkWatchedTest : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public FSharpMap<string, IrWork> worksByIdForWatch;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsWorkWatchedTest(FSharpMap<string, IrWork> worksByIdForWatch) {
        this.worksByIdForWatch = worksByIdForWatch;
      }

      public override bool Invoke(string wid) {
        return RuntimeEngine.isWatchWork(worksByIdForWatch, wid);
      }
    }

    /// <summary>
    /// True only when the scan state knows the work and its phase is Finish.
    /// </summary>
    internal sealed class EntryStateCheck : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public ScanState state;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EntryStateCheck(ScanState state) {
        this.state = state;
      }

      public override bool Invoke(string wid) {
        // An id absent from state.works reads as false instead of throwing, so unknown works never
        // count as finished.
        if (state.works.ContainsKey(wid)) {
          Phase item = state.works[wid].phaseValue;
          Phase b = Phase.Finish;
          // Generic F# equality compares the two phase values, so the answer depends only on the
          // work's phase at call time.
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(item, b);
        }

        return false;
      }
    }

    /// <summary>
    /// Same test as EntryStateCheck: a known work whose phase is Finish. The state is read at each
    /// call, so results follow later changes to it.
    /// </summary>
    internal sealed class FinishPhaseProbe : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public ScanState state;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal FinishPhaseProbe(ScanState state) {
        this.state = state;
      }

      public override bool Invoke(string wid) {
        if (state.works.ContainsKey(wid)) {
          Phase item = state.works[wid].phaseValue;
          Phase b = Phase.Finish;
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(item, b);
        }

        return false;
      }
    }

    /// <summary>
    /// True only when the scan state knows the work and its phase is Going. Unknown ids give false.
    /// </summary>
    internal sealed class GoingPhaseTest : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public ScanState state;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal GoingPhaseTest(ScanState state) {
        this.state = state;
      }

      public override bool Invoke(string wid) {
        if (state.works.ContainsKey(wid)) {
          Phase item = state.works[wid].phaseValue;
          Phase b = Phase.Going;
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(item, b);
        }

        return false;
      }
    }

    /// <summary>
    /// Projects an (int, set) pair to its int.
    /// </summary>
    internal sealed class TupleCountSelector2 : Microsoft.FSharp.Core.FSharpFunc<Tuple<int, FSharpSet<string>>, int> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TupleCountSelector2() {
      }

      public override int Invoke(Tuple<int, FSharpSet<string>> tupledArg) {
        return tupledArg.Item1;
      }

      internal static readonly TupleCountSelector2 Instance = new TupleCountSelector2();
    }

    /// <summary>
    /// Keeps (int, set) pairs whose set has at least one element. For (3, {}) it returns false and
    /// for (3, {A}) it returns true.
    /// </summary>
    internal sealed class TupleSetNonEmptyTest : Microsoft.FSharp.Core.FSharpFunc<Tuple<int, FSharpSet<string>>, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TupleSetNonEmptyTest() {
      }

      public override bool Invoke(Tuple<int, FSharpSet<string>> tupledArg) {
        FSharpSet<string> present = tupledArg.Item2;
        return !present.IsEmpty;
      }

      internal static readonly TupleSetNonEmptyTest Instance = new TupleSetNonEmptyTest();
    }

    /// <summary>
    /// Projects a group to its command work id, like CmdIdSelector.
    /// </summary>
    internal sealed class CmdIdKeySelector : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CmdIdKeySelector() {
      }

      public override string Invoke(DefaultCmdGroup g) {
        return g.commandWorkId;
      }

      internal static readonly CmdIdKeySelector Instance = new CmdIdKeySelector();
    }

    /// <summary>
    /// Keeps groups whose command work id is not yet a key of the captured map.
    /// </summary>
    internal sealed class UnknownCmdIdTest : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, bool> {
      public FSharpMap<string, DefaultCmdGroup> cmdGroupById;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UnknownCmdIdTest(FSharpMap<string, DefaultCmdGroup> cmdGroupById) {
        this.cmdGroupById = cmdGroupById;
      }

      public override bool Invoke(DefaultCmdGroup g) {
        // Only the id is compared. A group whose id is already mapped is rejected even if the
        // mapped group is a different object.
        return !cmdGroupById.ContainsKey(g.commandWorkId);
      }
    }

    /// <summary>
    /// Projects a string pair to its second item.
    /// </summary>
    internal sealed class PairSecondSelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairSecondSelector() {
      }

      public override string Invoke(Tuple<string, string> tupledArg) {
        return tupledArg.Item2;
      }

      internal static readonly PairSecondSelector Instance = new PairSecondSelector();
    }

    /// <summary>
    /// Turns a key with its list of string pairs into the key with the set of second items.
    /// </summary>
    internal sealed class GroupTargetSetMapper : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpSet<string>>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal GroupTargetSetMapper() {
      }

      public override Tuple<string, FSharpSet<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg) {
        string item = tupledArg.Item1;
        FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
        FSharpList<string> item2 = ListModule.Map(RuntimeEngine.PairSecondSelector.Instance, pairs);
        // Building a set drops duplicates and list order. For ("A", [("A","X"), ("A","Y"),
        // ("A","X")]) the result is ("A", {X, Y}).
        return new Tuple<string, FSharpSet<string>>(item, new FSharpSet<string>(item2));
      }

      internal static readonly GroupTargetSetMapper Instance = new GroupTargetSetMapper();
    }

    /// <summary>
    /// Projects a string pair to its first item.
    /// </summary>
    internal sealed class PairFirstSelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairFirstSelector() {
      }

      public override string Invoke(Tuple<string, string> tupledArg) {
        return tupledArg.Item1;
      }

      internal static readonly PairFirstSelector Instance = new PairFirstSelector();
    }

    /// <summary>
    /// Pairs an observed work id with the command work id of the captured group.
    /// </summary>
    internal sealed class ObsWithCmdIdMapper : Microsoft.FSharp.Core.FSharpFunc<string, Tuple<string, string>> {
      public DefaultCmdGroup Group;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ObsWithCmdIdMapper(DefaultCmdGroup g) {
        this.Group = g;
      }

      public override Tuple<string, string> Invoke(string obs) {
        // The observed work comes first and the command second. For command C, observed O gives
        // (O, C).
        return new Tuple<string, string>(obs, Group.commandWorkId);
      }
    }

    /// <summary>
    /// Expands a group into one (observed work, command) pair per entry of observeWorkIds, in list
    /// order.
    /// </summary>
    internal sealed class CmdTargetPairsMapper : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, FSharpList<Tuple<string, string>>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CmdTargetPairsMapper() {
      }

      public override FSharpList<Tuple<string, string>> Invoke(DefaultCmdGroup g) {
        // A group with id C and observeWorkIds [O1, O2] yields [(O1, C), (O2, C)]. An empty list
        // yields no pairs. If such pairs are grouped by their first item and passed to
        // GroupTargetSetMapper, the result is, for each observed work, the set of commands
        // observing it.
        return ListModule.Map(new RuntimeEngine.ObsWithCmdIdMapper(g), g.observeWorkIds);
      }

      internal static readonly CmdTargetPairsMapper Instance = new CmdTargetPairsMapper();
    }

    /// <summary>
    /// Pairs a group's command work id with its observeWorkIds list unchanged, keeping order and
    /// duplicates.
    /// </summary>
    internal sealed class CmdIdWithTargetsMapper : Microsoft.FSharp.Core.FSharpFunc<DefaultCmdGroup, Tuple<string, FSharpList<string>>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CmdIdWithTargetsMapper() {
      }

      public override Tuple<string, FSharpList<string>> Invoke(DefaultCmdGroup g) {
        return new Tuple<string, FSharpList<string>>(g.commandWorkId, g.observeWorkIds);
      }

      internal static readonly CmdIdWithTargetsMapper Instance = new CmdIdWithTargetsMapper();
    }

    /// <summary>
    /// Maps an API round to its product key (SystemName, ApiName) and whether hasTopologicalRewind
    /// holds for that round in the captured IR.
    /// </summary>
    internal sealed class RewindFlagMapper : Microsoft.FSharp.Core.FSharpFunc<IrApiRound, Tuple<Tuple<string, string>, bool>> {
      public ControlProjectIr ir;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RewindFlagMapper(ControlProjectIr ir) {
        this.ir = ir;
      }

      public override Tuple<Tuple<string, string>, bool> Invoke(IrApiRound r) {
        var prodKey = new Tuple<string, string>(r.SystemName, r.ApiName);
        var hasRewind = RuntimeEngine.hasTopologicalRewind(ir, r);
        // Rounds that share a product produce tuples with equal keys. Any map built from them has
        // to settle which flag wins.
        return new Tuple<Tuple<string, string>, bool>(prodKey, hasRewind);
      }
    }

    /// <summary>
    /// Projects a string pair to its second item.
    /// </summary>
    internal sealed class PairSecondValueSelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairSecondValueSelector() {
      }

      public override string Invoke(Tuple<string, string> tupledArg) {
        return tupledArg.Item2;
      }

      internal static readonly PairSecondValueSelector Instance = new PairSecondValueSelector();
    }

    /// <summary>
    /// Like GroupTargetSetMapper, but keeps the second items as a list, preserving their order and
    /// duplicates.
    /// </summary>
    internal sealed class PairGroupTargetsMapper : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairGroupTargetsMapper() {
      }

      public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg) {
        string item = tupledArg.Item1;
        FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
        // For ("A", [("A","X"), ("A","X")]) it returns ("A", [X, X]).
        return new Tuple<string, FSharpList<string>>(item, ListModule.Map(RuntimeEngine.PairSecondValueSelector.Instance, pairs));
      }

      internal static readonly PairGroupTargetsMapper Instance = new PairGroupTargetsMapper();
    }

    /// <summary>
    /// Projects a string pair to its first item.
    /// </summary>
    internal sealed class PairFirstValueSelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairFirstValueSelector() {
      }

      public override string Invoke(Tuple<string, string> tupledArg) {
        return tupledArg.Item1;
      }

      internal static readonly PairFirstValueSelector Instance = new PairFirstValueSelector();
    }

    /// <summary>
    /// Expands an edge group into (source ref, target ref) pairs, skipping targets that
    /// IsExitFilter accepts.
    /// </summary>
    internal sealed class EdgeTargetPairsSource : Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeTargetPairsSource() {
      }

      internal static readonly EdgeTargetPairsSource Instance = new EdgeTargetPairsSource();
        /// <summary>Every source of the group paired with every target that is not an exit.</summary>
        public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
        {
            // Pairs are gathered in a mutable list first and copied into an immutable F# list at
            // the end.
            var pairs = new global::System.Collections.Generic.List<global::System.Tuple<string, string>>();
            // Order is source-major. Sources [A, B] with targets [X, E], where E is an exit, give
            // [(A, X), (B, X)]. No sources, or only exit targets, give an empty list.
            foreach (global::Melronor.Core.EndpointItem s in ed.Sources)
                foreach (global::Melronor.Core.EndpointItem t in ed.Targets)
                    if (!RuntimeEngine.IsExitFilter.Shared.Invoke(t)) pairs.Add(global::System.Tuple.Create(s.Ref, t.Ref));
            // OfSeq copies the list contents, so later changes to the local list would not reach
            // the returned F# list.
            return global::Microsoft.FSharp.Collections.ListModule.OfSeq(pairs);
        }
    }

    /// <summary>
    /// Keeps edge groups that are neither explicit resets nor self cycles. It is
    /// MultiSourceJoinEdge without the two-source condition.
    /// </summary>
    internal sealed class NonSelfCycleEdgeTest : Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NonSelfCycleEdgeTest() {
      }

      public override bool Invoke(IrEdgeGroup e) {
        // An explicit reset is rejected before IsSelfCycle is read.
        if (!e.IsExplicitReset) {
          return !e.IsSelfCycle;
        }

        return false;
      }

      internal static readonly NonSelfCycleEdgeTest Instance = new NonSelfCycleEdgeTest();
    }

    /// <summary>
    /// Projects a string pair to its second item.
    /// </summary>
    internal sealed class PairSecondKeySelector : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, string> {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PairSecondKeySelector() {
      }

      public override string Invoke(Tuple<string, string> tupledArg) {
        return tupledArg.Item2;
      }

      internal static readonly PairSecondKeySelector Instance = new PairSecondKeySelector();
    }

    internal sealed partial class KeyedPairListMapper : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>> {
      /// <summary>
      /// Its base type fixes the shape: a key with a list of string pairs goes in, and the key with
      /// a list of strings comes out.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal KeyedPairListMapper() {
      }
    }
  }
}
