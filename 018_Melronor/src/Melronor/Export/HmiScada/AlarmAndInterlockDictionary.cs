/*
 * Builds the HMI/SCADA alarm and interlock dictionary from the control project IR and renders it
 * as CSV or JSON. build walks every Work in order and emits a fixed sequence of DS2 fault rows,
 * plus one row per mutex peer, interlock and while condition. Only the HS03 on-time-over row can
 * be bound to a PLC symbol. That symbol comes from queues built once from the lowered vendor
 * program, and each lookup consumes the symbol it returns. toCsv and entryJson write the same
 * fields in the same order, and toJson wraps the entries with per-code counts and fixed header
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.HmiScada;

/// <summary>
/// Every member is static and the class holds no state; the only mutable state is the symbol queue
/// dictionary that build creates and threads through dequeueFirst.
/// </summary>
public static class AlarmAndInterlockDictionary
{
    /// <summary>
    /// Groups the program's globals by their full comment text so that several globals sharing one
    /// comment can each be handed out once. Only globals whose HmiCategory equals category exactly
    /// and whose comment ends with commentSuffix (ordinal) are kept.
    /// </summary>
    internal static Dictionary<string, Queue<string>> buildSymbolQueues(
        VendorUserFbProgram program, string commentSuffix, string category)
    {
        // comment -> symbol name queue, in declaration order.
        var queues = new Dictionary<string, Queue<string>>(StringComparer.Ordinal);
        // Walking Globals in order is what makes each queue's order the declaration order, so the
        // first matching Work gets the first declared symbol.
        foreach (var g in program.Globals)
        {
            if (!string.Equals(g.HmiCategory, category))
                continue;
            if (!g.Comment.EndsWith(commentSuffix, StringComparison.Ordinal))
                continue;
            // A repeated comment adds to the existing queue instead of replacing it, so no
            // matching global is dropped.
            if (queues.TryGetValue(g.Comment, out var q))
                q.Enqueue(g.Name);
            else
            {
                var nq = new Queue<string>();
                nq.Enqueue(g.Name);
                queues[g.Comment] = nq;
            }
        }
        // Returns an empty dictionary when nothing matches, and every later lookup then yields
        // None.
        return queues;
    }

    /// The first candidate with a still-unused bound symbol.
    internal static FSharpOption<string> dequeueFirst(
        Dictionary<string, Queue<string>> queues,
        FSharpList<string> candidates)
    {
        // TryPick stops at the first candidate key whose queue still has a name. Candidate order
        // therefore sets the priority, and later keys are only tried when earlier ones are absent
        // or exhausted.
        return ListModule.TryPick(FuncConvert.FromFunc<string, FSharpOption<string>>(key =>
        {
            // Dequeue mutates the shared queue, so a symbol returned here is never returned again
            // for another Work in the same build.
            if (queues.TryGetValue(key, out var q) && q.Count > 0)
                return FSharpOption<string>.Some(q.Dequeue());
            // A null FSharpOption is None in F# interop, so TryPick moves on to the next key.
            return null;
        }), candidates);
    }

    /// Candidate comment keys for a Work, duplicates removed.
    internal static FSharpList<string> commentCandidates(IrWork work, string commentSuffix)
    {
        // The four keys run from least to most specific naming. For SourceName "ADV",
        // SystemInstanceId "S1", SystemName "Sys", Id "W1" and suffix " Watchdog Fault" they are
        // "ADV Watchdog Fault", "S1.ADV Watchdog Fault", "Sys.ADV Watchdog Fault" and "W1 Watchdog
        // Fault".
        var benchBound = $"{work.SourceName}{commentSuffix}";
        var qualified  = $"{work.SystemInstanceId}.{work.SourceName}{commentSuffix}";
        var qualifiedValidation = $"{work.SystemName}.{work.SourceName}{commentSuffix}";
        var stable     = $"{work.Id}{commentSuffix}";
        // Distinct keeps the first occurrence of each key, so the priority order above survives
        // when two names coincide.
        return ListModule.Distinct(FSharpList<string>.Cons(benchBound,
            FSharpList<string>.Cons(qualified, FSharpList<string>.Cons(qualifiedValidation,
                FSharpList<string>.Cons(stable, FSharpList<string>.Empty)))));
    }

    /// Is this Work the target of a CALL binding that does not reuse completion?
    internal static bool isCallTargetWithoutReuse(ControlProjectIr ir, IrWork work)
    {
        // Scans the call bindings of every Work, which is quadratic in the number of Works. A
        // binding counts only when ReuseCompleted is false and its target matches this Work by Id,
        // by QualifiedId, or by the pair of system name and source name.
        return ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(caller =>
            ListModule.Exists(FuncConvert.FromFunc<IrCallSpec, bool>(cb =>
                !cb.ReuseCompleted &&
                (string.Equals(cb.TargetWorkId, work.Id) ||
                 string.Equals(cb.TargetWorkId, work.QualifiedId) ||
                 (string.Equals(cb.TargetSystemName, work.SystemName) &&
                  string.Equals(cb.TargetWorkId, work.SourceName)))), caller.CallBindings)), ir.Works);
    }

    /// Alarm entry
    internal static AlarmEntry entry(
        string code, string kind, string group, IrWork work,
        string di, string doAddr, string peerId, string peerDi, int watchdog,
        string sourceExpr, string reason, string role, string symbol,
        string ko, string en, string guideKo, string guideEn)
    {
        // Peer and expression parts are empty for rows without them, so the id then ends at the
        // qualified id.
        var peerKey = string.IsNullOrEmpty(peerId) ? "" : $":{peerId}";
        var exprKey = string.IsNullOrEmpty(sourceExpr)
            ? ""
            : $":{HmiScadaCommon.asciiToken(sourceExpr)}";
        // For code "DS2-HS02", kind "FaultSensorInterlock", qualified id "Sys.ADV" and peer "W1",
        // the id is "DS2-HS02:FaultSensorInterlock:Sys.ADV:W1". The peer and expression token
        // separate the several HS02 and ILK rows of one Work.
        var alarmId = $"{code}:{kind}:{work.QualifiedId}{peerKey}{exprKey}";
        // Severity is always "error"; the Work's identity fields are copied from the Work itself
        // rather than passed in.
        return new AlarmEntry(alarmId, code, kind, "error", group,
            work.Id, work.QualifiedId, work.SourceName, work.SystemName, work.FlowName,
            di, doAddr, peerId, peerDi, watchdog, sourceExpr, reason, role, symbol,
            ko, en, guideKo, guideEn);
    }

    /// Comment suffix and HMI category of the per-Work watchdog fault bit (HS03) in the lowered
    /// vendor program; the bit's comment is one of the commentCandidates keys.
    internal const string WorkFaultCommentSuffix = " Watchdog Fault";
    /// <summary>
    /// HMI category a global must carry to be picked up as an HS03 watchdog fault bit.
    /// </summary>
    internal const string AlarmCategory = "ALARM";
    /// <summary>
    /// Trigger symbol for every row that has no dedicated PLC bit.
    /// </summary>
    internal const string NotExposed = "NOT_EXPOSED_BY_PLC_PROGRAM";

    /// <summary>
    /// The alarm and interlock dictionary: per Work the DS2-HS01..HS05 fault rows (sensor short,
    /// sensor interlock with each mutex peer, on/off time-over, sensor open, call re-entry) and
    /// one DS2-ILK row per interlock and while condition. Only the HS03 watchdog row names a PLC
    /// bit, taken from the lowered program when there is one.
    /// </summary>
    public static FSharpList<AlarmEntry> build(
        ControlProjectIr ir, FSharpList<IoChannelBindingV2> typedChannels,
        FSharpOption<VendorUserFbProgram> programOpt, FSharpOption<HmiInterfacePlan> hmiPlanOpt)
    {
        // With no lowered program the queues stay empty, so every HS03 row falls back to the
        // diagnostic role and NotExposed.
        var queues = programOpt == null
            ? new Dictionary<string, Queue<string>>(StringComparer.Ordinal)
            : buildSymbolQueues(programOpt.Value, WorkFaultCommentSuffix, AlarmCategory);
        var result = new List<AlarmEntry>();
        // Rows come out grouped per Work in IR order. Within a Work the order is HS01, one HS02
        // per peer, HS03 on-time-over, one HS03 off-time-over per peer, HS04, optional HS05, one
        // ILK per interlock, then the optional while-condition ILK.
        foreach (var w in ir.Works)
        {
            // The qualified id is the Work name shown in every message text.
            string s = w.QualifiedId;
            // Input and output addresses are joined once per Work and reused in all of its rows
            // and messages.
            string di = HmiScadaCommon.joinAddresses(HmiScadaCommon.inputChannelsOfWork(typedChannels, w));
            string doAddr = HmiScadaCommon.joinAddresses(HmiScadaCommon.outputChannelsOfWork(typedChannels, w));
            // The watchdog time from CodegenEngine is copied into every row of the Work and
            // printed in the timeout messages.
            int wd = CodegenEngine.getWorkWatchdogMs(w);
            // Role for rows that are text only, without a PLC bit behind them.
            string diag = "DIAGNOSTIC_TEXT_ONLY";

            result.Add(entry("DS2-HS01", "FaultSensorShort", "SENSOR", w, di, doAddr, "", "", wd, "", "", diag, NotExposed,
                $"[예기치않은 감지] {s} 미구동 중 완료센서({di}) 점등",
                $"[Unexpected sensing] {s} end sensor ({di}) ON while not driven",
                "작업자 수동 간섭, 공작물 오투입, 센서 신호선 단락 확인",
                "Check manual interference, misplaced parts and a shorted sensor line"));

            // Peers are computed once and walked twice, so the HS02 rows precede the HS03
            // on-time-over row and the off-time-over rows follow it.
            var peers = HmiScadaCommon.mutexPeers(ir, w);
            foreach (var peerRef in peers)
            {
                // A peer reference that does not resolve to a Work keeps its raw reference as id
                // and gets "LOGICAL_UNBOUND" as its input address.
                var peerOpt = HmiScadaCommon.tryWork(ir, peerRef);
                string peerId = peerOpt == null ? peerRef : peerOpt.Value.Id;
                string peerDi = peerOpt == null
                    ? "LOGICAL_UNBOUND"
                    : HmiScadaCommon.joinAddresses(HmiScadaCommon.inputChannelsOfWork(typedChannels, peerOpt.Value));
                result.Add(entry("DS2-HS02", "FaultSensorInterlock", "SENSOR", w, di, doAddr, peerId, peerDi, wd, "", "", diag, NotExposed,
                    $"[센서 경합] {s} 자측 센서({di})·반대측 센서({peerId}, {peerDi}) 동시 감지",
                    $"[Sensor conflict] {s} own sensor ({di}) and opposite sensor ({peerId}, {peerDi}) ON together",
                    "센서 도그 간섭 또는 센서 단락 점검",
                    "Check sensor dog overlap or a shorted sensor"));
            }

            // Consumes at most one queued symbol for this Work. When two Works share a key, such
            // as the same SourceName, they receive successive symbols in declaration order.
            var symbolOpt = dequeueFirst(queues, commentCandidates(w, WorkFaultCommentSuffix));
            // When a symbol was found, the row names it and takes the "WORK_FAULT_HS03" role;
            // otherwise it is text only like the other rows.
            result.Add(entry("DS2-HS03", "FaultOnTimeOver", "TIMEOUT", w, di, doAddr, "", "", wd, "", "",
                symbolOpt == null ? diag : "WORK_FAULT_HS03", symbolOpt == null ? NotExposed : symbolOpt.Value,
                $"[시간 초과] {s} 동작 완료센서({di}) 미감지 (감시 {wd}ms)",
                $"[Time-over] {s} end sensor ({di}) not reached within {wd} ms",
                $"구동 에너지 공급, 출력({doAddr}), 완료센서({di}) 위치 및 배선 확인",
                $"Check drive energy, output ({doAddr}) and the position and wiring of sensor ({di})"));

            foreach (var peerRef in peers)
            {
                // Resolved the same way as in the HS02 loop, so the HS02 row and the off-time-over
                // row for a peer carry identical peer fields.
                var peerOpt = HmiScadaCommon.tryWork(ir, peerRef);
                string peerId = peerOpt == null ? peerRef : peerOpt.Value.Id;
                string peerDi = peerOpt == null
                    ? "LOGICAL_UNBOUND"
                    : HmiScadaCommon.joinAddresses(HmiScadaCommon.inputChannelsOfWork(typedChannels, peerOpt.Value));
                // The off-time-over rows reuse code DS2-HS03, so byCode counts them together with
                // the on-time-over row.
                result.Add(entry("DS2-HS03", "FaultOffTimeOver", "TIMEOUT", w, di, doAddr, peerId, peerDi, wd, "", "", diag, NotExposed,
                    $"[복귀 불량] {s} 구동 중 반대측 센서({peerId}, {peerDi}) 미해제 (감시 {wd}ms)",
                    $"[Return fault] {s} opposite sensor ({peerId}, {peerDi}) still ON while driven ({wd} ms)",
                    "기구 고착, 반대측 출력 잔류, 반대측 센서 융착 확인",
                    "Check mechanical jamming, residual opposite output and a welded opposite sensor"));
            }

            result.Add(entry("DS2-HS04", "FaultSensorOpen", "SENSOR", w, di, doAddr, "", "", wd, "", "", diag, NotExposed,
                $"[감지 이탈] {s} 유지 구간 중 센서({di}) 신호 끊김",
                $"[Sensing lost] {s} sensor ({di}) dropped during the hold phase",
                "유지 압력 저하, 진동에 의한 센서 위치 이탈, 케이블 단선 점검",
                "Check hold pressure loss, sensor shift from vibration and a broken cable"));

            // HS05 is emitted only for Works that are targets of a non-reusing call binding.
            if (isCallTargetWithoutReuse(ir, w))
            {
                result.Add(entry("DS2-HS05", "HandshakeReentry", "HANDSHAKE", w, di, doAddr, "", "", wd, "", "", diag, NotExposed,
                    $"[재진입 경합] {s} 미복귀 완료 상태에서 재호출 (reuse completed 미선언)",
                    $"[Re-entry] {s} called again before returning (no reuse completed)",
                    "복귀 경로(<|> 또는 =|>) 완료 후 재호출하거나 reuse completed 선언 검토",
                    "Complete the return path (<|> or =|>) before calling again, or declare reuse completed"));
            }

            foreach (var il in w.Interlocks)
            {
                // A missing reason becomes an empty string, and then no parenthesised suffix is
                // added to the messages.
                string reason = il.ReasonOpt == null ? "" : il.ReasonOpt.Value;
                string suffix = string.IsNullOrEmpty(reason) ? "" : $" ({reason})";
                // The interlock expression becomes part of the alarm id through entry, and the
                // reason is stored in its own column.
                result.Add(entry("DS2-ILK", "InterlockBlocked", "INTERLOCK", w, di, doAddr, "", "", wd, il.SourceExpr, reason, diag, NotExposed,
                    $"[인터록 차단] {s} 안전/선행 조건 미충족: {il.SourceExpr}{suffix}",
                    $"[Interlock] {s} safety/precondition not met: {il.SourceExpr}{suffix}",
                    "표시된 인터록 입력 조건을 정상 복구 후 재기동",
                    "Restore the listed interlock condition, then restart"));
            }

            // A Work without a while expression gets no WhileConditionReleased row.
            if (w.WhileExpr != null)
            {
                string expr = w.WhileExpr.Value;
                result.Add(entry("DS2-ILK", "WhileConditionReleased", "INTERLOCK", w, di, doAddr, "", "", wd, expr, "", diag, NotExposed,
                    $"[유지조건 해제] {s} while 조건 해제: {expr}",
                    $"[Hold condition] {s} while condition released: {expr}",
                    "while 조건 입력을 복구한 뒤 재기동",
                    "Restore the while condition input, then restart"));
            }
        }
        // Converts to an F# list, keeping the emission order.
        return ListModule.OfSeq(result);
    }

    /// <summary>
    /// Twenty-three column names whose order must match the field order in toCsv. The CSV calls the
    /// system and flow columns "system" and "flow", not systemName and flowName.
    /// </summary>
    static readonly FSharpList<string> DictionaryCsvHeader = FSharpList<string>.Cons("alarmId",
        FSharpList<string>.Cons("code", FSharpList<string>.Cons("kind", FSharpList<string>.Cons("severity",
        FSharpList<string>.Cons("group", FSharpList<string>.Cons("workId",
        FSharpList<string>.Cons("qualifiedId", FSharpList<string>.Cons("sourceName",
        FSharpList<string>.Cons("system", FSharpList<string>.Cons("flow",
        FSharpList<string>.Cons("diAddress", FSharpList<string>.Cons("doAddress",
        FSharpList<string>.Cons("peerWorkId", FSharpList<string>.Cons("peerDiAddress",
        FSharpList<string>.Cons("watchdogMs", FSharpList<string>.Cons("sourceExpr",
        FSharpList<string>.Cons("reason", FSharpList<string>.Cons("triggerRole",
        FSharpList<string>.Cons("triggerSymbol", FSharpList<string>.Cons("messageKo",
        FSharpList<string>.Cons("messageEn", FSharpList<string>.Cons("recoveryGuideKo",
        FSharpList<string>.Cons("recoveryGuideEn", FSharpList<string>.Empty)))))))))))))))))))))));

    public static FSharpList<string> csvHeader => DictionaryCsvHeader;

    public static string toCsv(FSharpList<AlarmEntry> entries)
    {
        // Builds one 23-field row per entry in the same order as DictionaryCsvHeader. The watchdog
        // value is the only field that is not already a string.
        var rows = entries.Select(e => FSharpList<string>.Cons(e.alarmId,
            FSharpList<string>.Cons(e.code, FSharpList<string>.Cons(e.kind, FSharpList<string>.Cons(e.severity,
            FSharpList<string>.Cons(e.group, FSharpList<string>.Cons(e.workId, FSharpList<string>.Cons(e.qualifiedId,
            FSharpList<string>.Cons(e.sourceName, FSharpList<string>.Cons(e.systemName, FSharpList<string>.Cons(e.flowName,
            FSharpList<string>.Cons(e.diAddress, FSharpList<string>.Cons(e.doAddress, FSharpList<string>.Cons(e.peerWorkId,
            FSharpList<string>.Cons(e.peerDiAddress, FSharpList<string>.Cons(e.watchdogMs.ToString(),
            FSharpList<string>.Cons(e.sourceExpr, FSharpList<string>.Cons(e.reason, FSharpList<string>.Cons(e.triggerRole,
            FSharpList<string>.Cons(e.triggerSymbol, FSharpList<string>.Cons(e.messageKo,
            FSharpList<string>.Cons(e.messageEn, FSharpList<string>.Cons(e.recoveryGuideKo,
            FSharpList<string>.Cons(e.recoveryGuideEn, FSharpList<string>.Empty)))))))))))))))))))))))).ToList();
        // The header is prepended as the first row, and a final newline is appended after the text
        // from ReportHelpers.csv.
        return ReportHelpers.csv(FSharpList<FSharpList<string>>.Cons(csvHeader,
            ListModule.OfSeq(rows))) + "\n";
    }

    /// <summary>
    /// Uses the same field order as the CSV, with two differences: watchdogMs is a JSON number, and
    /// the messages and recovery guides are nested as objects with ko and en members instead of
    /// four flat fields.
    /// </summary>
    public static JsonObject entryJson(AlarmEntry e)
    {
        return HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("alarmId", HmiScadaCommon.textNode(e.alarmId)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("code", HmiScadaCommon.textNode(e.code)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("kind", HmiScadaCommon.textNode(e.kind)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("severity", HmiScadaCommon.textNode(e.severity)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("group", HmiScadaCommon.textNode(e.group)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("workId", HmiScadaCommon.textNode(e.workId)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("qualifiedId", HmiScadaCommon.textNode(e.qualifiedId)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("sourceName", HmiScadaCommon.textNode(e.sourceName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("system", HmiScadaCommon.textNode(e.systemName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("flow", HmiScadaCommon.textNode(e.flowName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("diAddress", HmiScadaCommon.textNode(e.diAddress)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("doAddress", HmiScadaCommon.textNode(e.doAddress)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("peerWorkId", HmiScadaCommon.textNode(e.peerWorkId)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("peerDiAddress", HmiScadaCommon.textNode(e.peerDiAddress)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("watchdogMs", JsonValue.Create(e.watchdogMs)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("sourceExpr", HmiScadaCommon.textNode(e.sourceExpr)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("reason", HmiScadaCommon.textNode(e.reason)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("triggerRole", HmiScadaCommon.textNode(e.triggerRole)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("triggerSymbol", HmiScadaCommon.textNode(e.triggerSymbol)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("message", HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("ko", HmiScadaCommon.textNode(e.messageKo)),
                FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("en", HmiScadaCommon.textNode(e.messageEn)),
                FSharpList<Tuple<string, JsonNode>>.Empty)))),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("recoveryGuide", HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("ko", HmiScadaCommon.textNode(e.recoveryGuideKo)),
                FSharpList<Tuple<string, JsonNode>>.Cons(
                new Tuple<string, JsonNode>("en", HmiScadaCommon.textNode(e.recoveryGuideEn)),
                FSharpList<Tuple<string, JsonNode>>.Empty)))),
            FSharpList<Tuple<string, JsonNode>>.Empty))))))))))))))))))))));
    }

    /// Aggregate JSON: header, per-code counts and all entries.
    public static JsonObject toJson(ControlProjectIr ir, FSharpList<AlarmEntry> entries)
    {
        // Groups entries by code and sorts the groups by ordinal code, so the DS2-HS keys come
        // before DS2-ILK. Codes with no entries do not appear.
        var byCode = ListModule.SortWith(
            FuncConvert.FromFunc<Tuple<string, FSharpList<AlarmEntry>>, Tuple<string, FSharpList<AlarmEntry>>, int>(
                (a, b) => string.CompareOrdinal(a.Item1, b.Item1)),
            ListModule.GroupBy(FuncConvert.FromFunc<AlarmEntry, string>(e => e.code), entries));
        // Each count is the group size. For a Work with two peers, one interlock and no call
        // target this gives HS01 1, HS02 2, HS03 3, HS04 1 and ILK 1.
        var byCodeFields = ListModule.Map(
            FuncConvert.FromFunc<Tuple<string, FSharpList<AlarmEntry>>, Tuple<string, JsonNode>>(kv =>
                new Tuple<string, JsonNode>(kv.Item1, JsonValue.Create(kv.Item2.Length))), byCode);
        // Schema, code numbering, exposed-bit note and physicalAcceptance are fixed strings. Only
        // the project name, project uid, entryCount, byCode and entries depend on the input.
        return HmiScadaCommon.jsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("schema", HmiScadaCommon.textNode("melronor-hmi-alarm-dictionary/1")),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("project", HmiScadaCommon.textNode(ir.ProjectName)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("projectUid", HmiScadaCommon.textNode(ir.ProjectUid)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("codeNumbering", HmiScadaCommon.textNode(
                "docs/01 DS2 language specification (DS2-HS01 short, HS02 interlock, HS03 timeout, HS04 open, HS05 re-entry) + DS2-ILK")),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("exposedPlcFaultBits", HmiScadaCommon.textNode(
                "Only the per-Work watchdog fault (HS03) and the aggregate HMI_ANY_FAULT are separate PLC HMI tags; other rows are diagnostic texts without a dedicated bit.")),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("entryCount", JsonValue.Create(entries.Length)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("byCode", HmiScadaCommon.jsonObject(byCodeFields)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("entries", HmiScadaCommon.objectArray(
                ListModule.Map(FuncConvert.FromFunc<AlarmEntry, JsonObject>(entryJson), entries))),
            FSharpList<Tuple<string, JsonNode>>.Cons(
            new Tuple<string, JsonNode>("physicalAcceptance", HmiScadaCommon.textNode("NOT_RUN")),
            FSharpList<Tuple<string, JsonNode>>.Empty))))))))));
    }
}
