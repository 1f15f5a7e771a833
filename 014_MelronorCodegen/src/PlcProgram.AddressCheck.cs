using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AddressUse = System.Tuple<string, string, bool, string>;
using Diagnostic = System.Tuple<string, string, string, string>;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Address text as the collision checks compare it: trimmed and upper-cased; null becomes empty.
    /// </summary>
    internal static string NormalizeAddress(string raw)
    {
        return raw == null ? "" : raw.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// A PLC data type name trimmed and upper-cased; a STRING with a declared length is STRING.
    /// </summary>
    internal static string normaliseDataType(string dt)
    {
        string d = dt == null ? "" : dt.Trim().ToUpperInvariant();
        return d.StartsWith("STRING", StringComparison.Ordinal) ? "STRING" : d;
    }

    /// <summary>
    /// The span of a sized address: offset counts units of the size letter, and the span is at
    /// least as wide as the declared type. For example, %MW3 as a DINT covers bits 48..79.
    /// </summary>
    internal static FSharpOption<AddrSpan> BuildAddrSpan(string owner, string address, long typeBits, string area, string sizeCode, long offset)
    {
        long unitBits = GetSizeCodeBitWidth(sizeCode);
        return FSharpOption<AddrSpan>.Some(new AddrSpan(area, owner, address, offset * unitBits, unitBits >= typeBits ? unitBits : typeBits));
    }

    internal sealed partial class CollisionMessageBuilder
    {
        /// <summary>
        /// Within one area, spans ordered by start bit are compared pairwise; a later span that
        /// starts before an earlier one ends overlaps it. Equal addresses are left to the duplicate
        /// check.
        /// </summary>
        public override FSharpList<Diagnostic> Invoke(Tuple<string, FSharpList<AddrSpan>> group)
        {
            string area = group.Item1;
            AddrSpan[] sorted = ListModule.ToArray(ListModule.SortBy(SpanOffsetProjector.Instance, group.Item2));
            var found = new System.Collections.Generic.List<Diagnostic>();
            for (int i = 0; i < sorted.Length - 1; i++)
            {
                AddrSpan left = sorted[i];
                for (int j = i + 1; j < sorted.Length; j++)
                {
                    AddrSpan right = sorted[j];
                    if (right.startBit < left.startBit + left.lengthBits && !string.Equals(left.address2, right.address2))
                    {
                        var format = PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>>>>>, Unit, string, string, Tuple<string, string, long, string, string, long, string>>(
                                "%s at %s (%d bits) overlaps %s at %s (%d bits) in area %s."));
                        string message = new StringStringLongStringStringLongWrapper(format).Invoke(left.symbol2).Invoke(left.address2).Invoke(left.lengthBits).Invoke(right.symbol2).Invoke(right.address2).Invoke(right.lengthBits).Invoke(area);
                        found.Add(new Diagnostic("WORD_BOUNDARY_OVERLAP", left.symbol2 + ", " + right.symbol2, left.address2 + " / " + right.address2, message));
                    }
                }
            }
            return SeqModule.ToList(found);
        }
    }

    /// <summary>
    /// Checks the declared type against the address width: BOOL needs a bit address, every other
    /// type (STRING aside) a byte or wider one.
    /// </summary>
    internal sealed class AddressTypeValidator : FSharpFunc<AddressUse, FSharpOption<Diagnostic>>
    {
        public Regex SizelessBitRegex;

        internal AddressTypeValidator(Regex sizelessBitRegex)
        {
            SizelessBitRegex = sizelessBitRegex;
        }

        public override FSharpOption<Diagnostic> Invoke(AddressUse use)
        {
            string name = use.Item1;
            string address = NormalizeAddress(use.Item2);
            string dataType = normaliseDataType(use.Item4);
            if (string.Equals(address, "") || string.Equals(dataType, "") || string.Equals(dataType, "STRING"))
            {
                return null;
            }
            bool sized = address.Length > 2 && address[0] == '%' && "IQM".IndexOf(address[1]) >= 0 && "XBWDL".IndexOf(address[2]) >= 0;
            bool isBit = (sized && address[2] == 'X') || SizelessBitRegex.IsMatch(address);
            bool isWide = sized && address[2] != 'X';
            if (string.Equals(dataType, "BOOL") && isWide)
            {
                var format = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s is BOOL but declares wide address %s; BOOL channels require bit addresses."));
                string message = FSharpFunc<string, string>.InvokeFast(new PartialStringApplication(format), name, address);
                return FSharpOption<Diagnostic>.Some(new Diagnostic("ADDRESS_TYPE_MISMATCH", name, address, message));
            }
            if (!string.Equals(dataType, "BOOL") && isBit)
            {
                var format = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<long, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, long, string>>("%s is %d bits wide but declares 1-bit address %s; word/dword address required."));
                string message = FSharpFunc<string, long>.InvokeFast(new StringLongClosure(format), name, GetTypeBitWidth(dataType), address);
                return FSharpOption<Diagnostic>.Some(new Diagnostic("ADDRESS_TYPE_MISMATCH", name, address, message));
            }
            return null;
        }
    }

    internal sealed class GlobalSymbolName : FSharpFunc<VendorGlobalSym, string>
    {
        public override string Invoke(VendorGlobalSym g) => g.tagName;

        internal static readonly GlobalSymbolName Instance = new GlobalSymbolName();
    }

    /// <summary>
    /// Vendor tools address variables by case-insensitive name, so names are grouped by their
    /// upper-case form.
    /// </summary>
    internal sealed class NameKeySelector : FSharpFunc<string, string>
    {
        public override string Invoke(string name) => name.ToUpperInvariant();

        internal static readonly NameKeySelector Instance = new NameKeySelector();
    }

    /// <summary>A group collides when it holds more than one distinct spelling.</summary>
    internal sealed class CaseCollisionCheck : FSharpFunc<Tuple<string, FSharpList<string>>, bool>
    {
        public override bool Invoke(Tuple<string, FSharpList<string>> group) => ListModule.Distinct(group.Item2).Length > 1;

        internal static readonly CaseCollisionCheck Instance = new CaseCollisionCheck();
    }

    internal sealed class CaseCollisionMessage : FSharpFunc<Tuple<string, FSharpList<string>>, Diagnostic>
    {
        public override Diagnostic Invoke(Tuple<string, FSharpList<string>> group)
        {
            string names = StringModule.Concat(", ", ListModule.Distinct(group.Item2));
            var format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Symbols %s differ only by letter case (%s); vendor tools treat them as one symbol."));
            string message = FSharpFunc<string, string>.InvokeFast(new CurriedStringClosure(format), names, group.Item1);
            return new Diagnostic("CASE_INSENSITIVE_SYMBOL_COLLISION", names, "", message);
        }

        internal static readonly CaseCollisionMessage Instance = new CaseCollisionMessage();
    }

    internal sealed class JsonItemConverter<a> : FSharpFunc<a, JsonNode> where a : JsonNode
    {
        public override JsonNode Invoke(a item) => item;

        internal static readonly JsonItemConverter<a> Instance = new JsonItemConverter<a>();
    }

    internal sealed class JsonNodeConverter<a> : FSharpFunc<a, JsonNode>
    {
        public override JsonNode Invoke(a item) => ToJsonNode(item);

        internal static readonly JsonNodeConverter<a> Instance = new JsonNodeConverter<a>();
    }
}
