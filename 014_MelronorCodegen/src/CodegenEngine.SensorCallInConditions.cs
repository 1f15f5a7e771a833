/*
 * Builds condition-expression text for one call of a work item, choosing a shape by whether the
 * call spec carries a sensor input address. SensorCallInCondition and PhaseOnlyCondition take the
 * same (work, call index, call spec) tuple and split the cases between them. The first returns a
 * phase test joined by AND to an IO_CALL_IN flag when the address is present. The second returns
 * the bare phase test when it is absent, so for any one call spec exactly one of them returns
 * Some. The remaining classes are F# closure objects that apply a curried function one argument at
 * a time: each step wraps the partial result in the next smaller wrapper until a plain forwarder
 * yields the string.
 */
using System;
using System.Diagnostics;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    internal sealed partial class SensorCallInCondition : FSharpFunc<Tuple<IrWork, int, IrCallSpec>, FSharpOption<string>>
    {
        /// <summary>
        /// Unpacks the tuple in the order work, index, spec. The same index is written twice below
        /// so that both generated names refer to the same call slot.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<IrWork, int, IrCallSpec> tupledArg)
        {
            IrWork work = tupledArg.Item1;
            int callIndex = tupledArg.Item2;
            IrCallSpec callSpec = tupledArg.Item3;
            // With no sensor address there is no input flag to test, so this case is left to
            // PhaseOnlyCondition, which handles exactly the null case.
            if (callSpec.SensorInputAddressOpt == null)
            {
                // The F# runtime represents the option None as null, so callers see None here
                // rather than an empty string.
                return null;
            }
            // Computed once and reused for both %s holes, so the phase name and the input name are
            // built from the same identifier text.
            string stId = CodegenEngine.safeStId(work.Id);
            // The format has four holes, filled in the order string, int, string, int. The nested
            // curried type of format mirrors that order, so any edit to the pattern that adds,
            // drops or reorders holes must change these type arguments to match.
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<string, int, string, int>>("((C_%s_%d_PHASE = 1) AND IO_CALL_IN_%s_%d)"));
            // InvokeFast applies all four arguments in one call. Example: if safeStId returned W1
            // and callIndex were 2, the result would be ((C_W1_2_PHASE = 1) AND IO_CALL_IN_W1_2).
            return FSharpOption<string>.Some(FSharpFunc<string, int>.InvokeFast<string, int, string>(format, stId, callIndex, stId, callIndex));
        }

        /// <summary>
        /// Shared instance, handed out instead of allocating a new closure object for each use.
        /// </summary>
        internal static readonly SensorCallInCondition Instance = new SensorCallInCondition();
    }

    /// <summary>
    /// Final step of the two-argument chain built by StringFormatCurry. It holds the format already
    /// applied to its string and yields the finished text once given the int.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder4 : FSharpFunc<int, string>
    {
        /// <summary>
        /// Hidden from debugger variable views; assigned only by the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntToStringForwarder4(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        /// <summary>
        /// Pure pass-through: all formatting work happens inside the inner function.
        /// </summary>
        public override string Invoke(int arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Wraps the (string, int) format used by PhaseOnlyCondition, so that applying the string
    /// returns an IntToStringForwarder4 rather than the raw partial result.
    /// </summary>
    [Serializable]
    internal sealed class StringFormatCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringFormatCurry(FSharpFunc<string, FSharpFunc<int, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            // Applying the string fills the first hole of the format; the int is still pending.
            FSharpFunc<int, string> inner = PartialFunc.Invoke(arg);
            return new IntToStringForwarder4(inner);
        }
    }

    /// <summary>
    /// Mirror of SensorCallInCondition with the null test inverted.
    /// </summary>
    [Serializable]
    internal sealed class PhaseOnlyCondition : FSharpFunc<Tuple<IrWork, int, IrCallSpec>, FSharpOption<string>>
    {
        [DebuggerNonUserCode]
        internal PhaseOnlyCondition()
        {
        }

        /// <summary>
        /// Unpacks the tuple in the same order as SensorCallInCondition does.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<IrWork, int, IrCallSpec> tupledArg)
        {
            IrWork work = tupledArg.Item1;
            int callIndex = tupledArg.Item2;
            IrCallSpec callSpec = tupledArg.Item3;
            // Only calls without a sensor input address get a condition here. With an address,
            // this method returns None and SensorCallInCondition supplies the longer form.
            if (callSpec.SensorInputAddressOpt == null)
            {
                string stId = CodegenEngine.safeStId(work.Id);
                // Two holes, string then int, matching the two-level curried type.
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("(C_%s_%d_PHASE = 1)"));
                // StringFormatCurry is not an optimized multi-argument closure, so InvokeFast
                // falls back to applying stId and then callIndex one at a time through the
                // wrappers. Example: stId W1 and index 0 give (C_W1_0_PHASE = 1).
                return FSharpOption<string>.Some(FSharpFunc<string, int>.InvokeFast<string>(new StringFormatCurry(format), stId, callIndex));
            }
            // null is the option None: a call that has a sensor address gets no phase-only
            // condition.
            return null;
        }

        /// <summary>
        /// Created through the parameterless constructor above and shared by all callers.
        /// </summary>
        internal static readonly PhaseOnlyCondition Instance = new PhaseOnlyCondition();
    }

    /// <summary>
    /// Leaf of the StringPairCurry chain: returns whatever the held one-argument function returns.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringForwarder2(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the first of two string arguments and wraps the remainder in StringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringPairCurry(FSharpFunc<string, FSharpFunc<string, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        /// <summary>
        /// The returned wrapper still needs the second string before any text is produced.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> inner = PartialFunc.Invoke(arg);
            return new StringForwarder2(inner);
        }
    }

    /// <summary>
    /// Leaf for StringChainCurry, with the same pass-through body as the other string forwarders
    /// but kept as a distinct type for its chain.
    /// </summary>
    [Serializable]
    internal sealed class StringChainForwarder : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringChainForwarder(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// First step of a two-string chain that ends in StringChainForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringChainCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringChainCurry(FSharpFunc<string, FSharpFunc<string, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> inner = PartialFunc.Invoke(arg);
            return new StringChainForwarder(inner);
        }
    }

    /// <summary>
    /// Leaf of the six-argument chain that starts at StringIntTripleCurry; it receives the last int
    /// and returns the text.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringRelay2 : FSharpFunc<int, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntToStringRelay2(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Fifth step of that chain: takes the last string and hands on IntToStringRelay2 for the
    /// closing int.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurry2 : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringIntCurry2(FSharpFunc<string, FSharpFunc<int, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> inner = PartialFunc.Invoke(arg);
            return new IntToStringRelay2(inner);
        }
    }

    /// <summary>
    /// Fourth step of the same chain, leaving one string and one int still to apply.
    /// </summary>
    [Serializable]
    internal sealed class StringPairIntCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringPairIntCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, string>> inner = PartialFunc.Invoke(arg);
            return new StringIntCurry2(inner);
        }
    }

    /// <summary>
    /// Third step: once three of the six arguments are applied, returns StringPairIntCurry.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleCurry2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringTripleCurry2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner = PartialFunc.Invoke(arg);
            return new StringPairIntCurry(inner);
        }
    }

    /// <summary>
    /// Second step of the six-argument chain, taking the first of its two int arguments.
    /// </summary>
    [Serializable]
    internal sealed class IntTripleCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> PartialFunc;

        [DebuggerNonUserCode]
        internal IntTripleCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner = PartialFunc.Invoke(arg);
            return new StringTripleCurry2(inner);
        }
    }

    /// <summary>
    /// Entry of a chain for a curried function whose arguments come in the order string, int,
    /// string, string, string, int. Each Invoke removes one argument and returns the next wrapper,
    /// so a caller can supply them one at a time. Example: arguments s1, 3, s2, s3, s4, 5 pass
    /// through StringIntTripleCurry, IntTripleCurry, StringTripleCurry2, StringPairIntCurry,
    /// StringIntCurry2 and IntToStringRelay2, in that order.
    /// </summary>
    [Serializable]
    internal sealed class StringIntTripleCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringIntTripleCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> inner = PartialFunc.Invoke(arg);
            return new IntTripleCurry(inner);
        }
    }

    /// <summary>
    /// Leaf of StringIntDelegateCurry; yields the string once the int arrives.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringDelegate : FSharpFunc<int, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntToStringDelegate(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-argument (string, int) step that wraps its partial result in IntToStringDelegate.
    /// </summary>
    [Serializable]
    internal sealed class StringIntDelegateCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringIntDelegateCurry(FSharpFunc<string, FSharpFunc<int, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> inner = PartialFunc.Invoke(arg);
            return new IntToStringDelegate(inner);
        }
    }

    /// <summary>
    /// Leaf of the three-string chain entered at StringTripleStringCurry.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringRelay : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringToStringRelay(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle step of that chain: applies the second string and returns StringToStringRelay for the
    /// third.
    /// </summary>
    [Serializable]
    internal sealed class StringPairStringCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringPairStringCurry(FSharpFunc<string, FSharpFunc<string, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> inner = PartialFunc.Invoke(arg);
            return new StringToStringRelay(inner);
        }
    }

    /// <summary>
    /// Entry of a three-string chain that runs StringTripleStringCurry, then StringPairStringCurry,
    /// then StringToStringRelay, each consuming one string.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleStringCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringTripleStringCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> inner = PartialFunc.Invoke(arg);
            return new StringPairStringCurry(inner);
        }
    }

    /// <summary>
    /// Leaf of StringPairDelegateCurry.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringDelegate : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringToStringDelegate(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-string step that ends in StringToStringDelegate.
    /// </summary>
    [Serializable]
    internal sealed class StringPairDelegateCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringPairDelegateCurry(FSharpFunc<string, FSharpFunc<string, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> inner = PartialFunc.Invoke(arg);
            return new StringToStringDelegate(inner);
        }
    }

    /// <summary>
    /// Leaf of the chain entered at StringTripleRelayCurry.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringRelayB : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringToStringRelayB(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle step of that chain, returning StringToStringRelayB.
    /// </summary>
    [Serializable]
    internal sealed class StringPairRelayCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringPairRelayCurry(FSharpFunc<string, FSharpFunc<string, string>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> inner = PartialFunc.Invoke(arg);
            return new StringToStringRelayB(inner);
        }
    }

    /// <summary>
    /// Second three-string entry, with the same shape as StringTripleStringCurry but its own set of
    /// wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class StringTripleRelayCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> PartialFunc;

        [DebuggerNonUserCode]
        internal StringTripleRelayCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> partialFunc)
        {
            this.PartialFunc = partialFunc;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> inner = PartialFunc.Invoke(arg);
            return new StringPairRelayCurry(inner);
        }
    }

    /// <summary>
    /// Int leaf with the same pass-through body as the other int forwarders.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringRelayB : FSharpFunc<int, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntToStringRelayB(FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed partial class StringIntRelayCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// Holds the (string, int) function to curry. Invoke dereferences it, so it must be
        /// assigned before Invoke runs.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PartialFunc;

        /// <summary>
        /// Unlike the other curry wrappers, this returns the partial result directly instead of
        /// wrapping it, so the caller receives the inner function object itself.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg) => PartialFunc.Invoke(arg);
    }
}
