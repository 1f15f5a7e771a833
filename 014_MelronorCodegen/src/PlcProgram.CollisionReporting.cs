/*
 * Finds physical-address collisions among PLC declarations, each held as an (owner, address, flag,
 * type) tuple. AddressKeySelector keys a use by its normalized address. DuplicateAddressPredicate
 * and CollisionReporter take (key, uses) pairs: the predicate keeps keys shared by more than one
 * use, and the reporter turns each kept group into an optional direction-conflict or
 * duplicate-writer diagnostic. AddressSpanParser maps a use to the bit span it occupies, and
 * SpanAddressKey and SpanOffsetProjector give area and ordering keys for those spans. The
 * remaining small classes wrap curried printf functions one argument at a time, so a partly
 * applied format can be invoked argument by argument.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AddressUse = System.Tuple<string, string, bool, string>;
using Diagnostic = System.Tuple<string, string, string, string>;

namespace Melronor.Codegen {
    public static partial class PlcProgram {
        /// <summary>
        /// Wraps a curried int -&gt; string -&gt; string function. Invoke applies the int and wraps
        /// the remaining string -&gt; string step in StringFunctionWrapper, so the final result is
        /// the same string the inner function returns.
        /// </summary>
        internal sealed class PartialIntStringClosure : FSharpFunc<int, FSharpFunc<string, string>> {
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

            internal PartialIntStringClosure(FSharpFunc<int, FSharpFunc<string, string>> innerFunction) {
                InnerFunction = innerFunction;
            }

            /// <summary>
            /// The returned wrapper holds only the partly applied inner function, so each call with
            /// a different count yields an independent function.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int count) {
                FSharpFunc<string, string> next = InnerFunction.Invoke(count);
                return new StringFunctionWrapper(next);
            }
        }

        /// <summary>
        /// First level of the three-argument chain used for the duplicate-writer message. Applying
        /// the string yields a PartialIntStringClosure, which then takes the writer count and the
        /// name list.
        /// </summary>
        internal sealed class PartialStringIntClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunction;

            internal PartialStringIntClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string text) {
                FSharpFunc<int, FSharpFunc<string, string>> next = InnerFunction.Invoke(text);
                return new PartialIntStringClosure(next);
            }
        }

        /// <summary>Reports a diagnostic for one address shared by several declarations:
        /// either a direction conflict (input and output) or several output writers.</summary>
        internal sealed class CollisionReporter : FSharpFunc<Tuple<string, FSharpList<AddressUse>>, FSharpOption<Diagnostic>> {
            internal CollisionReporter() {
            }

            /// <summary>
            /// Returns Some diagnostic for a mixed or multi-writer group and None otherwise. The
            /// diagnostic tuple holds (code, sorted owner names, address, message).
            /// </summary>
            public override FSharpOption<Diagnostic> Invoke(Tuple<string, FSharpList<AddressUse>> group) {
                string address = group.Item1;
                FSharpList<AddressUse> users = group.Item2;
                // Only uses accepted by IsOutputSelector count as writers; their number decides
                // which of the two cases applies.
                FSharpList<AddressUse> outputs = ListModule.Filter<AddressUse>((FSharpFunc<AddressUse, bool>)IsOutputSelector.Instance, users);
                // Owner names are de-duplicated and sorted, so the message does not depend on the
                // order of the uses. For example, owners B, A, B give the list "A, B".
                FSharpList<string> names = ListModule.Sort<string>(ListModule.Distinct<string>(ListModule.Map<AddressUse, string>((FSharpFunc<AddressUse, string>)NameSelector.Instance, users)));
                string nameList = StringModule.Concat(", ", names);
                // Some uses are outputs but not all, so the address is read and written at once.
                // For example, 3 uses with 1 output hit this branch and not the writer-count
                // branch.
                if (outputs.Length > 0 && outputs.Length < users.Length) {
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Address %s is declared as both input and output by %s."));
                    // InvokeFast supplies address and name list together to the two-argument
                    // format wrapped by PartialStringApplication.
                    string message = FSharpFunc<string, string>.InvokeFast<string>(new PartialStringApplication(format), address, nameList);
                    return FSharpOption<Diagnostic>.Some(new Diagnostic("PHYSICAL_DIRECTION_CONFLICT", nameList, address, message));
                }
                // Reached only when every use is an output, so users.Length is the writer count.
                // For example, two outputs owned by A and B give "has 2 writers (A, B)".
                if (outputs.Length > 0) {
                    FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("Physical output %s has %d writers (%s); one output channel must have one writer."));
                    // Supplies address, count and name list in one call through the three-level
                    // wrapper, matching the %s, %d, %s placeholders in order.
                    string message = FSharpFunc<string, int>.InvokeFast<string, string>(new PartialStringIntClosure(format), address, users.Length, nameList);
                    return FSharpOption<Diagnostic>.Some(new Diagnostic("PHYSICAL_OUTPUT_DUPLICATE", nameList, address, message));
                }
                // Null is the F# None. A group with no outputs, including one of only inputs or an
                // empty list, yields no diagnostic.
                return null;
            }

            /// <summary>
            /// The class holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly CollisionReporter Instance = new CollisionReporter();
        }

        internal sealed class DuplicateAddressPredicate : FSharpFunc<Tuple<string, FSharpList<AddressUse>>, bool> {
            internal DuplicateAddressPredicate() {
            }

            /// <summary>
            /// Keeps a group only if it has a non-empty address and more than one use. Declarations
            /// with no address are never grouped as colliding, and a single use is not a collision.
            /// </summary>
            public override bool Invoke(Tuple<string, FSharpList<AddressUse>> group) {
                string address = group.Item1;
                FSharpList<AddressUse> users = group.Item2;
                if (!string.Equals(address, "")) {
                    return users.Length > 1;
                }
                return false;
            }

            internal static readonly DuplicateAddressPredicate Instance = new DuplicateAddressPredicate();
        }

        internal sealed class AddressKeySelector : FSharpFunc<AddressUse, string> {
            internal AddressKeySelector() {
            }

            /// <summary>
            /// Groups on the normalized address, the same form that AddressSpanParser matches
            /// against. Uses that differ only in spelling that normalization removes therefore land
            /// in one group.
            /// </summary>
            public override string Invoke(AddressUse use) {
                return NormalizeAddress(use.Item2);
            }

            internal static readonly AddressKeySelector Instance = new AddressKeySelector();
        }

        /// <summary>Parses an IEC-style address of a declaration into the memory span it occupies.</summary>
        internal sealed class AddressSpanParser : FSharpFunc<AddressUse, FSharpOption<AddrSpan>> {
            /// <summary>
            /// Culture for the long.Parse calls below. With NumberStyles.None it affects little,
            /// because only plain digits are accepted.
            /// </summary>
            public CultureInfo Culture;
            /// <summary>
            /// The three patterns are tried in field order: extended, then bit, then word. Their
            /// capture groups are read by position in Invoke.
            /// </summary>
            public Regex ExtendedAddressRegex;
            public Regex BitAddressRegex;
            public Regex WordAddressRegex;

            internal AddressSpanParser(CultureInfo culture, Regex extendedAddressRegex, Regex bitAddressRegex, Regex wordAddressRegex) {
                Culture = culture;
                ExtendedAddressRegex = extendedAddressRegex;
                BitAddressRegex = bitAddressRegex;
                WordAddressRegex = wordAddressRegex;
            }

            /// <summary>
            /// Maps one use to Some span or None. The width comes from GetTypeBitWidth on the use's
            /// type, except for X bit addresses, which always span one bit.
            /// </summary>
            public override FSharpOption<AddrSpan> Invoke(AddressUse use) {
                string owner = use.Item1;
                string address = NormalizeAddress(use.Item2);
                long bitWidth = GetTypeBitWidth(use.Item4);
                // All three patterns run on every call, but only the first successful one in the
                // order below is used.
                Match extended = ExtendedAddressRegex.Match(address);
                Match bit = BitAddressRegex.Match(address);
                Match word = WordAddressRegex.Match(address);
                if (extended.Success) {
                    string area = string.Concat(new string[] { extended.Groups[1].Value, "@", extended.Groups[3].Value, ".", extended.Groups[4].Value });
                    // NumberStyles.None accepts digits only, with no sign or whitespace. A value
                    // too large for long makes long.Parse throw OverflowException.
                    return BuildAddrSpan(owner, address, bitWidth, area, extended.Groups[2].Value, long.Parse(extended.Groups[5].Value, NumberStyles.None, Culture));
                }
                if (bit.Success) {
                    string kind = bit.Groups[2].Value;
                    // An X kind names a single bit as byte and bit. Its start bit is byte*8+bit,
                    // so byte 2 bit 3 gives 2*8+3 = 19, with a width of 1.
                    if (string.Equals(kind, "X")) {
                        long startBit = long.Parse(bit.Groups[3].Value, NumberStyles.None, Culture) * 8L + long.Parse(bit.Groups[4].Value, NumberStyles.None, Culture);
                        // Unlike the other branches, the area here is group 1 alone, and
                        // BuildAddrSpan is not used.
                        return FSharpOption<AddrSpan>.Some(new AddrSpan(bit.Groups[1].Value, owner, address, startBit, 1L));
                    }
                    // For every other kind on the bit pattern, the area is "g1@g3" and group 4 is
                    // the offset passed to BuildAddrSpan.
                    return BuildAddrSpan(owner, address, bitWidth, string.Concat(bit.Groups[1].Value, "@", bit.Groups[3].Value), kind, long.Parse(bit.Groups[4].Value, NumberStyles.None, Culture));
                }
                if (word.Success) {
                    return BuildAddrSpan(owner, address, bitWidth, word.Groups[1].Value, word.Groups[2].Value, long.Parse(word.Groups[3].Value, NumberStyles.None, Culture));
                }
                // An address that none of the patterns match yields None, so it occupies no span.
                return null;
            }
        }

        internal sealed class SpanOffsetProjector : FSharpFunc<AddrSpan, Tuple<long, string>> {
            internal SpanOffsetProjector() {
            }

            /// <summary>
            /// Tuple comparison orders item by item, so ordering by this key sorts spans by start
            /// bit and breaks ties on symbol2.
            /// </summary>
            public override Tuple<long, string> Invoke(AddrSpan span) {
                return new Tuple<long, string>(span.startBit, span.symbol2);
            }

            internal static readonly SpanOffsetProjector Instance = new SpanOffsetProjector();
        }

        /// <summary>
        /// Last step of the six-argument chain below. It forwards the final string argument and
        /// returns the formatted text.
        /// </summary>
        internal sealed class StringFunctionWrapper2 : FSharpFunc<string, string> {
            public FSharpFunc<string, string> InnerFunction;

            internal StringFunctionWrapper2(FSharpFunc<string, string> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string text) {
                return InnerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Applies a long and wraps the remaining string step in StringFunctionWrapper2.
        /// </summary>
        internal sealed class LongStringFunctionWrapper : FSharpFunc<long, FSharpFunc<string, string>> {
            public FSharpFunc<long, FSharpFunc<string, string>> InnerFunction;

            internal LongStringFunctionWrapper(FSharpFunc<long, FSharpFunc<string, string>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(long value) {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new StringFunctionWrapper2(next);
            }
        }

        /// <summary>
        /// Applies a string, leaving long -&gt; string -&gt; string under
        /// LongStringFunctionWrapper.
        /// </summary>
        internal sealed class StringLongFunctionWrapper : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> InnerFunction;

            internal StringLongFunctionWrapper(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string text) {
                FSharpFunc<long, FSharpFunc<string, string>> next = InnerFunction.Invoke(text);
                return new LongStringFunctionWrapper(next);
            }
        }

        /// <summary>
        /// Applies a string and hands the rest to StringLongFunctionWrapper.
        /// </summary>
        internal sealed class StringStringLongWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> InnerFunction;

            internal StringStringLongWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Invoke(string text) {
                FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> next = InnerFunction.Invoke(text);
                return new StringLongFunctionWrapper(next);
            }
        }

        /// <summary>
        /// Applies a long and hands the rest to StringStringLongWrapper.
        /// </summary>
        internal sealed class LongStringStringLongWrapper : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> {
            public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> InnerFunction;

            internal LongStringStringLongWrapper(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> Invoke(long value) {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>> next = InnerFunction.Invoke(value);
                return new StringStringLongWrapper(next);
            }
        }

        /// <summary>
        /// Applies a string and hands the rest to LongStringStringLongWrapper.
        /// </summary>
        internal sealed class StringLongStringStringLongWrapper : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> InnerFunction;

            internal StringLongStringStringLongWrapper(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> Invoke(string text) {
                FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>> next = InnerFunction.Invoke(text);
                return new LongStringStringLongWrapper(next);
            }
        }

        /// <summary>
        /// Entry of a curried chain taking string, string, long, string, string, long, string in
        /// that order. Each level applies one argument to its inner function and wraps what remains
        /// in the next level down, so the end result equals calling the inner function directly.
        /// </summary>
        internal sealed class StringStringLongStringStringLongWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>> {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>> InnerFunction;

            internal StringStringLongStringStringLongWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> Invoke(string text) {
                FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>> next = InnerFunction.Invoke(text);
                return new StringLongStringStringLongWrapper(next);
            }
        }

        internal sealed partial class CollisionMessageBuilder : FSharpFunc<Tuple<string, FSharpList<AddrSpan>>, FSharpList<Diagnostic>> {
            /// <summary>
            /// Per its base type, this turns an (area, spans) pair into a list of diagnostics,
            /// possibly an empty one. Only the stateless shared instance below is built here.
            /// </summary>
            internal CollisionMessageBuilder() {
            }

            internal static readonly CollisionMessageBuilder Instance = new CollisionMessageBuilder();
        }

        internal sealed class SpanAddressKey : FSharpFunc<AddrSpan, string> {
            internal SpanAddressKey() {
            }

            /// <summary>
            /// Keys spans by their area string. X bit spans carry only the first capture as area,
            /// while other kinds carry the longer joined form.
            /// </summary>
            public override string Invoke(AddrSpan span) {
                return span.area;
            }

            internal static readonly SpanAddressKey Instance = new SpanAddressKey();
        }

        /// <summary>
        /// Final step of the two-string chain. It returns whatever the inner function produces for
        /// the last string.
        /// </summary>
        internal sealed class StringFunctionAdapter : FSharpFunc<string, string> {
            public FSharpFunc<string, string> InnerFunction;

            internal StringFunctionAdapter(FSharpFunc<string, string> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string text) {
                return InnerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Applies the first string and wraps the remaining string -&gt; string step in
        /// StringFunctionAdapter.
        /// </summary>
        internal sealed class StringStringClosure : FSharpFunc<string, FSharpFunc<string, string>> {
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;

            internal StringStringClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string text) {
                FSharpFunc<string, string> next = InnerFunction.Invoke(text);
                return new StringFunctionAdapter(next);
            }
        }

        /// <summary>
        /// Final step of the string -&gt; long -&gt; string -&gt; string chain. It forwards the
        /// last string unchanged.
        /// </summary>
        internal sealed class StringFunctionForwarder : FSharpFunc<string, string> {
            public FSharpFunc<string, string> InnerFunction;

            internal StringFunctionForwarder(FSharpFunc<string, string> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override string Invoke(string text) {
                return InnerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Applies the long and wraps the remaining string step in StringFunctionForwarder.
        /// </summary>
        internal sealed class LongStringFunctionForwarder : FSharpFunc<long, FSharpFunc<string, string>> {
            public FSharpFunc<long, FSharpFunc<string, string>> InnerFunction;

            internal LongStringFunctionForwarder(FSharpFunc<long, FSharpFunc<string, string>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(long value) {
                FSharpFunc<string, string> next = InnerFunction.Invoke(value);
                return new StringFunctionForwarder(next);
            }
        }

        /// <summary>
        /// Entry of a string, long, string curried chain. Each level applies one argument and wraps
        /// the rest, ending in StringFunctionForwarder.
        /// </summary>
        internal sealed class StringLongClosure : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> {
            public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> InnerFunction;

            internal StringLongClosure(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> innerFunction) {
                InnerFunction = innerFunction;
            }

            public override FSharpFunc<long, FSharpFunc<string, string>> Invoke(string text) {
                FSharpFunc<long, FSharpFunc<string, string>> next = InnerFunction.Invoke(text);
                return new LongStringFunctionForwarder(next);
            }
        }
    }
}
