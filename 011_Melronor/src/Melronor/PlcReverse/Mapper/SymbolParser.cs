/*
 * Splits a PLC tag symbol on underscores into flow, work, device, API, call and display texts,
 * guided by a CompiledCfg that holds token sets and a split depth. parseK turns away null or empty
 * input and passes everything else to ParseCore. ParseCore takes the flow from extractFlowEx,
 * drops the flow token, strips I/O tokens with RemoveIoTokens, peels a suffix token off as the
 * API, moves extra device tokens through SplitDevicePath, and builds the display text with
 * JoinNonDisplayParts. The regexes and the empty result are shared statics from SymbolDefaults.
 * Parsed records compare, equate and hash over all six texts with ordinal string rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Mapper;

// =========================================================================
// SymbolParser — 심볼 → Parsed { flow; work; device; api; call; display }
// =========================================================================

/// <summary>
/// parseK() + 보조 함수, 분해 결과(Parsed) 와 미리 계산한 설정(CompiledCfg).
/// </summary>
[Microsoft.FSharp.Core.RequireQualifiedAccess]
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class SymbolParser {
    // 숫자 FB 인스턴스(#201_10M) / Sxx_ 스테이션(S62_...) 정규식. 1회 컴파일해 공유한다.
    internal static Regex rxFlowNumeric => SymbolDefaults.FlowNumericPattern;

    /// <summary>
    /// Both patterns anchor at the start and need '_' or the end of the string after the match. The
    /// station pattern ignores case, but its group keeps the original casing, so "s62_X" gives flow
    /// "s62".
    /// </summary>
    internal static Regex rxFlowStation => SymbolDefaults.FlowStationPattern;

    /// <summary>빈값 — Flow/Work/Device/Api/Call/Display 전부 ""</summary>
    public static Parsed empty => SymbolDefaults.EmptyParsed;

    /// <summary>
    /// (flow, 인스턴스 여부) 튜플.
    /// 숫자 FB 인스턴스면 ("#201", true), 스테이션 플로우면 ("S62", true),
    /// 첫 글자 뒤에 언더스코어가 있으면 (첫 token, false), 없으면 (sym, false).
    /// </summary>
    internal static Tuple<string, bool> extractFlowEx(string sym) {
        // Regex.Match throws on null, and parseK keeps null out of this path. The numeric pattern
        // takes three or four digits with an optional '#', and the result always gets '#'. So
        // "201_X" and "#201_X" both give ("#201", true), while "12345_X" fails because a fifth
        // digit follows.
        var m = rxFlowNumeric.Match(sym);
        if (m.Success) return Tuple.Create("#" + m.Groups[1].Value, true);
        var m2 = rxFlowStation.Match(sym);
        if (m2.Success) return Tuple.Create(m2.Groups[1].Value, true);
        // As a fallback, idx > 0 keeps the text before the first '_', so "PUMP_RUN" gives "PUMP".
        // A leading '_' (idx 0) or no '_' (idx -1) returns the whole symbol, and an empty symbol
        // gives "".
        int idx = sym.IndexOf('_');
        string flow_ = sym.Length == 0 ? "" : (idx > 0 ? sym.Substring(0, idx) : sym);
        return Tuple.Create(flow_, false);
    }

    /// <summary>
    /// '_' 로 나눈 토큰 중 displaySet 에 없는 것만 다시 '_' 로 잇는다.
    /// 남는 토큰이 없으면 원문을 그대로 돌려준다.
    /// </summary>
    internal static string JoinNonDisplayParts(HashSet<string> displaySet, string s, Microsoft.FSharp.Core.Unit unitVar) {
        // Walks the string once and treats each '_' and the end position (i == n) as a token
        // boundary, so the last token is flushed even with no trailing separator.
        int n = s.Length;
        var sb = new StringBuilder(n);
        int start = 0;
        bool first = true;
        for (int i = 0; i <= n; i++) {
            if (i == n || s[i] == '_') {
                Microsoft.FSharp.Core.FSharpOption<int> st = Microsoft.FSharp.Core.FSharpOption<int>.Some(start);
                int en = i - 1;
                // tok spans start through i-1. When two separators are adjacent or the string ends
                // with '_', start passes en and the token is empty.
                string tok = (Math.Max(st.Value, 0) > Math.Min(en, s.Length - 1))
                    ? string.Empty
                    : s.Substring(Math.Max(st.Value, 0), Math.Min(en, s.Length - 1) - Math.Max(st.Value, 0) + 1);
                // Empty tokens are dropped, so "A__B" comes out as "A_B". Membership uses the
                // set's own comparer, which decides case sensitivity.
                if (!string.Equals(tok, "") && !displaySet.Contains(tok)) {
                    if (!first) sb.Append('_');
                    sb.Append(tok);
                    first = false;
                }
                start = i + 1;
            }
        }
        // If first is still true, no token survived (for example set {"CMD"} and s "CMD"), and the
        // input comes back unchanged instead of "". Otherwise "S62_CYL_CMD" becomes "S62_CYL".
        return first ? s : sb.ToString();
    }

    /// <summary>
    /// 토큰 양끝의 '_' 를 떼고 대소문자 무시(OrdinalIgnoreCase) 세트로 JoinNonDisplayParts 를 호출한다.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    public static string applyDisplayRemoveTest(string[] tokens, string s) {
        // Because of the trimming, a token given as "_CMD_" matches "CMD". The OrdinalIgnoreCase
        // set also removes "cmd".
        return JoinNonDisplayParts(new HashSet<string>(tokens.Select(t => t.Trim('_')), StringComparer.OrdinalIgnoreCase), s, null);
    }

    /// <summary>
    /// device 의 앞 depth 개 토큰과, depth 이후의 device 토큰에 api 토큰을 이어 붙인 배열로 나눈다.
    /// </summary>
    internal static System.Tuple<string[], string[]> SplitDevicePath(int depth, string[] device, string[] api, int deviceLen, Microsoft.FSharp.Core.Unit unitVar) {
        // The head is the first min(depth, device.Length) tokens. With a depth of 0 or less, n is
        // 0 and the head is empty.
        int max = depth - 1;
        int len = device.Length;
        int end = Math.Min(max, len - 1);
        int n = Math.Max(end - 0 + 1, 0);
        var a = new string[n];
        if (n - 1 >= 0) Array.Copy(device, 0, a, 0, n);

        // The tail is the device tokens from depth up to deviceLen, then every API token.
        // deviceLen must lie between depth and device.Length, or the allocation or copy throws;
        // ParseCore passes device.Length only when it exceeds depth. Example: depth 2, device
        // [A,B,C,D] and api [ON] give [A,B] and [C,D,ON].
        int startIdx = depth;
        int parsedLen = deviceLen - depth;
        int apiLen = api.Length;
        var c = new string[Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<string>(parsedLen + apiLen).Length];
        Array.Copy(device, startIdx, c, 0, parsedLen);
        Array.Copy(api, 0, c, parsedLen, apiLen);
        return new Tuple<string[], string[]>(a, c);
    }

    /// <summary>
    /// ioSet 에 든 토큰을 뺀 나머지 토큰 배열을 돌려준다.
    /// </summary>
    internal static string[] RemoveIoTokens(HashSet<string> ioSet, string[] parts, Microsoft.FSharp.Core.Unit unitVar) {
        // Copies the kept tokens into a buffer the size of the input, counting them in i, then
        // trims it to exactly i entries. Order is kept. An empty input, or one made only of I/O
        // tokens, gives an empty array.
        int i = 0;
        var buf = new string[Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<string>(parts.Length).Length];
        for (int idx = 0; idx < parts.Length; idx++) {
            var tok = parts[idx];
            if (ioSet.Contains(tok)) continue;
            buf[i] = tok;
            i++;
        }
        int copyLen = i - 1 >= 0 ? i - 1 + 1 - 0 : 0;
        var r = new string[Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<string>(copyLen).Length];
        if (r.Length - 1 >= 0) Array.Copy(buf, 0, r, 0, r.Length);
        return r;
    }

    /// <summary>
    /// Public entry point. A null or empty symbol writes a warning to standard error and returns
    /// the shared all-empty Parsed rather than throwing, so callers get the same instance each
    /// time. Any other symbol goes to ParseCore.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    public static Parsed parseK(CompiledCfg cc, string symbol) {
        if (string.IsNullOrEmpty(symbol)) {
            Console.Error.WriteLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<
                string,
                Microsoft.FSharp.Core.Unit,
                string,
                string>("[SymbolParser] parseK: 빈/null 심볼 입력 → empty Parsed 반환 (노드 누락 가능, XGK/XGB 태그명 확인 필요)")));
            return empty;
        }
        return ParseCore(cc, symbol, null);
    }

    /// <summary>
    /// Splits a symbol: the flow (extractFlowEx; an instance or station flow token is dropped from
    /// the rest), the I/O tokens removed, a trailing suffix token as the API, the device split at
    /// the configured depth with the overflow joined to the API (SplitDevicePath); work is the
    /// flow, call is "device.api", display is the symbol without display tokens.
    /// </summary>
    internal static Parsed ParseCore(CompiledCfg cc, string symbol, Microsoft.FSharp.Core.Unit unitVar) {
        // RemoveEmptyEntries drops the empty pieces left by doubled, leading or trailing '_', so
        // "S62__CYL_" splits into [S62, CYL].
        Tuple<string, bool> flowEx = extractFlowEx(symbol);
        string flow = flowEx.Item1;
        string[] tokens = symbol.Split('_', StringSplitOptions.RemoveEmptyEntries);
        // The first token is dropped as the flow when extractFlowEx matched an instance or
        // station, or when it equals the fallback flow. A one-token symbol keeps its token. For
        // "PUMP_RUN", flow is "PUMP" and tokens become [RUN].
        if (tokens.Length > 1 && (flowEx.Item2 || string.Equals(tokens[0], flow.TrimStart('#'), StringComparison.Ordinal)))
            tokens = tokens.Skip(1).ToArray();
        // I/O tokens are removed only after the flow token is handled, and the flow text was
        // already taken from the raw symbol, so removal here never changes Flow.
        tokens = RemoveIoTokens(cc.ioTokenSet, tokens, null);
        // A last token in suffixTokenSet becomes the API only when at least two tokens remain, so
        // a lone [ON] stays the device. Example: [CYL, ON] with ON as a suffix gives device [CYL]
        // and api [ON].
        string[] api = tokens.Length > 1 && cc.suffixTokenSet.Contains(tokens[^1]) ? new[] { tokens[^1] } : Array.Empty<string>();
        string[] device = tokens.Take(tokens.Length - api.Length).ToArray();
        // Splitting happens only with a positive depth and more device tokens than that depth.
        // With depth 1, device [A,B,C] and api [ON] become [A] and [B,C,ON].
        if (cc.splitDepthValue > 0 && device.Length > cc.splitDepthValue) {
            Tuple<string[], string[]> split = SplitDevicePath(cc.splitDepthValue, device, api, device.Length, null);
            device = split.Item1;
            api = split.Item2;
        }
        string deviceText = string.Join("_", device);
        string apiText = string.Join("_", api);
        // The '.' joins device and API only when an API exists. The example above gives call
        // "A.B_C_ON", and [CYL] with [ON] gives "CYL.ON". With no API, call equals the device
        // text.
        string call = apiText.Length == 0 ? deviceText : deviceText + "." + apiText;
        // Work gets the same flow text. Display is built from the original symbol, so flow, I/O
        // and suffix tokens stay in it unless they are also in displayTokenSet.
        return new Parsed(flow, flow, deviceText, apiText, call, JoinNonDisplayParts(cc.displayTokenSet, symbol, null));
    }

    /// <summary>Work 이후 필드(Work/Device/Api/Call/Display)를 순서대로 서수 비교한다.</summary>
    internal static int CompareTrailingFields(Parsed left, Parsed right, Microsoft.FSharp.Core.Unit unitVar) {
        // Comparison is ordinal by UTF-16 code unit, not culture-aware. string.CompareOrdinal
        // orders null before any string, so null fields do not throw. The caller compares Flow
        // first.
        int result = string.CompareOrdinal(left.workText, right.workText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.deviceText, right.deviceText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.apiText, right.apiText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.callText, right.callText);
        if (result != 0) return result;
        return string.CompareOrdinal(left.displayText, right.displayText);
    }

    /// <summary>IComparer 를 받는 비교 경로용. Work 이후 필드를 순서대로 서수 비교한다.</summary>
    internal static int CompareTrailingOrdinal(Parsed left, Parsed right, Microsoft.FSharp.Core.Unit unitVar) {
        // Uses the same field order as CompareTrailingFields and serves the IComparer overload of
        // CompareTo, so both compare paths sort alike.
        int result = string.CompareOrdinal(left.workText, right.workText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.deviceText, right.deviceText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.apiText, right.apiText);
        if (result != 0) return result;
        result = string.CompareOrdinal(left.callText, right.callText);
        if (result != 0) return result;
        return string.CompareOrdinal(left.displayText, right.displayText);
    }

    /// <summary>Display → Flow 순으로 모든 필드를 섞어 해시를 만든다.</summary>
    internal static int HashTrailingFields(Parsed value, Microsoft.FSharp.Core.Unit unitVar) {
        // Null fields hash to 0, so a Parsed built with null texts can still be hashed.
        static int StringHash(string s) => s == null ? 0 : s.GetHashCode();

        // Folds the fields from display back to flow. Each step adds a fixed constant, the field
        // hash and shifted copies of the running hash. Every field that Equals checks feeds the
        // hash, so equal records get equal hashes. string.GetHashCode can differ between processes
        // on .NET Core, so the result is for in-memory use.
        int hash = 0;
        hash = -1640531527 + (StringHash(value.displayText) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (StringHash(value.callText) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (StringHash(value.apiText) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (StringHash(value.deviceText) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (StringHash(value.workText) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (StringHash(value.flowText) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>심볼 분해 결과 레코드.</summary>
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Parsed : IEquatable<Parsed>, IStructuralEquatable, IComparable<Parsed>, IComparable, IStructuralComparable {
        /// <summary>
        /// Backing texts for the Flow through Display properties. ParseCore never stores null here,
        /// but the public constructor stores whatever it is given.
        /// </summary>
        internal string flowText;
        internal string workText;
        internal string deviceText;
        internal string apiText;
        internal string callText;
        internal string displayText;

        public Parsed(string flow, string work, string device, string api, string call, string display) {
            flowText = flow; workText = work; deviceText = device; apiText = api; callText = call; displayText = display;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Flow => flowText;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Work => workText;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Device => deviceText;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Api => apiText;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string Call => callText;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string Display => displayText;

        /// <summary>
        /// %+A prints the record with its field names through F# formatting.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Parsed, string>>(
                new PrintfFormat<FSharpFunc<Parsed, string>, Unit, string, string, Parsed>("%+A")).Invoke(this);

        /// <summary>
        /// Sorts by Flow, then Work, Device, Api, Call and Display, all ordinally. Any instance
        /// sorts after null.
        /// </summary>
        public int CompareTo(Parsed obj) {
            if (obj == null) return 1;
            int result = string.CompareOrdinal(flowText, obj.flowText);
            if (result != 0) return result;
            return SymbolParser.CompareTrailingFields(this, obj, null);
        }

        public int CompareTo(object obj) {
            // A non-Parsed argument makes the cast throw InvalidCastException. Null casts fine and
            // compares as less.
            return CompareTo((Parsed)obj);
        }

        public int CompareTo(object obj, IComparer comp) {
            var other = (Parsed)obj;
            if (other == null) return 1;
            int result = string.CompareOrdinal(flowText, other.flowText);
            if (result != 0) return result;
            return SymbolParser.CompareTrailingOrdinal(this, other, null);
        }

        /// <summary>
        /// Hashes all six fields through HashTrailingFields, the same fields that Equals compares.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            return SymbolParser.HashTrailingFields(this, null);
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Delegates to the ordinal Equals below, so any comparer passed here gives the same result
        /// as plain Equals.
        /// </summary>
        public bool Equals(Parsed obj, IEqualityComparer comp) {
            return Equals(obj);
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            var other = obj as Parsed;
            if (other != null) return Equals(other, comp);
            return false;
        }

        /// <summary>
        /// string.Equals on two strings is ordinal and case-sensitive, so records with "CYL" and
        /// "cyl" differ.
        /// </summary>
        public bool Equals(Parsed obj) {
            if (obj == null) return false;
            return string.Equals(flowText, obj.flowText)
                && string.Equals(workText, obj.workText)
                && string.Equals(deviceText, obj.deviceText)
                && string.Equals(apiText, obj.apiText)
                && string.Equals(callText, obj.callText)
                && string.Equals(displayText, obj.displayText);
        }

        /// <summary>
        /// A non-Parsed or null argument is simply unequal rather than a cause of an exception.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as Parsed;
            if (other != null) return Equals(other);
            return false;
        }
    }

    /// <summary>
    /// 1회 계산해 두는 파서 설정 (io/suffix/display 토큰 세트와 분할 깊이).
    /// </summary>
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class CompiledCfg : IEquatable<CompiledCfg>, IStructuralEquatable {
        /// <summary>
        /// Each set's own comparer decides case sensitivity for I/O, suffix and display matching in
        /// ParseCore and JoinNonDisplayParts. A splitDepthValue of 0 or less turns off
        /// SplitDevicePath.
        /// </summary>
        internal HashSet<string> ioTokenSet;
        internal HashSet<string> suffixTokenSet;
        internal HashSet<string> displayTokenSet;
        internal int splitDepthValue;

        public CompiledCfg(HashSet<string> ioSet, HashSet<string> suffSet, HashSet<string> displaySet, int splitDepth) {
            ioTokenSet = ioSet; suffixTokenSet = suffSet; displayTokenSet = displaySet; splitDepthValue = splitDepth;
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public HashSet<string> IoSet => ioTokenSet;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public HashSet<string> SuffSet => suffixTokenSet;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public HashSet<string> DisplaySet => displayTokenSet;
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int SplitDepth => splitDepthValue;

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CompiledCfg, string>>(
                new PrintfFormat<FSharpFunc<CompiledCfg, string>, Unit, string, string, CompiledCfg>("%+A")).Invoke(this);

        /// <summary>
        /// HashSet has no structural hash, so the F# generic hash falls back to each set's object
        /// hash. This hash stays consistent with the equality below.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            int hash = 0;
            hash = -1640531527 + (splitDepthValue + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, displayTokenSet) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, suffixTokenSet) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, ioTokenSet) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The F# generic equality compares the sets through their Equals, which is reference-based
        /// for HashSet. Two configs built from separate sets with the same contents are therefore
        /// not equal.
        /// </summary>
        public bool Equals(CompiledCfg obj, IEqualityComparer comp) {
            if (obj == null) return false;
            return LanguagePrimitives.GenericEqualityWithComparer(comp, ioTokenSet, obj.ioTokenSet)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, suffixTokenSet, obj.suffixTokenSet)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, displayTokenSet, obj.displayTokenSet)
                && splitDepthValue == obj.splitDepthValue;
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            var other = obj as CompiledCfg;
            if (other != null) return Equals(other, comp);
            return false;
        }

        /// <summary>
        /// The ER form differs from the comparer form only for floating-point values, so for these
        /// fields it agrees with Equals(obj, comp).
        /// </summary>
        public bool Equals(CompiledCfg obj) {
            if (obj == null) return false;
            return LanguagePrimitives.GenericEqualityER(ioTokenSet, obj.ioTokenSet)
                && LanguagePrimitives.GenericEqualityER(suffixTokenSet, obj.suffixTokenSet)
                && LanguagePrimitives.GenericEqualityER(displayTokenSet, obj.displayTokenSet)
                && splitDepthValue == obj.splitDepthValue;
        }

        public override bool Equals(object obj) {
            var other = obj as CompiledCfg;
            if (other != null) return Equals(other);
            return false;
        }
    }
}
