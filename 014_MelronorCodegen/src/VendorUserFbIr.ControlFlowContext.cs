/*
 * Closures used by the vendor code generator to build VendorBoolTree conditions and to pick call
 * sites and targets from call-site records. ControlFlowContext turns a work id into a combined
 * condition made of a peer tree, token terms and intent terms. ZoneMemberTreeChooser turns a (cap,
 * zone) pair into an optional capacity gate, writing through shared lists, sets and ref-cell
 * counters. The matcher and predicate classes work on ten-value call-site records: site indexes
 * into siteArr and predsOfSite link each site to its predecessors, and visitedSites records sites
 * already handled. The three vbAnd closures are interchangeable stateless singletons for folds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Quotations;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class ControlFlowContext : FSharpFunc<string, VendorBoolTree>
    {
        /// <summary>
        /// Builds the condition for peer work pid as a list folded with TreeOrSplice from VBFalse:
        /// the BuildPeerGoingTree result always comes first, then any token term, then any intent
        /// terms. Token terms need pid in explicitSet and intent terms need it absent, so at most
        /// one of those lists is non-empty and the folded list holds one to three trees.
        /// </summary>
        public override VendorBoolTree Invoke(string pid)
        {
            FSharpList<VendorBoolTree> tokenTerms;
            // A token term is added only for an explicit, non-origin work that has a wHasTok
            // entry; the ContainsKey check keeps the wHasTok indexer from throwing, but
            // wFinishSnap must also hold pid.
            if (SetModule.Contains<string>(pid, explicitSet) && !workById[pid].IsOriginWork && wHasTok.ContainsKey(pid)) {
                // One term: the AND of the finish-snapshot atom and the has-token atom.
                tokenTerms = FSharpList<VendorBoolTree>.Cons(VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, wFinishSnap[pid]), VendorBoolTree.NewVBAtom(true, wHasTok[pid])), FSharpList<VendorBoolTree>.Empty);
            } else {
                tokenTerms = FSharpList<VendorBoolTree>.Empty;
            }
            FSharpList<VendorBoolTree> intentTerms, pending;
            // Intent terms apply only to works outside explicitSet for which allowsHoldHandoff
            // returns false for this ir, tid and pid.
            if (!SetModule.Contains<string>(pid, explicitSet) && !PassiveSystemResources.allowsHoldHandoff(ir, tid, pid)) {
                string latch;
                // The latch is optional, so TryGetValue is used; wOutIntent has no such check and
                // must contain pid whenever this branch runs.
                if (wLatchHold.TryGetValue(pid, out latch)) {
                    // With a latch the list is [latch atom, out-intent atom]; without one it is
                    // just [out-intent atom].
                    pending = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, latch), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wOutIntent[pid]), FSharpList<VendorBoolTree>.Empty));
                } else {
                    pending = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wOutIntent[pid]), FSharpList<VendorBoolTree>.Empty);
                }
            } else {
                pending = FSharpList<VendorBoolTree>.Empty;
            }
            intentTerms = pending;
            // Example: an explicit non-origin pid with a token folds [peer tree, AND(finish,
            // token)]; a non-explicit pid with a latch and no hold handoff folds [peer tree, latch
            // atom, intent atom].
            return ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.TreeOrSplice.Instance, VendorBoolTree.VBFalse, FSharpList<VendorBoolTree>.Cons(VendorUserFbIr.BuildPeerGoingTree(wGoingSnap, wTailSnap, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, callReserved, reservedThisScan, emittedGrantsByTarget, b2WinSymByTid, excl, roundWinSet, pid), Operators.op_Append<VendorBoolTree>(tokenTerms, intentTerms)));
        }
    }

    /// <summary>
    /// Wraps an int-to-string function and passes each call straight through to it.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosure : FSharpFunc<int, string>
    {
        /// <summary>
        /// Hidden from the debugger view; it is the only state the wrapper holds.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> innerFunc;

        [DebuggerNonUserCode]
        internal IntToStringClosure(FSharpFunc<int, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return innerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class SlotNameFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> outerFunc;

        [DebuggerNonUserCode]
        internal SlotNameFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            this.outerFunc = outerFunc;
        }

        /// <summary>
        /// Applies only the prefix now; the int argument is supplied later through the returned
        /// IntToStringClosure.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string prefix)
        {
            FSharpFunc<int, string> a = outerFunc.Invoke(prefix);
            return new IntToStringClosure(a);
        }
    }

    /// <summary>
    /// Maps a (cap, zone) pair to an optional capacity gate for work tid, handing all captured
    /// codegen state to BuildZoneCapacityGate. Zones that do not list tid give None.
    /// </summary>
    [Serializable]
    internal sealed class ZoneMemberTreeChooser : FSharpFunc<Tuple<int, IrZoneMutex>, FSharpOption<VendorBoolTree>>
    {
        /// <summary>
        /// Every captured field is stored by reference, so collections such as usedNames, globals
        /// and mainStmts are the caller's own objects, and anything BuildZoneCapacityGate adds to
        /// them is seen outside this closure.
        /// </summary>
        public VendorSymbolPolicy policy;
        public bool isXgiReadable;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;
        public Dictionary<string, string> workSid;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wTailSnap;
        public bool isV2FractalCallKernel;
        public Dictionary<string, VendorBoolTree> v2WillCompleteB3;
        public HashSet<string> v2HasPosTailByWork;
        public Dictionary<string, string> callReserved;
        public HashSet<string> reservedThisScan;
        public Dictionary<string, List<string>> emittedGrantsByTarget;
        public Dictionary<string, string> b2WinSymByTid;
        /// <summary>
        /// Ref cells shared across calls, so any index they advance carries over to later zones
        /// instead of restarting per invocation.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public FSharpSet<string> excl;
        public FSharpSet<string> roundWinSet;
        public string stemBase;
        public string tid;
        /// <summary>
        /// Applied to the de-duplicated zone members to choose which ones reach the gate.
        /// </summary>
        public FSharpFunc<string, bool> memberFilter;

        [DebuggerNonUserCode]
        internal ZoneMemberTreeChooser(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> workSid, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wTailSnap, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, Dictionary<string, List<string>> emittedGrantsByTarget, Dictionary<string, string> b2WinSymByTid, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string stemBase, string tid, FSharpFunc<string, bool> memberFilter)
        {
            this.policy = policy;
            this.isXgiReadable = isXgiReadable;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
            this.workSid = workSid;
            this.wGoingSnap = wGoingSnap;
            this.wTailSnap = wTailSnap;
            this.isV2FractalCallKernel = isV2FractalCallKernel;
            this.v2WillCompleteB3 = v2WillCompleteB3;
            this.v2HasPosTailByWork = v2HasPosTailByWork;
            this.callReserved = callReserved;
            this.reservedThisScan = reservedThisScan;
            this.emittedGrantsByTarget = emittedGrantsByTarget;
            this.b2WinSymByTid = b2WinSymByTid;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.excl = excl;
            this.roundWinSet = roundWinSet;
            this.stemBase = stemBase;
            this.tid = tid;
            this.memberFilter = memberFilter;
        }

        /// <summary>
        /// Order matters: membership of tid is checked before capacity, so a zone without tid gives
        /// None even when its capacity is zero or less.
        /// </summary>
        public override FSharpOption<VendorBoolTree> Invoke(Tuple<int, IrZoneMutex> tupledArg)
        {
            int cap = tupledArg.Item1;
            IrZoneMutex z = tupledArg.Item2;
            FSharpList<string> source = z.Members;
            string tid = this.tid;
            bool flag = VendorUserFbIr.ListHasTid<string>(tid, tid, source);
            FSharpList<string> ms;
            if (!flag) {
                // Null is the F# None value here.
                return null;
            }
            // Distinct runs before the filter, so a member listed twice in the zone is passed to
            // the gate only once.
            FSharpList<string> xs = ListModule.Distinct<string>(z.Members);
            ms = ListModule.Filter<string>(memberFilter, xs);
            // A capacity of zero or less yields an unconditional VBTrue, and the filtered members
            // are not used.
            if (z.Capacity <= 0) {
                return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.VBTrue);
            }
            // The cap from the tuple goes in separately from the zone, together with the filtered
            // member list and the shared counters.
            return VendorUserFbIr.BuildZoneCapacityGate(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, workSid, wGoingSnap, wTailSnap, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, callReserved, reservedThisScan, emittedGrantsByTarget, b2WinSymByTid, excl, roundWinSet, stemBase, z, cap, ms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
        }
    }

    /// <summary>
    /// Stateless two-argument closure that ANDs two trees with vbAnd; reach it through the
    /// singleton AndInstance.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        [DebuggerNonUserCode]
        internal TreeAndCombiner()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return VendorUserFbIr.vbAnd(a, b);
        }

        internal static readonly TreeAndCombiner AndInstance = new TreeAndCombiner();
    }

    /// <summary>
    /// Predicate over call-site records: seven values plus a nested triple, ten values in all. It
    /// matches records whose first value is the work w and whose call index is pIdx.
    /// </summary>
    [Serializable]
    internal sealed class CallSiteMatcher2 : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
    {
        public IrWork w;
        public int pIdx;

        [DebuggerNonUserCode]
        internal CallSiteMatcher2(IrWork w, int pIdx)
        {
            this.w = w;
            this.pIdx = pIdx;
        }

        public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
        {
            IrWork target = tupledArg.Item1;
            IrCallSpec spec = tupledArg.Item2;
            IrWork grantor = tupledArg.Item3;
            IrWork holder = tupledArg.Item4;
            string name = tupledArg.Item5;
            string pid = tupledArg.Item6;
            string item7 = tupledArg.Item7;
            string rest1 = tupledArg.Rest.Item1;
            string rest2 = tupledArg.Rest.Item2;
            string rest3 = tupledArg.Rest.Item3;
            // Only the first two values are compared; the other unpacked values do not affect the
            // result.
            string id = target.Id;
            IrWork irWork = this.w;
            // Both conditions must hold: a matching call index on a different work is rejected.
            if (string.Equals(id, irWork.Id)) {
                return spec.CallIndex == pIdx;
            }
            return false;
        }
    }

    /// <summary>
    /// Looks up the call site of work w with call index pIdx and returns an atom for that record,
    /// or None when there is none.
    /// </summary>
    [Serializable]
    internal sealed class CallSiteLookup : FSharpFunc<int, FSharpOption<VendorBoolTree>>
    {
        public FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> callSiteRecords;
        public IrWork w;

        [DebuggerNonUserCode]
        internal CallSiteLookup(FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> callSiteRecords, IrWork w)
        {
            this.callSiteRecords = callSiteRecords;
            this.w = w;
        }

        public override FSharpOption<VendorBoolTree> Invoke(int pIdx)
        {
            // TryFind scans in list order, so if several records match, only the first one is
            // used.
            FSharpOption<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> found = ListModule.TryFind<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>(new CallSiteMatcher2(w, pIdx), callSiteRecords);
            if (found != null) {
                FSharpOption<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> hit = found;
                Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> value = hit.Value;
                // The atom is built from the first value of the nested triple, the eighth value of
                // the record.
                return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, value.Rest.Item1));
            }
            return null;
        }
    }

    /// <summary>
    /// Same behaviour as TreeAndCombiner: a stateless vbAnd closure with a shared singleton.
    /// </summary>
    [Serializable]
    internal sealed class AndTreeFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        [DebuggerNonUserCode]
        internal AndTreeFolder()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return VendorUserFbIr.vbAnd(a, b);
        }

        internal static readonly AndTreeFolder AndInstance = new AndTreeFolder();
    }

    /// <summary>
    /// Another stateless vbAnd closure with its own singleton; all three AND closures give
    /// identical results.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        [DebuggerNonUserCode]
        internal TreeAndFolder()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return VendorUserFbIr.vbAnd(a, b);
        }

        internal static readonly TreeAndFolder AndInstance = new TreeAndFolder();
    }

    /// <summary>
    /// Tests whether a mutex links the two targets, in either order.
    /// </summary>
    [Serializable]
    internal sealed class MutexMatcher : FSharpFunc<IrMutex, bool>
    {
        public string FirstTarget;
        public string SecondTarget;

        [DebuggerNonUserCode]
        internal MutexMatcher(string firstTarget, string secondTarget)
        {
            this.FirstTarget = firstTarget;
            this.SecondTarget = secondTarget;
        }

        public override bool Invoke(IrMutex m)
        {
            // Example: a mutex with Left A and Right B matches targets (A, B) through this branch
            // and (B, A) through the next.
            if (string.Equals(m.Left, FirstTarget) && string.Equals(m.Right, SecondTarget)) {
                return true;
            }
            if (string.Equals(m.Right, FirstTarget)) {
                return string.Equals(m.Left, SecondTarget);
            }
            return false;
        }
    }

    /// <summary>
    /// Matches a work whose Id equals WorkId exactly, using ordinal string comparison.
    /// </summary>
    [Serializable]
    internal sealed class PeerTargetMatcher : FSharpFunc<IrWork, bool>
    {
        public string WorkId;

        [DebuggerNonUserCode]
        internal PeerTargetMatcher(string workId)
        {
            this.WorkId = workId;
        }

        public override bool Invoke(IrWork p)
        {
            return string.Equals(p.Id, WorkId);
        }
    }

    /// <summary>
    /// Tests whether a zone of capacity at most one lists both members.
    /// </summary>
    [Serializable]
    internal sealed class ZoneMutexMatcher : FSharpFunc<IrZoneMutex, bool>
    {
        public string FirstMember;
        public string SecondMember;

        [DebuggerNonUserCode]
        internal ZoneMutexMatcher(string firstMember, string secondMember)
        {
            this.FirstMember = firstMember;
            this.SecondMember = secondMember;
        }

        public override bool Invoke(IrZoneMutex z)
        {
            // Zones with capacity above one never match. Example: a capacity-1 zone [A, B, C]
            // matches (A, C), while the same members with capacity 2 do not. If both members are
            // the same string, being listed once is enough.
            if (z.Capacity <= 1) {
                FSharpList<string> source = z.Members;
                string item = this.FirstMember;
                if (VendorUserFbIr.ListContainsString<string>(FirstMember, FirstMember, source)) {
                    source = z.Members;
                    item = this.SecondMember;
                    return VendorUserFbIr.ListContainsString<string>(SecondMember, SecondMember, source);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Tests one predecessor site index p against target tid.
    /// </summary>
    [Serializable]
    internal sealed class SiteReachesTargetCheck : FSharpFunc<int, bool>
    {
        public Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr;
        public HashSet<int> visitedSites;
        public string tid;

        [DebuggerNonUserCode]
        internal SiteReachesTargetCheck(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr, HashSet<int> visitedSites, string tid)
        {
            this.siteArr = siteArr;
            this.visitedSites = visitedSites;
            this.tid = tid;
        }

        public override bool Invoke(int p)
        {
            // An index already in visitedSites passes without looking at its record.
            if (visitedSites.Contains(p)) {
                return true;
            }
            Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tuple = siteArr[p];
            // Otherwise the predecessor passes only if the Id of its record's third value equals
            // tid.
            IrWork holder = tuple.Item3;
            return string.Equals(holder.Id, tid);
        }
    }

    /// <summary>
    /// True when every predecessor of the given site passes SiteReachesTargetCheck; the record half
    /// of the pair is not read.
    /// </summary>
    [Serializable]
    internal sealed class AllPredecessorsVisited : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, bool>
    {
        public Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr;
        public HashSet<int>[] predsOfSite;
        public HashSet<int> visitedSites;
        public string tid;

        [DebuggerNonUserCode]
        internal AllPredecessorsVisited(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr, HashSet<int>[] predsOfSite, HashSet<int> visitedSites, string tid)
        {
            this.siteArr = siteArr;
            this.predsOfSite = predsOfSite;
            this.visitedSites = visitedSites;
            this.tid = tid;
        }

        public override bool Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg)
        {
            int pIdx = tupledArg.Item1;
            Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tuple = tupledArg.Item2;
            // predsOfSite is indexed by the same site index as siteArr. A site with no
            // predecessors passes, because ForAll over an empty set is true.
            HashSet<int> preds = predsOfSite[pIdx];
            return SeqModule.ForAll<int>(new SiteReachesTargetCheck(siteArr, visitedSites, tid), preds);
        }
    }

    /// <summary>
    /// Keeps a target group only if the target has not been arbitrated yet and every unseen site in
    /// the group has all of its predecessors either visited or held by that target.
    /// </summary>
    [Serializable]
    internal sealed class ArbitratedTargetFilter : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, bool>
    {
        public Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr;
        public HashSet<int>[] predsOfSite;
        public HashSet<int> visitedSites;
        public HashSet<string> arbitratedTargets;

        [DebuggerNonUserCode]
        internal ArbitratedTargetFilter(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>[] siteArr, HashSet<int>[] predsOfSite, HashSet<int> visitedSites, HashSet<string> arbitratedTargets)
        {
            this.siteArr = siteArr;
            this.predsOfSite = predsOfSite;
            this.visitedSites = visitedSites;
            this.arbitratedTargets = arbitratedTargets;
        }

        public override bool Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
        {
            string targetId = tupledArg.Item1;
            FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> unseen = tupledArg.Item2;
            bool flag;
            // Arbitrated targets are rejected before any predecessor check runs.
            flag = !arbitratedTargets.Contains(targetId);
            if (flag) {
                // The group's own targetId is passed as tid, so a predecessor counts when its
                // third value is this target. An empty unseen list passes.
                return ListModule.ForAll<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>(new AllPredecessorsVisited(siteArr, predsOfSite, visitedSites, targetId), unseen);
            }
            return false;
        }
    }

    /// <summary>
    /// Projects a target group to its target id; stateless, so the singleton NameInstance is
    /// reused.
    /// </summary>
    [Serializable]
    internal sealed class TargetNameSelector : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, string>
    {
        [DebuggerNonUserCode]
        internal TargetNameSelector()
        {
        }

        public override string Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly TargetNameSelector NameInstance = new TargetNameSelector();
    }

    /// <summary>
    /// Accepts target t1 itself and any target that AreMutexed reports as mutexed with t1; the
    /// group's site list is not read.
    /// </summary>
    [Serializable]
    internal sealed class ReadyTargetPredicate : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, bool>
    {
        public Melronor.Ir.ControlProjectIr ir;
        public string t1;

        [DebuggerNonUserCode]
        internal ReadyTargetPredicate(Melronor.Ir.ControlProjectIr ir, string t1)
        {
            this.ir = ir;
            this.t1 = t1;
        }

        public override bool Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg)
        {
            string targetId = tupledArg.Item1;
            FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> unseen = tupledArg.Item2;
            if (string.Equals(t1, targetId)) {
                return true;
            }
            return VendorUserFbIr.AreMutexed(ir, t1, targetId);
        }
    }

    [Serializable]
    internal sealed partial class ReadyTargetGroupPredicate : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, bool>
    {
        /// <summary>
        /// Project IR kept for mutex lookups against the grouped targets.
        /// </summary>
        public Melronor.Ir.ControlProjectIr ir;
        /// <summary>
        /// Groups of (target id, list of (site index, record)) pairs, the same shape the other
        /// target predicates take.
        /// </summary>
        public FSharpList<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>> readyTargets;

        /// <summary>
        /// Stores both arguments by reference; readyTargets is an immutable F# list.
        /// </summary>
        [DebuggerNonUserCode]
        internal ReadyTargetGroupPredicate(Melronor.Ir.ControlProjectIr ir, FSharpList<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>> readyTargets)
        {
            this.ir = ir;
            this.readyTargets = readyTargets;
        }
    }
}
