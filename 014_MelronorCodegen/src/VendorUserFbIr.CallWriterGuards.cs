/*
 * Wraps the steps for building boolean trees of channel writers as F# function objects, so F# list
 * and option functions can call them from C#. CallWriterGuardBuilder and OptionalWriterTreeFunc
 * capture a shared set of symbol tables, statement lists and FSharpRef counters, and both pass
 * them on to BuildChannelWriterTree. Because they hold the same collection and ref-cell instances
 * as their creator, any change one invocation makes is visible to the next. The stateless OR and
 * AND combiners are folders over trees. The atom functions map a work to VBAtom(true, symbol). The
 * predicates together pick out works that are not origin works and have no qualifying outgoing
 * edge group.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr {
    /// <summary>
    /// Builds the bool tree for one channel writer tuple via BuildChannelWriterTree.
    /// </summary>
    internal sealed partial class CallWriterGuardBuilder : FSharpFunc<Tuple<IoChannelWriterSpecV2, bool>, VendorBoolTree> {
        public VendorSymbolPolicy policy;
        public bool isXgiReadable;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;
        /// <summary>
        /// These ref cells act as shared counters. The closure holds the cell itself, not its
        /// current value, so an increment made during one Invoke is seen by later calls and by any
        /// other holder of the same cell.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public string hmiPbEstop;
        public Dictionary<string, string> wGoing;
        public Dictionary<string, string> wStarted;
        public Dictionary<string, string> wOutIntent;
        public Dictionary<Tuple<string, int>, string> callStemBySite;
        public FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callsByTargetAll;
        public FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callRecordById;
        public Dictionary<string, string> wLatchHold;
        public Dictionary<string, string> callOwnerHoldSyms;
        /// <summary>
        /// Stores each argument as given. Collections and ref cells are kept by reference, so the
        /// builder reads and writes the very instances its creator passed in.
        /// </summary>
        internal CallWriterGuardBuilder(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string hmiPbEstop, Dictionary<string, string> wGoing, Dictionary<string, string> wStarted, Dictionary<string, string> wOutIntent, Dictionary<Tuple<string, int>, string> callStemBySite, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callsByTargetAll, FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callRecordById, Dictionary<string, string> wLatchHold, Dictionary<string, string> callOwnerHoldSyms) {
            this.policy = policy;
            this.isXgiReadable = isXgiReadable;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.hmiPbEstop = hmiPbEstop;
            this.wGoing = wGoing;
            this.wStarted = wStarted;
            this.wOutIntent = wOutIntent;
            this.callStemBySite = callStemBySite;
            this.callsByTargetAll = callsByTargetAll;
            this.callRecordById = callRecordById;
            this.wLatchHold = wLatchHold;
            this.callOwnerHoldSyms = callOwnerHoldSyms;
        }

        /// <summary>
        /// Passes the (writer, bool) tuple through unchanged. The argument order differs from the
        /// field order: hmiPbEstop comes before the work dictionaries, and the three counters come
        /// last, after callOwnerHoldSyms.
        /// </summary>
        public override VendorBoolTree Invoke(Tuple<IoChannelWriterSpecV2, bool> tupledArg) {
            return BuildChannelWriterTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, hmiPbEstop, wGoing, wStarted, wOutIntent, callStemBySite, callsByTargetAll, callRecordById, wLatchHold, callOwnerHoldSyms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, tupledArg);
        }
    }

    /// <summary>
    /// Two-argument closure that ORs trees, for use as a fold or reduce folder. It has no state, so
    /// the single Instance can be reused.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal TreeOrCombiner() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly TreeOrCombiner Instance = new TreeOrCombiner();
    }

    /// <summary>
    /// Behaves exactly like TreeOrCombiner, OrTrees(a, b), as a separate stateless type with its
    /// own Instance.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrSecondCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal TreeOrSecondCombiner() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly TreeOrSecondCombiner Instance = new TreeOrSecondCombiner();
    }

    /// <summary>
    /// Decodes one channel writer by its pre-compiled value expression:
    ///   "FALSE" -> None
    ///   "TRUE"  -> Some (writer tree)
    ///   other   -> Some (vbAnd (writer tree) (VBAtom (true, value)))
    /// </summary>
    [Serializable]
    internal sealed class OptionalWriterTreeFunc : FSharpFunc<Tuple<IoChannelWriterSpecV2, bool>, FSharpOption<VendorBoolTree>> {
        public VendorSymbolPolicy policy;
        public bool isXgiReadable;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public string hmiPbEstop;
        public Dictionary<string, string> wGoing;
        public Dictionary<string, string> wStarted;
        public Dictionary<string, string> wOutIntent;
        public Dictionary<Tuple<string, int>, string> callStemBySite;
        public FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callsByTargetAll;
        public FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callRecordById;
        public Dictionary<string, string> wLatchHold;
        /// <summary>
        /// Key is (channel key, writer work id, call id or "" when absent, value expression text).
        /// Only Item1, the compiled expression text, is read here; the string list in Item2 is
        /// ignored.
        /// </summary>
        public Dictionary<Tuple<string, string, string, string>, Tuple<string, FSharpList<string>>> compiledWriterVals;
        public Dictionary<string, string> callOwnerHoldSyms;
        /// <summary>
        /// Fixed channel key for this closure. It fills the first part of every compiledWriterVals
        /// lookup.
        /// </summary>
        public string chKey;

        internal OptionalWriterTreeFunc(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string hmiPbEstop, Dictionary<string, string> wGoing, Dictionary<string, string> wStarted, Dictionary<string, string> wOutIntent, Dictionary<Tuple<string, int>, string> callStemBySite, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callsByTargetAll, FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callRecordById, Dictionary<string, string> wLatchHold, Dictionary<Tuple<string, string, string, string>, Tuple<string, FSharpList<string>>> compiledWriterVals, Dictionary<string, string> callOwnerHoldSyms, string chKey) {
            this.policy = policy;
            this.isXgiReadable = isXgiReadable;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.hmiPbEstop = hmiPbEstop;
            this.wGoing = wGoing;
            this.wStarted = wStarted;
            this.wOutIntent = wOutIntent;
            this.callStemBySite = callStemBySite;
            this.callsByTargetAll = callsByTargetAll;
            this.callRecordById = callRecordById;
            this.wLatchHold = wLatchHold;
            this.compiledWriterVals = compiledWriterVals;
            this.callOwnerHoldSyms = callOwnerHoldSyms;
            this.chKey = chKey;
        }

        public override FSharpOption<VendorBoolTree> Invoke(Tuple<IoChannelWriterSpecV2, bool> tupledArg) {
            IoChannelWriterSpecV2 wv = tupledArg.Item1;
            bool ivInv = tupledArg.Item2;
            // Look up compiled expression text for this writer slot.
            string ce = compiledWriterVals[new Tuple<string, string, string, string>(chKey, wv.WriterWorkId, Operators.DefaultArg(wv.CallIdOpt, ""), wv.ValueExprText)].Item1;
            // The writer tree is built before the compiled text is checked. Even the "FALSE" case
            // runs BuildChannelWriterTree and any changes it makes to the shared names, statements
            // and counters.
            VendorBoolTree th = BuildChannelWriterTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, hmiPbEstop, wGoing, wStarted, wOutIntent, callStemBySite, callsByTargetAll, callRecordById, wLatchHold, callOwnerHoldSyms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, new Tuple<IoChannelWriterSpecV2, bool>(wv, ivInv));
            // Exact, case-sensitive match, so "false" falls through to the AND branch. null is the
            // F# encoding of None. Example: ce = "X1" yields Some(vbAnd(th, VBAtom(true, "X1"))).
            if (ce is "FALSE")
                return null;
            else if (ce is "TRUE")
                return FSharpOption<VendorBoolTree>.Some(th);
            else
                return FSharpOption<VendorBoolTree>.Some(vbAnd(th, VendorBoolTree.NewVBAtom(true, ce)));
        }
    }

    /// Function packaging per-workItem fault-term refs: VBAtom (true, wFaultHs03[w.Id]).
    [Serializable]
    internal sealed class FaultHs03AtomFunc : FSharpFunc<IrWork, VendorBoolTree> {
        /// <summary>
        /// Maps a work id to the name of its fault term symbol.
        /// </summary>
        public Dictionary<string, string> wFaultHs03;
        internal FaultHs03AtomFunc(Dictionary<string, string> wFaultHs03) {
            this.wFaultHs03 = wFaultHs03;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the work's Id has no entry, so every work passed in
        /// must already be registered.
        /// </summary>
        public override VendorBoolTree Invoke(IrWork w) {
            return VendorBoolTree.NewVBAtom(true, wFaultHs03[w.Id]);
        }
    }

    /// <summary>
    /// Same OR folder as TreeOrCombiner, as another stateless singleton type.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrThirdCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal TreeOrThirdCombiner() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly TreeOrThirdCombiner Instance = new TreeOrThirdCombiner();
    }

    /// <summary>
    /// Same OR folder again, OrTrees(a, b), with its own Instance.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrFourthCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal TreeOrFourthCombiner() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly TreeOrFourthCombiner Instance = new TreeOrFourthCombiner();
    }

    /// Function packaging per-workItem going term refs: VBAtom (true, wGoing[w.Id]).
    [Serializable]
    internal sealed class GoingAtomFunc : FSharpFunc<IrWork, VendorBoolTree> {
        /// <summary>
        /// Maps a work id to its going-state symbol. This is the same kind of table that
        /// CallWriterGuardBuilder captures as wGoing.
        /// </summary>
        public Dictionary<string, string> wGoing;
        internal GoingAtomFunc(Dictionary<string, string> wGoing) {
            this.wGoing = wGoing;
        }

        public override VendorBoolTree Invoke(IrWork w) {
            // Throws KeyNotFoundException for a work without a going symbol. Otherwise it yields a
            // true-polarity atom naming that symbol.
            return VendorBoolTree.NewVBAtom(true, wGoing[w.Id]);
        }
    }

    /// <summary>
    /// Stateless OR folder used for combining exit trees, identical in behaviour to the other OR
    /// combiners.
    /// </summary>
    [Serializable]
    internal sealed class ExitTreeOrFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        internal ExitTreeOrFolder() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return OrTrees(a, b);
        }
        internal static readonly ExitTreeOrFolder Instance = new ExitTreeOrFolder();
    }

    /// Predicate: w => not w.IsOriginWork
    [Serializable]
    internal sealed class NotOriginWorkPredicate : FSharpFunc<IrWork, bool> {
        /// <summary>
        /// Keeps only works whose IsOriginWork flag is false.
        /// </summary>
        internal NotOriginWorkPredicate() {}
        public override bool Invoke(IrWork w) {
            return !w.IsOriginWork;
        }
        internal static readonly NotOriginWorkPredicate Instance = new NotOriginWorkPredicate();
    }

    /// Predicate: s => String.Equals(s.Ref, w.Id)
    [Serializable]
    internal sealed class EndpointRefMatchPredicate : FSharpFunc<EndpointItem, bool> {
        /// <summary>
        /// The work whose Id endpoint refs are compared against. It is captured once per
        /// EdgeGroupSourcePredicate.
        /// </summary>
        public IrWork Work;
        internal EndpointRefMatchPredicate(IrWork w) {
            this.Work = w;
        }

        public override bool Invoke(EndpointItem s) {
            // string.Equals(string, string) compares ordinally and case-sensitively. Two null
            // values count as equal.
            return string.Equals(s.Ref, Work.Id);
        }
    }

    /// Predicate: t => t.Role <> EndpointRole.ExitRole
    [Serializable]
    internal sealed class NotExitRolePredicate : FSharpFunc<EndpointItem, bool> {
        internal NotExitRolePredicate() {}
        public override bool Invoke(EndpointItem t) {
            // Uses F# generic equality on the role value. Any role other than ExitRole, including
            // roles added later, passes.
            return !t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
        }
        internal static readonly NotExitRolePredicate Instance = new NotExitRolePredicate();
    }

    /// Predicate: ed => not ed.IsExplicitReset
    ///              && List.exists (fun s -> String.Equals(s.Ref, w.Id)) ed.Sources
    ///              && List.exists (fun t -> t.Role <> EndpointRole.ExitRole) ed.Targets
    [Serializable]
    internal sealed class EdgeGroupSourcePredicate : FSharpFunc<IrEdgeGroup, bool> {
        public IrWork Work;
        internal EdgeGroupSourcePredicate(IrWork w) {
            this.Work = w;
        }

        public override bool Invoke(IrEdgeGroup ed) {
            // Checks short-circuit in order: explicit-reset groups are rejected first, then groups
            // where the work is not a source. Only then are targets scanned. Example: sources [w],
            // targets [ExitRole] → false; sources [w], targets [ExitRole, another role] → true.
            if (!ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new EndpointRefMatchPredicate(Work), ed.Sources)) {
                return ListModule.Exists<EndpointItem>(NotExitRolePredicate.Instance, ed.Targets);
            }
            // Reached for explicit-reset groups and for groups that do not list the work among
            // their sources.
            return false;
        }
    }

    /// Predicate: w => not (List.exists (predOnEdge w) ir.Edges)
    [Serializable]
    internal sealed class WorkWithoutEdgesPredicate : FSharpFunc<IrWork, bool> {
        /// <summary>
        /// Project IR whose Edges list is scanned for every work tested.
        /// </summary>
        public ControlProjectIr ir;
        internal WorkWithoutEdgesPredicate(ControlProjectIr ir) {
            this.ir = ir;
        }

        public override bool Invoke(IrWork w) {
            // One EdgeGroupSourcePredicate is created per work, and ir.Edges is scanned in full
            // until a match is found. With an empty Edges list every work passes, and each test
            // costs time proportional to the number of edge groups.
            return !ListModule.Exists<IrEdgeGroup>(new EdgeGroupSourcePredicate(w), ir.Edges);
        }
    }

    /// Function packaging (a -> b -> vbAnd a b) for fold accumulator usage: \a3 b3 -> vbAnd a3 b3
    [Serializable]
    internal sealed class TreeAndCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
        /// <summary>
        /// Stateless AND folder. Folding a list of trees with it yields their conjunction through
        /// vbAnd, the same helper OptionalWriterTreeFunc uses to attach a compiled value atom.
        /// </summary>
        internal TreeAndCombiner2() {}
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
            return vbAnd(a, b);
        }
        internal static readonly TreeAndCombiner2 Instance = new TreeAndCombiner2();
    }
}
