/*
 * Closure objects that turn address bindings into bit spans and then into validation findings. A
 * binding is a tuple of name, raw address, a flag and a kind. SpanCollectorFactory and
 * SpanCollector form a curried fold step that threads a pair of lists: spans that spanOf could
 * place, and bindings it could not. BindingGroupKey, FirstItemSelector and SpanTextSelector give
 * keys that group bindings by normalized address and spans by area. OverlapFindingBuilder sorts
 * each area's spans with SpanToOffsetPair and reports overlapping pairs, and SpanBoundaryCheck
 * turns alignment notes into warnings. The wrapper chains adapt curried printf functions one
 * argument at a time.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    public static partial class VendorAddressValidation
    {
        /// <summary>
        /// Key function that maps a binding to its normalized raw address, so bindings that write
        /// the same address differently get the same key; the name, flag and kind play no part.
        /// </summary>
        [Serializable]
        internal sealed class BindingGroupKey : FSharpFunc<Tuple<string, string, bool, string>, string>
        {
            internal BindingGroupKey()
            {
            }

            public override string Invoke(Tuple<string, string, bool, string> binding)
            {
                return normalizeAddress(binding.Item2);
            }

            internal static readonly BindingGroupKey Instance = new BindingGroupKey();
        }

        /// <summary>
        /// One fold step that starts from the state held in its fields and returns a new state
        /// tuple without changing them. Because results are prepended with Cons, both lists end up
        /// in reverse order of the bindings seen.
        /// </summary>
        [Serializable]
        internal sealed class SpanCollector : FSharpFunc<Tuple<string, string, bool, string>, Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>>
        {
            /// <summary>
            /// Convention passed unchanged to spanOf for each binding.
            /// </summary>
            public string convention;
            /// <summary>
            /// Spans gathered so far, most recent first.
            /// </summary>
            public FSharpList<Span> spans;
            /// <summary>
            /// Bindings that spanOf could not turn into a span, kept as name, raw address and kind.
            /// </summary>
            public FSharpList<Tuple<string, string, string>> @unchecked;

            internal SpanCollector(string convention, FSharpList<Span> spans, FSharpList<Tuple<string, string, string>> @unchecked)
            {
                this.convention = convention;
                this.spans = spans;
                this.@unchecked = @unchecked;
            }

            public override Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>> Invoke(Tuple<string, string, bool, string> binding)
            {
                string name = binding.Item1;
                string addrRaw = binding.Item2;
                string kind = binding.Item4;
                // spanOf takes name, kind and raw address, not the tuple's order, and the boolean
                // Item3 is not passed.
                FSharpOption<Span> span = spanOf(convention, name, kind, addrRaw);
                // An F# None option is a null reference, so a non-null result means spanOf
                // produced a span.
                if (span != null)
                {
                    return new Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>(FSharpList<Span>.Cons(span.Value, spans), @unchecked);
                }
                // Without a span the binding is kept for later, with the boolean dropped; the span
                // list passes through unchanged.
                return new Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>(spans, FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>(name, addrRaw, kind), @unchecked));
            }
        }

        /// <summary>
        /// Curried form of the fold step: given the current (spans, unchecked) state it returns a
        /// SpanCollector for the next binding, so the convention is captured once and reused for
        /// every step.
        /// </summary>
        [Serializable]
        internal sealed class SpanCollectorFactory : FSharpFunc<Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>, FSharpFunc<Tuple<string, string, bool, string>, Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>>>
        {
            public string convention;

            internal SpanCollectorFactory(string convention)
            {
                this.convention = convention;
            }

            public override FSharpFunc<Tuple<string, string, bool, string>, Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>>> Invoke(Tuple<FSharpList<Span>, FSharpList<Tuple<string, string, string>>> state)
            {
                // Item1 is the span list and Item2 the unchecked list, matching the order
                // SpanCollector returns.
                return new SpanCollector(convention, state.Item1, state.Item2);
            }
        }

        /// <summary>
        /// Sort key of start bit then symbol. F# compares tuples field by field, so spans sort by
        /// start, and two spans at the same start are ordered by symbol, which keeps the output
        /// stable; for example (8, "B") sorts before (8, "C") and both before (16, "A").
        /// </summary>
        [Serializable]
        internal sealed class SpanToOffsetPair : FSharpFunc<Span, Tuple<long, string>>
        {
            internal SpanToOffsetPair()
            {
            }

            public override Tuple<long, string> Invoke(Span span)
            {
                return new Tuple<long, string>(span.startBit, span.symbol);
            }

            internal static readonly SpanToOffsetPair Instance = new SpanToOffsetPair();
        }

        /// <summary>
        /// Last link of the seven-argument adapter chain; applying the final argument yields the
        /// formatted string.
        /// </summary>
        [Serializable]
        internal sealed class StringFunctionWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFunctionWrapper(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the long argument and wraps the remaining one-string function.
        /// </summary>
        [Serializable]
        internal sealed class LongStringFunctionWrapper : FSharpFunc<long, FSharpFunc<string, string>>
        {
            public FSharpFunc<long, FSharpFunc<string, string>> Inner;

            internal LongStringFunctionWrapper(FSharpFunc<long, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(long arg)
            {
                return new StringFunctionWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Takes a string argument and wraps the remaining long-then-string function.
        /// </summary>
        [Serializable]
        internal sealed class StringLongFunctionWrapper : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Inner;

            internal StringLongFunctionWrapper(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new LongStringFunctionWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Each level forwards its argument to Inner and wraps the partial result in the next
        /// wrapper, so arguments are applied in placeholder order.
        /// </summary>
        [Serializable]
        internal sealed class StringChainWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> Inner;

            internal StringChainWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Invoke(string arg)
            {
                return new StringLongFunctionWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Long argument for the first span's bit length in the overlap message.
        /// </summary>
        [Serializable]
        internal sealed class LongChainWrapper : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> Inner;

            internal LongChainWrapper(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> Invoke(long arg)
            {
                return new StringChainWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// String argument followed by the remaining five-argument chain.
        /// </summary>
        [Serializable]
        internal sealed class StringLongChainWrapper : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> Inner;

            internal StringLongChainWrapper(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> Invoke(string arg)
            {
                return new LongChainWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Outermost adapter for a format taking string, string, long, string, string, long,
        /// string; each Invoke peels off one argument in that order.
        /// </summary>
        [Serializable]
        internal sealed class StringRootWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>> Inner;

            internal StringRootWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> Invoke(string arg)
            {
                return new StringLongChainWrapper(Inner.Invoke(arg));
            }
        }

        [Serializable]
        internal sealed partial class OverlapFindingBuilder : FSharpFunc<Tuple<string, FSharpList<Span>>, FSharpList<VendorAddressFinding>>
        {
            internal OverlapFindingBuilder()
            {
            }

            /// <summary>
            /// Within one area, spans ordered by start bit are compared pairwise; a later span that
            /// starts before an earlier one ends overlaps it. Two bindings with the same address
            /// are left to the duplicate check.
            /// </summary>
            public override FSharpList<VendorAddressFinding> Invoke(Tuple<string, FSharpList<Span>> group)
            {
                string area = group.Item1;
                // Sorting by start bit lets each span be compared only with spans after it,
                // halving the pair count.
                Span[] sorted = ListModule.ToArray(ListModule.SortBy(SpanToOffsetPair.Instance, group.Item2));
                var findings = new System.Collections.Generic.List<VendorAddressFinding>();
                // The outer loop stops one short of the end because the last span has no later
                // partner, so a group of zero or one spans gives an empty list.
                for (int i = 0; i < sorted.Length - 1; i++)
                {
                    Span left = sorted[i];
                    // Every later span is tested with no early exit, so a span that overlaps
                    // several others produces one finding per pair.
                    for (int j = i + 1; j < sorted.Length; j++)
                    {
                        Span right = sorted[j];
                        // The end is exclusive: a 16-bit span at bit 0 covers bits 0 to 15, so a
                        // span starting at 8 overlaps (8 < 16) but one starting at 16 does not.
                        // Pairs whose address strings are equal by an ordinal, case-sensitive
                        // compare are skipped.
                        if (right.startBit < left.startBit + left.lengthBits && !string.Equals(left.address, right.address))
                        {
                            var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>>>(
                                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>>, Unit, string, string, Tuple<string, string, long, string, string, long, string>>(
                                    "%s at %s (%d bits) overlaps %s at %s (%d bits) in area %s."));
                            // Arguments are applied in placeholder order: left symbol, address and
                            // length, then right symbol, address and length, then the area.
                            string message = new StringRootWrapper(format).Invoke(left.symbol).Invoke(left.address).Invoke(left.lengthBits).Invoke(right.symbol).Invoke(right.address).Invoke(right.lengthBits).Invoke(area);
                            // The finding's symbol and address fields join both spans, left first,
                            // in sort order.
                            findings.Add(new VendorAddressFinding("WORD_BOUNDARY_OVERLAP", "ERROR", left.symbol + ", " + right.symbol, left.address + " / " + right.address, message));
                        }
                    }
                }

                // Converts to an F# list, keeping the order in which pairs were found.
                return SeqModule.ToList(findings);
            }

            internal static readonly OverlapFindingBuilder Instance = new OverlapFindingBuilder();
        }

        /// <summary>
        /// Key selector that reads the area from an (area, spans) group.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, FSharpList<Span>>, string>
        {
            internal FirstItemSelector()
            {
            }

            public override string Invoke(Tuple<string, FSharpList<Span>> group)
            {
                return group.Item1;
            }

            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        /// <summary>
        /// Key selector that returns the span's area.
        /// </summary>
        [Serializable]
        internal sealed class SpanTextSelector : FSharpFunc<Span, string>
        {
            internal SpanTextSelector()
            {
            }

            public override string Invoke(Span span)
            {
                return span.area;
            }

            internal static readonly SpanTextSelector Instance = new SpanTextSelector();
        }

        /// <summary>
        /// Innermost link of the four-argument warning adapter; forwards the last string.
        /// </summary>
        [Serializable]
        internal sealed class StringCallWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringCallWrapper(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies a string argument and wraps the final one-string function.
        /// </summary>
        [Serializable]
        internal sealed class StringPairChainWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringPairChainWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new StringCallWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Applies the long bit length and wraps the two remaining string arguments.
        /// </summary>
        [Serializable]
        internal sealed class LongPairChainWrapper : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal LongPairChainWrapper(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(long arg)
            {
                return new StringPairChainWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Outermost adapter for the warning format that takes string, long, string, string; each
        /// level applies one argument and wraps the rest.
        /// </summary>
        [Serializable]
        internal sealed class WarningMessageFormatter : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal WarningMessageFormatter(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                return new LongPairChainWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Maps a span to an optional warning, using the captured convention to name the alignment
        /// it was checked against.
        /// </summary>
        [Serializable]
        internal sealed class SpanBoundaryCheck : FSharpFunc<Span, FSharpOption<VendorAddressFinding>>
        {
            public string convention;

            internal SpanBoundaryCheck(string convention)
            {
                this.convention = convention;
            }

            public override FSharpOption<VendorAddressFinding> Invoke(Span span)
            {
                FSharpOption<string> note = span.alignmentNote;
                // No alignment note means None, which F# represents as null, so no finding is
                // produced for this span.
                if (note == null)
                {
                    return null;
                }
                // The note text becomes the finding's code, so the caller of spanOf decides which
                // code is reported.
                string code = note.Value;
                string severity = "WARNING";
                string symbol = span.symbol;
                string address = span.address;
                FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>> format =
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, long, string, string>>(
                            "%s places a %d-bit register at %s, which is not aligned for %s."));
                // InvokeFast applies symbol, bit length, address and convention in one call, in
                // the order the format's placeholders expect.
                string message = FSharpFunc<string, long>.InvokeFast<string, string, string>(
                    new WarningMessageFormatter(format), span.symbol, span.lengthBits, span.address, convention);
                return FSharpOption<VendorAddressFinding>.Some(new VendorAddressFinding(code, severity, symbol, address, message));
            }
        }

        /// <summary>
        /// Innermost link of a three-string adapter chain; forwards its argument.
        /// </summary>
        [Serializable]
        internal sealed class StringCallWrapperTwo : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringCallWrapperTwo(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies one string argument and wraps the final one-string function.
        /// </summary>
        [Serializable]
        internal sealed class StringPairWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringPairWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                return new StringCallWrapperTwo(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Outermost three-string adapter; each Invoke applies one argument and wraps what remains.
        /// </summary>
        [Serializable]
        internal sealed class StringTripleWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringTripleWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                return new StringPairWrapper(Inner.Invoke(arg));
            }
        }

        [Serializable]
        internal sealed partial class BindingTypeMismatchCheck : FSharpFunc<Tuple<string, string, string>, VendorAddressFinding>
        {
            /// <summary>
            /// Convention captured when the closure is built and kept for every binding it is
            /// applied to.
            /// </summary>
            public string convention;

            internal BindingTypeMismatchCheck(string convention)
            {
                this.convention = convention;
            }
        }
    }
}
