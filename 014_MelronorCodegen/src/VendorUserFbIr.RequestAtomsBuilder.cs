/*
 * Holds the function objects that VendorUserFbIr hands to F# list, map and set operations while
 * turning works, call specs and I/O channels into VendorBoolTree expressions. Call-site tuples of
 * eight items, with an IrWork in Item1 and an IrCallSpec in Item2, pass through three of them: a
 * sort-key selector, a filter on CallId, and a builder that turns Item6 and Item7 into atoms. The
 * per-peer evaluators read string dictionaries keyed by work id (wGoingSnap, wFinishSnap,
 * wTailSnap, wHasTok, wJogReq). They fold the atoms they find with OrTrees, starting from VBFalse.
 * Stateless combiners are reached through static Singleton instances, while stateful ones keep
 * their captured dictionaries and work in public fields set once by the constructor. A few small
 * adapters only forward curried int and string calls to an inner function.
 */
#nullable enable
#pragma warning disable 8632

namespace Melronor.Codegen {
    public static partial class VendorUserFbIr {
        internal sealed partial class CallSiteOrderKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::System.Tuple<int, int>> {
            /// <summary>
            /// Produces an (order, CallIndex) key for one call site. Tuples compare item by item,
            /// so sites order by the first value and, within equal values, by CallIndex. In V2
            /// fractal kernel mode the first value comes from v2ScheduledSiteOrder keyed by the
            /// pair (work.Id, CallIndex). Otherwise it comes from orderIndex keyed by work.Id
            /// alone, so every call of one work shares it. Example: orderIndex maps "W1" to 3 and
            /// the call has CallIndex 2, giving (3, 2).
            /// </summary>
            public override global::System.Tuple<int, int> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg) {
                global::Melronor.Ir.IrWork work = tupledArg.Item1;
                global::Melronor.Ir.IrCallSpec callSpec = tupledArg.Item2;
                int scheduledOrder;
                if (this.isV2FractalCallKernel) {
                    // The key pairs the work id with CallIndex, so two calls of the same work can
                    // hold different scheduled positions.
                    if (this.v2ScheduledSiteOrder.TryGetValue(new global::System.Tuple<string, int>(work.Id, callSpec.CallIndex), out scheduledOrder)) {
                        return new global::System.Tuple<int, int>(scheduledOrder, callSpec.CallIndex);
                    }
                    // A site with no scheduled entry gets int.MaxValue, so it sorts no earlier
                    // than any scheduled site. Such sites still carry their CallIndex, so among
                    // themselves they stay in call-index order.
                    return new global::System.Tuple<int, int>(int.MaxValue, callSpec.CallIndex);
                }
                // MapModule.TryFind returns None, which is null at run time, when work.Id is
                // absent; the null test below relies on that.
                global::Microsoft.FSharp.Core.FSharpOption<int> found = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, int>(work.Id, this.orderIndex);
                int order;
                if (found != null) {
                    order = found.Value;
                } else {
                    // A work missing from orderIndex gets 0 and ties with any work mapped to 0,
                    // leaving only CallIndex to separate their sites.
                    order = 0;
                }
                return new global::System.Tuple<int, int>(order, callSpec.CallIndex);
            }
        }
        /// <summary>
        /// Two-argument combiner that passes both trees to OrTrees in the given order. The shared
        /// Singleton serves every use, so no instance is allocated per call.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeOrPair2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrPair2() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrPair2 Singleton = new VendorUserFbIr.BoolTreeOrPair2();
        }
        /// <summary>
        /// Turns a call-site tuple into a two-element list of atoms, each with a true flag: first
        /// from Item6, then from Item7. Every other item of the tuple is ignored. Example: Item6
        /// "a1" and Item7 "b1" give [VBAtom(true, "a1"); VBAtom(true, "b1")].
        /// </summary>
        [global::System.Serializable]
        internal sealed class RequestAtomsBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RequestAtomsBuilder() {
            }
            public override global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg) {
                string firstSymbol = tupledArg.Item6;
                string secondSymbol = tupledArg.Item7;
                return global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, firstSymbol), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, secondSymbol), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty));
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.RequestAtomsBuilder Singleton = new VendorUserFbIr.RequestAtomsBuilder();
        }
        /// <summary>
        /// Filter over call-site tuples that is true when the site's CallId differs from the CallId
        /// of the captured TargetCallSpec. A filter using it drops every site that shares the
        /// target's CallId, including the target itself.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CallIdNotEqualPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, bool> {
            public global::Melronor.Ir.IrCallSpec TargetCallSpec;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CallIdNotEqualPredicate(global::Melronor.Ir.IrCallSpec targetCallSpec) {
                this.TargetCallSpec = targetCallSpec;
            }
            public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg) {
                global::Melronor.Ir.IrCallSpec callSpec = tupledArg.Item2;
                // string.Equals compares ordinally and treats two null ids as equal, so a null
                // CallId on both sides yields false.
                return !string.Equals(callSpec.CallId, this.TargetCallSpec.CallId);
            }
        }
        /// <summary>
        /// Another OrTrees combiner with the same behaviour as BoolTreeOrPair2; it has its own
        /// Singleton.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeOrMerger : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrMerger() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrMerger Singleton = new VendorUserFbIr.BoolTreeOrMerger();
        }
        /// <summary>
        /// Unlike the Or combiners, this one joins the two trees with vbAnd, keeping the left tree
        /// first.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeAndOp3 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeAndOp3() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.vbAnd(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeAndOp3 Singleton = new VendorUserFbIr.BoolTreeAndOp3();
        }
        /// <summary>
        /// Adds a gate to a tree. Each call returns vbAnd of the incoming tree and the atom that
        /// wGoingSnap names for the captured Work.
        /// </summary>
        [global::System.Serializable]
        internal sealed class GoingSnapAndGate : global::Microsoft.FSharp.Core.FSharpFunc<VendorBoolTree, VendorBoolTree> {
            public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
            public global::Melronor.Ir.IrWork Work;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal GoingSnapAndGate(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::Melronor.Ir.IrWork work) {
                this.wGoingSnap = wGoingSnap;
                this.Work = work;
            }
            public override VendorBoolTree Invoke(VendorBoolTree lh) {
                // The name is looked up on every call, not at construction, so later changes to
                // wGoingSnap are seen. A Work.Id missing from the dictionary throws
                // KeyNotFoundException.
                return VendorUserFbIr.vbAnd(lh, VendorBoolTree.NewVBAtom(true, this.wGoingSnap[this.Work.Id]));
            }
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrJoin2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrJoin2() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrJoin2 Singleton = new VendorUserFbIr.BoolTreeOrJoin2();
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrMerge2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrMerge2() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrMerge2 Singleton = new VendorUserFbIr.BoolTreeOrMerge2();
        }
        /// <summary>
        /// Projects one channel writer to its WriterWorkId; the ids selector below uses it through
        /// the Singleton.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ChannelWriterIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IoChannelWriterSpecV2, string> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ChannelWriterIdSelector() {
            }
            public override string Invoke(global::Melronor.Ir.IoChannelWriterSpecV2 wr) {
                return wr.WriterWorkId;
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.ChannelWriterIdSelector Singleton = new VendorUserFbIr.ChannelWriterIdSelector();
        }
        /// <summary>
        /// Lists the writer work ids of a channel in Writers order. Duplicates are kept: writers on
        /// works "A", "B", "A" give ["A"; "B"; "A"].
        /// </summary>
        [global::System.Serializable]
        internal sealed class ChannelWriterIdsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IoChannelBindingV2, global::Microsoft.FSharp.Collections.FSharpList<string>> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ChannelWriterIdsSelector() {
            }
            public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(global::Melronor.Ir.IoChannelBindingV2 ch) {
                return global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Ir.IoChannelWriterSpecV2, string>(VendorUserFbIr.ChannelWriterIdSelector.Singleton, ch.Writers);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.ChannelWriterIdsSelector Singleton = new VendorUserFbIr.ChannelWriterIdsSelector();
        }
        /// <summary>
        /// True only for channels whose Direction equals IoDirOutput under F# generic equality, so
        /// every other direction is rejected.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IsOutputChannelPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IoChannelBindingV2, bool> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IsOutputChannelPredicate() {
            }
            public override bool Invoke(global::Melronor.Ir.IoChannelBindingV2 ch) {
                global::Melronor.Ir.IoDirectionV2 direction = ch.Direction;
                global::Melronor.Ir.IoDirectionV2 output = global::Melronor.Ir.IoDirectionV2.IoDirOutput;
                return direction.Equals(output, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.IsOutputChannelPredicate Singleton = new VendorUserFbIr.IsOutputChannelPredicate();
        }
        /// <summary>
        /// Swaps a dictionary entry into a (Value, Key) tuple. Example: the entry "w1" -&gt; "sig"
        /// becomes ("sig", "w1").
        /// </summary>
        [global::System.Serializable]
        internal sealed class SwapKeyValueSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, string>, global::System.Tuple<string, string>> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SwapKeyValueSelector() {
            }
            public override global::System.Tuple<string, string> Invoke(global::System.Collections.Generic.KeyValuePair<string, string> kv) {
                return new global::System.Tuple<string, string>(kv.Value, kv.Key);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.SwapKeyValueSelector Singleton = new VendorUserFbIr.SwapKeyValueSelector();
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrUnion : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrUnion() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrUnion Singleton = new VendorUserFbIr.BoolTreeOrUnion();
        }
        /// <summary>
        /// OrTrees combiner serving as the folder in PeerOutcomeEvaluator; the initial state there
        /// is VBFalse.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeOrFold : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrFold() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrFold Singleton = new VendorUserFbIr.BoolTreeOrFold();
        }
        /// <summary>
        /// Builds the condition tree for one candidate peer pid, as seen from the captured work w.
        /// The result joins the peer's going atom with its tail, finish and jog terms. A term whose
        /// name is missing becomes VBFalse.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PeerOutcomeEvaluator : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>> {
            public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wTailSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wHasTok;
            public global::System.Collections.Generic.Dictionary<string, string> wJogReq;
            public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById;
            public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpSet<string>> explicitPeersByWork;
            public global::Melronor.Ir.IrWork w;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PeerOutcomeEvaluator(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, string> wTailSnap, global::System.Collections.Generic.Dictionary<string, string> wHasTok, global::System.Collections.Generic.Dictionary<string, string> wJogReq, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> workById, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpSet<string>> explicitPeersByWork, global::Melronor.Ir.IrWork w) {
                this.wGoingSnap = wGoingSnap;
                this.wFinishSnap = wFinishSnap;
                this.wTailSnap = wTailSnap;
                this.wHasTok = wHasTok;
                this.wJogReq = wJogReq;
                this.workById = workById;
                this.explicitPeersByWork = explicitPeersByWork;
                this.w = w;
            }
            /// <summary>
            /// Returns None, which is null, when pid lacks either a wGoingSnap name or a workById
            /// entry. Both are indexed with pid below and would otherwise throw.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>? Invoke(string pid) {
                if (this.wGoingSnap.ContainsKey(pid) && this.workById.ContainsKey(pid)) {
                } else {
                    return null;
                }
                VendorBoolTree finishTerm;
                // The finish term applies only to peers in w's explicit peer set that are not
                // origin works. explicitPeersByWork must hold w.Id, or the indexer throws. The
                // IsOriginWork check runs only for pids inside the set.
                if (global::Microsoft.FSharp.Collections.SetModule.Contains<string>(pid, this.explicitPeersByWork[this.w.Id]) && !this.workById[pid].IsOriginWork) {
                    // The finish term needs both atoms: vbAnd of the wFinishSnap name and the
                    // wHasTok name. Both dictionaries must contain pid on this path, or the
                    // indexer throws.
                    finishTerm = VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, this.wFinishSnap[pid]), VendorBoolTree.NewVBAtom(true, this.wHasTok[pid]));
                } else {
                    finishTerm = VendorBoolTree.VBFalse;
                }
                VendorBoolTree finished = finishTerm;
                VendorBoolTree tail;
                string? snapName = null;
                VendorBoolTree tailTerm;
                // TryGetValue lets a peer without a tail name go on with VBFalse instead of
                // throwing.
                if (this.wTailSnap.TryGetValue(pid, out snapName)) {
                    tailTerm = VendorBoolTree.NewVBAtom(true, snapName);
                } else {
                    tailTerm = VendorBoolTree.VBFalse;
                }
                tail = tailTerm;
                // snapName is reset before its second use as an out target; TryGetValue overwrites
                // it either way.
                snapName = null;
                VendorBoolTree jogTerm;
                // Same pattern for the jog name: if pid has no entry in wJogReq, the term is
                // VBFalse.
                if (this.wJogReq.TryGetValue(pid, out snapName)) {
                    jogTerm = VendorBoolTree.NewVBAtom(true, snapName);
                } else {
                    jogTerm = VendorBoolTree.VBFalse;
                }
                VendorBoolTree jog = jogTerm;
                // Folds [going; tail; finished; jog] left to right with OrTrees from VBFalse, that
                // is OrTrees(OrTrees(OrTrees(OrTrees(VBFalse, going), tail), finished), jog), then
                // wraps the result in Some. Example: a pid with only the going name "g1" folds
                // [VBAtom(true, "g1"); VBFalse; VBFalse; VBFalse].
                return global::Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(global::Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeOrFold.Singleton, VendorBoolTree.VBFalse, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, this.wGoingSnap[pid]), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(tail, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(finished, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(jog, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty))))));
            }
        }
        /// <summary>
        /// Chooses the peer ids to include for work w. Each p passes only when it is not w itself,
        /// when ListContainsString reports it absent from w's list in mutexPeersByWork, and when
        /// wGoingSnap holds a name for it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MutexPeerPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
            public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> mutexPeersByWork;
            public global::Melronor.Ir.IrWork w;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MutexPeerPredicate(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> mutexPeersByWork, global::Melronor.Ir.IrWork w) {
                this.wGoingSnap = wGoingSnap;
                this.mutexPeersByWork = mutexPeersByWork;
                this.w = w;
            }
            public override bool Invoke(string p) {
                if (!string.Equals(p, this.w.Id)) {
                    // Read only after p is known to differ from w.Id. mutexPeersByWork must
                    // contain w.Id, or the indexer throws KeyNotFoundException.
                    global::Microsoft.FSharp.Collections.FSharpList<string> peers = this.mutexPeersByWork[this.w.Id];
                    if (!VendorUserFbIr.ListContainsString<string>(p, p, peers)) {
                        // A peer that survives both checks is still rejected unless it has a going
                        // name.
                        return this.wGoingSnap.ContainsKey(p);
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Maps a work id to its mutex peer list as stored. An id missing from mutexPeersByWork
        /// throws KeyNotFoundException rather than returning an empty list.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MutexPeersLookup : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Collections.FSharpList<string>> {
            public global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> mutexPeersByWork;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MutexPeersLookup(global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> mutexPeersByWork) {
                this.mutexPeersByWork = mutexPeersByWork;
            }
            public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(string gid) {
                return this.mutexPeersByWork[gid];
            }
        }
        /// <summary>
        /// Predicate that is true when y differs from the captured x by ordinal comparison. A null
        /// x matches a null y, so that case returns false.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OtherThanPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public string x;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal OtherThanPredicate(string x) {
                this.x = x;
            }
            public override bool Invoke(string y) {
                return !string.Equals(this.x, y);
            }
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrAccumulate : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrAccumulate() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrAccumulate Singleton = new VendorUserFbIr.BoolTreeOrAccumulate();
        }
        /// <summary>
        /// OrTrees combiner serving as the folder in TailAndJogTreeBuilder, starting from VBFalse.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeOrCollect : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrCollect() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrCollect Singleton = new VendorUserFbIr.BoolTreeOrCollect();
        }
        /// <summary>
        /// Builds a peer's tree from three terms: its going atom, its tail term and its jog term.
        /// There is no finish term and no guard, so wGoingSnap must contain every pid passed in. A
        /// missing tail or jog name falls back to VBFalse.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TailAndJogTreeBuilder : global::Microsoft.FSharp.Core.FSharpFunc<string, VendorBoolTree> {
            public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wTailSnap;
            public global::System.Collections.Generic.Dictionary<string, string> wJogReq;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TailAndJogTreeBuilder(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wTailSnap, global::System.Collections.Generic.Dictionary<string, string> wJogReq) {
                this.wGoingSnap = wGoingSnap;
                this.wTailSnap = wTailSnap;
                this.wJogReq = wJogReq;
            }
            public override VendorBoolTree Invoke(string pid) {
                VendorBoolTree tail;
                string? snapName = null;
                VendorBoolTree tailTerm;
                if (this.wTailSnap.TryGetValue(pid, out snapName)) {
                    tailTerm = VendorBoolTree.NewVBAtom(true, snapName);
                } else {
                    tailTerm = VendorBoolTree.VBFalse;
                }
                tail = tailTerm;
                snapName = null;
                VendorBoolTree jogTerm;
                if (this.wJogReq.TryGetValue(pid, out snapName)) {
                    jogTerm = VendorBoolTree.NewVBAtom(true, snapName);
                } else {
                    jogTerm = VendorBoolTree.VBFalse;
                }
                VendorBoolTree jog = jogTerm;
                // Folds [going; tail; jog] with OrTrees from VBFalse. Example: a pid with going
                // "g2" and jog "j2" but no tail gives OrTrees(OrTrees(OrTrees(VBFalse,
                // VBAtom(true, "g2")), VBFalse), VBAtom(true, "j2")).
                return global::Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeOrCollect.Singleton, VendorBoolTree.VBFalse, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, this.wGoingSnap[pid]), global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(tail, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(jog, global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty))));
            }
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrReduce2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrReduce2() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrReduce2 Singleton = new VendorUserFbIr.BoolTreeOrReduce2();
        }
        [global::System.Serializable]
        internal sealed class BoolTreeOrChain : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrChain() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrChain Singleton = new VendorUserFbIr.BoolTreeOrChain();
        }
        /// <summary>
        /// Wraps a string-to-string function and forwards each call to Inner unchanged. The result
        /// is whatever Inner returns.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringPipeline : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPipeline(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            public override string Invoke(string arg20) {
                return this.Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// Curried adapter: given an int, it calls Curried for the second-stage function and
        /// returns it wrapped in a StringPipeline. Applying it to n and then to s gives the same
        /// string as Curried applied to n and then to s.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntPipeline : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Curried;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntPipeline(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> curried) {
                this.Curried = curried;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo3 = this.Curried.Invoke(arg10);
                return new VendorUserFbIr.StringPipeline(clo3);
            }
        }
        /// <summary>
        /// Forwarding wrapper with the same behaviour as StringPipeline; IntStringCurry returns it.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            public override string Invoke(string arg20) {
                return this.Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// Same two-stage forwarding as IntPipeline, but the second stage is wrapped in a
        /// StringAdapter.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringCurry : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Curried;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringCurry(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> curried) {
                this.Curried = curried;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo3 = this.Curried.Invoke(arg10);
                return new VendorUserFbIr.StringAdapter(clo3);
            }
        }

        /// <summary>
        /// Behaves like OtherThanPredicate: true when y differs from x under ordinal comparison,
        /// and false when both are null.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DifferentFromPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
            
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public string x;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DifferentFromPredicate(string x) {
                this.x = x;
            }

            public override bool Invoke(string y)
            {
                return !string.Equals(this.x, y);
            }
        }

        /// <summary>
        /// One more OrTrees combiner with its own shared Singleton.
        /// </summary>
        [global::System.Serializable]
        internal sealed class BoolTreeOrBranch : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal BoolTreeOrBranch() {
            }
            public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
                return VendorUserFbIr.OrTrees(left, right);
            }
            [global::System.Runtime.CompilerServices.CompilerGenerated]
            internal static readonly global::Melronor.Codegen.VendorUserFbIr.BoolTreeOrBranch Singleton = new VendorUserFbIr.BoolTreeOrBranch();
        }
        /// <summary>
        /// Wraps an int-to-string function and returns Inner's result for each argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntSinkAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntSinkAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(int arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }
        /// <summary>
        /// Curried adapter in the opposite argument order: a string first, then an int. The second
        /// stage from Curried is wrapped in an IntSinkAdapter, so the final string matches Curried
        /// applied to the same two arguments.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringIntCurry2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Curried;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntCurry2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> curried) {
                this.Curried = curried;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo3 = this.Curried.Invoke(arg10);
                return new VendorUserFbIr.IntSinkAdapter(clo3);
            }
        }
    }
}
