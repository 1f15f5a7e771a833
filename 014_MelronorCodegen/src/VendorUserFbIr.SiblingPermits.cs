/*
 * Builds the Boolean condition trees for sibling calls and competing target groups. They are
 * written as F# function objects, so list functions such as ForAll, Choose, Fold and Filter can
 * drive them. SiblingPermitEvaluator turns one call site into a conjunction of its prerequisite
 * atom, its execution-permit atom and a false-flagged launched atom for every other sibling;
 * SiblingCallAtomMapper supplies those sibling atoms. OtherTokenCandidateCheck pairs each
 * competing target's candidate pin with a priority comparison, threading the shared ref-cell
 * counters into CompareTargetPriority. The remaining classes are stateless OR/AND folders,
 * set-membership or accept-all filters, and pass-through wrappers for curried
 * string-to-int-to-string functions.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using CallSite = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;
using IndexedCallSite = System.Tuple<int, System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>;
using ReadyTargetGroup = System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>>>>;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class ReadyTargetGroupPredicate : FSharpFunc<ReadyTargetGroup, bool>
    {
        /// <summary>
        /// A group is accepted only when every entry of readyTargets satisfies the per-target
        /// predicate built for this group's target id. ListModule.ForAll returns true for an empty
        /// readyTargets list.
        /// </summary>
        public override bool Invoke(ReadyTargetGroup group)
        {
            string targetId = group.Item1;
            // A fresh ReadyTargetPredicate is built for each group so that it closes over that
            // group's target id.
            return ListModule.ForAll(new ReadyTargetPredicate(ir, targetId), readyTargets);
        }
    }

    /// <summary>
    /// Folding function that ORs two trees through OrTrees. The single shared Instance works
    /// because the class holds no state.
    /// </summary>
    [Serializable]
    internal sealed class ReadyOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly ReadyOrCombiner Instance = new ReadyOrCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return OrTrees(left, right);
        }
    }

    /// <summary>
    /// Used with ListModule.Choose to turn a sibling list into launched atoms for every call except
    /// the one given by scb. Returning null is F# None, which Choose drops.
    /// </summary>
    [Serializable]
    internal sealed class SiblingCallAtomMapper : FSharpFunc<IndexedCallSite, FSharpOption<VendorBoolTree>>
    {
        /// <summary>
        /// Maps a call id to its launched symbol. Every sibling's call id other than scb's must be
        /// present, or the indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, string> callLaunched;
        /// <summary>
        /// The call whose own launched atom is left out of the result.
        /// </summary>
        public IrCallSpec scb;

        internal SiblingCallAtomMapper(Dictionary<string, string> callLaunched, IrCallSpec scb)
        {
            this.callLaunched = callLaunched;
            this.scb = scb;
        }

        public override FSharpOption<VendorBoolTree> Invoke(IndexedCallSite sibling)
        {
            // Item2.Item2 reaches past the index into the call-site tuple and takes its
            // IrCallSpec.
            IrCallSpec callSpec = sibling.Item2.Item2;
            // string.Equals is ordinal and null-tolerant. Siblings are told apart from scb only by
            // call id, so two call sites sharing an id are both skipped.
            if (!string.Equals(callSpec.CallId, scb.CallId))
            {
                // Unlike the true-flagged permit atoms built in SiblingPermitEvaluator, this atom
                // carries a false flag.
                return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(false, callLaunched[callSpec.CallId]));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class PermitAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly PermitAndCombiner Instance = new PermitAndCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return vbAnd(left, right);
        }
    }

    /// <summary>
    /// Maps one sibling call site to the AND of everything its permit needs. The caller can then OR
    /// the per-sibling results, and PermitOrCombiner has the matching shape for that step.
    /// </summary>
    [Serializable]
    internal sealed class SiblingPermitEvaluator : FSharpFunc<IndexedCallSite, VendorBoolTree>
    {
        public string hmiAutoExecPermit;
        public FSharpSet<string> originReachableHelperIds;
        public Dictionary<string, string> callLaunched;
        /// <summary>
        /// Ref cells rather than plain options, so ExecPermitSymbol sees the current contents at
        /// call time and any value it stores stays visible to later calls.
        /// </summary>
        public FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt;
        public FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt;
        /// <summary>
        /// Maps the requirement symbol in Item5 of a call site to its prerequisite symbol. A
        /// missing key throws inside Invoke.
        /// </summary>
        public Dictionary<string, string> preReqSymByReqSym;
        /// <summary>
        /// The full sibling list, including the call being evaluated. SiblingCallAtomMapper filters
        /// that call back out by call id.
        /// </summary>
        public FSharpList<IndexedCallSite> sibs;

        internal SiblingPermitEvaluator(string hmiAutoExecPermit, FSharpSet<string> originReachableHelperIds, Dictionary<string, string> callLaunched, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, Dictionary<string, string> preReqSymByReqSym, FSharpList<IndexedCallSite> sibs)
        {
            this.hmiAutoExecPermit = hmiAutoExecPermit;
            this.originReachableHelperIds = originReachableHelperIds;
            this.callLaunched = callLaunched;
            this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
            this.hmiAnyExecPermitOpt = hmiAnyExecPermitOpt;
            this.preReqSymByReqSym = preReqSymByReqSym;
            this.sibs = sibs;
        }

        public override VendorBoolTree Invoke(IndexedCallSite sibling)
        {
            // Item2 strips the integer index from the indexed call site. The index plays no part
            // in the permit.
            CallSite site = sibling.Item2;
            IrWork work = site.Item1;
            IrCallSpec callSpec = site.Item2;
            // Item5 is the requirement symbol used as the key into preReqSymByReqSym.
            string reqSym = site.Item5;
            // Yields one false-flagged launched atom per other sibling, in list order. For
            // siblings A, B, C evaluated for B, this gives [launched(A), launched(C)].
            FSharpList<VendorBoolTree> otherLaunched = ListModule.Choose(new SiblingCallAtomMapper(callLaunched, callSpec), sibs);
            // The two true-flagged terms come first: the prerequisite for this call's requirement
            // symbol, then the execution-permit symbol chosen for this call's work.
            FSharpList<VendorBoolTree> permitTerms = FSharpList<VendorBoolTree>.Cons(
                VendorBoolTree.NewVBAtom(true, preReqSymByReqSym[reqSym]),
                FSharpList<VendorBoolTree>.Cons(
                    VendorBoolTree.NewVBAtom(true, ExecPermitSymbol(hmiAutoExecPermit, originReachableHelperIds, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, work)),
                    FSharpList<VendorBoolTree>.Empty));
            // Left fold from VBTrue, so for B above the result is ((((VBTrue AND pre(B)) AND
            // exec(B)) AND launched(A)) AND launched(C)). With no other siblings, only the two
            // permit terms remain under VBTrue.
            return ListModule.Fold(PermitAndCombiner.Instance, VendorBoolTree.VBTrue, ListModule.Append(permitTerms, otherLaunched));
        }
    }

    /// <summary>
    /// Stateless OR folder with the same body as the other OR combiners. It is kept as its own
    /// singleton.
    /// </summary>
    [Serializable]
    internal sealed class PermitOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly PermitOrCombiner Instance = new PermitOrCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return OrTrees(left, right);
        }
    }

    /// <summary>
    /// Stateless AND folder through vbAnd, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class GuardAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly GuardAndCombiner Instance = new GuardAndCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return vbAnd(left, right);
        }
    }

    /// <summary>
    /// Keeps ids that are absent from the ready-target set. It is the exact complement of
    /// InReadySetPredicate over the same set.
    /// </summary>
    [Serializable]
    internal sealed class NotInReadySetPredicate : FSharpFunc<string, bool>
    {
        public FSharpSet<string> readyTargetSet;

        internal NotInReadySetPredicate(FSharpSet<string> readyTargetSet)
        {
            this.readyTargetSet = readyTargetSet;
        }

        public override bool Invoke(string pid)
        {
            return !readyTargetSet.Contains(pid);
        }
    }

    /// <summary>
    /// Keeps ids that are present in the ready-target set.
    /// </summary>
    [Serializable]
    internal sealed class InReadySetPredicate : FSharpFunc<string, bool>
    {
        public FSharpSet<string> readyTargetSet;

        internal InReadySetPredicate(FSharpSet<string> readyTargetSet)
        {
            this.readyTargetSet = readyTargetSet;
        }

        public override bool Invoke(string pid)
        {
            return readyTargetSet.Contains(pid);
        }
    }

    /// <summary>
    /// Filter that keeps every string, for places where a predicate argument is required but
    /// nothing should be dropped.
    /// </summary>
    [Serializable]
    internal sealed class AcceptAllStringPredicate : FSharpFunc<string, bool>
    {
        internal static readonly AcceptAllStringPredicate Instance = new AcceptAllStringPredicate();

        public override bool Invoke(string value)
        {
            return true;
        }
    }

    /// <summary>
    /// Same test as NotInReadySetPredicate, with a separate class for a different call site.
    /// </summary>
    [Serializable]
    internal sealed class NotInReadySetFilter : FSharpFunc<string, bool>
    {
        public FSharpSet<string> readyTargetSet;

        internal NotInReadySetFilter(FSharpSet<string> readyTargetSet)
        {
            this.readyTargetSet = readyTargetSet;
        }

        public override bool Invoke(string m)
        {
            return !readyTargetSet.Contains(m);
        }
    }

    /// <summary>
    /// Stateless OR folder for fault terms, via OrTrees.
    /// </summary>
    [Serializable]
    internal sealed class FaultOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly FaultOrCombiner Instance = new FaultOrCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return OrTrees(left, right);
        }
    }

    /// <summary>
    /// Used with Choose over the ready-target groups. Each group other than the current target tid
    /// yields the AND of that group's candidate pin and a priority comparison between the two
    /// targets.
    /// </summary>
    [Serializable]
    internal sealed class OtherTokenCandidateCheck : FSharpFunc<ReadyTargetGroup, FSharpOption<VendorBoolTree>>
    {
        public VendorSymbolPolicy policy;
        public bool enforceVendorNumericProfile;
        public ControlProjectIr ir;
        public bool isXgiReadable;
        public IoBindingPlanV2 ioPlan;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
        public Dictionary<string, string> tokMeasByName;
        public HashSet<string> notApplicableOrUnmeasuredFields;
        public Dictionary<string, string> tokValSymToMeasSym;
        public Dictionary<string, string> wFinishSnap;
        public FSharpList<SymRefEntry> allEntries;
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;
        public List<VendorBoolTree> b1ImmediateFaultTerms;
        public Dictionary<string, string> edgeMemMap;
        public FSharpMap<string, IrWork> workById;
        /// <summary>
        /// These ref cells are passed by reference into CompareTargetPriority, so any change made
        /// there carries over to the next group and back to the enclosing code. The order in which
        /// groups are visited can therefore affect the values they hold afterward.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public FSharpRef<bool> snap16Emitted;
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
        public FSharpRef<bool> useCmdTokenView;
        public FSharpRef<int> totalMathTrapCount;
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        /// <summary>
        /// Forwarded to CompareTargetPriority as is.
        /// </summary>
        public Dictionary<string, string> b2EligSymByTid;
        /// <summary>
        /// Read here directly to build the other target's candidate pin.
        /// </summary>
        public Dictionary<string, string> candPinByTid;
        /// <summary>
        /// The target whose competitors are being checked. The group with this id is skipped.
        /// </summary>
        public string tid;

        internal OtherTokenCandidateCheck(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, Dictionary<string, string> b2EligSymByTid, Dictionary<string, string> candPinByTid, string tid)
        {
            this.policy = policy;
            this.enforceVendorNumericProfile = enforceVendorNumericProfile;
            this.ir = ir;
            this.isXgiReadable = isXgiReadable;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.productFieldsByName = productFieldsByName;
            this.tokMeasByName = tokMeasByName;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.tokValSymToMeasSym = tokValSymToMeasSym;
            this.wFinishSnap = wFinishSnap;
            this.allEntries = allEntries;
            this.obsArrCache = obsArrCache;
            this.cmdEffTokByWorkField = cmdEffTokByWorkField;
            this.effTokByWorkField = effTokByWorkField;
            this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
            this.edgeMemMap = edgeMemMap;
            this.workById = workById;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.snap16Emitted = snap16Emitted;
            this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
            this.useCmdTokenView = useCmdTokenView;
            this.totalMathTrapCount = totalMathTrapCount;
            this.activeTrapBucketOpt = activeTrapBucketOpt;
            this.b2EligSymByTid = b2EligSymByTid;
            this.candPinByTid = candPinByTid;
            this.tid = tid;
        }

        public override FSharpOption<VendorBoolTree> Invoke(ReadyTargetGroup group)
        {
            string otherTid = group.Item1;
            // Ordinal comparison: the current target's own group is excluded, and any id that
            // differs even only in case counts as a competitor.
            if (!string.Equals(otherTid, tid))
            {
                // The pin belongs to the competing target otherTid, not to tid.
                VendorBoolTree candidatePin = PinToBoolTree(candPinByTid, otherTid);
                // The argument order puts otherTid before tid. Swapping them would compare the
                // pair the other way round.
                VendorBoolTree eligibility = CompareTargetPriority(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, b2EligSymByTid, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, otherTid, tid);
                // The competitor term only holds when its candidate pin and the priority condition
                // are both true.
                return FSharpOption<VendorBoolTree>.Some(vbAnd(candidatePin, eligibility));
            }
            // None for the current target, which Choose drops.
            return null;
        }
    }

    /// <summary>
    /// Stateless OR folder for the collected competitor terms.
    /// </summary>
    [Serializable]
    internal sealed class TermOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly TermOrCombiner Instance = new TermOrCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return OrTrees(left, right);
        }
    }

    /// <summary>
    /// Always-true filter over names. It has the same behaviour as AcceptAllStringPredicate and
    /// AcceptAllTextPredicate.
    /// </summary>
    [Serializable]
    internal sealed class AcceptAllNamesPredicate : FSharpFunc<string, bool>
    {
        internal static readonly AcceptAllNamesPredicate Instance = new AcceptAllNamesPredicate();

        public override bool Invoke(string name)
        {
            return true;
        }
    }

    /// <summary>
    /// Pass-through function object: Invoke forwards to Inner unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter2 : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringAdapter2(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Wraps a curried string-to-int-to-string function so that applying the string argument
    /// returns an IntToStringAdapter2 around the partial result.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringAdapter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal StringIntToStringAdapter(FSharpFunc<string, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            // Outer is applied once per text value. The wrapped result only delays the int
            // argument.
            FSharpFunc<int, string> inner = Outer.Invoke(text);
            return new IntToStringAdapter2(inner);
        }
    }

    /// <summary>
    /// Always-true filter over text values.
    /// </summary>
    [Serializable]
    internal sealed class AcceptAllTextPredicate : FSharpFunc<string, bool>
    {
        internal static readonly AcceptAllTextPredicate Instance = new AcceptAllTextPredicate();

        public override bool Invoke(string text)
        {
            return true;
        }
    }

    /// <summary>
    /// Stateless OR folder for branch terms.
    /// </summary>
    [Serializable]
    internal sealed class BranchOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BranchOrCombiner Instance = new BranchOrCombiner();

        public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
        {
            return OrTrees(left, right);
        }
    }

    /// <summary>
    /// Same forwarding behaviour as IntToStringAdapter2, as a separate type.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringWrapper(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same shape as StringIntToStringAdapter, except that the partial result is wrapped in
    /// IntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal StringIntToStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            FSharpFunc<int, string> inner = Outer.Invoke(text);
            return new IntToStringWrapper(inner);
        }
    }
}
