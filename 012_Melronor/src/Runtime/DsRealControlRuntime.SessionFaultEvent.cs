/*
 * Holds a typed runtime fault event with structural equality, ordering, hashing and printf-style
 * text, plus small F# function objects used as curried formatters and helpers. Each wrapper chain
 * takes one argument per call: it applies the wrapped function to that argument and wraps the
 * result in the next smaller wrapper, until the last wrapper simply calls its inner function.
 * Equality, comparison and hashing on the event do their null and type checks locally and pass
 * everything else to shared helpers. The remaining classes are a severity test, a diagnostic line
 * formatter, a map lookup for address overrides and an identity function on options.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using static Melronor.Runtime.XgtFieldbus;

namespace Melronor.Runtime
{
    public static partial class DsRealControlRuntime
    {
        /// <summary>
        /// Typed view of one runtime fault event.
        /// </summary>
        internal sealed partial class SessionFaultEvent :
            IEquatable<SessionFaultEvent>,
            IStructuralEquatable,
            IComparable<SessionFaultEvent>,
            IComparable,
            IStructuralComparable
        {
            /// <summary>
            /// Each property returns the field that the constructor filled from the parameter of
            /// the same name, even where the field name differs, so ScanSeq reads occurredAtTicks
            /// and FaultKind reads faultCode.
            /// </summary>
            internal long ScanSeq => occurredAtTicks;

            internal long LogicalTimeNs => clearedAtTicks;

            internal string FaultKind => faultCode;

            internal int FaultCode => faultCode2;

            /// <summary>
            /// The option-typed properties hold None or Some exactly as passed in; the constructor
            /// neither checks nor defaults them.
            /// </summary>
            internal FSharpOption<string> WorkIdOpt => detailOpt;

            internal FSharpOption<string> QualifiedWorkIdOpt => qualifiedWorkIdOpt;

            internal FSharpOption<string> WorkNameOpt => correlationIdOpt;

            internal string ChannelOrSlot => channelOrSlot;

            internal FSharpOption<int> SysStateOpt => retryCountOpt;

            /// <summary>
            /// Stores every argument as given, with no validation; a null string for faultKind or
            /// channelOrSlot is kept as null.
            /// </summary>
            internal SessionFaultEvent(
                long scanSeq,
                long logicalTimeNs,
                string faultKind,
                int faultCode,
                FSharpOption<string> workIdOpt,
                FSharpOption<string> qualifiedWorkIdOpt,
                FSharpOption<string> workNameOpt,
                string channelOrSlot,
                FSharpOption<int> sysStateOpt)
            {
                occurredAtTicks = scanSeq;
                clearedAtTicks = logicalTimeNs;
                this.faultCode = faultKind;
                faultCode2 = faultCode;
                detailOpt = workIdOpt;
                this.qualifiedWorkIdOpt = qualifiedWorkIdOpt;
                correlationIdOpt = workNameOpt;
                this.channelOrSlot = channelOrSlot;
                retryCountOpt = sysStateOpt;
            }

            public override string ToString()
            {
                // %+A is F# structured formatting of the whole object, with the + flag also asking
                // for private members to be shown. The format object is rebuilt on every call.
                var format = new PrintfFormat<FSharpFunc<SessionFaultEvent, string>, Unit, string, string, SessionFaultEvent>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SessionFaultEvent, string>>(format).Invoke(this);
            }

            public int CompareTo(SessionFaultEvent obj)
            {
                // A null argument sorts this instance after it, so the result is 1; otherwise
                // ordering is decided by the shared comparison helper.
                if (obj != null)
                {
                    return CompareSessionFaultEvents(this, obj, null);
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for a non-null object of another type,
                // while a null reference casts to null and yields 1.
                return CompareTo((SessionFaultEvent)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // Same null and cast rules as CompareTo(object), but the supplied comparer is
                // passed to the ordering helper for the field comparisons.
                var other = (SessionFaultEvent)obj;
                if (other != null)
                {
                    return CompareFaultEventsOrdered(comp, this, other, null);
                }
                return 1;
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The hash comes from the shared helper using the caller's comparer, so it matches
                // Equals calls made with that same comparer.
                return HashSessionFaultEvent(comp, this, null);
            }

            public override int GetHashCode()
            {
                // Uses F#'s generic equality comparer so the default hash agrees with the
                // structural equality used by Equals.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(SessionFaultEvent obj, IEqualityComparer comp)
            {
                // A null argument is never equal; only non-null events reach the comparer-based
                // helper.
                if (obj != null)
                {
                    return SessionFaultEqualsWithComparer(this, obj, comp, null);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Unlike CompareTo(object), a null or a value of another type returns false
                // instead of throwing.
                if (obj is SessionFaultEvent other)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(SessionFaultEvent obj)
            {
                // The argument goes to the helper unchecked, so the helper receives null as well.
                return SessionFaultEquals(this, obj, null);
            }

            public override bool Equals(object obj)
            {
                if (obj is SessionFaultEvent other)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Last link of the chain that ends in an XgtDataSize argument: it applies the function
        /// built from the earlier string arguments to the size.
        /// </summary>
        internal sealed class DataSizeFormatFunc : FSharpFunc<XgtDataSize, string>
        {
            public FSharpFunc<XgtDataSize, string> Inner;

            internal DataSizeFormatFunc(FSharpFunc<XgtDataSize, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(XgtDataSize size)
            {
                return Inner.Invoke(size);
            }
        }

        /// <summary>
        /// Each link in this chain takes one string and returns the next link, so every partial
        /// application stays wrapped.
        /// </summary>
        internal sealed class StringToDataSizeFormatFunc : FSharpFunc<string, FSharpFunc<XgtDataSize, string>>
        {
            public FSharpFunc<string, FSharpFunc<XgtDataSize, string>> Inner;

            internal StringToDataSizeFormatFunc(FSharpFunc<string, FSharpFunc<XgtDataSize, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<XgtDataSize, string> Invoke(string arg)
            {
                return new DataSizeFormatFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class StringPairToDataSizeFormatFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>> Inner;

            internal StringPairToDataSizeFormatFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<XgtDataSize, string>> Invoke(string arg)
            {
                return new StringToDataSizeFormatFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class StringTripleToDataSizeFormatFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>> Inner;

            internal StringTripleToDataSizeFormatFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>> Invoke(string arg)
            {
                return new StringPairToDataSizeFormatFunc(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Curried formatter over four strings and then an XgtDataSize. For example, applying "a",
        /// "b", "c", "d" and then a size calls Invoke("a"), which returns a
        /// StringTripleToDataSizeFormatFunc around Inner("a"). The three remaining calls go through
        /// StringPair, StringTo and DataSizeFormatFunc, and the last one returns the formatted
        /// string.
        /// </summary>
        internal sealed class BoolAddressMismatchFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>>> Inner;

            internal BoolAddressMismatchFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<XgtDataSize, string>>>> Invoke(string arg)
            {
                return new StringTripleToDataSizeFormatFunc(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Last link of the all-string chain, passing the final string to the function already
        /// applied to the earlier ones.
        /// </summary>
        internal sealed class StringPassThroughFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassThroughFunc(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        internal sealed class StringPairFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringPairFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new StringPassThroughFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class StringTripleFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringTripleFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new StringPairFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class StringQuadFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal StringQuadFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                return new StringTripleFunc(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Curried formatter over five strings: Invoke takes the first and returns a
        /// StringQuadFunc, which steps down through StringTriple, StringPair and StringPassThrough
        /// until the fifth string produces the result.
        /// </summary>
        internal sealed class SlotAddressMismatchFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            internal SlotAddressMismatchFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
            {
                return new StringQuadFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class ErrorSeverityPredicate : FSharpFunc<Diagnostic, bool>
        {
            /// <summary>
            /// Stateless, so a single shared instance serves every caller.
            /// </summary>
            internal static readonly ErrorSeverityPredicate Instance = new ErrorSeverityPredicate();

            internal ErrorSeverityPredicate()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                // string.Equals here is ordinal and case-sensitive, so "Error" or "ERROR" do not
                // match, and a null Severity gives false.
                return string.Equals(d.Severity, "error");
            }
        }

        /// <summary>
        /// Last link of the string, int, string chain.
        /// </summary>
        internal sealed class StringPartialFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPartialFunc(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the int argument and wraps the remaining single-string function.
        /// </summary>
        internal sealed class IntStringPartialFunc : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            internal IntStringPartialFunc(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int arg)
            {
                return new StringPartialFunc(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Entry link for the string, int, string chain used by DiagnosticMessageFormatter.
        /// </summary>
        internal sealed class StringIntStringFunc : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

            internal StringIntStringFunc(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new IntStringPartialFunc(Inner.Invoke(arg));
            }
        }

        internal sealed class DiagnosticMessageFormatter : FSharpFunc<Diagnostic, string>
        {
            internal static readonly DiagnosticMessageFormatter Instance = new DiagnosticMessageFormatter();

            internal DiagnosticMessageFormatter()
            {
            }

            public override string Invoke(Diagnostic d)
            {
                var format = new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("%s (line %d): %s");
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> printer =
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(format);
                // The printer is wrapped in the StringIntStringFunc chain, and InvokeFast supplies
                // Code, Line and Message in one call instead of three separate Invoke steps.
                return FSharpFunc<string, int>.InvokeFast<string, string>(new StringIntStringFunc(printer), d.Code, d.Line, d.Message);
            }
        }

        internal sealed class AddressOverrideLookup : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// The map is immutable, so lookups always see the overrides that were passed to the
            /// constructor.
            /// </summary>
            public FSharpMap<string, string> addressOverrides;

            internal AddressOverrideLookup(FSharpMap<string, string> addressOverrides)
            {
                this.addressOverrides = addressOverrides;
            }

            public override FSharpOption<string> Invoke(string key)
            {
                // Returns Some with the mapped address when the key is present and None when it is
                // absent; no default is used.
                return MapModule.TryFind(key, addressOverrides);
            }
        }

        internal sealed class CandidateSelectors : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
        {
            /// <summary>
            /// Stateless, so one shared instance is enough.
            /// </summary>
            internal static readonly CandidateSelectors Instance = new CandidateSelectors();

            internal CandidateSelectors()
            {
            }

            public override FSharpOption<string> Invoke(FSharpOption<string> x)
            {
                // Identity on options: the same option comes back, so None stays None.
                return x;
            }
        }

        /// <summary>
        /// Forwards its argument to the wrapped function and returns that result unchanged.
        /// </summary>
        internal sealed class BoundStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal BoundStringFunc(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }
    }
}
