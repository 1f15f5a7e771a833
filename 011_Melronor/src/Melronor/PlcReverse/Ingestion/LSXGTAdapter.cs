/*
 * Ingests LS PLC project files and their companion files. Entry through parseViaCli checks that
 * the file exists and is no larger than 200 MB, looks for a sibling .xgwx file, and hands off to
 * the parse routines. Supporting helpers decode text as CP949 with a UTF-8 fallback, pick a vendor
 * pair from a sidecar CSV header, split device tag names into a device part and an action part,
 * and classify direct addresses as input, output or memory using slot configuration. Regexes,
 * separator arrays and keyword tables live in ParserTables and are reached through read-only
 * properties. Decoding, vendor detection and XML loading record failures as warning or diagnostic
 * entries and fall back to defaults.
 */
namespace Melronor.PlcReverse.Ingestion
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class LSXGTAdapter
    {
        /// <summary>
        /// 209715200 bytes is 200 × 1024 × 1024, so 200 MB. parseViaCli compares against the same
        /// value written as a literal and reports it in MB.
        /// </summary>
        [global::Microsoft.FSharp.Core.LiteralAttribute()]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const int MaxLsplcBytes = 209715200;

        /// <summary>
        /// Matches a whole part that is S followed only by digits, such as S12. SplitNameParts uses
        /// it to keep a station prefix together with the next part.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::System.Text.RegularExpressions.Regex rxSStation
        {
            get
            {
                return global::Patterns.ParserTables.StationNameRegex;
            }
        }

        /// <summary>
        /// Whole string of ASCII-or-Unicode digits only, so "007" matches and "7A" or "" do not.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::System.Text.RegularExpressions.Regex rxIsNumeric
        {
            get
            {
                return global::Patterns.ParserTables.NumericRegex;
            }
        }

        /// <summary>
        /// Matches any run of one or more underscores.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static global::System.Text.RegularExpressions.Regex rxMultiUs
        {
            get
            {
                return global::Patterns.ParserTables.UnderscoreRunRegex;
            }
        }

        /// <summary>
        /// Returns the shared array itself, so a caller that writes into it changes it for every
        /// other caller.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static char[] devApiSepChars
        {
            get
            {
                return global::Patterns.ParserTables.DeviceApiSepChars;
            }
        }

        /// <summary>
        /// "\r\n" comes before "\r", so String.Split treats a CRLF pair as one break and does not
        /// yield an empty line between CR and LF.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static string[] s_nlSeps
        {
            get
            {
                return global::Patterns.ParserTables.NewlineSeparators;
            }
        }

        /// <summary>
        /// Reads the whole file and decodes it strictly as code page 949. Any byte sequence that is
        /// invalid in that code page makes the whole file fall back to UTF-8, and a warning naming
        /// the file is added.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{1, 1})]
        internal static string decodeFile(string path, List<string> warnings)
        {
            // Must run before GetEncoding(949), because on .NET Core that code page exists only
            // after a code-pages provider is registered.
            AdapterCommon.ensureProvider();
            // Kept outside the try, so a missing or unreadable file raises an exception to the
            // caller instead of producing a UTF-8 fallback.
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            string s;
            try {
                // Exception fallbacks make invalid bytes throw instead of silently becoming
                // replacement characters, which is what triggers the catch.
                s = Encoding.GetEncoding(949, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback).GetString(bytes);
            }
            catch (global::System.Exception e) {
                warnings.Add("[LSXGTAdapter] CP949 디코딩 실패 (" + System.IO.Path.GetFileName(path) + "): " + e.Message + " — UTF-8 폴백");
                // UTF8.GetString replaces invalid bytes rather than throwing, so this fallback
                // always yields a string.
                s = Encoding.UTF8.GetString(bytes);
            }
            return s;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Regex pouHeaderRe
        {
            get
            {
                return global::Patterns.ParserTables.PouHeaderRegex;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Regex globalVarRe
        {
            get
            {
                return global::Patterns.ParserTables.GlobalVarRegex;
            }
        }

        /// <summary>
        /// Derives the vendor pair from the sidecar CSV written next to the project. Every path
        /// that does not reach cpuTypeToVendor returns ("LS-XGI", true): a missing file, no "CPU
        /// Type" line, a line without '=', or any exception.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{1, 1})]
        internal static Tuple<string, bool> detectVendor(string lsplcPath, List<string> warnings)
        {
            // Appends to the full name, so "plant.lsplc" is checked as "plant.lsplc.CSV".
            string csvPath = lsplcPath + ".CSV";
            Tuple<string, bool> t;
            try {
                if (System.IO.File.Exists(csvPath))
                {
                    // ReadLines is lazy and Truncate stops after 12 lines, so only the head of the
                    // CSV is read even when the file is large.
                    FSharpOption<string> tryEnv = SeqModule.TryFind(CpuTypeFilter.CpuTypeFilterInstance, SeqModule.Truncate(12, System.IO.File.ReadLines(csvPath)));
                    if (tryEnv == null) { t = new Tuple<string, bool>("LS-XGI", true); }
                    else
                    {
                        string line = tryEnv.Value;
                        // Everything after the first '=' is taken as the CPU type. For example,
                        // "CPU Type=XGI-CPUU" gives "XGI-CPUU" after trimming.
                        int eqIdx = line.IndexOf('=');
                        if (eqIdx >= 0)
                        {
                            string cpu = line.Substring(eqIdx + 1).Trim();
                            // An unrecognised type only adds a warning. The result still comes
                            // from cpuTypeToVendor with that same string.
                            if (isUnknownCpuType(cpu))
                            {
                                warnings.Add("[LSXGTAdapter] 미인식 CPU Type '" + cpu + "' → LS-XGI(IEC) 폴백 (#7026)");
                            }
                            t = cpuTypeToVendor(cpu);
                        }
                        else {
                            t = new Tuple<string, bool>("LS-XGI", true);
                        }
                    }
                }
                else
                {
                    t = new Tuple<string, bool>("LS-XGI", true);
                }
            }
            catch (global::System.Exception) {
                t = new Tuple<string, bool>("LS-XGI", true);
            }
            return t;
        }

        /// <summary>
        /// Finds an .xgwx file named after the stem up to its last underscore, in the same folder.
        /// For example, "C:\p\Line1_main.lsplc" yields "C:\p\Line1.xgwx" if that file exists,
        /// otherwise None.
        /// </summary>
        internal static FSharpOption<string> siblingXgwx(string lsplcPath)
        {
            string dir = System.IO.Path.GetDirectoryName(lsplcPath);
            string stem = System.IO.Path.GetFileNameWithoutExtension(lsplcPath);
            int us = stem.LastIndexOf('_');
            FSharpOption<string> t;
            // us > 0 rejects stems with no underscore and stems whose only underscore is the first
            // character, since either would leave an empty base name. A null directory, as for a
            // root path, also gives None.
            if (us > 0 && dir != null) {
                string candidate = System.IO.Path.Combine(dir, stem.Substring(0, us) + ".xgwx");
                if (System.IO.File.Exists(candidate)) { t = FSharpOption<string>.Some(candidate); } else { t = null; }
            }
            else { t = null; }
            return t;
        }

        /// <summary>
        /// Returns None only when a P-plus-digit or U address is absent from the slot table or maps
        /// to a BitKind other than tags 0 and 1. Every other prefix yields Memory.
        /// </summary>
        internal static FSharpOption<IoKind> ClassifyDirectAddress(FSharpList<Melronor.PlcReverse.Classifier.XgkSlotConfig.Slot> slots, string addr, Unit unitVar)
        {
            // An empty address becomes ' ', which falls through to Memory.
            char p = addr.Length > 0 ? char.ToUpperInvariant(addr[0]) : ' ';
            FSharpOption<IoKind> match;
            // P counts as a slot address only when a digit follows. "P0001" goes to the slot
            // lookup, while "PX" falls through to Memory.
            if (p == 'P' && addr.Length > 1 && char.IsDigit(addr[1]))
            {
                FSharpOption<Melronor.PlcReverse.Classifier.BitKind> mk = Melronor.PlcReverse.Classifier.XgkSlotConfig.lookupKind(slots, addr);
                if (mk != null) { Melronor.PlcReverse.Classifier.BitKind matchValue = mk.Value;
                  // BitKind tag 1 maps to In and tag 0 to Out. Any other tag gives None rather
                  // than Memory.
                  switch (matchValue.Tag) { case 1: { match = FSharpOption<IoKind>.Some(IoKind.In); break; } case 0: { match = FSharpOption<IoKind>.Some(IoKind.Out); break; } default: { match = null; break; } } }
                else { match = null; }
            }
            else if (p == 'U')
            {
                FSharpOption<Melronor.PlcReverse.Classifier.BitKind> mk = Melronor.PlcReverse.Classifier.XgkSlotConfig.lookupKind(slots, addr);
                if (mk != null) { Melronor.PlcReverse.Classifier.BitKind matchValue = mk.Value;
                  switch (matchValue.Tag) { case 1: { match = FSharpOption<IoKind>.Some(IoKind.In); break; } case 0: { match = FSharpOption<IoKind>.Some(IoKind.Out); break; } default: { match = null; break; } } }
                else { match = null; }
            }
            else if ("MLKFTCDRWNZS".IndexOf(p) >= 0)
            {
                match = FSharpOption<IoKind>.Some(IoKind.Memory);
            }
            else {
                match = FSharpOption<IoKind>.Some(IoKind.Memory);
            }
            return match;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static string[] koreanApiKeywords
        {
            get
            {
                return global::Patterns.ParserTables.KoreanApiKeywordList;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static Tuple<string, string>[] koreanApiNeedles
        {
            get
            {
                return global::Patterns.ParserTables.KoreanApiNeedlePairs;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static string[] outputMarkers
        {
            get
            {
                return global::Patterns.ParserTables.OutputMarkerList;
            }
        }

        /// <summary>
        /// Repeatedly removes a trailing output marker plus any underscores before it, until no
        /// marker ends the string. For example, "RESET_SOL" becomes "RESET_", then "RESET". A
        /// removal that would leave an empty string is refused and the current value is kept, so
        /// "_SOL" stays "_SOL".
        /// </summary>
        internal static string StripOutputMarkers(string s)
        {
            while (true)
            {
                int n = s.Length;
                FSharpOption<string> stop = null;
                int i = 0;
                // Only the first marker in array order that ends the string is removed per pass.
                // The outer loop then retries from the start of the list.
                for (; ((stop == null) && (i < outputMarkers.Length));)
                {
                    string m = outputMarkers[i];
                    int mLen = m.Length;
                    // n > mLen stops a string that is exactly a marker, such as "SOL", from being
                    // stripped to nothing.
                    if (s.EndsWith(m, global::System.StringComparison.Ordinal) && n > mLen)
                    {
                        stop = FSharpOption<string>.Some(s.Substring(0, n - mLen).TrimEnd('_'));
                    }
                    i = i + 1;
                }
                if (stop == null || string.Equals(stop.Value, "", StringComparison.Ordinal))
                {
                    return s;
                }
                s = stop.Value;
            }
        }

        /// <summary>
        /// Cuts the trimmed name at the underscore index found by splitDeviceApi. The part before
        /// that underscore is the device. The part after it starts with the matched keyword and has
        /// output markers stripped.
        /// </summary>
        internal static FSharpOption<Tuple<string, string>> SplitByMatch(string trimmed, FSharpOption<Tuple<string, int, Tuple<int, int>>> matchValue, Unit unitVar)
        {
            int uIdx = matchValue.Value.Item2;
            int lastBefore = uIdx - 1;
            // Clamps the length to the string, so an index beyond the end cannot overrun
            // Substring.
            int beforeLen = (lastBefore < trimmed.Length ? lastBefore : trimmed.Length - 1) + 1;
            string before = beforeLen <= 0 ? string.Empty : trimmed.Substring(0, beforeLen);
            int startIdx = (uIdx + 1 < 0) ? 0 : (uIdx + 1);
            int afterLen = trimmed.Length - startIdx;
            string afterCand = afterLen <= 0 ? string.Empty : trimmed.Substring(startIdx, afterLen);
            string after = StripOutputMarkers(afterCand);
            FSharpOption<Tuple<string, string>> t;
            // Either side being empty yields None, and the caller then falls back to underscore
            // heuristics.
            if ((string.IsNullOrEmpty(before) || string.IsNullOrEmpty(after))) { t = null; } else { t = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(before, after)); }
            return t;
        }

        /// <summary>
        /// Chooses how many leading parts form the device, with a default of 1. For example,
        /// "S12_CYL1_UP" gives ("S12_CYL1", "UP") and "10_CYL_UP" gives ("10_CYL", "UP").
        /// </summary>
        internal static Tuple<string, string> SplitNameParts(string[] parts, int partsLen, Unit unitVar)
        {
            int splitIdx = 1;
            if (partsLen >= 2 && rxSStation.IsMatch(parts[0])) {
                splitIdx = 2;
                // Both outcomes of this test leave splitIdx at 2.
                if (partsLen >= 3 && (parts[1].StartsWith("RBT") || parts[1].StartsWith("RB")))
                {
                    splitIdx = 2;
                }
            }
            else if (partsLen >= 3 && rxIsNumeric.IsMatch(parts[0]))
            {
                splitIdx = partsLen-1;
            }
            else if ("" == parts[0] && partsLen >= 3 && rxIsNumeric.IsMatch(parts[1]))
            {
                splitIdx = partsLen-1;
            }
            else {
                // If the last part is all digits or looks like an address, the split stays after
                // the first part. "CYL_A_01" gives ("CYL", "A_01"), and "LAMP_X_P001A" gives
                // ("LAMP", "X_P001A").
                string last = parts[partsLen-1];
                int n = last.Length;
                bool isNumericTail = n > 0;
                for (int charIdx = 0; charIdx < n; charIdx++)
                {
                    if (isNumericTail && !char.IsDigit(last[charIdx])) {
                        isNumericTail = false;
                    }
                }
                bool isLsxgAddrTail;
                // An address tail is P, Q, M or L in either case, followed by at least three hex
                // digits. "M1F" is too short to qualify.
                if (n >= 4 && ((last[0] == 'P' || last[0] == 'Q' || last[0] == 'M' || last[0] == 'L' || last[0] == 'p' || last[0] == 'q' || last[0] == 'm' || last[0] == 'l'))) {
                    bool allHex = true;
                    for (int charIdx = 1; charIdx < n; charIdx++)
                    {
                        char ch = last[charIdx];
                        if (allHex && !(char.IsDigit(ch) || ((ch >= 'A' && ch <= 'F') || (ch >= 'a' && ch <= 'f'))))
                        {
                            allHex = false;
                        }
                    }
                    isLsxgAddrTail = allHex;
                }
                else {
                    isLsxgAddrTail = false;
                }
                // Any other tail is treated as the action. "CYL_A_UP" gives ("CYL_A", "UP").
                if ((!(isNumericTail) && !(isLsxgAddrTail))) {
                    splitIdx = partsLen-1;
                }
            }
            return new Tuple<string, string>(string.Join("_", parts, 0, splitIdx), string.Join("_", parts, splitIdx, partsLen - splitIdx));
        }

        /// <summary>
        /// Removes a trailing "_O" or "_I" first. It then prefers a split at the last "_keyword"
        /// occurrence, and falls back to underscore heuristics. For example, "VALVE_RESET_SOL"
        /// gives ("VALVE", "RESET").
        /// </summary>
        internal static Tuple<string, string> splitDeviceApi(string name)
        {
            string trimmed = (name.EndsWith("_O") || name.EndsWith("_I"))
                ? (name.Length - 2 <= 0 ? string.Empty : name.Substring(0, name.Length - 2))
                : name;
            FSharpOption<Tuple<string, int, Tuple<int, int>>> candidate = null;
            int i = 0;
            for (; (i < koreanApiNeedles.Length);)
            {
                Tuple<string, string> needlePair = koreanApiNeedles[i];
                string word = needlePair.Item1;
                string needle = needlePair.Item2;
                // LastIndexOf takes the rightmost occurrence. idx > 0 ignores a needle at position
                // 0, which would leave no device text.
                int idx = trimmed.LastIndexOf(needle, StringComparison.Ordinal);
                if (idx > 0) {
                    int endIdx = idx + 1 + word.Length;
                    Tuple<int, int> range = new Tuple<int, int>(endIdx, word.Length);
                    if (candidate == null) {
                        candidate = FSharpOption<Tuple<string, int, Tuple<int, int>>>.Some(new Tuple<string, int, Tuple<int, int>>(word, idx, range));
                    }
                    else if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic(range, candidate.Value.Item3)) {
                        candidate = FSharpOption<Tuple<string, int, Tuple<int, int>>>.Some(new Tuple<string, int, Tuple<int, int>>(word, idx, range));
                    }
                }
                i = i + 1;
            }
            FSharpOption<Tuple<string, string>> keywordSplit;
            if (candidate == null)
            {
                keywordSplit = null;
            }
            else {
                keywordSplit = SplitByMatch(trimmed, candidate, null);
            }
            if (keywordSplit == null) {
                string[] parts = trimmed.Split('_');
                int partsLen = parts.Length;
                // Two or fewer parts are returned whole with an empty action. "PUMP_A" gives
                // ("PUMP_A", "").
                if (partsLen <= 2) { return new Tuple<string, string>(trimmed, ""); }
                return SplitNameParts(parts, partsLen, null);
            }
            else {
                Tuple<string, string> split = keywordSplit.Value;
                return split;
            }
        }

        /// <summary>
        /// Guards the direct-variable parse with a 500 MB size cap. Any exception, including a
        /// missing file from FileInfo.Length, becomes a diagnostic entry and an empty list.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]{1, 1, 1, 1})]
        internal static FSharpList<NormalizedTag> parseDirectVarsFromXml(bool isIec, FSharpList<Melronor.PlcReverse.Classifier.XgkSlotConfig.Slot> slots, string xmlPath, List<string> diagErrors)
        {
            FSharpList<NormalizedTag> t;
            try {
                long xmlSize = new System.IO.FileInfo(xmlPath).Length;
                // 524288000 is 500 × 1048576. The message prints both sizes in whole MB using
                // integer division.
                if (xmlSize > 524288000L)
                {
                    diagErrors.Add("[parseDirectVarsFromXml] XML 크기 상한 초과 (" + (xmlSize / 1048576L) + " MB > " + (524288000L / 1048576L) + " MB) — DirectVar 제외됨 (" + System.IO.Path.GetFileName(xmlPath) + ")");
                    t = FSharpList<NormalizedTag>.Empty;
                }
                else {
                    t = LSXGTAdapter.ParseDirectVarsCore(isIec, slots, xmlPath, diagErrors, null);
                }
            }
            catch (global::System.Exception e0) {
                diagErrors.Add("[parseDirectVarsFromXml] XML 로드 실패 (" + System.IO.Path.GetFileName(xmlPath) + "): " + e0.Message);
                t = FSharpList<NormalizedTag>.Empty;
            }
            return t;
        }

        /// <summary>
        /// Returns Error for a missing file or one over 200 MB. Otherwise the result comes from
        /// ParseLsplcFile with a fresh warnings list, the size already measured and the optional
        /// .xgwx path.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseViaCli(string filePath)
        {
            List<string> warnings = new List<string>(4);
            // An input that is itself .xgwx, in any letter case, serves as its own xgwx path. Any
            // other input looks for a sibling file.
            FSharpOption<string> xgwxPath = filePath.EndsWith(".xgwx", StringComparison.OrdinalIgnoreCase) ? FSharpOption<string>.Some(filePath) : siblingXgwx(filePath);
            if (!System.IO.File.Exists(filePath)) { return FSharpResult<LsplcParseResult, string>.NewError("파일 없음: " + filePath); }
            else {
                long fileSize = new System.IO.FileInfo(filePath).Length;
                FSharpResult<LsplcParseResult, string> t_2;
                // Sizes are shown in whole MB. A 250.7 MB file reports "250 MB > 200 MB".
                if (fileSize > 209715200L) { t_2 = FSharpResult<LsplcParseResult, string>.NewError("LSPLC 파일이 너무 큽니다 (" + (fileSize / 1024L / 1024L) + " MB > 200 MB)"); }
                else {
                    t_2 = LSXGTAdapter.ParseLsplcFile(filePath, warnings, xgwxPath, fileSize, null);
                }
                return t_2;
            }
        }

        /// <summary>
        /// Predicate object passed to SeqModule.TryFind. Its single shared instance is reused for
        /// every call.
        /// </summary>
        [Serializable()]
        internal sealed class CpuTypeFilter : FSharpFunc<string, bool>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CpuTypeFilter()
            {
            }

            public override bool Invoke(string l)
            {
                // Contains is ordinal and case-sensitive, so "cpu type" does not match.
                return l.Contains("CPU Type");
            }

            internal static readonly global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.CpuTypeFilter CpuTypeFilterInstance = new global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.CpuTypeFilter();
        }

        /// <summary>
        /// Comparison that orders strings longest first, used to sort the keyword table.
        /// </summary>
        [Serializable()]
        internal sealed class LengthDescComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal LengthDescComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                // Arguments are swapped, so a longer a sorts before a shorter b.
                return ((b.Length).CompareTo(a.Length));
            }

            internal static readonly global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.LengthDescComparer LengthDescComparerInstance = new global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.LengthDescComparer();
        }
    }
}
namespace Patterns
{
    /// <summary>
    /// Static field initializers run in textual order. KoreanApiKeywordList must stay above
    /// KoreanApiNeedlePairs, because the needle pairs read the keyword list through the adapter
    /// property while being built.
    /// </summary>
    internal static class ParserTables
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.RegularExpressions.Regex StationNameRegex = new System.Text.RegularExpressions.Regex("^S\\d+$", global::System.Text.RegularExpressions.RegexOptions.Compiled);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.RegularExpressions.Regex NumericRegex = new System.Text.RegularExpressions.Regex("^\\d+$", global::System.Text.RegularExpressions.RegexOptions.Compiled);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.RegularExpressions.Regex UnderscoreRunRegex = new System.Text.RegularExpressions.Regex("_+", global::System.Text.RegularExpressions.RegexOptions.Compiled);

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly char[] DeviceApiSepChars = new char[]{'_', '.', '\\'};

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string[] NewlineSeparators = new string[]{"\r\n", "\r", "\n"};

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.RegularExpressions.Regex PouHeaderRegex = new System.Text.RegularExpressions.Regex("^\\[(?!@)([^\\[\\]]+)\\]\\s*$", global::System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Requires a line starting with "Tag," and one of four kinds; ScanProgram and Flag are
        /// followed by a backslash path. Captures the kind and four further fields. Three are
        /// quoted with doubled quotes as escapes, one is unquoted, and one unquoted field before
        /// the last is skipped.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.RegularExpressions.Regex GlobalVarRegex = new System.Text.RegularExpressions.Regex("^Tag,(GlobalVariable|ScanProgram\\\\[^,]*|Flag\\\\[^,]*|VariableComment),\"((?:[^\"]|\"\")*)\",([^,]+),\"((?:[^\"]|\"\")*)\",(?:[^,]*),\"((?:[^\"]|\"\")*)\"", global::System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Sorted longest first, so the needle pairs built from it are tried in that order. Longer
        /// keywords then win ties in splitDeviceApi.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string[] KoreanApiKeywordList = global::Microsoft.FSharp.Collections.ArrayModule.SortWith(global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.LengthDescComparer.LengthDescComparerInstance, new string[]{"상하_상승", "상하_하강", "배출완료", "하강", "상승", "전진", "후진", "열림", "닫힘", "담힘", "투입", "배출", "픽업", "스톱퍼", "회전", "원점", "감지", "정지", "기동", "잠김", "상승단", "하강단", "알람", "과부하", "ON", "OFF", "RES", "RESET"});

        /// <summary>
        /// Each keyword is paired with its underscore-prefixed form, such as ("ON", "_ON"), so a
        /// match must follow an underscore.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Tuple<string, string>[] KoreanApiNeedlePairs = global::System.Array.ConvertAll(global::Melronor.PlcReverse.Ingestion.LSXGTAdapter.koreanApiKeywords, (string word) => new global::System.Tuple<string, string>(word, "_" + word));

        /// <summary>
        /// "OUTP" is listed before "OUT", so it is tested first by StripOutputMarkers.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string[] OutputMarkerList = new string[]{"솔레노이드", "SOL", "CMD", "MV", "OUTP", "OUT"};
    }
}
