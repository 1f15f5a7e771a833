/*
 * Turns a free-text goal into an edit proposal for an SdfDocument, and provides helpers that find
 * work references inside a text segment. tryApplyRelationGoal tests the goal against three
 * patterns. It checks the guard-statement form before the relation and mutex forms, then passes
 * the regex matches to the propose methods. SelectNonOverlappingMatches builds on
 * FindWorkNameMatches: it groups and sorts the raw hits, then picks spans greedily from left to
 * right. IsWorkListText decides whether the text between two names is only a list connector. None
 * of these methods keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.PlcReverse;
using Melronor.Runtime;
using Melronor.Export.Abstractions;
using Melronor.Export.Electrical;
using Melronor.Export.Registry;

namespace Melronor.Host
{
    public static partial class HostProposeEngine
    {
        /// <summary>
        /// Returns Ok(None) when the goal fits no pattern. Ok(Some) or Error results come from the
        /// propose method that handles the match.
        /// </summary>
        public static FSharpResult<FSharpOption<global::System.Tuple<SdfDocument, string>>, global::System.Tuple<string, string>>
            tryApplyRelationGoal(SdfDocument sdf, FSharpOption<string> goalOpt)
        {
            // A None option (null in F#) becomes the empty string, which matches no pattern and so
            // yields Ok(None).
            string goal = (goalOpt == null ? "" : goalOpt.Value).Trim();
            // Relation form: two names, an operator (<|>, =|>, =>, |> or >), an optional 연결, then
            // the action word 추가 or 삭제 with an optional polite ending and final punctuation.
            var relWorkRx = new System.Text.RegularExpressions.Regex("^\\s*([A-Za-z_가-힣][A-Za-z0-9_가-힣.]*)\\s*(<\\|>|=\\|>|=>|\\|>|>)\\s*([A-Za-z_가-힣][A-Za-z0-9_가-힣.]*)\\s*(?:연결\\s*)?(추가|삭제)\\s*(?:해\\s*줘|해\\s*주세요|해주세요)?[.!]?\\s*$");
            // Mutex form: two names joined by a conjunction particle, then an interlock or
            // mutual-exclusion word before the same action words.
            var mutexWorkRx = new System.Text.RegularExpressions.Regex("^\\s*([A-Za-z_가-힣][A-Za-z0-9_가-힣.]*)\\s*(?:와|과|및|하고)\\s*([A-Za-z_가-힣][A-Za-z0-9_가-힣.]*)\\s*(?:사이에?\\s*)?(?:대칭\\s*)?(?:상호배타|상호배제|인터록|인터락)\\s*(추가|삭제)\\s*(?:해\\s*줘|해\\s*주세요|해주세요)?[.!]?\\s*$");
            // Guard form: a name followed by 에 and the interlock keyword, then a condition and an
            // optional quoted message before the action word. The condition is either
            // parenthesised text without ';' or quotes, or a single comparison against true, false
            // or a number.
            var guardStmtRx = new System.Text.RegularExpressions.Regex("^\\s*([A-Za-z_가-힣][A-Za-z0-9_가-힣.]*)\\s*에\\s*(?:안전\\s*)?(?:interlock|인터록|인터락)\\s+(\\([^;\"]+\\)|[A-Za-z_가-힣][A-Za-z0-9_.가-힣]*\\s*(?:=|<>|<=|>=|<|>)\\s*(?:true|false|-?\\d+(?:\\.\\d+)?))(?:\\s+\"([^\"]*)\")?\\s*(추가|삭제)\\s*(?:해\\s*줘|해\\s*주세요|해주세요)?[.!]?\\s*$");
            var mGuard = guardStmtRx.Match(goal);
            // The guard form is tested first, so a guard match never reaches the relation and
            // mutex checks.
            if (mGuard.Success)
            {
                // The comparison is ordinal, so the version text must equal "ds2/v2" exactly,
                // including case.
                if (!global::System.String.Equals(sdf.LanguageVersion, "ds2/v2", global::System.StringComparison.Ordinal))
                    return FSharpResult<FSharpOption<global::System.Tuple<SdfDocument, string>>, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>("DS2-E029", "The 'interlock' guard statement requires 'ds2 v2;'."));
                return HostProposeEngine.proposeGuardStatement(sdf, mGuard, null);
            }
            var mRel = relWorkRx.Match(goal);
            var mMutex = mutexWorkRx.Match(goal);
            if (!mRel.Success && !mMutex.Success)
                return FSharpResult<FSharpOption<global::System.Tuple<SdfDocument, string>>, global::System.Tuple<string, string>>.NewOk(null);
            // Both matches are passed as they are, even when only one of them succeeded.
            return HostProposeEngine.proposeRelationStatement(sdf, mRel, mMutex, null);
        }

        // Returns each (entry, end offset, length, field order, matched text) for case-insensitive
        // token-boundary occurrences of a work's name, station, task or label inside `seg`.
        internal static FSharpList<global::System.Tuple<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>, int, int, int, string>>
            FindWorkNameMatches(FSharpList<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>> allWorkEntries, string seg)
        {
            var raw = new global::System.Collections.Generic.List<global::System.Tuple<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>, int, int, int, string>>();
            var entries = allWorkEntries;
            var tl = entries.TailOrNull;
            // TailOrNull is null only on the empty list, so this loop visits each entry once;
            // entries and tl advance together at the bottom.
            while (tl != null)
            {
                var hd = entries.HeadOrDefault;
                var kv = hd.Item3;     // WorkDecl
                var rawLabelLit = hd.Item5;
                var rawTaskLit = hd.Item4;
                var rawStationLit = hd.Item6;
                // Candidates are listed as label (4), task (3), station (2), name (1). DistinctBy
                // keeps the first element for each key, so on a collision the earlier,
                // higher-order field is the one kept.
                var tests = ListModule.DistinctBy(HostProposeEngine.SecondItemSelector.Instance, FSharpList<global::System.Tuple<int, string>>.Cons(
                    new global::System.Tuple<int, string>(4, rawLabelLit),
                    FSharpList<global::System.Tuple<int, string>>.Cons(
                        new global::System.Tuple<int, string>(3, rawTaskLit),
                        FSharpList<global::System.Tuple<int, string>>.Cons(
                            new global::System.Tuple<int, string>(2, rawStationLit),
                            FSharpList<global::System.Tuple<int, string>>.Cons(
                                new global::System.Tuple<int, string>(1, kv.Name),
                                global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, string>>.Empty)))));
                var tl2 = tests;
                var hd2Tail = tl2.TailOrNull;
                while (hd2Tail != null)
                {
                    var pair = tl2.HeadOrDefault;
                    int fieldOrder = pair.Item1;
                    string needle = pair.Item2;
                    // Null or empty fields are skipped, so an unset label produces no hits.
                    if (!global::System.String.IsNullOrEmpty(needle))
                    {
                        int i = 0;
                        // The loop stops once too few characters remain for the needle; a miss
                        // sets i past this bound to end the loop.
                        while (i <= seg.Length - needle.Length)
                        {
                            int idx = seg.IndexOf(needle, i, global::System.StringComparison.OrdinalIgnoreCase);
                            if (idx < 0) { i = seg.Length + 1; continue; }
                            char prev = idx > 0 ? seg[idx-1] : '\0';
                            // The left boundary uses Char.IsLetterOrDigit, so any Unicode letter
                            // before the needle, including Hangul, rejects the hit.
                            bool leftOk2 = (idx == 0) || (!(global::System.Char.IsLetterOrDigit(prev) || prev == '_' || prev == '.'));
                            int endIdx = idx + needle.Length;
                            char next = endIdx < seg.Length ? seg[endIdx] : '\0';
                            // The right boundary rejects only ASCII letters and digits plus '_'
                            // and '.', so a Hangul particle may follow. In "Press와", "Press" ends
                            // at 5 and the next character is '와', so the hit is kept; "Presser" is
                            // rejected.
                            bool rightOk = (endIdx >= seg.Length) || (!new[]{'_','.'}.Contains(next) && !global::System.Char.IsAsciiLetterOrDigit(next));
                            if (leftOk2 && rightOk)
                            {
                                // Stores the end offset, not the start; the start is end minus
                                // length. The stored text is the field value, whose casing may
                                // differ from seg.
                                raw.Add(new global::System.Tuple<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>, int, int, int, string>(hd, endIdx, needle.Length, fieldOrder, needle));
                            }
                            // Advancing by one character lets overlapping occurrences of the same
                            // needle be found.
                            i = idx + 1;
                        }
                    }
                    tl2 = hd2Tail;
                    hd2Tail = tl2.TailOrNull;
                }
                entries = tl;
                tl = entries.TailOrNull;
            }
            return global::Microsoft.FSharp.Collections.SeqModule.ToList(raw);
        }

        // `true` iff the between-text is not blank, holds no relation operator, and
        // contains only list connectors (commas, and, etc.) and work-kind words.
        internal static bool IsWorkListText(string betweenText)
        {
            if (string.IsNullOrWhiteSpace(betweenText)) return false;
            if (HostProposeEngine.ContainsRelationOperator(betweenText)) { return false; }
            // Whitespace, quotes, backticks and brackets are stripped first. So " and " becomes
            // "and" and passes, while "works" alone fails because at least one connector is
            // required.
            string lowered = betweenText.ToLowerInvariant();
            return System.Text.RegularExpressions.Regex.IsMatch(System.Text.RegularExpressions.Regex.Replace(lowered, "[\\s'\"`()\\[\\]{}]", ""), "^(?:works?|작업들?|공정|스테이션|태스크)*(?:,|와|과|및|하고|이랑|랑|그리고|/|&|·|\\+|and)+(?:works?|작업들?|공정|스테이션|태스크)*$");
        }

        // Groups the name matches in `seg` and keeps those that do not overlap an earlier pick.
        internal static FSharpList<global::System.Tuple<int, int, int, int, string, FSharpList<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>>>
            SelectNonOverlappingMatches(FSharpList<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>> allWorkEntries, string seg)
        {
            // Hits pass through ShiftTier, are grouped by PairSelector, summarised by TierSummary
            // and sorted by RotateBounds. The greedy pick below depends on that sort order.
            var ordered = ListModule.SortBy(HostProposeEngine.RotateBounds.Instance,
                ListModule.Map(HostProposeEngine.TierSummary.Instance,
                    ListModule.GroupBy(HostProposeEngine.PairSelector.Instance,
                        ListModule.Map(HostProposeEngine.ShiftTier.Instance, HostProposeEngine.FindWorkNameMatches(allWorkEntries, seg)))));
            var picked = new global::System.Collections.Generic.List<global::System.Tuple<int, int, int, int, string, FSharpList<global::System.Tuple<string, FSharpOption<string>, WorkDecl, string, string, string>>>>();
            // Starting at -1 means the first hit is always picked.
            int lastEnd = -1;
            var rest = ordered;
            var restTail = rest.TailOrNull;
            while (restTail != null)
            {
                var hit = rest.HeadOrDefault;
                int start = hit.Item1;
                int end = hit.Item2;
                // A span may start exactly where the last picked one ends. With ordered hits
                // (0,5), (3,8), (5,9), the first and third are kept and (3,8) is dropped.
                if (start >= lastEnd)
                {
                    picked.Add(hit);
                    lastEnd = end;
                }
                rest = restTail;
                restTail = rest.TailOrNull;
            }
            return global::Microsoft.FSharp.Collections.SeqModule.ToList(picked);
        }
    }
}
