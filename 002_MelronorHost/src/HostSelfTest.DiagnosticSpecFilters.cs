/*
 * Adapts curried F# functions and supplies Diagnostic predicates for the host self-test. Each
 * adapter takes one argument, applies its wrapped curried function to it, and wraps the returned
 * function in the adapter for the next argument. A bool, string, int chain therefore reaches the
 * final inner call one stage at a time, with the same results as calling the wrapped function
 * directly. The filters are stateless predicates over Diagnostic fields, each shared through a
 * static Instance, that match on severity, code, spec code or location.
 */
using Melronor.Core;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Host;

public static partial class HostSelfTest
{
    internal sealed partial class IntForwarder : FSharpFunc<int, Unit>
    {
        /// <summary>
        /// Last stage of the bool, string, int chain: the int goes straight to Inner, so the whole
        /// curried call's effect happens here.
        /// </summary>
        public override Unit Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Middle stage of the chain that BoolStringIntPartial builds; it holds the string-to-int
    /// function that the bool stage produced.
    /// </summary>
    internal sealed class StringIntPartial : FSharpFunc<string, FSharpFunc<int, Unit>>
    {
        /// <summary>
        /// Public and mutable, and Invoke reads it on every call, so reassigning it changes what
        /// later strings reach; stages already returned keep the function they were given.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

        /// <summary>
        /// No null check: a null inner fails with NullReferenceException only once Invoke runs.
        /// </summary>
        internal StringIntPartial(FSharpFunc<string, FSharpFunc<int, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, Unit> Invoke(string value)
        {
            // Applying Inner here runs any work the wrapped function does on receiving its string,
            // before the int is known.
            FSharpFunc<int, Unit> next = Inner.Invoke(value);
            // Invoke("a") then Invoke(3) ends in next.Invoke(3).
            return new IntForwarder(next);
        }
    }

    /// <summary>
    /// Invoke(true) yields a StringIntPartial, whose Invoke("x") yields an IntForwarder, whose
    /// Invoke(5) finishes the call.
    /// </summary>
    internal sealed class BoolStringIntPartial : FSharpFunc<bool, FSharpFunc<string, FSharpFunc<int, Unit>>>
    {
        public FSharpFunc<bool, FSharpFunc<string, FSharpFunc<int, Unit>>> Inner;

        internal BoolStringIntPartial(FSharpFunc<bool, FSharpFunc<string, FSharpFunc<int, Unit>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, Unit>> Invoke(bool value)
        {
            FSharpFunc<string, FSharpFunc<int, Unit>> next = Inner.Invoke(value);
            return new StringIntPartial(next);
        }
    }

    internal sealed class StringForwarder : FSharpFunc<string, Unit>
    {
        public FSharpFunc<string, Unit> Inner;

        internal StringForwarder(FSharpFunc<string, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Entry of the bool, string chain: applying a bool returns a StringForwarder around the inner
    /// result.
    /// </summary>
    internal sealed class BoolStringPartial : FSharpFunc<bool, FSharpFunc<string, Unit>>
    {
        public FSharpFunc<bool, FSharpFunc<string, Unit>> Inner;

        internal BoolStringPartial(FSharpFunc<bool, FSharpFunc<string, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, Unit> Invoke(bool value)
        {
            FSharpFunc<string, Unit> next = Inner.Invoke(value);
            return new StringForwarder(next);
        }
    }

    /// <summary>
    /// Stateless, so the single shared Instance serves every use.
    /// </summary>
    internal sealed class ErrorSeverityFilter : FSharpFunc<Diagnostic, bool>
    {
        internal ErrorSeverityFilter()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Static string.Equals is ordinal, case-sensitive and null-tolerant, so "Error" or a
            // null Severity gives false.
            return string.Equals(d.Severity, "error");
        }

        internal static readonly ErrorSeverityFilter Instance = new ErrorSeverityFilter();
    }

    /// <summary>
    /// Matches diagnostics that have no usable position or no spec code.
    /// </summary>
    internal sealed class UnlocatedOrBlankSpecFilter : FSharpFunc<Diagnostic, bool>
    {
        internal UnlocatedOrBlankSpecFilter()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            if (d.Line <= 0 || d.Column <= 0)
            {
                return true;
            }
            return string.IsNullOrEmpty(d.SpecCode);
        }

        internal static readonly UnlocatedOrBlankSpecFilter Instance = new UnlocatedOrBlankSpecFilter();
    }

    /// <summary>
    /// Gives the same result as ErrorSeverityFilter for every Diagnostic but is a separate type
    /// with its own Instance.
    /// </summary>
    internal sealed class ErrorSeverityMatcher : FSharpFunc<Diagnostic, bool>
    {
        internal ErrorSeverityMatcher()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            return string.Equals(d.Severity, "error");
        }

        internal static readonly ErrorSeverityMatcher Instance = new ErrorSeverityMatcher();
    }

    /// <summary>
    /// Matches only code DS2-E021 paired with spec code DS2-E501.
    /// </summary>
    internal sealed class Ds2E021SpecFilter : FSharpFunc<Diagnostic, bool>
    {
        internal Ds2E021SpecFilter()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Code "DS2-E021" with SpecCode "DS2-E024" returns false, as does any other Code.
            if (string.Equals(d.Code, "DS2-E021"))
            {
                return string.Equals(d.SpecCode, "DS2-E501");
            }
            return false;
        }

        internal static readonly Ds2E021SpecFilter Instance = new Ds2E021SpecFilter();
    }

    internal sealed class Ds2E024CodeFilter : FSharpFunc<Diagnostic, bool>
    {
        internal Ds2E024CodeFilter()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Looks only at Code, so SpecCode, severity and location have no effect on the result.
            return string.Equals(d.Code, "DS2-E024");
        }

        internal static readonly Ds2E024CodeFilter Instance = new Ds2E024CodeFilter();
    }

    internal sealed class ErrorSeverityTest2 : FSharpFunc<Diagnostic, bool>
    {
        internal ErrorSeverityTest2()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            return string.Equals(d.Severity, "error");
        }

        internal static readonly ErrorSeverityTest2 Instance = new ErrorSeverityTest2();
    }

    /// <summary>
    /// Last stage of the string, string, int chain: the int reaches Inner unchanged.
    /// </summary>
    internal sealed class IntDelegateForwarder : FSharpFunc<int, Unit>
    {
        public FSharpFunc<int, Unit> Inner;

        internal IntDelegateForwarder(FSharpFunc<int, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class StringIntPartialBinder : FSharpFunc<string, FSharpFunc<int, Unit>>
    {
        public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

        internal StringIntPartialBinder(FSharpFunc<string, FSharpFunc<int, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, Unit> Invoke(string value)
        {
            FSharpFunc<int, Unit> next = Inner.Invoke(value);
            return new IntDelegateForwarder(next);
        }
    }

    /// <summary>
    /// Invoke("a"), then Invoke("b"), then Invoke(2) performs the inner call in three steps, each
    /// producing a new adapter.
    /// </summary>
    internal sealed class StringStringIntPartial : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>> Inner;

        internal StringStringIntPartial(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, Unit>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// The first string is applied to Inner at once, so Inner's first-stage work runs here and
        /// not when the int arrives.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<int, Unit>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<int, Unit>> next = Inner.Invoke(value);
            return new StringIntPartialBinder(next);
        }
    }

    internal sealed class StringActionForwarder2 : FSharpFunc<string, Unit>
    {
        public FSharpFunc<string, Unit> Inner;

        internal StringActionForwarder2(FSharpFunc<string, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same shape as BoolStringPartial, but ends in StringActionForwarder2.
    /// </summary>
    internal sealed class BoolStringActionPartial : FSharpFunc<bool, FSharpFunc<string, Unit>>
    {
        public FSharpFunc<bool, FSharpFunc<string, Unit>> Inner;

        internal BoolStringActionPartial(FSharpFunc<bool, FSharpFunc<string, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, Unit> Invoke(bool value)
        {
            FSharpFunc<string, Unit> next = Inner.Invoke(value);
            return new StringActionForwarder2(next);
        }
    }

    internal sealed class StringActionInvoker : FSharpFunc<string, Unit>
    {
        public FSharpFunc<string, Unit> Inner;

        internal StringActionInvoker(FSharpFunc<string, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Applying an int returns a StringActionInvoker, so the string is the argument that completes
    /// the call.
    /// </summary>
    internal sealed class IntStringPartial : FSharpFunc<int, FSharpFunc<string, Unit>>
    {
        public FSharpFunc<int, FSharpFunc<string, Unit>> Inner;

        internal IntStringPartial(FSharpFunc<int, FSharpFunc<string, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, Unit> Invoke(int value)
        {
            FSharpFunc<string, Unit> next = Inner.Invoke(value);
            return new StringActionInvoker(next);
        }
    }

    /// <summary>
    /// Final stage of the list, map chain: the map from int to string sets goes to Inner unchanged.
    /// </summary>
    internal sealed class MapSetUnitForwarder : FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit>
    {
        public FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit> Inner;

        internal MapSetUnitForwarder(FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(FSharpMap<int, FSharpSet<string>> value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Invoke(list) applies the string list and returns a MapSetUnitForwarder that waits for the
    /// map.
    /// </summary>
    internal sealed class ListMapUnitPartial : FSharpFunc<FSharpList<string>, FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit>>
    {
        public FSharpFunc<FSharpList<string>, FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit>> Inner;

        internal ListMapUnitPartial(FSharpFunc<FSharpList<string>, FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit> Invoke(FSharpList<string> value)
        {
            FSharpFunc<FSharpMap<int, FSharpSet<string>>, Unit> next = Inner.Invoke(value);
            return new MapSetUnitForwarder(next);
        }
    }

    /// <summary>
    /// Final stage of the string, option, double, bool chain; the bool completes the call.
    /// </summary>
    internal sealed class BoolUnitForwarder : FSharpFunc<bool, Unit>
    {
        public FSharpFunc<bool, Unit> Inner;

        internal BoolUnitForwarder(FSharpFunc<bool, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(bool value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class DoubleBoolPartial : FSharpFunc<double, FSharpFunc<bool, Unit>>
    {
        public FSharpFunc<double, FSharpFunc<bool, Unit>> Inner;

        internal DoubleBoolPartial(FSharpFunc<double, FSharpFunc<bool, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<bool, Unit> Invoke(double value)
        {
            FSharpFunc<bool, Unit> next = Inner.Invoke(value);
            return new BoolUnitForwarder(next);
        }
    }

    /// <summary>
    /// A None option is null in .NET and is passed to Inner without any check, like any other
    /// value.
    /// </summary>
    internal sealed class DivergenceOptionPartial : FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>>
    {
        public FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>> Inner;

        internal DivergenceOptionPartial(FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, FSharpFunc<bool, Unit>> Invoke(FSharpOption<DivergenceRecord> value)
        {
            FSharpFunc<double, FSharpFunc<bool, Unit>> next = Inner.Invoke(value);
            return new DoubleBoolPartial(next);
        }
    }

    /// <summary>
    /// Invoke("s"), then Invoke(option), then Invoke(0.5), then Invoke(true) ends in one call of
    /// the final inner function, and each step allocates one adapter.
    /// </summary>
    internal sealed class StringDivergenceOptionPartial : FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>>>
    {
        public FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>>> Inner;

        internal StringDivergenceOptionPartial(FSharpFunc<string, FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>> Invoke(string value)
        {
            FSharpFunc<FSharpOption<DivergenceRecord>, FSharpFunc<double, FSharpFunc<bool, Unit>>> next = Inner.Invoke(value);
            return new DivergenceOptionPartial(next);
        }
    }

    internal sealed class IntActionForwarder2 : FSharpFunc<int, Unit>
    {
        public FSharpFunc<int, Unit> Inner;

        internal IntActionForwarder2(FSharpFunc<int, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Middle stage of the int, string, int chain; it returns an IntActionForwarder2 for the last
    /// int.
    /// </summary>
    internal sealed class StringIntPartialThree : FSharpFunc<string, FSharpFunc<int, Unit>>
    {
        public FSharpFunc<string, FSharpFunc<int, Unit>> Inner;

        internal StringIntPartialThree(FSharpFunc<string, FSharpFunc<int, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, Unit> Invoke(string value)
        {
            FSharpFunc<int, Unit> next = Inner.Invoke(value);
            return new IntActionForwarder2(next);
        }
    }

    /// <summary>
    /// Invoke(1), then Invoke("x"), then Invoke(2) reaches the inner function with its arguments in
    /// that order.
    /// </summary>
    internal sealed class IntStringIntPartial : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, Unit>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, Unit>>> Inner;

        internal IntStringIntPartial(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, Unit>>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// The first int is applied to Inner right away, so any effects it has occur before the
        /// string is supplied.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<int, Unit>> Invoke(int value)
        {
            FSharpFunc<string, FSharpFunc<int, Unit>> next = Inner.Invoke(value);
            return new StringIntPartialThree(next);
        }
    }
}
