/*
 * Wraps curried string functions so that each Invoke takes one string argument. bww and bwt apply
 * their first argument to the function they hold and pass the partial result to the next stage. In
 * the bww → bwv → bwu chain, the last stage returns the held function's string unchanged, so the
 * chain adds no transformation of its own. A null argument is handed through to the held function
 * as is.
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
		internal sealed partial class bws : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			/// <summary>
			/// Applies the held function to this stage's argument and wraps what remains in bwr for
			/// the arguments still to come.
			/// </summary>
			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
			{
				FSharpFunc<string, FSharpFunc<string, string>> fun = this.clo2.Invoke(arg20);
				return new CoreEngine.bwr(fun);
			}
		}
		/// <summary>
		/// First stage of a four-string curried chain, continued by bws. Callers supply the
		/// arguments one Invoke at a time, in order.
		/// </summary>
		[Serializable]
		internal sealed class bwt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
			{
				this.clo1 = clo1;
			}
			/// <summary>
			/// The held function receives arg10 first, and each later stage binds the next
			/// position. Reordering the stages would shift arguments into the wrong slots.
			/// </summary>
			public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bws(fun);
			}
		}
		/// <summary>
		/// Last stage of the bww → bwv → bwu chain. Its Invoke forwards the third string and
		/// returns whatever the held function yields, including null or an exception.
		/// </summary>
		[Serializable]
		internal sealed class bwu : FSharpFunc<string, string>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, string> clo3;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwu(FSharpFunc<string, string> clo3)
			{
				this.clo3 = clo3;
			}
			public override string Invoke(string arg30)
			{
				return this.clo3.Invoke(arg30);
			}
		}
		/// <summary>
		/// Middle stage: binds the second string and wraps the remaining one-argument function in
		/// bwu.
		/// </summary>
		[Serializable]
		internal sealed class bwv : FSharpFunc<string, FSharpFunc<string, string>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, string>> clo2;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwv(FSharpFunc<string, FSharpFunc<string, string>> clo2)
			{
				this.clo2 = clo2;
			}
			public override FSharpFunc<string, string> Invoke(string arg20)
			{
				FSharpFunc<string, string> fun = this.clo2.Invoke(arg20);
				return new CoreEngine.bwu(fun);
			}
		}
		/// <summary>
		/// Entry of a three-string curried chain. Applying it as f a b c walks bww, bwv and bwu,
		/// and yields exactly clo1 applied to a, b and c.
		/// </summary>
		[Serializable]
		internal sealed class bww : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
		{
			[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
			public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bww(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
			{
				this.clo1 = clo1;
			}
			public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
			{
				FSharpFunc<string, FSharpFunc<string, string>> fun = this.clo1.Invoke(arg10);
				return new CoreEngine.bwv(fun);
			}
		}
	}
}
