/*
 * Formats a component id and an index into a parenthesized phase test, and provides wrappers that
 * apply curried F# functions over strings and ints one argument at a time. ComponentIdFormatter
 * fills an sprintf-style format with csid and its int argument. Each closure class holds one
 * curried function in a field. Its Invoke passes one argument to that function and wraps the
 * partial result in the class that takes the remaining arguments, so a full application steps down
 * a chain of classes until the last one returns a string. The chains here take seven, eight and
 * two arguments, and CurryWrapperStage5 holds a nine-argument function.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
	internal sealed partial class ComponentIdFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
	{
		/// <summary>
		/// Builds the text for one index by applying the format first to csid and then to pIdx.
		/// csid is read on every call, so the output shows its value at call time.
		/// </summary>
		public override string Invoke(int pIdx)
		{
			// The format has a %s slot followed by a %d slot, which types the formatter as string
			// -> int -> string. It is rebuilt on every call, not cached. The "= 2" is literal
			// format text and never varies with the arguments.
			FSharpFunc<string, FSharpFunc<int, string>> format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("(C_%s_%d_PHASE = 2)"));
			// InvokeFast supplies both arguments in order: csid fills %s and pIdx fills %d. With
			// csid "PUMP" and pIdx 3, the format text gives "(C_PUMP_3_PHASE = 2)". A negative
			// index keeps its sign, so -1 gives "(C_PUMP_-1_PHASE = 2)".
			return global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string>(new StringIntChainWrap(format), csid, pIdx);
		}
	}

	/// <summary>
	/// Last link of the seven-argument chain. It holds a function that needs only the final int and
	/// returns the finished string.
	/// </summary>
	[global::System.Serializable]
	internal sealed class IntArgClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
	{
		/// <summary>
		/// Hidden from debugger variable windows, so inspecting a wrapper shows no wrapped
		/// function. The same attribute is on every WrappedFunc and Inner field below.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<int, string> WrappedFunc;

		/// <summary>
		/// Stores the reference as given, with no null check; every constructor here does the same.
		/// A null function fails with a NullReferenceException only when Invoke runs, not at
		/// construction.
		/// </summary>
		internal IntArgClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, string> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Forwards the int unchanged. No further wrapper is created, because the result is already
		/// a string.
		/// </summary>
		public override string Invoke(int arg70)
		{
			return WrappedFunc.Invoke(arg70);
		}
	}

	/// <summary>
	/// Sixth link of the seven-argument chain. It takes the last string argument before the
	/// trailing int.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringArgClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, string>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> WrappedFunc;

		internal StringArgClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the string and re-wraps the remaining int-to-string function in IntArgClosure,
		/// so the caller still receives a wrapper type. Each call allocates one new wrapper.
		/// </summary>
		public override FSharpFunc<int, string> Invoke(string arg60)
		{
			FSharpFunc<int, string> next = WrappedFunc.Invoke(arg60);
			return new IntArgClosure(next);
		}
	}

	/// <summary>
	/// Fifth link of the seven-argument chain, with two strings left before the closing int.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringPairClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> WrappedFunc;

		internal StringPairClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Passes one string on and hands the rest of the function to StringArgClosure.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg50)
		{
			FSharpFunc<string, FSharpFunc<int, string>> next = WrappedFunc.Invoke(arg50);
			return new StringArgClosure(next);
		}
	}

	/// <summary>
	/// Fourth link of the seven-argument chain: three strings and then an int remain.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringTripleClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> WrappedFunc;

		internal StringTripleClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// The argument is applied at once, not held back. Any side effect of the wrapped function
		/// therefore happens at this step, not when the final string is produced.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg40)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> next = WrappedFunc.Invoke(arg40);
			return new StringPairClosure(next);
		}
	}

	/// <summary>
	/// Third link of the seven-argument chain, and the first in it to take an int. It sits between
	/// the two leading strings and the three trailing strings.
	/// </summary>
	[global::System.Serializable]
	internal sealed class IntThenStringsClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> WrappedFunc;

		internal IntThenStringsClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the int and moves on to StringTripleClosure for the three strings that follow.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(int arg30)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> next = WrappedFunc.Invoke(arg30);
			return new StringTripleClosure(next);
		}
	}

	/// <summary>
	/// Second link of the seven-argument chain: one string, then the int, then the remaining four
	/// arguments.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringIntStringsClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> WrappedFunc;

		internal StringIntStringsClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// The result goes into IntThenStringsClosure, because an int comes next in the argument
		/// order.
		/// </summary>
		public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string arg20)
		{
			FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> next = WrappedFunc.Invoke(arg20);
			return new IntThenStringsClosure(next);
		}
	}

	/// <summary>
	/// Entry of the seven-argument chain, with arguments in the order string, string, int, string,
	/// string, string, int and a string result. Calling Invoke seven times, each time on the
	/// previous result, passes through each class from here down to IntArgClosure, one argument per
	/// class.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringPairIntStringsClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> WrappedFunc;

		internal StringPairIntStringsClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Each call returns a fresh wrapper, and Invoke only reads WrappedFunc. A partial result
		/// from this step can therefore be kept and applied again to different remaining arguments.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> Invoke(string arg10)
		{
			FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> next = WrappedFunc.Invoke(arg10);
			return new StringIntStringsClosure(next);
		}
	}

	/// <summary>
	/// Last link of the two-argument string chain. It forwards the second string and returns the
	/// wrapped function's result as is.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringIdentityClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, string> WrappedFunc;

		internal StringIdentityClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, string> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		public override string Invoke(string arg20)
		{
			return WrappedFunc.Invoke(arg20);
		}
	}

	/// <summary>
	/// Entry of the two-string chain. The first Invoke applies one string and returns a
	/// StringIdentityClosure; invoking that with the second string yields the result.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringPairIdentityClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, string>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> WrappedFunc;

		internal StringPairIdentityClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Only one wrapper is allocated per call, after which the string-to-string remainder needs
		/// no further re-wrapping.
		/// </summary>
		public override FSharpFunc<string, string> Invoke(string arg10)
		{
			FSharpFunc<string, string> next = WrappedFunc.Invoke(arg10);
			return new StringIdentityClosure(next);
		}
	}

	/// <summary>
	/// Last link of the eight-argument chain. It has the same shape as StringIdentityClosure but is
	/// a separate type, reached through IntStringTailClosure.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, string> WrappedFunc;

		internal StringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, string> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Returns the wrapped function's string for the final string argument.
		/// </summary>
		public override string Invoke(string arg130)
		{
			return WrappedFunc.Invoke(arg130);
		}
	}

	/// <summary>
	/// Seventh link of the eight-argument chain: the second int, then the closing string.
	/// </summary>
	[global::System.Serializable]
	internal sealed class IntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<string, string>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> WrappedFunc;

		internal IntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the int and wraps the string-to-string remainder in StringTailClosure.
		/// </summary>
		public override FSharpFunc<string, string> Invoke(int arg120)
		{
			FSharpFunc<string, string> next = WrappedFunc.Invoke(arg120);
			return new StringTailClosure(next);
		}
	}

	/// <summary>
	/// Sixth link of the eight-argument chain: string, int and string remain.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> WrappedFunc;

		internal StringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the string and hands the int-first remainder to IntStringTailClosure.
		/// </summary>
		public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg110)
		{
			FSharpFunc<int, FSharpFunc<string, string>> next = WrappedFunc.Invoke(arg110);
			return new IntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Fifth link of the eight-argument chain. It takes the first of the two int arguments.
	/// </summary>
	[global::System.Serializable]
	internal sealed class IntStringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> WrappedFunc;

		internal IntStringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the first int; the next stage expects string, int, string in that order.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg100)
		{
			FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = WrappedFunc.Invoke(arg100);
			return new StringIntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Fourth link of the eight-argument chain: string, int, string, int, string remain.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringIntStringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> WrappedFunc;

		internal StringIntStringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Passes the string on and wraps the int-first remainder in IntStringIntStringTailClosure.
		/// </summary>
		public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg90)
		{
			FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> next = WrappedFunc.Invoke(arg90);
			return new IntStringIntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Third link of the eight-argument chain, with two strings ahead of the first int.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringPairIntStringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> WrappedFunc;

		internal StringPairIntStringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies one of the two leading strings and moves to StringIntStringIntStringTailClosure.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg80)
		{
			FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> next = WrappedFunc.Invoke(arg80);
			return new StringIntStringIntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Second link of the eight-argument chain, with three strings ahead of the first int.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringTripleIntStringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> WrappedFunc;

		internal StringTripleIntStringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies one string and hands the remaining six arguments to
		/// StringPairIntStringIntStringTailClosure.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> Invoke(string arg70)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> next = WrappedFunc.Invoke(arg70);
			return new StringPairIntStringIntStringTailClosure(next);
		}
	}

	/// <summary>
	/// Entry of the eight-argument chain: four strings, int, string, int, string, returning a
	/// string. Eight successive Invoke calls pass through the eight classes down to
	/// StringTailClosure, one argument per class.
	/// </summary>
	[global::System.Serializable]
	internal sealed class StringQuadIntStringIntStringTailClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> WrappedFunc;

		internal StringQuadIntStringIntStringTailClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>> wrappedFunc)
		{
			this.WrappedFunc = wrappedFunc;
		}

		/// <summary>
		/// Applies the first string and hands the remaining seven arguments to
		/// StringTripleIntStringIntStringTailClosure.
		/// </summary>
		public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Invoke(string arg60)
		{
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>> next = WrappedFunc.Invoke(arg60);
			return new StringTripleIntStringIntStringTailClosure(next);
		}
	}

	[global::System.Serializable]
	internal sealed partial class CurryWrapperStage5 : global::Microsoft.FSharp.Core.FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
	{
		/// <summary>
		/// Holds a nine-argument function: five strings, int, string, int, string, returning a
		/// string. After its first string is applied, the remaining type matches what
		/// StringQuadIntStringIntStringTailClosure wraps.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>> Inner;
	}
}
