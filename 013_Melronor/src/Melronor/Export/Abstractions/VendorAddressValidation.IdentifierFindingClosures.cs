/*
 * Holds the function objects that VendorAddressValidation hands to F# list, string and printf
 * helpers when it checks symbol names and address bindings for vendor tools. Some are predicates
 * and projections: identifier length, case-insensitive grouping, duplicate groups, overlap
 * findings and explicit bindings. Others build VendorAddressFinding records, and the rest wrap a
 * curried formatter so that each argument step returns a new FSharpFunc. A finding factory creates
 * a printf format, wraps it in its matching forwarder chain and feeds all arguments at once
 * through InvokeFast. ExplicitBindingFilter keeps a caller-supplied HashSet that changes as rows
 * pass, so its results depend on the order of the rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

public static partial class VendorAddressValidation
{
    /// <summary>
    /// Applies the string argument of a string-then-int function and returns the int step wrapped
    /// in IntToStringWrapper, so the arguments can still be supplied one at a time.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntApplier : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal CurriedStringIntApplier(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            return new IntToStringWrapper(Inner.Invoke(text));
        }
    }

    /// True for characters outside printable ASCII.
    [Serializable]
    internal sealed class NonAsciiCharTest : FSharpFunc<char, bool>
    {
        /// <summary>
        /// A single shared instance is enough because the test keeps no state.
        /// </summary>
        internal static readonly NonAsciiCharTest Instance = new NonAsciiCharTest();

        internal NonAsciiCharTest()
        {
        }

        public override bool Invoke(char ch)
        {
            // Both bounds are exclusive. Tab and 'é' give true, while space and '~' give false
            // because they sit exactly on the bounds.
            return ch < ' ' || ch > '~';
        }
    }

    /// <summary>
    /// Forwards the last int argument unchanged. CurriedStringIntApplierAlt uses it as the final
    /// step of the identifier-length message chain.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringInvoker : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringInvoker(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same shape as CurriedStringIntApplier but wraps the result in IntToStringInvoker. It
    /// supplies the last two steps of the chain that IntToStringCurryForwarder starts.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntApplierAlt : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal CurriedStringIntApplierAlt(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            return new IntToStringInvoker(Inner.Invoke(text));
        }
    }

    /// <summary>
    /// Third link of the string, int, string, int chain. It applies the int and passes the
    /// remaining string-then-int function to CurriedStringIntApplierAlt.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryForwarder : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

        internal IntToStringCurryForwarder(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int value)
        {
            return new CurriedStringIntApplierAlt(Inner.Invoke(value));
        }
    }

    /// <summary>
    /// Outermost wrapper of the identifier-length format. StringIntCurryForwarder,
    /// IntToStringCurryForwarder, CurriedStringIntApplierAlt and IntToStringInvoker each take one
    /// argument in turn: name, length, vendor and limit.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryForwarder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> Inner;

        internal StringIntCurryForwarder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string text)
        {
            return new IntToStringCurryForwarder(Inner.Invoke(text));
        }
    }

    /// Builds the identifier-length finding for one over-long name.
    [Serializable]
    internal sealed class IdentifierLengthFindingFactory : FSharpFunc<string, VendorAddressFinding>
    {
        /// <summary>
        /// Vendor tag used twice: as the prefix of the finding code and inside the message text.
        /// </summary>
        public string vendor;
        public int limit;

        internal IdentifierLengthFindingFactory(string vendor, int limit)
        {
            this.vendor = vendor;
            this.limit = limit;
        }

        public override VendorAddressFinding Invoke(string name)
        {
            // The format takes name, character count, vendor and limit in that order.
            // PrintFormatToStringThen turns it into the curried string-producing function that the
            // forwarder chain wraps.
            var format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<string, int, string, int>>(
                    "'%s' has %d characters; the %s identifier length to confirm in the vendor tool is %d."));
            // Example: name "MotorSpeedSetpointValue" (23 characters), vendor "XYZ" and limit 20
            // produce "'MotorSpeedSetpointValue' has 23 characters; the XYZ identifier length to
            // confirm in the vendor tool is 20."
            string message = FSharpFunc<string, int>.InvokeFast(new StringIntCurryForwarder(format), name, name.Length, vendor, limit);
            // Severity is INFO, the symbol is the name itself, and the fourth argument is empty.
            // With vendor "XYZ" the code becomes XYZ_IDENTIFIER_LENGTH.
            return new VendorAddressFinding(vendor + "_IDENTIFIER_LENGTH", "INFO", name, "", message);
        }
    }

    /// <summary>
    /// Selects names strictly longer than limit. A null name returns false instead of throwing, and
    /// a name exactly at the limit is not selected: length 20 with limit 20 gives false.
    /// </summary>
    [Serializable]
    internal sealed class IdentifierTooLongFilter : FSharpFunc<string, bool>
    {
        public int limit;

        internal IdentifierTooLongFilter(int limit)
        {
            this.limit = limit;
        }

        public override bool Invoke(string name)
        {
            return name != null && name.Length > limit;
        }
    }

    [Serializable]
    internal sealed class GlobalSymNameSelector : FSharpFunc<Melronor.Codegen.VendorGlobalSym, string>
    {
        /// <summary>
        /// Stateless projection, so one instance serves every call.
        /// </summary>
        internal static readonly GlobalSymNameSelector Instance = new GlobalSymNameSelector();

        internal GlobalSymNameSelector()
        {
        }

        public override string Invoke(Melronor.Codegen.VendorGlobalSym g)
        {
            // Returns Name as is. A null result is left for later steps, and
            // IdentifierTooLongFilter rejects it without error.
            return g.Name;
        }
    }

    /// <summary>
    /// Final step of the two-string case-collision format. It forwards the upper-case key argument.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformInvoker : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringTransformInvoker(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string text)
        {
            return Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Applies the first string, the joined names, and wraps the remaining one-string step in
    /// StringTransformInvoker.
    /// </summary>
    [Serializable]
    internal sealed class StringPairPartialApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringPairPartialApplier(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            return new StringTransformInvoker(Inner.Invoke(text));
        }
    }

    /// Vendor tools address variables by case-insensitive name, so names sharing
    /// an upper-case key are reported as one colliding symbol.
    [Serializable]
    internal sealed class CaseCollisionFindingFactory : FSharpFunc<Tuple<string, FSharpList<string>>, VendorAddressFinding>
    {
        internal static readonly CaseCollisionFindingFactory Instance = new CaseCollisionFindingFactory();

        internal CaseCollisionFindingFactory()
        {
        }

        public override VendorAddressFinding Invoke(Tuple<string, FSharpList<string>> group)
        {
            // Item1 is the upper-case grouping key and Item2 holds every name that produced it.
            string upper = group.Item1;
            // Distinct drops repeated spellings, so [Speed; SPEED; Speed] becomes Speed, SPEED,
            // each listed once in first-seen order.
            FSharpList<string> names = ListModule.Distinct(group.Item2);
            var format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
                    "Symbols %s differ only by letter case (%s); vendor tools treat them as one symbol."));
            // Arguments are the comma-joined names, then the key. The example above yields
            // "Symbols Speed, SPEED differ only by letter case (SPEED); vendor tools treat them as
            // one symbol."
            string message = FSharpFunc<string, string>.InvokeFast(new StringPairPartialApplier(format), StringModule.Concat(", ", names), upper);
            // Severity is ERROR. The symbol field carries the same ", "-joined list shown in the
            // message, with an empty fourth argument.
            return new VendorAddressFinding("CASE_INSENSITIVE_SYMBOL_COLLISION", "ERROR", StringModule.Concat(", ", names), "", message);
        }
    }

    [Serializable]
    internal sealed class DuplicateGroupFilter : FSharpFunc<Tuple<string, FSharpList<string>>, bool>
    {
        internal static readonly DuplicateGroupFilter Instance = new DuplicateGroupFilter();

        internal DuplicateGroupFilter()
        {
        }

        public override bool Invoke(Tuple<string, FSharpList<string>> group)
        {
            // A group counts as a collision only with two or more distinct spellings. A name
            // repeated in one case forms a group with one distinct entry and is dropped.
            return ListModule.Distinct(group.Item2).Length > 1;
        }
    }

    [Serializable]
    internal sealed class DuplicateNameKey : FSharpFunc<string, string>
    {
        internal static readonly DuplicateNameKey Instance = new DuplicateNameKey();

        internal DuplicateNameKey()
        {
        }

        public override string Invoke(string name)
        {
            // Invariant upper-casing keeps the key independent of the current culture, so speed,
            // Speed and SPEED all map to SPEED.
            return name.ToUpperInvariant();
        }
    }

    /// <summary>
    /// Forwards the int step unchanged and serves as the last step created by GroupKeyFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringDelegate : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringDelegate(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the string argument of a string-then-int function and wraps the int step in
    /// IntToStringDelegate.
    /// </summary>
    [Serializable]
    internal sealed class GroupKeyFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        internal GroupKeyFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string text)
        {
            return new IntToStringDelegate(Inner.Invoke(text));
        }
    }

    /// <summary>
    /// Chooser over index-to-key pairs that yields the index whose value matches slotKey.
    /// </summary>
    [Serializable]
    internal sealed class SlotKeyIndexMatcher : FSharpFunc<KeyValuePair<int, string>, FSharpOption<int>>
    {
        public string slotKey;

        internal SlotKeyIndexMatcher(string slotKey)
        {
            this.slotKey = slotKey;
        }

        public override FSharpOption<int> Invoke(KeyValuePair<int, string> kv)
        {
            // The static string.Equals compares ordinally and case-sensitively. With slotKey "B"
            // over {0:"A", 1:"B"}, the pairs yield None, then Some 1.
            if (string.Equals(kv.Value, slotKey))
            {
                return FSharpOption<int>.Some(kv.Key);
            }
            return FSharpOption<int>.None;
        }
    }

    /// Maps a two-name finding to its names in ordinal order.
    [Serializable]
    internal sealed class FindingToBindingMapper : FSharpFunc<VendorAddressFinding, FSharpOption<Tuple<string, string>>>
    {
        internal static readonly FindingToBindingMapper Instance = new FindingToBindingMapper();

        internal FindingToBindingMapper()
        {
        }

        public override FSharpOption<Tuple<string, string>> Invoke(VendorAddressFinding f)
        {
            // StringSplitOptions.None keeps empty entries, so "A, " splits into "A" and "" and
            // still counts as two parts.
            string[] parts = f.findingSymbol.Split(new[] { ", " }, StringSplitOptions.None);
            // Any other count, one name or three and more, gives None, so only pairs are mapped.
            if (parts.Length == 2)
            {
                string first = parts[0];
                string second = parts[1];
                // Ordinal ordering makes the pair independent of the order in the finding: "Y, X"
                // and "X, Y" both give (X, Y). Equal names give (name, name).
                string low = string.CompareOrdinal(first, second) < 0 ? first : second;
                string high = string.CompareOrdinal(first, second) < 0 ? second : first;
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(low, high));
            }
            return FSharpOption<Tuple<string, string>>.None;
        }
    }

    [Serializable]
    internal sealed class FindingFilter : FSharpFunc<VendorAddressFinding, bool>
    {
        internal static readonly FindingFilter Instance = new FindingFilter();

        internal FindingFilter()
        {
        }

        public override bool Invoke(VendorAddressFinding f)
        {
            // Exact ordinal match, so a code differing only in case is not kept.
            return string.Equals(f.findingCode, "WORD_BOUNDARY_OVERLAP");
        }
    }

    /// Keeps rows with a usable address whose width fits the memory area; shared
    /// rows always pass, the rest only on their first occurrence.
    [Serializable]
    internal sealed class ExplicitBindingFilter : FSharpFunc<Tuple<string, string, bool, string>, bool>
    {
        /// <summary>
        /// Caller-owned set of "memArea:address" keys recorded by non-shared rows that pass.
        /// Reusing one set across calls carries that memory over, and a later non-shared row with
        /// the same key is rejected.
        /// </summary>
        public HashSet<string> seenSharedIn;

        internal ExplicitBindingFilter(HashSet<string> seenSharedIn)
        {
            this.seenSharedIn = seenSharedIn;
        }

        public override bool Invoke(Tuple<string, string, bool, string> row)
        {
            // Item2 is the address, Item3 the shared flag and Item4 the memory area. Item1 plays
            // no part in the decision.
            string address = normalizeAddress(row.Item2);
            bool shared = row.Item3;
            // A null area becomes empty; otherwise it is trimmed and upper-cased, so " bool "
            // matches BOOL.
            string memArea = row.Item4 == null ? "" : row.Item4.Trim().ToUpperInvariant();
            // Rows lacking an address or an area are dropped before the set is touched, so they
            // record nothing.
            if (string.Equals(address, "") || string.Equals(memArea, ""))
            {
                return false;
            }
            // A BOOL area rejects addresses that isWideAddr accepts, and any other area rejects
            // addresses that isBitAddr accepts, so bit and word addressing are kept apart.
            if (string.Equals(memArea, "BOOL") && isWideAddr(address))
            {
                return false;
            }
            if (!string.Equals(memArea, "BOOL") && isBitAddr(address))
            {
                return false;
            }
            // Shared rows short-circuit and never add a key. For the rest, Add returns true only
            // the first time: of two non-shared INT rows at one address, the first passes and the
            // second fails. A shared row does not block a later non-shared row at the same
            // address.
            return shared || seenSharedIn.Add(memArea + ":" + address);
        }
    }

    /// <summary>
    /// Forwards the final long argument unchanged and serves as the last step under
    /// LongPairPartialApplier.
    /// </summary>
    [Serializable]
    internal sealed class LongToStringInvoker : FSharpFunc<long, string>
    {
        public FSharpFunc<long, string> Inner;

        internal LongToStringInvoker(FSharpFunc<long, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(long value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the first long of a long-then-long function and wraps the remaining step in
    /// LongToStringInvoker.
    /// </summary>
    [Serializable]
    internal sealed class LongPairPartialApplier : FSharpFunc<long, FSharpFunc<long, string>>
    {
        public FSharpFunc<long, FSharpFunc<long, string>> Inner;

        internal LongPairPartialApplier(FSharpFunc<long, FSharpFunc<long, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, string> Invoke(long value)
        {
            return new LongToStringInvoker(Inner.Invoke(value));
        }
    }

    /// <summary>
    /// Takes a string and then two longs. It applies the string and wraps the rest in
    /// LongPairPartialApplier, so each later argument is also supplied through a separate object.
    /// </summary>
    [Serializable]
    internal sealed class CodesysBitFormatter : FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, string>>>
    {
        public FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, string>>> Inner;

        internal CodesysBitFormatter(FSharpFunc<string, FSharpFunc<long, FSharpFunc<long, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, FSharpFunc<long, string>> Invoke(string text)
        {
            return new LongPairPartialApplier(Inner.Invoke(text));
        }
    }

    /// <summary>
    /// Forwards the long step unchanged and serves as the last step under CodesysDWordFormatter.
    /// </summary>
    [Serializable]
    internal sealed class LongToStringDelegate : FSharpFunc<long, string>
    {
        public FSharpFunc<long, string> Inner;

        internal LongToStringDelegate(FSharpFunc<long, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(long value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// String-then-long wrapper. Applying the string returns a LongToStringDelegate over the
    /// remaining long step.
    /// </summary>
    [Serializable]
    internal sealed class CodesysDWordFormatter : FSharpFunc<string, FSharpFunc<long, string>>
    {
        public FSharpFunc<string, FSharpFunc<long, string>> Inner;

        internal CodesysDWordFormatter(FSharpFunc<string, FSharpFunc<long, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, string> Invoke(string text)
        {
            return new LongToStringDelegate(Inner.Invoke(text));
        }
    }

    /// <summary>
    /// Forwards the long step unchanged and serves as the last step under MelsecHexFormatter.
    /// </summary>
    [Serializable]
    internal sealed class LongToStringForwarder : FSharpFunc<long, string>
    {
        public FSharpFunc<long, string> Inner;

        internal LongToStringForwarder(FSharpFunc<long, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(long value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same string-then-long shape as CodesysDWordFormatter, but the final step is wrapped in
    /// LongToStringForwarder instead.
    /// </summary>
    [Serializable]
    internal sealed class MelsecHexFormatter : FSharpFunc<string, FSharpFunc<long, string>>
    {
        public FSharpFunc<string, FSharpFunc<long, string>> Inner;

        internal MelsecHexFormatter(FSharpFunc<string, FSharpFunc<long, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, string> Invoke(string text)
        {
            return new LongToStringForwarder(Inner.Invoke(text));
        }
    }

    /// <summary>
    /// Forwards the final string argument unchanged and serves as the last step under
    /// LongStringStringFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringTransformForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringTransformForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string text)
        {
            return Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Applies a long and wraps the remaining one-string step in StringTransformForwarder.
    /// </summary>
    [Serializable]
    internal sealed class LongStringStringFuncWrapper : FSharpFunc<long, FSharpFunc<string, string>>
    {
        public FSharpFunc<long, FSharpFunc<string, string>> Inner;

        internal LongStringStringFuncWrapper(FSharpFunc<long, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(long value)
        {
            return new StringTransformForwarder(Inner.Invoke(value));
        }
    }

    [Serializable]
    internal sealed partial class CapacityBitMessageFormatter : FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Curried function taking a string, a long and a string, in that order. The constructor
        /// sets it once.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> Inner;

        internal CapacityBitMessageFormatter(FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }
    }
}
