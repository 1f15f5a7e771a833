/*
 * Adapts curried F# message-formatting functions and exposes key selectors for vendor address
 * validation. Each formatter wrapper holds a curried function. Its Invoke applies that function to
 * one argument and returns the partial result inside the next, narrower wrapper, until the last
 * layer returns the finished string. The chains take a string then a long (LogixBitFormatter,
 * LogixChannelFormatter), a string, a long and a string (AnalogCapacityMessageFormatter,
 * CapacityBitMessageFormatter), or eight strings (CollisionMessageFormatter down to
 * StringToStringForwarder), while the stateless selectors share static Instance singletons that
 * project a Span, VendorGlobalSym or VendorAddressFinding onto a key.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;

namespace Melronor.Export.Abstractions
{
    public static partial class VendorAddressValidation
    {
        internal sealed partial class CapacityBitMessageFormatter : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Applies Inner to the leading string and passes the remaining long-then-string
            /// function to LongStringStringFuncWrapper, so the caller must still supply two more
            /// arguments before any string comes out.
            /// </summary>
            public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<long, FSharpFunc<string, string>> vclo2 = Inner.Invoke(arg10);
                return new LongStringStringFuncWrapper(vclo2);
            }
        }

        /// <summary>
        /// Final layer of the LogixBitFormatter chain: forwards the long to a function already
        /// applied to the leading string and returns its string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class LongToStringWrapper : FSharpFunc<long, string>
        {
            /// <summary>
            /// Hidden from debugger variable views; it is the only state of the wrapper, and
            /// replacing it changes what every later Invoke calls.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Wrapped;

            /// <summary>
            /// The constructor does not check for null, so a null wrapped function only surfaces on
            /// the first Invoke, as a NullReferenceException.
            /// </summary>
            internal LongToStringWrapper(FSharpFunc<long, string> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override string Invoke(long arg20)
            {
                return this.Wrapped.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed class LogixBitFormatter : FSharpFunc<string, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, string>> Wrapped;

            internal LogixBitFormatter(FSharpFunc<string, FSharpFunc<long, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<long, string> Invoke(string arg10)
            {
                FSharpFunc<long, string> vclo2 = Wrapped.Invoke(arg10);
                // Wrapping the partial function keeps the result a distinct LongToStringWrapper,
                // which is the type the next call lands in.
                return new LongToStringWrapper(vclo2);
            }
        }

        /// <summary>
        /// Final layer of the AnalogCapacityMessageFormatter chain; it receives the third argument
        /// and returns the finished message.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;

            internal StringToStringWrapper(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override string Invoke(string arg30)
            {
                return this.Wrapped.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle layer of the analog chain: takes the long, then wraps the remaining
        /// string-to-string function for the last call.
        /// </summary>
        [Serializable]
        internal sealed class LongStringToStringWrapper : FSharpFunc<long, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, FSharpFunc<string, string>> Wrapped;

            internal LongStringToStringWrapper(FSharpFunc<long, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, string> Invoke(long arg20)
            {
                FSharpFunc<string, string> vclo3 = Wrapped.Invoke(arg20);
                return new StringToStringWrapper(vclo3);
            }
        }

        /// <summary>
        /// Example: Invoke("X") yields a LongStringToStringWrapper, Invoke(4) on that yields a
        /// StringToStringWrapper, and Invoke("Y") on that returns Wrapped applied to "X", 4 and
        /// "Y"; three calls in all, each running Wrapped's next stage immediately.
        /// </summary>
        [Serializable]
        internal sealed class AnalogCapacityMessageFormatter : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Wrapped;

            internal AnalogCapacityMessageFormatter(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<long, FSharpFunc<string, string>> vclo2 = Wrapped.Invoke(arg10);
                return new LongStringToStringWrapper(vclo2);
            }
        }

        /// <summary>
        /// Final layer of the LogixChannelFormatter chain, with the same shape as
        /// LongToStringWrapper but a separate type.
        /// </summary>
        [Serializable]
        internal sealed class LongToStringForwarder2 : FSharpFunc<long, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<long, string> Wrapped;

            internal LongToStringForwarder2(FSharpFunc<long, string> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override string Invoke(long arg20)
            {
                return this.Wrapped.Invoke(arg20);
            }
        }

        /// <summary>
        /// Entry layer of a string-then-long formatter; Invoke applies Wrapped to the string and
        /// hands the rest to LongToStringForwarder2.
        /// </summary>
        [Serializable]
        internal sealed class LogixChannelFormatter : FSharpFunc<string, FSharpFunc<long, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<long, string>> Wrapped;

            internal LogixChannelFormatter(FSharpFunc<string, FSharpFunc<long, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<long, string> Invoke(string arg10)
            {
                FSharpFunc<long, string> vclo2 = Wrapped.Invoke(arg10);
                return new LongToStringForwarder2(vclo2);
            }
        }

        /// <summary>
        /// Stateless, so the shared Instance can be reused instead of creating new selectors.
        /// </summary>
        [Serializable]
        internal sealed class SpanModuleKeySelector : FSharpFunc<Span, string>
        {
            internal SpanModuleKeySelector()
            {
            }

            public override string Invoke(Span sp)
            {
                // Returns the span's area as it is; a null area passes through unchanged.
                return sp.area;
            }

            internal static readonly SpanModuleKeySelector Instance = new SpanModuleKeySelector();
        }

        /// <summary>
        /// Builds a (startBit, symbol) pair. Tuple compares item by item, so ordering by this key
        /// puts lower start bits first and falls back to the symbol only on a tie: (3, "B") and (3,
        /// "A") differ only in the symbol, and (2, "Z") precedes both.
        /// </summary>
        [Serializable]
        internal sealed class SpanBitSortKeySelector : FSharpFunc<Span, Tuple<long, string>>
        {
            internal SpanBitSortKeySelector()
            {
            }

            public override Tuple<long, string> Invoke(Span sp)
            {
                return new Tuple<long, string>(sp.startBit, sp.symbol);
            }

            internal static readonly SpanBitSortKeySelector Instance = new SpanBitSortKeySelector();
        }

        /// <summary>
        /// Last layer of the CollisionMessageFormatter chain: takes the eighth string and returns
        /// the message.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Wrapped;

            internal StringToStringForwarder(FSharpFunc<string, string> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override string Invoke(string arg80)
            {
                return this.Wrapped.Invoke(arg80);
            }
        }

        /// <summary>
        /// Takes the seventh string of the collision chain and wraps the one-argument remainder in
        /// a StringToStringForwarder.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringFuncWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

            internal StringToStringFuncWrapper(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, string> Invoke(string arg70)
            {
                FSharpFunc<string, string> vclo8 = Wrapped.Invoke(arg70);
                return new StringToStringForwarder(vclo8);
            }
        }

        /// <summary>
        /// Takes the sixth string of the collision chain; two more strings remain after this call.
        /// </summary>
        [Serializable]
        internal sealed class ThreeStringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

            internal ThreeStringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg60)
            {
                FSharpFunc<string, FSharpFunc<string, string>> vclo7 = Wrapped.Invoke(arg60);
                return new StringToStringFuncWrapper(vclo7);
            }
        }

        /// <summary>
        /// Takes the fifth string of the collision chain; three more strings remain after this
        /// call.
        /// </summary>
        [Serializable]
        internal sealed class FourStringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Wrapped;

            internal FourStringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg50)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> vclo6 = Wrapped.Invoke(arg50);
                return new ThreeStringCurryWrapper(vclo6);
            }
        }

        /// <summary>
        /// Takes the fourth string of the collision chain; four more strings remain after this
        /// call.
        /// </summary>
        [Serializable]
        internal sealed class FiveStringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Wrapped;

            internal FiveStringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg40)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> vclo5 = Wrapped.Invoke(arg40);
                return new FourStringCurryWrapper(vclo5);
            }
        }

        /// <summary>
        /// Takes the third string of the collision chain; five more strings remain after this call.
        /// </summary>
        [Serializable]
        internal sealed class SixStringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Wrapped;

            internal SixStringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg30)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> vclo4 = Wrapped.Invoke(arg30);
                return new FiveStringCurryWrapper(vclo4);
            }
        }

        /// <summary>
        /// Takes the second string of the collision chain; six more strings remain after this call.
        /// </summary>
        [Serializable]
        internal sealed class SevenStringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Wrapped;

            internal SevenStringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> vclo3 = Wrapped.Invoke(arg20);
                return new SixStringCurryWrapper(vclo3);
            }
        }

        /// <summary>
        /// Entry layer for an eight-string formatter. Example: with arguments a through h,
        /// Invoke(a) returns a SevenStringCurryWrapper around Wrapped a, and each later call peels
        /// one layer (Six, Five, Four, Three, StringToStringFuncWrapper, StringToStringForwarder)
        /// until Invoke(h) returns Wrapped applied to all eight.
        /// </summary>
        [Serializable]
        internal sealed class CollisionMessageFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Wrapped;

            internal CollisionMessageFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> wrapped)
            {
                this.Wrapped = wrapped;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> vclo2 = Wrapped.Invoke(arg10);
                return new SevenStringCurryWrapper(vclo2);
            }
        }

        /// <summary>
        /// Stateless projection of a global symbol onto its Name; reuse the shared Instance.
        /// </summary>
        [Serializable]
        internal sealed class GlobalSymNameSelector2 : FSharpFunc<VendorGlobalSym, string>
        {
            internal GlobalSymNameSelector2()
            {
            }

            public override string Invoke(VendorGlobalSym g)
            {
                return g.Name;
            }

            internal static readonly GlobalSymNameSelector2 Instance = new GlobalSymNameSelector2();
        }

        /// <summary>
        /// Builds a four-part key in which severityRank of the finding's severity comes first, so
        /// rank alone decides between findings of different rank. Code, symbol and address break
        /// ties in that order: two findings with equal rank and code are ordered by symbol, then by
        /// address.
        /// </summary>
        [Serializable]
        internal sealed class FindingRankTupleSelector : FSharpFunc<VendorAddressFinding, Tuple<int, string, string, string>>
        {
            internal FindingRankTupleSelector()
            {
            }

            public override Tuple<int, string, string, string> Invoke(VendorAddressFinding f)
            {
                // severityRank is evaluated on every Invoke, so building the key once per finding
                // avoids repeating that call.
                return new Tuple<int, string, string, string>(severityRank(f.findingSeverity), f.findingCode, f.findingSymbol, f.findingAddress);
            }

            internal static readonly FindingRankTupleSelector Instance = new FindingRankTupleSelector();
        }
    }
}
