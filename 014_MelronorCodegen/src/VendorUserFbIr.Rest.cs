using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using CallerEntry = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// An operand in ST text: literals stay as written, symbols go through the formatter.
        /// </summary>
        internal static string formatSymbol(FSharpFunc<string, string> fmtSym, string s)
        {
            return isLiteralToken(s) ? s : fmtSym.Invoke(s);
        }

        /// <summary>
        /// The bare channel stem of an input symbol: known input prefixes are removed ("IO_I_X1"
        /// gives "X1"), any other symbol is slugged by the policy.
        /// </summary>
        internal static string InputSymbolStem(VendorSymbolPolicy policy, string inSym)
        {
            if (inSym.StartsWith("IO_I_", StringComparison.Ordinal))
            {
                return inSym.Substring(5);
            }
            if (inSym.StartsWith("IO_IN_", StringComparison.Ordinal) || inSym.StartsWith("INPUT_", StringComparison.Ordinal))
            {
                return inSym.Substring(6);
            }
            return cleanSlugByPolicy(policy, inSym);
        }

        /// <summary>The edge groups with srcId among their sources and tgtId among their targets.</summary>
        internal static FSharpList<IrEdgeGroup> FindEdgesBetween(ControlProjectIr ir, string srcId, string tgtId)
        {
            return ListModule.Filter(FSharpFunc<IrEdgeGroup, bool>.FromConverter(ed =>
                ListModule.Exists(FSharpFunc<EndpointItem, bool>.FromConverter(e => string.Equals(e.Ref, srcId)), ed.Sources)
                && ListModule.Exists(FSharpFunc<EndpointItem, bool>.FromConverter(e => string.Equals(e.Ref, tgtId)), ed.Targets)), ir.Edges);
        }

        internal static bool HasEdgeBetween(ControlProjectIr ir, string srcId, string tgtId)
        {
            return !FindEdgesBetween(ir, srcId, tgtId).IsEmpty;
        }

        /// <summary>Two works the project declares mutually exclusive, by a mutex pair or a zone.</summary>
        internal static bool AreMutexed(ControlProjectIr ir, string a, string b)
        {
            return ListModule.Exists(FSharpFunc<IrMutex, bool>.FromConverter(m =>
                (string.Equals(m.Left, a) && string.Equals(m.Right, b)) || (string.Equals(m.Left, b) && string.Equals(m.Right, a))), ir.Mutexes)
                || HasZoneMutex(ir, a, b);
        }

        /// <summary>
        /// Two start candidates (works or edge groups) conflict when they act on a shared or
        /// mutually exclusive work, or together overfill a zone.
        /// </summary>
        internal static bool ItemsConflict(ControlProjectIr ir, FSharpMap<string, IrWork> workById, System.Collections.Generic.Dictionary<string, FSharpList<string>> mutexPeersByWork, System.Collections.Generic.Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx, FSharpChoice<IrWork, IrEdgeGroup> a, FSharpChoice<IrWork, IrEdgeGroup> b)
        {
            if (a is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 ea && b is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 eb)
            {
                return EdgesConflictIncludingZones(ir, workById, mutexPeersByWork, ea.Item, eb.Item);
            }
            FSharpList<IrWork> WorksOf(FSharpChoice<IrWork, IrEdgeGroup> c) =>
                c is FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 w ? FSharpList<IrWork>.Cons(w.Item, FSharpList<IrWork>.Empty) : CollectEdgeWorks(workById, ((FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)c).Item);
            foreach (IrWork x in WorksOf(a))
            {
                foreach (IrWork y in WorksOf(b))
                {
                    if (string.Equals(x.Id, y.Id) || AreMutuallyExclusive(ir, mutexPeersByWork, x, y))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An input written without a channel is bound to a synthetic address (a bare input body),
        /// not to a sampled hardware channel.
        /// </summary>
        internal static bool isSyntheticInputChannelToken(FSharpOption<string> channelOpt)
        {
            return channelOpt == null;
        }

        /// <summary>
        /// The zones a set of works occupies, by zone index: (index, counter symbol, capacity,
        /// number of the works that are zone members). Zones none of the works belong to are left
        /// out.
        /// </summary>
        internal static FSharpList<Tuple<int, string, int, int>> ZoneEntriesForWorks(System.Collections.Generic.Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx, FSharpSet<string> workIds)
        {
            var entries = new System.Collections.Generic.List<Tuple<int, string, int, int>>();
            var keys = new System.Collections.Generic.List<int>(zmCntSymByIdx.Keys);
            keys.Sort();
            foreach (int idx in keys)
            {
                Tuple<string, int, FSharpList<string>> zone = zmCntSymByIdx[idx];
                int inGroup = ListModule.Filter(new SetMembershipTest(workIds), zone.Item3).Length;
                if (inGroup > 0)
                {
                    entries.Add(Tuple.Create(idx, zone.Item1, zone.Item2, inGroup));
                }
            }
            return ListModule.OfSeq(entries);
        }

        /// <summary>
        /// A work may execute while the global gate is open, its watchdog fault is clear and its
        /// mode permits it: the auto permit, and for works that also serve the origin flow the
        /// any-mode permit (or auto OR origin permit) once those are declared.
        /// </summary>
        internal static VendorBoolTree BuildExecPermitTree(string globalGateSym, string hmiAutoExecPermit, System.Collections.Generic.Dictionary<string, string> wFaultHs03, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, string wid)
        {
            VendorBoolTree permit = VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit);
            if (originReachableHelperIds.Contains(wid))
            {
                if (hmiAnyExecPermitOpt.contents != null)
                {
                    permit = VendorBoolTree.NewVBAtom(true, hmiAnyExecPermitOpt.contents.Value);
                }
                else if (hmiOrgExecPermitOpt.contents != null)
                {
                    permit = OrTrees(permit, VendorBoolTree.NewVBAtom(true, hmiOrgExecPermitOpt.contents.Value));
                }
            }
            VendorBoolTree faultClear = wFaultHs03.TryGetValue(wid, out string fault) ? VendorBoolTree.NewVBAtom(false, fault) : VendorBoolTree.VBTrue;
            return vbAnd(VendorBoolTree.NewVBAtom(true, globalGateSym), vbAnd(permit, faultClear));
        }

        /// <summary>
        /// The permit symbol a work runs under: the any-mode permit for works that also serve the
        /// origin flow once it is declared, else the auto permit.
        /// </summary>
        internal static string ExecPermitSymbol(string hmiAutoExecPermit, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, IrWork work)
        {
            if (originReachableHelperIds.Contains(work.Id) && hmiAnyExecPermitOpt.contents != null)
            {
                return hmiAnyExecPermitOpt.contents.Value;
            }
            return hmiAutoExecPermit;
        }

        /// <summary>The pin of a target as a positive atom; the dictionary must hold the target.</summary>
        internal static VendorBoolTree PinToBoolTree(System.Collections.Generic.Dictionary<string, string> pinByTid, string tid)
        {
            return VendorBoolTree.NewVBAtom(true, pinByTid[tid]);
        }

        /// <summary>
        /// The jog-grant atom of work pid, like ResolveStartedAtom: its pre-scan copy when pid comes
        /// before uIdx in the scan order, else its live grant. None when pid has no jog grant.
        /// </summary>
        internal static FSharpOption<VendorBoolTree> FindJogGrantAtom(System.Collections.Generic.Dictionary<string, string> wJogGrant, FSharpMap<string, int> orderIndex, System.Collections.Generic.Dictionary<string, string> preJogGrantSym, int uIdx, string pid)
        {
            if (!wJogGrant.ContainsKey(pid))
            {
                return null;
            }
            return FSharpOption<VendorBoolTree>.Some(ResolveStartedAtom(wJogGrant, orderIndex, preJogGrantSym, uIdx, pid));
        }

        /// <summary>The tree, ANDed with the extra term when there is one.</summary>
        internal static VendorBoolTree AndWithOptional(FSharpOption<VendorBoolTree> extraOpt, VendorBoolTree tree)
        {
            return extraOpt != null ? vbAnd(tree, extraOpt.Value) : tree;
        }

        /// <summary>The ids of the works an edge group acts on (see CollectEdgeWorks).</summary>
        internal static FSharpSet<string> EdgeWorkIdSet(FSharpMap<string, IrWork> workById, IrEdgeGroup ed)
        {
            return new FSharpSet<string>(ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), CollectEdgeWorks(workById, ed)));
        }

        /// <summary>
        /// The endpoint references an edge group acts on, unfiltered: its sources for a self-cycle,
        /// else its targets.
        /// </summary>
        internal static FSharpSet<string> EdgeEndpointKeySet(IrEdgeGroup ed)
        {
            FSharpList<EndpointItem> items = ed.IsSelfCycle ? ed.Sources : ed.Targets;
            return new FSharpSet<string>(ListModule.Map(FSharpFunc<EndpointItem, string>.FromConverter(e => e.Ref), items));
        }

        /// <summary>A condition is present when its text is not blank.</summary>
        internal static bool HasWhileCondition(FSharpOption<string> exprOpt)
        {
            return exprOpt != null && !string.IsNullOrWhiteSpace(exprOpt.Value);
        }

        /// <summary>
        /// A work can fault by itself when it has a hold condition or an interlock that can drop.
        /// </summary>
        internal static bool HasDirectFault(ControlProjectIr ir, IrWork work)
        {
            return HasWhileCondition(work.WhileExpr) || ListModule.Exists(InterlockExprPresence.Instance, IrSafetyInterlock.effectiveWorkInterlocks(ir, work));
        }

        /// <summary>A caller claims its target while its grant or its active flag is set.</summary>
        [Serializable]
        internal sealed class CallTupleAtomList : FSharpFunc<CallerEntry, FSharpList<VendorBoolTree>>
        {
            public override FSharpList<VendorBoolTree> Invoke(CallerEntry e) =>
                ListModule.OfArray(new[] { VendorBoolTree.NewVBAtom(true, e.Item6), VendorBoolTree.NewVBAtom(true, e.Item7) });

            internal static readonly CallTupleAtomList CallTupleInstance = new CallTupleAtomList();
        }

        [Serializable]
        internal sealed class CallIdMismatchFilter2 : FSharpFunc<CallerEntry, bool>
        {
            public IrCallSpec callSpec;

            internal CallIdMismatchFilter2(IrCallSpec callSpec)
            {
                this.callSpec = callSpec;
            }

            public override bool Invoke(CallerEntry e) => !string.Equals(e.Item2.CallId, callSpec.CallId);
        }
    }
}
