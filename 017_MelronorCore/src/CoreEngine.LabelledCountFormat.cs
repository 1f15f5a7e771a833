/*
 * Turns a name and an integer count into display text, and supplies chains of one-argument
 * function objects that feed strings into curried string functions. bvp is the entry point for the
 * count text: an empty name yields only the number, any other name goes through an F# printf
 * format of "%s: %d" by way of bvo. bvq renders a lone integer with the same invariant formatting.
 * The other classes form chains of two, three or four links in which an outer link applies its
 * string to the function it holds and wraps the result in the next link, and the innermost link
 * returns the final string. Beyond the function each link holds there is no shared state, and the
 * two static instances hold nothing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
	public static partial class CoreEngine
	{
		internal sealed partial class bvo : FSharpFunc<string, FSharpFunc<int, string>>
		{
			/// <summary>
			/// Applies the name to the printf function that bvp built, then wraps the resulting
			/// int-to-string function in bvn, so the count is supplied in a second step.
			/// </summary>
			public override FSharpFunc<int, string> Invoke(string arg10)
			{
				FSharpFunc<int, string> clo1 = this.clo1.Invoke(arg10);
				return new bvn(clo1);
			}
		}

		/// <summary>
		/// A two-argument function built on OptimizedClosures, so a caller holding both the name
		/// and the count reaches Invoke(name, size) directly and skips building an intermediate
		/// closure for the name alone.
		/// </summary>
		[Serializable]
		internal sealed class bvp : OptimizedClosures.FSharpFunc<string, int, string>
		{
			/// <summary>
			/// Shared instance; the class has no fields, so one object can serve every caller.
			/// </summary>
			internal static readonly bvp ekr = new bvp();

			[DebuggerNonUserCode]
			internal bvp()
			{
			}

			/// <summary>
			/// Example: name "items" with size 3 gives "items: 3", and name "" with size 3 gives
			/// "3".
			/// </summary>
			public override string Invoke(string name, int size)
			{
				// Only the exact empty string takes the short path; a null name fails this
				// comparison and goes on to the formatted path.
				if (string.Equals(name, ""))
				{
					// A null format with the invariant culture gives the general integer form with
					// no group separators, for example 1234 gives "1234" and -5 gives "-5",
					// whatever the thread culture is.
					return size.ToString(null, CultureInfo.InvariantCulture);
				}
				// The format is parsed on every call with a non-empty name, and the result is a
				// curried function that expects the string first and then the int.
				FSharpFunc<string, FSharpFunc<int, string>> clo1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s: %d"));
				// InvokeFast passes both values through bvo in one call; bvo takes the name and
				// returns a function for the size.
				return FSharpFunc<string, int>.InvokeFast<string>(new bvo(clo1), name, size);
			}
		}

		/// <summary>
		/// Single-argument counterpart to bvp's empty-name case: the number alone, formatted the
		/// same invariant way.
		/// </summary>
		[Serializable]
		internal sealed class bvq : FSharpFunc<int, string>
		{
			/// <summary>
			/// Stateless shared instance, the same as ekr.
			/// </summary>
			internal static readonly bvq eks = new bvq();

			[DebuggerNonUserCode]
			internal bvq()
			{
			}

			public override string Invoke(int value)
			{
				return value.ToString(null, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Innermost link of the four-string chain bvu, bvt, bvs, bvr; it receives the fourth
		/// string and returns the finished text.
		/// </summary>
		[Serializable]
		internal sealed class bvr : FSharpFunc<string, string>
		{
			/// <summary>
			/// Hidden from debugger variable windows; this is the function left after the first
			/// three strings were applied.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo4;

			[DebuggerNonUserCode]
			internal bvr(FSharpFunc<string, string> clo4)
			{
				this.clo4 = clo4;
			}

			public override string Invoke(string arg40)
			{
				return clo4.Invoke(arg40);
			}
		}

		/// <summary>
		/// Third link: it holds the function waiting for the last two strings.
		/// </summary>
		[Serializable]
		internal sealed class bvs : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo3;

			[DebuggerNonUserCode]
			internal bvs(FSharpFunc<string, FSharpFunc<string, string>> clo3)
			{
				this.clo3 = clo3;
			}

			/// <summary>
			/// The third string is applied here, before the fourth exists, so any work the held
			/// function does on partial input runs at this step rather than being deferred.
			/// </summary>
			public override FSharpFunc<string, string> Invoke(string arg30)
			{
				FSharpFunc<string, string> clo4 = this.clo3.Invoke(arg30);
				return new bvr(clo4);
			}
		}

		/// <summary>
		/// Second link: it holds the function that still needs three strings.
		/// </summary>
		[Serializable]
		internal sealed class bvt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

			[DebuggerNonUserCode]
			internal bvt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
			{
				this.clo2 = clo2;
			}

			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
			{
				FSharpFunc<string, FSharpFunc<string, string>> clo3 = this.clo2.Invoke(arg20);
				return new bvs(clo3);
			}
		}

		/// <summary>
		/// Head of a four-string chain; calling it with a, then b, c and d produces
		/// clo1(a)(b)(c)(d), one application per link.
		/// </summary>
		[Serializable]
		internal sealed class bvu : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

			[DebuggerNonUserCode]
			internal bvu(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
			{
				this.clo1 = clo1;
			}

			/// <summary>
			/// Each link stores only what it is handed, so a chain can be started once and its
			/// later links reused for different remaining arguments.
			/// </summary>
			public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2 = this.clo1.Invoke(arg10);
				return new bvt(clo2);
			}
		}

		/// <summary>
		/// Final link of the two-string chain that starts at bvw.
		/// </summary>
		[Serializable]
		internal sealed class bvv : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;

			[DebuggerNonUserCode]
			internal bvv(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}

			public override string Invoke(string arg20)
			{
				return clo2.Invoke(arg20);
			}
		}

		/// <summary>
		/// Head of a two-string chain; its Invoke applies the first string and returns bvv holding
		/// the partly applied function.
		/// </summary>
		[Serializable]
		internal sealed class bvw : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;

			[DebuggerNonUserCode]
			internal bvw(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
				return new bvv(clo2);
			}
		}

		/// <summary>
		/// Final link of the two-string chain that starts at bvy; it has the same shape as bvv but
		/// is a separate type.
		/// </summary>
		[Serializable]
		internal sealed class bvx : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;

			[DebuggerNonUserCode]
			internal bvx(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}

			public override string Invoke(string arg20)
			{
				return clo2.Invoke(arg20);
			}
		}

		/// <summary>
		/// Head of a second two-string chain, applying the first string and handing the result to
		/// bvx.
		/// </summary>
		[Serializable]
		internal sealed class bvy : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;

			[DebuggerNonUserCode]
			internal bvy(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
				return new bvx(clo2);
			}
		}

		/// <summary>
		/// Innermost link of the three-string chain bwb, bwa, bvz.
		/// </summary>
		[Serializable]
		internal sealed class bvz : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo3;

			[DebuggerNonUserCode]
			internal bvz(FSharpFunc<string, string> clo3)
			{
				this.clo3 = clo3;
			}

			public override string Invoke(string arg30)
			{
				return clo3.Invoke(arg30);
			}
		}

		/// <summary>
		/// Middle link: it applies the second string and passes the one-string function on to bvz.
		/// </summary>
		[Serializable]
		internal sealed class bwa : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo2;

			[DebuggerNonUserCode]
			internal bwa(FSharpFunc<string, FSharpFunc<string, string>> clo2)
			{
				this.clo2 = clo2;
			}

			public override FSharpFunc<string, string> Invoke(string arg20)
			{
				FSharpFunc<string, string> clo3 = this.clo2.Invoke(arg20);
				return new bvz(clo3);
			}
		}

		/// <summary>
		/// Head of a three-string chain; with strings a, b, c the result is clo1(a)(b)(c).
		/// </summary>
		[Serializable]
		internal sealed class bwb : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

			[DebuggerNonUserCode]
			internal bwb(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, string>> clo2 = this.clo1.Invoke(arg10);
				return new bwa(clo2);
			}
		}

		/// <summary>
		/// Innermost link of the three-string chain bwf, bwe, bwc.
		/// </summary>
		[Serializable]
		internal sealed class bwc : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo3;

			[DebuggerNonUserCode]
			internal bwc(FSharpFunc<string, string> clo3)
			{
				this.clo3 = clo3;
			}

			public override string Invoke(string arg30)
			{
				return clo3.Invoke(arg30);
			}
		}

		/// <summary>
		/// Middle link of that chain, wrapping the function that still needs the third string.
		/// </summary>
		[Serializable]
		internal sealed class bwe : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo2;

			[DebuggerNonUserCode]
			internal bwe(FSharpFunc<string, FSharpFunc<string, string>> clo2)
			{
				this.clo2 = clo2;
			}

			public override FSharpFunc<string, string> Invoke(string arg20)
			{
				FSharpFunc<string, string> clo3 = this.clo2.Invoke(arg20);
				return new bwc(clo3);
			}
		}

		/// <summary>
		/// Head of a second three-string chain, the same shape as bwb with different link types.
		/// </summary>
		[Serializable]
		internal sealed class bwf : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

			[DebuggerNonUserCode]
			internal bwf(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, string>> clo2 = this.clo1.Invoke(arg10);
				return new bwe(clo2);
			}
		}

		/// <summary>
		/// Final link for the two-string chain that starts at bwh.
		/// </summary>
		[Serializable]
		internal sealed class bwg : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;

			[DebuggerNonUserCode]
			internal bwg(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}

			public override string Invoke(string arg20)
			{
				return clo2.Invoke(arg20);
			}
		}

		/// <summary>
		/// Head of a two-string chain that ends in bwg.
		/// </summary>
		[Serializable]
		internal sealed class bwh : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;

			[DebuggerNonUserCode]
			internal bwh(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
				return new bwg(clo2);
			}
		}

		/// <summary>
		/// Final link for the two-string chain that starts at bwj.
		/// </summary>
		[Serializable]
		internal sealed class bwi : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;

			[DebuggerNonUserCode]
			internal bwi(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}

			public override string Invoke(string arg20)
			{
				return clo2.Invoke(arg20);
			}
		}

		/// <summary>
		/// Head of a two-string chain that ends in bwi.
		/// </summary>
		[Serializable]
		internal sealed class bwj : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;

			[DebuggerNonUserCode]
			internal bwj(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
				return new bwi(clo2);
			}
		}

		/// <summary>
		/// Innermost link of the four-string chain bwn, bwm, bwl, bwk.
		/// </summary>
		[Serializable]
		internal sealed class bwk : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo4;

			[DebuggerNonUserCode]
			internal bwk(FSharpFunc<string, string> clo4)
			{
				this.clo4 = clo4;
			}

			public override string Invoke(string arg40)
			{
				return clo4.Invoke(arg40);
			}
		}

		/// <summary>
		/// Third link: it applies the third string and wraps the last step in bwk.
		/// </summary>
		[Serializable]
		internal sealed class bwl : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo3;

			[DebuggerNonUserCode]
			internal bwl(FSharpFunc<string, FSharpFunc<string, string>> clo3)
			{
				this.clo3 = clo3;
			}

			public override FSharpFunc<string, string> Invoke(string arg30)
			{
				FSharpFunc<string, string> clo4 = this.clo3.Invoke(arg30);
				return new bwk(clo4);
			}
		}

		/// <summary>
		/// Second link of the bwn chain.
		/// </summary>
		[Serializable]
		internal sealed class bwm : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

			[DebuggerNonUserCode]
			internal bwm(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
			{
				this.clo2 = clo2;
			}

			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
			{
				FSharpFunc<string, FSharpFunc<string, string>> clo3 = this.clo2.Invoke(arg20);
				return new bwl(clo3);
			}
		}

		/// <summary>
		/// Head of a second four-string chain with the same application order as bvu: first string
		/// here, fourth in bwk.
		/// </summary>
		[Serializable]
		internal sealed class bwn : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

			[DebuggerNonUserCode]
			internal bwn(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2 = this.clo1.Invoke(arg10);
				return new bwm(clo2);
			}
		}

		/// <summary>
		/// Final link for the two-string chain that starts at bwp.
		/// </summary>
		[Serializable]
		internal sealed class bwo : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo2;

			[DebuggerNonUserCode]
			internal bwo(FSharpFunc<string, string> clo2)
			{
				this.clo2 = clo2;
			}

			public override string Invoke(string arg20)
			{
				return clo2.Invoke(arg20);
			}
		}

		/// <summary>
		/// Head of a two-string chain ending in bwo.
		/// </summary>
		[Serializable]
		internal sealed class bwp : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo1;

			[DebuggerNonUserCode]
			internal bwp(FSharpFunc<string, FSharpFunc<string, string>> clo1)
			{
				this.clo1 = clo1;
			}

			public override FSharpFunc<string, string> Invoke(string arg10)
			{
				FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
				return new bwo(clo2);
			}
		}

		/// <summary>
		/// Innermost link taking the fourth string in a chain whose third link is bwr.
		/// </summary>
		[Serializable]
		internal sealed class bwq : FSharpFunc<string, string>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo4;

			[DebuggerNonUserCode]
			internal bwq(FSharpFunc<string, string> clo4)
			{
				this.clo4 = clo4;
			}

			public override string Invoke(string arg40)
			{
				return clo4.Invoke(arg40);
			}
		}

		/// <summary>
		/// Third link: it applies the third string and hands the remaining one-string function to
		/// bwq.
		/// </summary>
		[Serializable]
		internal sealed class bwr : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo3;

			[DebuggerNonUserCode]
			internal bwr(FSharpFunc<string, FSharpFunc<string, string>> clo3)
			{
				this.clo3 = clo3;
			}

			public override FSharpFunc<string, string> Invoke(string arg30)
			{
				FSharpFunc<string, string> clo4 = this.clo3.Invoke(arg30);
				return new bwq(clo4);
			}
		}

		[Serializable]
		internal sealed partial class bws : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			/// <summary>
			/// The function still awaiting three strings; it is hidden from the debugger like the
			/// fields of the other links.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

			[DebuggerNonUserCode]
			internal bws(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
			{
				this.clo2 = clo2;
			}
		}
	}
}
