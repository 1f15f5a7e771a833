/*
 * Produces strings from a captured identifier plus a field name, and applies long curried string
 * formatters one argument at a time. Three one-argument functions each keep an identifier (tsid or
 * csid). Given a field, each passes the pair to stWorkMeasRegister or stWorkTokenRegister. Two
 * chains of wrappers mirror curried functions: each Invoke applies its inner function to one
 * argument and wraps the partial result in the wrapper one level smaller, until the last wrapper
 * returns the final string. TokenGuardFormatter heads a six-string chain, StringIntFuncCurry2
 * heads a nine-argument chain whose second argument is an int, and ReuseCompletedFormatter hands
 * its first argument straight to its inner function.
 */
namespace Melronor.Codegen;

using System;

using Microsoft.FSharp.Core;
using Melronor.Ir;

public static partial class CodegenEngine
{
    /// <summary>
    /// Fixes the first argument of a two-argument call at construction, so each Invoke needs only
    /// the field and returns stWorkMeasRegister(tsid, field). The same tsid is reused for every
    /// field passed in.
    /// </summary>
    [Serializable]
    internal sealed class TargetTokenFallback : FSharpFunc<string, string>
    {
        /// <summary>
        /// Public and mutable, and read on every call, so assigning a new value after construction
        /// changes the result of every later Invoke.
        /// </summary>
        public string tsid;

        internal TargetTokenFallback(string tsid)
        {
            this.tsid = tsid;
        }

        public override string Invoke(string field)
        {
            // The captured identifier goes first and the field second. For tsid "A" and field "B"
            // the call is stWorkMeasRegister("A", "B").
            return CodegenEngine.stWorkMeasRegister(tsid, field);
        }
    }

    /// <summary>
    /// Last step of the six-string chain: applying the sixth argument yields the string itself, so
    /// this only delegates to the wrapped one-argument function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper5 : FSharpFunc<string, string>
    {
        /// <summary>
        /// Must be set before Invoke, which dereferences it without a check and would throw
        /// NullReferenceException if it were null.
        /// </summary>
        public FSharpFunc<string, string> InnerFunc6;

        internal StringFuncWrapper5(FSharpFunc<string, string> innerFunc6)
        {
            this.InnerFunc6 = innerFunc6;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc6.Invoke(arg);
        }
    }

    /// <summary>
    /// Takes the fifth of six arguments. The inner function's one-argument result is wrapped in
    /// StringFuncWrapper5 rather than returned directly, so every stage of the chain stays one of
    /// these wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc5;

        internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc5)
        {
            this.InnerFunc5 = innerFunc5;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            // The inner function runs at this stage, so any work or exception it causes happens
            // when the fifth argument is supplied, not when the final string is asked for.
            FSharpFunc<string, string> next = InnerFunc5.Invoke(arg);
            return new StringFuncWrapper5(next);
        }
    }

    /// <summary>
    /// Takes the fourth of six arguments and hands the remaining two-argument function to
    /// StringFuncCurry2.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc4;

        internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc4)
        {
            this.InnerFunc4 = innerFunc4;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc4.Invoke(arg);
            return new StringFuncCurry2(next);
        }
    }

    /// <summary>
    /// Takes the third of six arguments and hands the remaining three-argument function to
    /// StringFuncCurry3.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc3;

        internal StringFuncCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc3)
        {
            this.InnerFunc3 = innerFunc3;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunc3.Invoke(arg);
            return new StringFuncCurry3(next);
        }
    }

    /// <summary>
    /// Takes the second of six arguments and hands the remaining four-argument function to
    /// StringFuncCurry4.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc2;

        internal StringFuncCurry5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc2)
        {
            this.InnerFunc2 = innerFunc2;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = InnerFunc2.Invoke(arg);
            return new StringFuncCurry4(next);
        }
    }

    /// <summary>
    /// Entry point of the six-string chain. Applying arguments a, b, c, d, e, f in turn passes
    /// through this class, StringFuncCurry5, StringFuncCurry4, StringFuncCurry3, StringFuncCurry2
    /// and StringFuncWrapper5. The final string equals InnerFunc1 applied to the same six arguments
    /// in the same order.
    /// </summary>
    [Serializable]
    internal sealed class TokenGuardFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> InnerFunc1;

        internal TokenGuardFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerFunc1)
        {
            this.InnerFunc1 = innerFunc1;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            // Each application creates a new wrapper, so applying the same first argument twice
            // yields two independent partial functions that share only InnerFunc1's results.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = InnerFunc1.Invoke(arg);
            return new StringFuncCurry5(next);
        }
    }

    /// <summary>
    /// Same shape as TargetTokenFallback, but it keeps csid and calls stWorkTokenRegister instead
    /// of stWorkMeasRegister.
    /// </summary>
    [Serializable]
    internal sealed class CurrentTokenResolver : FSharpFunc<string, string>
    {
        public string csid;

        internal CurrentTokenResolver(string csid)
        {
            this.csid = csid;
        }

        public override string Invoke(string field)
        {
            // The result for csid "A" and field "B" is stWorkTokenRegister("A", "B"). The field
            // changes per call while csid stays as captured.
            return CodegenEngine.stWorkTokenRegister(csid, field);
        }
    }

    /// <summary>
    /// Keeps the same csid as CurrentTokenResolver but calls stWorkMeasRegister, so the two differ
    /// only in which method receives the identical pair.
    /// </summary>
    [Serializable]
    internal sealed class CurrentTokenFallback : FSharpFunc<string, string>
    {
        public string csid;

        internal CurrentTokenFallback(string csid)
        {
            this.csid = csid;
        }

        public override string Invoke(string field)
        {
            return CodegenEngine.stWorkMeasRegister(csid, field);
        }
    }

    /// <summary>
    /// Last step of the nine-argument chain: it receives the ninth argument, a string, and returns
    /// the string produced by the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperAlt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc10;

        internal StringFuncWrapperAlt(FSharpFunc<string, string> innerFunc10)
        {
            this.InnerFunc10 = innerFunc10;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc10.Invoke(arg);
        }
    }

    /// <summary>
    /// Takes the eighth argument and wraps the one-argument remainder in StringFuncWrapperAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2Alt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc9;

        internal StringFuncCurry2Alt(FSharpFunc<string, FSharpFunc<string, string>> innerFunc9)
        {
            this.InnerFunc9 = innerFunc9;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = InnerFunc9.Invoke(arg);
            return new StringFuncWrapperAlt(next);
        }
    }

    /// <summary>
    /// Takes the seventh argument and wraps the two-argument remainder in StringFuncCurry2Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry3Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc8;

        internal StringFuncCurry3Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc8)
        {
            this.InnerFunc8 = innerFunc8;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc8.Invoke(arg);
            return new StringFuncCurry2Alt(next);
        }
    }

    /// <summary>
    /// Takes the sixth argument and wraps the three-argument remainder in StringFuncCurry3Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry4Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc7;

        internal StringFuncCurry4Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc7)
        {
            this.InnerFunc7 = innerFunc7;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunc7.Invoke(arg);
            return new StringFuncCurry3Alt(next);
        }
    }

    /// <summary>
    /// Takes the fifth argument and wraps the four-argument remainder in StringFuncCurry4Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry5Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc6Alt;

        internal StringFuncCurry5Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc6Alt)
        {
            this.InnerFunc6Alt = innerFunc6Alt;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = InnerFunc6Alt.Invoke(arg);
            return new StringFuncCurry4Alt(next);
        }
    }

    /// <summary>
    /// Takes the fourth argument and wraps the five-argument remainder in StringFuncCurry5Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry6Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> InnerFunc5Alt;

        internal StringFuncCurry6Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerFunc5Alt)
        {
            this.InnerFunc5Alt = innerFunc5Alt;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = InnerFunc5Alt.Invoke(arg);
            return new StringFuncCurry5Alt(next);
        }
    }

    /// <summary>
    /// Takes the third argument, the first string after the int, and wraps the six-argument
    /// remainder in StringFuncCurry6Alt.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry7Alt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> InnerFunc4Alt;

        internal StringFuncCurry7Alt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> innerFunc4Alt)
        {
            this.InnerFunc4Alt = innerFunc4Alt;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = InnerFunc4Alt.Invoke(arg);
            return new StringFuncCurry6Alt(next);
        }
    }

    /// <summary>
    /// The only stage that takes an int. The second argument of the nine-argument chain arrives
    /// here unchanged and goes to InnerFunc3Alt. The remaining seven strings then pass from
    /// StringFuncCurry7Alt down to StringFuncWrapperAlt.
    /// </summary>
    [Serializable]
    internal sealed class IntStringFuncCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> InnerFunc3Alt;

        internal IntStringFuncCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> innerFunc3Alt)
        {
            this.InnerFunc3Alt = innerFunc3Alt;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> next = InnerFunc3Alt.Invoke(arg);
            return new StringFuncCurry7Alt(next);
        }
    }

    /// <summary>
    /// Entry point of the nine-argument chain: a string, then an int, then seven strings. Applying
    /// s, 3, t1 through t7 flows through this class, IntStringFuncCurry and the Alt wrappers from 7
    /// down to StringFuncWrapperAlt. The final value equals InnerFunc2Alt applied to all nine
    /// arguments.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurry2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> InnerFunc2Alt;

        internal StringIntFuncCurry2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> innerFunc2Alt)
        {
            this.InnerFunc2Alt = innerFunc2Alt;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> next = InnerFunc2Alt.Invoke(arg);
            return new IntStringFuncCurry(next);
        }
    }

    [Serializable]
    internal sealed partial class ReuseCompletedFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>
    {
        /// <summary>
        /// A function of ten arguments: two strings, an int, then seven strings, returning a
        /// string. After the first string, the remaining nine have the same types as
        /// StringIntFuncCurry2's.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> Inner;

        internal ReuseCompletedFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>> inner)
        {
            this.Inner = inner;
        }

            /// <summary>
            /// Unlike the other stages, the result of the first application is returned as is
            /// rather than wrapped in StringIntFuncCurry2. The caller therefore receives whatever
            /// function object Inner produced for that argument.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> Invoke(string arg) => this.Inner.Invoke(arg);
    }
}
