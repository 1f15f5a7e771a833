/*
 * Supplies the small closure objects that the code generator's F# functions use: a formatter for
 * per-call phase conditions, two mappers that name an endpoint's started/accepted state, and a set
 * of adapters around curried functions. Each adapter keeps the function it was given in a public
 * Inner field. When invoked with one argument, it calls Inner and wraps the returned partial
 * application in the next adapter of its chain, so each call peels one argument. The last
 * single-string steps forward their argument unchanged, so every chain returns exactly what the
 * wrapped function returns.
 */
using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    internal sealed partial class StringToIntToStringTailStage : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// Read on every Invoke rather than captured, so assigning a different function to this
        /// public field after construction changes what later calls use.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<int, string>> WrappedStringTailStage;

        internal StringToIntToStringTailStage(FSharpFunc<string, FSharpFunc<int, string>> wrappedStringTailStage)
        {
            WrappedStringTailStage = wrappedStringTailStage;
        }

        /// <summary>
        /// Applies the wrapped stage to the string and returns its int-to-string partial
        /// application as is; the int argument is supplied later by whoever receives that function.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string value)
        {
            // Every partial application is wrapped in IntToStringRelayB, so the next caller
            // receives that adapter and not the bare function that WrappedStringTailStage returns.
            return WrappedStringTailStage.Invoke(value);
        }
    }

    /// Builds the "phase equals 2" condition for a call site.
    internal sealed class PhaseConditionBuilder : OptimizedClosures.FSharpFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, string>
    {
        /// <summary>
        /// Call-site id written verbatim into each condition name; it stays fixed per instance, so
        /// one builder produces names for many indices that share this id.
        /// </summary>
        public string csid;

        internal PhaseConditionBuilder(string csid)
        {
            this.csid = csid;
        }

        /// <summary>
        /// Only idxC and csid shape the result, and the call tuple is never read, so any value for
        /// it, null included, gives the same text. Example: csid "A7" with idxC 2 yields
        /// "(C_A7_2_PHASE = 2)". As a two-argument optimized closure, F# callers can pass both
        /// arguments in one call without building an intermediate function.
        /// </summary>
        public override string Invoke(int idxC, Tuple<IrCallSpec, string, FSharpList<int>> call)
        {
            return $"(C_{csid}_{idxC}_PHASE = 2)";
        }
    }

    internal sealed class StringPassThrough2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPassThrough2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards the string to Inner unchanged; as the last step of the StringCurryOne chain,
        /// its result is the wrapped two-string function's own result.
        /// </summary>
        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Wraps a two-string curried function: applying the first string returns a StringPassThrough2
    /// around the remaining one-string function. A null Inner fails only when Invoke is first
    /// called, not at construction.
    /// </summary>
    internal sealed class StringCurryOne : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurryOne(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringPassThrough2(Inner.Invoke(value));
    }

    /// <summary>
    /// Last link of the StringCurryFour chain; passes the fourth string straight to Inner.
    /// </summary>
    internal sealed class StringStepA2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepA2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Third link of the StringCurryFour chain: takes the third string and wraps the remaining
    /// one-string function in StringStepA2.
    /// </summary>
    internal sealed class StringCurryTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurryTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringStepA2(Inner.Invoke(value));
    }

    /// <summary>
    /// Second link of the StringCurryFour chain: takes the second string and wraps the two-string
    /// remainder in StringCurryTwo.
    /// </summary>
    internal sealed class StringCurryThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringCurryThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) =>
            new StringCurryTwo(Inner.Invoke(value));
    }

    /// <summary>
    /// Entry of a four-string chain. Tracing f a b c d: Invoke(a) gives StringCurryThree, b gives
    /// StringCurryTwo, c gives StringStepA2, and d reaches f's innermost function. A full
    /// application therefore allocates three wrappers, and its result is f's own.
    /// </summary>
    internal sealed class StringCurryFour : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal StringCurryFour(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value) =>
            new StringCurryThree(Inner.Invoke(value));
    }

    /// <summary>
    /// End of the StringCurrySix chain; forwards its string to Inner.
    /// </summary>
    internal sealed class StringStepB2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepB2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Middle link of the StringCurrySix chain, wrapping the one-string remainder in StringStepB2.
    /// </summary>
    internal sealed class StringCurryFive : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurryFive(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringStepB2(Inner.Invoke(value));
    }

    /// <summary>
    /// Entry of a three-string chain that runs StringCurrySix, then StringCurryFive, then
    /// StringStepB2, with one new wrapper per supplied argument. Applying only the first string
    /// still yields a usable StringCurryFive.
    /// </summary>
    internal sealed class StringCurrySix : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringCurrySix(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) =>
            new StringCurryFive(Inner.Invoke(value));
    }

    /// <summary>
    /// End of the StringCurryEight chain; forwards its string to Inner.
    /// </summary>
    internal sealed class StringStepC2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepC2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Middle link of the StringCurryEight chain, wrapping the last one-string step in
    /// StringStepC2.
    /// </summary>
    internal sealed class StringCurrySeven : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurrySeven(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringStepC2(Inner.Invoke(value));
    }

    /// <summary>
    /// Entry of a second three-string chain with the same shape as StringCurrySix, running through
    /// StringCurrySeven and StringStepC2.
    /// </summary>
    internal sealed class StringCurryEight : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringCurryEight(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) =>
            new StringCurrySeven(Inner.Invoke(value));
    }

    /// Maps an endpoint to its started/accepted label.
    internal sealed class StartedAcceptedLabel : FSharpFunc<EndpointItem, string>
    {
        internal StartedAcceptedLabel()
        {
        }

        /// <summary>
        /// Only source.Ref is read; safeStId's result becomes the middle of the name, framed by
        /// "W_" and "_STARTED_ACCEPTED".
        /// </summary>
        public override string Invoke(EndpointItem source)
        {
            return $"W_{safeStId(source.Ref)}_STARTED_ACCEPTED";
        }

        /// <summary>
        /// Holds no state, so this single shared instance can serve every mapping instead of
        /// allocating one per call.
        /// </summary>
        internal static readonly StartedAcceptedLabel Instance = new StartedAcceptedLabel();
    }

    /// <summary>
    /// End of the IndexedStringCurry chain; forwards the string to Inner.
    /// </summary>
    internal sealed class StringStepD2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepD2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Takes an int first and a string second. The int goes to Inner, and the resulting string
    /// function is wrapped in StringStepD2.
    /// </summary>
    internal sealed class IndexedStringCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IndexedStringCurry(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int value) =>
            new StringStepD2(Inner.Invoke(value));
    }

    /// <summary>
    /// End of the IndexedCurryRoot chain; the sixth and final argument reaches Inner here
    /// unchanged.
    /// </summary>
    internal sealed class StringStepE2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepE2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Fifth link of the IndexedCurryRoot chain: takes the fourth string and wraps the last step in
    /// StringStepE2.
    /// </summary>
    internal sealed class StringCurryNine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurryNine(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringStepE2(Inner.Invoke(value));
    }

    /// <summary>
    /// Fourth link of the IndexedCurryRoot chain: takes the third string and wraps the remainder in
    /// StringCurryNine.
    /// </summary>
    internal sealed class StringCurryTen : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringCurryTen(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value) =>
            new StringCurryNine(Inner.Invoke(value));
    }

    /// <summary>
    /// Third link of the IndexedCurryRoot chain: takes the second string and wraps the remainder in
    /// StringCurryTen.
    /// </summary>
    internal sealed class StringCurryEleven : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal StringCurryEleven(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value) =>
            new StringCurryTen(Inner.Invoke(value));
    }

    /// <summary>
    /// Second link of the IndexedCurryRoot chain: takes the first string and wraps the four-string
    /// remainder in StringCurryEleven.
    /// </summary>
    internal sealed class StringCurryTwelve : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal StringCurryTwelve(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value) =>
            new StringCurryEleven(Inner.Invoke(value));
    }

    /// <summary>
    /// Entry of the longest chain, an int followed by five strings. Applying i and s1 through s5
    /// passes through IndexedCurryRoot, StringCurryTwelve, StringCurryEleven, StringCurryTen,
    /// StringCurryNine and StringStepE2. That allocates five wrappers and returns Inner's result
    /// for those six arguments.
    /// </summary>
    internal sealed class IndexedCurryRoot : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        internal IndexedCurryRoot(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(int value) =>
            new StringCurryTwelve(Inner.Invoke(value));
    }

    /// Maps an endpoint to its started/accepted tag.
    internal sealed class StartedAcceptedTag : FSharpFunc<EndpointItem, string>
    {
        internal StartedAcceptedTag()
        {
        }

        /// <summary>
        /// Produces exactly the text StartedAcceptedLabel produces for the same endpoint, reading
        /// only source.Ref.
        /// </summary>
        public override string Invoke(EndpointItem source)
        {
            return $"W_{safeStId(source.Ref)}_STARTED_ACCEPTED";
        }

        /// <summary>
        /// Stateless shared instance, reused for every endpoint.
        /// </summary>
        internal static readonly StartedAcceptedTag Instance = new StartedAcceptedTag();
    }

    /// <summary>
    /// End of the StringCurryThirteen chain; forwards its string to Inner.
    /// </summary>
    internal sealed class StringStepF2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStepF2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Two-string adapter with the same shape as StringCurryOne, ending in StringStepF2 instead of
    /// StringPassThrough2.
    /// </summary>
    internal sealed class StringCurryThirteen : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurryThirteen(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value) =>
            new StringStepF2(Inner.Invoke(value));
    }
}
