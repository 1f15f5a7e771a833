/*
 * Builds VendorBoolTree conditions out of function objects that carry their own lookup tables.
 * TargetFireTreeFunc fixes one source work id and, for each target id, joins three things into one
 * AND term: the target's started atom, the OR of chosen edge fire trees, and a command entry pin
 * atom. An optional token atom is then attached. The stateless two-argument classes wrap vbAnd or
 * OrTrees, and each keeps one shared Instance for use in folds. The tuple-taking classes read
 * chosen items of one call-site tuple to form implications, conjunctions or a flag triple.
 * CallSensorEmitter's fields hold shared tables, collections and ref cells.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Unicode;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

public static partial class VendorUserFbIr
{
	/// <summary>
	/// Every field is read only inside Invoke, and srcId stays fixed, so one instance can be
	/// invoked for many target ids against the same tables.
	/// </summary>
	[Serializable]
	internal sealed class TargetFireTreeFunc : FSharpFunc<string, VendorBoolTree>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ControlProjectIr ir;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, string> wStarted;

		/// <summary>
		/// Maps a target work id to its token symbol. A missing key suppresses the token term;
		/// otherwise the value becomes the atom that RewriteTokenAtoms rewrites.
		/// </summary>
		public Dictionary<string, string> wHasTok;

		public FSharpMap<string, IrWork> workById;

		/// <summary>
		/// Only targets in this set can receive a token term.
		/// </summary>
		public FSharpSet<string> tokenReachableWorkIds;

		/// <summary>
		/// Indexed without TryGetValue when hasCmdOrCallByWork gives false for a target that passed
		/// every token condition, so such a target must have an entry here.
		/// </summary>
		public Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork;

		public Dictionary<string, bool> hasCmdOrCallByWork;

		/// <summary>
		/// Passed together with orderIndex, hasTokSymLookup and uIdx to EdgeFireTreeLookup4, which
		/// picks the trees that get ORed.
		/// </summary>
		public Dictionary<int, VendorBoolTree> edgeFireTree;

		/// <summary>
		/// The pin atom is ANDed in only when an edge runs from srcId to the target and no edge
		/// runs back.
		/// </summary>
		public Dictionary<string, string> cmdEntryPinByWork;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, int> orderIndex;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, string> preStartSym;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, Tuple<string, string>> hasTokSymLookup;

		/// <summary>
		/// Held in a ref cell, so Invoke filters with whatever set the cell holds at call time,
		/// including changes made after construction.
		/// </summary>
		public FSharpRef<FSharpSet<int>> arbEdgeSet;

		/// <summary>
		/// Passed unchanged to ResolveStartedAtom, RewriteTokenAtoms and EdgeFireTreeLookup4, so
		/// all three resolve symbols against the same index.
		/// </summary>
		public int uIdx;

		public string srcId;

		/// <summary>
		/// Copies each argument into the field of the same name, with no checks.
		/// </summary>
		[DebuggerNonUserCode]
		internal TargetFireTreeFunc(ControlProjectIr ir, Dictionary<string, string> wStarted, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, FSharpSet<string> tokenReachableWorkIds, Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, Dictionary<string, bool> hasCmdOrCallByWork, Dictionary<int, VendorBoolTree> edgeFireTree, Dictionary<string, string> cmdEntryPinByWork, FSharpMap<string, int> orderIndex, Dictionary<string, string> preStartSym, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, FSharpRef<FSharpSet<int>> arbEdgeSet, int uIdx, string srcId)
		{
			this.ir = ir;
			this.wStarted = wStarted;
			this.wHasTok = wHasTok;
			this.workById = workById;
			this.tokenReachableWorkIds = tokenReachableWorkIds;
			this.incomingRawByWork = incomingRawByWork;
			this.hasCmdOrCallByWork = hasCmdOrCallByWork;
			this.edgeFireTree = edgeFireTree;
			this.cmdEntryPinByWork = cmdEntryPinByWork;
			this.orderIndex = orderIndex;
			this.preStartSym = preStartSym;
			this.hasTokSymLookup = hasTokSymLookup;
			this.arbEdgeSet = arbEdgeSet;
			this.uIdx = uIdx;
			this.srcId = srcId;
		}

		/// <summary>
		/// The result is always AndWithOptional(tokenTerm, X). X is the started atom, first ANDed
		/// with the OR of chosen edge trees when any edge group passes ArbEdgeFilter, then with the
		/// pin atom for a one-way forward edge. Example: edge A→B only, B has pin P, and no group
		/// passes the filter. The result is AndWithOptional(token, vbAnd(startedB, atom P)).
		/// </summary>
		public override VendorBoolTree Invoke(string tgtId)
		{
			VendorBoolTree vbAnd = VendorUserFbIr.ResolveStartedAtom(wStarted, orderIndex, preStartSym, uIdx, tgtId);
			FSharpOption<VendorBoolTree> tokenTerm = null;
			// The token term needs all of these: distinct ids, a one-way edge srcId→tgtId, a
			// non-origin target, token reachability and a token symbol. workById is an F# Map
			// indexer that throws KeyNotFoundException for an absent id, but it is reached only
			// after both edge checks pass.
			if (!string.Equals(srcId, tgtId) && VendorUserFbIr.HasEdgeBetween(ir, srcId, tgtId) && !VendorUserFbIr.HasEdgeBetween(ir, tgtId, srcId) && !workById[tgtId].IsOriginWork && SetModule.Contains(tgtId, tokenReachableWorkIds) && wHasTok.ContainsKey(tgtId))
			{
				bool needsToken;
				// A target with a command or call always needs the token. Otherwise at least one
				// raw incoming edge group must satisfy EdgeGroupPredicate; an empty list gives
				// false.
				if (hasCmdOrCallByWork[tgtId])
				{
					needsToken = true;
				}
				else
				{
					needsToken = ListModule.Exists(EdgeGroupPredicate.Instance, incomingRawByWork[tgtId]);
				}

				if (needsToken)
				{
					// The token atom goes through the same orderIndex, hasTokSymLookup and uIdx
					// rewrite as the edge fire trees, so both refer to symbols resolved the same
					// way.
					tokenTerm = FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, VendorBoolTree.NewVBAtom(false, wHasTok[tgtId])));
				}
			}

			// If the list is empty, Exists gives false and control falls to the pin-only path
			// further down.
			FSharpList<IrEdgeGroup> edgeGroups = VendorUserFbIr.FindEdgesBetween(ir, srcId, tgtId);
			if (ListModule.Exists(new ArbEdgeFilter(arbEdgeSet), edgeGroups))
			{
				// The fold starts at VBFalse and ORs in each tree that EdgeFireTreeLookup4
				// chooses. Groups it skips add nothing, so when none is chosen the OR part is
				// VBFalse itself.
				VendorBoolTree vbOrFold = ListModule.Fold(BoolTreeOrCombiner4.Instance, VendorBoolTree.VBFalse, ListModule.Choose(new EdgeFireTreeLookup4(edgeFireTree, orderIndex, hasTokSymLookup, uIdx), edgeGroups));
				VendorBoolTree vbAnd2 = VendorUserFbIr.vbAnd(vbAnd, vbOrFold);
				string cmdPin;
				// The one-way edge test is repeated here because the token condition can fail for
				// other reasons while the pin rule still applies.
				if (cmdEntryPinByWork.TryGetValue(tgtId, out cmdPin))
				{
					bool isForwardEdge;
					if (VendorUserFbIr.HasEdgeBetween(ir, srcId, tgtId))
					{
						isForwardEdge = !VendorUserFbIr.HasEdgeBetween(ir, tgtId, srcId);
					}
					else
					{
						isForwardEdge = false;
					}

					if (isForwardEdge)
					{
						// AndWithOptional receives the optional token term, which stays None when the token
						// conditions above fail.
						return VendorUserFbIr.AndWithOptional(tokenTerm, VendorUserFbIr.vbAnd(vbAnd2, VendorBoolTree.NewVBAtom(false, cmdPin)));
					}
				}

				return VendorUserFbIr.AndWithOptional(tokenTerm, vbAnd2);
			}

			// Reached when no edge group passes ArbEdgeFilter. The pin rule matches the branch
			// above but applies to the bare started atom.
			if (cmdEntryPinByWork.TryGetValue(tgtId, out var value))
			{
				bool isForward;
				if (VendorUserFbIr.HasEdgeBetween(ir, srcId, tgtId))
				{
					isForward = !VendorUserFbIr.HasEdgeBetween(ir, tgtId, srcId);
				}
				else
				{
					isForward = false;
				}

				if (isForward)
				{
					return VendorUserFbIr.AndWithOptional(tokenTerm, VendorUserFbIr.vbAnd(vbAnd, VendorBoolTree.NewVBAtom(false, value)));
				}
			}

			// No pin, or the edge is not one-way: the started atom alone, wrapped with the token
			// term if one was built.
			return VendorUserFbIr.AndWithOptional(tokenTerm, vbAnd);
		}
	}

	/// <summary>
	/// Stateless vbAnd adapter for two-argument folds. A single Instance suffices because the
	/// object holds no state.
	/// </summary>
	[Serializable]
	internal sealed class AndCombiner6 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndCombiner6()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndCombiner6 Instance = new AndCombiner6();
	}

	/// <summary>
	/// Forms the implication (atom Item4 OR atom Item3) ⇒ Item6, written as NOT(that OR) OR Item6.
	/// The result holds whenever the inner OR is false, and all other tuple items are ignored.
	/// </summary>
	[Serializable]
	internal sealed class ReleaseImplicationCombiner : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal ReleaseImplicationCombiner()
		{
		}

		public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
		{
			string firstSym = tupledArg.Item3;
			string secondSym = tupledArg.Item4;
			VendorBoolTree releaseTree = tupledArg.Item6;
			return VendorUserFbIr.OrTrees(VendorUserFbIr.vbNot(VendorUserFbIr.OrTrees(VendorBoolTree.NewVBAtom(true, secondSym), VendorBoolTree.NewVBAtom(true, firstSym))), releaseTree);
		}

		internal static readonly ReleaseImplicationCombiner Instance = new ReleaseImplicationCombiner();
	}

	/// <summary>
	/// Reduces a call-site tuple to (order, isLatch, isNcLike) from its Rest items. isNcLike is
	/// true for contact kind Some "nc", or for Some "fall" when latched. For example, Some "fall"
	/// with isLatch false gives false, and None always gives false.
	/// </summary>
	[Serializable]
	internal sealed class ConditionFlagSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, Tuple<int, bool, bool>>
	{
		[DebuggerNonUserCode]
		internal ConditionFlagSelector()
		{
		}

		public override Tuple<int, bool, bool> Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
		{
			FSharpOption<string> contactKind = tupledArg.Rest.Item3;
			int order = tupledArg.Rest.Item4;
			bool isLatch = tupledArg.Rest.Item5;
			bool isNcLike;
			if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(contactKind, FSharpOption<string>.Some("nc")))
			{
				isNcLike = true;
			}
			else if (isLatch)
			{
				isNcLike = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(contactKind, FSharpOption<string>.Some("fall"));
			}
			else
			{
				isNcLike = false;
			}

			return new Tuple<int, bool, bool>(order, isLatch, isNcLike);
		}

		internal static readonly ConditionFlagSelector Instance = new ConditionFlagSelector();
	}

	/// <summary>
	/// Same vbAnd adapter as AndCombiner6, with its own singleton.
	/// </summary>
	[Serializable]
	internal sealed class AndPairJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoin()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoin Instance = new AndPairJoin();
	}

	/// <summary>
	/// Same implication shape as ReleaseImplicationCombiner, but the consequent is Item7 when
	/// either captured flag is set and Item5 only when both are false. The flags are fixed for the
	/// life of the instance.
	/// </summary>
	[Serializable]
	internal sealed class SharedLatchSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, VendorBoolTree>
	{
		public bool sharedIsNc;

		public bool sharedIsLatch;

		[DebuggerNonUserCode]
		internal SharedLatchSelector(bool sharedIsNc, bool sharedIsLatch)
		{
			this.sharedIsNc = sharedIsNc;
			this.sharedIsLatch = sharedIsLatch;
		}

		public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
		{
			string firstSym = tupledArg.Item3;
			string secondSym = tupledArg.Item4;
			VendorBoolTree baseTree = tupledArg.Item5;
			VendorBoolTree latchTree = tupledArg.Item7;
			VendorBoolTree right;
			if (sharedIsLatch || sharedIsNc)
			{
				right = latchTree;
			}
			else
			{
				right = baseTree;
			}

			return VendorUserFbIr.OrTrees(VendorUserFbIr.vbNot(VendorUserFbIr.OrTrees(VendorBoolTree.NewVBAtom(true, secondSym), VendorBoolTree.NewVBAtom(true, firstSym))), right);
		}
	}

	/// <summary>
	/// Stateless OrTrees adapter for two-argument folds.
	/// </summary>
	[Serializable]
	internal sealed class OrPairJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal OrPairJoin()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.OrTrees(a, b);
		}

		internal static readonly OrPairJoin Instance = new OrPairJoin();
	}

	/// <summary>
	/// ANDs (atom Item4 OR atom Item3) with the tree returned by the Rest.Item1 continuation. The
	/// continuation runs on every call, with null passed as the F# unit value.
	/// </summary>
	[Serializable]
	internal sealed class ConditionalContinuation : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal ConditionalContinuation()
		{
		}

		public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>> tupledArg)
		{
			string firstSym = tupledArg.Item3;
			string secondSym = tupledArg.Item4;
			FSharpFunc<Unit, VendorBoolTree> continuation = tupledArg.Rest.Item1;
			return VendorUserFbIr.vbAnd(VendorUserFbIr.OrTrees(VendorBoolTree.NewVBAtom(true, secondSym), VendorBoolTree.NewVBAtom(true, firstSym)), continuation.Invoke(null));
		}

		internal static readonly ConditionalContinuation Instance = new ConditionalContinuation();
	}

	/// <summary>
	/// Another vbAnd adapter, identical in behaviour to AndPairJoin; each of these classes keeps
	/// its own Instance.
	/// </summary>
	[Serializable]
	internal sealed class AndPairJoinTwo : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinTwo()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinTwo Instance = new AndPairJoinTwo();
	}

	[Serializable]
	internal sealed class AndPairJoinThree : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinThree()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinThree Instance = new AndPairJoinThree();
	}

	/// <summary>
	/// OrTrees adapter, identical in behaviour to OrPairJoin.
	/// </summary>
	[Serializable]
	internal sealed class OrPairJoinTwo : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal OrPairJoinTwo()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.OrTrees(a, b);
		}

		internal static readonly OrPairJoinTwo Instance = new OrPairJoinTwo();
	}

	[Serializable]
	internal sealed class AndPairJoinFour : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinFour()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinFour Instance = new AndPairJoinFour();
	}

	[Serializable]
	internal sealed class AndPairJoinFive : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinFive()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinFive Instance = new AndPairJoinFive();
	}

	[Serializable]
	internal sealed class AndPairJoinSix : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinSix()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinSix Instance = new AndPairJoinSix();
	}

	[Serializable]
	internal sealed class AndPairJoinSeven : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinSeven()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinSeven Instance = new AndPairJoinSeven();
	}

	[Serializable]
	internal sealed class AndPairJoinEight : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal AndPairJoinEight()
		{
		}

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly AndPairJoinEight Instance = new AndPairJoinEight();
	}

	[Serializable]
	internal sealed partial class CallSensorEmitter : FSharpFunc<Tuple<IrWork, IrCallSpec, string, string, VendorBoolTree, VendorBoolTree, VendorBoolTree, Tuple<FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpOption<string>, int, bool>>, VendorBoolTree>
	{
		public VendorSymbolPolicy policy;

		public bool enforceVendorNumericProfile;

		public ControlProjectIr ir;

		public bool isXgiReadable;

		public IoBindingPlanV2 ioPlan;

		/// <summary>
		/// This set and the lists and dictionaries below are held by reference, so anything added
		/// through this object changes the same instances that every other holder sees.
		/// </summary>
		public HashSet<string> usedNames;

		public List<VendorGlobalSym> globals;

		public HashSet<string> externalsUsed;

		public List<VendorNetStmt> mainStmts;

		/// <summary>
		/// Counters live in ref cells, so a change made through Value is seen by every object
		/// sharing the cell rather than by a private copy.
		/// </summary>
		public FSharpRef<int> nextHmiBoolIdx;

		public FSharpRef<int> nextHmiWordIdx;

		public FSharpRef<int> scratchIdx;

		public string scanDtSym;

		public string hmiPbReset;

		public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

		public Dictionary<string, string> tokMeasByName;

		public HashSet<string> notApplicableOrUnmeasuredFields;

		public Dictionary<string, string> tokValSymToMeasSym;

		public Dictionary<string, string> wGoingSnap;

		public Dictionary<string, string> wFinishSnap;

		public FSharpList<SymRefEntry> allEntries;

		public FSharpRef<bool> snap16Emitted;

		public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

		public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

		public FSharpRef<bool> useCmdTokenView;

		/// <summary>
		/// Keyed by System.Tuple pairs, which compare structurally, so two separately built pairs
		/// with equal parts find the same entry.
		/// </summary>
		public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

		public Dictionary<Tuple<string, string>, string> effTokByWorkField;

		public FSharpRef<int> totalMathTrapCount;

		/// <summary>
		/// The ref cell can be switched between None and Some; while it holds Some, the list inside
		/// is one shared object.
		/// </summary>
		public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

		public List<VendorBoolTree> b1ImmediateFaultTerms;

		public Dictionary<string, string> edgeMemMap;

		public Dictionary<Tuple<string, int>, string> callStemBySite;

		public string tid;
	}
}
