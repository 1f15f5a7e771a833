/*
 * Builds boolean networks and guarded counter statements for call-output holds, channel-writer
 * gating, API round busy/done outputs and exit-completion counting. Every emitter shares the same
 * mutable context: the used-name set, the global symbol list, the externals set, the main
 * statement list and the HMI and scratch index refs. Statements are appended to `mainStmts` in
 * call order, so the order in which a caller invokes these methods is the order of the generated
 * rungs. `BuildChannelWriterTree` reaches `ResolveCallOwnerHoldSym` only for writers tied to a
 * known call. `EmitExitCompletion` delegates to `EmitExitPulses` when there is not exactly one
 * exit tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using CallerEntry = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;
using CallRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, string, string, System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>;
using Condition = System.Tuple<bool, string>;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Returns the hold symbol for one call, creating it on first request and caching it per
        /// call id in `callOwnerHoldSyms`. Later requests reuse that symbol and emit nothing more.
        /// </summary>
        internal static string ResolveCallOwnerHoldSym(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string hmiPbEstop, Dictionary<string, string> wGoing, Dictionary<string, string> wStarted, Dictionary<string, string> wOutIntent, Dictionary<Tuple<string, int>, string> callStemBySite, FSharpMap<string, FSharpList<CallerEntry>> callsByTargetAll, FSharpMap<string, CallRecord> callRecordById, Dictionary<string, string> wLatchHold, Dictionary<string, string> callOwnerHoldSyms, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string callId)
        {
            // A cache hit must return before anything is declared, so each call id gets exactly
            // one hold symbol and one driving network.
            if (callOwnerHoldSyms.TryGetValue(callId, out string existing))
            {
                return existing;
            }

            // The map indexer and the `callStemBySite` indexer below throw if the call id or its
            // (owner work id, call index) site is missing; callers are expected to pass only known
            // call ids.
            CallRecord record = callRecordById[callId];
            IrWork ownerWork = record.Item1;
            IrCallSpec callSpec = record.Item2;
            IrWork targetWork = record.Item3;
            string stateField = record.Item4;
            string actualWork = record.Item5;
            string stemBase = callStemBySite[Tuple.Create(ownerWork.Id, callSpec.CallIndex)];

            // The symbol is declared before its network is built because the hold expression below
            // refers to the symbol itself as its seal-in term.
            string sym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "CALL_" + stemBase + "_OUT_HOLD", "BOOL", "FALSE", null, ownerWork.SourceName + " Call Output Hold", false, "RO", "CALL", false);

            // Collects terms from every other caller of the same target work, keeping those that
            // pass `CallIdMismatchFilter2` for this call spec, and ORs them starting from
            // `VBFalse`. A target with no callers, or none left after filtering, yields `VBFalse`.
            FSharpOption<FSharpList<CallerEntry>> callers = MapModule.TryFind(targetWork.Id, callsByTargetAll);
            VendorBoolTree otherTarget =
                callers == null
                    ? VendorBoolTree.VBFalse
                    : ListModule.Fold<VendorBoolTree, VendorBoolTree>(
                        BoolOrPair.Instance,
                        VendorBoolTree.VBFalse,
                        ListModule.Collect<CallerEntry, VendorBoolTree>(
                            CallTupleAtomList.CallTupleInstance,
                            ListModule.Filter<CallerEntry>(new CallIdMismatchFilter2(callSpec), callers.Value)));

            // `observeDiffers` is true only when an observe work id is set and matches neither the
            // target's plain id nor its qualified id, using ordinal comparison. For example, an
            // observe id equal to the target's qualified id gives false.
            bool observeDiffers;
            FSharpOption<string> observeOpt = callSpec.ObserveWorkIdOpt;
            if (observeOpt == null)
            {
                observeDiffers = false;
            }
            else
            {
                string obsId = observeOpt.Value;
                observeDiffers = !string.Equals(obsId, targetWork.Id, StringComparison.Ordinal) && !string.Equals(obsId, targetWork.QualifiedId, StringComparison.Ordinal);
            }

            VendorBoolTree liveTarget;
            // A target with a latch-hold symbol counts as live while either its output intent or
            // its latch is on; otherwise only the output intent counts.
            if (wLatchHold.TryGetValue(targetWork.Id, out string latch))
            {
                liveTarget = OrTrees(VendorBoolTree.NewVBAtom(true, wOutIntent[targetWork.Id]), VendorBoolTree.NewVBAtom(true, latch));
            }
            else
            {
                liveTarget = VendorBoolTree.NewVBAtom(true, wOutIntent[targetWork.Id]);
            }

            // When the call observes a different work, that work's actual-work atom is also
            // accepted as keeping the target live.
            VendorBoolTree targetIntent = observeDiffers
                ? OrTrees(liveTarget, VendorBoolTree.NewVBAtom(true, actualWork))
                : liveTarget;

            VendorBoolTree observeNow = OrTrees(VendorBoolTree.NewVBAtom(true, actualWork), VendorBoolTree.NewVBAtom(true, stateField));
            // The `wGoing` and `wStarted` indexers throw if the target work has no entry in either
            // map.
            VendorBoolTree commandOrStart = OrTrees(VendorBoolTree.NewVBAtom(true, wGoing[targetWork.Id]), VendorBoolTree.NewVBAtom(true, wStarted[targetWork.Id]));

            // The seal-in branch is the AND of four terms: the hold symbol itself, the target
            // still being live, no other caller's term, and the emergency-stop input with a
            // `false` flag.
            FSharpList<VendorBoolTree> holdTerms = ListModule.OfArray(new[]
            {
                VendorBoolTree.NewVBAtom(true, sym),
                targetIntent,
                vbNot(otherTarget),
                VendorBoolTree.NewVBAtom(false, hmiPbEstop)
            });

            // The hold turns on when the call is observed (actual work or state field) while the
            // target is going or started. It then stays on through its own seal-in branch for as
            // long as all the hold terms remain true. The fold starts from `VBTrue`, so the AND
            // covers every term.
            VendorBoolTree rhs = OrTrees(
                vbAnd(observeNow, commandOrStart),
                ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolAndPair.Instance, VendorBoolTree.VBTrue, holdTerms));

            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, rhs, sym);
            // The cache is filled only after emission, so a failure during emission leaves no
            // half-made entry behind.
            callOwnerHoldSyms[callId] = sym;
            return sym;
        }

        /// <summary>
        /// Decides whether a channel writer may write. A writer with no call id is always ready.
        /// </summary>
        internal static bool IsChannelWriteReady(FSharpMap<string, FSharpList<CallerEntry>> callsByTargetAll, FSharpMap<string, CallRecord> callRecordById, IoChannelBindingV2 ch, IoChannelWriterSpecV2 wr)
        {
            if (wr.CallIdOpt == null)
            {
                return true;
            }

            string callId = wr.CallIdOpt.Value;
            FSharpOption<CallRecord> record = MapModule.TryFind(callId, callRecordById);
            // The record's third item is the call's target work. When the call id is not in the
            // record map, the writer's own work id is used instead.
            string ownerId = record != null ? record.Value.Item3.Id : wr.WriterWorkId;

            FSharpOption<FSharpList<CallerEntry>> callers = MapModule.TryFind(ownerId, callsByTargetAll);
            // With no callers registered for that work, the writer is ready without running the
            // filter.
            if (callers == null || callers.Value.IsEmpty)
            {
                return true;
            }

            // Ready only if every caller entry passes `ChannelCallFilter` for this channel and
            // writer.
            return ListModule.ForAll<CallerEntry>(new ChannelCallFilter(ch, wr), callers.Value);
        }

        /// <summary>
        /// Returns the boolean term that gates one channel writer. `tupledArg` carries the writer
        /// spec and a flag marking a call-target read path.
        /// </summary>
        internal static VendorBoolTree BuildChannelWriterTree(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string hmiPbEstop, Dictionary<string, string> wGoing, Dictionary<string, string> wStarted, Dictionary<string, string> wOutIntent, Dictionary<Tuple<string, int>, string> callStemBySite, FSharpMap<string, FSharpList<CallerEntry>> callsByTargetAll, FSharpMap<string, CallRecord> callRecordById, Dictionary<string, string> wLatchHold, Dictionary<string, string> callOwnerHoldSyms, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Tuple<IoChannelWriterSpecV2, bool> tupledArg)
        {
            IoChannelWriterSpecV2 wr = tupledArg.Item1;
            bool isCallReadPath = tupledArg.Item2;

            if (isCallReadPath)
            {
                // For call-target read paths, we observe the actual writer output work item.
                return VendorBoolTree.NewVBAtom(true, wOutIntent[wr.WriterWorkId]);
            }

            // A writer tied to a known call writes only while its output intent and the call's
            // owner hold are both on. Resolving the hold may declare a symbol and emit its network
            // the first time a call id is seen.
            if (wr.CallIdOpt != null && callRecordById.ContainsKey(wr.CallIdOpt.Value))
            {
                string callId = wr.CallIdOpt.Value;
                return vbAnd(
                    VendorBoolTree.NewVBAtom(true, wOutIntent[wr.WriterWorkId]),
                    VendorBoolTree.NewVBAtom(true, ResolveCallOwnerHoldSym(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, hmiPbEstop, wGoing, wStarted, wOutIntent, callStemBySite, callsByTargetAll, callRecordById, wLatchHold, callOwnerHoldSyms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, callId)));
            }

            // Writers without a call id, or whose call id has no record, fall back to the bare
            // output-intent atom.
            return VendorBoolTree.NewVBAtom(true, wOutIntent[wr.WriterWorkId]);
        }

        internal static void EmitApiRoundHolds(VendorSymbolPolicy policy, ControlProjectIr ir, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> wGoing, Dictionary<string, string> wFinish, Dictionary<Tuple<string, string>, string> apiBusyOutByRound, Dictionary<Tuple<string, string>, string> apiDoneOutByRound, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
        {
            // Only rounds that have both a busy output and a done output registered under their
            // (system, api) key get networks. A round with just one of them is skipped entirely.
            foreach (IrApiRound round in ir.ApiRounds)
            {
                string sys = round.SystemName;
                string api = round.ApiName;
                Tuple<string, string> key = Tuple.Create(sys, api);
                bool hasBusy = apiBusyOutByRound.TryGetValue(key, out string busyOut);
                bool hasDone = apiDoneOutByRound.TryGetValue(key, out string doneOut);
                if (hasBusy && hasDone)
                {
                    // Busy follows the command work's going flag. When command and observe are
                    // different works, it is the OR of both works' going flags, so busy stays on
                    // while either runs.
                    VendorBoolTree commandActive = string.Equals(round.CommandWorkId, round.ObserveWorkId, StringComparison.Ordinal)
                        ? VendorBoolTree.NewVBAtom(true, wGoing[round.CommandWorkId])
                        : OrTrees(VendorBoolTree.NewVBAtom(true, wGoing[round.CommandWorkId]), VendorBoolTree.NewVBAtom(true, wGoing[round.ObserveWorkId]));
                    EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, commandActive, busyOut);
                    // Done mirrors the finish flag of the observe work, not the command work.
                    EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorBoolTree.NewVBAtom(true, wFinish[round.ObserveWorkId]), doneOut);
                }
            }
        }

        /// <summary>
        /// Emits one counting rung per exit tree so that several exits true in the same scan each
        /// add one to the counter.
        /// </summary>
        internal static void EmitExitPulses(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string exitCountSym, FSharpOption<string> errR501SymOpt, FSharpList<VendorBoolTree> allExitTrees, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
        {
            FSharpList<Tuple<int, VendorBoolTree>> allExitIndexed = ListModule.Indexed(allExitTrees);

            foreach (Tuple<int, VendorBoolTree> entry in allExitIndexed)
            {
                int exitIdx = entry.Item1;
                VendorBoolTree treeExpr = entry.Item2;
                // Exit numbers are one-based: the tree at index 2 resolves to a symbol named with
                // `EXIT_P_3`.
                string exitNo = (exitIdx + 1).ToString(CultureInfo.InvariantCulture);
                string srcExpr = ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "EXIT_P_" + exitNo, "Individual Exit Pulse", treeExpr);

                // A tree that resolves to the literal `FALSE` can never fire, so no overflow flag
                // or increment is emitted for it.
                if (srcExpr != "FALSE")
                {
                    // Each exit gets its own less-than-max flag, recomputed just before its own
                    // add. Two exits firing in one scan therefore each see the counter value left
                    // by the previous add.
                    string ltMaxSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "EXIT_LTM_" + exitNo, "BOOL", "TRUE", null, "Exit Count < DINT Max", false, "RO", "CAUSAL", false);
                    EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Condition>.Empty, VendorSysOp2.LessThan, "DINT", exitCountSym, DintMaxLiteral, "BOOL", ltMaxSym);

                    // A source of literal `TRUE` needs no contact, so the add is then gated only
                    // by the max check and the optional error symbol.
                    FSharpList<Condition> c1 = srcExpr == "TRUE" ? FSharpList<Condition>.Empty : ListModule.Singleton(Tuple.Create(true, srcExpr));
                    FSharpList<Condition> c2 = ListModule.Singleton(Tuple.Create(true, ltMaxSym));
                    // When an error symbol is given, it is added as a contact with a `false` flag.
                    // When it is absent, that contact is left out.
                    FSharpList<Condition> c3 = errR501SymOpt != null ? ListModule.Singleton(Tuple.Create(false, errR501SymOpt.Value)) : FSharpList<Condition>.Empty;
                    FSharpList<Condition> xferConds = ListModule.Append(c1, ListModule.Append(c2, c3));

                    // Adds 1 to the exit counter in place. The less-than-max condition stops the
                    // DINT counter from wrapping past its maximum.
                    EmitGuardedOp2(externalsUsed, mainStmts, xferConds, VendorSysOp2.VAdd, "DINT", exitCountSym, "1", "DINT", exitCountSym);
                }
            }
        }

        /// <summary>
        /// Emits the exit-completion pulse, the exit counter update, the commit moves and the HMI
        /// cycle outputs, in that statement order.
        /// </summary>
        internal static void EmitExitCompletion(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string exitCountSym, string hmiCycleDonePulse, string hmiCycleCount, FSharpOption<string> errR501SymOpt, List<Tuple<string, string, string>> pureStartExitConsCommits, FSharpList<VendorBoolTree> allExitTrees, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
        {
            string exitSnapSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "EXIT_PULSE_SNAP", "BOOL", "FALSE", null, "Exit Completion Pulse", false, "RO", "CAUSAL", false);
            // The snapshot pulse is the fold of every exit tree through `ExitTreeOrFolder`,
            // starting from `VBFalse`. An empty exit list leaves it at `VBFalse`.
            VendorBoolTree rootExitTree = ListModule.Fold<VendorBoolTree, VendorBoolTree>(ExitTreeOrFolder.Instance, VendorBoolTree.VBFalse, allExitTrees);
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, rootExitTree, exitSnapSym);

            // With exactly one exit, the snapshot equals that exit, so one guarded add on the
            // snapshot counts it. Zero or several exits go to `EmitExitPulses`, which emits
            // nothing for an empty list.
            if (allExitTrees.Length == 1)
            {
                string ltMaxSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "EXIT_LT_MAX_SNAP", "BOOL", "TRUE", null, "Exit Count < DINT Max", false, "RO", "CAUSAL", false);
                EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Condition>.Empty, VendorSysOp2.LessThan, "DINT", exitCountSym, DintMaxLiteral, "BOOL", ltMaxSym);

                FSharpList<Condition> c1 = ListModule.Singleton(Tuple.Create(true, exitSnapSym));
                FSharpList<Condition> c2 = ListModule.Singleton(Tuple.Create(true, ltMaxSym));
                FSharpList<Condition> c3 = errR501SymOpt != null ? ListModule.Singleton(Tuple.Create(false, errR501SymOpt.Value)) : FSharpList<Condition>.Empty;
                FSharpList<Condition> xfConds = ListModule.Append(c1, ListModule.Append(c2, c3));

                EmitGuardedOp2(externalsUsed, mainStmts, xfConds, VendorSysOp2.VAdd, "DINT", exitCountSym, "1", "DINT", exitCountSym);
            }
            else
            {
                EmitExitPulses(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, exitCountSym, errR501SymOpt, allExitTrees, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
            }

            // Each commit is a DINT move from source to destination that runs only while the exit
            // snapshot is on. A condition of literal `TRUE` adds no second contact; any other
            // condition is ANDed in as a positive contact.
            foreach (Tuple<string, string, string> commit in pureStartExitConsCommits)
            {
                string condExpr = commit.Item1;
                string srcSym = commit.Item2;
                string dstSym = commit.Item3;
                FSharpList<Condition> conds = condExpr == "TRUE"
                    ? ListModule.Singleton(Tuple.Create(true, exitSnapSym))
                    : ListModule.OfArray(new[] { Tuple.Create(true, exitSnapSym), Tuple.Create(true, condExpr) });
                EmitGuardedMove(externalsUsed, mainStmts, conds, "DINT", srcSym, dstSym);
            }

            // The HMI cycle-done output follows the exit snapshot contact.
            EmitContactsToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, ListModule.Singleton(Tuple.Create(true, exitSnapSym)), hmiCycleDonePulse);
            // The HMI cycle count is copied from the exit counter on every scan, unconditionally,
            // after the increments above, so it shows the value counted in the current scan.
            EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Condition>.Empty, "DINT", exitCountSym, hmiCycleCount);
        }

        /// <summary>
        /// Wraps an F# string function and forwards each call to it unchanged.
        /// </summary>
        [Serializable]
        internal sealed class BoundStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringFunc(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
    }
}
