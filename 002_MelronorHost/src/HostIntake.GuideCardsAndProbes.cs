/*
 * Works out the intake verdict and next action from a check result, flags timeline lane pairs
 * whose relation disagrees with the call order in the source, and pulls cards and self-check
 * questions out of the kit guide. Guide extraction runs on lazily loaded guide text plus a line
 * and heading-level index. guideSection cuts out one heading's section, which fullCard trims and
 * kitSelfCheck parses into questions. decide returns a (verdict, action, questions) triple, and
 * nextCalls turns an action into a suggested probe call with placeholder arguments.
 * CheckTimelineOrder appends to the caller's findings list and seen-pair set, so those are shared
 * across calls within one check.
 */
namespace Melronor.Host;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

/// <summary>
/// HostIntake — 인테이크 판정 계약: 관찰표와 원문 대조 결과로 다음 동작을 정하고,
/// 키트 설명서에서 카드·확인문항을 추출한다.
/// </summary>
public static partial class HostIntake
{
    // 관찰표가 두 항목 사이에 합의한 시간 관계.
    internal static FSharpOption<Relation> FindStatedRelation(Sheet sheet, string kx, string ky)
    {
        // The result is an F# option, so null here means the sheet states no relation for the
        // pair.
        return statedRelation(sheet, kx, ky);
    }

    internal static bool IsContainedIn(Sheet sheet, string kx, string ky)
    {
        return containedIn(sheet, kx, ky);
    }

    // 작업(및 호출 인덱스)이 원문에서 놓인 줄.
    internal static int ResolveWorkIndex(AuthoringWork[] authWorks, Dictionary<string, IrWork> workById, string w, int i)
    {
        // The Dictionary indexer throws KeyNotFoundException when w is not a known work id.
        var work = workById[w];
        // A negative index means the work itself rather than one of its calls, so the work's own
        // authoring line is used.
        if (i < 0)
        {
            return FindAuthoringLine(authWorks, work);
        }
        // If no call binding matches index i, this falls back to the work's line, so a stale index
        // still yields a line.
        var call = ListModule.TryFind<IrCallSpec>(new CallIndexMatcher(i), work.CallBindings);
        return (call is not null) ? FindCallLine(authWorks, work, call.Value) : FindAuthoringLine(authWorks, work);
    }

    // 시간축 두 레인의 관계가 원문 호출 순서와 어긋나면 A511/A512 를 남긴다.
    internal static void CheckTimelineOrder(IntakeRules r, Sheet sheet, FSharpFunc<string, string> e, AuthoringWork[] authWorks, Dictionary<string, IrWork> workById, List<Finding> found, FSharpMap<string, FSharpList<string>> forward, Dictionary<string, HashSet<string>> reachable, HashSet<Tuple<string, string>> seenPairs, Lane[] lanes, Dictionary<int, Tuple<string, int>> site, int i, int j, Relation rel)
    {
        var a = lanes[i];
        var b = lanes[j];
        var hasA = site.TryGetValue(i, out var siteA);
        var hasB = site.TryGetValue(j, out var siteB);
        // A lane with no recorded site (work id, call index) has no place in the source to
        // compare, so the pair is skipped without a finding.
        if (!hasA || !hasB)
        {
            return;
        }
        // Lanes with the same key, lanes whose works are in different systems, and pairs the sheet
        // marks as contained are not order-checked; containment is only tested with a's key first.
        if (string.Equals(a.Key, b.Key)
            || !string.Equals(workById[siteA.Item1].SystemName, workById[siteB.Item1].SystemName)
            || IsContainedIn(sheet, a.Key, b.Key))
        {
            return;
        }
        var stated = FindStatedRelation(sheet, a.Key, b.Key);
        // F# options compare by value, so a sheet that already states exactly the timeline
        // relation produces no finding.
        if (Equals(stated, FSharpOption<Relation>.Some(rel)))
        {
            return;
        }
        // The key pairs each lane key with its lane index, and the tuple is ordered, so (x@1, y@2)
        // and (y@2, x@1) count as different pairs. Add returns false for a pair already seen, so
        // each ordered pair is reported at most once per shared set.
        if (!seenPairs.Add(Tuple.Create(a.Key + "@" + i.ToString(CultureInfo.InvariantCulture), b.Key + "@" + j.ToString(CultureInfo.InvariantCulture))))
        {
            return;
        }
        // The extra note is only added when the sheet states some relation that differs from the
        // timeline's.
        var note = (stated is not null) ? " — 관찰표 calls·order 도 시간축과 다르다: 관찰표를 시간축대로(TL-2·TL-5) 고친 뒤 원문을 고친다" : "";
        // Before means a's call site must reach b's in the forward graph; if it does, the source
        // already has the order.
        if (rel.IsBefore)
        {
            if (IsReachable(workById, forward, reachable, siteA.Item1, siteA.Item2, siteB.Item1, siteB.Item2))
            {
                return;
            }
            var line = ResolveWorkIndex(authWorks, workById, siteB.Item1, siteB.Item2);
            // When b reaches a, the message adds that the source has the order reversed.
            var reversed = IsReachable(workById, forward, reachable, siteB.Item1, siteB.Item2, siteA.Item1, siteA.Item2) ? "(원문은 거꾸로다)" : "";
            AddFinding(r, found, "A511", rowPath(b.Row), line,
                $"시간축 {e.Invoke(a.Axis.SourceId)} 에서 {e.Invoke(a.Key)} 가 {e.Invoke(b.Key)} 보다 먼저 끝나는데 원문에 {e.Invoke(a.Key)} → {e.Invoke(b.Key)} 순서가 없다{reversed}{note}",
                "시간축 순서대로 호출 DAG 의 '>' 나 작업 사슬 '=>' 로 잇는다(TL-2·TL-5)", null);
        }
        else if (rel.IsParallel)
        {
            var aThenB = IsReachable(workById, forward, reachable, siteA.Item1, siteA.Item2, siteB.Item1, siteB.Item2);
            // Parallel lanes must not be chained either way, so a finding is made only when one
            // site reaches the other. Relations other than Before and Parallel never produce a
            // finding.
            if (!aThenB && !IsReachable(workById, forward, reachable, siteB.Item1, siteB.Item2, siteA.Item1, siteA.Item2))
            {
                return;
            }
            // The message shows the direction that actually exists; if both directions reach, a →
            // b is shown.
            var first = aThenB ? a.Key : b.Key;
            var second = aThenB ? b.Key : a.Key;
            // Both findings point at b's site line and b's sheet row.
            var line = ResolveWorkIndex(authWorks, workById, siteB.Item1, siteB.Item2);
            AddFinding(r, found, "A512", rowPath(b.Row), line,
                $"시간축 {e.Invoke(a.Axis.SourceId)} 에서 겹치는 {e.Invoke(a.Key)} 와 {e.Invoke(b.Key)} 를 원문이 직렬로 묶었다({e.Invoke(first)} → {e.Invoke(second)}){note}",
                "같은 시작 묶음은 한 단계 '(a, b)' 로 쓰고, 겹치는 작업은 서로 잇지 않는다(TL-5)", null);
        }
    }

    internal static FSharpList<string> resultKeys
    {
        get
        {
            return global::Serialization.IntakeConstants.ReportFieldNames;
        }
    }

    internal static void recordOmitted(List<Tuple<string, int>> omitted, string path, int count)
    {
        // Aggregate omission evidence by source path instead of repeating entries.
        var idx = omitted.FindIndex(b => string.Equals(b.Item1, path, StringComparison.Ordinal));
        if (idx >= 0)
        {
            // Tuples are immutable, so the entry is replaced in place to keep its position. For
            // example, ("a.md", 2) followed by ("a.md", 3) leaves a single ("a.md", 5).
            omitted[idx] = Tuple.Create(path, omitted[idx].Item2 + count);
            return;
        }
        omitted.Add(Tuple.Create(path, count));
    }

    internal static Lazy<byte[]> kitGuideBytes
    {
        get
        {
            return global::Serialization.IntakeConstants.LazyTemplateBytes;
        }
    }

    public static Lazy<string> kitGuideSha256
    {
        get
        {
            return global::Serialization.IntakeConstants.LazyGuideText;
        }
    }

    internal static Lazy<string> kitGuideText
    {
        get
        {
            return global::Serialization.IntakeConstants.LazyPromptText;
        }
    }

    // 줄 배열 + 각 줄의 ATX 레벨(앞 '#' 연속 수, 0=제목 아님).
    internal static Lazy<Tuple<string[], int[]>> kitGuideLines
    {
        get
        {
            return global::Serialization.IntakeConstants.LazyLineIndex;
        }
    }

    internal static FSharpOption<string[]> SectionLines(string[] lines, int[] levels, FSharpOption<int> matchValue, Unit unitVar)
    {
        // matchValue must be Some; a null (None) value throws here.
        var i = matchValue.Value;
        var lv = levels[i];
        // The candidates are the indices after the heading. The Math.Max guard gives an empty
        // range when the heading is the last line. The first index accepted by HeadingLevelWithin
        // ends the section.
        var next = SeqModule.TryFind<int>(new HeadingLevelWithin(levels, lv), Enumerable.Range(i + 1, Math.Max(0, lines.Length - i - 1)));
        var nx = (next is not null) ? next.Value : lines.Length;
        return FSharpOption<string[]>.Some(lines.Skip(i).Take(nx - i).ToArray());
    }

    // 제목 줄에서 시작해 다음 같은·상위 레벨 제목 전까지의 섹션을 추출한다.
    internal static FSharpOption<string[]> guideSection(string heading)
    {
        // Reading Value builds the line index on first use and reuses it after that.
        var guideLines = kitGuideLines.Value;
        var lines = guideLines.Item1;
        var levels = guideLines.Item2;
        var hit = SeqModule.TryFind<int>(new HeadingLineMatcher(heading, lines, levels), Enumerable.Range(0, lines.Length));
        // When no line matches, the result is null (None) and SectionLines is never called.
        return (hit is not null) ? SectionLines(lines, levels, hit, null) : null;
    }

    // 컴팩트 카드 = 키트설명서.md `<!-- intake-card:[id]:compact -->` ~ `<!-- /intake-card -->` 마커 사이 본문.
    public static FSharpOption<string> compactCard(string card)
    {
        // 카드 id도 regex 값으로 취급하고 표식별 group capture를 쓴다 —
        // 겹치는 부분 id 오매칭 방지.
        var pattern = "<!-- intake-card:" + Regex.Escape(card) + ":compact -->\n(.*?)<!-- /intake-card -->";
        // Singleline lets the lazy .*? cross lines, so the body ends at the nearest closing
        // marker. The opening marker must be followed directly by a line feed.
        var m = Regex.Match(kitGuideText.Value, pattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
        return m.Success ? FSharpOption<string>.Some(m.Groups[1].Value) : null;
    }

    // 풀카드 = kit 섹션 `### `card — 마커는 컴팩트 전용.
    public static FSharpOption<string> fullCard(string card)
    {
        var matchValue = guideSection($"### {card}");
        if (matchValue is null)
        {
            return null;
        }
        var xs = matchValue.Value;
        // Reversing, skipping lines while IsBlankLine holds, and reversing back drops only
        // trailing blank lines. Leading lines, including the heading, are kept, and the joined
        // text always ends with one newline.
        return FSharpOption<string>.Some(string.Join("\n", ArrayModule.Reverse<string>(ArrayModule.SkipWhile<string>(IsBlankLine.Instance, ArrayModule.Reverse<string>(xs)))) + "\n");
    }

    // 확인문항 = kit §7 되묻기 문항의 파싱 추출.
    internal static FSharpList<string> ParseCardList(string profile, FSharpOption<string[]> matchValue, Unit unitVar)
    {
        var xs = matchValue.Value;
        var q = new List<string>();
        // st stays -1 until the first trimmed line starting with "standard". It then records how
        // many questions came before that line; later marker lines are ignored.
        var st = -1;
        foreach (var l in xs)
        {
            var line = l.Trim();
            // A marker line is never itself collected as a question because the branches are
            // exclusive.
            if (st < 0 && line.StartsWith("standard", StringComparison.Ordinal))
            {
                st = q.Count;
            }
            else if (line.Length > 2 && line.StartsWith("- ", StringComparison.Ordinal) && line[2] >= 9312 && line[2] <= 9331/* 번호제목(①~⑳) */)
            {
                q.Add(line.Substring(2));
            }
        }
        // With the compact profile only the questions before the marker are kept. ①, ② then a
        // "standard" line then ③ gives 2 questions for compact and 3 otherwise. Without a marker,
        // compact gets every question.
        return (profile == "compact" && st >= 0) ? ListModule.Truncate<string>(st, ListModule.OfSeq(q)) : ListModule.OfSeq(q);
    }

    public static FSharpList<string> kitSelfCheck(string profile)
    {
        var matchValue = guideSection("## 7.");
        // A guide without this section yields an empty list rather than an error.
        return (matchValue is not null) ? ParseCardList(profile, matchValue, null) : FSharpList<string>.Empty;
    }

    internal static CapSet capsFor(IntakeRules r, string profile)
    {
        var found = MapModule.TryFind<string, CapSet>(profile, r.caps2);
        // An unknown profile falls back to the "standard" caps; the F# map indexer throws
        // KeyNotFoundException if that entry is absent.
        return (found is not null) ? found.Value : r.caps2["standard"];
    }

    public static FSharpList<string> kindRuleIds(IntakeRules r, FSharpList<string> kinds)
    {
        // Collecting into a set removes rule ids that several kinds share.
        var ks = new FSharpSet<string>(ListModule.Collect<string, string>(new KindRuleMapper(r), kinds));
        // The result keeps the order of r.ruleIds, not the order of kinds.
        return ListModule.Filter<string>(new RuleIdFilter(ks), r.ruleIds);
    }

    /// <summary>
    /// Whether the code belongs to the INTAKE-S1 family.
    /// </summary>
    public static bool isSheetCode(string code)
    {
        // The match is an ordinal prefix match, so it is case-sensitive and also accepts longer
        // codes that begin with the same text.
        return code.StartsWith("INTAKE-S1", StringComparison.Ordinal);
    }

    public static Tuple<string, string, FSharpList<string>> decide(CheckResult result)
    {
        // gt holds the findings kept by ErrorFindingPredicateSecond, vs the pending unknown rows,
        // and nv the source-conflict findings.
        var gt = ListModule.Filter<Finding>(ErrorFindingPredicateSecond.Instance, result.findings2);
        var vs = ListModule.Filter<Row>(PendingRowFilter.Instance, result.model.Unknowns2);
        var nv = ListModule.Filter<Finding>(FindingIsSourceConflict.Instance, result.findings2);
        // The checks run in priority order: an S1 error wins even when a nothing-to-model finding
        // is also present.
        if (ListModule.Exists<Finding>(FindingIsS1Code.Instance, gt))
        {
            return Tuple.Create("SHEET_INVALID", "FIX_SHEET", FSharpList<string>.Empty);
        }
        if (ListModule.Exists<Finding>(FindingIsNothingToModel.Instance, result.findings2))
        {
            return Tuple.Create("NOT_APPLICABLE", "REPORT", FSharpList<string>.Empty);
        }
        if (!vs.IsEmpty || !nv.IsEmpty)
        {
            // Row questions come before conflict texts and at most 5 are kept. With 4 pending rows
            // and 3 conflicts, the result is the 4 row summaries plus the first conflict.
            var questions = ListModule.Append<string>(ListModule.Map<Row, string>(RowSummaryFormatter.Instance, vs), ListModule.Map<Finding, string>(FindingTextSelector.Instance, nv));
            return Tuple.Create(gt.IsEmpty ? "CONSISTENT" : "GAPS", "ASK_USER", ListModule.Truncate<string>(5, questions));
        }
        // Only a result with no errors, no pending rows and no conflicts reaches WRITE_SOURCE.
        return (!gt.IsEmpty) ? Tuple.Create("GAPS", "FIX_SHEET", FSharpList<string>.Empty) : Tuple.Create("CONSISTENT", "WRITE_SOURCE", FSharpList<string>.Empty);
    }

    public static string sheetPlaceholderText
    {
        [DebuggerNonUserCode]
        get
        {
            // This is the same text nextCalls writes as the intakeSheet placeholder for sheet
            // actions.
            return "<관찰표 객체 전체>";
        }
    }

    public static string sameSheetPlaceholderText
    {
        [DebuggerNonUserCode]
        get
        {
            // This is the same text nextCalls writes as the intakeSheet placeholder alongside a
            // source.
            return "<같은 관찰표 객체>";
        }
    }

    public static string sourcePlaceholderText
    {
        [DebuggerNonUserCode]
        get
        {
            // This is the same text nextCalls writes as the source placeholder.
            return "<ds2 v2 전체 원문>";
        }
    }

    // 권장 도구 호출 하나: `<...>` 로 표시한 인자는 호출부가 문맥으로 채운다.
    internal static JsonNode BuildProbeCall(FSharpList<Tuple<string, JsonNode>> args)
    {
        var env = new JsonObject();
        env["name"] = "melronor.ai.probe";
        var obj = new JsonObject();
        var xs = args;
        // Arguments are copied in list order; a repeated name overwrites the earlier value through
        // the JsonObject indexer.
        while (!xs.IsEmpty)
        {
            var pair = xs.Head;
            obj[pair.Item1] = pair.Item2;
            xs = xs.Tail;
        }
        env["arguments"] = obj;
        return env;
    }

    // intakeResult nextCalls — 권장 도구 호출 체인.
    public static JsonArray nextCalls(string nextAction, string profile)
    {
        // The comparison is ordinal and case-sensitive. Sheet actions get one probe call with the
        // sheet placeholder and profile.
        if (string.Equals(nextAction, "WRITE_SHEET", StringComparison.Ordinal) || string.Equals(nextAction, "FIX_SHEET", StringComparison.Ordinal))
        {
            return jarray(FSharpList<JsonNode>.Cons(BuildProbeCall(ListModule.OfSeq(new[]
            {
                new Tuple<string, JsonNode>("intakeSheet", JsonValue.Create("<관찰표 객체 전체>")),
                new Tuple<string, JsonNode>("guidanceProfile", JsonValue.Create(profile)),
            })), FSharpList<JsonNode>.Empty));
        }
        else if (string.Equals(nextAction, "WRITE_SOURCE", StringComparison.Ordinal))
        {
            return jarray(FSharpList<JsonNode>.Cons(BuildProbeCall(ListModule.OfSeq(new[]
            {
                new Tuple<string, JsonNode>("source", JsonValue.Create("<ds2 v2 전체 원문>")),
                new Tuple<string, JsonNode>("intakeSheet", JsonValue.Create("<같은 관찰표 객체>")),
                new Tuple<string, JsonNode>("guidanceProfile", JsonValue.Create(profile)),
            })), FSharpList<JsonNode>.Empty));
        }
        // Any other action, such as ASK_USER or REPORT, gets an empty chain.
        return new JsonArray();
    }
}
