/*
 * Closures over works, edge groups, endpoints and zone mutexes, handed to the F# ListModule,
 * MapModule and SetModule functions inside VendorUserFbIr. Pairwise checks nest in layers: an
 * outer closure walks one list and, for each element, builds an inner closure that scans a second
 * list and finally calls EdgesConflict, AreMutexPeers or ListContainsString. The project IR,
 * workById map and mutexPeersByWork dictionary are captured by reference and shared between the
 * outer and inner closures, and none of these closures writes to them. Other closures project sort
 * keys, filter endpoints by role or reference, fold bool trees with vbAnd, and wrap curried
 * string-and-int functions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
	internal sealed partial class EndpointItemFilter : FSharpFunc<Melronor.Core.EndpointItem, bool>
	{
		/// <summary>
		/// Compares only Ref with string.Equals, which is ordinal and case-sensitive, so two
		/// endpoints with different roles but the same Ref still match.
		/// </summary>
		public override bool Invoke(Melronor.Core.EndpointItem t)
		{
			return string.Equals(t.Ref, src.Ref);
		}
	}

	/// <summary>
	/// Picks out the self-cycle edge groups whose target list has an endpoint with the same Ref as
	/// src. Groups that are not self-cycles return false without their targets being scanned.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class SelfCycleEdgeMatcher : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
	{
		public Melronor.Core.EndpointItem src;

		[DebuggerNonUserCode]
		internal SelfCycleEdgeMatcher(Melronor.Core.EndpointItem src)
		{
			this.src = src;
		}

		public override bool Invoke(Melronor.Ir.IrEdgeGroup e2)
		{
			if (e2.IsSelfCycle)
			{
				// Builds a new EndpointItemFilter from src each time and stops at the first target
				// whose Ref matches.
				return ListModule.Exists(new EndpointItemFilter(src), e2.Targets);
			}
			return false;
		}
	}

	/// <summary>
	/// Maps a work to the pair (Uid, Id). Under F# structural comparison the tuple orders by Uid
	/// first and uses Id only to break ties, so works with equal Uid come out sorted by Id.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class WorkOrderKey : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, string>>
	{
		[DebuggerNonUserCode]
		internal WorkOrderKey()
		{
		}

		public override Tuple<string, string> Invoke(Melronor.Ir.IrWork w)
		{
			return new Tuple<string, string>(w.Uid, w.Id);
		}

		internal static readonly WorkOrderKey Instance = new WorkOrderKey();
	}

	/// <summary>
	/// Projects an edge group to its EdgeIndex, for use as an integer sort or grouping key.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class EdgeIndexKey2 : FSharpFunc<Melronor.Ir.IrEdgeGroup, int>
	{
		[DebuggerNonUserCode]
		internal EdgeIndexKey2()
		{
		}

		public override int Invoke(Melronor.Ir.IrEdgeGroup ed)
		{
			return ed.EdgeIndex;
		}

		internal static readonly EdgeIndexKey2 Instance = new EdgeIndexKey2();
	}

	/// <summary>
	/// Inner test of the edge pairwise check: Group is fixed as the first edge and each e2 from the
	/// scanned list is passed to EdgesConflict along with the shared project state.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class EdgeMutexConflictTest : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
	{
		public Melronor.Ir.ControlProjectIr Project;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, Melronor.Ir.IrWork> workById;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;

		public Melronor.Ir.IrEdgeGroup Group;

		[DebuggerNonUserCode]
		internal EdgeMutexConflictTest(Melronor.Ir.ControlProjectIr ir, FSharpMap<string, Melronor.Ir.IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, Melronor.Ir.IrEdgeGroup e1)
		{
			this.Project = ir;
			this.workById = workById;
			this.mutexPeersByWork = mutexPeersByWork;
			this.Group = e1;
		}

		public override bool Invoke(Melronor.Ir.IrEdgeGroup e2)
		{
			return EdgesConflict(Project, workById, mutexPeersByWork, Group, e2);
		}
	}

    /// <summary>
    /// True when e1 conflicts with at least one edge in ceSorted. Each call builds one
    /// EdgeMutexConflictTest for e1 and scans the list until the first hit, so applying it to every
    /// edge of an n-edge list can cost up to n×n EdgesConflict calls. ceSorted is not filtered
    /// here, so e1 is also paired with itself whenever it appears in the list.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class AnyEdgeMutexConflict : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
	{
		public Melronor.Ir.ControlProjectIr Project;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, Melronor.Ir.IrWork> workById;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;

		public FSharpList<Melronor.Ir.IrEdgeGroup> ceSorted;

		[DebuggerNonUserCode]
		internal AnyEdgeMutexConflict(Melronor.Ir.ControlProjectIr ir, FSharpMap<string, Melronor.Ir.IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, FSharpList<Melronor.Ir.IrEdgeGroup> ceSorted)
		{
			this.Project = ir;
			this.workById = workById;
			this.mutexPeersByWork = mutexPeersByWork;
			this.ceSorted = ceSorted;
		}

		public override bool Invoke(Melronor.Ir.IrEdgeGroup e1)
		{
			return ListModule.Exists(new EdgeMutexConflictTest(Project, workById, mutexPeersByWork, e1), ceSorted);
		}
	}

	/// <summary>
	/// Inner test of the work pairwise check. A work counts as matching itself by Id, so the peer
	/// lookup is skipped when w2 has the same Id as FirstWork.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class WorkMutexConflictTest : FSharpFunc<Melronor.Ir.IrWork, bool>
	{
		public Melronor.Ir.ControlProjectIr Project;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;

		public Melronor.Ir.IrWork FirstWork;

		[DebuggerNonUserCode]
		internal WorkMutexConflictTest(Melronor.Ir.ControlProjectIr ir, Dictionary<string, FSharpList<string>> mutexPeersByWork, Melronor.Ir.IrWork w1)
		{
			this.Project = ir;
			this.mutexPeersByWork = mutexPeersByWork;
			this.FirstWork = w1;
		}

		public override bool Invoke(Melronor.Ir.IrWork w2)
		{
			if (string.Equals(FirstWork.Id, w2.Id))
			{
				return true;
			}
			return AreMutexPeers(Project, mutexPeersByWork, FirstWork, w2);
		}
	}

    /// <summary>
    /// Uses ForAll, not Exists, so it returns true only when every work in cwSorted is either w1 by
    /// Id or an AreMutexPeers partner of w1. For example, with cwSorted = [A; B; C], w1 = A, and B
    /// a peer of A but C not, the scan stops at C and returns false. An empty cwSorted returns
    /// true.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class AnyWorkMutexConflict : FSharpFunc<Melronor.Ir.IrWork, bool>
	{
		public Melronor.Ir.ControlProjectIr Project;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;

		public FSharpList<Melronor.Ir.IrWork> cwSorted;

		[DebuggerNonUserCode]
		internal AnyWorkMutexConflict(Melronor.Ir.ControlProjectIr ir, Dictionary<string, FSharpList<string>> mutexPeersByWork, FSharpList<Melronor.Ir.IrWork> cwSorted)
		{
			this.Project = ir;
			this.mutexPeersByWork = mutexPeersByWork;
			this.cwSorted = cwSorted;
		}

		public override bool Invoke(Melronor.Ir.IrWork w1)
		{
			return ListModule.ForAll(new WorkMutexConflictTest(Project, mutexPeersByWork, w1), cwSorted);
		}
	}

	/// <summary>
	/// Matches a work whose Id equals the captured WorkId, using ordinal string comparison.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class WorkIdMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
	{
		public string WorkId;

		[DebuggerNonUserCode]
		internal WorkIdMatcher(string m)
		{
			this.WorkId = m;
		}

		public override bool Invoke(Melronor.Ir.IrWork w)
		{
			return string.Equals(w.Id, WorkId);
		}
	}

    /// <summary>
    /// True when some work in cwSorted has Id m. Each call scans the list, because cwSorted is a
    /// linked list and has no index.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class WorkIdLookup : FSharpFunc<string, bool>
	{
		public FSharpList<Melronor.Ir.IrWork> cwSorted;

		[DebuggerNonUserCode]
		internal WorkIdLookup(FSharpList<Melronor.Ir.IrWork> cwSorted)
		{
			this.cwSorted = cwSorted;
		}

		public override bool Invoke(string m)
		{
			return ListModule.Exists(new WorkIdMatcher(m), cwSorted);
		}
	}

	/// <summary>
	/// True when at least one member id of the zone mutex belongs to a work in cwSorted. The nested
	/// scans cost up to members × works comparisons for each zone.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class ZoneGroupConflictCheck : FSharpFunc<Melronor.Ir.IrZoneMutex, bool>
	{
		public FSharpList<Melronor.Ir.IrWork> cwSorted;

		[DebuggerNonUserCode]
		internal ZoneGroupConflictCheck(FSharpList<Melronor.Ir.IrWork> cwSorted)
		{
			this.cwSorted = cwSorted;
		}

		public override bool Invoke(Melronor.Ir.IrZoneMutex zm)
		{
			return ListModule.Exists(new WorkIdLookup(cwSorted), zm.Members);
		}
	}

	/// <summary>
	/// Projects a work to its Id.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class WorkIdSelector9 : FSharpFunc<Melronor.Ir.IrWork, string>
	{
		[DebuggerNonUserCode]
		internal WorkIdSelector9()
		{
		}

		public override string Invoke(Melronor.Ir.IrWork w)
		{
			return w.Id;
		}

		internal static readonly WorkIdSelector9 Instance = new WorkIdSelector9();
	}

	/// <summary>
	/// Selects the works flagged in hasCmdOrCallByWork whose Id is not in tgtSet. The indexer
	/// throws KeyNotFoundException for a work whose Id is missing from the dictionary, so every
	/// work passed here needs an entry.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class CmdOrCallWorkMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
	{
		public Dictionary<string, bool> hasCmdOrCallByWork;

		public FSharpSet<string> tgtSet;

		[DebuggerNonUserCode]
		internal CmdOrCallWorkMatcher(Dictionary<string, bool> hasCmdOrCallByWork, FSharpSet<string> tgtSet)
		{
			this.hasCmdOrCallByWork = hasCmdOrCallByWork;
			this.tgtSet = tgtSet;
		}

		public override bool Invoke(Melronor.Ir.IrWork w)
		{
			if (hasCmdOrCallByWork[w.Id])
			{
				return !tgtSet.Contains(w.Id);
			}
			return false;
		}
	}

	/// <summary>
	/// Maps an endpoint to Some Ref when workById has that key, and to None otherwise. None is
	/// represented by null, so a choose over a list keeps only the refs that resolve to works.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class EndpointRefLookup : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<string>>
	{
		public FSharpMap<string, Melronor.Ir.IrWork> workById;

		[DebuggerNonUserCode]
		internal EndpointRefLookup(FSharpMap<string, Melronor.Ir.IrWork> workById)
		{
			this.workById = workById;
		}

		public override FSharpOption<string> Invoke(Melronor.Core.EndpointItem t)
		{
			if (MapModule.ContainsKey(t.Ref, workById))
			{
				return FSharpOption<string>.Some(t.Ref);
			}
			return null;
		}
	}

	/// <summary>
	/// Matches endpoints whose Role equals ExitRole under F# generic structural equality.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class ExitRoleMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
	{
		[DebuggerNonUserCode]
		internal ExitRoleMatcher()
		{
		}

		public override bool Invoke(Melronor.Core.EndpointItem t)
		{
			Melronor.Core.EndpointRole a = t.Role;
			Melronor.Core.EndpointRole b = Melronor.Core.EndpointRole.ExitRole;
			return a.Equals(b, LanguagePrimitives.GenericEqualityComparer);
		}

		internal static readonly ExitRoleMatcher Instance = new ExitRoleMatcher();
	}

	/// <summary>
	/// Maps an endpoint's Ref to its value in workSid, returning None when the Ref has no entry.
	/// The ContainsKey check guards the indexer, which would throw on a missing key.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class EndpointSidLookup : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<string>>
	{
		public Dictionary<string, string> workSid;

		[DebuggerNonUserCode]
		internal EndpointSidLookup(Dictionary<string, string> workSid)
		{
			this.workSid = workSid;
		}

		public override FSharpOption<string> Invoke(Melronor.Core.EndpointItem s)
		{
			if (workSid.ContainsKey(s.Ref))
			{
				return FSharpOption<string>.Some(workSid[s.Ref]);
			}
			return null;
		}
	}

	/// <summary>
	/// Inner test for one pair of target ids. A target paired with itself returns false. Otherwise
	/// t2 is passed twice to ListContainsString together with FirstId's peer list from
	/// mutexPeersByWork. The indexer throws if FirstId has no entry, so every id in workTargets
	/// needs a key.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class MutexPeerTargetTest : FSharpFunc<string, bool>
	{
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;
		public string FirstId;

		[DebuggerNonUserCode]
		internal MutexPeerTargetTest(Dictionary<string, FSharpList<string>> mutexPeersByWork, string t1)
        {
			this.mutexPeersByWork = mutexPeersByWork;
			this.FirstId = t1;
		}

		public override bool Invoke(string t2)
		{
            if (!string.Equals(this.FirstId, t2))
            {
                return VendorUserFbIr.ListContainsString<string>(t2, t2, this.mutexPeersByWork[this.FirstId]);
            }

            return false;
		}
	}

	/// <summary>
	/// For one target t1, scans workTargets for a different target t2 that the peer-list test
	/// accepts. The nested scans make the cost quadratic in the number of targets.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class WorkTargetMutexTest : FSharpFunc<string, bool>
	{
		public Dictionary<string, FSharpList<string>> mutexPeersByWork;

		public FSharpList<string> workTargets;

        [DebuggerNonUserCode]
		internal WorkTargetMutexTest(Dictionary<string, FSharpList<string>> mutexPeersByWork, FSharpList<string> workTargets)
		{
			this.mutexPeersByWork = mutexPeersByWork;
			this.workTargets = workTargets;
		}

		public override bool Invoke(string t1)
		{
			return ListModule.Exists(new MutexPeerTargetTest(mutexPeersByWork, t1), workTargets);
		}
	}

	/// <summary>
	/// Tests whether a target id is listed in the captured zone's Members, through
	/// ListContainsString.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class ZoneMemberTest : FSharpFunc<string, bool>
	{
		public Melronor.Ir.IrZoneMutex ZoneMutex;

		[DebuggerNonUserCode]
		internal ZoneMemberTest(Melronor.Ir.IrZoneMutex zm)
		{
			this.ZoneMutex = zm;
		}

		public override bool Invoke(string tid)
		{
			FSharpList<string> a = ZoneMutex.Members;
			return VendorUserFbIr.ListContainsString<string>(tid, tid, a);
		}
	}

    /// <summary>
    /// Counts how many of the targets are members of zm and reports true when that count is above
    /// the capacity. A negative capacity is clamped to 0 first. Examples: 3 members against
    /// capacity 2 gives 3 &gt; 2, true. 1 member against capacity -1 is clamped to 0, so 1 &gt; 0,
    /// true. A zone with no member among the targets always returns false, whatever its capacity.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class ZoneOverCapacityTest : FSharpFunc<Melronor.Ir.IrZoneMutex, bool>
	{
		public FSharpList<string> workTargets;

		[DebuggerNonUserCode]
		internal ZoneOverCapacityTest(FSharpList<string> workTargets)
		{
			this.workTargets = workTargets;
		}

		public override bool Invoke(Melronor.Ir.IrZoneMutex zm)
		{
			int a = ListModule.Filter<string>(new ZoneMemberTest(zm), workTargets).Length;
			if (a > 0)
            {
                int c = a;
                int b = zm.Capacity;
                int d;
                if (0 < b)
                {
                    d = b;
                }
                else
                {
                    d = 0;
                }

                return c > d;
            }

            return false;
        }
	}

	/// <summary>
	/// Two-argument form of vbAnd, so a fold or reduce can call it with both trees at once instead
	/// of through a curried chain. Instance is shared, since the closure captures nothing.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class BoolTreeAndOperator2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
	{
		[DebuggerNonUserCode]
		internal BoolTreeAndOperator2()
        {
        }

		public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
		{
			return VendorUserFbIr.vbAnd(a, b);
		}

		internal static readonly BoolTreeAndOperator2 Instance = new BoolTreeAndOperator2();
	}

	/// <summary>
	/// Forwards an int straight to the captured function, which is the one Outer returned for the
	/// string argument.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class InnerStringFromIntClosure : FSharpFunc<int, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
		internal InnerStringFromIntClosure(FSharpFunc<int, string> clo2)
		{
			this.Inner = clo2;
		}

		public override string Invoke(int arg20)
		{
			return Inner.Invoke(arg20);
		}
	}

	/// <summary>
	/// Curried wrapper for a string-then-int function: applying the string calls Outer once, and
	/// the int step is handed to InnerStringFromIntClosure. Applying both arguments therefore gives
	/// the same result as calling Outer directly.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class OuterStringIntCurry : FSharpFunc<string, FSharpFunc<int, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        [DebuggerNonUserCode]
		internal OuterStringIntCurry(FSharpFunc<string, FSharpFunc<int, string>> clo1)
        {
			this.Outer = clo1;
		}

		public override FSharpFunc<int, string> Invoke(string arg10)
        {
			FSharpFunc<int, string> closure = this.Outer.Invoke(arg10);
			return new VendorUserFbIr.InnerStringFromIntClosure(closure);
		}
	}

    /// <summary>
    /// Same forwarding step as InnerStringFromIntClosure, used by the int-then-int wrapper.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class InnerStringFromIntInvoker : FSharpFunc<int, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, string> Inner;

		[DebuggerNonUserCode]
		internal InnerStringFromIntInvoker(FSharpFunc<int, string> clo2)
        {
			this.Inner = clo2;
		}

		public override string Invoke(int arg20)
        {
			return Inner.Invoke(arg20);
		}
	}

    /// <summary>
    /// Curried wrapper with an int as first argument: Outer is applied to arg10, and the function
    /// it returns is wrapped in InnerStringFromIntInvoker.
    /// </summary>
    [Serializable]
	[CompilerGenerated]
	internal sealed class OuterStringIntCurryFirst : FSharpFunc<int, FSharpFunc<int, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<int, string>> Outer;

		[DebuggerNonUserCode]
		internal OuterStringIntCurryFirst(FSharpFunc<int, FSharpFunc<int, string>> clo1)
        {
			this.Outer = clo1;
		}

		public override FSharpFunc<int, string> Invoke(int arg10)
        {
			FSharpFunc<int, string> closure = this.Outer.Invoke(arg10);
			return new VendorUserFbIr.InnerStringFromIntInvoker(closure);
		}
	}

	/// <summary>
	/// Forwarding step for OuterStringIntBinder. It passes the int to Inner unchanged.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class InnerStringFromIntBinder : FSharpFunc<int, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
		internal InnerStringFromIntBinder(FSharpFunc<int, string> clo2)
		{
			this.Inner = clo2;
		}

		public override string Invoke(int arg20)
        {
			return Inner.Invoke(arg20);
		}
	}

	/// <summary>
	/// A third string-then-int wrapper with the same shape as OuterStringIntCurry: Outer is
	/// evaluated once per string, and its result is wrapped in InnerStringFromIntBinder.
	/// </summary>
	[Serializable]
	[CompilerGenerated]
	internal sealed class OuterStringIntBinder : FSharpFunc<string, FSharpFunc<int, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        [DebuggerNonUserCode]
		internal OuterStringIntBinder(FSharpFunc<string, FSharpFunc<int, string>> clo1)
        {
			this.Outer = clo1;
		}

		public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> closure = this.Outer.Invoke(arg10);
            return new VendorUserFbIr.InnerStringFromIntBinder(closure);
		}
	}
}
