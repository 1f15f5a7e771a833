/*
 * Turns each explicit hardware binding of a user-FB program into a bit span (an area key, a start
 * bit and a length in bits) under a vendor convention string, then checks those bindings for
 * problems. spanOf normalizes the address and sizes the data type with dataTypeBits, then
 * dispatches to s7Span, melsecSpan or iecSpan; the IEC paths share bhc to scale a unit offset into
 * bits. wordBoundaryFindings folds the bindings into spans plus a list of unparseable entries, and
 * derives overlap, boundary and type-mismatch findings from them. validateProgram joins the
 * duplicate, word-boundary and type-compatibility findings, sorts them and derives the overall
 * status with statusOf. melsecZoneFindings is a separate check that maps IEC word addresses and D
 * registers onto fixed input and output D-register zones.
 */
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// Address/type validation and overlap detection for a user-FB program scoped
    /// to one vendor convention.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class VendorAddressValidation
    {
        /// <summary>
        /// The culture both number parsers pass to Int64.Parse; it comes from the shared
        /// AddressPatterns class rather than being chosen here.
        /// </summary>
        internal static global::System.Globalization.CultureInfo InvariantCulture => global::AddressParsing.AddressPatterns.Culture;

        /// <summary>
        /// Returns the width in bits that a data-type name occupies, and span lengths are built
        /// from it. The name is trimmed and upper-cased first, so " lreal " gives 64.
        /// </summary>
        public static global::System.Int32 dataTypeBits(global::System.String dataType)
        {
            global::System.String normalized;
            // A null type becomes empty and matches no case, so it gets the default width of 32.
            if (dataType == null) { normalized = ""; }
            else
            { normalized = dataType.Trim().ToUpperInvariant(); }
            global::System.String matchValue;
            matchValue = normalized;
            if (global::System.String.Equals(matchValue, "BOOL", global::System.StringComparison.Ordinal))
            { return 1; }
            else if (global::System.String.Equals(matchValue, "BYTE", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "SINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "USINT", global::System.StringComparison.Ordinal))
            {
                return 8;
            }
            else if (global::System.String.Equals(matchValue, "INT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "UINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "WORD", global::System.StringComparison.Ordinal))
            {
                return 16;
            }
            else if (global::System.String.Equals(matchValue, "DINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "UDINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "DWORD", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "REAL", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "TIME", global::System.StringComparison.Ordinal))
            {
                return 32;
            }
            else if (global::System.String.Equals(matchValue, "LINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "ULINT", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "LWORD", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "LREAL", global::System.StringComparison.Ordinal) || global::System.String.Equals(matchValue, "LTIME", global::System.StringComparison.Ordinal))
            {
                return 64;
            }
            else if (global::System.String.Equals(matchValue, "STRING", global::System.StringComparison.Ordinal))
            {
                // The name must be exactly STRING: a text such as "STRING(80)" matches no case and
                // falls to the default of 32.
                return 256;
            }
            // Any name not listed here, including user types, is sized as 32 bits.
            return 32;
        }

        /// <summary>
        /// Orders two spans by address, then start bit, then length, then alignment note; symbol
        /// and area play no part in this ordering.
        /// </summary>
        internal static global::System.Int32 CompareSpansOrdered(global::Melronor.Export.Abstractions.VendorAddressValidation.Span left, global::Melronor.Export.Abstractions.VendorAddressValidation.Span right, global::System.Int32 n, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // A positive n is returned unchanged without looking at the spans; zero or a negative
            // n falls through to the field comparisons.
            if (n > 0) { return n; }
            var byAddress = global::System.String.CompareOrdinal(left.address, right.address);
            if (byAddress != 0) { return byAddress; }
            var byStart = left.startBit.CompareTo(right.startBit);
            if (byStart != 0) { return byStart; }
            var byLength = left.lengthBits.CompareTo(right.lengthBits);
            if (byLength != 0) { return byLength; }
            // The optional alignment note is compared last with the generic comparer, so two spans
            // that agree on every earlier key are ordered by their note.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, left.alignmentNote, right.alignmentNote);
        }

        /// <summary>
        /// Orders spans by symbol, then address, start bit and length, all ordinal or numeric, and
        /// lets the caller's comparer decide only the alignment note. Area is not compared.
        /// </summary>
        internal static global::System.Int32 CompareSpansWithComparer(global::System.Collections.IComparer comp, global::Melronor.Export.Abstractions.VendorAddressValidation.Span left, global::Melronor.Export.Abstractions.VendorAddressValidation.Span right, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            var bySymbol = global::System.String.CompareOrdinal(left.symbol, right.symbol);
            if (bySymbol != 0) { return bySymbol; }
            var byAddress = global::System.String.CompareOrdinal(left.address, right.address);
            if (byAddress != 0) { return byAddress; }
            var byStart = left.startBit.CompareTo(right.startBit);
            if (byStart != 0) { return byStart; }
            var byLength = left.lengthBits.CompareTo(right.lengthBits);
            if (byLength != 0) { return byLength; }
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left.alignmentNote, right.alignmentNote);
        }

        /// <summary>
        /// Folds six fields into one hash in a fixed order (alignment note, length, start bit,
        /// address, symbol, area); each step adds a constant to the field's hash plus the previous
        /// accumulator shifted left by 6 and right by 2, so reordering the fields changes every
        /// hash.
        /// </summary>
        internal static global::System.Int32 HashSpan(global::System.Collections.IEqualityComparer comp, global::Melronor.Export.Abstractions.VendorAddressValidation.Span span, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::System.Int32 acc;
            acc = 0;
            var acc2 = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, span.alignmentNote) + ((acc << 6) + (acc >> 2)));
            var acc3 = -1640531527 + (span.lengthBits.GetHashCode() + ((acc2 << 6) + (acc2 >> 2)));
            var acc4 = -1640531527 + (span.startBit.GetHashCode() + ((acc3 << 6) + (acc3 >> 2)));
            // Null string fields contribute 0 rather than throwing, so spans with missing address,
            // symbol or area can still be hashed.
            var acc5 = -1640531527 + ((span.address == null ? 0 : span.address.GetHashCode()) + ((acc4 << 6) + (acc4 >> 2)));
            var acc6 = -1640531527 + ((span.symbol == null ? 0 : span.symbol.GetHashCode()) + ((acc5 << 6) + (acc5 >> 2)));
            var acc7 = -1640531527 + ((span.area == null ? 0 : span.area.GetHashCode()) + ((acc6 << 6) + (acc6 >> 2)));
            return acc7;
        }

        /// <summary>
        /// These properties hand back shared Regex instances from AddressPatterns; the code below
        /// relies on their group numbering, with group 2 holding the unit letter in all three IEC
        /// forms.
        /// </summary>
        internal static global::System.Text.RegularExpressions.Regex IecThreePartPattern => global::AddressParsing.AddressPatterns.DeviceAddressFullPattern;

        internal static global::System.Text.RegularExpressions.Regex IecTwoPartPattern => global::AddressParsing.AddressPatterns.DeviceAddressDotPattern;

        internal static global::System.Text.RegularExpressions.Regex IecOnePartPattern => global::AddressParsing.AddressPatterns.DeviceAddressPattern;

        internal static global::System.Text.RegularExpressions.Regex s7Bit => global::AddressParsing.AddressPatterns.BitAddressPattern;

        internal static global::System.Text.RegularExpressions.Regex s7Wide => global::AddressParsing.AddressPatterns.WordAddressPattern;

        internal static global::System.Text.RegularExpressions.Regex melsecWord => global::AddressParsing.AddressPatterns.WordDeviceAddressPattern;

        internal static global::System.Text.RegularExpressions.Regex melsecBit => global::AddressParsing.AddressPatterns.BitDeviceAddressPattern;

        /// <summary>
        /// Bit width of an IEC unit letter: X 1, B 8, W 16, D 32, L 64. Used both to scale an
        /// offset into bits and as the minimum span length.
        /// </summary>
        internal static global::System.Int64 unitBits(global::System.String code)
        {
            if (global::System.String.Equals(code, "X", global::System.StringComparison.Ordinal))
            { return 1L; }
            else if (global::System.String.Equals(code, "B", global::System.StringComparison.Ordinal))
            {
                return 8L;
            }
            else if (global::System.String.Equals(code, "W", global::System.StringComparison.Ordinal))
            {
                return 16L;
            }
            else if (global::System.String.Equals(code, "D", global::System.StringComparison.Ordinal))
            {
                return 32L;
            }
            else if (global::System.String.Equals(code, "L", global::System.StringComparison.Ordinal))
            {
                return 64L;
            }
            // Any other code, including an empty group, is treated as a single bit.
            return 1L;
        }

        /// <summary>
        /// NumberStyles.None accepts digits only, with no sign and no white space; any other text
        /// throws FormatException, and a value past Int64 throws OverflowException.
        /// </summary>
        internal static global::System.Int64 parseInt64(global::System.String text)
        {
            return global::System.Int64.Parse(text, global::System.Globalization.NumberStyles.None, InvariantCulture);
        }

        /// <summary>
        /// HexNumber accepts hex digits with leading or trailing white space but no 0x prefix;
        /// non-hex text throws.
        /// </summary>
        internal static global::System.Int64 parseHex64(global::System.String text)
        {
            return global::System.Int64.Parse(text, global::System.Globalization.NumberStyles.HexNumber, InvariantCulture);
        }

        /// <summary>
        /// Address text as every check compares it: trimmed and upper-cased; null becomes empty.
        /// </summary>
        public static global::System.String normalizeAddress(global::System.String raw)
        {
            return raw == null ? "" : raw.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// True for an address that names a single bit: an IEC X unit, an S7 byte.bit address or a
        /// MELSEC bit device.
        /// </summary>
        internal static global::System.Boolean isBitAddr(global::System.String addr)
        {
            // All three IEC patterns are matched, but only the first that succeeds, checked
            // three-part, then two-part, then one-part, decides the answer. The unit is compared
            // with an upper-case X by ordinal comparison, so callers pass normalized text.
            var m3 = IecThreePartPattern.Match(addr);
            var m2 = IecTwoPartPattern.Match(addr);
            var m1 = IecOnePartPattern.Match(addr);
            if (m3.Success) { return global::System.String.Equals(m3.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            if (m2.Success) { return global::System.String.Equals(m2.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            if (m1.Success) { return global::System.String.Equals(m1.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            // The S7 and MELSEC bit patterns are consulted only when no IEC form matches, so an
            // IEC match with a non-X unit returns false here even if another pattern would accept
            // it.
            return s7Bit.IsMatch(addr) || s7Tia3PartBit.IsMatch(addr) || melsecBit.IsMatch(addr);
        }

        /// <summary>
        /// True for an address that names a byte or wider register: IEC B/W/D/L units, S7 byte,
        /// word or double-word addresses and MELSEC word devices.
        /// </summary>
        internal static global::System.Boolean isWideAddr(global::System.String addr)
        {
            // Mirrors isBitAddr with the unit test inverted, so an IEC-shaped address is always
            // one or the other; text that matches no pattern at all is neither.
            var m3 = IecThreePartPattern.Match(addr);
            var m2 = IecTwoPartPattern.Match(addr);
            var m1 = IecOnePartPattern.Match(addr);
            if (m3.Success) { return !global::System.String.Equals(m3.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            if (m2.Success) { return !global::System.String.Equals(m2.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            if (m1.Success) { return !global::System.String.Equals(m1.Groups[2].Value, "X", global::System.StringComparison.Ordinal); }
            return s7Wide.IsMatch(addr) || s7Tia3PartDword.IsMatch(addr) || melsecWord.IsMatch(addr);
        }

        /// <summary>
        /// A span for an IEC register of the given unit at the given offset, counted in that unit:
        /// %IW3 starts at bit 48. The span is at least one unit long and covers a wider type. A
        /// 32-bit or wider type on an odd word is flagged, as for MELSEC words.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> bhc(global::System.String symbol, global::System.String address, global::System.Int64 typeBits, global::System.String file, global::System.String unit, global::System.Int64 offset)
        {
            // Example: unit D at offset 3 for an INT gives bits 32, a start of 96 and a length of
            // 32, because the unit is wider than the 16-bit type.
            var bits = unitBits(unit);
            // Only the W unit is checked for odd alignment; a D or L unit on an odd offset
            // produces no note.
            var diag = (global::System.String.Equals(unit, "W", global::System.StringComparison.Ordinal) && typeBits >= 32L && offset % 2L != 0L) ? global::Microsoft.FSharp.Core.FSharpOption<global::System.String>.Some("ODD_WORD_32BIT") : null;
            // The span is given the larger of the unit width and the type width, so a DINT on a W
            // unit covers 32 bits starting at the word's first bit.
            return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(file, symbol, address, offset * bits, (bits >= typeBits) ? bits : typeBits, diag));
        }

        /// <summary>
        /// S7 byte-offset addresses: %I3.5 is bit 29, %MW4 starts at byte 4. Any other form is
        /// read as IEC.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> s7Span(global::System.String symbol, global::System.String address, global::System.Int64 typeBits)
        {
            // The bit form is tried first, and the wide form is used only when it fails; groups
            // are read as area, then byte and bit, or area, unit and byte offset.
            var mb = s7Bit.Match(address);
            var mw = s7Wide.Match(address);
            if (mb.Success)
            {
                return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(mb.Groups[1].Value, symbol, address, parseInt64(mb.Groups[2].Value) * 8L + parseInt64(mb.Groups[3].Value), 1L, null));
            }
            else if (mw.Success)
            {
                var bits = unitBits(mw.Groups[2].Value);
                // Example: MW4 holding a DINT gives unit W (16), a start of 4 * 8 = 32 and a
                // length of max(16, 32) = 32. This path adds no odd-word note.
                return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(mw.Groups[1].Value, symbol, address, parseInt64(mw.Groups[3].Value) * 8L, (bits >= typeBits) ? bits : typeBits, null));
            }
            // Text that fits neither S7 form is parsed as IEC, which may itself yield None.
            return iecSpan(symbol, address, typeBits);
        }

        /// <summary>
        /// Appends a span to a mutable list, storing the target text in the alignment-note slot as
        /// Some, so spans added here always carry a note.
        /// </summary>
        internal static void AddSpan(global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> spans, global::System.String symbol, global::System.String address, global::System.String area, global::System.Int64 startBit, global::System.Int64 lengthBits, global::System.String target)
        {
            spans.Add(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(area, symbol, address, startBit, lengthBits, global::Microsoft.FSharp.Core.FSharpOption<global::System.String>.Some(target)));
        }

        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> iecSpan(global::System.String symbol, global::System.String address, global::System.Int64 typeBits)
        {
            global::System.Text.RegularExpressions.Match m4;
            // All three patterns run up front; the most specific successful match wins, so
            // three-part text is never read as a shorter form.
            m4 = IecThreePartPattern.Match(address);
            global::System.Text.RegularExpressions.Match m5;
            m5 = IecTwoPartPattern.Match(address);
            global::System.Text.RegularExpressions.Match m6;
            m6 = IecOnePartPattern.Match(address);
            if (m4.Success)
            {
                // The area key joins groups 1, 3 and 4 with @ and a dot, so spans whose groups 3
                // or 4 differ land in different keys and are never compared with each other.
                var file = m4.Groups[1].Value + "@" + m4.Groups[3].Value + "." + m4.Groups[4].Value;
                var unit = m4.Groups[2].Value;
                var offset = parseInt64(m4.Groups[5].Value);
                return bhc(symbol, address, typeBits, file, unit, offset);
            }
            else if (m5.Success)
            {
                var unit2 = m5.Groups[2].Value;
                // In the two-part form an X unit means byte.bit, while other units mean a prefix
                // and an offset.
                if (global::System.String.Equals(unit2, "X", global::System.StringComparison.Ordinal))
                {
                    var file2 = m5.Groups[1].Value;
                    var qbyte = parseInt64(m5.Groups[3].Value);
                    var bit = parseInt64(m5.Groups[4].Value);
                    // Example: groups 3 = 2 and 4 = 5 give bit 2 * 8 + 5 = 21, one bit long; the
                    // key is group 1 alone, so these bits share an area with one-part addresses of
                    // the same group 1.
                    return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(file2, symbol, address, qbyte * 8L + bit, 1L, null));
                }
                else
                {
                    // Non-bit two-part addresses key on group 1 @ group 3 and scale group 4 by the
                    // unit through bhc.
                    var file3 = m5.Groups[1].Value + "@" + m5.Groups[3].Value;
                    var offset2 = parseInt64(m5.Groups[4].Value);
                    return bhc(symbol, address, typeBits, file3, unit2, offset2);
                }
            }
            else if (m6.Success)
            {
                var offset3 = parseInt64(m6.Groups[3].Value);
                // The one-part form keys on group 1 alone, for example %IW3 becomes area I, unit
                // W, offset 3.
                return bhc(symbol, address, typeBits, m6.Groups[1].Value, m6.Groups[2].Value, offset3);
            }
            // Returning null here is F# None, which callers treat as an address that could not be
            // parsed.
            return null;
        }
        internal static global::System.Text.RegularExpressions.Regex s7Tia3PartBit => global::AddressParsing.AddressPatterns.IndexedAddressPattern;

        internal static global::System.Text.RegularExpressions.Regex s7Tia3PartDword => global::AddressParsing.AddressPatterns.DoubleWordAddressPattern;

        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> melsecSpan(global::System.String symbol, global::System.String address, global::System.Int64 typeBits)
        {
            global::System.Text.RegularExpressions.Match m3;
            m3 = melsecWord.Match(address);
            global::System.Text.RegularExpressions.Match m4;
            m4 = melsecBit.Match(address);
            if (m3.Success)
            {
                var device = m3.Groups[1].Value;
                // W device numbers are read as hex and all other word devices as decimal: W1A is
                // word 26, D26 is also word 26, but under different area keys.
                var num = global::System.String.Equals(device, "W", global::System.StringComparison.Ordinal) ? parseHex64(m3.Groups[2].Value) : parseInt64(m3.Groups[2].Value);
                // A type of 32 bits or wider starting on an odd word number is flagged, for
                // example a REAL in D7.
                var diag = ((global::Microsoft.FSharp.Core.FSharpOption<global::System.String>)((typeBits >= 32L && num % 2L != 0L) ? global::Microsoft.FSharp.Core.FSharpOption<global::System.String>.Some("ODD_WORD_32BIT") : null));
                // Each word device number covers 16 bits: W1A holding a DINT starts at 26 * 16 =
                // 416 with length 32; a 64-bit type spans four words.
                return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(device, symbol, address, num * 16L, (16L >= typeBits) ? 16L : typeBits, diag));
            }
            else if (m4.Success)
            {
                var device2 = m4.Groups[1].Value;
                // X, Y and B numbers are hex and other bit devices decimal, so X1F is bit 31 and
                // M31 is also bit 31 but under area M.
                var num2 = (global::System.String.Equals(device2, "X", global::System.StringComparison.Ordinal) || global::System.String.Equals(device2, "Y", global::System.StringComparison.Ordinal) || global::System.String.Equals(device2, "B", global::System.StringComparison.Ordinal)) ? parseHex64(m4.Groups[2].Value) : parseInt64(m4.Groups[2].Value);
                // The bit index is used directly as the start, so bit and word spans agree only
                // when they share a device name.
                return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Some(new global::Melronor.Export.Abstractions.VendorAddressValidation.Span(device2, symbol, address, num2, 1L, null));
            }
            return null;
        }
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span> spanOf(global::System.String convention, global::System.String symbol, global::System.String dataType, global::System.String raw)
        {
            // Addresses are normalized before any pattern runs, and the type width is taken here
            // once for whichever parser is picked.
            var addr = ((global::System.String)(normalizeAddress(raw)));
            var typeBits = ((global::System.Int64)(dataTypeBits(dataType)));
            // An empty or null address gives None before the convention is looked at. The
            // convention text is compared ordinally without trimming or case folding, so
            // "s7_byte_offset" falls to the IEC branch.
            if (global::System.String.Equals(addr, "", global::System.StringComparison.Ordinal))
            {
                return null;
            }
            else if (global::System.String.Equals(convention, "S7_BYTE_OFFSET", global::System.StringComparison.Ordinal))
            {
                return s7Span(symbol, addr, typeBits);
            }
            else if (global::System.String.Equals(convention, "MELSEC_DEVICE", global::System.StringComparison.Ordinal))
            {
                var m = ((global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>)(melsecSpan(symbol, addr, typeBits)));
                // A MELSEC_DEVICE address that fits neither device pattern gets a second chance as
                // an IEC address.
                return m is null ? iecSpan(symbol, addr, typeBits) : m;
            }
            else
            {
                // Every other convention string, including null, parses addresses as IEC only.
                return iecSpan(symbol, addr, typeBits);
            }
        }
        internal static global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.String, global::System.String, global::System.Boolean, global::System.String>> explicitBindings(global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            // Keeps only the globals for which ExplicitHardwareProjection returns Some, each as a
            // tuple of two strings, a flag and a string; every check below starts from this list.
            return global::Microsoft.FSharp.Collections.ListModule.Choose(global::Melronor.Export.Abstractions.VendorAddressValidation.ExplicitHardwareProjection.Instance, prog.Globals);
        }

        public static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> duplicateFindings(global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            // Pipeline read inside out: group the bindings by BindingGroupKey, keep the groups
            // DuplicateNameFilter accepts, sort them stably by BindingNameKey, then turn each
            // group into one finding.
            return global::Microsoft.FSharp.Collections.ListModule.Map(global::Melronor.Export.Abstractions.VendorAddressValidation.DuplicateFindingFactory.Instance, global::Microsoft.FSharp.Collections.ListModule.SortBy(global::Melronor.Export.Abstractions.VendorAddressValidation.BindingNameKey.Instance, global::Microsoft.FSharp.Collections.ListModule.Filter(global::Melronor.Export.Abstractions.VendorAddressValidation.DuplicateNameFilter.Instance, global::Microsoft.FSharp.Collections.ListModule.GroupBy(global::Melronor.Export.Abstractions.VendorAddressValidation.BindingGroupKey.Instance, explicitBindings(prog)))));
        }

        public static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> wordBoundaryFindings(global::System.String convention, global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            var bindings = explicitBindings(prog);
            // One fold over the bindings builds both the parsed spans and a list of string triples
            // for entries SpanCollectorFactory could not turn into a span, starting from two empty
            // lists.
            var folded = global::Microsoft.FSharp.Collections.ListModule.Fold(new global::Melronor.Export.Abstractions.VendorAddressValidation.SpanCollectorFactory(convention), new global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.String, global::System.String, global::System.String>>>(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressValidation.Span>.Empty, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::System.String, global::System.String, global::System.String>>.Empty), bindings);
            var unparseable = folded.Item2;
            var spans = folded.Item1;
            // Spans are grouped by SpanTextSelector, the groups are sorted by FirstItemSelector so
            // output order does not depend on binding order, and OverlapFindingBuilder may emit
            // any number of findings per group.
            var groupFindings = global::Microsoft.FSharp.Collections.ListModule.Collect(global::Melronor.Export.Abstractions.VendorAddressValidation.OverlapFindingBuilder.Instance, global::Microsoft.FSharp.Collections.ListModule.SortBy(global::Melronor.Export.Abstractions.VendorAddressValidation.FirstItemSelector.Instance, global::Microsoft.FSharp.Collections.ListModule.GroupBy(global::Melronor.Export.Abstractions.VendorAddressValidation.SpanTextSelector.Instance, spans)));
            // Each span is checked alone against the convention's boundary rules; spans the check
            // returns None for add nothing.
            var typeFindings = global::Microsoft.FSharp.Collections.ListModule.Choose(new global::Melronor.Export.Abstractions.VendorAddressValidation.SpanBoundaryCheck(convention), spans);
            // Unparseable entries that NonEmptyAddressFilter rejects are dropped before a finding
            // is made for each remaining one.
            var unparseableFindings = global::Microsoft.FSharp.Collections.ListModule.Map(new global::Melronor.Export.Abstractions.VendorAddressValidation.BindingTypeMismatchCheck(convention), global::Microsoft.FSharp.Collections.ListModule.Filter(global::Melronor.Export.Abstractions.VendorAddressValidation.NonEmptyAddressFilter.Instance, unparseable));
            // Findings come out as group findings, then per-span findings, then unparseable-entry
            // findings; validateProgram re-sorts them afterwards.
            return global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Export.Abstractions.VendorAddressFinding>(groupFindings, global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Export.Abstractions.VendorAddressFinding>(typeFindings, unparseableFindings));
        }

        /// <summary>
        /// Type-compatibility findings for the program's explicit bindings;
        /// independent of the vendor convention.
        /// </summary>
        public static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> typeCompatibilityFindings(global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            // Bindings for which BitMismatchFinder returns None produce no finding, so a program
            // with no mismatches yields an empty list.
            return global::Microsoft.FSharp.Collections.ListModule.Choose(global::Melronor.Export.Abstractions.VendorAddressValidation.BitMismatchFinder.Instance, explicitBindings(prog));
        }
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressFinding> ZoneOverflowFinding(global::System.Text.RegularExpressions.Regex iecW3, global::System.Text.RegularExpressions.Regex iecW2, global::System.Text.RegularExpressions.Regex iecW1, global::System.Text.RegularExpressions.Regex nativeD, global::System.String name, global::System.Boolean isOutput, global::System.String addr, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            // Each IEC word maps to two consecutive D registers counted from the start of the
            // zone: D1000 for inputs and D1500 for outputs.
            var indexBase = ((global::System.Int32)((isOutput ? 1500 : 1000)));
            var rangeStart = ((global::System.Int32)((isOutput ? 1500 : 1000)));
            var rangeEnd = ((global::System.Int32)((isOutput ? 1999 : 1499)));
            // Zone text only goes into the message; the numeric limits above are what decide an
            // overflow.
            var zone = ((global::System.String)((isOutput ? "D1500..D1999 physical output zone (D2000+ is reserved for HMI)" : "D1000..D1499 physical input zone")));
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32> dword;
            global::System.Text.RegularExpressions.Match mD;
            mD = nativeD.Match(addr);
            global::System.Text.RegularExpressions.Match m3;
            m3 = iecW3.Match(addr);
            global::System.Text.RegularExpressions.Match m2;
            m2 = iecW2.Match(addr);
            global::System.Text.RegularExpressions.Match m1;
            m1 = iecW1.Match(addr);
            // A native D address is tried first and its number is used as is; only then are the
            // IEC forms tried, most specific first.
            if (mD.Success)
            { dword = global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32>.Some(global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(mD.Groups[1].Value)); }
            else if (m3.Success)
            {
                // Example: input %IW1.2.3 gives 1000 + (1 * 64 + 2 * 16 + 3) * 2 = 1198, so
                // D1198..D1199.
                dword = global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32>.Some(indexBase + (global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m3.Groups[1].Value) * 64 + global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m3.Groups[2].Value) * 16 + global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m3.Groups[3].Value)) * 2);
            }
            else if (m2.Success)
            {
                // Example: output %QW2.4 gives 1500 + (2 * 16 + 4) * 2 = 1572.
                dword = global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32>.Some(indexBase + (global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m2.Groups[1].Value) * 16 + global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m2.Groups[2].Value)) * 2);
            }
            else if (m1.Success)
            {
                // Example: input %IW3 gives 1000 + 3 * 2 = 1006, inside the zone; output %QW250
                // gives 2000, past the zone.
                dword = global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32>.Some(indexBase + global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(m1.Groups[1].Value) * 2);
            }
            else
            { dword = null; }
            if (dword is global::Microsoft.FSharp.Core.FSharpOption<global::System.Int32> d)
            {
                // Both registers of the pair must fit: output D1998 passes because D1999 is the
                // last, D1999 fails because D2000 falls outside, and D1400 for an output fails for
                // being below D1500.
                if (d.Value < rangeStart || d.Value + 1 > rangeEnd)
                {
                    var format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Int32, global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::System.String>>>>, global::Microsoft.FSharp.Core.Unit, global::System.String, global::System.String, global::System.Tuple<global::System.String, global::System.Int32, global::System.Int32, global::System.String>>("%s resolves to D%d..D%d, exceeding %s."));
                    // The finding is an ERROR with code MELSEC_ZONE_OVERFLOW, carrying the binding
                    // name, the address as given and a message naming both registers and the zone.
                    return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.VendorAddressFinding>.Some(new global::Melronor.Export.Abstractions.VendorAddressFinding("MELSEC_ZONE_OVERFLOW", "ERROR", name, addr, global::Microsoft.FSharp.Core.FSharpFunc<global::System.String, global::System.Int32>.InvokeFast<global::System.Int32, global::System.String, global::System.String>(new global::Melronor.Export.Abstractions.VendorAddressValidation.StringIntPairPartialApplier(format), name, d.Value, d.Value + 1, zone)));
                }
            }
            return null;
        }
        public static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> melsecZoneFindings(global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            var iecW3 = new global::System.Text.RegularExpressions.Regex(@"^%[IQ][WD](\d+)\.(\d+)\.(\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            var iecW2 = new global::System.Text.RegularExpressions.Regex(@"^%[IQ][WD](\d+)\.(\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            var iecW1 = new global::System.Text.RegularExpressions.Regex(@"^%[IQ][WD](\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            var nativeD = new global::System.Text.RegularExpressions.Regex(@"^D(\d+)$", global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            // Built fresh on each call and handed to MelsecZoneChecker, which returns a finding
            // only for bindings it rejects.
            return global::Microsoft.FSharp.Collections.ListModule.Choose(new global::Melronor.Export.Abstractions.VendorAddressValidation.MelsecZoneChecker(iecW3, iecW2, iecW1, nativeD), explicitBindings(prog));
        }

        /// <summary>
        /// Maps severity to a sort rank: ERROR 0, WARNING 1, and any other text, null included, 2,
        /// so the most severe ranks lowest.
        /// </summary>
        internal static global::System.Int32 severityRank(global::System.String severity)
        {
            if (global::System.String.Equals(severity, "ERROR", global::System.StringComparison.Ordinal))
            { return 0; }
            else if (global::System.String.Equals(severity, "WARNING", global::System.StringComparison.Ordinal))
            {
                return 1;
            }
            return 2;
        }

        internal static global::System.String statusOf(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.VendorAddressFinding> findings)
        {
            // An error anywhere rejects the program even if warnings exist; an empty list is
            // ACCEPTED.
            if (global::Microsoft.FSharp.Collections.ListModule.Exists(global::Melronor.Export.Abstractions.VendorAddressValidation.ErrorSeverityPredicate.Instance, findings))
            { return "REJECTED"; }
            else if (global::Microsoft.FSharp.Collections.ListModule.Exists(global::Melronor.Export.Abstractions.VendorAddressValidation.IsWarningFinding.Instance, findings))
            {
                return "ACCEPTED_WITH_WARNINGS";
            }
            return "ACCEPTED";
        }

        /// <summary>
        /// Runs the duplicate, word-boundary and type-compatibility checks and
        /// reports the sorted findings with an overall status.
        /// </summary>
        public static global::Melronor.Export.Abstractions.VendorAddressValidationReport validateProgram(global::System.String convention, global::Melronor.Codegen.VendorUserFbProgram prog)
        {
            // The bindings are only needed here for the counts, while each check builds its own
            // list from the program.
            var bindings = explicitBindings(prog);
            // The three lists are joined and sorted stably by FindingRankTupleMapper, so findings
            // with equal keys keep their duplicate, word-boundary, type order.
            var allFindings = global::Microsoft.FSharp.Collections.ListModule.SortBy(global::Melronor.Export.Abstractions.VendorAddressValidation.FindingRankTupleMapper.Instance, global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Export.Abstractions.VendorAddressFinding>(duplicateFindings(prog), global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Export.Abstractions.VendorAddressFinding>(wordBoundaryFindings(convention, prog), typeCompatibilityFindings(prog))));
            // The two binding counts filter the explicit bindings, but the third count filters all
            // of prog.Globals, so it can include globals that have no explicit binding.
            return new global::Melronor.Export.Abstractions.VendorAddressValidationReport(statusOf(allFindings), convention, global::Microsoft.FSharp.Collections.ListModule.Filter(global::Melronor.Export.Abstractions.VendorAddressValidation.IsInputBinding.Instance, bindings).Length, global::Microsoft.FSharp.Collections.ListModule.Filter(global::Melronor.Export.Abstractions.VendorAddressValidation.FlagSelector.Instance, bindings).Length, global::Microsoft.FSharp.Collections.ListModule.Filter(global::Melronor.Export.Abstractions.VendorAddressValidation.BindingTagPredicate.Instance, prog.Globals).Length, allFindings);
        }
    }
}
