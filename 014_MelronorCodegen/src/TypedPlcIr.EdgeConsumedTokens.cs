/*
 * Defines predicate, selector and adapter function objects, each a subclass of FSharpFunc, that
 * the surrounding TypedPlcIr code hands to F# list, set and map functions.
 * EdgeTargetsAndSourcesWork decides whether an edge group leads into a given work. It first runs
 * EndpointMatchesWork over the group's Targets, and only if one matches does it run
 * EndpointSourceFromOtherWork over its Sources. LatchDependencyPredicate applies the same
 * two-stage pattern to another work's call bindings through CallSpecTargetsWork.
 * TokenBearingFilter selects works by id, and TokenPositiveExpressionBuilder turns a work into a
 * "token reference > 0" scalar expression. The wTokenRoot dictionary and byWorkId map are held by
 * reference, so each object sees whatever those collections contain at the moment it is invoked.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

public static partial class TypedPlcIr
{
	/// <summary>
	/// Second half of a curried two-string call: it holds the function already given its first
	/// argument and passes it the second. Invoke adds no behaviour of its own, so the result and
	/// any exception come straight from InnerFunc.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyInner : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInner(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Lets a curried function of two strings be applied one argument at a time. For OuterFunc f,
	/// Invoke("a") returns a wrapper whose Invoke("b") yields f("a")("b").
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuter : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			// OuterFunc runs now, on the first argument; only the second application is deferred
			// into the returned StringApplyInner.
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInner(res);
		}
	}
	
	/// <summary>
	/// Matches an endpoint that names Work, comparing Ref to Work.Id with ordinal, case-sensitive
	/// string.Equals; a null Ref matches only a null Id.
	/// </summary>
	[Serializable]
	internal sealed class EndpointMatchesWork : FSharpFunc<EndpointItem, bool>
	{
		public IrWork Work;
		
		[DebuggerNonUserCode]
		internal EndpointMatchesWork(IrWork work)
		{
			this.Work = work;
		}
		
		public override bool Invoke(EndpointItem t)
		{
			return string.Equals(t.Ref, this.Work.Id);
		}
	}
	
	/// <summary>
	/// Accepts a source endpoint only when it is not a drop endpoint, comes from a different work,
	/// that work has a wTokenRoot entry, and it is not an origin work.
	/// </summary>
	[Serializable]
	internal sealed class EndpointSourceFromOtherWork : FSharpFunc<EndpointItem, bool>
	{
		public Dictionary<string, string> wTokenRoot;
		public FSharpMap<string, IrWork> byWorkId;
		public IrWork Work;
		
		[DebuggerNonUserCode]
		internal EndpointSourceFromOtherWork(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId, IrWork work)
		{
			this.wTokenRoot = wTokenRoot;
			this.byWorkId = byWorkId;
			this.Work = work;
		}
		
		public override bool Invoke(EndpointItem s)
		{
			// Role is compared with F# generic equality against DropRole, so drop endpoints never
			// count as sources, whatever they reference.
			EndpointRole a = s.Role;
			EndpointRole b = EndpointRole.DropRole;
			// The conditions run left to right and stop at the first failure, so byWorkId is
			// indexed only for a Ref already found in wTokenRoot. Indexing an F# map with a
			// missing key throws KeyNotFoundException, so every wTokenRoot key that reaches this
			// point must also be a byWorkId key. Example: Ref "W2" with Work.Id "W1", "W2" present
			// in wTokenRoot, and byWorkId["W2"].IsOriginWork false gives true.
			if (!a.Equals(
				b,
				LanguagePrimitives.GenericEqualityComparer) && !string.Equals(s.Ref, this.Work.Id) && this.wTokenRoot.ContainsKey(
				s.Ref))
				return !this.byWorkId[s.Ref].IsOriginWork;
			else
				return false;
		}
	}
	
	/// <summary>
	/// Decides whether an edge group leads into Work from some other token-rooted, non-origin work;
	/// explicit-reset groups and self cycles are excluded before any list is scanned.
	/// </summary>
	[Serializable]
	internal sealed class EdgeTargetsAndSourcesWork : FSharpFunc<IrEdgeGroup, bool>
	{
		public Dictionary<string, string> wTokenRoot;
		public FSharpMap<string, IrWork> byWorkId;
		public IrWork Work;
		
		[DebuggerNonUserCode]
		internal EdgeTargetsAndSourcesWork(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId, IrWork work)
		{
			this.wTokenRoot = wTokenRoot;
			this.byWorkId = byWorkId;
			this.Work = work;
		}
		
		public override bool Invoke(IrEdgeGroup ed)
		{
			// Targets are scanned before Sources, and Sources are reached only when some target's
			// Ref equals Work.Id; an empty Targets list makes ListModule.Exists return false.
			if (!ed.IsExplicitReset && !ed.IsSelfCycle && ListModule.Exists(
				new EndpointMatchesWork(this.Work),
				ed.Targets))
			{
				// Targets [W1] with sources [W1, W2] still qualify for W1 when W2 passes
				// EndpointSourceFromOtherWork, since Exists needs only one accepting source; the
				// W1 source itself fails the self check.
				return ListModule.Exists(
					new EndpointSourceFromOtherWork(this.wTokenRoot, this.byWorkId, this.Work),
					ed.Sources);
			}
			else
				return false;
		}
	}
	
	/// <summary>
	/// Behaves exactly as StringApplyInner; each numbered pair is a distinct type with the same
	/// forwarding behaviour.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyInnerTwo : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerTwo(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Every call to Invoke reruns OuterFunc on its argument and builds a fresh
	/// StringApplyInnerTwo; nothing is cached between calls.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterTwo : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterTwo(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerTwo(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerThree : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerThree(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Same two-step application as StringApplyOuter, with StringApplyInnerThree as the returned
	/// wrapper.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterThree : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterThree(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerThree(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerFour : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerFour(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerFour.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterFour : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterFour(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerFour(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerFive : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerFive(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerFive.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterFive : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterFive(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerFive(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerSix : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerSix(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerSix.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterSix : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterSix(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerSix(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerSeven : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerSeven(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerSeven.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterSeven : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterSeven(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerSeven(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerEight : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerEight(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerEight.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterEight : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterEight(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerEight(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerNine : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerNine(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerNine.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterNine : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterNine(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerNine(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerTen : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerTen(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerTen.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterTen : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterTen(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerTen(res);
		}
	}
	
	[Serializable]
	internal sealed class StringApplyInnerEleven : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyInnerEleven(FSharpFunc<string, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(string arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Applies the first string at once and defers the second to StringApplyInnerEleven.
	/// </summary>
	[Serializable]
	internal sealed class StringApplyOuterEleven : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal StringApplyOuterEleven(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> res = this.OuterFunc.Invoke(arg10);
			return new StringApplyInnerEleven(res);
		}
	}
	
	/// <summary>
	/// Integer counterpart of StringApplyInner: it passes the second int to InnerFunc and returns
	/// its string unchanged.
	/// </summary>
	[Serializable]
	internal sealed class IntToStringApplyInner : FSharpFunc<int, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, string> InnerFunc;
		
		[DebuggerNonUserCode]
		internal IntToStringApplyInner(FSharpFunc<int, string> innerFunc)
		{
			this.InnerFunc = innerFunc;
		}
		
		public override string Invoke(int arg20)
		{
			return this.InnerFunc.Invoke(arg20);
		}
	}
	
	/// <summary>
	/// Curried adapter for a function of two ints that returns a string. Invoke(i) applies
	/// OuterFunc to i and wraps the result in IntToStringApplyInner, so Invoke(i).Invoke(j) equals
	/// OuterFunc(i)(j).
	/// </summary>
	[Serializable]
	internal sealed class EdgeConsumedNameBuilder : FSharpFunc<int, FSharpFunc<int, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<int, FSharpFunc<int, string>> OuterFunc;
		
		[DebuggerNonUserCode]
		internal EdgeConsumedNameBuilder(FSharpFunc<int, FSharpFunc<int, string>> outerFunc)
		{
			this.OuterFunc = outerFunc;
		}
		
		public override FSharpFunc<int, string> Invoke(int arg10)
		{
			FSharpFunc<int, string> res = this.OuterFunc.Invoke(arg10);
			return new IntToStringApplyInner(res);
		}
	}
	
	/// <summary>
	/// Accepts a call binding that targets Work and carries the ActionLatch action policy.
	/// </summary>
	[Serializable]
	internal sealed class CallSpecTargetsWork : FSharpFunc<IrCallSpec, bool>
	{
		public IrWork Work;
		
		[DebuggerNonUserCode]
		internal CallSpecTargetsWork(IrWork work)
		{
			this.Work = work;
		}
		
		public override bool Invoke(IrCallSpec cb)
		{
			// A binding can name its target in three ways: by Work.Id, by Work.QualifiedId, or by
			// a pair in which TargetSystemName equals Work.SystemName and TargetWorkId equals
			// Work.SourceName. The third way needs both comparisons to match, so a matching
			// SourceName under a different system name is rejected.
			if (string.Equals(this.Work.Id, cb.TargetWorkId) || string.Equals(
				this.Work.QualifiedId,
				cb.TargetWorkId) || (
				string.Equals(
					this.Work.SystemName,
					cb.TargetSystemName) &&
				string.Equals(
					this.Work.SourceName,
					cb.TargetWorkId)))
			{
				// F# represents None as null, so a binding with no action policy falls through to
				// false.
				FSharpOption<ActionPolicy> a = cb.ActionOpt;
				if (a != null)
				{
					FSharpOption<ActionPolicy> b = a;
					// Only the ActionLatch case counts; any other policy on a correctly targeted
					// binding still returns false.
					if (b.Value is ActionPolicy.ActionLatch)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Tests whether a candidate work cw has a latch call binding aimed at Work. It checks this
	/// only when IrCutRoles.canCallLiftToTargetWork allows a lift from cw's system to Work's
	/// system.
	/// </summary>
	[Serializable]
	internal sealed class LatchDependencyPredicate : FSharpFunc<IrWork, bool>
	{
		public ControlProjectIr ControlIr;
		public IrWork Work;
		
		[DebuggerNonUserCode]
		internal LatchDependencyPredicate(ControlProjectIr controlIr, IrWork work)
		{
			this.ControlIr = controlIr;
			this.Work = work;
		}
		
		public override bool Invoke(IrWork cw)
		{
			// The system check runs first, so CallBindings are never scanned for a system pair it
			// rejects.
			if (IrCutRoles.canCallLiftToTargetWork(
				this.ControlIr,
				cw.SystemName,
				this.Work.SystemName))
				return ListModule.Exists(
					new CallSpecTargetsWork(this.Work),
					cw.CallBindings);
			else
				return false;
		}
	}
	
	/// <summary>
	/// Key selector that returns an edge group's EdgeIndex; it captures no state.
	/// </summary>
	[Serializable]
	internal sealed class EdgeIndexSelector : FSharpFunc<IrEdgeGroup, int>
	{
		[DebuggerNonUserCode]
		internal EdgeIndexSelector()
		{
		}
		
		public override int Invoke(IrEdgeGroup ed)
		{
			return ed.EdgeIndex;
		}
		
		/// <summary>
		/// Because the class has no fields, this one static instance is reused by every caller
		/// instead of allocating per call.
		/// </summary>
		internal static readonly EdgeIndexSelector Instance = new EdgeIndexSelector();
	}
	
	/// <summary>
	/// Keeps edge groups that are not explicit resets and have at least one source.
	/// </summary>
	[Serializable]
	internal sealed class EdgeHasSourcesPredicate : FSharpFunc<IrEdgeGroup, bool>
	{
		[DebuggerNonUserCode]
		internal EdgeHasSourcesPredicate()
		{
		}
		
		public override bool Invoke(IrEdgeGroup ed)
		{
			// An F# list is empty exactly when TailOrNull is null, so the negation means Sources
			// has at least one element; explicit-reset groups are rejected even when they have
			// sources.
			if (!ed.IsExplicitReset)
				return !(
					ed.Sources.TailOrNull == null);
			else
				return false;
		}
		
		internal static readonly EdgeHasSourcesPredicate Instance = new EdgeHasSourcesPredicate();
	}
	
	/// <summary>
	/// Builds the guard "token &gt; 0" for a work. The left side is a reference to the name found
	/// in wTokenRoot[rw.Id], typed IntegerKind with type name "DINT", and the right side is the
	/// integer literal 0.
	/// </summary>
	[Serializable]
	internal sealed class TokenPositiveExpressionBuilder : FSharpFunc<IrWork, ScalarExpression>
	{
		public Dictionary<string, string> wTokenRoot;
		
		[DebuggerNonUserCode]
		internal TokenPositiveExpressionBuilder(Dictionary<string, string> wTokenRoot)
		{
			this.wTokenRoot = wTokenRoot;
		}
		
		public override ScalarExpression Invoke(IrWork rw)
		{
			// The Dictionary indexer throws KeyNotFoundException when rw.Id has no entry, so every
			// work passed here needs a wTokenRoot entry. Example: wTokenRoot["W2"] = "T2" yields
			// T2 > 0.
			return ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[rw.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
		}
	}
	
	/// <summary>
	/// Keeps a work only when its Id is a member of tokenBearingWorkIds; the F# set matches ids by
	/// structural string comparison.
	/// </summary>
	[Serializable]
	internal sealed class TokenBearingFilter : FSharpFunc<IrWork, bool>
	{
		public FSharpSet<string> tokenBearingWorkIds;
		
		[DebuggerNonUserCode]
		internal TokenBearingFilter(FSharpSet<string> tokenBearingWorkIds)
		{
			this.tokenBearingWorkIds = tokenBearingWorkIds;
		}
		
		public override bool Invoke(IrWork rw)
		{
			return SetModule.Contains<string>(rw.Id, this.tokenBearingWorkIds);
		}
	}
	
	[Serializable]
	internal sealed partial class CurrentEndpointPredicate : FSharpFunc<EndpointItem, bool>
	{
		public string cur;
	}
}
