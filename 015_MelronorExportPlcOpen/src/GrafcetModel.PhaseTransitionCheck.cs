/*
 * Checks a recorded scan log against a GRAFCET semantic model for the same control project. It
 * first flattens all partial charts into step and transition lists and indexes Going and Finish
 * steps by work id. It then checks each work's seed state against the chart's initial marking.
 * Finally it walks the scans in order, comparing each work's phase with its phase in the previous
 * scan and requiring a matching model transition for every change. Problems accumulate in one list
 * instead of stopping at the first, and the nested closure classes wrap curried F# string
 * functions so that each partial application returns the next smaller wrapper.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetModel
    {
        /// <summary>
        /// Compares a recorded scan log against the GRAFCET semantic model.
        /// Every Work needs a Going and a Finish step; its initial state must agree with the
        /// InitialStep marking; OutputIntent may only be asserted while Going for policies
        /// without an explicit duration; and each phase change must be backed by an incoming or
        /// outgoing transition of the matching step. Returns the number of scans on success,
        /// otherwise every problem found.
        /// </summary>
        public static FSharpResult<int, FSharpList<string>> checkPhaseTransitionSequence(
            GrafcetSemanticModel model,
            ControlProjectIr ir,
            FSharpMap<string, Tuple<Phase, bool>> initialState,
            FSharpList<Tuple<int, FSharpMap<string, Tuple<Phase, bool>>>> scanStates)
        {
            // Every check adds to this one list; the result is Ok only if nothing was added
            // anywhere.
            var problems = new List<string>();

            // Collect concatenates the step lists of every partial chart, so step lookups below
            // ignore which chart a step came from.
            FSharpList<GrafcetStep> allSteps =
                ListModule.Collect<GrafcetPartialChart, GrafcetStep>(ChartStepsSelector.StepsSelectorInstance, model.charts);
            FSharpList<GrafcetTransition> allTransitions =
                ListModule.Collect<GrafcetPartialChart, GrafcetTransition>(ChartTransitionsSelector.TransitionsSelectorInstance, model.charts);
            // Choose keeps only steps the keyer turns into a (work id, step) pair; with F#
            // Map.ofList a later duplicate key replaces an earlier one, so each work keeps at most
            // one Going and one Finish step.
            FSharpMap<string, GrafcetStep> goingByWork =
                MapModule.OfList(ListModule.Choose<GrafcetStep, Tuple<string, GrafcetStep>>(GoingStepKeyer.GoingSelectorInstance, allSteps));
            FSharpMap<string, GrafcetStep> finishByWork =
                MapModule.OfList(ListModule.Choose<GrafcetStep, Tuple<string, GrafcetStep>>(FinishStepKeyer.FinishSelectorInstance, allSteps));

            foreach (IrWork work in ir.Works)
            {
                FSharpOption<GrafcetStep> goingOpt = MapModule.TryFind(work.Id, goingByWork);
                FSharpOption<GrafcetStep> finishOpt = MapModule.TryFind(work.Id, finishByWork);
                // F# None is null from C#. A work lacking either step is reported once here, and
                // the scan loop skips its transition checks too.
                if (goingOpt == null || finishOpt == null)
                {
                    problems.Add($"Work {work.Id} is missing Going or Finish step in GrafcetSemanticModel.");
                    continue;
                }

                GrafcetStep goingStep = goingOpt.Value;
                GrafcetStep finishStep = finishOpt.Value;

                FSharpOption<Tuple<Phase, bool>> seedOpt = MapModule.TryFind(work.Id, initialState);
                // A work absent from the seed map is treated as Ready with no OutputIntent, the
                // same default the scan loop uses.
                Tuple<Phase, bool> seed = seedOpt != null ? seedOpt.Value : new Tuple<Phase, bool>(Phase.Ready, false);
                Phase seedPhase = seed.Item1;
                bool seedIntent = seed.Item2;

                if (goingStep.kind.Equals(GrafcetStepKind.InitialStep))
                {
                    problems.Add($"Work {work.Id} Going step {goingStep.stepId} must never be InitialStep.");
                }

                bool seedFinished = seedPhase.Equals(Phase.Finish);
                bool finishIsInitial = finishStep.kind.Equals(GrafcetStepKind.InitialStep);
                // Seed phase Finish must pair with an InitialStep Finish step, and any other seed
                // phase with a non-initial one; for example, a Ready seed whose Finish step is
                // InitialStep is reported.
                if (seedFinished != finishIsInitial)
                {
                    problems.Add(
                        $"InitialFinished mismatch on {work.Id}: runtime Finish={(seedFinished ? "true" : "false")} vs GRAFCET InitialStep={(finishIsInitial ? "true" : "false")}.");
                }

                // Scan -1 in the message denotes the seed state, which comes before the first
                // recorded scan.
                if (seedPhase.Equals(Phase.Finish) && seedIntent)
                {
                    problems.Add($"InitialFinished seed {work.Id} falsely asserted OutputIntent at scan -1.");
                }
            }

            // Sets of ids gathered from every transition by the two selectors, later tested
            // against step ids; set construction drops duplicates.
            FSharpSet<string> incoming = new FSharpSet<string>(
                ListModule.Collect<GrafcetTransition, string>(IncomingTransitionIds.AngSelectorInstance, allTransitions));
            FSharpSet<string> outgoing = new FSharpSet<string>(
                ListModule.Collect<GrafcetTransition, string>(OutgoingTransitionIds.AnfSelectorInstance, allTransitions));
            // Computed once for the whole project, so a single work with calls turns on the
            // Going->Ready pass-through rule for every work.
            bool hasCalls = ListModule.Exists<IrWork>(WorkHasCallsPredicate.HasCallsInstance, ir.Works);

            // Starting from the seed makes the first scan's phase changes relative to the initial
            // state.
            FSharpMap<string, Tuple<Phase, bool>> previous = initialState;
            foreach (Tuple<int, FSharpMap<string, Tuple<Phase, bool>>> scan in scanStates)
            {
                int scanIndex = scan.Item1;
                FSharpMap<string, Tuple<Phase, bool>> current = scan.Item2;

                foreach (IrWork work in ir.Works)
                {
                    FSharpOption<Tuple<Phase, bool>> beforeOpt = MapModule.TryFind(work.Id, previous);
                    // A work missing from either map counts as Ready, so a work that appears only
                    // in later scans can look like it is entering a new phase.
                    Phase before = beforeOpt != null ? beforeOpt.Value.Item1 : Phase.Ready;

                    FSharpOption<Tuple<Phase, bool>> afterOpt = MapModule.TryFind(work.Id, current);
                    Tuple<Phase, bool> afterState = afterOpt != null ? afterOpt.Value : new Tuple<Phase, bool>(Phase.Ready, false);
                    Phase after = afterState.Item1;
                    bool outputIntent = afterState.Item2;

                    FSharpOption<GrafcetStep> goingOpt = MapModule.TryFind(work.Id, goingByWork);
                    FSharpOption<GrafcetStep> finishOpt = MapModule.TryFind(work.Id, finishByWork);

                    ActionPolicy policy = work.ActionPolicy;
                    // Pulse policies, and Normal policies with no duration (None is null), may
                    // assert OutputIntent only in Going; Normal with a duration and every other
                    // policy are exempt.
                    bool intentOnlyWhileGoing =
                        policy is ActionPolicy.ActionPulse
                        || (policy is ActionPolicy.ActionNormal normal && normal.durationMsOpt == null);

                    // This runs before the skip below, so it also covers works without steps and
                    // scans where the phase did not change.
                    if (intentOnlyWhileGoing && !after.Equals(Phase.Going) && outputIntent)
                    {
                        // Only Finish or Ready can reach this line, since Going is excluded by the
                        // condition above.
                        string phaseName = after.Equals(Phase.Going) ? "Going" : after.Equals(Phase.Finish) ? "Finish" : "Ready";
                        problems.Add(
                            $"Scan {scanIndex} Work {work.Id} in phase {phaseName} has OutputIntent=true under {work.ActionPolicy.PolicyName}.");
                    }

                    // An unchanged phase needs no transition, and works without both steps were
                    // already reported in the seed loop.
                    if (goingOpt == null || finishOpt == null || before.Equals(after))
                    {
                        continue;
                    }

                    GrafcetStep goingStep = goingOpt.Value;
                    GrafcetStep finishStep = finishOpt.Value;

                    // Entering Going or Finish only requires that some transition leads into the
                    // matching step; its source is not checked.
                    if (after.Equals(Phase.Going))
                    {
                        if (!incoming.Contains(goingStep.stepId))
                        {
                            problems.Add($"Scan {scanIndex} Work {work.Id} entered Going ({goingStep.stepId}) with no incoming transition.");
                        }
                    }
                    else if (after.Equals(Phase.Finish))
                    {
                        if (!incoming.Contains(finishStep.stepId))
                        {
                            problems.Add($"Scan {scanIndex} Work {work.Id} entered Finish ({finishStep.stepId}) with no incoming transition.");
                        }
                    }
                    else if (after.Equals(Phase.Ready))
                    {
                        // Going->Ready skips Finish within a single scan. With calls present, the
                        // Finish step must be both entered and left by transitions; without calls
                        // the jump is accepted.
                        if (before.Equals(Phase.Going))
                        {
                            if (hasCalls && !(incoming.Contains(finishStep.stepId) && outgoing.Contains(finishStep.stepId)))
                            {
                                problems.Add($"Scan {scanIndex} Work {work.Id} fractal Going->Ready lacks Finish pass-through transitions.");
                            }
                        }
                        else if (before.Equals(Phase.Finish))
                        {
                            // Leaving Finish requires at least one transition out of the Finish
                            // step.
                            if (!outgoing.Contains(finishStep.stepId))
                            {
                                problems.Add($"Scan {scanIndex} Work {work.Id} cleared Finish ({finishStep.stepId}) with no outgoing transition.");
                            }
                        }
                    }
                }

                // Each scan is compared only with the scan directly before it, not with the seed.
                previous = current;
            }

            if (problems.Count == 0)
            {
                // Ok carries the number of scans in the list, not the highest scan index; indices
                // 0 and 5 give 2.
                return FSharpResult<int, FSharpList<string>>.NewOk(scanStates.Length);
            }

            // Problems keep the order they were found: seed checks for every work first, then per
            // scan and per work in ir.Works order.
            return FSharpResult<int, FSharpList<string>>.NewError(SeqModule.ToList(problems));
        }

        /// <summary>
        /// Innermost wrapper: passes its single string argument straight to the wrapped function
        /// and returns its string.
        /// </summary>
        [Serializable]
        internal sealed class UnaryStringClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunc;

            internal UnaryStringClosure(FSharpFunc<string, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return innerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first argument and wraps the remaining one-argument function in
        /// UnaryStringClosure.
        /// </summary>
        [Serializable]
        internal sealed class BinaryStringClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunc;

            internal BinaryStringClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // The inner call does the actual partial application; this class only rewraps the
                // result.
                FSharpFunc<string, string> next = innerFunc.Invoke(value);
                return new UnaryStringClosure(next);
            }
        }

        /// <summary>
        /// Each larger wrapper peels off one argument and hands the rest to the next smaller one,
        /// so Quinary.Invoke(a) returns a Quaternary, which returns a Ternary, and so on until
        /// Unary yields the string.
        /// </summary>
        [Serializable]
        internal sealed class TernaryStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc;

            internal TernaryStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = innerFunc.Invoke(value);
                return new BinaryStringClosure(next);
            }
        }

        [Serializable]
        internal sealed class QuaternaryStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc;

            internal QuaternaryStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = innerFunc.Invoke(value);
                return new TernaryStringClosure(next);
            }
        }

        /// <summary>
        /// Outermost wrapper for a five-argument curried string function, built on the same
        /// one-layer-per-call pattern as the smaller ones.
        /// </summary>
        [Serializable]
        internal sealed class QuinaryStringClosure : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc;

            internal QuinaryStringClosure(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = innerFunc.Invoke(value);
                return new QuaternaryStringClosure(next);
            }
        }

        [Serializable]
        internal sealed partial class PairToTupleConverter
            : FSharpFunc<KeyValuePair<Tuple<string, string, string>, WorkDecl>, Tuple<Tuple<string, string, string>, WorkDecl>>
        {
            /// <summary>
            /// The constructor sets no state, so instances of this key/value-pair-to-tuple
            /// converter hold no data of their own.
            /// </summary>
            internal PairToTupleConverter()
            {
            }
        }
    }
}
