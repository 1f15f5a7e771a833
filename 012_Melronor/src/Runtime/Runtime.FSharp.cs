/*
 * Provides the small F# function objects that RuntimeEngine passes to F# list, set and map
 * operations. They cover turning edge groups into target-to-sources pairs, filtering works by the
 * phase recorded in a shared ScanState cell, selecting stall findings and PLC input variables,
 * offsetting and membership tests on numbers, and forwarding wrappers around curried functions.
 * Stateless functions are shared through a static Instance with a private constructor. The others
 * keep their inputs in public fields set at construction. Phase filters read State.contents on
 * every call, so they see whatever ScanState the ref holds when they run, not when they were
 * built.
 */
#pragma warning disable 1182

namespace Melronor.Runtime {
    using Microsoft.FSharp.Collections;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;
    using Melronor.Core;
    using Melronor.Ir;
    using Melronor.Codegen;
    using System.Text.Json;
    using System.Diagnostics;

    public static partial class RuntimeEngine {
        /// <summary>
        /// Chooser for ListModule.Choose over an edge group's targets. Each non-exit target becomes
        /// a pair of its Ref and the group's source list; exit-role targets are dropped.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class RefSourcesMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, FSharpList<string>>>> {
            /// <summary>
            /// Source refs of the whole group, computed once by the caller. Every pair produced for
            /// that group holds this same list instance.
            /// </summary>
            public FSharpList<string> srcs;
            internal RefSourcesMapper(FSharpList<string> srcs) {
                this.srcs = srcs;
            }
            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, FSharpList<string>>> Invoke(global::Melronor.Core.EndpointItem t) {
                // The test uses F# generic equality against ExitRole alone. Any other role value,
                // whatever it is, yields a pair.
                if (!((t.Role).Equals(global::Melronor.Core.EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))) {
                    return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, FSharpList<string>>>.Some(new global::System.Tuple<string, FSharpList<string>>(t.Ref, srcs));
                }
                // A null FSharpOption is the F# None, so Choose leaves this target out of the
                // result.
                return null;
            }
        }

        /// <summary>
        /// Flattens one edge group into (target ref, source refs) pairs. Example: sources A and B
        /// with targets C (normal) and D (exit) give only (C, [A; B]). A group whose targets are
        /// all exits gives an empty list.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class EdgeTargetsMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, FSharpList<global::System.Tuple<string, FSharpList<string>>>> {
            internal static readonly EdgeTargetsMapper Instance = new EdgeTargetsMapper();
            EdgeTargetsMapper() {
            }
            public override FSharpList<global::System.Tuple<string, FSharpList<string>>> Invoke(global::Melronor.Ir.IrEdgeGroup ed) {
                // Sources are mapped before the targets are walked, so RefSourcesMapper can reuse
                // one list for every pair of this group.
                FSharpList<string> srcs = global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Core.EndpointItem, string>(global::Melronor.Runtime.RuntimeEngine.EndpointRefSelector10.Instance, ed.Sources);
                return global::Microsoft.FSharp.Collections.ListModule.Choose<global::Melronor.Core.EndpointItem, global::System.Tuple<string, FSharpList<string>>>(new global::Melronor.Runtime.RuntimeEngine.RefSourcesMapper(srcs), ed.Targets);
            }
        }

        /// <summary>
        /// Keeps edge groups that are neither explicit resets nor self cycles.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class ActiveEdgePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool> {
            internal static readonly ActiveEdgePredicate Instance = new ActiveEdgePredicate();
            ActiveEdgePredicate() {
            }
            public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed) {
                // An explicit reset short-circuits to false before IsSelfCycle is read. Otherwise
                // the result is true exactly when the group is not a self cycle.
                return (!(ed.IsExplicitReset)) ? (!(ed.IsSelfCycle)) : (false);
            }
        }

        /// <summary>
        /// Filter that keeps works whose IsOriginWork flag is set. It holds no state, so the single
        /// Instance serves every call.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class OriginWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
            internal static readonly OriginWorkPredicate Instance = new OriginWorkPredicate();
            OriginWorkPredicate() {
            }
            public override bool Invoke(global::Melronor.Ir.IrWork w) {
                return w.IsOriginWork;
            }
        }

        /// <summary>
        /// Projects a work to its Id, for use as a map or sort key function.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class WorkIdSelector4 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string> {
            internal static readonly WorkIdSelector4 Instance = new WorkIdSelector4();
            WorkIdSelector4() {
            }
            public override string Invoke(global::Melronor.Ir.IrWork w) {
                return w.Id;
            }
        }

        /// <summary>
        /// True only when the work has an entry in the shared ScanState and that entry's phase is
        /// Going. A work with no entry counts as not going instead of raising a missing-key error.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class GoingPhasePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
            /// <summary>
            /// Shared ref cell. Because contents is read at each Invoke, a new ScanState stored in
            /// the cell after construction is what this predicate tests.
            /// </summary>
            public FSharpRef<global::Melronor.Runtime.ScanState> State;
            internal GoingPhasePredicate(FSharpRef<global::Melronor.Runtime.ScanState> st) {
                this.State = st;
            }
            public override bool Invoke(global::Melronor.Ir.IrWork w) {
                if (State.contents.works.ContainsKey(w.Id)) {
                    return (State.contents.works[w.Id].phaseValue).Equals(global::Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Another stateless Id projection with the same result as WorkIdSelector4.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class WorkIdKeySelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string> {
            internal static readonly WorkIdKeySelector2 Instance = new WorkIdKeySelector2();
            WorkIdKeySelector2() {
            }
            public override string Invoke(global::Melronor.Ir.IrWork w) {
                return w.Id;
            }
        }

        /// <summary>
        /// Phase test by id rather than by work. OriginReadyPredicate uses it to check each
        /// incoming predecessor.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class FinishedIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            public FSharpRef<global::Melronor.Runtime.ScanState> State;
            internal FinishedIdPredicate(FSharpRef<global::Melronor.Runtime.ScanState> st) {
                this.State = st;
            }
            public override bool Invoke(string pid) {
                // An id absent from the state is treated as not finished, so an unknown
                // predecessor keeps its successor from being ready.
                if (State.contents.works.ContainsKey(pid)) {
                    return (State.contents.works[pid].phaseValue).Equals(global::Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
                }
                return false;
            }
        }

        /// <summary>
        /// Decides whether an origin work may start: it must be in the state, not Finish and not
        /// Going. Its predecessors must then all be finished, or, when it has no predecessor entry,
        /// it must be an origin entry. Example: for W with preds [P1; P2], where P1 is Finish and
        /// P2 is Going, the result is false. Once P2 reaches Finish, it is true.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class OriginReadyPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
            /// <summary>
            /// Ids allowed to start without any listed predecessor. Consulted only when
            /// originIncomingPreds has no key for the work.
            /// </summary>
            public FSharpSet<string> originEntrySet;
            public FSharpRef<global::Melronor.Runtime.ScanState> State;
            /// <summary>
            /// Map from work id to the ids that must finish first.
            /// </summary>
            public FSharpMap<string, FSharpList<string>> originIncomingPreds;
            internal OriginReadyPredicate(FSharpSet<string> originEntrySet, FSharpRef<global::Melronor.Runtime.ScanState> st, FSharpMap<string, FSharpList<string>> originIncomingPreds) {
                this.originEntrySet = originEntrySet;
                this.State = st;
                this.originIncomingPreds = originIncomingPreds;
            }
            public override bool Invoke(global::Melronor.Ir.IrWork w) {
                // A work missing from the state is never ready. The nested checks return false for
                // Finish and Going before predecessors are examined.
                if (State.contents.works.ContainsKey(w.Id)) {
                    if (!((State.contents.works[w.Id].phaseValue).Equals(global::Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer))) {
                        if (!((State.contents.works[w.Id].phaseValue).Equals(global::Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer))) {
                            // TryFind yields null (None) when the work id has no predecessor
                            // entry.
                            FSharpOption<FSharpList<string>> incomingPreds = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, FSharpList<string>>(w.Id, originIncomingPreds);
                            if (incomingPreds == null) {
                                // With no predecessor entry, readiness depends only on membership
                                // in the entry set.
                                return originEntrySet.Contains(w.Id);
                            }
                            else {
                                FSharpOption<FSharpList<string>> preds = incomingPreds;
                                // ForAll over an empty list is true. A work mapped to an empty
                                // predecessor list is therefore ready as soon as it is neither
                                // going nor finished.
                                return global::Microsoft.FSharp.Collections.ListModule.ForAll<string>(global::Microsoft.FSharp.Core.FSharpFunc<string, bool>.FromConverter(new global::System.Converter<string, bool>(new global::Melronor.Runtime.RuntimeEngine.FinishedIdPredicate(State).Invoke)), preds.Value);
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for a known id whose phase is anything but Finish. An id with no state entry yields
        /// false, so unknown ids are not reported as unfinished.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class UnfinishedIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            public FSharpRef<global::Melronor.Runtime.ScanState> State;
            internal UnfinishedIdPredicate(FSharpRef<global::Melronor.Runtime.ScanState> st) {
                this.State = st;
            }
            public override bool Invoke(string wid) {
                if (State.contents.works.ContainsKey(wid)) {
                    return !((State.contents.works[wid].phaseValue).Equals(global::Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer));
                }
                return false;
            }
        }

        /// <summary>
        /// Id projection used for mapping works to their ids. It holds no state.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class WorkIdMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string> {
            internal static readonly WorkIdMapper Instance = new WorkIdMapper();
            WorkIdMapper() {
            }
            public override string Invoke(global::Melronor.Ir.IrWork w) {
                return w.Id;
            }
        }

        /// <summary>
        /// Work-based form of UnfinishedIdPredicate with the same rule: a known work not in Finish
        /// gives true, and a work missing from the state gives false.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class UnfinishedWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
            public FSharpRef<global::Melronor.Runtime.ScanState> State;
            internal UnfinishedWorkPredicate(FSharpRef<global::Melronor.Runtime.ScanState> st) {
                this.State = st;
            }
            public override bool Invoke(global::Melronor.Ir.IrWork w) {
                if (State.contents.works.ContainsKey(w.Id)) {
                    return !((State.contents.works[w.Id].phaseValue).Equals(global::Melronor.Core.Phase.Finish, LanguagePrimitives.GenericEqualityComparer));
                }
                return false;
            }
        }

        /// <summary>
        /// Decides by id whether a work is watched. The id is looked up in worksByIdForWatch and
        /// the found work is passed to ReachesUnmeasuredSensorInput along with the project.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class WatchedWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            public global::Melronor.Ir.ControlProjectIr Project;
            /// <summary>
            /// Id-to-work map, used both to resolve the id here and as the lookup handed on to
            /// ReachesUnmeasuredSensorInput.
            /// </summary>
            public FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdForWatch;
            internal WatchedWorkPredicate(global::Melronor.Ir.ControlProjectIr ir, FSharpMap<string, global::Melronor.Ir.IrWork> worksByIdForWatch) {
                this.Project = ir;
                this.worksByIdForWatch = worksByIdForWatch;
            }
            public override bool Invoke(string wid) {
                FSharpOption<global::Melronor.Ir.IrWork> win = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(wid, worksByIdForWatch);
                // An id not in the map is never watched, and ReachesUnmeasuredSensorInput is not
                // called for it.
                if (win == null) {
                    return false;
                }
                else {
                    FSharpOption<global::Melronor.Ir.IrWork> w = win;
                    return global::Melronor.Runtime.RuntimeEngine.ReachesUnmeasuredSensorInput(Project, worksByIdForWatch, w.Value);
                }
            }
        }

        /// <summary>
        /// Second stage of StringPartialApplier. It forwards each string to the function Outer
        /// returned, unchanged.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class InnerStringInvoker : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal InnerStringInvoker(FSharpFunc<string, string> clo2) {
                this.Inner = clo2;
            }
            public override string Invoke(string arg20) {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Wraps a curried two-string function. Invoke applies the first argument, then wraps the
        /// resulting function in InnerStringInvoker. Calling it with a and then b yields
        /// Outer.Invoke(a).Invoke(b).
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class StringPartialApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;
            internal StringPartialApplier(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
                this.Outer = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10) {
                // Outer runs once per first argument. The returned function is reused for every
                // second argument given to the wrapper.
                FSharpFunc<string, string> clo2 = this.Outer.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.InnerStringInvoker(clo2);
            }
        }

        /// <summary>
        /// Tests whether the call phase value at position p equals 2 in the captured work state.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class WorkStateFlagPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
            public WorkRuntimeState States;
            internal WorkStateFlagPredicate(WorkRuntimeState ws) {
                this.States = ws;
            }
            public override bool Invoke(int p) {
                // Positions at or past the end of callPhasesValues yield false instead of an index
                // error. Example: with three values, p = 3 gives false.
                if (p < States.callPhasesValues.Length) {
                    return States.callPhasesValues[p] == 2;
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Forwarding stage paired with StringPartialApplierB. It has the same shape as
        /// InnerStringInvoker, as a separate type.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class InnerStringInvokerB : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal InnerStringInvokerB(FSharpFunc<string, string> clo2) {
                this.Inner = clo2;
            }
            public override string Invoke(string arg20) {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-string wrapper with the same behavior as StringPartialApplier, but its
        /// second stage is InnerStringInvokerB.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class StringPartialApplierB : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;
            internal StringPartialApplierB(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
                this.Outer = clo1;
            }
            public override FSharpFunc<string, string> Invoke(string arg10) {
                FSharpFunc<string, string> clo2 = this.Outer.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.InnerStringInvokerB(clo2);
            }
        }

        /// <summary>
        /// Keeps stall findings whose stallCode is exactly "DS2-R502". string.Equals compares
        /// ordinally, so case must match, and a null code gives false.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class R502FindingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<StallFinding, bool> {
            internal static readonly R502FindingPredicate Instance = new R502FindingPredicate();
            R502FindingPredicate() {
            }
            public override bool Invoke(StallFinding f) {
                return string.Equals(f.stallCode, "DS2-R502");
            }
        }

        /// <summary>
        /// Keeps findings whose code is one of four stall codes; all other codes are not treated as
        /// blocking by this filter.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class BlockingFindingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<StallFinding, bool> {
            internal static readonly BlockingFindingPredicate Instance = new BlockingFindingPredicate();
            BlockingFindingPredicate() {
            }
            public override bool Invoke(StallFinding f) {
                // Example: "DS2-R504" matches in the first branch, and "DS2-HS03" matches in the
                // else branch. "ds2-r502" matches neither, because the comparison is
                // case-sensitive.
                if ((string.Equals(f.stallCode, "DS2-HS05")) || ((string.Equals(f.stallCode, "DS2-R504")) || (string.Equals(f.stallCode, "DS2-R502")))) {
                    return true;
                }
                else {
                    return string.Equals(f.stallCode, "DS2-HS03");
                }
            }
        }

        /// <summary>
        /// Turns a map entry into an (int, set) tuple, so entries can be handled by functions that
        /// take tuples.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class KeyValueToTupleMapper : global::Microsoft.FSharp.Core.FSharpFunc<KeyValuePair<int, FSharpSet<string>>, global::System.Tuple<int, FSharpSet<string>>> {
            internal static readonly KeyValueToTupleMapper Instance = new KeyValueToTupleMapper();
            KeyValueToTupleMapper() {
            }
            public override global::System.Tuple<int, FSharpSet<string>> Invoke(KeyValuePair<int, FSharpSet<string>> kv) {
                return new global::System.Tuple<int, FSharpSet<string>>(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// Keeps map entries whose key is 0 or whose set is non-empty. Example: (0, {}) is kept,
        /// (3, {}) is dropped, and (3, {"w1"}) is kept.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class NonEmptyEntryPredicate : global::Microsoft.FSharp.Core.FSharpFunc<KeyValuePair<int, FSharpSet<string>>, bool> {
            internal static readonly NonEmptyEntryPredicate Instance = new NonEmptyEntryPredicate();
            NonEmptyEntryPredicate() {
            }
            public override bool Invoke(KeyValuePair<int, FSharpSet<string>> kv) {
                // Key 0 is kept even with an empty set, so that entry always survives the filter.
                if (kv.Key == 0) {
                    return true;
                }
                else {
                    return !((kv.Value).IsEmpty);
                }
            }
        }

        /// <summary>
        /// Lets TryParseInt be passed where an F# function value is required. The result is
        /// whatever option TryParseInt returns.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class ParseIntOption : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpOption<int>> {
            internal static readonly ParseIntOption Instance = new ParseIntOption();
            ParseIntOption() {
            }
            public override FSharpOption<int> Invoke(string txt) {
                return global::Melronor.Runtime.RuntimeEngine.TryParseInt(txt);
            }
        }

        /// <summary>
        /// Lets ParseDoubleOption be passed as an F# function value. It adds no conversion of its
        /// own.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class ParseDoubleOption2 : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpOption<double>> {
            internal static readonly ParseDoubleOption2 Instance = new ParseDoubleOption2();
            ParseDoubleOption2() {
            }
            public override FSharpOption<double> Invoke(string txt) {
                return global::Melronor.Runtime.RuntimeEngine.ParseDoubleOption(txt);
            }
        }

        /// <summary>
        /// True when the value is not a member of the captured set of parsed integers.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class IntNotInSetPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
            public FSharpSet<int> parsedSet;
            internal IntNotInSetPredicate(FSharpSet<int> parsedSet) {
                this.parsedSet = parsedSet;
            }
            public override bool Invoke(int c) {
                return !(global::Microsoft.FSharp.Collections.SetModule.Contains<int>(c, parsedSet));
            }
        }

        /// <summary>
        /// Maps a step k to a value near hit. It counts down from hit − 1 when that cannot go below
        /// int.MinValue, and otherwise counts up from hit + 1.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class HitOffsetFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, int> {
            public int hit;
            internal HitOffsetFunc(int hit) {
                this.hit = hit;
            }
            public override int Invoke(int k) {
                // The guard holds exactly when (hit − 1) − k stays at or above int.MinValue.
                // Example: hit = 10, k = 2 gives 7. hit = int.MinValue, k = 0 fails the guard and
                // gives int.MinValue + 1.
                if (hit >= -2147483647 + k) {
                    return (hit - 1) - k;
                }
                else {
                    return (hit + 1) + k;
                }
            }
        }

        /// <summary>
        /// True when the value is not in the captured set of parsed doubles. Membership uses the
        /// set's ordering comparison.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class DoubleNotInSetPredicate : global::Microsoft.FSharp.Core.FSharpFunc<double, bool> {
            public FSharpSet<double> parsedSet;
            internal DoubleNotInSetPredicate(FSharpSet<double> parsedSet) {
                this.parsedSet = parsedSet;
            }
            public override bool Invoke(double c) {
                return !(global::Microsoft.FSharp.Collections.SetModule.Contains<double>(c, parsedSet));
            }
        }

        /// <summary>
        /// Produces values counting down from v − 1, with no guard against crossing any lower
        /// bound. Example: v = 5.5 and k = 2 give 2.5.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class DoubleOffsetFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, double> {
            public double v;
            internal DoubleOffsetFunc(double v) {
                this.v = v;
            }
            public override double Invoke(int k) {
                return (this.v - 1) - ((double)(k));
            }
        }

        /// <summary>
        /// Selects PLC variables declared as inputs whose role is one of four role strings, two of
        /// them written in Korean.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class PlcInputRolePredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool> {
            internal static readonly PlcInputRolePredicate Instance = new PlcInputRolePredicate();
            PlcInputRolePredicate() {
            }
            public override bool Invoke(global::Melronor.Codegen.TypedPlcIr.PlcVarSpec v) {
                // Direction must equal "input" exactly and ordinally. Any other direction,
                // including a differently cased one, returns false before the role is examined.
                if (string.Equals(v.Direction, "input")) {
                    // The role must match one of the listed strings exactly. Any other role on an
                    // input variable gives false.
                    if ((string.Equals(v.Role, "PHYSICAL_INPUT")) || ((string.Equals(v.Role, "WORK_INPUT")) || (string.Equals(v.Role, "변수 입력")))) {
                        return true;
                    }
                    else {
                        return string.Equals(v.Role, "관측 입력");
                    }
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Expands a channel name into the spellings to try. A name starting with "%" yields itself
        /// and its upper-invariant form; any other name yields only itself.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class PercentPrefixExpander : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpList<string>> {
            internal static readonly PercentPrefixExpander Instance = new PercentPrefixExpander();
            PercentPrefixExpander() {
            }
            public override FSharpList<string> Invoke(string ch) {
                if (ch.StartsWith("%", global::System.StringComparison.Ordinal)) {
                    // Example: "%ix1" gives ["%ix1"; "%IX1"]. An already upper-case "%IX1" gives
                    // the same string twice.
                    return FSharpList<string>.Cons(ch, FSharpList<string>.Cons(ch.ToUpperInvariant(), FSharpList<string>.Empty));
                }
                else {
                    return FSharpList<string>.Cons(ch, FSharpList<string>.Empty);
                }
            }
        }

        /// <summary>
        /// Projects an input spec to its optional channel, unchanged, for use with mapping or
        /// choosing functions.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class ChannelOptSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AstInputSpec, FSharpOption<string>> {
            internal static readonly ChannelOptSelector Instance = new ChannelOptSelector();
            ChannelOptSelector() {
            }
            public override FSharpOption<string> Invoke(global::Melronor.Core.AstInputSpec i) {
                return i.ChannelOpt;
            }
        }

        /// <summary>
        /// Keeps work ids that have a symbol in the canonical program but no command start entry
        /// and are not origin works.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class CanonicalWorkFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            public global::Melronor.Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            public FSharpSet<string> originSet;
            internal CanonicalWorkFilter(global::Melronor.Codegen.PlcProgram.CanonicalStVerificationProgram canonProg, FSharpSet<string> originSet) {
                this.canonProg = canonProg;
                this.originSet = originSet;
            }
            public override bool Invoke(string wid) {
                // Example: an id in WorkSymbols and not in originSet passes only if
                // CmdStartByWorkId lacks it. An id absent from WorkSymbols is always rejected.
                if (!(canonProg.CmdStartByWorkId.ContainsKey(wid))) {
                    if (!(originSet.Contains(wid))) {
                        return canonProg.WorkSymbols.ContainsKey(wid);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Extracts the set from an (int, set) tuple and discards the key, for example to merge the
        /// sets afterwards.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class TupleSecondSelector3 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, FSharpSet<string>>, FSharpSet<string>> {
            internal static readonly TupleSecondSelector3 Instance = new TupleSecondSelector3();
            TupleSecondSelector3() {
            }
            public override FSharpSet<string> Invoke(global::System.Tuple<int, FSharpSet<string>> tupledArg) {
                int __ = tupledArg.Item1;
                FSharpSet<string> s = tupledArg.Item2;
                return s;
            }
        }

        /// <summary>
        /// Forwarding stage paired with IntStringPartialApplier. It passes the integer to the
        /// function returned by Outer.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class IntStringInvoker : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            internal IntStringInvoker(FSharpFunc<int, string> clo2) {
                this.Inner = clo2;
            }
            public override string Invoke(int arg20) {
                return this.Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried wrapper taking a string and then an int. The string is applied once, and the
        /// resulting function is wrapped in IntStringInvoker.
        /// </summary>
        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed class IntStringPartialApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, string>> {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;
            internal IntStringPartialApplier(FSharpFunc<string, FSharpFunc<int, string>> clo1) {
                this.Outer = clo1;
            }
            public override FSharpFunc<int, string> Invoke(string arg10) {
                FSharpFunc<int, string> clo2 = this.Outer.Invoke(arg10);
                return new global::Melronor.Runtime.RuntimeEngine.IntStringInvoker(clo2);
            }
        }

        [global::System.Serializable]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal sealed partial class CanonicalTwoArgClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, global::System.Tuple<string, string>> {
            public global::Melronor.Codegen.PlcProgram.CanonicalStVerificationProgram canonProg;
            internal CanonicalTwoArgClosure(global::Melronor.Codegen.PlcProgram.CanonicalStVerificationProgram canonProg) {
                this.canonProg = canonProg;
            }
            /// <summary>
            /// A work id at its list index paired with its ST id in the canonical program (the
            /// sanitized id when the program names none).
            /// </summary>
            public override global::System.Tuple<string, string> Invoke(int index, string wid) {
                // TryFind returns null when WorkSids has no ST id for this work.
                global::Microsoft.FSharp.Core.FSharpOption<string> sid = global::Microsoft.FSharp.Collections.MapModule.TryFind(wid, this.canonProg.WorkSids);
                // Without a recorded ST id, the id is derived from the work id by
                // CodegenEngine.safeStId. The pair keeps the original work id first.
                return global::System.Tuple.Create(wid, sid != null ? sid.Value : global::Melronor.Codegen.CodegenEngine.safeStId(wid));
            }
        }
    }
}
#pragma warning restore 1182
