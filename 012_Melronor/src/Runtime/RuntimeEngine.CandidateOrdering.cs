/*
 * Builds the admission flags, per-work counts and stamp functions used to rank start candidates.
 * It also renders scalar values as text, merges fork source fields and decides whether a work may
 * start. CanStartWork makes that start decision by evaluating the when guard, then the while
 * guard, then the work's interlocks, stopping at the first that fails. Guard evaluation reports
 * through EmitObservation, which advances a shared ordinal cell so decision ids within a scan
 * follow call order. Mutable state such as the ordinal and the transfer-field maps comes in as
 * FSharpRef cells owned by the caller.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.Operators;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    /// <summary>
    /// Returns the admitted flags, the per-work counts and three stamp functions built on them.
    /// admitted starts as AllFalseFlags, so every key begins false and only the passes below set
    /// entries to true. The map sits in an FSharpRef because each Add returns a new immutable map.
    /// </summary>
    internal static Tuple<FSharpMap<string, bool>, FSharpMap<string, int>, FSharpFunc<string, Tuple<EligStampKey, int>>, FSharpFunc<string, Tuple<EligStampKey, int, int, int>>, FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>>> buildCandidateOrderHelper(ControlProjectIr ir, WorkIndex index, FSharpMap<string, WorkRuntimeState> snap, int eligClock, FSharpSet<string> directStarts, FSharpMap<int, bool> edgeBaseOk, FSharpFunc<string, bool> canDirectAdmit) {
      var uidRanks = index.UidRanks;
      var admitted = new FSharpRef<FSharpMap<string, bool>>(index.AllFalseFlags);
      var as_ = index.OrderIds;
      var _as_ = as_.TailOrNull;
      // The loop runs while the current cell has a tail, which holds for every non-empty cell.
      // Each ordered id is therefore visited once, in order, and an empty list skips the loop.
      while (_as_ != null) {
        string sid;
        sid = as_.HeadOrDefault;
        // A work is admitted directly only when its snapshot phase is Ready, it is a direct start
        // and canDirectAdmit agrees; the && chain skips canDirectAdmit when an earlier test fails.
        // snap must hold every ordered id, since the map indexer throws for a missing key.
        if ((snap[sid].phaseValue.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) && directStarts.Contains(sid)) && canDirectAdmit.Invoke(sid))
          admitted.contents = admitted.contents.Add(sid, true);
        as_ = _as_;
        _as_ = as_.TailOrNull;
      }
      var as_1 = ir.Edges;
      var _as_1 = as_1.TailOrNull;
      while (_as_1 != null) {
        IrEdgeGroup ed;
        ed = as_1.HeadOrDefault;
        // An edge with no entry in edgeBaseOk counts as not ok and is skipped.
        var baseOk = MapModule.TryFind<int, bool>(ed.EdgeIndex, edgeBaseOk);
        bool _unpack;
        if (baseOk != null)
          _unpack = baseOk.Value;
        else
          _unpack = false;
        if (_unpack) {
          if (ed.IsSelfCycle) {
            // A self-cycle edge takes its work from its first source; Head throws if Sources is
            // empty.
            var sid = ed.Sources.Head.Ref;
            // ContainsKey checks only that the id is a key in the flag map, not its current flag,
            // so an id outside AllFalseFlags is never added.
            if (admitted.contents.ContainsKey(sid))
              admitted.contents = admitted.contents.Add(sid, true);
          }
          else {
            var as_2 = ed.Targets;
            var _as_2 = as_2.TailOrNull;
            while (_as_2 != null) {
              EndpointItem t;
              t = as_2.HeadOrDefault;
              // Targets in the exit role are skipped; every other target already keyed in the map
              // is flagged true.
              if (!t.Role.Equals(EndpointRole.ExitRole) && admitted.contents.ContainsKey(t.Ref)) {
                string sid;
                sid = t.Ref;
                admitted.contents = admitted.contents.Add(sid, true);
              }
              as_2 = _as_2;
              _as_2 = as_2.TailOrNull;
            }
          }
        }
        as_1 = _as_1;
        _as_1 = as_1.TailOrNull;
      }
      // Counts cover exactly the keys of AllFalseFlags and are computed after both admission
      // passes, so they see the final admitted flags.
      var counts = MapModule.Map<string, bool, int>((FSharpFunc<string, FSharpFunc<bool, int>>) (new PreEligStampByWork(snap, eligClock, admitted)), index.AllFalseFlags);
      // The three stamp functions share uidRanks and counts; only the edge-group stamp also reads
      // eligClock and edgeBaseOk.
      FSharpFunc<string, Tuple<EligStampKey, int>> cycleStamp = new EligStampByWork(uidRanks, counts);
      FSharpFunc<string, Tuple<EligStampKey, int, int, int>> csStamp = new EligStampWithRank(uidRanks, counts);
      FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>> joinStamp = new EdgeGroupOrder(eligClock, edgeBaseOk, uidRanks, counts);
      return Tuple.Create(admitted.contents, counts, cycleStamp, csStamp, joinStamp);
    }

    /// <summary>
    /// Renders a scalar as invariant-culture text. Reals use the round-trip "R" format, so the text
    /// parses back to the same value and never uses a culture-specific decimal separator.
    /// </summary>
    internal static string ScalarValueToString(ScalarValue _arg1) {
      switch (_arg1.Tag) {
        case 0:
        {
          return ((ScalarValue.BooleanValue) _arg1).Item ? "true" : "false";
        }
        case 1:
        {
          return ((ScalarValue.IntegerValue) _arg1).Item.ToString(CultureInfo.InvariantCulture);
        }
        case 2:
        {
          return ((ScalarValue.RealValue) _arg1).Item.ToString("R", CultureInfo.InvariantCulture);
        }
        case 3:
        {
          return ((ScalarValue.LRealValue) _arg1).Item.ToString("R", CultureInfo.InvariantCulture);
        }
        case 4:
        {
          return ((ScalarValue.StringValue) _arg1).Item;
        }
        case 5:
        {
          // Tag 5 renders as a fixed marker, and any other unmatched tag falls to the default
          // marker.
          return "UNMEASURED";
        }
        default:
        {
          return "NOT_APPLICABLE";
        }
      }
    }

    /// <summary>
    /// Linear search of xs1 for value, written as a loop that rebinds its parameters instead of
    /// recursing; e is carried through unchanged. Example: value 3 over [1; 3] fails on 1,
    /// advances, matches 3 and returns true, while an empty list returns false at once.
    /// </summary>
    internal static bool ListContainsValue<T>(int value, T e, FSharpList<int> xs1) {
      while (true) {
        int value1;
        T e1;
        var _unpack = xs1.TailOrNull;
        if (_unpack != null) {
          var xs_2 = xs1;
          var xs_21 = xs_2.TailOrNull;
          var x_2 = xs_2.HeadOrDefault;
          if (value == x_2)
            return true;
          else {
            value1 = value;
            e1 = e;
            xs1 = xs_21;
            e = e1;
            value = value1;
            continue;
          }
        }
        else
          return false;
      }
    }

    internal static void ScheduleForkWrites(ScanState state, WorkIndex index, FSharpMap<string, IrWork> worksById, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm, IrEdgeGroup ed) {
      // Prefers the sources that pass ForkSourceFilter; if none pass, falls back to all sources of
      // the edge.
      var _unpack = ListModule.Filter<EndpointItem>((FSharpFunc<EndpointItem, bool>) ForkSourceFilter.Instance, ed.Sources);
      FSharpList<EndpointItem> _unpack_;
      if (_unpack.TailOrNull != null)
        _unpack_ = _unpack;
      else
        _unpack_ = ed.Sources;
      var sorted = _unpack_;
      // Merging needs at least two sources, and every cached fork track must accept this edge.
      // With no cached tracks ForAll is true, so only the source count matters.
      if (sorted.Length >= 2 && ListModule.ForAll<ForkWriteTrack>((FSharpFunc<ForkWriteTrack, bool>) (new ForkWriteCheck(ed)), index.ForkTracksCache.Value))
        MergeJoinSourceFields(state, sorted, worksById, workTf, workWm, null);
      return;
    }

    internal static void EmitObservation(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, FSharpRef<int> observationOrdinal, string owner, string stage, string kind, FSharpOption<bool> result, string reason, FSharpOption<string> expression, FSharpMap<string, string> values) {
      // With no observer, nothing is recorded and the ordinal is not advanced.
      if (observer == null) { return; }
      var visitor = observer.Value;
      // The ordinal is incremented before use. For example, scan 4 with the cell at 6 yields the
      // id scan:4|decision:7.
      observationOrdinal.contents = observationOrdinal.contents + 1;
      var decision = new ControlRuntimeDecision(FSharpFunc<int, Int32>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("scan:%d|decision:%d")), state.scanIndex, observationOrdinal.contents), state.scanIndex, owner, stage, kind, result, reason, expression, values);
      // Exceptions thrown by the observer are caught and dropped, so they never reach the guard or
      // scan code calling this.
      try { visitor.Invoke(decision); } catch (Exception) { }
    }

    internal static bool EvaluateGuard(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<int> observationOrdinal, FSharpMap<string, ScalarValue> tf, IrWork work, string role, bool fallback, FSharpOption<string> expression) {
      try {
        var value = ClosedInitialGuard.evaluateRequired(guardEnv, finishOf, tf, work, fallback, expression);
        // A successful evaluation is reported only when a guard expression exists. The role is
        // upper-cased into the kind, so "when" becomes GUARD_WHEN.
        if (observer != null && expression != null)
          EmitObservation(observer, state, observationOrdinal, work.Id, "CONDITION_EVALUATION", string.Concat("GUARD_", role.ToUpperInvariant()), FSharpOption<bool>.Some(value), value ? "GUARD_TRUE" : "GUARD_FALSE", expression, MapModule.Empty<string, string>());
        return value;
      }
      catch (Exception) {
        // A failure is reported with no result even when the expression is absent, and the
        // exception is then rethrown so callers still see it.
        if (observer != null)
          EmitObservation(observer, state, observationOrdinal, work.Id, "CONDITION_EVALUATION", string.Concat("GUARD_", role.ToUpperInvariant()), null, "INPUT_UNAVAILABLE_OR_EVALUATION_ERROR", expression, MapModule.Empty<string, string>());
        throw;
      }
    }

    internal static bool AllWorkInterlocksHold(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>> ownerTfOpt, IrWork work) {
      var checkOne = new InterlockCheck(observer, state, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, ownerTfOpt);
      FSharpList<Tuple<IrWork, IrInterlockSpec>> _unpack;
      FSharpList<Tuple<IrWork, IrInterlockSpec>> _unpack_;
      // Interlocks precomputed in the index are used when present; otherwise the effective list is
      // derived from the IR for this work.
      if (index.InterlocksMap.TryGetValue(work.Id, out _unpack))
        _unpack_ = _unpack;
      else
        _unpack_ = IrSafetyInterlock.effectiveWorkInterlocks(ir, work);
      // ForAll stops at the first failing interlock and returns true for a work with no
      // interlocks.
      return ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>((FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>) checkOne, _unpack_);
    }

    internal static bool CanStartWork(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrWork work) {
      var w = work.WhenExpr;
      // The when guard is checked first, and the while guard is evaluated and observed only if it
      // passes. Transfer fields are fetched again before each guard, and both guards pass true as
      // the fallback.
      if (EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, WorkTransferFields(state, workTf, pendingEdgeTf, work.Id), work, "when", true, w)) {
        w = work.WhileExpr;
        // Interlocks run last and receive no owner transfer fields, so a false guard skips them
        // entirely.
        if (EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, WorkTransferFields(state, workTf, pendingEdgeTf, work.Id), work, "while", true, w))
          return AllWorkInterlocksHold(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, null, work);
        else
          return false;
      }
      else
        return false;
    }
  }
}
