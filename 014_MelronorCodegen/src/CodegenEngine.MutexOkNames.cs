/*
 * Adapts curried F# functions of several fixed shapes so that each argument is applied through a
 * separate wrapper object, and adds two small endpoint helpers. In each wrapper chain, Invoke
 * applies one argument to the wrapped function and wraps the returned partial function in the
 * wrapper for the next stage. The last wrapper of a chain just forwards to the inner function and
 * returns its result. Each wrapper holds only the function it was built with, so a partially
 * applied chain can be reused for several later arguments without affecting other chains. The
 * helpers test endpoint items against a map of works by id and build a mutex-ok name from an
 * endpoint reference.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Codegen;
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.PrintfModule;
using Melronor.Ir;
using Melronor.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CodegenEngine
{
	internal sealed partial class CurryWrapperStage5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
	{
		/// <summary>
		/// Fifth stage of the thirteen-argument chain started by CurryWrapperStage1; it holds the
		/// function left after four arguments have been applied.
		/// </summary>
		internal CurryWrapperStage5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke(string arg)
		{
			// Applying the fifth argument, a string, leaves a function that still needs string,
			// string, string, string, int, string, int, string before it yields the final string.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> next = Inner.Invoke(arg);
			// The remaining eight arguments are handled by
			// StringQuadIntStringIntStringTailClosure, so the result of this stage is never the
			// final string.
			return new StringQuadIntStringIntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Fourth stage: it takes the fourth argument, a string, and hands the rest of the chain to
	/// CurryWrapperStage5.
	/// </summary>
	[Serializable]
	internal sealed class CurryWrapperStage4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>
	{
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> Inner;

		internal CurryWrapperStage4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Invoke(string arg)
		{
			// Inner is applied at once rather than stored with the argument, so any work the inner
			// function does on a partial application happens here.
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> next = Inner.Invoke(arg);
			return new CurryWrapperStage5(next);
		}
	}

	/// <summary>
	/// Third stage, the only stage among the first five whose argument is an int rather than a
	/// string.
	/// </summary>
	[Serializable]
	internal sealed class CurryWrapperStage3 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>
	{
		public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>> Inner;

		internal CurryWrapperStage3(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> Invoke(int arg)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> next = Inner.Invoke(arg);
			// Wrapping keeps the per-argument structure intact, so the caller receives a
			// CurryWrapperStage4 and not the bare partial function.
			return new CurryWrapperStage4(next);
		}
	}

	/// <summary>
	/// Second stage: it receives the function left after the first string has been applied and
	/// takes the second string.
	/// </summary>
	[Serializable]
	internal sealed class CurryWrapperStage2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>>
	{
		public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>> Inner;

		internal CurryWrapperStage2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>> Invoke(string arg)
		{
			FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>> next = Inner.Invoke(arg);
			return new CurryWrapperStage3(next);
		}
	}

	/// <summary>
	/// Entry of the thirteen-argument chain, in the order string, string, int, string, string,
	/// string, string, string, string, int, string, int, string, returning a string; for example,
	/// applying "a" gives a CurryWrapperStage2, applying "b" to that gives a CurryWrapperStage3,
	/// applying 3 gives a CurryWrapperStage4, and so on.
	/// </summary>
	[Serializable]
	internal sealed class CurryWrapperStage1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>>>
	{
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>>> Inner;

		internal CurryWrapperStage1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>> Invoke(string arg)
		{
			// The result of applying the first argument has the same shape as CurryWrapperStage2
			// expects, which is why the two types chain without conversion.
			FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>>> next = Inner.Invoke(arg);
			return new CurryWrapperStage2(next);
		}
	}

	/// <summary>
	/// Last step of the two-string chain: it forwards the second string unchanged and returns the
	/// inner function's string.
	/// </summary>
	[Serializable]
	internal sealed class StringFuncWrapper4 : FSharpFunc<string, string>
	{
		public FSharpFunc<string, string> Inner;

		internal StringFuncWrapper4(FSharpFunc<string, string> inner)
		{
			this.Inner = inner;
		}

		public override string Invoke(string arg)
		{
			return Inner.Invoke(arg);
		}
	}

	/// <summary>
	/// Entry of the two-string chain: the first string is applied here and the returned
	/// one-argument function is wrapped in StringFuncWrapper4.
	/// </summary>
	[Serializable]
	internal sealed class StringCurryWrapper2 : FSharpFunc<string, FSharpFunc<string, string>>
	{
		public FSharpFunc<string, FSharpFunc<string, string>> Inner;

		internal StringCurryWrapper2(FSharpFunc<string, FSharpFunc<string, string>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, string> Invoke(string arg)
		{
			FSharpFunc<string, string> next = Inner.Invoke(arg);
			return new StringFuncWrapper4(next);
		}
	}

	/// <summary>
	/// Takes a pair whose first item is a string triple and whose second item is a string, and
	/// returns the triple; the second item is ignored.
	/// </summary>
	[Serializable]
	internal sealed class PairFirstSelector : FSharpFunc<Tuple<Tuple<string, string, string>, string>, Tuple<string, string, string>>
	{
		internal PairFirstSelector()
		{
		}

		public override Tuple<string, string, string> Invoke(Tuple<Tuple<string, string, string>, string> pair)
		{
			return pair.Item1;
		}

		/// <summary>
		/// One shared instance is enough because the selector holds no state.
		/// </summary>
		internal static readonly PairFirstSelector Instance = new PairFirstSelector();
	}

	/// <summary>
	/// Last step of the int, string, string, string, int chain: it applies the final int and
	/// returns the string.
	/// </summary>
	[Serializable]
	internal sealed class IntToStringWrapper : FSharpFunc<int, string>
	{
		public FSharpFunc<int, string> Inner;

		internal IntToStringWrapper(FSharpFunc<int, string> inner)
		{
			this.Inner = inner;
		}

		public override string Invoke(int arg)
		{
			return Inner.Invoke(arg);
		}
	}

	/// <summary>
	/// Applies the fourth argument, a string, and leaves only the int for IntToStringWrapper.
	/// </summary>
	[Serializable]
	internal sealed class StringIntToStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
	{
		public FSharpFunc<string, FSharpFunc<int, string>> Inner;

		internal StringIntToStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<int, string> Invoke(string arg)
		{
			FSharpFunc<int, string> next = Inner.Invoke(arg);
			return new IntToStringWrapper(next);
		}
	}

	/// <summary>
	/// Applies the third argument, a string; two more arguments, a string and an int, remain.
	/// </summary>
	[Serializable]
	internal sealed class StringStringIntWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
	{
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

		internal StringStringIntWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
		{
			FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(arg);
			return new StringIntToStringWrapper(next);
		}
	}

	/// <summary>
	/// Applies the second argument, a string, and passes the function still needing string, string,
	/// int to StringStringIntWrapper.
	/// </summary>
	[Serializable]
	internal sealed class StringCurryIntWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
	{
		public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

		internal StringCurryIntWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = Inner.Invoke(arg);
			return new StringStringIntWrapper(next);
		}
	}

	/// <summary>
	/// Entry of a five-argument chain in the order int, string, string, string, int, returning a
	/// string; each Invoke applies one argument and wraps the rest in the next adapter.
	/// </summary>
	[Serializable]
	internal sealed class IntCurryStringWrapper : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
	{
		public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Inner;

		internal IntCurryStringWrapper(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(int arg)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> next = Inner.Invoke(arg);
			return new StringCurryIntWrapper(next);
		}
	}

	/// <summary>
	/// Last step of the int, string chain: the string is forwarded to the inner function and its
	/// result returned.
	/// </summary>
	[Serializable]
	internal sealed class StringFuncAdapter7 : FSharpFunc<string, string>
	{
		public FSharpFunc<string, string> Inner;

		internal StringFuncAdapter7(FSharpFunc<string, string> inner)
		{
			this.Inner = inner;
		}

		public override string Invoke(string arg)
		{
			return Inner.Invoke(arg);
		}
	}

	/// <summary>
	/// Entry of the int, string chain: the int is applied first and the function waiting for the
	/// string is wrapped in StringFuncAdapter7.
	/// </summary>
	[Serializable]
	internal sealed class IntStringFuncAdapter2 : FSharpFunc<int, FSharpFunc<string, string>>
	{
		public FSharpFunc<int, FSharpFunc<string, string>> Inner;

		internal IntStringFuncAdapter2(FSharpFunc<int, FSharpFunc<string, string>> inner)
		{
			this.Inner = inner;
		}

		public override FSharpFunc<string, string> Invoke(int arg)
		{
			FSharpFunc<string, string> next = Inner.Invoke(arg);
			return new StringFuncAdapter7(next);
		}
	}

	/// <summary>
	/// Predicate over endpoint items that keeps only non-exit items whose Ref names a work in the
	/// captured map.
	/// </summary>
	[Serializable]
	internal sealed class WorkReferenceFilter : FSharpFunc<EndpointItem, bool>
	{
		/// <summary>
		/// Captured when the filter is built; later changes to other maps do not affect it, since
		/// an F# map value is immutable.
		/// </summary>
		public FSharpMap<string, IrWork> worksById;

		internal WorkReferenceFilter(FSharpMap<string, IrWork> worksById)
		{
			this.worksById = worksById;
		}

		public override bool Invoke(EndpointItem t)
		{
			EndpointRole role = t.Role;
			EndpointRole exitRole = EndpointRole.ExitRole;
			// Role comparison goes through F# generic equality, so an item equal to ExitRole is
			// rejected before any map lookup.
			if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer))
			{
				// Only the presence of the key is tested; the IrWork stored under it is not read,
				// so for an item whose Ref is absent from the map the result is false.
				return MapModule.ContainsKey<string, IrWork>(t.Ref, worksById);
			}
			// Exit-role items always yield false, even when their Ref is present in the map.
			return false;
		}
	}

	[Serializable]
	internal sealed partial class MutexNameFormatter : FSharpFunc<EndpointItem, string>
	{
		/// <summary>
		/// Stateless formatter; every call depends only on the item passed in.
		/// </summary>
		internal MutexNameFormatter()
		{
		}

		public override string Invoke(EndpointItem t)
		{
			// The reference passes through safeStId before being placed between the fixed prefix
			// and suffix; for example, if safeStId returned Pump1, the name would be
			// W_Pump1_MUTEX_OK.
			return $"W_{CodegenEngine.safeStId(t.Ref)}_MUTEX_OK";
		}
	}
}
