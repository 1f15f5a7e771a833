/*
 * Holds small function objects used by the core engine: chains of curried string stages, a mutex
 * mapper, a work-name projection, error-severity filters and two tests over parsed system headers.
 * Each curried chain consumes one string per Invoke, applies it to the function it holds and wraps
 * the partial result in the next stage. Examples are bxc → bxb → bxa → bwz, bxm → bxl → bxk, bxu →
 * bxt → bxs, and two-stage pairs such as bxe → bxd. The final string therefore comes unchanged
 * from the innermost function. Stateless predicates and projections are shared through static
 * singletons, while bxh captures a SystemDecl. The header tests read a five-part tuple whose third
 * and fourth items are optional modifier tokens.
 */
using System;
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

using Operators = Microsoft.FSharp.Core.Operators;

namespace Melronor.Core
{
	public static partial class CoreEngine
	{
		/// <summary>
		/// Final stage of the four-string chain that starts at bxc. It forwards the fourth argument
		/// and returns the held function's result, so a null or an exception from that function
		/// reaches the caller directly.
		/// </summary>
		[Serializable]
		internal sealed class bwz : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo4;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwz(FSharpFunc<string, string> clo4)
			{
				this.clo4 = clo4;
			}
			public override string Invoke(string arg40)
			{
				return this.clo4.Invoke(arg40);
			}
		}
		/// <summary>
		/// Third stage: binds the third string and wraps the remaining one-argument function in
		/// bwz.
		/// </summary>
		[Serializable]
		internal sealed class bxa : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo3;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxa(FSharpFunc<string, FSharpFunc<string, string>> clo3)
			{
				this.clo3 = clo3;
			}
			public override FSharpFunc<string, string> Invoke(string arg30)
			{
				FSharpFunc<string, string> fun = this.clo3.Invoke(arg30);
				return new CoreEngine.bwz(fun);
			}
		}
		/// <summary>
		/// Second stage: binds the second string and hands the remaining two-argument function to
		/// bxa.
		/// </summary>
		[Serializable]
		internal sealed class bxb : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxb(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
			{
				this.clo2 = clo2;
			}
			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
			{
				FSharpFunc<string, FSharpFunc<string, string>> fun = this.clo2.Invoke(arg20);
				return new CoreEngine.bxa(fun);
			}
		}
		/// <summary>
		/// Entry of a four-argument curried chain. Applying it as f a b c d walks bxc, bxb, bxa and
		/// bwz in that order, each fixing one string, so the result is exactly clo1 applied to a,
		/// b, c and d.
		/// </summary>
		[Serializable]
		internal sealed class bxc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxb(fun);
			}
		}
		/// <summary>
		/// Second half of the bxe pair. It returns the held function's result for the second
		/// string.
		/// </summary>
		[Serializable]
		internal sealed class bxd : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxd(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}
			public override string Invoke(string arg20)
			{
				return this.clo2.Invoke(arg20);
			}
		}
		/// <summary>
		/// Splits a two-string function into two single-argument steps: this stage binds the first
		/// string and bxd receives the second.
		/// </summary>
		[Serializable]
		internal sealed class bxe : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxe(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxd(fun);
			}
		}
		/// <summary>
		/// Same two-step shape as bxd, paired with bxg. It returns the held function's result for
		/// the second string.
		/// </summary>
		[Serializable]
		internal sealed class bxf : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxf(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}
			public override string Invoke(string arg20)
			{
				return this.clo2.Invoke(arg20);
			}
		}
		/// <summary>
		/// Binds the first string and wraps the rest in bxf. It is kept as a separate class from
		/// bxe, so changing one pair leaves the other untouched.
		/// </summary>
		[Serializable]
		internal sealed class bxg : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxg(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxf(fun);
			}
		}
		/// <summary>
		/// Rewrites a mutex pair against the captured system. dte is called on Left and then on
		/// Right with the same SystemDecl, and a new MutexPair holds both results rather than the
		/// input pair being modified.
		/// </summary>
		[Serializable]
		internal sealed class bxh : FSharpFunc<MutexPair, MutexPair>
		{
			public SystemDecl s;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxh(SystemDecl s)
			{
				this.s = s;
			}
			public override MutexPair Invoke(MutexPair mtx)
			{
				SystemDecl system = this.s;
				return new MutexPair(CoreEngine.dte(system, mtx.Left), CoreEngine.dte(system, mtx.Right));
			}
		}
		/// <summary>
		/// Second step of the bxj pair. It forwards the second string to the function bxj produced.
		/// </summary>
		[Serializable]
		internal sealed class bxi : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxi(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}
			public override string Invoke(string arg20)
			{
				return this.clo2.Invoke(arg20);
			}
		}
		/// <summary>
		/// Binds the first of two strings and returns bxi for the second.
		/// </summary>
		[Serializable]
		internal sealed class bxj : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxj(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxi(fun);
			}
		}
		/// <summary>
		/// Last stage of the bxm → bxl → bxk chain. It returns the held function's string for the
		/// third argument.
		/// </summary>
		[Serializable]
		internal sealed class bxk : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo3;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxk(FSharpFunc<string, string> clo3)
			{
				this.clo3 = clo3;
			}
			public override string Invoke(string arg30)
			{
				return this.clo3.Invoke(arg30);
			}
		}
		/// <summary>
		/// Middle stage: binds the second string and wraps the remainder in bxk.
		/// </summary>
		[Serializable]
		internal sealed class bxl : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxl(FSharpFunc<string, FSharpFunc<string, string>> clo2)
			{
				this.clo2 = clo2;
			}
			public override FSharpFunc<string, string> Invoke(string arg20)
			{
				FSharpFunc<string, string> fun = this.clo2.Invoke(arg20);
				return new CoreEngine.bxk(fun);
			}
		}
		/// <summary>
		/// Entry of a three-string curried chain. Applying it as f a b c yields exactly clo1
		/// applied to a, b and c.
		/// </summary>
		[Serializable]
		internal sealed class bxm : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxm(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, string>> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxl(fun);
			}
		}
		/// <summary>
		/// Projects a WorkDecl to its Name, with no further processing, so a null Name comes back
		/// as null. It holds no state, so one instance can be shared through eku.
		/// </summary>
		[Serializable]
		internal sealed class bxn : FSharpFunc<WorkDecl, string>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxn()
			{
			}
			public override string Invoke(WorkDecl w)
			{
				return w.Name;
			}
			internal static readonly CoreEngine.bxn eku = new CoreEngine.bxn();
		}
		/// <summary>
		/// Second step of the bxp pair. It returns the held function's string for the second
		/// argument.
		/// </summary>
		[Serializable]
		internal sealed class bxo : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxo(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}
			public override string Invoke(string arg20)
			{
				return this.clo2.Invoke(arg20);
			}
		}
		/// <summary>
		/// Binds the first of two strings and wraps the remaining function in bxo.
		/// </summary>
		[Serializable]
		internal sealed class bxp : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxp(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxo(fun);
			}
		}
		/// <summary>
		/// Second step of the bxr pair. It returns the held function's string for the second
		/// argument.
		/// </summary>
		[Serializable]
		internal sealed class bxq : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxq(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}
			public override string Invoke(string arg20)
			{
				return this.clo2.Invoke(arg20);
			}
		}
		/// <summary>
		/// Binds the first of two strings and wraps the remaining function in bxq.
		/// </summary>
		[Serializable]
		internal sealed class bxr : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxr(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxq(fun);
			}
		}
		/// <summary>
		/// Last stage of the bxu → bxt → bxs chain. It returns the held function's result for the
		/// third string.
		/// </summary>
		[Serializable]
		internal sealed class bxs : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo3;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxs(FSharpFunc<string, string> clo3)
			{
				this.clo3 = clo3;
			}
			public override string Invoke(string arg30)
			{
				return this.clo3.Invoke(arg30);
			}
		}
		/// <summary>
		/// Middle stage: binds the second string and wraps the rest in bxs.
		/// </summary>
		[Serializable]
		internal sealed class bxt : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxt(FSharpFunc<string, FSharpFunc<string, string>> clo2)
			{
				this.clo2 = clo2;
			}
			public override FSharpFunc<string, string> Invoke(string arg20)
			{
				FSharpFunc<string, string> fun = this.clo2.Invoke(arg20);
				return new CoreEngine.bxs(fun);
			}
		}
		/// <summary>
		/// Entry of a three-string curried chain. Arguments must be supplied in order, one per
		/// Invoke.
		/// </summary>
		[Serializable]
		internal sealed class bxu : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxu(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, string>> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bxt(fun);
			}
		}
		[Serializable]
		internal sealed class bxv : FSharpFunc<Diagnostic, bool>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxv()
			{
			}
			/// <summary>
			/// Keeps diagnostics whose Severity is exactly "error". The comparison is ordinal and
			/// case-sensitive, so "Error" does not match, and a null Severity gives false.
			/// </summary>
			public override bool Invoke(Diagnostic d)
			{
				return string.Equals(d.Severity, "error");
			}
			internal static readonly CoreEngine.bxv ekv = new CoreEngine.bxv();
		}
		[Serializable]
		internal sealed class bxw : FSharpFunc<Diagnostic, bool>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxw()
			{
			}
			/// <summary>
			/// Same test as bxv, held as its own singleton ekw. Changing the severity rule means
			/// updating both classes.
			/// </summary>
			public override bool Invoke(Diagnostic d)
			{
				return string.Equals(d.Severity, "error");
			}
			internal static readonly CoreEngine.bxw ekw = new CoreEngine.bxw();
		}
		[Serializable]
		internal sealed class bxx : FSharpFunc<Tuple<string, SystemKind, FSharpOption<CoreEngine.Tok>, FSharpOption<CoreEngine.Tok>, CoreEngine.Tok>, bool>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxx()
			{
			}
			/// <summary>
			/// True when the header carries a modifier token in either the third or the fourth
			/// slot. For example, a header with Item3 None and Item4 Some token gives true, while
			/// one with both None gives false.
			/// </summary>
			public override bool Invoke(Tuple<string, SystemKind, FSharpOption<CoreEngine.Tok>, FSharpOption<CoreEngine.Tok>, CoreEngine.Tok> tupledArg)
			{
				FSharpOption<CoreEngine.Tok> firstOption = tupledArg.Item3;
				FSharpOption<CoreEngine.Tok> secondOption = tupledArg.Item4;
				bool result;
				// F# represents None as null, so a non-null first option means a modifier is
				// present, and the second option is checked only when the first is absent.
				if (firstOption != null)
				{
					result = true;
				}
				else
				{
					result = (secondOption != null);
				}
				return result;
			}
			internal static readonly CoreEngine.bxx ekx = new CoreEngine.bxx();
		}
		[Serializable]
		internal sealed partial class bxy : FSharpFunc<Tuple<string, SystemKind, FSharpOption<CoreEngine.Tok>, FSharpOption<CoreEngine.Tok>, CoreEngine.Tok>, FSharpOption<string>>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bxy()
			{
			}
			/// <summary>
			/// The name of a system whose header carries the 'active' modifier (before or after the
			/// name): the system a missing 'active' declaration would name.
			/// </summary>
			public override FSharpOption<string> Invoke(Tuple<string, SystemKind, FSharpOption<CoreEngine.Tok>, FSharpOption<CoreEngine.Tok>, CoreEngine.Tok> header)
			{
				// Item3 wins when both slots are filled. A header with Item3 holding some other
				// word and Item4 holding "active" therefore yields None.
				FSharpOption<CoreEngine.Tok> modifier = header.Item3 != null ? header.Item3 : header.Item4;
				// The token's dup text is compared ordinally with "active". A match returns Some
				// carrying the name in Item1; anything else returns null, which F# reads as None.
				return modifier != null && string.Equals(modifier.Value.dup, "active") ? FSharpOption<string>.Some(header.Item1) : null;
			}
			/// <summary>
			/// Stateless, so a single shared instance serves every caller of this test.
			/// </summary>
			internal static readonly CoreEngine.bxy Instance = new CoreEngine.bxy();
		}
	}
}
