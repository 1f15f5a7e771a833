/*
 * Builds the verification report by comparing an IR scan trace with a trace from the canonical ST
 * program, and optionally scores eight single-site mutants of that ST text.
 * BuildVerificationReport walks both traces to find the first divergence, then calls
 * RunMutationHarness. The harness rewrites one anchored assignment line per mutant and evaluates
 * each mutant into the shared mutantResults list. The verdict, the divergence record and the kill
 * ratio of decided mutants are then packed into a VerificationReport that is returned with the
 * admission report a.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using static Melronor.Codegen.PlcProgram;
using IR = Melronor.Ir;
using MutationSite = System.Tuple<string, string, string, Microsoft.FSharp.Core.FSharpFunc<System.Text.RegularExpressions.Match, string>>;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Mutates canonical ST at eight fixed sites and evaluates each mutant, appending every
        /// result that comes back as Some to mutantResults. It throws VERIFY-E422 before any
        /// evaluation starts if any site does not match exactly one line.
        /// </summary>
        internal static void RunMutationHarness(CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress,
            FSharpMap<string, int> effectiveTokens, int numScans, FSharpMap<int, FSharpSet<string>> stimulus,
            FSharpList<ScanSnapshot> irTrace, ScanSnapshot[] irArray, IR.ControlProjectIr cutIr,
            FSharpList<IR.IrWork> compareWorks, FSharpList<string> compareWorkIds, CanonicalStVerificationProgram canonProg,
            FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, IR.ScalarValue>>>> plantFeedbackAtScanOpt,
            bool compareExitCount, List<MutantResult> mutantResults, Unit unitVar)
        {
            var tracedWorks = ListModule.Filter<IR.IrWork>(new WorkAppearsInTrace(irTrace), compareWorks);
            // If no compared work passes the WorkAppearsInTrace filter, all compared works are
            // used instead, so the site lookups below still receive a non-empty list.
            var works = tracedWorks.IsEmpty ? compareWorks : tracedWorks;

            // Each mutation slot 0–7 gets a work id (Item1) and a symbol set (Item2) from
            // FindWorkSymbols by slot index; the symbol names are spliced into that slot's regex
            // and passed to its rewriter.
            var site0 = FindWorkSymbols(canonProg, works, 0);
            var symbols0 = site0.Item2;
            string work0 = site0.Item1;
            var site1 = FindWorkSymbols(canonProg, works, 1);
            var symbols1 = site1.Item2;
            string work1 = site1.Item1;
            var site2 = FindWorkSymbols(canonProg, works, 2);
            var symbols2 = site2.Item2;
            string work2 = site2.Item1;
            var site3 = FindWorkSymbols(canonProg, works, 3);
            var symbols3 = site3.Item2;
            string work3 = site3.Item1;
            var site4 = FindWorkSymbols(canonProg, works, 4);
            var symbols4 = site4.Item2;
            string work4 = site4.Item1;
            var site5 = FindWorkSymbols(canonProg, works, 5);
            var symbols5 = site5.Item2;
            string work5 = site5.Item1;
            var site6 = FindWorkSymbols(canonProg, works, 6);
            var symbols6 = site6.Item2;
            string work6 = site6.Item1;
            var site7 = FindWorkSymbols(canonProg, works, 7);
            var symbols7 = site7.Item2;
            string work7 = site7.Item1;

            // These flags are computed from the unmutated traces and captured by the M1, M4 and M5
            // rewriters. forceGoing is true only when no snapshot passes IsWorkReady for work0 and
            // not every snapshot passes IsWorkGoing for it.
            bool gateSnapStalled = ListModule.Exists<ScanSnapshot>(new ComparedWorkStalled(compareWorks, compareWorkIds, work3), irTrace);
            bool finishedById = ListModule.Exists<IR.IrWork>(new WorkInitiallyFinishedById(work4), compareWorks);
            bool startAccepted = ListModule.Exists<ScanSnapshot>(new WorkStartedOrCounted(work4, finishedById), irTrace);
            bool forceGoing = !ListModule.Exists<ScanSnapshot>(new IsWorkReady(work0), irTrace)
                && !ListModule.ForAll<ScanSnapshot>(new IsWorkGoing(work0), irTrace);

            // Each tuple holds a mutation id, the targeted work, a regex for the assignment line
            // to change, and a rewriter that turns that line's Match into replacement text.
            var mutations = new MutationSite[]
            {
                new MutationSite("M1_InvertGoingCoil", work0,
                    $"{Regex.Escape(symbols0.Going)} := (.+);",
                    new ForcedGoingRewriter(symbols0, forceGoing)),
                new MutationSite("M2_CorruptFinishCoil", work1,
                    $"{Regex.Escape(symbols1.Finish)} := (.+);",
                    new FinishNegationRewriter(symbols1)),
                new MutationSite("M3_InvertOutputIntent", work2,
                    $"{Regex.Escape(symbols2.OutputIntent)} := (.+);",
                    new OutputIntentNegationRewriter(symbols2)),
                new MutationSite("M4_DisableGlobalGate", work3,
                    "GLOBAL_GATE_SNAP := (.*MODE_DRIVE_PERMITS_SNAP.*);",
                    new GlobalGateSnapRewriter(symbols3, gateSnapStalled)),
                new MutationSite("M5_BlockWorkAdmission", work4,
                    $"{Regex.Escape(symbols4.StartedAccepted)} := {Regex.Escape(symbols4.StartSig)};",
                    new StartedAcceptedRewriter(symbols4, startAccepted)),
                new MutationSite("M6_CorruptPhaseProjection", work5,
                    $"{Regex.Escape(symbols5.Phase)} := {Regex.Escape(symbols5.PhaseNext)};",
                    new PhaseAdvanceRewriter(symbols5)),
                new MutationSite("M7_CorruptLogicalOutput", work6,
                    $"{Regex.Escape(symbols6.LogicalOutput)} := {Regex.Escape(symbols6.OutputIntent)};",
                    new OutputNegationFormatter(symbols6)),
                new MutationSite("M8_CorruptTokenCommit", work7,
                    $"{Regex.Escape(symbols7.ElapsedClr)} := (.+);",
                    new TransferAssignmentFormatter(symbols7)),
            };

            var mutants = new Tuple<string, string, string>[mutations.Length];
            for (int i = 0; i < mutants.Length; i++)
            {
                var mutation = mutations[i];
                string mutationId = mutation.Item1;
                string targetWork = mutation.Item2;
                string pattern = mutation.Item3;
                var rewrite = mutation.Item4;
                // The pattern is wrapped as (?m)^…\r?$, so it must span a whole line, with CRLF
                // endings tolerated. For example, "X := Y;" matches the line "X := Y;\r" but not
                // "Z := X := Y;".
                var siteRegex = new Regex(string.Concat("(?m)^", pattern, "\\r?$"));
                var matches = siteRegex.Matches(canonProg.StText);
                // The site must be unique. Zero matches, or two matches such as a symbol assigned
                // twice, abort the whole harness rather than mutating an arbitrary line.
                if (matches.Count != 1)
                {
                    throw new InvalidOperationException($"VERIFY-E422_MUTATION_SITE: {mutationId} matched {matches.Count} sites in canonical ST");
                }
                // Each mutant starts from the unmodified canonical text and replaces only the
                // first, and only, match. Every mutant therefore differs from the original at
                // exactly one line.
                mutants[i] = new Tuple<string, string, string>(mutationId, targetWork,
                    siteRegex.Replace(canonProg.StText, new MatchEvaluator(rewrite.Invoke), 1));
            }

            // This counter is shared by every evaluation and is passed to the evaluator together
            // with the divergence check built from the IR trace.
            var evaluatedCount = new FSharpRef<int>(0);
            FSharpFunc<ScanSnapshot, bool> diverges = new ScanDivergenceCheck(irArray, compareWorkIds, compareExitCount);
            FSharpFunc<Tuple<string, string, string>, FSharpOption<MutantResult>> evaluate = new MutantEvaluator(ct, onProgress,
                effectiveTokens, numScans, stimulus, irTrace, cutIr, canonProg, plantFeedbackAtScanOpt, evaluatedCount, diverges);

            FSharpOption<MutantResult>[] results;
            // In a browser the mutants are evaluated one after another through EvaluateMutant.
            // Elsewhere the evaluate closure, built from the same arguments, runs under
            // Array.Parallel.map, which returns results in mutant order.
            if (OperatingSystem.IsBrowser())
            {
                results = new FSharpOption<MutantResult>[mutants.Length];
                for (int i = 0; i < results.Length; i++)
                {
                    results[i] = EvaluateMutant(ct, onProgress, effectiveTokens, numScans, stimulus, irTrace, cutIr,
                        canonProg, plantFeedbackAtScanOpt, diverges, evaluatedCount, mutants[i]);
                }
            }
            else
            {
                results = ArrayModule.Parallel.Map<Tuple<string, string, string>, FSharpOption<MutantResult>>(evaluate, mutants);
            }

            for (int i = 0; i < results.Length; i++)
            {
                var result = results[i];
                // A None result, represented as null, contributes nothing, so mutantResults can
                // end up shorter than the eight mutations.
                if (result != null)
                {
                    mutantResults.Add(result.Value);
                }
            }
        }

        internal static Tuple<VerificationReport, ApiAdmissionReport> BuildVerificationReport(IR.ControlProjectIr ir,
            bool runMutationHarness, CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress,
            FSharpMap<string, int> effectiveTokens, ApiAdmissionReport admission, List<ScanSnapshot> irSnaps, int numScans,
            FSharpMap<int, FSharpSet<string>> stimulus, bool hasConfirmedStall, FSharpList<ScanSnapshot> irTrace,
            ScanSnapshot[] irArray, IR.ControlProjectIr cutIr, FSharpList<IR.IrWork> compareWorks,
            FSharpList<string> compareWorkIds, CanonicalStVerificationProgram canonProg,
            FSharpOption<OriginColdBootVerification> originVerOpt,
            FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, IR.ScalarValue>>>> plantFeedbackAtScanOpt,
            FSharpList<ScanSnapshot> stTrace, FSharpOption<string> stFaultOpt, ApiAdmissionReport a, Unit unitVar)
        {
            // Exit totals are compared, both here and in mutant divergence checks, only when the
            // cut IR has as many edges as the full IR.
            bool compareExitCount = cutIr.Edges.Length == ir.Edges.Length;
            FSharpOption<DivergenceRecord> divergence = null;
            ScanSnapshot[] stArray = ListModule.ToArray<ScanSnapshot>(stTrace);
            int stLength = stArray.Length;
            // Only scans present in both traces are compared. For example, with numScans = 10 and
            // an ST trace of 4 snapshots, scans 0–3 are compared.
            int lastScan = Math.Min(numScans, stLength) - 1;

            for (int scan = 0; scan <= lastScan; scan++)
            {
                // Once a divergence is recorded, later scans are skipped, and the guard inside the
                // loop stops later works in the same scan. The record therefore always describes
                // the earliest scan and the first differing work in compareWorkIds order.
                if (divergence != null) continue;
                var irSnap = irArray[scan];
                var stSnap = stArray[scan];
                foreach (string workId in compareWorkIds)
                {
                    if (divergence == null
                        && (!string.Equals(irSnap.phaseMap[workId], stSnap.phaseMap[workId])
                            || irSnap.outputFlags[workId] != stSnap.outputFlags[workId]
                            || irSnap.tokenCounts[workId] != stSnap.tokenCounts[workId]))
                    {
                        divergence = FSharpOption<DivergenceRecord>.Some(new DivergenceRecord(scan, irSnap.durationMs, workId,
                            irSnap.phaseMap[workId], stSnap.phaseMap[workId], irSnap.outputFlags[workId], stSnap.outputFlags[workId]));
                    }
                }
                // An exit-count mismatch is reported under the first compared work id, or under
                // EXIT_COUNT if there is none. It is recorded only if no per-work field differed
                // in that scan.
                if (divergence == null && compareExitCount && irSnap.exitTotal != stSnap.exitTotal)
                {
                    var firstWorkId = ListModule.TryHead<string>(compareWorkIds);
                    string workId = firstWorkId != null ? firstWorkId.Value : "EXIT_COUNT";
                    divergence = FSharpOption<DivergenceRecord>.Some(new DivergenceRecord(scan, irSnap.durationMs, workId,
                        $"ExitCount={irSnap.exitTotal}", $"ExitCount={stSnap.exitTotal}", false, false));
                }
            }

            // A fault or a short ST trace counts as divergence even when every compared scan
            // agreed. The record's scan field is stLength, and the ST phase slot carries the fault
            // text or ST_SHORT_TRACE.
            if (divergence == null && (stFaultOpt != null || stLength < numScans))
            {
                // The IR side is read at the last scan, capped at stLength. For example, numScans
                // = 10 with stLength = 4 reads irArray[4], while stLength = 10 with a fault reads
                // irArray[9].
                int scan = Math.Min(Math.Max(0, numScans - 1), stLength);
                var firstWorkId = ListModule.TryHead<string>(compareWorkIds);
                string workId = firstWorkId != null ? firstWorkId.Value : "ST_RUNTIME";
                int durationMs = numScans > 0 ? irArray[scan].durationMs : 0;
                string irPhase = numScans > 0 ? irArray[scan].phaseMap[workId] : "Ready";
                divergence = FSharpOption<DivergenceRecord>.Some(new DivergenceRecord(stLength, durationMs, workId, irPhase,
                    Operators.DefaultArg<string>(stFaultOpt, "ST_SHORT_TRACE"), false, false));
            }

            var mutantResults = new List<MutantResult>();
            if (runMutationHarness && !compareWorks.IsEmpty && !ct.IsCancellationRequested)
            {
                RunMutationHarness(ct, onProgress, effectiveTokens, numScans, stimulus, irTrace, irArray, cutIr, compareWorks,
                    compareWorkIds, canonProg, plantFeedbackAtScanOpt, compareExitCount, mutantResults, null);
            }

            if (ct.IsCancellationRequested)
            {
                // A cancelled run reports max(1, irSnaps.Count / 2) scans, for example 7 snapshots
                // give 3 and 1 snapshot gives 1. Its exposed count and score are zero, and any
                // mutants evaluated before cancellation are kept.
                return new Tuple<VerificationReport, ApiAdmissionReport>(new VerificationReport("CANCELLED", divergence,
                    Math.Max(1, irSnaps.Count / 2), ir.ScanPeriodMs, mutantResults.Count, 0, 0d,
                    SeqModule.ToList<MutantResult>(mutantResults), irTrace, stTrace), a);
            }

            onProgress.Invoke(new Tuple<int, int>(numScans, 100));
            FSharpList<MutantResult> mutants = SeqModule.ToList<MutantResult>(mutantResults);
            // Only mutants passing KilledOrSurvivedFilter form the denominator, and exposed
            // mutants are counted within that subset.
            FSharpList<MutantResult> decidedMutants = ListModule.Filter<MutantResult>(KilledOrSurvivedFilter.Instance, mutants);
            int exposedCount = ListModule.Filter<MutantResult>(ExposedMutantFilter.Instance, decidedMutants).Length;

            bool originNotReady = originVerOpt != null && !originVerOpt.Value.autoReadyReached;
            string verdict;
            // An origin that never reached auto-ready takes precedence over any trace divergence.
            // The same branch is taken when the admission report a carries the stall text
            // ORIGIN_FLOW_NOT_READY_FOR_AUTO.
            if (originNotReady
                || (a.stallReasonText != null && a.stallReasonText.Value == "ORIGIN_FLOW_NOT_READY_FOR_AUTO"))
            {
                bool unmeasuredInput = originVerOpt != null && originVerOpt.Value.unmeasuredInputBlock;
                // An origin block is reported as an unmeasured work input when the origin check
                // flags one, or when HasReachableMatch holds for the IR. Otherwise it is a hard
                // origin failure.
                if (unmeasuredInput || HasReachableMatch(ir, null))
                {
                    verdict = "VERIFIED_UNMEASURED_WORK_INPUT";
                }
                else
                {
                    verdict = "VERIFIED_FAIL_ORIGIN";
                }
            }
            else if (divergence == null)
            {
                verdict = ResolveConvergedVerdict(ir, admission, hasConfirmedStall, null);
            }
            else
            {
                verdict = "VERIFIED_FAIL";
            }

            // The score is exposed over decided, so 5 exposed of 8 decided gives 0.625. It is 0
            // when the harness was off or nothing was decided, which avoids dividing by zero.
            double mutationScore = runMutationHarness && !decidedMutants.IsEmpty
                ? (double)exposedCount / (double)decidedMutants.Length
                : 0d;

            return new Tuple<VerificationReport, ApiAdmissionReport>(new VerificationReport(verdict, divergence, numScans,
                ir.ScanPeriodMs, mutants.Length, exposedCount, mutationScore, mutants, irTrace, stTrace), a);
        }
    }
}
