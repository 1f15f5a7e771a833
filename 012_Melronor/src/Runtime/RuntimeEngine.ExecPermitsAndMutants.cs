/*
 * Rewrites Structured Text source so missing command inputs are declared and gated by execution
 * permits, and supports mutant classification with graph searches and trace checks. The text
 * rewrites are regex edits that replace only the first match and build on each other's output.
 * HasUnmeasuredSensorPath and HasReachableMatch are breadth-first searches over works, call
 * bindings and edges, each with its own ordinal visited set. CollectCallInputs and
 * IsFinishTransition read call bindings and scan snapshots for feedback seeding. EvaluateMutant
 * runs one mutant, classifies it, and bumps a counter shared by all callers under a lock before
 * reporting progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Codegen;
using static Melronor.Codegen.PlcProgram;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class RuntimeEngine
  {
    // Adds the missing command inputs to the VAR_INPUT block (or opens one
    // after the PROGRAM line) and ORs each gated command into the assignment
    // of the work's wanted variable.
    internal static string RewriteWithExecPermits(CanonicalStVerificationProgram canonProg, ControlProjectIr cutIr, FSharpList<string> missingCmdWids, FSharpMap<string, string> extraCmdByWid, string baseSt, Unit unitVar) => ((Func<string>)(() =>
    {
      // One declaration line is formatted per missing work id using extraCmdByWid, and the lines
      // are joined with newlines into one block.
      var extraCmdDecls = ListModule.Map<string, string>(new ExtraDeclarationFormatter(extraCmdByWid), missingCmdWids);
      var extraCmdVars = StringModule.Concat("\n", extraCmdDecls);
      string st0;
      // (?m) makes ^ and $ match per line and \r? accepts CRLF endings. Only the first VAR_INPUT
      // line gets the block; with none, it is attached to the first PROGRAM header line instead.
      var regex = new Regex(@"(?m)^VAR_INPUT\r?$");
      if (regex.IsMatch(baseSt))
        st0 = regex.Replace(baseSt, new MatchEvaluator(new DeclLinesAppender(extraCmdVars).Invoke), 1);
      else
        st0 = new Regex(@"(?m)^PROGRAM\s+.+\r?$").Replace(baseSt, new MatchEvaluator(new VarInputBlockAppender(extraCmdVars).Invoke), 1);
      var st = st0;
      var st1 = st;
      // The list is walked by hand: the final node, whose TailOrNull is null, is the empty
      // terminator, so each real element is visited once, in order.
      var _sourceList = missingCmdWids;
      var _currentList = _sourceList;

      FSharpList<string> _node;
      while (_currentList.TailOrNull != null)
      {
        _node = _currentList;
        var wid = _node.HeadOrDefault;
        // Every missing id needs an entry in extraCmdByWid; the F# map indexer throws
        // KeyNotFoundException otherwise.
        var newLit = extraCmdByWid[wid];
        string resOk;

        // An id matched by OriginWorkMatcher gets the origin permit; any other id gets the auto
        // permit, also ANDed with the origin-OK symbol when the program has an origin flow.
        // Example: literal CMD_A with origin flow and symbol ORG_OK gives "(CMD_A AND ORG_OK AND
        // HMI_AUTO_EXEC_PERMIT)".
        if (ListModule.Exists<IrWork>(new OriginWorkMatcher(wid), cutIr.Works))
          resOk = "(" + newLit + " AND HMI_ORG_EXEC_PERMIT)";
        else
          if (canonProg.HasOriginFlow)
          resOk = "(" + newLit + " AND " + canonProg.Bundle.IoPlan.HmiPlan.OriginOkStSymbol + " AND HMI_AUTO_EXEC_PERMIT)";
        else
          resOk = "(" + newLit + " AND HMI_AUTO_EXEC_PERMIT)";

        // The WorkSymbols indexer also throws for an unknown id. A work without a wanted variable
        // keeps its declaration from above but no assignment changes.
        var opt = canonProg.WorkSymbols[wid].WantedOpt;
        if (opt != null)
        {
          var wantedVar = opt.Value;
          // Only a line starting exactly with "name := expr;" at column 0 matches, and only the
          // first such line is rewritten. Edits accumulate in st1, so later ids see earlier
          // rewrites.
          var regex2 = new Regex(@"(?m)^" + Regex.Escape(wantedVar) + @" := (.+);\r?$");
          st1 = regex2.Replace(st1, new MatchEvaluator(new GatedCmdAssignmentFormatter(resOk, wantedVar).Invoke), 1);
        }

        _node = _currentList;
        _currentList = _node.TailOrNull;
      }
      ;
      return st1;
    }))();

    // Rebinds a PLC literal symbol's right-hand side to a new scalar literal.
    internal static string ReplaceVariableInitialValue(string text, string symName, string newLiteral) => ((Func<string>)(() =>
    {
      // Group 1 captures the indented name, one of the five scalar types and ":="; group 2
      // captures the semicolon and the rest of the line. The value between them is whatever
      // follows ":=" up to the first semicolon or line break. Only the first matching declaration
      // is replaced.
      var regex = new Regex(@"(?m)^(\s*" + Regex.Escape(symName) + @"\s*:\s*(?:BOOL|DINT|INT|REAL|LREAL)\s*:=\s*)[^;\r\n]+(;.*)$");
      if (regex.IsMatch(text))
        return regex.Replace(text, new MatchEvaluator(new LiteralReplacer(newLiteral).Invoke), 1);
      // Without a matching declaration the text comes back unchanged.
      return text;
    }))();

    // Breadth-first reachability over the IR call graph from startWork:
    // whether any reachable work, or any call binding on the way, reads a
    // sensor input that has no measured value. Targets and observed works of
    // the bindings are followed until such an input is found.
    internal static bool HasUnmeasuredSensorPath(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForVerdict, IrWork startWork)
    {
      // The start work is marked visited before it is queued, so bindings that lead back to it do
      // not queue it again.
      var visitedForVerdict = new HashSet<string>(StringComparer.Ordinal);
      var queuedForVerdict = new Queue<IrWork>();
      if (visitedForVerdict.Add(startWork.Id))
      {
        queuedForVerdict.Enqueue(startWork);
      }
      var unmeasuredSensorReachable = false;
      // The search ends at the first hit or when the queue is empty.
      while (queuedForVerdict.Count > 0 && !(unmeasuredSensorReachable))
      {
        var curWorkForVerdict = queuedForVerdict.Dequeue();
        // A work's own inputs are checked first; its bindings are examined only when that check
        // finds nothing.
        if (workHasUnmeasuredOwnSensorInput(ir, curWorkForVerdict))
        {
          unmeasuredSensorReachable = true;
        }
        else
        {
          var _sourceList = curWorkForVerdict.CallBindings;
          var _currentList = _sourceList;

          FSharpList<IrCallSpec> _node;
          while (_currentList.TailOrNull != null)
          {
            _node = _currentList;
            var cb = _node.HeadOrDefault;
            FSharpOption<IrWork> targetWorkForVerdictOpt;
            // Outside "ds2/v2", a binding counts when its parsed specs have at least one input and
            // the closed-guard evaluation gives no raw sensor override. Under "ds2/v2", a binding
            // counts as soon as it has a sensor input address.
            if (!string.Equals(ir.LanguageVersion, "ds2/v2"))
            {
              var parsedForVerdict = StructuredIoSpec.parseSpecs(cb.IoSpecs);
              if (parsedForVerdict.Inputs.TailOrNull != null && ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(ir, cb) == null)
              {
                unmeasuredSensorReachable = true;
              }
            }
            else
            {
              if (cb.SensorInputAddressOpt != null)
              {
                unmeasuredSensorReachable = true;
              }
            }
            // After a hit nothing more is queued; the remaining bindings are still walked but
            // change nothing. Target ids are marked visited even when absent from
            // worksByIdForVerdict, so each unknown id is looked up only once.
            if (!(unmeasuredSensorReachable) && visitedForVerdict.Add(cb.TargetWorkId))
            {
              targetWorkForVerdictOpt = MapModule.TryFind(cb.TargetWorkId, worksByIdForVerdict);
              if (targetWorkForVerdictOpt != null)
              {
                queuedForVerdict.Enqueue(targetWorkForVerdictOpt.Value);
              }
            }
            if (cb.ObserveWorkIdOpt != null)
            {
              var obsOptForVerdict = cb.ObserveWorkIdOpt;
              var obsWid = obsOptForVerdict.Value;
              var obsIsNew = !(unmeasuredSensorReachable) && visitedForVerdict.Add(obsWid);

              if (obsIsNew)
              {
                var observedWorkOpt = MapModule.TryFind(obsWid, worksByIdForVerdict);
                if (observedWorkOpt != null)
                {
                  queuedForVerdict.Enqueue(observedWorkOpt.Value);
                }
              }
            }
            _node = _currentList;
            _currentList = _node.TailOrNull;
          }
          ;
        }
      }
      ;
      // False means the whole reachable part of the graph was exhausted without a hit.
      return unmeasuredSensorReachable;
    }

    // Seed-variable tuples for every parsed input of one call binding. The
    // observed work is the original binding's own one when the target IR holds
    // it; a rise/fall contact or a re-resolved observed work sets the wrap flag.
    internal static IEnumerable<Tuple<string, string, bool, ScalarValue, ScalarValue>> CollectCallInputs(CanonicalStVerificationProgram canonProg, FSharpSet<string> inputVarNames, FSharpMap<string, string> ioInputChannelByPlant, ControlProjectIr targetIr, string csid, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> origCalls, int idxC, IrCallSpec cb, ParsedIoSummary parsedC, Unit unitVar) => ((Func<IEnumerable<Tuple<string, string, bool, ScalarValue, ScalarValue>>>)(() =>
    {
      // F# list indexing is linear and throws when idxC is out of range. Item1 is the original
      // call spec and Item2 the observed work id recorded with it.
      var t = origCalls[idxC];
      var obsWid = t.Item2;
      var srcCs = t.Item1;
      FSharpOption<string> resOpt;

      // The original binding's own observe id is kept only when targetIr contains a work with that
      // id; otherwise the recorded obsWid is used.
      if (srcCs.ObserveWorkIdOpt != null && ListModule.Exists<IrWork>(new WidEqualityPredicate(srcCs.ObserveWorkIdOpt.Value), targetIr.Works))
        resOpt = FSharpOption<string>.Some(srcCs.ObserveWorkIdOpt.Value);
      else
        resOpt = null;
      var ve = resOpt != null ? resOpt.Value : obsWid;

      // The binding's own contact takes precedence over the contact from the parsed summary.
      var contactOpt = cb.ContactOpt ?? parsedC.ContactOpt;
      var isEdgeContact = contactOpt != null && (string.Equals(contactOpt.Value, "rise") || string.Equals(contactOpt.Value, "fall"));
      // Example: contact "rise" gives true; no contact with ve equal to obsWid gives false; ve
      // differing from obsWid gives true.
      var wrapped = isEdgeContact || !string.Equals(ve, obsWid);
      var guardAtomsOpt = MapModule.TryFind(cb.CallId, canonProg.CallInputSymsByCallId);
      var guardAtoms = guardAtomsOpt != null ? guardAtomsOpt.Value : FSharpList<string>.Empty;
      // One mutable cell is shared by every input the mapper handles.
      var guardAtomCounter = new FSharpRef<int>(0);
      // Seq.collect is lazy, so the mapper and its counter run only when the result is enumerated,
      // and again on each re-enumeration.
      return SeqModule.Collect<AstInputSpec, IEnumerable<Tuple<string, string, bool, ScalarValue, ScalarValue>>, Tuple<string, string, bool, ScalarValue, ScalarValue>>(new InputSpecFeedbackMapper(canonProg, inputVarNames, ioInputChannelByPlant, targetIr, csid, cb, srcCs, ve, contactOpt, wrapped, guardAtoms, guardAtomCounter), parsedC.Inputs);
    }))();

    // Whether the observed work finishes at scan s: it is in the stop set or
    // completed in that snapshot, or it is in Finish and either was not in
    // Finish the scan before or its exec id changed since then.
    internal static bool IsFinishTransition(IReadOnlyList<ScanSnapshot> snaps, int s, FSharpSet<string> obsEndStopSet, string origObsWid) => ((Func<bool>)(() =>
    {
      // An index outside the snapshot list is never a transition.
      if (s >= 0 && s < snaps.Count)
      {
        // Membership in the stop set makes every valid scan count as finishing.
        if (obsEndStopSet.Contains(origObsWid) || snaps[s].completedWorkSet.Contains(origObsWid))
          return true;
        else
          if (Operators.Equals(MapModule.TryFind(origObsWid, snaps[s].phaseMap), FSharpOption<string>.Some("Finish")))
        {
          // Example: Finish at scans 3 and 4 with exec ids 1 then 2 gives true at 4; the same id
          // gives false. When neither scan has an exec id, both lookups are none and compare
          // equal, giving false. At scan 0, being in Finish is enough.
          if (!(s == 0) && Operators.Equals(MapModule.TryFind(origObsWid, snaps[s - 1].phaseMap), FSharpOption<string>.Some("Finish")))
            return !Operators.Equals(MapModule.TryFind(origObsWid, snaps[s - 1].execIdMap), MapModule.TryFind(origObsWid, snaps[s].execIdMap));
          else
            return true;
        }
        else
          return false;
      }
      else
        return false;
    }))();

    // Builds the function that picks the per-scan plant feedback for a
    // snapshot trace.
    internal static FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>> CreateFeedbackSelector(ControlProjectIr cutIr, CanonicalStVerificationProgram canonProg, FSharpSet<string> inputVarNames, FSharpMap<string, string> ioInputChannelByPlant, ControlProjectIr targetIr) => new SnapshotFeedbackFactory(cutIr, canonProg, inputVarNames, ioInputChannelByPlant, targetIr);

    // Whether the described guard of this work has a matching term; a guard
    // that cannot be described counts as having none.
    internal static bool HasMatchingGuardTerm(ControlProjectIr ir, IrWork ow, FSharpOption<string> exprOpt)
    {
      // With no expression the guard is not described at all.
      if (exprOpt == null)
      {
        return false;
      }
      FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> guardOpt;
      // Any exception from describeWorkGuard is treated like a guard that cannot be described,
      // giving false.
      try
      {
        guardOpt = ClosedInitialGuard.describeWorkGuard(ir, ow, exprOpt);
      }
      catch (Exception)
      {
        guardOpt = null;
      }
      if (guardOpt != null)
      {
        // Only the third item, the list of triples, is checked; the two optional flags are
        // ignored.
        return ListModule.Exists<Tuple<string, string, string>>(UnmeasuredPrefixPredicate.SharedInstance, guardOpt.Value.Item3);
      }
      return false;
    }

    // Whether any work reachable from the origin works (through call targets,
    // observed works and non-reset edges to non-exit targets) reads an
    // unmeasured input.
    internal static bool HasReachableMatch(ControlProjectIr ir, Unit unitVar0) => ((Func<bool>)(() =>
    {
      // Map.ofList keeps the last work when ids repeat.
      var irByIdForWiring = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdMapper.SharedInstance, ir.Works));
      var seedSearchVisited = new HashSet<string>(StringComparer.Ordinal);
      var seedQueue = new Queue<string>();
      var _sourceList = ir.Works;
      var _currentList = _sourceList;

      FSharpList<IrWork> _node;
      while (_currentList.TailOrNull != null)
      {
        _node = _currentList;
        var ow = _node.HeadOrDefault;
        // Only origin works seed the search; the visited set is both the dedup guard and the final
        // set of reachable ids.
        if (ow.IsOriginWork && seedSearchVisited.Add(ow.Id))
        {
          seedQueue.Enqueue(ow.Id);
        }
        _node = _currentList;
        _currentList = _node.TailOrNull;
      }
      ;
      while (seedQueue.Count > 0)
      {
        var currentWid = seedQueue.Dequeue();
        {
          // An id with no work, such as an edge ref that names none, adds no bindings but is still
          // expanded through edges below.
          if (MapModule.TryFind(currentWid, irByIdForWiring) is FSharpOption<IrWork> wOpt)
          {
            var w = wOpt.Value;
            var _sourceList1 = w.CallBindings;
            var _currentList1 = _sourceList1;

            FSharpList<IrCallSpec> _node1;
            while (_currentList1.TailOrNull != null)
            {
              _node1 = _currentList1;
              var cb = _node1.HeadOrDefault;
              // Empty target or observe ids are never queued.
              if (!string.IsNullOrEmpty(cb.TargetWorkId) && seedSearchVisited.Add(cb.TargetWorkId))
              {
                seedQueue.Enqueue(cb.TargetWorkId);
              }
              if (cb.ObserveWorkIdOpt is FSharpOption<string> obsWidOpt && !string.IsNullOrEmpty(obsWidOpt.Value) && seedSearchVisited.Add(obsWidOpt.Value))
              {
                var obsWid = obsWidOpt.Value;
                seedQueue.Enqueue(obsWid);
              }
              _node1 = _currentList1;
              _currentList1 = _node1.TailOrNull;
            }
            ;
          }
          // Every edge group is scanned for each dequeued id, so cost grows with the id count
          // times the edge count.
          var _sourceList2 = ir.Edges;
          var _currentList2 = _sourceList2;

          FSharpList<IrEdgeGroup> _node2;
          while (_currentList2.TailOrNull != null)
          {
            _node2 = _currentList2;
            var edge = _node2.HeadOrDefault;
            // Explicit reset edges are never followed, and exit-role targets are never queued.
            if (!edge.IsExplicitReset && ListModule.Exists<EndpointItem>(new EndpointRefMatcher3(currentWid), edge.Sources))
            {
              var _sourceList3 = edge.Targets;
              var _currentList3 = _sourceList3;

              FSharpList<EndpointItem> _node3;
              while (_currentList3.TailOrNull != null)
              {
                _node3 = _currentList3;
                var tgt = _node3.HeadOrDefault;
                if (!tgt.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) && seedSearchVisited.Add(tgt.Ref))
                {
                  seedQueue.Enqueue(tgt.Ref);
                }
                _node3 = _currentList3;
                _currentList3 = _node3.TailOrNull;
              }
              ;
            }
            _node2 = _currentList2;
            _currentList2 = _node2.TailOrNull;
          }
          ;
        }
      }
      ;
      // Ids with no work are dropped. Unlike HasUnmeasuredSensorPath, the whole search finishes
      // before any work is tested.
      var seedSearchWorks = SeqModule.ToList(SeqModule.Choose<string, IrWork>(new WorkLookup(irByIdForWiring), seedSearchVisited));
      return ListModule.Exists<IrWork>(new WorkUnmeasuredInputPredicate(ir), seedSearchWorks);
    }))();

    // Whether any snapshot of the reference trace passes the pending check
    // for this work.
    internal static bool IsWorkInTrace(FSharpList<ScanSnapshot> irTrace, string wid)
    {
      return ListModule.Exists<ScanSnapshot>(new ReadyWorkPending(wid), irTrace);
    }

    // Runs one mutant of the canonical program and classifies it as Killed,
    // Survived or Unreachable; none when cancelled or when the run ended
    // early without diverging.
    internal static FSharpOption<MutantResult> EvaluateMutant(CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress, FSharpMap<string, int> effectiveTokens, int numScans, FSharpMap<int, FSharpSet<string>> stimulus, FSharpList<ScanSnapshot> irTrace, ControlProjectIr cutIr, CanonicalStVerificationProgram canonProg, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>> plantFeedbackAtScanOpt, FSharpFunc<ScanSnapshot, bool> diverges, FSharpRef<int> mIdx, Tuple<string, string, string> t) => ((Func<FSharpOption<MutantResult>>)(() =>
    {
      // a becomes the result's id, b is the work looked up in the reference trace, and c is passed
      // to the run as the mutation option.
      var a = t.Item1;
      var b = t.Item2;
      var c = t.Item3;
      // A mutant cancelled before its run yields none and leaves the shared counter untouched.
      if (ct.IsCancellationRequested)
      {
        return null;
      }
      var run = runCanonicalStUntilWithFeedback(canonProg, FSharpOption<string>.Some(c), cutIr, numScans, stimulus, effectiveTokens, plantFeedbackAtScanOpt, ct, diverges);
      var snaps = run.Item1;
      var stopOpt = run.Item2;
      // The kill scan is the index of the first diverging snapshot.
      var e = ListModule.TryFindIndex(diverges, snaps);
      FSharpOption<int> killedAt;
      if (e != null)
        killedAt = FSharpOption<int>.Some(e.Value);
      else
        if (stopOpt != null)
        killedAt = FSharpOption<int>.Some(Math.Max(0, Math.Min(numScans - 1, snaps.Length)));
      else
        killedAt = null;

      if (!ct.IsCancellationRequested)
      {
        // A mutant is classified only when killed or when the run produced exactly numScans
        // snapshots; a short run without a kill gives none.
        var c1 = killedAt != null || snaps.Length == numScans;
        if (c1)
        {
          string status;
          if (killedAt != null)
            status = "Killed";
          else
            if (IsWorkInTrace(irTrace, b))
            status = "Survived";
          else
            status = "Unreachable";
          int i2;
          // mIdx is shared across evaluations; the lock makes increment and read one step, so each
          // classified mutant gets its own count.
          lock (mIdx)
          {
            mIdx.contents = mIdx.contents + 1;
            i2 = mIdx.contents;
          }
          // Integer arithmetic: i2 = 3 gives 70 + 75/8 = 79, and i2 = 8 gives 95; the value is not
          // capped.
          onProgress.Invoke(new Tuple<int, int>(numScans, 70 + i2 * 25 / 8));
          return FSharpOption<MutantResult>.Some(new MutantResult(a, status, killedAt != null, killedAt));
        }
      }
      // Also reached when cancellation arrives during the run.
      return null;
    }))();
  }
}
