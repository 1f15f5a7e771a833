/*
 * Computes the effective safety interlocks of a work: its own interlock specs plus those attached
 * to call bindings of works that call it, followed transitively through callers and, inside flows
 * that hold ranges (a command or target work paired with a different observe work), through
 * predecessor edges too. effectiveWorkInterlocks caches results per project object and work id and
 * delegates to computeEffectiveWorkInterlocks. That method first gathers the edges lying on paths
 * inside each range, then runs the recursive collectInterlocks walk. Every spec found passes
 * through addInterlock, which keeps one entry per scope and expression in first-seen order.
 */
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melronor.Ir;

[CompilationMapping(SourceConstructFlags.Module)]
public static class IrSafetyInterlock
{
	/// <summary>
	/// Keyed weakly by project instance, so a project's entries go away once the project itself is
	/// collected; the inner dictionary maps work id to its computed list. Nothing here removes or
	/// refreshes entries, so a project object changed after its first lookup keeps returning the
	/// old results.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Value)]
	internal static ConditionalWeakTable<ControlProjectIr, ConcurrentDictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>> interlockCache { get; } =
		new ConditionalWeakTable<ControlProjectIr, ConcurrentDictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>();

	/// <summary>
	/// Builds the dedup scope for an interlock. For example, system Press with flow root gives
	/// "Press", while flow Load gives "Press.Load".
	/// </summary>
	internal static string scopeKeyOf(IrWork sw)
	{
		if (string.Equals(sw.FlowName, "root"))
		{
			return sw.SystemName;
		}
		return sw.SystemName + "." + sw.FlowName;
	}

	/// <summary>
	/// Deduplicates on (scope of scopeWork, Expr), using seen to map each key to its index in acc
	/// so output keeps first-seen order. The first entry keeps its work, expression and source; a
	/// later duplicate only contributes its reason, and only when the kept entry has none.
	/// </summary>
	internal static void addInterlock(List<Tuple<IrWork, IrInterlockSpec>> acc, Dictionary<Tuple<string, string>, int> seen, IrWork scopeWork, IrInterlockSpec ilk)
	{
		string scope = scopeKeyOf(scopeWork);
		string name = ilk.Expr;
		Tuple<string, string> key = new Tuple<string, string>(scope, name);
		// A duplicate never adds a row, so the same expression reached through several callers in
		// one scope appears once.
		if (seen.TryGetValue(key, out var index))
		{
			Tuple<IrWork, IrInterlockSpec> existing = acc[index];
			IrWork existingWork = existing.Item1;
			IrInterlockSpec existingSpec = existing.Item2;
			if (existingSpec.ReasonOpt == null && ilk.ReasonOpt != null)
			{
				acc[index] = new Tuple<IrWork, IrInterlockSpec>(existingWork, new IrInterlockSpec(existingSpec.Expr, existingSpec.SourceExpr, ilk.ReasonOpt));
			}
		}
		else
		{
			// The index is recorded before Add, so it equals the position the new tuple gets.
			seen[key] = acc.Count;
			acc.Add(new Tuple<IrWork, IrInterlockSpec>(scopeWork, ilk));
		}
	}

	/// <summary>
	/// Decides whether a caller's call bindings count toward the target. Outside v2, with an empty
	/// active set, or within one system, every caller counts. Otherwise an explicit role decides
	/// alone; without a role, the caller counts if its system is in the active set or it is a
	/// passive system.
	/// </summary>
	internal static bool callerReaches(ControlProjectIr ir, bool isV2, FSharpSet<string> activeSet, IrWork caller, IrWork target)
	{
		if (!isV2 || activeSet.IsEmpty || string.Equals(caller.SystemName, target.SystemName))
		{
			return true;
		}
		FSharpOption<RelativeSystemRole> role = MapModule.TryFind(caller.SystemName, ir.SystemRoles);
		if (role != null)
		{
			// Role tags 0, 2 and 3 admit the caller; every other tag rejects it, even when the
			// system is also in the active set.
			switch (role.Value.Tag)
			{
			case 0:
			case 2:
			case 3:
				return true;
			default:
				return false;
			}
		}
		if (SetModule.Contains(caller.SystemName, activeSet))
		{
			return true;
		}
		return caller.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// True when the system and flow contain a range, found either in the project's API rounds or
	/// in any work's call bindings. In both checks the command or target work is matched on flow
	/// name only, and the system name is taken from the round or call binding.
	/// </summary>
	internal static bool hasRangeInFlow(ControlProjectIr ir, string sysName, string flowName)
	{
		if (ListModule.Exists(new IrSafetyInterlock.RoundInSystemFlow(ir, sysName, flowName), ir.ApiRounds))
		{
			return true;
		}
		return ListModule.Exists(new IrSafetyInterlock.WorkHasRangeCall(ir, sysName, flowName), ir.Works);
	}

	/// <summary>
	/// Finds the edges lying on some path from entryId to obsId inside ew's system instance and
	/// flow, and adds each (source, target) pair of them to pairs. It runs a forward breadth-first
	/// search from the entry and a backward one from the observe work, then keeps edge pairs whose
	/// both ends were reached both ways. Example: edges A→B, B→C, B→D with entry A and observe C
	/// give forward {A,B,C,D} and backward {C,B,A}, so pairs (A,B) and (B,C) are added and (B,D) is
	/// not.
	/// </summary>
	internal static void collectRangeInteriorPairs(ControlProjectIr ir, HashSet<Tuple<string, string>> pairs, string entryId, string obsId, IrWork ew, Unit unitVar)
	{
		// Ids of every work sharing ew's system instance and flow; the searches never step to
		// endpoints outside this set.
		FSharpSet<string> flowIds = new FSharpSet<string>(ListModule.Map(IrSafetyInterlock.WorkId.Instance, ListModule.Filter(new IrSafetyInterlock.SameSystemFlow(ew), ir.Works)));
		// Only non-reset, non-self-cycle edge groups with at least one source in the flow take
		// part.
		FSharpList<IrEdgeGroup> edges = ListModule.Filter(new IrSafetyInterlock.EdgeGroupInFlow(flowIds), ir.Edges);
		HashSet<string> forward = new HashSet<string>(StringComparer.Ordinal);
		Queue<string> queue = new Queue<string>();
		// The entry id joins the forward set without a flowIds check.
		if (forward.Add(entryId))
		{
			queue.Enqueue(entryId);
		}
		while (queue.Count > 0)
		{
			string current = queue.Dequeue();
			// Stops expanding at the observe work, so paths running past the end of the range are
			// not followed.
			if (string.Equals(current, obsId))
			{
				continue;
			}
			for (FSharpList<IrEdgeGroup> edgeNode = edges; edgeNode.TailOrNull != null; edgeNode = edgeNode.TailOrNull)
			{
				IrEdgeGroup edge = edgeNode.HeadOrDefault;
				if (!ListModule.Exists(new IrSafetyInterlock.SourceIs(current), edge.Sources))
				{
					continue;
				}
				for (FSharpList<EndpointItem> targetNode = edge.Targets; targetNode.TailOrNull != null; targetNode = targetNode.TailOrNull)
				{
					EndpointItem targetEndpoint = targetNode.HeadOrDefault;
					// Add returning false means the id was already reached, which keeps cycles
					// from re-queuing nodes.
					if (SetModule.Contains(targetEndpoint.Ref, flowIds) && forward.Add(targetEndpoint.Ref))
					{
						queue.Enqueue(targetEndpoint.Ref);
					}
				}
			}
		}
		HashSet<string> backward = new HashSet<string>(StringComparer.Ordinal);
		Queue<string> queue2 = new Queue<string>();
		if (backward.Add(obsId))
		{
			queue2.Enqueue(obsId);
		}
		while (queue2.Count > 0)
		{
			string current = queue2.Dequeue();
			// Mirrors the forward stop: the backward search does not expand past the entry.
			if (string.Equals(current, entryId))
			{
				continue;
			}
			for (FSharpList<IrEdgeGroup> edgeNode = edges; edgeNode.TailOrNull != null; edgeNode = edgeNode.TailOrNull)
			{
				IrEdgeGroup edge = edgeNode.HeadOrDefault;
				if (!ListModule.Exists(new IrSafetyInterlock.TargetIs(current), edge.Targets))
				{
					continue;
				}
				for (FSharpList<EndpointItem> sourceNode = edge.Sources; sourceNode.TailOrNull != null; sourceNode = sourceNode.TailOrNull)
				{
					EndpointItem sourceEndpoint = sourceNode.HeadOrDefault;
					if (SetModule.Contains(sourceEndpoint.Ref, flowIds) && backward.Add(sourceEndpoint.Ref))
					{
						queue2.Enqueue(sourceEndpoint.Ref);
					}
				}
			}
		}
		for (FSharpList<IrEdgeGroup> edgeNode = edges; edgeNode.TailOrNull != null; edgeNode = edgeNode.TailOrNull)
		{
			IrEdgeGroup edge = edgeNode.HeadOrDefault;
			for (FSharpList<EndpointItem> sourceNode = edge.Sources; sourceNode.TailOrNull != null; sourceNode = sourceNode.TailOrNull)
			{
				EndpointItem sourceEndpoint = sourceNode.HeadOrDefault;
				for (FSharpList<EndpointItem> targetNode = edge.Targets; targetNode.TailOrNull != null; targetNode = targetNode.TailOrNull)
				{
					EndpointItem targetEndpoint = targetNode.HeadOrDefault;
					// Requiring both ends in both sets keeps only edges between nodes that are
					// reachable from the entry and can still reach the observe work.
					if (forward.Contains(sourceEndpoint.Ref) && backward.Contains(sourceEndpoint.Ref) && forward.Contains(targetEndpoint.Ref) && backward.Contains(targetEndpoint.Ref))
					{
						pairs.Add(new Tuple<string, string>(sourceEndpoint.Ref, targetEndpoint.Ref));
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds range-interior pairs for one entry/observe pair. Nothing is added when the two ids are
	/// equal, when either id has no work, or when the works differ in system instance or flow.
	/// </summary>
	internal static void addRangeInteriorPairs(ControlProjectIr ir, HashSet<Tuple<string, string>> pairs, FSharpMap<string, IrWork> workById, string entryId, string obsId)
	{
		if (string.Equals(entryId, obsId))
		{
			return;
		}
		FSharpOption<IrWork> entryWork = MapModule.TryFind(entryId, workById);
		FSharpOption<IrWork> obsWork = MapModule.TryFind(obsId, workById);
		if (entryWork != null && obsWork != null)
		{
			IrWork observed = obsWork.Value;
			IrWork entry = entryWork.Value;
			if (string.Equals(entry.SystemInstanceId, observed.SystemInstanceId) && string.Equals(entry.FlowName, observed.FlowName))
			{
				IrSafetyInterlock.collectRangeInteriorPairs(ir, pairs, entryId, obsId, entry, null);
			}
		}
	}

	/// <summary>
	/// Depth-first walk that adds interlocks inherited by target. It first adds the interlocks of
	/// every reaching caller's call bindings that name target and recurses into that caller. Then
	/// for a passive target it recurses into passive predecessors across range-interior edges, and
	/// for any other target into active predecessors along incoming edges, the latter only when the
	/// target's flow has a range.
	/// </summary>
	internal static void collectInterlocks(ControlProjectIr ir, List<Tuple<IrWork, IrInterlockSpec>> acc, Dictionary<Tuple<string, string>, int> seen, bool isV2, FSharpSet<string> activeSet, HashSet<Tuple<string, string>> rangeInteriorPredPairs, HashSet<string> visited, IrWork target)
	{
		// visited is shared across the whole walk, so each work is expanded once; this ends cycles
		// among callers and edges and keeps repeated recursive calls cheap.
		if (!visited.Add(target.Id))
		{
			return;
		}
		for (FSharpList<IrWork> workNode = ir.Works; workNode.TailOrNull != null; workNode = workNode.TailOrNull)
		{
			IrWork caller = workNode.HeadOrDefault;
			if (callerReaches(ir, isV2, activeSet, caller, target))
			{
				for (FSharpList<IrCallSpec> callNode = caller.CallBindings; callNode.TailOrNull != null; callNode = callNode.TailOrNull)
				{
					IrCallSpec call = callNode.HeadOrDefault;
					// A binding names target when its TargetWorkId equals the target's Id or
					// QualifiedId, or when both its target system name equals the target's system
					// name and its TargetWorkId equals the target's SourceName.
					if (!(string.Equals(target.Id, call.TargetWorkId) || string.Equals(target.QualifiedId, call.TargetWorkId)) && (!string.Equals(target.SystemName, call.TargetSystemName) || !string.Equals(target.SourceName, call.TargetWorkId)))
					{
						continue;
					}
					for (FSharpList<IrInterlockSpec> interlockNode = call.Interlocks; interlockNode.TailOrNull != null; interlockNode = interlockNode.TailOrNull)
					{
						IrInterlockSpec interlock = interlockNode.HeadOrDefault;
						// Interlocks are scoped to the caller, not to target, so the same
						// expression bound by callers in different scopes stays as separate
						// entries.
						IrSafetyInterlock.addInterlock(acc, seen, caller, interlock);
					}
					// Recursing into the caller adds what the caller itself inherits; the visited
					// set makes repeated matches from the same caller return at once.
					IrSafetyInterlock.collectInterlocks(ir, acc, seen, isV2, activeSet, rangeInteriorPredPairs, visited, caller);
				}
			}
		}
		// Passive targets climb only along edges that lie inside a range; reset and explicit-reset
		// edges are skipped in both branches.
		if (target.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer))
		{
			for (FSharpList<IrEdgeGroup> edgeNode = ir.Edges; edgeNode.TailOrNull != null; edgeNode = edgeNode.TailOrNull)
			{
				IrEdgeGroup edge = edgeNode.HeadOrDefault;
				if (edge.IsReset || edge.IsExplicitReset || !ListModule.Exists(new IrSafetyInterlock.PassiveTargetEndpoint(target), edge.Targets))
				{
					continue;
				}
				for (FSharpList<EndpointItem> sourceNode = edge.Sources; sourceNode.TailOrNull != null; sourceNode = sourceNode.TailOrNull)
				{
					EndpointItem source = sourceNode.HeadOrDefault;
					// Only sources whose edge into this target was found inside some range count
					// as predecessors.
					if (!rangeInteriorPredPairs.Contains(new Tuple<string, string>(source.Ref, target.Id)))
					{
						continue;
					}
					// The predecessor must have the source's id, share the target's system
					// instance and flow, and be passive.
					FSharpOption<IrWork> predecessor = ListModule.TryFind(new IrSafetyInterlock.PassivePredecessor(target, source), ir.Works);
					if (predecessor != null)
					{
						IrSafetyInterlock.collectInterlocks(ir, acc, seen, isV2, activeSet, rangeInteriorPredPairs, visited, predecessor.Value);
					}
				}
			}
		}
		else
		{
			// Non-passive targets inherit from edge predecessors only when their system and flow
			// contain a range; otherwise only callers contribute.
			if (!IrSafetyInterlock.hasRangeInFlow(ir, target.SystemName, target.FlowName))
			{
				return;
			}
			for (FSharpList<IrEdgeGroup> edgeNode = ir.Edges; edgeNode.TailOrNull != null; edgeNode = edgeNode.TailOrNull)
			{
				IrEdgeGroup edge = edgeNode.HeadOrDefault;
				if (edge.IsReset || edge.IsExplicitReset || !ListModule.Exists(new IrSafetyInterlock.ActiveTargetEndpoint(target), edge.Targets))
				{
					continue;
				}
				for (FSharpList<EndpointItem> sourceNode = edge.Sources; sourceNode.TailOrNull != null; sourceNode = sourceNode.TailOrNull)
				{
					EndpointItem source = sourceNode.HeadOrDefault;
					// The predecessor must share the target's system instance and flow and be an
					// active system; any other kind is not followed.
					FSharpOption<IrWork> predecessor = ListModule.TryFind(new IrSafetyInterlock.ActivePredecessor(target, source), ir.Works);
					if (predecessor != null)
					{
						IrSafetyInterlock.collectInterlocks(ir, acc, seen, isV2, activeSet, rangeInteriorPredPairs, visited, predecessor.Value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the uncached result for w. Its own interlocks go in first, scoped to w, so they win
	/// dedup against inherited ones with the same expression. It then builds the range-interior
	/// edge pairs from every API round and from every call binding that names an observe work
	/// different from its target, and finally runs the inheritance walk starting at w.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	internal static FSharpList<Tuple<IrWork, IrInterlockSpec>> computeEffectiveWorkInterlocks(ControlProjectIr ir, IrWork w)
	{
		List<Tuple<IrWork, IrInterlockSpec>> acc = new List<Tuple<IrWork, IrInterlockSpec>>();
		Dictionary<Tuple<string, string>, int> seen = new Dictionary<Tuple<string, string>, int>();
		for (FSharpList<IrInterlockSpec> interlockNode = w.Interlocks; interlockNode.TailOrNull != null; interlockNode = interlockNode.TailOrNull)
		{
			IrInterlockSpec interlock = interlockNode.HeadOrDefault;
			IrSafetyInterlock.addInterlock(acc, seen, w, interlock);
		}
		// Only this exact language version string turns on the caller filtering in callerReaches.
		bool isV2 = string.Equals(ir.LanguageVersion, "ds2/v2");
		FSharpSet<string> activeSet = new FSharpSet<string>(ir.ActiveSystems);
		HashSet<Tuple<string, string>> rangeInteriorPredPairs = new HashSet<Tuple<string, string>>();
		// Id-to-work lookup used by addRangeInteriorPairs to resolve both ends of each range.
		FSharpMap<string, IrWork> workById = MapModule.OfList(ListModule.Map(IrSafetyInterlock.WorkByIdPair.Instance, ir.Works));
		for (FSharpList<IrApiRound> roundNode = ir.ApiRounds; roundNode.TailOrNull != null; roundNode = roundNode.TailOrNull)
		{
			IrApiRound round = roundNode.HeadOrDefault;
			IrSafetyInterlock.addRangeInteriorPairs(ir, rangeInteriorPredPairs, workById, round.CommandWorkId, round.ObserveWorkId);
		}
		for (FSharpList<IrWork> workNode = ir.Works; workNode.TailOrNull != null; workNode = workNode.TailOrNull)
		{
			IrWork work = workNode.HeadOrDefault;
			for (FSharpList<IrCallSpec> callNode = work.CallBindings; callNode.TailOrNull != null; callNode = callNode.TailOrNull)
			{
				IrCallSpec call = callNode.HeadOrDefault;
				FSharpOption<string> observed = call.ObserveWorkIdOpt;
				if (observed != null)
				{
					// A call whose observe work is its own target forms no range, and
					// addRangeInteriorPairs would skip it anyway.
					if (!string.Equals(observed.Value, call.TargetWorkId))
					{
						string obsId = observed.Value;
						IrSafetyInterlock.addRangeInteriorPairs(ir, rangeInteriorPredPairs, workById, call.TargetWorkId, obsId);
					}
				}
			}
		}
		HashSet<string> visited = new HashSet<string>(StringComparer.Ordinal);
		// Starts with an empty visited set, so w itself is marked first and no edge or caller loop
		// re-enters it.
		IrSafetyInterlock.collectInterlocks(ir, acc, seen, isV2, activeSet, rangeInteriorPredPairs, visited, w);
		// Order is w's own interlocks followed by inherited ones in walk order.
		return SeqModule.ToList(acc);
	}

	/// <summary>The work's own interlocks and those inherited from its callers, cached per project and work id.</summary>
	public static FSharpList<Tuple<IrWork, IrInterlockSpec>> effectiveWorkInterlocks(ControlProjectIr ir, IrWork w)
	{
		// Creates the empty per-project dictionary on the first lookup for this project instance.
		ConcurrentDictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> cache = interlockCache.GetValue(ir, CacheFactory.Invoke);
		// Keyed by w.Id only, so a later call with another work object carrying the same id
		// returns the first result. Under concurrent first calls GetOrAdd may run the computation
		// more than once, but only one result is stored.
		return cache.GetOrAdd(w.Id, new CachedComputation(ir, w).Invoke);
	}

	/// <summary>
	/// Matches the work that is round r's command work and lies in flowName; the work's system is
	/// not compared.
	/// </summary>
	[Serializable]
	internal sealed class RoundEntryInFlow : FSharpFunc<IrWork, bool>
	{
		public string flowName;

		public IrApiRound r;

		[DebuggerNonUserCode]
		internal RoundEntryInFlow(string flowName, IrApiRound r)
		{
			this.flowName = flowName;
			this.r = r;
		}

		public override bool Invoke(IrWork rw)
		{
			if (string.Equals(rw.Id, r.CommandWorkId))
			{
				return string.Equals(rw.FlowName, flowName);
			}
			return false;
		}
	}

	/// <summary>
	/// Matches a round of sysName whose command and observe works differ and whose command work is
	/// in flowName.
	/// </summary>
	[Serializable]
	internal sealed class RoundInSystemFlow : FSharpFunc<IrApiRound, bool>
	{
		public ControlProjectIr ir;

		public string sysName;

		public string flowName;

		[DebuggerNonUserCode]
		internal RoundInSystemFlow(ControlProjectIr ir, string sysName, string flowName)
		{
			this.ir = ir;
			this.sysName = sysName;
			this.flowName = flowName;
		}

		public override bool Invoke(IrApiRound r)
		{
			if (string.Equals(r.SystemName, sysName) && !string.Equals(r.CommandWorkId, r.ObserveWorkId))
			{
				return ListModule.Exists(new IrSafetyInterlock.RoundEntryInFlow(flowName, r), ir.Works);
			}
			return false;
		}
	}

	/// <summary>
	/// Matches the work that is the call binding's target and lies in flowName.
	/// </summary>
	[Serializable]
	internal sealed class CallTargetInFlow : FSharpFunc<IrWork, bool>
	{
		public string flowName;

		public IrCallSpec cb;

		[DebuggerNonUserCode]
		internal CallTargetInFlow(string flowName, IrCallSpec cb)
		{
			this.flowName = flowName;
			this.cb = cb;
		}

		public override bool Invoke(IrWork rw)
		{
			if (string.Equals(rw.Id, cb.TargetWorkId))
			{
				return string.Equals(rw.FlowName, flowName);
			}
			return false;
		}
	}

	/// <summary>
	/// Matches a call binding into sysName whose observe work differs from its target work, with
	/// the target work lying in flowName.
	/// </summary>
	[Serializable]
	internal sealed class CallRangeInSystemFlow : FSharpFunc<IrCallSpec, bool>
	{
		public ControlProjectIr ir;

		public string sysName;

		public string flowName;

		[DebuggerNonUserCode]
		internal CallRangeInSystemFlow(ControlProjectIr ir, string sysName, string flowName)
		{
			this.ir = ir;
			this.sysName = sysName;
			this.flowName = flowName;
		}

		public override bool Invoke(IrCallSpec cb)
		{
			if (string.Equals(cb.TargetSystemName, sysName))
			{
				FSharpOption<string> observed = cb.ObserveWorkIdOpt;
				if (observed != null && !string.Equals(observed.Value, cb.TargetWorkId))
				{
					return ListModule.Exists(new IrSafetyInterlock.CallTargetInFlow(flowName, cb), ir.Works);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True when any call binding of the work forms a range into the given system and flow.
	/// </summary>
	[Serializable]
	internal sealed class WorkHasRangeCall : FSharpFunc<IrWork, bool>
	{
		public ControlProjectIr ir;

		public string sysName;

		public string flowName;

		[DebuggerNonUserCode]
		internal WorkHasRangeCall(ControlProjectIr ir, string sysName, string flowName)
		{
			this.ir = ir;
			this.sysName = sysName;
			this.flowName = flowName;
		}

		public override bool Invoke(IrWork cw)
		{
			return ListModule.Exists(new IrSafetyInterlock.CallRangeInSystemFlow(ir, sysName, flowName), cw.CallBindings);
		}
	}

	/// <summary>
	/// Shared stateless instance mapping a work to its (Id, work) pair for building the id map.
	/// </summary>
	[Serializable]
	internal sealed class WorkByIdPair : FSharpFunc<IrWork, Tuple<string, IrWork>>
	{
		internal static readonly IrSafetyInterlock.WorkByIdPair Instance;

		[DebuggerNonUserCode]
		internal WorkByIdPair()
		{
		}

		public override Tuple<string, IrWork> Invoke(IrWork x)
		{
			return new Tuple<string, IrWork>(x.Id, x);
		}

		static WorkByIdPair()
		{
			IrSafetyInterlock.WorkByIdPair.Instance = new IrSafetyInterlock.WorkByIdPair();
		}
	}

	[Serializable]
	internal sealed class WorkId : FSharpFunc<IrWork, string>
	{
		internal static readonly IrSafetyInterlock.WorkId Instance;

		[DebuggerNonUserCode]
		internal WorkId()
		{
		}

		public override string Invoke(IrWork x)
		{
			return x.Id;
		}

		static WorkId()
		{
			IrSafetyInterlock.WorkId.Instance = new IrSafetyInterlock.WorkId();
		}
	}

	/// <summary>
	/// Matches works in the same system instance and flow as ew; system instance, not system name,
	/// is compared.
	/// </summary>
	[Serializable]
	internal sealed class SameSystemFlow : FSharpFunc<IrWork, bool>
	{
		public IrWork ew;

		[DebuggerNonUserCode]
		internal SameSystemFlow(IrWork ew)
		{
			this.ew = ew;
		}

		public override bool Invoke(IrWork x)
		{
			if (string.Equals(x.SystemInstanceId, ew.SystemInstanceId))
			{
				return string.Equals(x.FlowName, ew.FlowName);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class EndpointInFlow : FSharpFunc<EndpointItem, bool>
	{
		public FSharpSet<string> flowIds;

		[DebuggerNonUserCode]
		internal EndpointInFlow(FSharpSet<string> flowIds)
		{
			this.flowIds = flowIds;
		}

		public override bool Invoke(EndpointItem s)
		{
			return SetModule.Contains(s.Ref, flowIds);
		}
	}

	/// <summary>
	/// Keeps an edge group with at least one source in the flow; targets are filtered later by the
	/// searches against flowIds.
	/// </summary>
	[Serializable]
	internal sealed class EdgeGroupInFlow : FSharpFunc<IrEdgeGroup, bool>
	{
		public FSharpSet<string> flowIds;

		[DebuggerNonUserCode]
		internal EdgeGroupInFlow(FSharpSet<string> flowIds)
		{
			this.flowIds = flowIds;
		}

		public override bool Invoke(IrEdgeGroup ed)
		{
			if (!ed.IsReset && !ed.IsExplicitReset && !ed.IsSelfCycle)
			{
				return ListModule.Exists(new IrSafetyInterlock.EndpointInFlow(flowIds), ed.Sources);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class SourceIs : FSharpFunc<EndpointItem, bool>
	{
		public string cur;

		[DebuggerNonUserCode]
		internal SourceIs(string cur)
		{
			this.cur = cur;
		}

		public override bool Invoke(EndpointItem s)
		{
			return string.Equals(s.Ref, cur);
		}
	}

	[Serializable]
	internal sealed class TargetIs : FSharpFunc<EndpointItem, bool>
	{
		public string cur;

		[DebuggerNonUserCode]
		internal TargetIs(string cur)
		{
			this.cur = cur;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, cur);
		}
	}

	[Serializable]
	internal sealed class PassiveTargetEndpoint : FSharpFunc<EndpointItem, bool>
	{
		public IrWork target;

		[DebuggerNonUserCode]
		internal PassiveTargetEndpoint(IrWork target)
		{
			this.target = target;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, target.Id);
		}
	}

	/// <summary>
	/// Same match as ActivePredecessor except the candidate must be a passive system.
	/// </summary>
	[Serializable]
	internal sealed class PassivePredecessor : FSharpFunc<IrWork, bool>
	{
		public IrWork target;

		public EndpointItem src;

		[DebuggerNonUserCode]
		internal PassivePredecessor(IrWork target, EndpointItem src)
		{
			this.target = target;
			this.src = src;
		}

		public override bool Invoke(IrWork pw)
		{
			if (string.Equals(pw.Id, src.Ref) && string.Equals(pw.SystemInstanceId, target.SystemInstanceId) && string.Equals(pw.FlowName, target.FlowName))
			{
				return pw.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class ActiveTargetEndpoint : FSharpFunc<EndpointItem, bool>
	{
		public IrWork target;

		[DebuggerNonUserCode]
		internal ActiveTargetEndpoint(IrWork target)
		{
			this.target = target;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, target.Id);
		}
	}

	/// <summary>
	/// Finds the edge source's work in the target's system instance and flow, accepted only when it
	/// is an active system.
	/// </summary>
	[Serializable]
	internal sealed class ActivePredecessor : FSharpFunc<IrWork, bool>
	{
		public IrWork target;

		public EndpointItem src;

		[DebuggerNonUserCode]
		internal ActivePredecessor(IrWork target, EndpointItem src)
		{
			this.target = target;
			this.src = src;
		}

		public override bool Invoke(IrWork pw)
		{
			if (string.Equals(pw.Id, src.Ref) && string.Equals(pw.SystemInstanceId, target.SystemInstanceId) && string.Equals(pw.FlowName, target.FlowName))
			{
				return pw.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class CacheLookup : FSharpFunc<FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>, FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string key;

		[DebuggerNonUserCode]
		internal CacheLookup(string key)
		{
			this.key = key;
		}

		public override FSharpOption<FSharpList<Tuple<IrWork, IrInterlockSpec>>> Invoke(FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> table)
		{
			return MapModule.TryFind(key, table);
		}
	}

	/// <summary>
	/// Value factory for interlockCache; the project argument is ignored and each project gets a
	/// fresh ordinal-keyed dictionary.
	/// </summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.Closure)]
	internal static class CacheFactory
	{
		internal static ConcurrentDictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> Invoke(ControlProjectIr _arg1)
		{
			return new ConcurrentDictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(StringComparer.Ordinal);
		}
	}

	[Serializable]
	internal sealed class InterlockName : FSharpFunc<IrInterlockSpec, string>
	{
		internal static readonly IrSafetyInterlock.InterlockName Instance;

		[DebuggerNonUserCode]
		internal InterlockName()
		{
		}

		public override string Invoke(IrInterlockSpec i)
		{
			return i.Expr;
		}

		static InterlockName()
		{
			IrSafetyInterlock.InterlockName.Instance = new IrSafetyInterlock.InterlockName();
		}
	}

	/// <summary>
	/// Captures the project and work for GetOrAdd; the key passed to Invoke is ignored and the
	/// captured work is used instead.
	/// </summary>
	[Serializable]
	[CompilationMapping(SourceConstructFlags.Closure)]
	internal sealed class CachedComputation
	{
		public ControlProjectIr ir;

		public IrWork w;

		public CachedComputation(ControlProjectIr ir, IrWork w)
		{
			this.ir = ir;
			this.w = w;
		}

		internal FSharpList<Tuple<IrWork, IrInterlockSpec>> Invoke(string _arg2)
		{
			return IrSafetyInterlock.computeEffectiveWorkInterlocks(ir, w);
		}
	}
}
