#nullable disable

using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier
{
    /// <summary>
    /// Vendor-neutral decomposition of raw PLC bit names into a clean bit
    /// name, an optional station identifier and an optional API-kind label.
    /// Unmatched input is returned unchanged with no station / API kind.
    /// </summary>
    public static class SymbolNormalizer
    {
        /// <summary>Leading vendor station prefix.</summary>
        internal static Regex stationRx => DevicePatterns.StationPattern;

        /// <summary>Korean plant variant: <c>#digits</c> glued to a Hangul character.</summary>
        internal static Regex stationHashKoreanRx => DevicePatterns.StationHashKoreanPattern;

        /// <summary>CTR_RACK module baseline form.</summary>
        internal static Regex ctrRackRx => DevicePatterns.CtrRackPattern;

        /// <summary>Trailing memory-mapping annotation (with its leading underscore).</summary>
        internal static Regex rxMelsecAddrSuffix => DevicePatterns.MelsecAddrSuffixPattern;

        /// <summary>
        /// Removes the trailing memory-mapping annotation (including its leading
        /// underscore) when the bit name matches <see cref="rxMelsecAddrSuffix"/>.
        /// Returns the input unchanged when the marker is absent.
        /// </summary>
        public static string stripMelsecVirtualSuffix(string sym)
        {
            Match m = rxMelsecAddrSuffix.Match(sym);
            if (!m.Success) return sym;

            // The match is anchored at the end, so the annotation is exactly the last m.Length
            // characters; a name that is nothing but the annotation collapses to an empty string.
            int start = sym.Length - m.Length;
            return start <= 0 ? string.Empty : sym.Substring(0, start);
        }

        /// <summary>Runs of underscores.</summary>
        internal static Regex rxLsMultiUs => DevicePatterns.LsMultiUnderscorePattern;

        /// <summary>
        /// A symbol made from an LS comment: characters other than letters (Hangul included),
        /// digits and '_' become '_', runs of '_' collapse, edge '_' go, and "_" + address is
        /// appended so two equal comments stay apart. A comment with nothing usable gives the
        /// address.
        /// </summary>
        internal static string lsCommentToSymbol(string comment, string addr)
        {
            char[] chars = (comment ?? "").Trim().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '_')
                    chars[i] = '_';
            }
            string body = rxLsMultiUs.Replace(new string(chars), "_").Trim('_');
            string a = (addr ?? "").Trim();
            if (body.Length == 0)
                return a;
            return a.Length == 0 ? body : body + "_" + a;
        }

        /// <summary>
        /// Extracts the station identifier from a bit name. Three patterns are
        /// tried in order: the vendor station prefix, the CTR_RACK form, then
        /// the Korean <c>#digits</c> form. A leading lower-case letter is
        /// normalised to upper case.
        /// </summary>
        internal static FSharpOption<string> TryExtractStation(string bit, Unit unitVar)
        {
            Match m = stationRx.Match(bit);
            if (m.Success)
            {
                string s = m.Groups[1].Value;
                // R<num> directly followed by `.` is a nested bit location, not a station.
                if (s.Length > 0 && char.ToUpper(s[0]) == 'R'
                    && s.Length < bit.Length && bit[s.Length] == '.')
                {
                    return FSharpOption<string>.None;
                }
                // 소문자 LS 노드명(p5101 등)도 표준 대문자(P5101)로 정규화.
                return FSharpOption<string>.Some((s.Length > 0 && char.IsLower(s[0])) ? s.ToUpperInvariant() : s);
            }

            // CTR_RACK_<module>_<n> form — the whole captured token is the station.
            Match ctr = ctrRackRx.Match(bit);
            if (ctr.Success)
            {
                string s = ctr.Groups[1].Value;
                return FSharpOption<string>.Some((s.Length > 0 && char.IsLower(s[0])) ? s.ToUpperInvariant() : s);
            }

            // Korean plant `#<digits><한글>` variant (e.g. `#04자동라인`)
            // fallback when both stationRx and ctrRackRx reject.
            Match kr = stationHashKoreanRx.Match(bit);
            // The Korean variant is returned as matched, with no case normalisation, since its
            // token is '#' plus digits.
            return kr.Success ? FSharpOption<string>.Some(kr.Groups[1].Value) : FSharpOption<string>.None;
        }

        /// <summary>
        /// Station identifier of a bit name, or None for null / empty input
        /// or when no station pattern matches.
        /// </summary>
        public static FSharpOption<string> stationOf(string bit)
        {
            if (string.IsNullOrEmpty(bit)) return FSharpOption<string>.None;

            // Callers outside this class reach TryExtractStation only through this guard, so the
            // regexes never see null.
            return TryExtractStation(bit, null);
        }

        /// <summary>Siemens DB address: namespace, direction, rest.</summary>
        internal static Regex siemensDbRx => DevicePatterns.SiemensDbPattern;

        /// <summary>
        /// Splits a Siemens DB match into <c>(tableName, bitOnly)</c>. The rest
        /// after the direction is split at its last <c>.</c> (or, failing that,
        /// at its last <c>_</c> past the first character) into instance and
        /// bit; the table name is the DB number, followed by <c>.instance</c>
        /// when an instance is present. The bit part is upper-cased.
        /// </summary>
        internal static FSharpOption<Tuple<string, string>> ExtractSiemensParts(Match m, Unit unitVar)
        {
            // Group 1 captures everything between "DB" and the first dot, including any spaces, so
            // trimming gives the bare number: "DB 12.DQ.Motor.Run" yields ns "12".
            string ns = m.Groups[1].ValueSpan.Trim().ToString();
            string rest = m.Groups[3].ValueSpan.Trim().ToString();
            int lastDot = rest.LastIndexOf('.');
            int lastUs = rest.LastIndexOf('_');
            string inst;
            string bitOnly;
            // A dot takes precedence over an underscore: "Motor_A.run" gives instance "Motor_A"
            // and bit "RUN", not a split at the underscore.
            if (lastDot >= 0)
            {
                inst = rest.Substring(0, lastDot);
                bitOnly = rest.Substring(lastDot + 1);
            }
            else if (lastUs > 0)
            {
                inst = rest.Substring(0, lastUs);
                bitOnly = rest.Substring(lastUs + 1);
            }
            else
            {
                inst = "";
                bitOnly = rest;
            }
            // With no instance the table name is just the DB number, so "DB 5.DI.START" gives
            // ("5", "START").
            string tableName = string.IsNullOrEmpty(inst) ? ns : ns + "." + inst;
            return FSharpOption<Tuple<string, string>>.Some(Tuple.Create(tableName, bitOnly.ToUpperInvariant()));
        }

        /// <summary>
        /// Siemens DB address decomposition. Returns None for null / empty
        /// input or when the address does not match <see cref="siemensDbRx"/>.
        /// </summary>
        public static FSharpOption<Tuple<string, string>> unwrapSiemensDb(string bit)
        {
            if (string.IsNullOrEmpty(bit)) return FSharpOption<Tuple<string, string>>.None;

            Match m = siemensDbRx.Match(bit);
            if (!m.Success) return FSharpOption<Tuple<string, string>>.None;

            return ExtractSiemensParts(m, null);
        }

        /// <summary>
        /// Direction token (<c>DQ</c>, <c>DI</c>, <c>AQ</c>, <c>AI</c>) of a Siemens
        /// DB address. Returns None when the address does not match.
        /// </summary>
        public static FSharpOption<string> directionOf(string bit)
        {
            if (string.IsNullOrEmpty(bit)) return FSharpOption<string>.None;

            Match m = siemensDbRx.Match(bit);
            return m.Success ? FSharpOption<string>.Some(m.Groups[2].Value) : FSharpOption<string>.None;
        }

        /// <summary>
        /// Splits the SuffixDictionary token from the end of the bit name.
        /// Data-bit suffixes are reported as NoApi by the dictionary and are
        /// kept on the name.
        /// </summary>
        internal static Tuple<string, FSharpOption<string>> SplitApiSuffix(string cleanBit, Unit unitVar)
        {
            FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> mr = SuffixDictionary.tryMatch(cleanBit);
            // A NoApi result means the dictionary recognised a data-bit suffix, which stays on the
            // name, so it is treated like no match.
            if (mr != null && !mr.Value.Item1.Equals(SuffixDictionary.ApiKind.NoApi))
            {
                // Item3 is taken to be the matched suffix text, so the name is everything before
                // it; a suffix as long as the whole input leaves nothing.
                int nameLength = cleanBit.Length - mr.Value.Item3.Length;
                string nameOnly = nameLength <= 0 ? string.Empty : cleanBit.Substring(0, nameLength);
                // If removing the suffix would leave an empty or blank name, the original text is
                // kept with no API kind rather than producing an unnamed bit.
                if (string.IsNullOrWhiteSpace(nameOnly))
                {
                    return Tuple.Create(cleanBit, FSharpOption<string>.None);
                }
                return Tuple.Create(nameOnly, FSharpOption<string>.Some(SuffixDictionary.apiToString(mr.Value.Item1)));
            }
            return Tuple.Create(cleanBit, FSharpOption<string>.None);
        }

        /// <summary>
        /// SuffixDictionary first, so longer abbreviations are not swallowed by
        /// the address-annotation fallback; otherwise strips the trailing
        /// memory-mapping annotation and tries the dictionary once more on the
        /// remainder.
        /// </summary>
        internal static Tuple<string, FSharpOption<string>> SplitBitApi(string bit, Unit unitVar)
        {
            // The dictionary runs before the annotation strip so that a recognised suffix whose
            // text also fits the address pattern is not cut off as an address.
            FSharpOption<Tuple<SuffixDictionary.ApiKind, BitKind, string>> matched = SuffixDictionary.tryMatch(bit);
            if (matched != null && !matched.Value.Item1.Equals(SuffixDictionary.ApiKind.NoApi))
            {
                int nameLength = bit.Length - matched.Value.Item3.Length;
                string nameOnly = nameLength <= 0 ? string.Empty : bit.Substring(0, nameLength);
                if (string.IsNullOrWhiteSpace(nameOnly))
                {
                    return Tuple.Create(bit, FSharpOption<string>.None);
                }
                return Tuple.Create(nameOnly, FSharpOption<string>.Some(SuffixDictionary.apiToString(matched.Value.Item1)));
            }
            // A NoApi match is final: the name is returned unchanged and the annotation fallback
            // is skipped.
            if (matched != null)
            {
                return Tuple.Create(bit, FSharpOption<string>.None);
            }

            string cleaned = stripMelsecVirtualSuffix(bit);
            // Nothing was stripped, so a second dictionary pass would only repeat the first one
            // and its answer is already known.
            if (string.Equals(cleaned, bit))
            {
                return Tuple.Create(bit, FSharpOption<string>.None);
            }

            // The second pass runs only on the stripped remainder, for example a name ending in a
            // function suffix followed by "_%MX12.A".
            return SplitApiSuffix(cleaned, null);
        }

        /// <summary>
        /// Cleaned bit name and optional API-kind label. Siemens DB addresses
        /// are decomposed first (table name, bit part); other names go through
        /// the suffix split.
        /// </summary>
        public static Tuple<string, FSharpOption<string>> splitDeviceApi(string bit)
        {
            if (string.IsNullOrEmpty(bit))
            {
                return Tuple.Create("", FSharpOption<string>.None);
            }

            // Siemens DB addresses are decomposed first; when one matches, the API slot carries
            // the upper-cased bit part instead of an API-kind label.
            FSharpOption<Tuple<string, string>> arm = unwrapSiemensDb(bit);
            if (arm != null)
            {
                return Tuple.Create(arm.Value.Item1, FSharpOption<string>.Some(arm.Value.Item2));
            }

            return SplitBitApi(bit, null);
        }

        /// <summary>
        /// Normalised call-graph label: the cleaned bit name, a dot, and the
        /// API-kind label, defaulting to <c>DO</c> when none is found.
        /// </summary>
        public static string toCallLabel(string bit)
        {
            Tuple<string, FSharpOption<string>> split = splitDeviceApi(bit);
            string target = split.Item1;
            FSharpOption<string> apiOpt = split.Item2;
            // With no API kind found the label defaults to DO, so "Conveyor" becomes
            // "Conveyor.DO"; for a DB address it becomes "12.Motor.RUN".
            string summary = apiOpt != null ? apiOpt.Value : "DO";
            return target + "." + summary;
        }

        /// <summary>
        /// A short identifier for the parts taken together: "c_" and the first four bytes of the
        /// SHA-256 of the parts joined by '|' (UTF-8), as lower-case hex. The same parts always
        /// give the same id; it holds only letters, digits and '_'.
        /// </summary>
        public static string toSafeId(string[] parts)
        {
            byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join("|", parts)));
            return string.Create(10, hash, (span, b) =>
            {
                span[0] = 'c';
                span[1] = '_';
                HexEncoder.Invoke(span.Slice(2), b);
            });
        }

        /// <summary>
        /// Writes the first four bytes as eight lower-case hex characters.
        /// </summary>
        internal static class HexEncoder
        {
            /// <summary>
            /// The span must hold at least eight characters and b at least four bytes; each byte
            /// writes two characters, high nibble first, so 0xA5 becomes "a5".
            /// </summary>
            internal static void Invoke(Span<char> span, byte[] b)
            {
                for (int i = 0; i < 4; i++)
                {
                    int value = b[i];
                    span[i * 2] = "0123456789abcdef"[value >> 4];
                    span[i * 2 + 1] = "0123456789abcdef"[value & 15];
                }
            }
        }
    }
}
