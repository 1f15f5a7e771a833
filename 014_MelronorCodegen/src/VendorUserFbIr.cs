/*
 * Helpers for generating vendor PLC code from the IR. They escape text for XML and CSV, derive
 * short SHA-256 digests and repeatable GUIDs, and recognise Structured Text literals and binary
 * operators. They also turn free-form names into identifier slugs, shorten them, and claim unique
 * symbols against a HashSet the caller owns. That set is mutated on every successful claim, so
 * uniqueness holds only while one set is reused for every name in the same namespace. The rest
 * builds and simplifies VendorBoolTree conditions, renaming atoms by scan order so works scanned
 * before the current one read their pre-scan copies.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// int.MaxValue and int.MinValue written out as decimal text, kept as constant strings
        /// rather than formatted at run time.
        /// </summary>
        public const string DintMaxLiteral = "2147483647";
        public const string DintMinLiteral = "-2147483648";

        public static string xmlEscape(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // '&' must be replaced first, otherwise the '&' of each entity added by the later
            // replacements would be escaped again; "a<b & 'c'" becomes "a&lt;b &amp;
            // &apos;c&apos;". Null and empty both give "".
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        public static string csvEscape(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Only a value holding a comma, a double quote, CR or LF is quoted, and any inner
            // quotes are doubled: say "hi", ok becomes "say ""hi"", ok" with the outer quotes
            // added. Anything else is returned as is.
            if (s.Contains(',') || s.Contains('"') || s.Contains('\n') || s.Contains('\r'))
            {
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            }
            return s;
        }

        /// <summary>
        /// First six hex digits (lower case) of the SHA-256 of the UTF-8 text; a short stable digest
        /// for generated identifiers.
        /// </summary>
        internal static string sha6(string s)
        {
            // Six hex digits keep 24 bits of the hash, so the same text always gives the same
            // digest. ToHexString yields upper case, hence the ToLowerInvariant.
            return System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(s))).Substring(0, 6).ToLowerInvariant();
        }

        /// <summary>
        /// Same prefix and seed always give the same GUID string, in upper-case "D" form
        /// (8-4-4-4-12 hex digits with hyphens). The two inputs are joined with no separator, so
        /// only their concatenation matters: ("ab","c") and ("a","bc") hash alike.
        /// </summary>
        public static string deterministicGuid(string nsPrefix, string seed)
        {
            var hashFull = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(nsPrefix + seed));
            // Copies the first 16 of the 32 hash bytes, the size the Guid constructor needs.
            var bytes = Microsoft.FSharp.Collections.ArrayModule.GetSubArray(hashFull, 0, 16);
            // Byte 6 keeps its low nibble and gets 4 in its high nibble (0xFF becomes 0x4F). Byte
            // 8 keeps its low six bits and gets binary 10 in the top two (0xFF becomes 0xBF).
            bytes[6] = (byte)(bytes[6] & 15 | 64);
            bytes[8] = (byte)(bytes[8] & 63 | 128);
            var guid = new System.Guid(bytes);
            return guid.ToString("D").ToUpperInvariant();
        }

        /// <summary>
        /// idx is the position of the first '#' in s, so the prefix is everything before it,
        /// compared case-insensitively via ToUpperInvariant. The Unit argument carries no data;
        /// callers pass null.
        /// </summary>
        internal static bool IsElementaryTypePrefix(string s, int idx, Unit unitVar)
        {
            string ty = s.Substring(0, idx).ToUpperInvariant();
            // Accepts typed-literal prefixes such as DINT#5 or T#5s, and the radix prefixes 16, 2
            // and 8 of based literals such as 16#FF. For "16#FF" idx is 2, the prefix is "16", and
            // the result is true.
            if (string.Equals(ty, "REAL") || string.Equals(ty, "LREAL") || string.Equals(ty, "DINT") || string.Equals(ty, "INT") || string.Equals(ty, "UDINT") || string.Equals(ty, "UINT") || string.Equals(ty, "SINT") || string.Equals(ty, "USINT") || string.Equals(ty, "LINT") || string.Equals(ty, "ULINT") || string.Equals(ty, "WORD") || string.Equals(ty, "DWORD") || string.Equals(ty, "LWORD") || string.Equals(ty, "BYTE") || string.Equals(ty, "BOOL") || string.Equals(ty, "TIME") || string.Equals(ty, "T") || string.Equals(ty, "16") || string.Equals(ty, "2") || string.Equals(ty, "8"))
            {
                return true;
            }
            // Radix 10, as in 10#99, is the one remaining accepted prefix.
            return string.Equals(ty, "10");
        }

        /// <summary>
        /// Decides whether a token is written as a literal rather than a symbol name. Each test
        /// below returns true on its own. The checks are order-independent, but the '#' test runs
        /// only when the others fail.
        /// </summary>
        public static bool isLiteralToken(string s)
        {
            // Case-sensitive: "true" or "False" fall through to the later tests and end up false.
            if (string.Equals(s, "TRUE") || string.Equals(s, "FALSE"))
            {
                return true;
            }
            // Any token at least two long that starts and ends with a single quote counts as a
            // string literal, whatever is between.
            if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
            {
                return true;
            }
            bool num;
            // Numeric means the first char is a digit, or a sign followed by a digit: "42", "-5"
            // and "+0.5" pass, while "-" and "-x" do not. Only the first one or two chars are
            // looked at, so "1abc" also passes.
            if (s.Length > 0 && char.IsDigit(s[0]))
            {
                num = true;
            }
            else if (s.Length > 1 && (s[0] == '-' || s[0] == '+'))
            {
                num = char.IsDigit(s[1]);
            }
            else
            {
                num = false;
            }
            if (num)
            {
                return true;
            }
            int idx = s.IndexOf('#');
            // idx > 0 requires a non-empty prefix, so "#5" and tokens without '#' are not
            // literals.
            if (idx > 0)
            {
                return IsElementaryTypePrefix(s, idx, null);
            }
            return false;
        }

        /// <summary>
        /// Tag 0 and any tag outside 1–10 map to "EQ". Tags 1–5 are comparisons and 6–10
        /// arithmetic, matching isCompareOp2 and stOp2Token case for case.
        /// </summary>
        public static string sysOp2Name(VendorSysOp2 op)
        {
            switch (op.Tag)
            {
                case 1: return "NE";
                case 2: return "LT";
                case 3: return "LE";
                case 4: return "GT";
                case 5: return "GE";
                case 6: return "ADD";
                case 7: return "SUB";
                case 8: return "MUL";
                case 9: return "DIV";
                case 10: return "MOD";
                default: return "EQ";
            }
        }

        /// <summary>
        /// True for every tag except 6–10, so tag 0 (EQ) and 1–5 are comparisons. An unknown tag
        /// also counts as a comparison.
        /// </summary>
        public static bool isCompareOp2(VendorSysOp2 op)
        {
            switch (op.Tag)
            {
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The Structured Text spelling of the same operator sysOp2Name names. MOD stays a keyword,
        /// and tag 0 or any other tag falls to "=".
        /// </summary>
        public static string stOp2Token(VendorSysOp2 op)
        {
            switch (op.Tag)
            {
                case 1: return "<>";
                case 2: return "<";
                case 3: return "<=";
                case 4: return ">";
                case 5: return ">=";
                case 6: return "+";
                case 7: return "-";
                case 8: return "*";
                case 9: return "/";
                case 10: return "MOD";
                default: return "=";
            }
        }

        /// <summary>
        /// Every call forwards to the shared set in PlcExportCache.VendorComparers. Matching
        /// against it follows that set's own comparer.
        /// </summary>
        public static HashSet<string> reservedVendorWords
        {
            get
            {
                return global::PlcExportCache.VendorComparers.ReservedWords;
            }
        }

        /// <summary>
        /// ASCII letters start an identifier under every policy. Digits and '_' never do. A
        /// precomposed Hangul syllable is accepted only under LsXgiHumanReadable.
        /// </summary>
        public static bool isIdentStartCharForPolicy(VendorSymbolPolicy policy, char ch)
        {
            bool b;
            if (ch >= 'A' && ch <= 'Z')
            {
                b = true;
            }
            else
            {
                if (ch >= 'a')
                {
                    b = ch <= 'z';
                }
                else
                {
                    b = false;
                }
            }
            if (b)
            {
                return true;
            }
            VendorSymbolPolicy vendorSymbolPolicy_LsXgiHumanReadable = VendorSymbolPolicy.LsXgiHumanReadable;
            if (policy.Equals(vendorSymbolPolicy_LsXgiHumanReadable, LanguagePrimitives.GenericEqualityComparer))
            {
                return isHangulSyllable(ch);
            }
            return false;
        }

        /// <summary>
        /// Builds an ASCII-only slug. The two dotted markers collapse to '_', letters and digits
        /// stay, listed punctuation becomes '_', and any other char, Hangul included, becomes
        /// _UXXXX_ with its UTF-16 code in upper-case hex. Runs of '_' then shrink to one and are
        /// trimmed from both ends. "Tank.Level (m)" gives "Tank_Level_m", and "Motor é" gives
        /// "Motor_U00E9". The Unit argument is ignored.
        /// </summary>
        internal static string ToIdentifierSlug(string raw, Unit unitVar)
        {
            string str = raw.Replace(".variable.", "_").Replace(".observe.", "_");
            System.Text.StringBuilder sb = new System.Text.StringBuilder(str.Length + 8);
            // length is the last index. For an empty string it is -1, the guard fails and the
            // do-while loop never runs.
            int length = str.Length - 1;
            int index = 0;
            if (length >= index)
            {
                int num = index;
                do
                {
                    char ch = str[num];
                    bool b;
                    if ((ch >= 'A' && ch <= 'Z' ? true : ch >= 'a' && ch <= 'z'))
                    {
                        b = true;
                    }
                    else
                    {
                        if (ch >= '0')
                        {
                            b = ch <= '9';
                        }
                        else
                        {
                            b = false;
                        }
                    }
                    if (!b)
                    {
                        switch (ch)
                        {
                            case '_':
                            case '.':
                            case '-':
                            case ' ':
                            case '/':
                            case '[':
                            case ']':
                            case ':':
                            case '%':
                            case ',':
                            case '(':
                            case ')':
                                {
                                    sb.Append('_');
                                    break;
                                }
                            default:
                                {
                                    // A char outside the BMP is two UTF-16 units, so it yields two
                                    // _UXXXX_ groups.
                                    sb.Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("_U%04X_")).Invoke((int)ch));
                                    break;
                                }
                        }
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                    num++;
                }
                while (num != length + 1);
            }
            // A name made only of separators, such as "--", ends as "".
            return System.Text.RegularExpressions.Regex.Replace(sb.ToString(), "_+", "_").Trim('_');
        }

        public static string cleanVendorSlug(string raw)
        {
            // Null, empty or whitespace-only input gives "" without cleaning. A non-blank name can
            // still clean to "", for example "__".
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "";
            }
            return ToIdentifierSlug(raw, null);
        }

        /// <summary>
        /// Same pipeline as ToIdentifierSlug, with three differences. Hangul syllables are kept as
        /// they are. '_' is passed through by the first test instead of the switch. '&gt;', '&lt;'
        /// and '=' are also turned into '_'. "압력&gt;=10" gives "압력_10".
        /// </summary>
        internal static string ToXgiIdentifierSlug(string raw, Unit unitVar)
        {
            string str = raw.Replace(".variable.", "_").Replace(".observe.", "_");
            System.Text.StringBuilder sb = new System.Text.StringBuilder(str.Length + 8);
            int length = str.Length - 1;
            int index = 0;
            if (length >= index)
            {
                int num = index;
                do
                {
                    char ch = str[num];
                    // True only for chars that are neither ASCII letters, digits, Hangul syllables
                    // nor '_'. Those go to the switch, and everything else is appended unchanged.
                    if (((ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' ? true : ch >= '0' && ch <= '9' ? true : isHangulSyllable(ch)) ? false : ch != '_'))
                    {
                        switch (ch)
                        {
                            case '.':
                            case '-':
                            case ' ':
                            case '/':
                            case '[':
                            case ']':
                            case ':':
                            case '%':
                            case ',':
                            case '(':
                            case ')':
                            case '>':
                            case '<':
                            case '=':
                                {
                                    sb.Append('_');
                                    break;
                                }
                            default:
                                {
                                    sb.Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("_U%04X_")).Invoke((int)ch));
                                    break;
                                }
                        }
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                    num++;
                }
                while (num != length + 1);
            }
            return System.Text.RegularExpressions.Regex.Replace(sb.ToString(), "_+", "_").Trim('_');
        }

        public static string cleanXgiReadableSlug(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "";
            }
            // Used by the XGI readable path: makeWorkSidForXgi and ClaimPolicySymbol.
            return ToXgiIdentifierSlug(raw, null);
        }

        /// <summary>
        /// Shortens a slug to at most maxLen (for maxLen ≥ 0) while trying to keep its last '_'
        /// part. Example with maxLen 12 and "Line1_Station_Motor" (19 chars): the tail "Motor" fits
        /// (5 + 3 ≤ 12), headMax is 6, the head "Line1_" trims to "Line1", and the result is
        /// "Line1_Motor". A single-part slug, or a tail too long to leave room, is cut to maxLen
        /// with trailing '_' removed.
        /// </summary>
        public static string compactReadableSlug(int maxLen, string slug)
        {
            string str = System.Text.RegularExpressions.Regex.Replace(slug, "_+", "_").Trim('_');
            if (str.Length <= maxLen)
            {
                return str;
            }
            string[] parts = str.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2)
            {
                string tail = parts[parts.Length - 1];
                // The +3 leaves room for at least two head chars and the joining '_'.
                if (tail.Length + 3 <= maxLen)
                {
                    int headMax = maxLen - tail.Length - 1;
                    // headMax is capped at the length so Substring cannot overrun. The final
                    // collapse and trim remove a doubled or edge '_' produced by the join.
                    return System.Text.RegularExpressions.Regex.Replace(str.Substring(0, headMax < str.Length ? headMax : str.Length).TrimEnd('_') + "_" + tail, "_+", "_").Trim('_');
                }
                return str.Substring(0, maxLen).TrimEnd('_');
            }
            return str.Substring(0, maxLen).TrimEnd('_');
        }

        /// <summary>
        /// Joins two slugs with '_' and, when too long, splits maxLen between them. If either side
        /// is empty after trimming '_', only the other side is compacted.
        /// </summary>
        public static string compactPairSlug(int maxLen, string leftSlug, string rightSlug)
        {
            string left = leftSlug.Trim('_');
            string right = rightSlug.Trim('_');
            if (string.IsNullOrEmpty(left))
            {
                return compactReadableSlug(maxLen, right);
            }
            if (string.IsNullOrEmpty(right))
            {
                return compactReadableSlug(maxLen, left);
            }
            string combined = System.Text.RegularExpressions.Regex.Replace(left + "_" + right, "_+", "_").Trim('_');
            if (combined.Length <= maxLen)
            {
                return combined;
            }
            int rightLen = right.Length;
            int half = maxLen / 2;
            int rightMax;
            // The right side gets half of maxLen but never less than 6, then no more than its own
            // length. The left side gets what remains after that and the joining '_', but never
            // less than 4.
            if (6 < half)
            {
                rightMax = half;
            }
            else
            {
                rightMax = 6;
            }
            if (rightLen < rightMax)
            {
                rightMax = rightLen;
            }
            int leftRoom = maxLen - rightMax - 1;
            int leftMax = 4;
            if (leftMax < leftRoom)
            {
                leftMax = leftRoom;
            }
            // Example with maxLen 20, "Conveyor_Section_North" and "StartButton": rightMax is 10
            // and leftMax is 9. The left compacts to "Con_North" and the right to "StartButto",
            // giving "Con_North_StartButto" (20 chars).
            return System.Text.RegularExpressions.Regex.Replace(compactReadableSlug(leftMax, left) + "_" + compactReadableSlug(rightMax, right), "_+", "_").Trim('_');
        }

        /// <summary>
        /// Assigns a work a short symbol of at most 21 chars from its Id, shortening long ones with
        /// the source name and a digest of the Id. The pick is recorded in usedWorkSids, which the
        /// caller must share across all works.
        /// </summary>
        public static string makeWorkSid(HashSet<string> usedWorkSids, Melronor.Ir.IrWork w)
        {
            string cleaned = cleanVendorSlug(w.Id);
            string preferred;
            // An Id that cleans to nothing falls back to "WK_" plus its digest. A slug starting
            // with a digit gets a leading "W" so it can start an identifier.
            if (string.IsNullOrEmpty(cleaned))
            {
                preferred = string.Concat("WK_", sha6(w.Id));
            }
            else if (char.IsDigit(cleaned[0]))
            {
                preferred = string.Concat("W", cleaned);
            }
            else
            {
                preferred = cleaned;
            }
            string baseSid = preferred;
            string sid;
            if (baseSid.Length <= 21)
            {
                sid = baseSid;
            }
            else
            {
                string cleaned2 = cleanVendorSlug(w.SourceName);
                string digest = sha6(w.Id);
                // The source name joins the symbol only when its slug is 1 to 10 chars. The layout
                // part_source_digest fills exactly 21 chars: for source "Pump", partMax is 21 - 4
                // - 6 - 2 = 9.
                if (!string.IsNullOrEmpty(cleaned2) && cleaned2.Length <= 10)
                {
                    int partMax = 21 - cleaned2.Length - digest.Length - 2;
                    // The floor of 2 keeps a fragment of the Id even when the arithmetic leaves
                    // less room.
                    if (2 >= partMax)
                    {
                        partMax = 2;
                    }
                    int take = baseSid.Length;
                    if (partMax < take)
                    {
                        take = partMax;
                    }
                    string part = baseSid.Substring(0, take).Trim('_');
                    sid = System.Text.RegularExpressions.Regex.Replace(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("%s_%s_%s")).Invoke(part).Invoke(cleaned2).Invoke(digest), "_+", "_").Trim('_');
                }
                else
                {
                    // 14 chars plus '_' plus the 6-digit digest gives at most 21. baseSid is
                    // longer than 21 here, so the Substring is in range.
                    sid = string.Concat(baseSid.Substring(0, 14).TrimEnd('_'), "_", digest);
                }
            }
            string cand = sid;
            if (usedWorkSids.Add(cand))
            {
                return cand;
            }
            // On a clash the digest covers Id and Uid together, so two works that share an Id but
            // differ in Uid get different suffixes.
            string qualify = sha6(string.Concat(w.Id, "|", w.Uid));
            string stem;
            if (cand.Length <= 14)
            {
                stem = cand;
            }
            else
            {
                stem = cand.Substring(0, 14);
            }
            string cand2 = string.Concat(stem.TrimEnd('_'), "_", qualify);
            usedWorkSids.Add(cand2);
            return cand2;
        }

        /// <summary>
        /// Picks a readable XGI work symbol of at most 22 chars. srcCounts and sysSrcCounts must be
        /// keyed by the same cleaned slugs computed here. A key built any other way never matches,
        /// and the name falls to the longer forms.
        /// </summary>
        public static string makeWorkSidForXgi(Dictionary<string, int> srcCounts, Dictionary<System.Tuple<string, string>, int> sysSrcCounts, HashSet<string> usedWorkSids, Melronor.Ir.IrWork w)
        {
            string srcC = cleanXgiReadableSlug(w.SourceName);
            string sysC = cleanXgiReadableSlug(w.SystemName);
            string flowC = cleanXgiReadableSlug(w.FlowName);
            string preferred;
            // A blank source name falls back to the cleaned Id. A source slug seen exactly once
            // across the works is used alone.
            if (string.IsNullOrEmpty(srcC))
            {
                preferred = cleanXgiReadableSlug(w.Id);
            }
            else if (srcCounts.TryGetValue(srcC, out int n) && n == 1)
            {
                preferred = srcC;
            }
            else if (sysSrcCounts.TryGetValue(new System.Tuple<string, string>(sysC, srcC), out int nsys) && nsys == 1 && !string.IsNullOrEmpty(sysC))
            {
                preferred = string.Concat(sysC, "_", srcC);
            }
            else
            {
                // Last resort joins system, flow and source with '_', after passing them through
                // NonEmptyFilter.
                preferred = Microsoft.FSharp.Core.StringModule.Concat("_", Microsoft.FSharp.Collections.ListModule.Filter<string>(VendorUserFbIr.NonEmptyFilter.Instance, Microsoft.FSharp.Collections.FSharpList<string>.Cons(sysC, Microsoft.FSharp.Collections.FSharpList<string>.Cons(flowC, Microsoft.FSharp.Collections.FSharpList<string>.Cons(srcC, Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
            }
            string basePreferred = preferred;
            string core;
            // An empty pick becomes the fixed Hangul word. A pick that cannot start an identifier,
            // such as one starting with a digit, is prefixed with that word and '_'.
            if (string.IsNullOrEmpty(basePreferred))
            {
                core = "작업";
            }
            else if (!isIdentStartCharForPolicy(VendorSymbolPolicy.LsXgiHumanReadable, basePreferred[0]))
            {
                core = string.Concat("작업_", basePreferred);
            }
            else
            {
                core = basePreferred;
            }
            string coreCompact = compactReadableSlug(22, core);
            if (usedWorkSids.Add(coreCompact))
            {
                return coreCompact;
            }

            // Numbering starts at _2, so the first holder keeps the bare name and later ones
            // become "Pump_Start_2", "Pump_Start_3" and so on. Each round shortens the core so the
            // suffix still fits in 22 chars.
            int k = 2;
            string workSid = "";
            // Loops until a candidate is newly added to the set. Each round is a new k, so the
            // loop stops once it reaches a name not yet in usedWorkSids.
            while (string.Equals(workSid, ""))
            {
                string suf = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("_%d")).Invoke(k);
                int room = 22 - suf.Length;
                int cut;
                if (2 >= room)
                {
                    cut = 2;
                }
                else
                {
                    cut = room;
                }
                string cand = string.Concat(compactReadableSlug(cut, coreCompact), suf);
                if (usedWorkSids.Add(cand))
                {
                    workSid = cand;
                }
                k = k + 1;
            }
            return workSid;
        }

        /// <summary>
        /// base38 is the claimed-but-taken name. The first try is its first 31 chars, '_' and the
        /// 6-digit digest of seed, which is at most 38 chars. A name that is reserved, or already
        /// in usedNames, moves on to numbered tries. The Unit argument is ignored.
        /// </summary>
        internal static string BuildUniqueName(HashSet<string> usedNames, string seed, string base38, Unit unitVar)
        {
            string digest = sha6(seed);
            string head;
            if (base38.Length > 31)
            {
                head = base38.Substring(0, 31);
            }
            else
            {
                head = base38;
            }
            string cand = head.TrimEnd('_') + "_" + digest;
            if (!reservedVendorWords.Contains(cand) && usedNames.Add(cand))
            {
                return cand;
            }
            int k = 1;
            string result = "";
            while (string.Equals(result, ""))
            {
                // Numbered suffix: '_', the first four digest digits, then k in upper-case hex.
                // With digest "a1b2c3", k = 1 gives "_a1b21" and k = 10 gives "_a1b2A".
                string digSfx = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, int>>("_%s%X")).Invoke(digest.Substring(0, 4)).Invoke(k);
                // The head is cut so head plus suffix stays within 38 chars, but at least one char
                // is kept.
                int nHead = 38 - digSfx.Length;
                if (1 >= nHead)
                {
                    nHead = 1;
                }
                string head1;
                if (base38.Length > nHead)
                {
                    head1 = base38.Substring(0, nHead);
                }
                else
                {
                    head1 = base38;
                }
                string cand1 = head1.TrimEnd('_') + digSfx;
                if (!reservedVendorWords.Contains(cand1) && usedNames.Add(cand1))
                {
                    result = cand1;
                }
                k = k + 1;
            }
            return result;
        }

        /// <summary>
        /// Claims a unique ASCII symbol of at most 38 chars for a vendor variable. seed must be
        /// stable per variable, because it drives both the fallback name and every digest suffix.
        /// </summary>
        public static string claimVendorSym(HashSet<string> usedNames, string preferred, string seed)
        {
            string cleaned = cleanVendorSlug(preferred);
            string basePick;
            if (string.IsNullOrEmpty(cleaned))
            {
                basePick = string.Concat("V_", sha6(seed));
            }
            else if (char.IsDigit(cleaned[0]) || System.Text.RegularExpressions.Regex.IsMatch(cleaned, "^[A-Za-z]{1,2}[0-9A-Fa-f]+$"))
            {
                basePick = string.Concat("V_", cleaned);
            }
            else
            {
                basePick = cleaned;
            }
            string v = basePick;
            string fit;
            if (v.Length <= 38)
            {
                fit = v;
            }
            else
            {
                // 31 chars, '_' and the 6-digit digest keep an overlong name at exactly 38 or
                // fewer.
                fit = string.Concat(v.Substring(0, 31).TrimEnd('_'), "_", sha6(seed));
            }
            string fit1 = fit;
            if (!reservedVendorWords.Contains(fit1) && usedNames.Add(fit1))
            {
                return fit1;
            }
            // Reserved or already-used names go to BuildUniqueName, which adds the digest-based
            // suffixes.
            return BuildUniqueName(usedNames, seed, fit1, null);
        }

        /// <summary>
        /// Like claimVendorSym, but uses the XGI slug and numbered suffixes instead of digests.
        /// Hangul is kept by the slug under every policy, and only the start-char test depends on
        /// policy. So under a policy other than LsXgiHumanReadable, a name starting with Hangul
        /// gets "V_". The Unit argument is ignored.
        /// </summary>
        internal static string ClaimPolicySymbol(VendorSymbolPolicy policy, HashSet<string> usedNames, string preferred, Unit unitVar)
        {
            string cleaned = cleanXgiReadableSlug(preferred);
            string basePick;
            if (string.IsNullOrEmpty(cleaned))
            {
                basePick = "SYM";
            }
            else if (!isIdentStartCharForPolicy(policy, cleaned[0]) || System.Text.RegularExpressions.Regex.IsMatch(cleaned, "^[A-Za-z]{1,2}[0-9A-Fa-f]+$"))
            {
                basePick = string.Concat("V_", cleaned);
            }
            else if (reservedVendorWords.Contains(cleaned))
            {
                basePick = string.Concat("SYM_", cleaned);
            }
            else
            {
                basePick = cleaned;
            }
            string cand = compactReadableSlug(38, basePick);
            // The letters-then-hex pattern is tested again after compaction, because shortening
            // can produce such a name.
            if (!reservedVendorWords.Contains(cand) && !System.Text.RegularExpressions.Regex.IsMatch(cand, "^[A-Za-z]{1,2}[0-9A-Fa-f]+$") && usedNames.Add(cand))
            {
                return cand;
            }
            // Numbering starts at _2, and each try is checked against the same three rules as the
            // first candidate.
            int k = 2;
            string result = "";
            while (string.Equals(result, ""))
            {
                string suf = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("_%d")).Invoke(k);
                int room = 38 - suf.Length;
                int cut;
                if (2 >= room)
                {
                    cut = 2;
                }
                else
                {
                    cut = room;
                }
                string cand1 = compactReadableSlug(cut, cand) + suf;
                if (!reservedVendorWords.Contains(cand1) && !System.Text.RegularExpressions.Regex.IsMatch(cand1, "^[A-Za-z]{1,2}[0-9A-Fa-f]+$") && usedNames.Add(cand1))
                {
                    result = cand1;
                }
                k = k + 1;
            }
            return result;
        }

        /// <summary>
        /// For a VBAnd node (tag 3) the children are passed through AndChildFlattener and the lists
        /// concatenated. Any other node comes back as a one-element list.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<VendorBoolTree> flattenAnd(VendorBoolTree t)
        {
            if (t.Tag == 3)
            {
                VendorBoolTree.VBAnd andNode = (VendorBoolTree.VBAnd)t;
                return Microsoft.FSharp.Collections.ListModule.Collect<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndChildFlattener.Instance, andNode.Item);
            }
            return Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(t, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty);
        }

        /// <summary>
        /// The VBOr (tag 4) counterpart of flattenAnd, collecting children through
        /// FlattenOrSelector. Any other node gives a one-element list.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<VendorBoolTree> flattenOr(VendorBoolTree t)
        {
            if (t.Tag == 4)
            {
                VendorBoolTree.VBOr orNode = (VendorBoolTree.VBOr)t;
                return Microsoft.FSharp.Collections.ListModule.Collect<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.FlattenOrSelector.Instance, orNode.Item);
            }
            return Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(t, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty);
        }

        /// <summary>
        /// And widths add, and an empty And still counts 1. Or widths come from folding the
        /// children's TreeWidthSelector values with MaxFolder from a seed of 1. Every other node is
        /// 1.
        /// </summary>
        public static int treeWidth(VendorBoolTree t)
        {
            switch (t.Tag)
            {
                case 3:
                    {
                        VendorBoolTree.VBAnd andNode = (VendorBoolTree.VBAnd)t;
                        int n = 0;
                        foreach (VendorBoolTree x in andNode.Item)
                        {
                            // checked: a sum past int.MaxValue throws OverflowException instead of
                            // wrapping.
                            n = checked(n + treeWidth(x));
                        }
                        if (n >= 1)
                        {
                            return n;
                        }
                        return 1;
                    }
                case 4:
                    {
                        VendorBoolTree.VBOr orNode = (VendorBoolTree.VBOr)t;
                        return Microsoft.FSharp.Collections.ListModule.Fold<int, int>(VendorUserFbIr.MaxFolder.Instance, 1, Microsoft.FSharp.Collections.ListModule.Map<VendorBoolTree, int>(VendorUserFbIr.TreeWidthSelector.Instance, orNode.Item));
                    }
                default:
                    return 1;
            }
        }

        /// <summary>Precomposed Hangul syllables, U+AC00 to U+D7A3.</summary>
        internal static bool isHangulSyllable(char ch)
        {
            return ch >= '\uAC00' && ch <= '\uD7A3';
        }

        /// <summary>
        /// The token root a source hands on: its scan-start snapshot when one was taken, else its
        /// live token root register.
        /// </summary>
        internal static string ResolveTokenRoot(Dictionary<string, string> wTokenRoot, Dictionary<string, string> tokSnapSym, string srcId)
        {
            // The snapshot wins. With neither entry present, the indexer throws
            // KeyNotFoundException.
            return tokSnapSym.TryGetValue(srcId, out string snap) ? snap : wTokenRoot[srcId];
        }

        /// <summary>
        /// Like ResolveTokenRoot for the token spec register; None when the source has no spec.
        /// </summary>
        internal static FSharpOption<string> TryResolveTokenSpec(Dictionary<string, string> wTokenSpec, Dictionary<string, string> tokSpecSnapSym, string srcId)
        {
            if (tokSpecSnapSym.TryGetValue(srcId, out string snap)) return FSharpOption<string>.Some(snap);
            // Returning null is how FSharpOption represents None.
            return wTokenSpec.TryGetValue(srcId, out string spec) ? FSharpOption<string>.Some(spec) : null;
        }

        /// <summary>
        /// Token atoms of works placed before uIdx in the scan order read the pre-scan copy: an
        /// atom whose symbol hasTokSymLookup maps to (work id, pre-scan symbol) is renamed when
        /// that work's orderIndex is below uIdx. Polarity and tree shape are kept.
        /// </summary>
        internal static VendorBoolTree RewriteTokenAtoms(FSharpMap<string, int> orderIndex, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, int uIdx, VendorBoolTree tree)
        {
            if (tree is VendorBoolTree.VBAtom atom)
            {
                FSharpOption<Tuple<string, string>> entry = MapModule.TryFind<string, Tuple<string, string>>(atom._sym, hasTokSymLookup);
                // Atoms whose symbol has no lookup entry are left as they are.
                if (entry == null) return tree;
                FSharpOption<int> order = MapModule.TryFind<string, int>(entry.Value.Item1, orderIndex);
                // Strictly below: the work at uIdx itself, and any work missing from orderIndex,
                // keep the live symbol. The replacement keeps the atom's _isNo flag.
                return (order != null && order.Value < uIdx) ? VendorBoolTree.NewVBAtom(atom._isNo, entry.Value.Item2) : tree;
            }
            if (tree is VendorBoolTree.VBAnd andNode)
                return VendorBoolTree.NewVBAnd(ListModule.Map<VendorBoolTree, VendorBoolTree>(FuncConvert.FromFunc<VendorBoolTree, VendorBoolTree>(t => RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, t)), andNode.item));
            if (tree is VendorBoolTree.VBOr orNode)
                return VendorBoolTree.NewVBOr(ListModule.Map<VendorBoolTree, VendorBoolTree>(FuncConvert.FromFunc<VendorBoolTree, VendorBoolTree>(t => RewriteTokenAtoms(orderIndex, hasTokSymLookup, uIdx, t)), orNode.item));
            // Nodes other than atoms, And and Or come back as is.
            return tree;
        }

        /// <summary>
        /// The started atom of work vId: its pre-scan copy when the work comes before uIdx in the
        /// scan order and has one, else its live started flag.
        /// </summary>
        internal static VendorBoolTree ResolveStartedAtom(Dictionary<string, string> wStarted, FSharpMap<string, int> orderIndex, Dictionary<string, string> preStartSym, int uIdx, string vId)
        {
            FSharpOption<int> order = MapModule.TryFind<string, int>(vId, orderIndex);
            // Three conditions must hold for the pre-scan copy: the work is in orderIndex, it
            // comes strictly before uIdx, and it has a preStartSym entry. Both branches build the
            // atom with true as its first argument.
            if (order != null && order.Value < uIdx && preStartSym.TryGetValue(vId, out string pre))
                return VendorBoolTree.NewVBAtom(true, pre);
            // A work missing from wStarted makes the indexer throw KeyNotFoundException.
            return VendorBoolTree.NewVBAtom(true, wStarted[vId]);
        }

        /// <summary>
        /// Builds a two-operand conjunction with light simplification. It does not flatten nested
        /// And nodes, so repeated calls nest them; flattenAnd can spread them out later.
        /// </summary>
        public static VendorBoolTree vbAnd(VendorBoolTree a, VendorBoolTree b)
        {
            // Checked first, so an operand with tag 2 yields VBFalse even when the other has tag
            // 1.
            if (a.Tag == 2 || b.Tag == 2)
            {
                return VendorBoolTree.VBFalse;
            }
            // An operand with tag 1 is dropped and the other is returned unchanged.
            if (a.Tag == 1)
            {
                return b;
            }
            if (b.Tag == 1)
            {
                return a;
            }
            // Structurally equal operands collapse to one, since a AND a is a.
            if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
            {
                return a;
            }
            return VendorBoolTree.NewVBAnd(Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(a, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Cons(b, Microsoft.FSharp.Collections.FSharpList<VendorBoolTree>.Empty)));
        }
    }
}
