using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Core.CoreEngine;

namespace Melronor.Host;

/// <summary>
/// The deeper sheet passes (values against their evidence lines, coverage of the quantities in the
/// transcript, the timeline), the source audit (sheet against the compiled source) and the
/// behaviour check (sheet against the verified run), as check and respondSource call them.
/// Codes: V2xx values, V3xx coverage, T6xx timeline, A5xx audit, B7xx behaviour.
/// </summary>
public static partial class HostIntake
{
    private static readonly string[] evidencedFields = { "addr", "tag" };

    /// <summary>
    /// Checks every stated (not assumed) fact value against the evidence lines it cites: a time must
    /// stand there as a quantity (its positions are bound), an address or tag as text, and a name
    /// that does not stand there must be an assumption (R-NAME-DEFAULT). Returns the bindings by
    /// (line, offset) for coverageFindings.
    /// </summary>
    internal static Dictionary<Tuple<string, int>, List<Tuple<string, bool, string>>> valueFindings(Ctx ctx,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>>> add)
    {
        IntakeRules r = ctx.Rules2;
        var bound = new Dictionary<Tuple<string, int>, List<Tuple<string, bool, string>>>();
        void report(string code, string path, string msg, string fix) => add.Invoke(code).Invoke(path).Invoke(msg).Invoke(FSharpOption<string>.Some(fix));
        foreach (Row row in allFacts(ctx.Sheet2))
        {
            if (string.Equals(row.stValue, "assumed")) continue;
            FSharpList<string> ev = evLines(ctx, row);
            if (ev.IsEmpty) continue;
            string owner = entityKey(row);
            string evText = string.Join(",", ev);
            FSharpOption<string> time = optString(row.jsonObj, "time");
            if (time != null)
            {
                FSharpList<Tuple<string, int>> at = ListModule.Collect(new QuantityPositionFinder(ctx, noSpace(time.Value)), ev);
                if (at.IsEmpty)
                    report("V201", rowPath(row) + "/time", $"시간 '{echo(r, time.Value)}' 이 근거 줄({evText})에 없다", "근거 줄의 글자 그대로 적거나 st:assumed + rule");
                foreach (Tuple<string, int> p in at)
                    AddBinding(bound, p.Item1, p.Item2, rowPath(row) + "/time", at.Length > 1, owner);
            }
            foreach (string field in evidencedFields)
            {
                FSharpOption<string> v = optString(row.jsonObj, field);
                if (v != null && !HasMatchingEvidence(ctx, r, row, v.Value))
                    report("V202", rowPath(row) + "/" + field, $"{field} '{echo(r, v.Value)}' 가 근거 줄({evText})에 없다", "근거 줄의 글자 그대로 적거나 st:assumed + rule");
            }
            FSharpOption<string> name = optString(row.jsonObj, "name");
            if (name != null && !HasMatchingEvidence(ctx, r, row, name.Value) && !ctx.SourceIds.Contains(owner + ".name"))
                report("V203", rowPath(row) + "/name", $"이름 '{echo(r, name.Value)}' 이 근거 줄({evText})에 없다", "관례 이름을 썼으면 assumptions(R-NAME-DEFAULT)로 옮긴다");
        }
        return bound;
    }

    /// <summary>
    /// Counts the transcript's quantities: bound by a fact value, used by a fact that did not cite
    /// the line, on an ignored line, or unused (each unused one is reported). A quantity bound by
    /// two owners that did not mark it shared is reported too.
    /// </summary>
    internal static Coverage coverageFindings(Ctx ctx, Dictionary<Tuple<string, int>, List<Tuple<string, bool, string>>> bound,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>>> add)
    {
        IntakeRules r = ctx.Rules2;
        FSharpSet<string> ignoredLines = SetModule.OfList(ListModule.Map(IgnoredLineKeyMapper.Instance, ctx.Sheet2.Ignored3));
        FSharpList<string> stated = SeqModule.ToList(allFacts(ctx.Sheet2).Select(row => optString(row.jsonObj, "time")).Where(t => t != null).Select(t => t.Value));
        string linePath(string line)
        {
            FSharpOption<Row> row = MapModule.TryFind(line, ctx.RowsById);
            return row == null ? "/transcript" : rowPath(row.Value);
        }
        int tokens = 0, boundN = 0, used = 0, ignored = 0;
        var unused = new List<Tuple<string, string, string>>();
        foreach (KeyValuePair<string, FSharpList<Token>> kv in ctx.LineTokens2)
        {
            string line = kv.Key;
            foreach (Token t in kv.Value)
            {
                if (!string.Equals(t.Class3, "QTY")) continue;
                tokens++;
                if (bound.ContainsKey(Tuple.Create(line, t.Start3))) { boundN++; used++; }
                else if (ignoredLines.Contains(line)) ignored++;
                else if (ListModule.Exists(new TokenTextMatcher(t), stated)) used++;
                else unused.Add(Tuple.Create(line, t.Value3, t.Class3));
            }
        }
        foreach (Tuple<string, string, string> u in unused)
            add.Invoke("V301").Invoke(linePath(u.Item1)).Invoke($"근거 줄 {u.Item1} 의 '{echo(r, u.Item2)}' 를 관찰표가 쓰지 않았다")
                .Invoke(FSharpOption<string>.Some("값을 표에 적거나 그 줄을 ignored 에 적는다"));
        foreach (KeyValuePair<Tuple<string, int>, List<Tuple<string, bool, string>>> b in bound)
        {
            FSharpList<string> owners = ListModule.Distinct(SeqModule.ToList(b.Value.Select(x => TupleThirdSelector2.Instance.Invoke(x))));
            if (owners.Length > 1 && !b.Value.All(x => TupleSecondSelector.Instance.Invoke(x)))
                add.Invoke("V302").Invoke(linePath(b.Key.Item1)).Invoke($"근거 줄 {b.Key.Item1} 의 같은 값을 {string.Join(", ", ListModule.Map(new EchoRuleClosure(r), owners))} 가 함께 쓴다")
                    .Invoke(FSharpOption<string>.Some("한 값은 한 칸에만 쓴다"));
        }
        return new Coverage(tokens, boundN, used, ignored, SeqModule.ToList(unused));
    }

    private static string relationText(Relation rel) => rel.IsBefore ? "먼저" : rel.Tag == Relation.Tags.After ? "나중" : rel.IsParallel ? "함께" : "미정";

    /// <summary>
    /// The timeline against the rows: a time read off a non-factual axis (T601), a stated time
    /// that the lane contradicts (T602), a row without time whose lane gives one (T603), and two
    /// lanes whose order the sheet's calls or order state otherwise (T604). Severity may depend on
    /// the axis basis (addOn).
    /// </summary>
    internal static void timelineFindings(Ctx ctx,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>>> add,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>>>> addOn)
    {
        IntakeRules r = ctx.Rules2;
        FSharpList<Row> works = facts(ctx.Sheet2, "works");
        void report(Lane lane, string code, string path, string msg, string fix) =>
            addOn.Invoke(lane.Axis.basis).Invoke(code).Invoke(path).Invoke(msg).Invoke(FSharpOption<string>.Some(fix));
        Lane[] lanes = ctx.Lanes2.ToArray();
        foreach (Lane lane in lanes)
        {
            FSharpOption<Row> row = FindActionRow(ctx, works, lane.Key);
            if (row == null) continue;
            FSharpOption<string> time = optString(row.Value.jsonObj, "time");
            if (!factual(lane.Axis))
            {
                if (time != null)
                    report(lane, "T601", rowPath(row.Value) + "/time",
                        $"{echo(r, lane.Key)} 의 시간 '{echo(r, time.Value)}' 은 {lane.Axis.basis} 시간축에서 읽었다 — 공정 시간이 아니다",
                        "시간을 비우고 순서만 쓴다");
                continue;
            }
            FSharpOption<Tuple<long, decimal>> derived = derivedTime(r, lane);
            if (derived == null || string.Equals(lane.Row.stValue, "assumed")) continue;
            if (time == null)
                report(lane, "T603", rowPath(row.Value), $"{echo(r, lane.Key)} 는 시간이 없고 시간축 {echo(r, lane.Axis.sourceId2)} 에서 {derived.Value.Item1}ms 로 읽힌다",
                    "readBack 의 'Nms(유도)' 값을 duration 으로 쓴다(TL-1)");
            else
            {
                FSharpOption<decimal> ms = msOfText(r, time.Value);
                if (ms != null && Math.Abs(ms.Value - derived.Value.Item1) > derived.Value.Item2)
                    report(lane, "T602", rowPath(row.Value) + "/time",
                        $"{echo(r, lane.Key)} 의 시간 {fmtMs(ms.Value)}ms 가 시간축 {echo(r, lane.Axis.sourceId2)} 의 {derived.Value.Item1}ms 와 다르다",
                        "시간축의 값(readBack 'Nms(유도)')을 쓰거나 st:assumed + rule");
            }
        }
        for (int i = 0; i < lanes.Length; i++)
            for (int j = i + 1; j < lanes.Length; j++)
            {
                Lane a = lanes[i], b = lanes[j];
                if (!string.Equals(a.Axis.sourceId2, b.Axis.sourceId2) || string.Equals(a.Key, b.Key) || containedIn(ctx.Sheet2, a.Key, b.Key)) continue;
                Relation rel = relate(a, b);
                if (!(rel.IsBefore || rel.Tag == Relation.Tags.After || rel.IsParallel)) continue;
                FSharpOption<Relation> stated = statedRelation(ctx.Sheet2, a.Key, b.Key);
                if (stated == null || stated.Value.Equals(rel)) continue;
                report(b, "T604", rowPath(b.Row),
                    $"시간축 {echo(r, a.Axis.sourceId2)} 에서 {echo(r, a.Key)} 는 {echo(r, b.Key)} 보다 {relationText(rel)} 인데 관찰표 calls·order 는 {relationText(stated.Value)}",
                    "관찰표를 시간축대로 고친다(TL-2·TL-5)");
            }
    }

    /// <summary>
    /// Checks the compiled source against the sheet: each action and work row must stand in the
    /// source as a work (A501), a device's init must be the source's initial work (A502), works of
    /// the source the sheet does not hold are listed (A504), and every fact taken from an
    /// assumption must carry a '// 추정:' marker on its line or block (A505). Counts the facts by
    /// status.
    /// </summary>
    internal static AuditResult audit(IntakeRules r, Sheet sheet, AuditInput ai)
    {
        FSharpFunc<string, string> e = new EchoRuleClosure(r);
        var found = new List<Finding>();
        string src = (ai.Source ?? "").Replace("\r\n", "\n");
        string[] lines = src.Split('\n');
        Tuple<string, FSharpOption<string>>[] split = lines.Select(splitLineComment).ToArray();
        string[] code = split.Select(t => t.Item1).ToArray();
        FSharpOption<string>[] comment = split.Select(t => t.Item2).ToArray();
        AuthoringWork[] authWorks = AuthoringEngine.analyze(src).works ?? Array.Empty<AuthoringWork>();
        FSharpList<Tuple<int, int>> blocks = SeqModule.ToList(authWorks.Where(a => a.sourceRange != null)
            .Select(a => Tuple.Create(a.sourceRange.startLine, a.sourceRange.endLine)));
        ControlProjectIr ir = ai.Ir;
        FSharpMap<string, string> alias = MapModule.Empty<string, string>();
        FSharpList<Row> doerRows = ListModule.Append(facts(sheet, "actions"), facts(sheet, "works"));
        var matchedRow = new Dictionary<Tuple<string, int>, IrWork>(new TupleKeyEqualityComparer());
        var lineFacts = new List<LineFact>();
        var recorder = new LineFactRecorder(lineFacts);
        FactStatus statusOf(Row row) => string.Equals(row.stValue, "assumed")
            ? new FactStatus.FactAssumed(row.ruleOption == null ? "" : row.ruleOption.Value)
            : FactStatus.FactSeen;

        foreach (Row row in doerRows)
        {
            string key = entityKey(row);
            FSharpOption<IrWork> w = FindWorkForKey(ir, alias, doerRows, matchedRow, key);
            if (w == null)
            {
                AddFinding(r, found, "A501", rowPath(row), 0, $"관찰표의 {e.Invoke(key)} 가 원문에 작업으로 없다", "관찰표 이름 그대로 원문에 쓴다", null);
                continue;
            }
            int line = FindAuthoringLine(authWorks, w.Value);
            AddLineFact(lineFacts, row.tableName, line, FSharpList<int>.Empty, statusOf(row), key, rowPath(row));
            FSharpOption<string> time = optString(row.jsonObj, "time");
            if (time != null)
                AddLineFact(lineFacts, "time", line, FSharpList<int>.Empty, statusOf(row), key + " 시간", rowPath(row) + "/time");
        }
        foreach (Row dev in ListModule.Filter(DeviceRoleFilter2.Instance, facts(sheet, "systems")))
        {
            string name = ReadString(dev, "name");
            IrWork first = ir.Works.FirstOrDefault(x => string.Equals(x.SystemName, ResolveAlias(alias, name)) && x.InitialFinished);
            FSharpOption<string> actual = first == null ? null : FSharpOption<string>.Some(first.SourceName);
            int line = first == null ? 0 : FindAuthoringLine(authWorks, first);
            FactStatus initStatus = string.Equals(dev.stValue, "assumed") || FindRow(sheet, name + ".init") != null
                ? new FactStatus.FactAssumed(dev.ruleOption == null ? "" : dev.ruleOption.Value) : FactStatus.FactSeen;
            ReportInitMismatch(r, sheet, e, found, recorder.Invoke("init"), dev, name, rowPath(dev), initStatus, actual, line);
        }
        var sheetWorkKeys = SetModule.OfSeq(doerRows.Select(x => Tuple.Create(ResolveAlias(alias, ReadString(x, "sys")), ReadString(x, "name"))));
        var matchedWork = new HashSet<string>(matchedRow.Values.Select(x => x.Id));
        foreach (IrWork w in ListModule.Filter(new UnmatchedWorkFilter(ir, sheetWorkKeys, matchedWork), ir.Works))
        {
            int line = FindAuthoringLine(authWorks, w);
            AddLineFact(lineFacts, "work", line, FSharpList<int>.Empty, FactStatus.FactNotInSheet, w.SystemName + "." + w.SourceName, "");
            AddFinding(r, found, "A504", "", line, $"원문의 {e.Invoke(w.SystemName + "." + w.SourceName)} 가 관찰표에 없다", "관찰표에 적거나 원문에서 뺀다", null);
        }
        FSharpFunc<int, bool> marked = new CommentedLinePredicate(r, lines, code, comment);
        int realized = 0, assumedMarked = 0, unmarked = 0, notInSheet = 0;
        foreach (LineFact f in lineFacts)
        {
            if (f.FactStatusValue.Tag == FactStatus.Tags.FactSeen) realized++;
            else if (f.FactStatusValue.Tag == FactStatus.Tags.FactNotInSheet) notInSheet++;
            else if (f.Location > 0 && IsMarkedLine(r, lines, code, comment, marked, blocks, f)) assumedMarked++;
            else
            {
                unmarked++;
                AddFinding(r, found, "A505", f.FactPath, f.Location, $"추정한 {e.Invoke(f.Summary)} 줄에 '// 추정:' 표시가 없다",
                    "그 줄 끝이나 바로 위 줄에 '// 추정: <규칙> — <이유>' 를 단다", null);
            }
        }
        return new AuditResult(sortFindings(found), lineFacts.Count, realized, assumedMarked, unmarked, notInSheet);
    }

    /// <summary>
    /// Checks the verified run against the sheet: every per-command api must finish its observed
    /// work once per planned command (B701, listed as mismatches), and a guard that the inputs make
    /// false explains a work the run never reached (B702). With factual timeline lanes the
    /// makespan of the matching api is checked too (kjg).
    /// </summary>
    internal static BehaviorResult behaviorOf(IntakeRules r, Sheet sheet, ControlProjectIr ir, RunView run, NoRoundCause cause, FSharpOption<JsonObject> request)
    {
        FSharpFunc<string, string> e = new EchoRuleClosure(r);
        var found = new List<Finding>();
        var byId = new Dictionary<string, IrWork>();
        foreach (IrWork w in ir.Works) byId[w.Id] = w;
        FSharpList<Row> doerRows = ListModule.Append(facts(sheet, "actions"), facts(sheet, "works"));
        FSharpSet<Tuple<string, string>> sheetWorks = SetModule.OfSeq(doerRows.Select(x => Tuple.Create(ReadString(x, "sys"), ReadString(x, "name"))));
        var expected = new Dictionary<string, int>();
        var done = new Dictionary<string, int>();
        foreach (ApiRound row in run.ApiRounds2)
        {
            if (!IsPerCommandRound(sheet, ir, byId, row)) continue;
            AddExpectedCount(expected, row.observeWorkKey, roundsPlanned(run, row));
            AddExpectedCount(done, row.observeWorkKey, roundsDone(row));
        }
        var mismatches = new List<Tuple<string, int, int>>();
        foreach (KeyValuePair<string, int> kv in expected.OrderBy(k => k.Key, StringComparer.Ordinal))
        {
            int actual = done.TryGetValue(kv.Key, out int d) ? d : 0;
            if (actual == kv.Value) continue;
            mismatches.Add(Tuple.Create(kv.Key, kv.Value, actual));
            string shown = byId.TryGetValue(kv.Key, out IrWork w) ? w.SystemName + "." + w.SourceName : kv.Key;
            AddFinding(r, found, "B701", WorkPathById(sheet, byId, kv.Key),
                $"{e.Invoke(shown)} 가 명령 {kv.Value}번에 {actual}번 끝났다", "명령마다 한 사이클로 끝나는지(CY-1·CY-2), 가드가 막지 않는지 본다");
        }
        foreach (IrWork w in ir.Works)
        {
            if (!ListModule.Contains(w.Id, run.Unreached2) || !HasHoldingGuard(w)) continue;
            foreach (string text in holdingGuards(w))
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(guardTruth(request, run, w.SystemName, text), FSharpOption<bool>.Some(false)))
                    AddFinding(r, found, "B702", WorkPathById(sheet, byId, w.Id),
                        $"조건 {e.Invoke(text)} 가 입력에서 거짓이라 {e.Invoke(w.SystemName + "." + w.SourceName)} 가 시작하지 않는다",
                        "inputSnapshot 에 값을 주거나 관찰표의 가정을 다시 본다");
        }
        var chains = new Dictionary<string, FSharpSet<string>>();
        FSharpFunc<string, FSharpList<string>> next = FSharpFunc<string, FSharpList<string>>.FromConverter(id =>
            SeqModule.ToList(ir.Edges.Where(g => startsTarget(g.Op) && g.Sources.Any(s => string.Equals(s.Ref, id))).SelectMany(g => g.Targets.Select(t => t.Ref))));
        foreach (ApiRound row in run.ApiRounds2)
            if (!chains.ContainsKey(row.apiName)) chains[row.apiName] = ReachableFrom(row.commandWorkKey, next);
        FSharpList<Lane> group = ListModule.Filter(FactualLanePredicate.Instance, lanesOf(r, sheet));
        FSharpOption<JsonObject> makespan = group.IsEmpty ? null : PlanIntakeRequest(r, sheet, ir, run, e, found, byId, sheetWorks, chains, group, null);
        bool passed = mismatches.Count == 0 && !found.Exists(f => string.Equals(f.severityText, "error"));
        return new BehaviorResult(SeqModule.ToList(found), expected.Count, SeqModule.ToList(mismatches), passed, makespan);
    }

    /// <summary>
    /// The makespan of one api against the timeline window: the run's cycle times must lie in the
    /// window the lanes span (in ms), widened by the allowance of the rules (base, per transfer
    /// edge of the chain, per zero-ms work); otherwise B703. Returns the makespan summary.
    /// </summary>
    internal static FSharpOption<JsonObject> kjg(IntakeRules r, ControlProjectIr ir, RunView run, FSharpFunc<string, string> e, List<Finding> found,
        Dictionary<string, IrWork> byId, FSharpSet<Tuple<string, string>> sheetWorks, Dictionary<string, FSharpSet<string>> chains, FSharpList<Lane> group,
        decimal msPerUnit, Boundary earliest, Boundary latest, string target, Unit unitVar)
    {
        FSharpSet<string> chain = chains[target];
        int transfers = ListModule.Filter(new ChainTransferEdgeMatcher(chain), ir.Edges).Length;
        int zeroMs = SeqModule.Filter(new ZeroDurationIdPredicate(byId), chain).Count();
        int allowed = r.makespanBase + r.makespanPerTransferEdge * transfers + r.makespanPerZeroMsWork * zeroMs;
        decimal spanLo = Math.Max(0M, (latest.Low - earliest.High) * msPerUnit);
        decimal spanHi = Math.Max(0M, (latest.High - earliest.Low) * msPerUnit);
        FSharpList<int> times = ListModule.Map(TupleSecondSelector2.Instance, ListModule.Filter(new TupleApiMatcher(target), run.RoundTimes2));
        if (times.IsEmpty) return null;
        bool within = ListModule.ForAll(new SpanToleranceMatcher(allowed, spanLo, spanHi), times);
        if (!within)
            AddFinding(r, found, "B703", "/timeline",
                $"시간축은 한 사이클 {fmtMs(spanLo)}~{fmtMs(spanHi)}ms 인데 {e.Invoke(target)} 실행은 {string.Join(", ", times)}ms",
                "작업 시간(duration)과 순서를 시간축대로 고친다(TL-1·TL-2)");
        return FSharpOption<JsonObject>.Some(new JsonObject
        {
            ["api"] = target,
            ["timelineMs"] = new JsonArray(JsonValue.Create(spanLo), JsonValue.Create(spanHi)),
            ["allowanceMs"] = allowed,
            ["runMs"] = jarray(ListModule.Map(FSharpFunc<int, JsonNode>.FromConverter(t => JsonValue.Create(t)), times)),
            ["within"] = within,
        });
    }
}
