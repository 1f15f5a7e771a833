/*
 * Detects token-field writes that the projected control project loses, and raises a guard error
 * for them. requireTokenWritersKept calls findDroppedPassiveTokenWrites, which returns early where
 * it can and otherwise passes the materialized token field names to droppedPassiveTokenWrites.
 * That method first finds each call an active or API-command work makes into an API-boundary stub
 * of the projection. From each such call it walks the passive works the call reaches, using
 * recordReachableApiStub and recordReachingStub to fill one shared dictionary of which stub ids
 * reach each original work. It then checks every original write to a materialized field against
 * the projected works and those stubs.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir {
  public static partial class ClosedInitialGuard {
    /// <summary>
    /// Fills the format with code, reference and message in that order, so "X", "token.ready", "m"
    /// gives "GUARD-E422_UNSUPPORTED_OR_UNMEASURED: X [token.ready] m". The reference is also
    /// passed to the exception on its own, with an empty string as the third argument.
    /// </summary>
    internal static Exception tokenProfileError(string code, string reference, string message) =>
      new GuardInputUnavailableException(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("GUARD-E422_UNSUPPORTED_OR_UNMEASURED: %s [%s] %s")).Invoke(code).Invoke(reference).Invoke(message), reference, "");

    /// <summary>
    /// Returns (original work, write) pairs whose token writes to materialized fields are lost in
    /// projected; an empty list means nothing was lost.
    /// </summary>
    public static FSharpList<Tuple<IrWork, TokenAssignOp>> findDroppedPassiveTokenWrites(ControlProjectIr ir, ControlProjectIr projected) {
      // If both arguments are the same object, or ir has no passive-system work, this returns an
      // empty list without checking any write, including writes of non-passive works.
      if (ReferenceEquals(ir, projected) || !ListModule.Exists(FuncConvert.FromFunc((IrWork w) => w.SystemKind.Tag == SystemKind.Tags.PassiveSystem), ir.Works)) return ListModule.Empty<Tuple<IrWork, TokenAssignOp>>();
      // Only the field names are kept from the materialized tuples; writes to any other field are
      // never reported.
      var materialized = new FSharpSet<string>(ListModule.Map(FuncConvert.FromFunc((Tuple<string, ScalarKind, ScalarValue> t) => t.Item1), materializedTokenFields(environment(ir))));
      return materialized.IsEmpty ? ListModule.Empty<Tuple<IrWork, TokenAssignOp>>() :
        droppedPassiveTokenWrites(ir, projected, materialized, null);
    }

    internal static FSharpList<Tuple<IrWork, TokenAssignOp>> droppedPassiveTokenWrites(
        ControlProjectIr ir,
        ControlProjectIr projected,
        FSharpSet<string> materialized,
        Unit unitVar) {
      // Maps are keyed by work Id; for a duplicate Id, OfList keeps the later entry.
      var projectedWritesById = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w.TokenOps)), projected.Works));
      var projectedWorkById = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)), projected.Works));
      var origWorkById = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)), ir.Works));
      // Maps an original work Id to the ids of the API-boundary stubs whose walked passive region
      // includes that work; only the caller loop below fills it.
      var reachingStubsByOrigWork = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
      FSharpList<IrEdgeGroup> passiveForwardEdges = ListModule.Filter(FuncConvert.FromFunc<IrEdgeGroup, bool>(IsPassiveForward), ir.Edges);
      FSharpSet<string> operatorWids = new FSharpSet<string>(ir.ApiCommandWorkIds);
      foreach (var caller in ir.Works) {
        // Only active-system works and works listed in ApiCommandWorkIds start walks; a caller
        // missing from the projection is skipped.
        if (caller.SystemKind.Tag != SystemKind.Tags.ActiveSystem && !operatorWids.Contains(caller.Id)) continue;
        var callerInProj = MapModule.TryFind(caller.Id, projectedWorkById);
        if (callerInProj == null) continue;
        var projectedCalls = callerInProj.Value;
        // Original and projected calls are paired by CallId, so a call that is absent from the
        // projected caller is skipped.
        var projCallSpecById = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((IrCallSpec cs) => Tuple.Create(cs.CallId, cs)), projectedCalls.CallBindings));
        foreach (var call in caller.CallBindings) {
          var pcOpt = MapModule.TryFind(call.CallId, projCallSpecById);
          if (pcOpt == null) continue;
          var pc = pcOpt.Value;
          var apiWorkOpt = MapModule.TryFind(pc.TargetWorkId, projectedWorkById);
          if (apiWorkOpt == null) continue;
          var apiWork = apiWorkOpt.Value;
          // A call counts only if its projected target lies in a flow whose name starts with
          // "__api_boundary__". The walk starts at the original call's target, not at the stub, so
          // it covers the passive region the stub stands for.
          if (!apiWork.FlowName.StartsWith("__api_boundary__", StringComparison.Ordinal)) continue;
          recordReachableApiStub(ir, origWorkById, reachingStubsByOrigWork, passiveForwardEdges, call.TargetWorkId, call.ObserveWorkIdOpt, apiWork.Id);
        }
      }
      var dropped = new List<Tuple<IrWork, TokenAssignOp>>();
      foreach (var origWork in ir.Works) {
        foreach (var op in origWork.TokenOps) {
          // A write is kept if the projected work with the same Id still writes the same field,
          // whatever the value.
          if (!materialized.Contains(op.Field)) continue;
          var existing = MapModule.TryFind(origWork.Id, projectedWritesById);
          if (existing != null && ListModule.Exists(FuncConvert.FromFunc((TokenAssignOp w) => w.Field == op.Field), existing.Value)) continue;
          // A non-passive work that loses a write is reported at once.
          if (origWork.SystemKind.Tag != SystemKind.Tags.PassiveSystem) { dropped.Add(Tuple.Create(origWork, op)); continue; }
          // A passive work that no stub walk reached is not reported.
          if (!reachingStubsByOrigWork.TryGetValue(origWork.Id, out var reachingStubSet)) continue;
          if (reachingStubSet.Count > 0) {
            // A passive write counts as folded only if it has no WhenExpr and every stub reaching
            // it writes the field in the projection. For example, if W is reached by S1 and S2 and
            // only S1 writes f, then W's write to f is reported.
            if (origWork.WhenExpr != null || !SeqModule.ForAll(FuncConvert.FromFunc((string stubId) => {
              var sOpt = MapModule.TryFind(stubId, projectedWritesById);
              return sOpt != null && ListModule.Exists(FuncConvert.FromFunc((TokenAssignOp w) => w.Field == op.Field), sOpt.Value);
            }), reachingStubSet)) { dropped.Add(Tuple.Create(origWork, op)); }
          } else dropped.Add(Tuple.Create(origWork, op));
        }
      }
      // The list is ordered by original work, then by TokenOps order; requireTokenWritersKept
      // reports only the first entry.
      return SeqModule.ToList(dropped);
    }

    /// <summary>
    /// Breadth-first walk from entryWid that records stubId against every visited work; the seen
    /// set stops revisits, so cycles end.
    /// </summary>
    internal static void recordReachableApiStub(
        ControlProjectIr ir,
        FSharpMap<string, IrWork> origWorkById,
        Dictionary<string, HashSet<string>> reachingStubsByOrigWork,
        FSharpList<IrEdgeGroup> passiveForwardEdges,
        string entryWid,
        FSharpOption<string> obsOpt,
        string stubId) {
      var seen = new HashSet<string>(StringComparer.Ordinal);
      var queue = new Queue<string>();
      if (seen.Add(entryWid)) queue.Enqueue(entryWid);
      // The observe reference is resolved first as a work Id, then as a QualifiedId mapped to its
      // Id. If it stays unresolved, no edge groups are followed.
      FSharpOption<string> origObsCanonOpt = null;
      if (obsOpt != null) {
        var obsOrig = obsOpt.Value;
        if (MapModule.ContainsKey(obsOrig, origWorkById)) origObsCanonOpt = FSharpOption<string>.Some(obsOrig);
        else {
          var obsWork = ListModule.TryFind(FuncConvert.FromFunc((IrWork w) => string.Equals(w.QualifiedId, obsOrig, StringComparison.Ordinal)), ir.Works);
          if (obsWork != null) origObsCanonOpt = FSharpOption<string>.Some(obsWork.Value.Id);
        }
      }
      while (queue.Count > 0) {
        var origWid = queue.Dequeue();
        // This is recorded even when the id is not an original work, so an unknown entry still
        // gets an entry.
        recordReachingStub(reachingStubsByOrigWork, origWid, stubId);
        var origWorkOpt = MapModule.TryFind(origWid, origWorkById);
        if (origWorkOpt == null) continue;
        var origWork = origWorkOpt.Value;
        var calls = origWork.CallBindings;
        var callsTail = calls.TailOrNull;
        // Advances one cons cell at a time until the empty list, whose TailOrNull is null, so each
        // binding is visited once.
        while (callsTail != null) {
          var c = calls.HeadOrDefault;
          // Only calls into passive works extend the walk. The call's observe work is added too
          // when it differs from the target and is itself passive.
          if (MapModule.ContainsKey(c.TargetWorkId, origWorkById) && origWorkById[c.TargetWorkId].SystemKind.Tag == SystemKind.Tags.PassiveSystem) {
            if (seen.Add(c.TargetWorkId)) queue.Enqueue(c.TargetWorkId);
            if (c.ObserveWorkIdOpt != null) {
              var csObsorig = c.ObserveWorkIdOpt.Value;
              if (!string.Equals(csObsorig, c.TargetWorkId) && MapModule.ContainsKey(csObsorig, origWorkById) && origWorkById[csObsorig].SystemKind.Tag == SystemKind.Tags.PassiveSystem) {
                csObsorig = c.ObserveWorkIdOpt.Value;
                if (seen.Add(csObsorig)) queue.Enqueue(csObsorig);
              }
            }
          }
          calls = callsTail;
          callsTail = calls.TailOrNull;
        }
        if (origObsCanonOpt != null) {
          var obsOrigId = origObsCanonOpt.Value;
          // Edges are not followed from the observe work itself, nor at all when the entry is the
          // observe work.
          if (!string.Equals(obsOrigId, entryWid) && !string.Equals(origWid, obsOrigId)) {
            obsOrigId = origObsCanonOpt.Value;
            var edges = passiveForwardEdges;
            var edgesTail = edges.TailOrNull;
            while (edgesTail != null) {
              var g = edges.HeadOrDefault;
              // Follows edge groups whose Sources include the current work, to non-exit targets in
              // the same SystemInstanceId and FlowName as the current work.
              if (ListModule.Exists(FuncConvert.FromFunc((EndpointItem callerEp) => string.Equals(callerEp.Ref, origWid)), g.Sources)) {
                var eps = g.Targets;
                var epsTail = eps.TailOrNull;
                while (epsTail != null) {
                  var ep = eps.HeadOrDefault;
                  if (ep.Role.Tag != EndpointRole.Tags.ExitRole) {
                    var epWOpt = MapModule.TryFind(ep.Ref, origWorkById);
                    if (epWOpt != null) {
                      var epW = epWOpt.Value;
                      if (string.Equals(epW.SystemInstanceId, origWork.SystemInstanceId) && string.Equals(epW.FlowName, origWork.FlowName)) {
                        if (seen.Add(epW.Id)) queue.Enqueue(epW.Id);
                      }
                    }
                  }
                  eps = epsTail;
                  epsTail = eps.TailOrNull;
                }
              }
              edges = edgesTail;
              edgesTail = edges.TailOrNull;
            }
          }
        }
      }
    }

    internal static void recordReachingStub(
        Dictionary<string, HashSet<string>> reachingStubsByOrigWork,
        string origWid,
        string stubId) {
      // The first use creates an ordinal set; adding the same stub again leaves the set unchanged.
      if (reachingStubsByOrigWork.TryGetValue(origWid, out var set)) { set.Add(stubId); return; }
      var newSet = new HashSet<string>(StringComparer.Ordinal);
      newSet.Add(stubId);
      reachingStubsByOrigWork[origWid] = newSet;
    }

    /// <summary>
    /// Throws only for the first dropped pair, with reference "token." plus the field, for example
    /// "token.ready".
    /// </summary>
    public static void requireTokenWritersKept(ControlProjectIr ir, ControlProjectIr projected) {
      var droppedWrites = findDroppedPassiveTokenWrites(ir, projected);
      if (droppedWrites.IsEmpty) return;
      var first = droppedWrites.Head;
      throw tokenProfileError(
        "TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED",
        "token." + first.Item2.Field,
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
          "Work %s of a passive subsystem writes token.%s, which a guard reads. This conditional or multi-branch passive write could not be folded into the 1-Hop PLC API boundary stub (also omitted from exported PLC). Keep the source and move the token assignment into the calling Work or simplify the passive path.")).Invoke(first.Item1.QualifiedId).Invoke(first.Item2.Field));
    }

    /// <summary>Forward edges the passive walk may follow: not a reset and not a self cycle.</summary>
    internal static bool IsPassiveForward(IrEdgeGroup edge) => !edge.IsReset && !edge.IsSelfCycle;

    /// <summary>
    /// Linear scan comparing edge with each element of xs1; returns true at the first match and
    /// false for an empty list.
    /// </summary>
    internal static bool containsEdge<T>(int edge, T e, FSharpList<int> xs1) {
      while (!xs1.IsEmpty) {
        if (edge == xs1.Head) return true;
        xs1 = xs1.Tail;
      }
      return false;
    }
  }
}
