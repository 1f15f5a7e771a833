/*
 * Holds function objects for the core engine's causal-link analysis: predicates over CausalLink,
 * MutexPair and name strings, plus chains of curried string functions. The link predicates check a
 * link's Op, then pass the link's endpoint names to nodeReachesSameWorkFbOrExitRole with the
 * captured name as its first two arguments. bfm and bfl form one depth-first step: bfm requires
 * every endpoint of a link to pass bfl, and bfl rejects names already on the current path before
 * recursing into detectConsensus with that name added. Link and mutex lists travel as FSharpRef
 * cells, so every object built from the same cells reads their current contents. The remaining
 * classes each take one string argument per Invoke and forward it to a captured function.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CoreEngine
{
	internal sealed partial class bfg : FSharpFunc<CausalLink, FSharpList<string>>
	{
		/// <summary>
		/// Holds no captured state, so this single instance can be reused instead of allocating one
		/// per call.
		/// </summary>
		internal static readonly bfg eix = new bfg();

		/// <summary>The source names of a link.</summary>
		public override FSharpList<string> Invoke(CausalLink l)
		{
			return mapEndpoints(l);
		}

	}

	[Serializable]
	internal sealed class bfh : FSharpFunc<CausalLink, bool>
	{
		/// <summary>
		/// Operation a link must carry to pass. It is compared through
		/// LanguagePrimitives.GenericEqualityComparer rather than by reference identity.
		/// </summary>
		public CausalOp op;

		/// <summary>
		/// Node name, passed as both of the first two arguments to nodeReachesSameWorkFbOrExitRole.
		/// </summary>
		public string name;

		[DebuggerNonUserCode]
		internal bfh(CausalOp op, string name)
		{
			this.op = op;
			this.name = name;
		}

		/// <summary>
		/// Short-circuits: a link with any other Op returns false without its endpoints being
		/// computed, so mapFbEndpoints runs only for matching links.
		/// </summary>
		public override bool Invoke(CausalLink l)
		{
			if (l.Op.Equals(op, LanguagePrimitives.GenericEqualityComparer))
			{
				// Endpoints come from mapFbEndpoints here, whereas bfk takes them from
				// mapEndpoints for its ExplicitReset links.
				FSharpList<string> targets = mapFbEndpoints(l);
				return nodeReachesSameWorkFbOrExitRole(name, name, targets);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class bfi : FSharpFunc<MutexPair, bool>
	{
		/// <summary>
		/// Name matched against either side of a pair.
		/// </summary>
		public string name;

		[DebuggerNonUserCode]
		internal bfi(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// True when name equals Left or Right, using ordinal, case-sensitive string.Equals. For
		/// example, name "A" matches both (A,B) and (B,A), so the order within a pair does not
		/// matter. Two nulls compare equal, so a null name matches a pair with a null side.
		/// </summary>
		public override bool Invoke(MutexPair m)
		{
			if (!string.Equals(m.Left, name))
			{
				return string.Equals(m.Right, name);
			}
			return true;
		}
	}

	[Serializable]
	internal sealed class bfj : FSharpFunc<string, bool>
	{
		public string name;

		[DebuggerNonUserCode]
		internal bfj(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// True for every name except the captured one. Filtering with it removes all occurrences
		/// of name, duplicates included, and "a" versus "A" counts as different.
		/// </summary>
		public override bool Invoke(string y)
		{
			return !string.Equals(name, y);
		}
	}

	[Serializable]
	internal sealed class bfk : FSharpFunc<CausalLink, bool>
	{
		public string name;

		[DebuggerNonUserCode]
		internal bfk(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Same shape as bfh, but the operation is fixed to ExplicitReset and the endpoints come
		/// from mapEndpoints. Non-reset links return false before any endpoints are computed.
		/// </summary>
		public override bool Invoke(CausalLink l)
		{
			if (l.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer))
			{
				FSharpList<string> sourceNames = mapEndpoints(l);
				return nodeReachesSameWorkFbOrExitRole(name, name, sourceNames);
			}
			return false;
		}
	}

	[Serializable]
	internal sealed class bfl : FSharpFunc<string, bool>
	{
		/// <summary>
		/// Not used here; it is passed unchanged into each recursive detectConsensus call.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<CausalLink, FSharpList<string>> sources;

		/// <summary>
		/// Captured as a ref cell rather than a list. Any list stored into the cell after this
		/// object is built is the one detectConsensus sees.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpRef<FSharpList<CausalLink>> links;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpRef<FSharpList<MutexPair>> mutexes;

		/// <summary>
		/// Names already on the current search path. FSharpSet is immutable, so Add returns a new
		/// set and leaves this one as it is. Sibling branches therefore each extend the same parent
		/// path and never see one another's additions.
		/// </summary>
		public FSharpSet<string> visited;

		[DebuggerNonUserCode]
		internal bfl(FSharpFunc<CausalLink, FSharpList<string>> sources, FSharpRef<FSharpList<CausalLink>> links, FSharpRef<FSharpList<MutexPair>> mutexes, FSharpSet<string> visited)
		{
			this.sources = sources;
			this.links = links;
			this.mutexes = mutexes;
			this.visited = visited;
		}

		public override bool Invoke(string t)
		{
			// A name already on the path means a cycle. Returning false stops the recursion there,
			// and also makes the enclosing ForAll in bfm fail for that link.
			if (SetModule.Contains(t, visited))
			{
				return false;
			}
			// Example: with visited {A} and t = B, detectConsensus receives {A, B}. If the search
			// meets A or B again below this point, that call returns false instead of looping.
			return detectConsensus(sources, links, mutexes, visited.Add(t), t);
		}
	}

	[Serializable]
	internal sealed class bfm : FSharpFunc<CausalLink, bool>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<CausalLink, FSharpList<string>> sources;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpRef<FSharpList<CausalLink>> links;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpRef<FSharpList<MutexPair>> mutexes;

		public FSharpSet<string> visited;

		[DebuggerNonUserCode]
		internal bfm(FSharpFunc<CausalLink, FSharpList<string>> sources, FSharpRef<FSharpList<CausalLink>> links, FSharpRef<FSharpList<MutexPair>> mutexes, FSharpSet<string> visited)
		{
			this.sources = sources;
			this.links = links;
			this.mutexes = mutexes;
			this.visited = visited;
		}

		public override bool Invoke(CausalLink l)
		{
			// ForAll on an empty endpoint list returns true, so a link with no endpoints passes.
			// Otherwise it stops at the first endpoint that bfl rejects. The endpoints come from
			// mapEndpoints directly; the captured sources function is only handed on to bfl.
			return ListModule.ForAll(new bfl(sources, links, mutexes, visited), mapEndpoints(l));
		}
	}

	[Serializable]
	internal sealed class bfn : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo2;

		[DebuggerNonUserCode]
		internal bfn(FSharpFunc<string, string> clo2)
		{
			this.clo2 = clo2;
		}

		public override string Invoke(string arg20)
		{
			// Applies the second argument to the function that bfo obtained from the first.
			return clo2.Invoke(arg20);
		}
	}

	[Serializable]
	internal sealed class bfo : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo1;

		[DebuggerNonUserCode]
		internal bfo(FSharpFunc<string, FSharpFunc<string, string>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			// Takes the first of two string arguments and wraps the partial result in a bfn. As a
			// result, bfo.Invoke(a).Invoke(b) returns the same string as clo1.Invoke(a).Invoke(b).
			FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
			return new bfn(clo2);
		}
	}

	[Serializable]
	internal sealed class bfp : FSharpFunc<Tuple<string, bool>, bool>
	{
		/// <summary>
		/// Stateless, so one shared instance is kept.
		/// </summary>
		internal static readonly bfp eiy = new bfp();

		[DebuggerNonUserCode]
		internal bfp()
		{
		}

		public override bool Invoke(Tuple<string, bool> tupledArg)
		{
			// Returns only the flag of a (name, flag) pair and ignores the name. For example,
			// ("X", true) gives true and ("X", false) gives false.
			return tupledArg.Item2;
		}
	}

	[Serializable]
	internal sealed class bfq : FSharpFunc<string, bool>
	{
		public FSharpRef<FSharpList<CausalLink>> links;

		public FSharpFunc<CausalLink, FSharpList<string>> sources;

		public string name;

		[DebuggerNonUserCode]
		internal bfq(FSharpRef<FSharpList<CausalLink>> links, FSharpFunc<CausalLink, FSharpList<string>> sources, string name)
		{
			this.links = links;
			this.sources = sources;
			this.name = name;
		}

		/// <summary>
		/// The root-cause list depends only on the captured sources, links and name, not on r, and
		/// findRootCause is called again on each Invoke. Because links is a ref cell, a list
		/// swapped in between calls changes the result. r fills both of the first two arguments of
		/// nodeReachesSameWorkFbOrExitRole.
		/// </summary>
		public override bool Invoke(string r)
		{
			FSharpList<string> reachable = findRootCause(sources, links, name);
			return nodeReachesSameWorkFbOrExitRole(r, r, reachable);
		}
	}

	[Serializable]
	internal sealed class bfr : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo2;

		[DebuggerNonUserCode]
		internal bfr(FSharpFunc<string, string> clo2)
		{
			this.clo2 = clo2;
		}

		public override string Invoke(string arg20)
		{
			// Supplies the second argument to the function that bfs obtained from the first.
			return clo2.Invoke(arg20);
		}
	}

	[Serializable]
	internal sealed class bfs : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo1;

		[DebuggerNonUserCode]
		internal bfs(FSharpFunc<string, FSharpFunc<string, string>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			// Same two-step forwarding as bfo, here paired with bfr.
			FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
			return new bfr(clo2);
		}
	}

	[Serializable]
	internal sealed class bft : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo4;

		[DebuggerNonUserCode]
		internal bft(FSharpFunc<string, string> clo4)
		{
			this.clo4 = clo4;
		}

		public override string Invoke(string arg40)
		{
			// Last step of the four-argument chain started by bfw; it supplies the fourth string.
			return clo4.Invoke(arg40);
		}
	}

	[Serializable]
	internal sealed class bfu : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo3;

		[DebuggerNonUserCode]
		internal bfu(FSharpFunc<string, FSharpFunc<string, string>> clo3)
		{
			this.clo3 = clo3;
		}

		public override FSharpFunc<string, string> Invoke(string arg30)
		{
			// Supplies the third argument and wraps the remainder in bft.
			FSharpFunc<string, string> clo = clo3.Invoke(arg30);
			return new bft(clo);
		}
	}

	[Serializable]
	internal sealed class bfv : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

		[DebuggerNonUserCode]
		internal bfv(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
		{
			this.clo2 = clo2;
		}

		public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
		{
			// Supplies the second argument and wraps the remainder in bfu.
			FSharpFunc<string, FSharpFunc<string, string>> clo = clo2.Invoke(arg20);
			return new bfu(clo);
		}
	}

	[Serializable]
	internal sealed class bfw : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

		[DebuggerNonUserCode]
		internal bfw(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
		{
			// Four-argument chain: bfw takes the first string, bfv the second, bfu the third and
			// bft the fourth. Each wraps the captured function's partial result, so applying all
			// four gives exactly clo1's own result.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = clo1.Invoke(arg10);
			return new bfv(clo);
		}
	}

	[Serializable]
	internal sealed class bfx : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo6;

		[DebuggerNonUserCode]
		internal bfx(FSharpFunc<string, string> clo6)
		{
			this.clo6 = clo6;
		}

		public override string Invoke(string arg60)
		{
			// Last step of the six-argument chain started by bgc; it supplies the sixth string.
			return clo6.Invoke(arg60);
		}
	}

	[Serializable]
	internal sealed class bfy : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo5;

		[DebuggerNonUserCode]
		internal bfy(FSharpFunc<string, FSharpFunc<string, string>> clo5)
		{
			this.clo5 = clo5;
		}

		public override FSharpFunc<string, string> Invoke(string arg50)
		{
			// Supplies the fifth argument and wraps the remainder in bfx.
			FSharpFunc<string, string> clo = clo5.Invoke(arg50);
			return new bfx(clo);
		}
	}

	[Serializable]
	internal sealed class bfz : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4;

		[DebuggerNonUserCode]
		internal bfz(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4)
		{
			this.clo4 = clo4;
		}

		public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
		{
			// Supplies the fourth argument and wraps the remainder in bfy.
			FSharpFunc<string, FSharpFunc<string, string>> clo = clo4.Invoke(arg40);
			return new bfy(clo);
		}
	}

	[Serializable]
	internal sealed class bga : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3;

		[DebuggerNonUserCode]
		internal bga(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3)
		{
			this.clo3 = clo3;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
		{
			// Supplies the third argument and wraps the remainder in bfz.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = clo3.Invoke(arg30);
			return new bfz(clo);
		}
	}

	[Serializable]
	internal sealed class bgb : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2;

		[DebuggerNonUserCode]
		internal bgb(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2)
		{
			this.clo2 = clo2;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
		{
			// Supplies the second argument and wraps the remainder in bga.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo = clo2.Invoke(arg20);
			return new bga(clo);
		}
	}

	[Serializable]
	internal sealed class bgc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1;

		[DebuggerNonUserCode]
		internal bgc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
		{
			// Six-argument chain: bgc, then bgb, bga, bfz, bfy and bfx, each consuming one string
			// in turn. The final string is whatever clo1 returns for the same six arguments.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo = clo1.Invoke(arg10);
			return new bgb(clo);
		}
	}

	[Serializable]
	internal sealed class bgd : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo2;

		[DebuggerNonUserCode]
		internal bgd(FSharpFunc<string, string> clo2)
		{
			this.clo2 = clo2;
		}

		public override string Invoke(string arg20)
		{
			// Supplies the second argument to the function bge obtained from the first.
			return clo2.Invoke(arg20);
		}
	}

	[Serializable]
	internal sealed class bge : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo1;

		[DebuggerNonUserCode]
		internal bge(FSharpFunc<string, FSharpFunc<string, string>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			// Two-argument chain with bgd; bge.Invoke(a).Invoke(b) equals
			// clo1.Invoke(a).Invoke(b).
			FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
			return new bgd(clo2);
		}
	}

	[Serializable]
	internal sealed class bgf : FSharpFunc<string, string>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, string> clo3;

		[DebuggerNonUserCode]
		internal bgf(FSharpFunc<string, string> clo3)
		{
			this.clo3 = clo3;
		}

		public override string Invoke(string arg30)
		{
			// Last step of the three-argument chain started by bgh; it supplies the third string.
			return clo3.Invoke(arg30);
		}
	}

	[Serializable]
	internal sealed class bgg : FSharpFunc<string, FSharpFunc<string, string>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, string>> clo2;

		[DebuggerNonUserCode]
		internal bgg(FSharpFunc<string, FSharpFunc<string, string>> clo2)
		{
			this.clo2 = clo2;
		}

		public override FSharpFunc<string, string> Invoke(string arg20)
		{
			// Supplies the second argument and wraps the remainder in bgf.
			FSharpFunc<string, string> clo = clo2.Invoke(arg20);
			return new bgf(clo);
		}
	}

	[Serializable]
	internal sealed partial class bgh : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

		[DebuggerNonUserCode]
		internal bgh(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
		{
			this.clo1 = clo1;
		}

		public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
		{
			// Three-argument chain: bgh takes the first string, bgg the second and bgf the third,
			// so all three together return clo1's own result.
			return new bgg(clo1.Invoke(arg10));
		}
	}
}
