/*
 * Supplies the small function objects that the TypedPlcIr code hands to F# list, set and map
 * operations when it builds guard expressions for reset edge groups and decides which works or
 * edge groups clash. Curry wrappers expose multi-argument int and string functions one argument at
 * a time. The reference builders turn reserved names into BOOL bound references, and
 * EdgeGroupGuard folds those references into one OR or AND guard. The conflict predicates share
 * one context of work lookup, mutex peers, passive peers, indexed zones and uid ranks, and they
 * nest: ChoiceAllCandidatesCheck runs ChoiceDuplicateCheck against every candidate, and
 * PeerConflictPredicate runs PeerWorkConflictCheck against every candidate id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
	/// <summary>
	/// Applies a three-int function one argument at a time, each stage wrapping the next partial
	/// result, so calling it with a, then b, then c yields the string that FirstStage gives for a,
	/// b and c.
	/// </summary>
	[Serializable]
	internal sealed class PartialIntCurry3 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> FirstStage;

		[DebuggerNonUserCode]
		internal PartialIntCurry3(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> firstStage)
		{
			this.FirstStage = firstStage;
		}

		public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
		{
			FSharpFunc<int, FSharpFunc<int, string>> clo2 = FirstStage.Invoke(arg10);
			return new PartialIntCurry2(clo2);
		}
	}

	/// <summary>
	/// Final stage of the int curry chain; it forwards the last int to the stored function
	/// unchanged.
	/// </summary>
	[Serializable]
	internal sealed class IntToStringWrapper2 : FSharpFunc<int, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, string> Body;

		[DebuggerNonUserCode]
		internal IntToStringWrapper2(FSharpFunc<int, string> body)
		{
			this.Body = body;
		}

		public override string Invoke(int arg30)
		{
			return Body.Invoke(arg30);
		}
	}

	/// <summary>
	/// Middle stage of the chain: it applies the second int and wraps the remaining one-int
	/// function in IntToStringWrapper2.
	/// </summary>
	[Serializable]
	internal sealed class PartialIntCurry2 : FSharpFunc<int, FSharpFunc<int, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<int, string>> SecondStage;

		[DebuggerNonUserCode]
		internal PartialIntCurry2(FSharpFunc<int, FSharpFunc<int, string>> secondStage)
		{
			this.SecondStage = secondStage;
		}

		public override FSharpFunc<int, string> Invoke(int arg20)
		{
			FSharpFunc<int, string> clo3 = SecondStage.Invoke(arg20);
			return new IntToStringWrapper2(clo3);
		}
	}

	/// <summary>
	/// Stages a separately stored three-int function in the same way as PartialIntCurry3, also
	/// handing its second stage to PartialIntCurry2.
	/// </summary>
	[Serializable]
	internal sealed class PartialIntCurry3Alt : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> FirstStageAlt;

		[DebuggerNonUserCode]
		internal PartialIntCurry3Alt(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> firstStageAlt)
		{
			this.FirstStageAlt = firstStageAlt;
		}

		public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg10)
		{
			FSharpFunc<int, FSharpFunc<int, string>> clo2 = FirstStageAlt.Invoke(arg10);
			return new PartialIntCurry2(clo2);
		}
	}

	/// <summary>
	/// Filter predicate that keeps a work only when its Id is in eligTrackedWorkIds; matching is by
	/// Id string alone, so two work values with the same Id both pass or both fail.
	/// </summary>
	[Serializable]
	internal sealed class EligibleTrackedWorkFilter : FSharpFunc<IrWork, bool>
	{
		public FSharpSet<string> eligTrackedWorkIds;

		[DebuggerNonUserCode]
		internal EligibleTrackedWorkFilter(FSharpSet<string> eligTrackedWorkIds)
		{
			this.eligTrackedWorkIds = eligTrackedWorkIds;
		}

		public override bool Invoke(IrWork wt)
		{
			return SetModule.Contains(wt.Id, eligTrackedWorkIds);
		}
	}

	/// <summary>
	/// Holds no state, so one shared instance serves every call; it reads only the fifth tuple
	/// element, a name, and ignores the works, the call spec and the other strings.
	/// </summary>
	[Serializable]
	internal sealed class BooleanReferenceBuilder : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>
	{
		internal static readonly BooleanReferenceBuilder SharedInstance = new BooleanReferenceBuilder();

		[DebuggerNonUserCode]
		internal BooleanReferenceBuilder()
		{
		}

		public override ScalarExpression Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg)
		{
			string item5 = tupledArg.Item5;
			return ScalarExpression.NewScalarBoundReference(item5, ScalarKind.BooleanKind, "BOOL");
		}
	}

	[Serializable]
	internal sealed partial class UidRankLookup : FSharpFunc<IrWork, FSharpOption<int>>
	{
		/// <summary>
		/// Looks up a work's rank by Id; a work absent from the map yields None rather than
		/// throwing, so callers have to handle unranked works.
		/// </summary>
		public FSharpMap<string, int> uidRankByWorkId;

		[DebuggerNonUserCode]
		internal UidRankLookup(FSharpMap<string, int> uidRankByWorkId)
		{
			this.uidRankByWorkId = uidRankByWorkId;
		}

		public override FSharpOption<int> Invoke(IrWork w)
		{
			return MapModule.TryFind<string, int>(w.Id, uidRankByWorkId);
		}
	}

	/// <summary>
	/// Chooser over endpoints: an endpoint whose Ref has a reserved name becomes Some BOOL
	/// reference to that name, and any other endpoint yields None (the null return) and is dropped
	/// by List.choose.
	/// </summary>
	[Serializable]
	internal sealed class ReservedRefLookup : FSharpFunc<EndpointItem, FSharpOption<ScalarExpression>>
	{
		public Dictionary<string, string> reserved;

		[DebuggerNonUserCode]
		internal ReservedRefLookup(Dictionary<string, string> reserved)
		{
			this.reserved = reserved;
		}

		public override FSharpOption<ScalarExpression> Invoke(EndpointItem s)
		{
			string item = null;
			if (reserved.TryGetValue(s.Ref, out item))
			{
				return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(item, ScalarKind.BooleanKind, "BOOL"));
			}
			return null;
		}
	}

	/// <summary>
	/// Builds the guard for one edge group from the reserved names of its sources, or returns None
	/// when no guard applies.
	/// </summary>
	[Serializable]
	internal sealed class EdgeGroupGuard : FSharpFunc<IrEdgeGroup, FSharpOption<ScalarExpression>>
	{
		public ControlProjectIr ControlIr;

		public Dictionary<string, string> reserved;

		[DebuggerNonUserCode]
		internal EdgeGroupGuard(ControlProjectIr controlIr, Dictionary<string, string> reserved)
		{
			this.ControlIr = controlIr;
			this.reserved = reserved;
		}

		public override FSharpOption<ScalarExpression> Invoke(IrEdgeGroup red)
		{
			// Only sources with a reserved entry survive, so fSharpList can be shorter than
			// red.Sources.
			FSharpList<ScalarExpression> fSharpList = ListModule.Choose<EndpointItem, ScalarExpression>(new ReservedRefLookup(reserved), red.Sources);
			// A null tail marks the empty F# list, so with no reserved source there is nothing to
			// guard on.
			if (fSharpList.TailOrNull == null)
			{
				return null;
			}
			// A non-explicit TokenReset group that is not a self cycle, under language version
			// "ds2/v2", needs any one reserved source: for sources A, B and C where only A and C
			// are reserved, the guard is sOrAll over A and C.
			if (!red.IsExplicitReset)
			{
				CausalOp op = red.Op;
				CausalOp tokenReset = CausalOp.TokenReset;
				if (op.Equals(tokenReset, LanguagePrimitives.GenericEqualityComparer) && !red.IsSelfCycle && string.Equals(ControlIr.LanguageVersion, "ds2/v2"))
				{
					return FSharpOption<ScalarExpression>.Some(sOrAll(fSharpList));
				}
			}
			// Every other group needs all of its sources reserved: with three sources and two
			// reserved, the lengths 2 and 3 differ and the group gets no guard, while three of
			// three gives sAndAll over all of them.
			if (fSharpList.Length == red.Sources.Length)
			{
				return FSharpOption<ScalarExpression>.Some(sAndAll(fSharpList));
			}
			return null;
		}
	}

	/// <summary>
	/// Compares an endpoint's Ref with target by ordinal string equality; RefSourceMatcher performs
	/// the same test on source endpoints.
	/// </summary>
	[Serializable]
	internal sealed class RefTargetMatcher : FSharpFunc<EndpointItem, bool>
	{
		public string target;

		[DebuggerNonUserCode]
		internal RefTargetMatcher(string target)
		{
			this.target = target;
		}

		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, target);
		}
	}

	[Serializable]
	internal sealed class RefSourceMatcher : FSharpFunc<EndpointItem, bool>
	{
		public string target;

		[DebuggerNonUserCode]
		internal RefSourceMatcher(string target)
		{
			this.target = target;
		}

		public override bool Invoke(EndpointItem s)
		{
			return string.Equals(s.Ref, target);
		}
	}

	/// <summary>
	/// Selects reset groups that drive target from outside: the group must be an explicit reset or
	/// a TokenReset without self cycle, must list target among its targets, and must not list it
	/// among its sources.
	/// </summary>
	[Serializable]
	internal sealed class EdgeTargetFilter : FSharpFunc<IrEdgeGroup, bool>
	{
		public string target;

		[DebuggerNonUserCode]
		internal EdgeTargetFilter(string target)
		{
			this.target = target;
		}

		public override bool Invoke(IrEdgeGroup red)
		{
			// A group that is neither an explicit reset nor a TokenReset free of self cycle is
			// rejected before either endpoint list is scanned.
			if (!red.IsExplicitReset)
			{
				CausalOp op = red.Op;
				CausalOp tokenReset = CausalOp.TokenReset;
				if (!(op.Equals(tokenReset, LanguagePrimitives.GenericEqualityComparer) && !red.IsSelfCycle))
				{
					return false;
				}
			}
			if (ListModule.Exists<EndpointItem>(new RefTargetMatcher(target), red.Targets))
			{
				// A group that names target both as source and as target is excluded, so a group
				// that feeds target back into itself does not count.
				return !ListModule.Exists<EndpointItem>(new RefSourceMatcher(target), red.Sources);
			}
			return false;
		}
	}

	/// <summary>
	/// Tests the fixed work FirstWorkId against the work wb with WorkConflictsStrict, passing along
	/// the shared peer and zone context.
	/// </summary>
	[Serializable]
	internal sealed class PeerWorkConflictCheck : FSharpFunc<string, bool>
	{
		public FSharpMap<string, IrWork> byWorkId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, FSharpList<string>> mutexPeersById;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, FSharpList<IrWork>> passivePeersById;

		public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;

		public string FirstWorkId;

		[DebuggerNonUserCode]
		internal PeerWorkConflictCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, string firstWorkId)
		{
			this.byWorkId = byWorkId;
			this.mutexPeersById = mutexPeersById;
			this.passivePeersById = passivePeersById;
			this.zonesIndexedForArb = zonesIndexedForArb;
			this.FirstWorkId = firstWorkId;
		}

		public override bool Invoke(string wb)
		{
			// An id missing from byWorkId counts as no conflict, which also keeps the map indexer
			// below from throwing on an unknown key.
			if (MapModule.ContainsKey(FirstWorkId, byWorkId) && MapModule.ContainsKey(wb, byWorkId))
			{
				return WorkConflictsStrict(mutexPeersById, passivePeersById, zonesIndexedForArb, byWorkId[FirstWorkId], byWorkId[wb]);
			}
			return false;
		}
	}

	/// <summary>
	/// True when work wa conflicts with at least one id in CandidateIds; an empty candidate set
	/// gives false, and the scan stops at the first conflicting id.
	/// </summary>
	[Serializable]
	internal sealed class PeerConflictPredicate : FSharpFunc<string, bool>
	{
		public FSharpMap<string, IrWork> byWorkId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, FSharpList<string>> mutexPeersById;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpMap<string, FSharpList<IrWork>> passivePeersById;

		public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;

		public FSharpSet<string> CandidateIds;

		[DebuggerNonUserCode]
		internal PeerConflictPredicate(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpSet<string> candidateIds)
		{
			this.byWorkId = byWorkId;
			this.mutexPeersById = mutexPeersById;
			this.passivePeersById = passivePeersById;
			this.zonesIndexedForArb = zonesIndexedForArb;
			this.CandidateIds = candidateIds;
		}

		public override bool Invoke(string wa)
		{
			// wa becomes FirstWorkId of the inner check, so each candidate id is passed in as wb.
			return SetModule.Exists<string>(new PeerWorkConflictCheck(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, wa), CandidateIds);
		}
	}

	/// <summary>
	/// Membership predicates used to count zone members that belong to each of the two sets.
	/// </summary>
	[Serializable]
	internal sealed class FirstSetMembership : FSharpFunc<string, bool>
	{
		public FSharpSet<string> FirstSet;

		[DebuggerNonUserCode]
		internal FirstSetMembership(FSharpSet<string> firstSet)
		{
			this.FirstSet = firstSet;
		}

		public override bool Invoke(string value)
		{
			return FirstSet.Contains(value);
		}
	}

	[Serializable]
	internal sealed class SecondSetMembership : FSharpFunc<string, bool>
	{
		public FSharpSet<string> SecondSet;

		[DebuggerNonUserCode]
		internal SecondSetMembership(FSharpSet<string> secondSet)
		{
			this.SecondSet = secondSet;
		}

		public override bool Invoke(string value)
		{
			return SecondSet.Contains(value);
		}
	}

	/// <summary>
	/// Tests one indexed zone: its member list (third item) is counted against both sets, and a
	/// conflict exists only when both sets have members there and together they exceed the zone's
	/// second item. For members a, b, c with a in FirstSet and b, c in SecondSet, counts 1 and 2
	/// sum to 3, which conflicts when the second item is 2 but not when it is 3.
	/// </summary>
	[Serializable]
	internal sealed class ZoneConflictPredicate2 : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
	{
		public FSharpSet<string> FirstSet;

		public FSharpSet<string> SecondSet;

		[DebuggerNonUserCode]
		internal ZoneConflictPredicate2(FSharpSet<string> firstSet, FSharpSet<string> secondSet)
		{
			this.FirstSet = firstSet;
			this.SecondSet = secondSet;
		}

		public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
		{
			int item2 = tupledArg.Item2;
			FSharpList<string> item3 = tupledArg.Item3;
			// Counting is per list entry, so an id listed twice in the zone counts twice, and an
			// id in both sets counts on both sides.
			int length = ListModule.Filter<string>(new FirstSetMembership(FirstSet), item3).Length;
			int length2 = ListModule.Filter<string>(new SecondSetMembership(SecondSet), item3).Length;
			if (length > 0 && length2 > 0)
			{
				return length + length2 > item2;
			}
			return false;
		}
	}

	/// <summary>
	/// Lifts works and edge groups into one choice type so both can sit in the same candidate list;
	/// both wrappers hold no state and use a shared instance.
	/// </summary>
	[Serializable]
	internal sealed class WorkChoiceWrapper : FSharpFunc<IrWork, FSharpChoice<IrWork, IrEdgeGroup>>
	{
		internal static readonly WorkChoiceWrapper SharedInstance = new WorkChoiceWrapper();

		[DebuggerNonUserCode]
		internal WorkChoiceWrapper()
		{
		}

		public override FSharpChoice<IrWork, IrEdgeGroup> Invoke(IrWork Item)
		{
			return FSharpChoice<IrWork, IrEdgeGroup>.NewChoice1Of2(Item);
		}
	}

	[Serializable]
	internal sealed class EdgeChoiceWrapper : FSharpFunc<IrEdgeGroup, FSharpChoice<IrWork, IrEdgeGroup>>
	{
		internal static readonly EdgeChoiceWrapper SharedInstance = new EdgeChoiceWrapper();

		[DebuggerNonUserCode]
		internal EdgeChoiceWrapper()
		{
		}

		public override FSharpChoice<IrWork, IrEdgeGroup> Invoke(IrEdgeGroup Item)
		{
			return FSharpChoice<IrWork, IrEdgeGroup>.NewChoice2Of2(Item);
		}
	}

	/// <summary>
	/// Forwards a string to the stored function unchanged, serving as the second stage of
	/// IntStringMapFactory.
	/// </summary>
	[Serializable]
	internal sealed class StringMapper2 : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> Inner;

		[DebuggerNonUserCode]
		internal StringMapper2(FSharpFunc<string, string> inner)
		{
			this.Inner = inner;
		}

		public override string Invoke(string arg20)
		{
			return Inner.Invoke(arg20);
		}
	}

	/// <summary>
	/// Applies an int-then-string function one argument at a time, wrapping the partial result in
	/// StringMapper2.
	/// </summary>
	[Serializable]
	internal sealed class IntStringMapFactory : FSharpFunc<int, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<string, string>> Outer;

		[DebuggerNonUserCode]
		internal IntStringMapFactory(FSharpFunc<int, FSharpFunc<string, string>> outer)
		{
			this.Outer = outer;
		}

		public override FSharpFunc<string, string> Invoke(int arg10)
		{
			FSharpFunc<string, string> clo2 = Outer.Invoke(arg10);
			return new StringMapper2(clo2);
		}
	}

	/// <summary>
	/// Decides whether LeftChoice and c2 clash: equal iie key triples count as a clash at once, and
	/// otherwise HaveConflict decides with the shared peer and zone context.
	/// </summary>
	[Serializable]
	internal sealed class ChoiceDuplicateCheck : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, bool>
	{
		public FSharpMap<string, IrWork> byWorkId;

		public FSharpMap<string, FSharpList<string>> mutexPeersById;

		public FSharpMap<string, FSharpList<IrWork>> passivePeersById;

		public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;

		public FSharpMap<string, int> uidRankByWorkId;

		public FSharpChoice<IrWork, IrEdgeGroup> LeftChoice;

		[DebuggerNonUserCode]
		internal ChoiceDuplicateCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpMap<string, int> uidRankByWorkId, FSharpChoice<IrWork, IrEdgeGroup> leftChoice)
		{
			this.byWorkId = byWorkId;
			this.mutexPeersById = mutexPeersById;
			this.passivePeersById = passivePeersById;
			this.zonesIndexedForArb = zonesIndexedForArb;
			this.uidRankByWorkId = uidRankByWorkId;
			this.LeftChoice = leftChoice;
		}

		public override bool Invoke(FSharpChoice<IrWork, IrEdgeGroup> c2)
		{
			Tuple<int, int, int> tuple = iie(byWorkId, uidRankByWorkId, LeftChoice);
			Tuple<int, int, int> tuple2 = iie(byWorkId, uidRankByWorkId, c2);
			int item = tuple.Item1;
			int item2 = tuple.Item2;
			int item3 = tuple.Item3;
			int item4 = tuple2.Item1;
			int item5 = tuple2.Item2;
			int item6 = tuple2.Item3;
			// All three items have to match; a difference in any one of them sends the pair on to
			// HaveConflict.
			if (item == item4 && item2 == item5 && item3 == item6)
			{
				return true;
			}
			return HaveConflict(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, LeftChoice, c2);
		}
	}

	/// <summary>
	/// True for c1 only when ChoiceDuplicateCheck holds between c1 and every entry of cands, with
	/// c1 always on the left side; an empty cands list makes it true, and the scan stops at the
	/// first entry that fails.
	/// </summary>
	[Serializable]
	internal sealed class ChoiceAllCandidatesCheck : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, bool>
	{
		public FSharpMap<string, IrWork> byWorkId;

		public FSharpMap<string, FSharpList<string>> mutexPeersById;

		public FSharpMap<string, FSharpList<IrWork>> passivePeersById;

		public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;

		public FSharpMap<string, int> uidRankByWorkId;

		public FSharpList<FSharpChoice<IrWork, IrEdgeGroup>> cands;

		[DebuggerNonUserCode]
		internal ChoiceAllCandidatesCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpMap<string, int> uidRankByWorkId, FSharpList<FSharpChoice<IrWork, IrEdgeGroup>> cands)
		{
			this.byWorkId = byWorkId;
			this.mutexPeersById = mutexPeersById;
			this.passivePeersById = passivePeersById;
			this.zonesIndexedForArb = zonesIndexedForArb;
			this.uidRankByWorkId = uidRankByWorkId;
			this.cands = cands;
		}

		public override bool Invoke(FSharpChoice<IrWork, IrEdgeGroup> c1)
		{
			return ListModule.ForAll<FSharpChoice<IrWork, IrEdgeGroup>>(new ChoiceDuplicateCheck(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, uidRankByWorkId, c1), cands);
		}
	}
}
