/*
 * Supplies the function objects that the VendorUserFbIr partial class passes to F# collection
 * functions while it builds boolean trees for work start and token conditions. Each class derives
 * from FSharpFunc or its two-argument optimized form. Its constructor stores the values it needs
 * in fields, and its Invoke either forwards to a static VendorUserFbIr helper or tests an
 * IrEdgeGroup or EndpointItem. Classes with no fields expose one shared Instance. Capturing
 * classes are built per use with the maps, dictionaries and FSharpRef cells they read. A ref cell
 * is shared by reference, so a new value stored through one holder is seen by every holder of the
 * same cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
	internal sealed partial class VendorIdTreeCapture : global::Microsoft.FSharp.Core.FSharpFunc<string, VendorBoolTree>
	{
		/// <summary>
		/// Stores each argument unchanged. The dictionaries, sets, lists and FSharpRef cells are
		/// reference types, so the fields hold the caller's objects, not copies. Anything the
		/// builders called from Invoke add to them, or any counter they advance, is visible to
		/// whoever passed them in.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal VendorIdTreeCapture(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string globalGateSym, string hmiAutoExecPermit, Dictionary<string, string> workSid, Dictionary<string, global::System.Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wHasTok, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, Dictionary<string, List<string>> incomingCallGrants, bool isV2FractalCallKernel, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, Dictionary<string, VendorBoolTree> whenTreeByWork, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, Dictionary<string, bool> hasCmdOrCallByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<int, VendorBoolTree> edgeFireTree, Dictionary<string, VendorBoolTree> startTreeByWork, Dictionary<string, VendorBoolTree> callRearmTreeByWork, FSharpSet<string> nonArbEligTrackedWorkIds, Dictionary<string, string> vfbEligSymByWork, Dictionary<string, string> vfbCandFeasPinByWork, Dictionary<global::System.Tuple<string, string>, VendorBoolTree> vfbBeatsCache, string vId)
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
			this.nextHmiBoolIdx = nextHmiBoolIdx;
			this.nextHmiWordIdx = nextHmiWordIdx;
			this.scratchIdx = scratchIdx;
			this.globalGateSym = globalGateSym;
			this.hmiAutoExecPermit = hmiAutoExecPermit;
			this.workSid = workSid;
			this.productFieldsByName = productFieldsByName;
			this.tokMeasByName = tokMeasByName;
			this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
			this.tokValSymToMeasSym = tokValSymToMeasSym;
			this.wGoingSnap = wGoingSnap;
			this.wFinishSnap = wFinishSnap;
			this.wTailSnap = wTailSnap;
			this.wFaultHs03 = wFaultHs03;
			this.wHasTok = wHasTok;
			this.allEntries = allEntries;
			this.snap16Emitted = snap16Emitted;
			this.obsArrCache = obsArrCache;
			this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
			this.useCmdTokenView = useCmdTokenView;
			this.cmdEffTokByWorkField = cmdEffTokByWorkField;
			this.effTokByWorkField = effTokByWorkField;
			this.totalMathTrapCount = totalMathTrapCount;
			this.activeTrapBucketOpt = activeTrapBucketOpt;
			this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
			this.edgeMemMap = edgeMemMap;
			this.incomingCallGrants = incomingCallGrants;
			this.isV2FractalCallKernel = isV2FractalCallKernel;
			this.workById = workById;
			this.originReachableHelperIds = originReachableHelperIds;
			this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
			this.hmiAnyExecPermitOpt = hmiAnyExecPermitOpt;
			this.whenTreeByWork = whenTreeByWork;
			this.whileTreeByWork = whileTreeByWork;
			this.v2WillCompleteB3 = v2WillCompleteB3;
			this.v2HasPosTailByWork = v2HasPosTailByWork;
			this.incomingRawByWork = incomingRawByWork;
			this.hasCmdOrCallByWork = hasCmdOrCallByWork;
			this.explicitPeersByWork = explicitPeersByWork;
			this.edgeFireTree = edgeFireTree;
			this.startTreeByWork = startTreeByWork;
			this.callRearmTreeByWork = callRearmTreeByWork;
			this.nonArbEligTrackedWorkIds = nonArbEligTrackedWorkIds;
			this.vfbEligSymByWork = vfbEligSymByWork;
			this.vfbCandFeasPinByWork = vfbCandFeasPinByWork;
			this.vfbBeatsCache = vfbBeatsCache;
			// vId is kept as VariantId. Invoke passes it to both the going-tree builder and the
			// peer-tree builder, so both trees for a peer are built for the same variant.
			this.VariantId = vId;
		}

		/// <summary>
		/// Builds the tree for one peer id. All context comes from the captured fields, so a single
		/// instance can be applied to many peer ids in turn.
		/// </summary>
		public override VendorBoolTree Invoke(string pid)
		{
			// Evaluation order matters here. wHasTok[pid] is read first and throws
			// KeyNotFoundException for an unknown pid before either builder runs. BuildGoingTree
			// then runs with the snapshot, tail, call-grant and edge data, and its result becomes
			// the last argument of BuildHasTokPeerTree. wTailSnap, incomingCallGrants and the edge
			// maps reach only the going tree; the counters and ref cells reach only the peer-tree
			// builder.
			return VendorUserFbIr.BuildHasTokPeerTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, globalGateSym, hmiAutoExecPermit, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wGoingSnap, wFinishSnap, wFaultHs03, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, originReachableHelperIds, whenTreeByWork, whileTreeByWork, startTreeByWork, callRearmTreeByWork, nonArbEligTrackedWorkIds, vfbEligSymByWork, vfbCandFeasPinByWork, vfbBeatsCache, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, VariantId, pid, VendorUserFbIr.BuildGoingTree(wGoingSnap, wFinishSnap, wTailSnap, incomingCallGrants, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, incomingRawByWork, hasCmdOrCallByWork, explicitPeersByWork, edgeFireTree, VariantId, pid, wHasTok[pid]));
		}
	}

	/// <summary>
	/// Combines two trees with OrTrees. The optimized two-argument base lets a fold or reduce pass
	/// both trees in one call instead of applying them one at a time.
	/// </summary>
	[Serializable]
	internal sealed class OrTreeMerge2 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		/// <summary>
		/// The class has no state, so this one instance can be reused everywhere.
		/// </summary>
		internal static readonly OrTreeMerge2 Instance = new OrTreeMerge2();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal OrTreeMerge2()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.OrTrees(a, b);
		}
	}

	/// <summary>
	/// Keeps only edge groups that are not transfers. It answers the same as NonTransferFilterAlt
	/// and EdgeGroupPredicate.
	/// </summary>
	[Serializable]
	internal sealed class NonTransferFilter : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		internal static readonly NonTransferFilter Instance = new NonTransferFilter();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal NonTransferFilter()
		{
		}

		public override bool Invoke(IrEdgeGroup e)
		{
			return !e.IsTransfer;
		}
	}

	/// <summary>
	/// True only for a transfer edge that is not a self cycle. A non-transfer edge gives false
	/// whatever its IsSelfCycle value.
	/// </summary>
	[Serializable]
	internal sealed class TransferNonSelfCycleFilter : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		internal static readonly TransferNonSelfCycleFilter Instance = new TransferNonSelfCycleFilter();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal TransferNonSelfCycleFilter()
		{
		}

		public override bool Invoke(IrEdgeGroup e)
		{
			// IsSelfCycle is only consulted for transfer edges. A self-cycle transfer gives false
			// here, and so does every non-transfer edge.
			if (e.IsTransfer)
			{
				return !e.IsSelfCycle;
			}
			return false;
		}
	}

	/// <summary>
	/// Combines two trees with vbAnd. It behaves the same as AndTreeMergeAlt and AndMapFolder.
	/// </summary>
	[Serializable]
	internal sealed class AndTreeMerge3 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		internal static readonly AndTreeMerge3 Instance = new AndTreeMerge3();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal AndTreeMerge3()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}
	}

	/// <summary>
	/// Another vbAnd combiner with the same behaviour as AndTreeMerge3.
	/// </summary>
	[Serializable]
	internal sealed class AndTreeMergeAlt : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		internal static readonly AndTreeMergeAlt Instance = new AndTreeMergeAlt();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal AndTreeMergeAlt()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}
	}

	/// <summary>
	/// Same test as NonTransferFilter: true exactly when the edge group is not a transfer.
	/// </summary>
	[Serializable]
	internal sealed class NonTransferFilterAlt : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		internal static readonly NonTransferFilterAlt Instance = new NonTransferFilterAlt();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal NonTransferFilterAlt()
		{
		}

		public override bool Invoke(IrEdgeGroup e)
		{
			return !e.IsTransfer;
		}
	}

	/// <summary>
	/// Re-keys a key/value pair by the has-token symbol of its key and keeps the original pair as
	/// the value. For example, if wHasTok maps "A" to "S", the pair ("A", "x") becomes ("S", ("A",
	/// "x")).
	/// </summary>
	[Serializable]
	internal sealed class HasTokPairMapper : global::Microsoft.FSharp.Core.FSharpFunc<KeyValuePair<string, string>, global::System.Tuple<string, global::System.Tuple<string, string>>>
	{
		public Dictionary<string, string> wHasTok;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal HasTokPairMapper(Dictionary<string, string> wHasTok)
		{
			this.wHasTok = wHasTok;
		}

		public override global::System.Tuple<string, global::System.Tuple<string, string>> Invoke(KeyValuePair<string, string> kv)
		{
			// The dictionary indexer throws KeyNotFoundException when kv.Key is not in wHasTok, so
			// every key fed through this mapper must already have an entry.
			return new global::System.Tuple<string, global::System.Tuple<string, string>>(wHasTok[kv.Key], new global::System.Tuple<string, string>(kv.Key, kv.Value));
		}
	}

	/// <summary>
	/// Takes an index and a tree, in that order, as an indexed map does. It rewrites the tree's
	/// token atoms through RewriteTokenAtoms, using the captured orderIndex and hasTokSymLookup
	/// with the index as uIdx.
	/// </summary>
	[Serializable]
	internal sealed class OrderedTreeMapper : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, VendorBoolTree, VendorBoolTree>
	{
		public FSharpMap<string, int> orderIndex;

		public FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal OrderedTreeMapper(FSharpMap<string, int> orderIndex, FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup)
		{
			this.orderIndex = orderIndex;
			this.hasTokSymLookup = hasTokSymLookup;
		}

		public override VendorBoolTree Invoke(int uIdx, VendorBoolTree tree)
		{
			// The same two maps are applied to every element. Only uIdx and the tree change from
			// call to call.
			return VendorUserFbIr.RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, tree);
		}
	}

	/// <summary>
	/// Folds two trees with vbAnd. It matches AndTreeMerge3 and AndTreeMergeAlt.
	/// </summary>
	[Serializable]
	internal sealed class AndMapFolder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		internal static readonly AndMapFolder Instance = new AndMapFolder();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal AndMapFolder()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}
	}

	/// <summary>
	/// Folds two trees with OrTrees. It matches OrTreeMerge2 and BoolTreeOrCombiner4.
	/// </summary>
	[Serializable]
	internal sealed class OrMapFolder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		internal static readonly OrMapFolder Instance = new OrMapFolder();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal OrMapFolder()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.OrTrees(a, b);
		}
	}

	/// <summary>
	/// Gives the same result as OrderedTreeMapper for the same inputs. The only difference is that
	/// its fields are hidden from the debugger.
	/// </summary>
	[Serializable]
	internal sealed class OrderedTreeMapperAlt : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, VendorBoolTree, VendorBoolTree>
	{
		/// <summary>
		/// DebuggerBrowsable Never only hides the field from debugger variable windows. It has no
		/// effect at run time.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpMap<string, int> orderIndex;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal OrderedTreeMapperAlt(FSharpMap<string, int> orderIndex, FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup)
		{
			this.orderIndex = orderIndex;
			this.hasTokSymLookup = hasTokSymLookup;
		}

		public override VendorBoolTree Invoke(int uIdx, VendorBoolTree tree)
		{
			return VendorUserFbIr.RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, tree);
		}
	}

	/// <summary>
	/// Maps an index and a work id to a started-state atom through ResolveStartedAtom. The lookup
	/// tables wStarted, orderIndex and preStartSym are fixed when the object is built.
	/// </summary>
	[Serializable]
	internal sealed class StartTreeBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, VendorBoolTree>
	{
		public Dictionary<string, string> wStarted;

		public FSharpMap<string, int> orderIndex;

		public Dictionary<string, string> preStartSym;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal StartTreeBuilder(Dictionary<string, string> wStarted, FSharpMap<string, int> orderIndex, Dictionary<string, string> preStartSym)
		{
			this.wStarted = wStarted;
			this.orderIndex = orderIndex;
			this.preStartSym = preStartSym;
		}

		public override VendorBoolTree Invoke(int uIdx, string vId)
		{
			// The argument order is wStarted, orderIndex, preStartSym, then uIdx and vId. The two
			// per-call values come last.
			return VendorUserFbIr.ResolveStartedAtom(wStarted, orderIndex, preStartSym, uIdx, vId);
		}
	}

	/// <summary>
	/// Matches an endpoint whose Ref equals srcId.
	/// </summary>
	[Serializable]
	internal sealed class SourceRefMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string srcId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SourceRefMatcher2(string srcId)
		{
			this.srcId = srcId;
		}

		public override bool Invoke(EndpointItem s)
		{
			// Static string.Equals compares ordinally and handles null. A null Ref matches only a
			// null srcId, and no exception is thrown.
			return string.Equals(s.Ref, srcId);
		}
	}

	/// <summary>
	/// Matches an endpoint whose Ref equals tgtId, with the same ordinal, null-tolerant comparison.
	/// </summary>
	[Serializable]
	internal sealed class TargetRefMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal TargetRefMatcher2(string tgtId)
		{
			this.tgtId = tgtId;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, tgtId);
		}
	}

	/// <summary>
	/// True for an edge group that is a transfer, is not an explicit reset, lists srcId among its
	/// sources and lists tgtId among its targets.
	/// </summary>
	[Serializable]
	internal sealed class EdgeExistsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		public string srcId;

		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EdgeExistsPredicate(string srcId, string tgtId)
		{
			this.srcId = srcId;
			this.tgtId = tgtId;
		}

		public override bool Invoke(IrEdgeGroup ed)
		{
			// The conditions short-circuit from left to right. The source list is scanned only for
			// a transfer that is not an explicit reset, and a fresh matcher is allocated on each
			// call that gets that far.
			if (ed.IsTransfer && !ed.IsExplicitReset && ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.SourceRefMatcher2(srcId), ed.Sources))
			{
				// The target scan runs only after a matching source is found, so an edge with no
				// matching source never reaches this line.
				return ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.TargetRefMatcher2(tgtId), ed.Targets);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class SourceRefMatcherAlt : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string srcId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SourceRefMatcherAlt(string srcId)
		{
			this.srcId = srcId;
		}

		public override bool Invoke(EndpointItem s)
		{
			return string.Equals(s.Ref, srcId);
		}
	}

	[Serializable]
	internal sealed class TargetRefMatcherAlt : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal TargetRefMatcherAlt(string tgtId)
		{
			this.tgtId = tgtId;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, tgtId);
		}
	}

	/// <summary>
	/// True for an edge group that is a reset, is neither a transfer nor an explicit reset, has
	/// srcId among its sources and has tgtId among its targets.
	/// </summary>
	[Serializable]
	internal sealed class EdgeExistsInversePredicate : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		public string srcId;

		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EdgeExistsInversePredicate(string srcId, string tgtId)
		{
			this.srcId = srcId;
			this.tgtId = tgtId;
		}

		public override bool Invoke(IrEdgeGroup ed)
		{
			// A group flagged as both reset and transfer is rejected here. EdgeFilterPredicate
			// accepts such a group.
			if (ed.IsReset && !ed.IsTransfer && !ed.IsExplicitReset && ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.SourceRefMatcherAlt(srcId), ed.Sources))
			{
				return ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.TargetRefMatcherAlt(tgtId), ed.Targets);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class SourceRefMatcherB : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string srcId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SourceRefMatcherB(string srcId)
		{
			this.srcId = srcId;
		}

		public override bool Invoke(EndpointItem s)
		{
			return string.Equals(s.Ref, srcId);
		}
	}

	[Serializable]
	internal sealed class TargetRefMatcherB : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>
	{
		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal TargetRefMatcherB(string tgtId)
		{
			this.tgtId = tgtId;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, tgtId);
		}
	}

	/// <summary>
	/// True for an edge group that is a reset or a transfer, is not an explicit reset, and links
	/// srcId to tgtId through its sources and targets.
	/// </summary>
	[Serializable]
	internal sealed class EdgeFilterPredicate : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		public string srcId;

		public string tgtId;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EdgeFilterPredicate(string srcId, string tgtId)
		{
			this.srcId = srcId;
			this.tgtId = tgtId;
		}

		public override bool Invoke(IrEdgeGroup ed)
		{
			// a is true only for a reset or transfer that is not an explicit reset. For example,
			// IsReset false, IsTransfer true and IsExplicitReset false gives true. With neither
			// IsReset nor IsTransfer set, a is false and IsExplicitReset is not read.
			bool a;
			if (ed.IsReset || ed.IsTransfer)
			{
				a = !ed.IsExplicitReset;
			}
			else
			{
				a = false;
			}
			// Endpoint lists are scanned only after a passes, so plain non-reset, non-transfer
			// groups cost no list walk.
			if (a && ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.SourceRefMatcherB(srcId), ed.Sources))
			{
				return ListModule.Exists<EndpointItem>((global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, bool>)new VendorUserFbIr.TargetRefMatcherB(tgtId), ed.Targets);
			}
			return false;
		}
	}

	/// <summary>
	/// Same test as NonTransferFilter: true exactly when the edge group is not a transfer.
	/// </summary>
	[Serializable]
	internal sealed class EdgeGroupPredicate : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		internal static readonly EdgeGroupPredicate Instance = new EdgeGroupPredicate();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EdgeGroupPredicate()
		{
		}

		public override bool Invoke(IrEdgeGroup e)
		{
			return !e.IsTransfer;
		}
	}

	/// <summary>
	/// True when the edge group's EdgeIndex is in the set held by the ref cell.
	/// </summary>
	[Serializable]
	internal sealed class ArbEdgeFilter : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, bool>
	{
		public FSharpRef<FSharpSet<int>> arbEdgeSet;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal ArbEdgeFilter(FSharpRef<FSharpSet<int>> arbEdgeSet)
		{
			this.arbEdgeSet = arbEdgeSet;
		}

		public override bool Invoke(IrEdgeGroup ed)
		{
			// contents is read on every call, not at construction. If a new set is stored in the
			// cell after the filter is built, later calls test against that new set.
			return arbEdgeSet.contents.Contains(ed.EdgeIndex);
		}
	}

	/// <summary>
	/// Combines two trees with OrTrees. It matches OrTreeMerge2 and OrMapFolder.
	/// </summary>
	[Serializable]
	internal sealed class BoolTreeOrCombiner4 : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		internal static readonly BoolTreeOrCombiner4 Instance = new BoolTreeOrCombiner4();

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal BoolTreeOrCombiner4()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.OrTrees(a, b);
		}
	}

	/// <summary>
	/// For an edge group, looks up its fire tree by EdgeIndex. If one exists, it returns that tree
	/// with its token atoms rewritten for the captured uIdx; edges without an entry yield None.
	/// </summary>
	[Serializable]
	internal sealed class EdgeFireTreeLookup4 : global::Microsoft.FSharp.Core.FSharpFunc<IrEdgeGroup, FSharpOption<VendorBoolTree>>
	{
		public Dictionary<int, VendorBoolTree> edgeFireTree;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpMap<string, int> orderIndex;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup;

		public int uIdx;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EdgeFireTreeLookup4(Dictionary<int, VendorBoolTree> edgeFireTree, FSharpMap<string, int> orderIndex, FSharpMap<string, global::System.Tuple<string, string>> hasTokSymLookup, int uIdx)
		{
			this.edgeFireTree = edgeFireTree;
			this.orderIndex = orderIndex;
			this.hasTokSymLookup = hasTokSymLookup;
			this.uIdx = uIdx;
		}

		public override FSharpOption<VendorBoolTree> Invoke(IrEdgeGroup ed)
		{
			// TryGetValue avoids the exception an indexer would raise for a missing index. Each
			// hit is rewritten with the same orderIndex, hasTokSymLookup and uIdx.
			if (edgeFireTree.TryGetValue(ed.EdgeIndex, out VendorBoolTree value))
			{
				return FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, value));
			}
			// For FSharpOption, null is the runtime value of None, so an edge with no fire tree
			// reads as None to F# code.
			return null;
		}
	}
}
