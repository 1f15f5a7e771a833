/*
 * Applies a curried function one argument at a time, with a separate wrapper object for each step.
 * Every class derives from FSharpFunc and holds the function it wraps in Inner. On Invoke it
 * applies Inner to the argument and wraps the partly applied result in the class for the remaining
 * arguments. Three six-argument chains take int, string, string, int, int, string in that order
 * and end in a string->string step that returns Inner's result unchanged; one chain takes string,
 * int, string; another takes int then string. Each step calls Inner at once, so any work the
 * wrapped function does on getting an argument happens at that step, not when the final string
 * appears.
 */
namespace Melronor.Export.CadTwinMedia;

public static partial class AssemblySopEmitter
{
    internal sealed partial class IntStringStringPartialQuater : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        /// <summary>
        /// Middle step of the string, int, string chain: applies Inner to the int and wraps the
        /// string-&gt;string it returns in StringToStringAdapterQuater, which takes the last
        /// argument.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
            // The int reaches Inner right away; if Inner throws here, no wrapper is built and the
            // caller gets the exception instead of a partial value.
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringToStringAdapterQuater(next);
        }
    }

    /// <summary>
    /// Serializable lets runtime serializers write this wrapper, but Inner is written with it, so a
    /// chain round-trips only if the wrapped function's runtime type is also serializable.
    /// </summary>
    [System.Serializable]
    internal sealed class JaOnSensorFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Hidden from debugger variable windows, so looking at a formatter in the debugger does
        /// not show the wrapped function; reach it through Inner in code or in the immediate
        /// window.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        /// <summary>
        /// DebuggerNonUserCode makes a debugger with Just My Code turned on step over this
        /// constructor rather than into it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal JaOnSensorFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
            // Stored exactly as given with no null check, so a null inner is accepted here and
            // fails only on the first Invoke.
            Inner = inner;
        }

        /// <summary>
        /// First step of the string, int, string chain. Example:
        /// j.Invoke("x").Invoke(2).Invoke("y") calls one Inner per layer across three layers and
        /// returns what the innermost string-&gt;string yields for "y".
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
            // The return type is the exact remaining signature, so the compiler checks that this
            // step wraps into a class for an int and then a string.
            return new AssemblySopEmitter.IntStringStringPartialQuater(next);
        }
    }

    /// <summary>
    /// Last step of the chain that starts at KoreanAbnormalTextFormatter; it adds no behaviour of
    /// its own.
    /// </summary>
    [System.Serializable]
    internal sealed class StringToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Public and writable: giving it a new function changes what later Invoke calls on this
        /// instance reach. Partial results already returned keep the function they were built with,
        /// because each holds its own next value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        /// <summary>
        /// No further wrapping happens here, so this is where the finished string comes out;
        /// exceptions from Inner pass through unchanged.
        /// </summary>
        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Fifth step of the KoreanAbnormalTextFormatter chain: turns int-&gt;(string-&gt;string) into
    /// a StringToStringWrapper for the last argument.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
            // next is passed straight into the wrapper without a null check, so a null returned by
            // Inner surfaces only when the final string is applied.
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringToStringWrapper(next);
        }
    }

    /// <summary>
    /// Fourth step of the KoreanAbnormalTextFormatter chain: takes the first of the two ints and
    /// hands the rest to IntToStringWrapper.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntToStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntIntToStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntToStringWrapper(next);
        }
    }

    /// <summary>
    /// Third step of the KoreanAbnormalTextFormatter chain: takes the second string; the two ints
    /// and the final string still follow.
    /// </summary>
    [System.Serializable]
    internal sealed class StringIntIntToStringCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringIntIntToStringCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntIntToStringCurry(next);
        }
    }

    /// <summary>
    /// Second step of the KoreanAbnormalTextFormatter chain: takes the first string after the
    /// leading int.
    /// </summary>
    [System.Serializable]
    internal sealed class StringStringIntIntToStringCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringStringIntIntToStringCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringIntIntToStringCurry(next);
        }
    }

    /// <summary>
    /// Entry point of a six-argument chain taking int, string, string, int, int, string. It derives
    /// from FSharpFunc directly rather than from an OptimizedClosures type, so an F# caller passing
    /// several arguments at once through InvokeFast falls back to one Invoke per argument, and
    /// every wrapper below is actually built.
    /// </summary>
    [System.Serializable]
    internal sealed class KoreanAbnormalTextFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal KoreanAbnormalTextFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner) {
            Inner = inner;
        }

        /// <summary>
        /// Trace: k.Invoke(3) gives StringStringIntIntToStringCurry, .Invoke("a") gives
        /// StringIntIntToStringCurry, .Invoke("b") gives IntIntToStringCurry, .Invoke(1) gives
        /// IntToStringWrapper, .Invoke(2) gives StringToStringWrapper, and .Invoke("c") returns the
        /// string. One full application therefore allocates five wrapper objects.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(int arg) {
            // Inner runs now with only the int, before any later argument exists. Work it does on
            // the int is done once per call here, not once per final string.
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringStringIntIntToStringCurry(next);
        }
    }

    /// <summary>
    /// Last step of the EnAbnormalTextFormatter chain. It behaves the same as StringToStringWrapper
    /// but is a separate type, so a change made to one chain's step does not reach the other
    /// chains.
    /// </summary>
    [System.Serializable]
    internal sealed class StringToStringForwarder : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringForwarder(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Fifth step of the EnAbnormalTextFormatter chain: the second int goes to Inner and
    /// StringToStringForwarder takes the final string.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringForwarder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringForwarder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringToStringForwarder(next);
        }
    }

    /// <summary>
    /// Fourth step of the EnAbnormalTextFormatter chain, taking the first int after the two
    /// strings.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntIntToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Third step of the EnAbnormalTextFormatter chain, taking the second string and wrapping into
    /// IntIntToStringWrapper.
    /// </summary>
    [System.Serializable]
    internal sealed class StringIntIntToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringIntIntToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntIntToStringWrapper(next);
        }
    }

    /// <summary>
    /// Second step of the EnAbnormalTextFormatter chain, taking the first string.
    /// </summary>
    [System.Serializable]
    internal sealed class StringStringIntIntToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringStringIntIntToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringIntIntToStringWrapper(next);
        }
    }

    /// <summary>
    /// Same argument order and same step-by-step behaviour as KoreanAbnormalTextFormatter. Only the
    /// wrapper types differ: StringStringIntIntToStringWrapper, StringIntIntToStringWrapper,
    /// IntIntToStringWrapper, IntToStringForwarder, then StringToStringForwarder.
    /// </summary>
    [System.Serializable]
    internal sealed class EnAbnormalTextFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EnAbnormalTextFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner) {
            Inner = inner;
        }

        /// <summary>
        /// All text this chain produces comes from Inner; the wrappers add, drop or reorder
        /// nothing. For arguments (3, "a", "b", 1, 2, "c") the result equals Inner applied to those
        /// six values in that order.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringStringIntIntToStringWrapper(next);
        }
    }

    /// <summary>
    /// Last step of the DeAbnormalTextFormatter chain, forwarding the final string to Inner.
    /// </summary>
    [System.Serializable]
    internal sealed class StringToStringAdapter2 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringAdapter2(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Fifth step of the DeAbnormalTextFormatter chain; despite the numeric suffix it wraps into
    /// StringToStringAdapter2.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringAdapter3 : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringAdapter3(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringToStringAdapter2(next);
        }
    }

    /// <summary>
    /// Fourth step of the DeAbnormalTextFormatter chain, taking the first of the two ints.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntToStringAdapter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntIntToStringAdapter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntToStringAdapter3(next);
        }
    }

    /// <summary>
    /// Third step of the DeAbnormalTextFormatter chain, taking the second string.
    /// </summary>
    [System.Serializable]
    internal sealed class StringIntIntToStringAdapter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringIntIntToStringAdapter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.IntIntToStringAdapter(next);
        }
    }

    /// <summary>
    /// Second step of the DeAbnormalTextFormatter chain, taking the first string after the leading
    /// int.
    /// </summary>
    [System.Serializable]
    internal sealed class StringStringIntIntToStringAdapter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringStringIntIntToStringAdapter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> inner) {
            Inner = inner;
        }

        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Invoke(string arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringIntIntToStringAdapter(next);
        }
    }

    /// <summary>
    /// Third six-argument entry point, with the same order int, string, string, int, int, string.
    /// Its steps are StringStringIntIntToStringAdapter, StringIntIntToStringAdapter,
    /// IntIntToStringAdapter, IntToStringAdapter3 and StringToStringAdapter2.
    /// </summary>
    [System.Serializable]
    internal sealed class DeAbnormalTextFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DeAbnormalTextFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>> inner) {
            Inner = inner;
        }

        /// <summary>
        /// A partial value returned here can be invoked again with a different next argument. Each
        /// call reaches Inner afresh and builds a new wrapper, so one partial application can serve
        /// several continuations as far as Inner's own functions allow.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringStringIntIntToStringAdapter(next);
        }
    }

    /// <summary>
    /// Final step of the int-then-string chain started by IntToStringBinder.
    /// </summary>
    [System.Serializable]
    internal sealed class StringToStringBinder : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringBinder(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        /// <summary>
        /// Returns Inner's result for the string as it is; nothing here inspects or changes the
        /// text.
        /// </summary>
        public override string Invoke(string arg) {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-argument chain, int then string: the int goes to Inner right away, and the
    /// string-&gt;string it returns is wrapped in StringToStringBinder.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringBinder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringBinder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        /// <summary>
        /// Example: b.Invoke(5).Invoke("t") calls Inner with 5, then calls the resulting function
        /// with "t", allocating one StringToStringBinder in between.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(arg);
            return new AssemblySopEmitter.StringToStringBinder(next);
        }
    }
}
