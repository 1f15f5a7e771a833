/*
 * Builds the HMI export package for a control project. generateHmiPackageWithResolved first
 * settles on a canonical symbol table: the given one, or one resolved from the given SDF, or from
 * an SDF synthesized from the IR. It then fills utility slots in three passes (fixed global
 * command bindings, one slot per work, then parameter write slots) and writes each slot as a CSV
 * row as well. A shared set of already-claimed write tags lets later passes skip repeated tags,
 * and a final grouping check rejects any non-blank write tag that still appears twice. Unit slots
 * are built per work, and render produces a static offline HTML page whose command buttons are all
 * disabled. The nested FSharpFunc subclasses are function objects passed to the F# List and Seq
 * modules.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Codegen.TypedPlcIr;
using static Melronor.Codegen.VendorUserFbIr;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Core;
namespace Melronor.Export.HmiScada
{
    public static partial class WebHmiHtmlEmitter
    {
        /// <summary>
        /// Wraps a disabled button and a tooltip span in a focusable span. Label and offline
        /// message are HTML-encoded, but key and tone go into attributes exactly as given; render
        /// passes fixed ASCII identifiers for both. aria-describedby refers to the paragraph with
        /// id hmi-offline-note that render writes into the page header.
        /// </summary>
        internal static string RenderDisabledCommandButton(string key, string label, string tone)
        {
            var encodedLabel = System.Net.WebUtility.HtmlEncode(label);
            var offlineTitle = System.Net.WebUtility.HtmlEncode("내보낸 파일은 실행 장치에 연결되어 있지 않습니다. DS Studio의 HMI 창에서 연결 후 조작하세요.");
            var toneClass = tone;
            var commandKey = key;
            var buttonLabel = System.Net.WebUtility.HtmlEncode(label);
            var offlineReason = System.Net.WebUtility.HtmlEncode("내보낸 파일은 실행 장치에 연결되어 있지 않습니다. DS Studio의 HMI 창에서 연결 후 조작하세요.");
            // The aria-label appends a Korean suffix marking the command as unavailable while
            // unconnected. Tone becomes the button's second CSS class, which the .command.green,
            // .command.amber and .command.red rules in render's stylesheet colour.
            return
                String.Format(
                    "<span class='command-hint' tabindex='0' role='group' aria-label='{0} · 미연결로 사용 불가' title='{1}'><button type='button' class='command {2}' data-hmi-command='{3}' disabled aria-describedby='hmi-offline-note'>{4}</button><span class='reason' role='tooltip'>{5}</span></span>",
                    encodedLabel,
                    offlineTitle,
                    toneClass,
                    commandKey,
                    buttonLabel,
                    offlineReason);
        }
        /// <summary>
        /// The HMI package of a project without a given SDF or symbol table: both are resolved
        /// from the IR.
        /// </summary>
        public static HmiPackage generateHmiPackage(ControlProjectIr ir)
        {
            // Both nulls are F# None, so the canonical table is resolved from an SDF synthesized
            // from the IR.
            return generateHmiPackageWithResolved(null, null, ir);
        }
        /// <summary>
        /// Returns the package with panel ids, utility slots, unit slots, the slot CSV and the
        /// offline HTML. It throws ArgumentException when two utility slots end up with the same
        /// non-blank PLC write tag.
        /// </summary>
        public static HmiPackage generateHmiPackageWithResolved(
            FSharpOption<SdfDocument> sdfOpt,
            FSharpOption<CanonicalHmiSymbolTable> canonOpt,
            ControlProjectIr ir)
        {
            // A fixed list of fifteen panel ids that does not depend on the IR.
            FSharpList<string> panels =
                ListModule.OfArray(
                    new string[] {
                        "01_MainOperation",
                        "02_ManualJog",
                        "03_OriginReturn",
                        "04_StepAndSingleCycle",
                        "05_RealtimeAlarm",
                        "06_InterlockDiagnostics",
                        "07_SilentStopTrace",
                        "08_IoMonitor",
                        "09_TimerAndRecipe",
                        "10_ProductionKpi",
                        "11_SequenceTiming",
                        "12_UnitStatus",
                        "13_PredictiveMaintenance_EVDAZA",
                        "14_HistoryAndAudit",
                        "15_CommAndSystem"
                    });
            var utilityList = new List<HmiUtilitySlot>();
            var csvBuilder = new StringBuilder();
            // Every row below keeps this column order, which matches the positional arguments of
            // the HmiUtilitySlot constructor. PanelID is always OP1_MAIN.
            csvBuilder.AppendLine("SlotID,PanelID,TargetDevice,PlcReadTag,PlcWriteTag,LampColorOn,SafetyGuard");
            // A given canonical table takes precedence, and sdfOpt is consulted only when canonOpt
            // is None.
            var canon =
                canonOpt == null
                    ? resolveCanonicalHmiSymbolTable(
                        sdfOpt == null
                            ? synthesizeSdfFromIr(ir)
                            : sdfOpt.Value, ir)
                    : canonOpt.Value;
            var plan = canon.HmiPlan;
            var declaredVars = canon.DeclaredVariables;
            // Each tuple holds, in order: target device, read tag (a status or lamp symbol), write
            // tag (a pushbutton symbol), lamp colour, and a safety guard expression built as text
            // from plan symbols and the literal name HMI_ANY_FAULT. The twelve entries become
            // slots #OP_S01# to #OP_S12#. ESTOP and HEARTBEAT are guarded by the constant TRUE.
            var globalUtilityBindings =
                new Tuple<string, string, string, string, string>[] {
                    new Tuple<string, string, string, string, string>(
                        "AUTO_MODE",
                        plan.ModeAutoStSymbol,
                        plan.ModeAutoPbSymbol,
                        "GREEN",
                        String.Format(
                            "NOT {0} AND NOT {1}",
                            plan.EstopSymbol,
                            plan.ModeManualPbSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "MANUAL_MODE",
                        plan.ModeManualStSymbol,
                        plan.ModeManualPbSymbol,
                        "AMBER",
                        String.Format("NOT {0}", plan.EstopSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "CYCLE_START",
                        plan.RunActiveStSymbol,
                        plan.StartPbSymbol,
                        "GREEN",
                        String.Format(
                            "{0} AND NOT {1} AND NOT HMI_ANY_FAULT",
                            plan.ModeAutoStSymbol,
                            plan.StopPbSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "CYCLE_STOP",
                        plan.LampAmberSymbol,
                        plan.StopPbSymbol,
                        "AMBER",
                        String.Format("{0} OR {1}", plan.RunActiveStSymbol, plan.HoldStSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "CYCLE_HOLD",
                        plan.HoldStSymbol,
                        plan.HoldPbSymbol,
                        "AMBER",
                        String.Format(
                            "{0} AND {1} AND NOT {2}",
                            plan.ModeAutoStSymbol,
                            plan.RunActiveStSymbol,
                            plan.StopPbSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "ORIGIN_RETURN",
                        plan.OriginOkStSymbol,
                        plan.HomingPbSymbol,
                        "GREEN",
                        String.Format(
                            "{0} AND NOT {1} AND NOT HMI_ANY_FAULT",
                            plan.ModeManualStSymbol,
                            plan.EstopSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "ALARM_RESET",
                        plan.LampRedSymbol,
                        plan.AlarmResetPbSymbol,
                        "RED",
                        String.Format("HMI_ANY_FAULT AND NOT {0}", plan.EstopSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "BUZZER_SILENCE",
                        plan.BuzzerOutSymbol,
                        plan.BuzzerStopPbSymbol,
                        "AMBER",
                        plan.BuzzerOutSymbol),
                    new Tuple<string, string, string, string, string>(
                        "ESTOP",
                        plan.LampRedSymbol,
                        plan.EstopSymbol,
                        "RED",
                        "TRUE"),
                    new Tuple<string, string, string, string, string>(
                        "SINGLE_STEP",
                        plan.RunActiveStSymbol,
                        plan.StepPbSymbol,
                        "AMBER",
                        String.Format(
                            "{0} AND NOT {1} AND NOT HMI_ANY_FAULT",
                            plan.ModeManualStSymbol,
                            plan.EstopSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "SINGLE_CYCLE",
                        plan.RunActiveStSymbol,
                        plan.SingleCyclePbSymbol,
                        "GREEN",
                        String.Format(
                            "{0} AND NOT {1} AND NOT HMI_ANY_FAULT",
                            plan.ModeAutoStSymbol,
                            plan.EstopSymbol)),
                    new Tuple<string, string, string, string, string>(
                        "HEARTBEAT",
                        plan.CommOkSymbol,
                        plan.HeartbeatInSymbol,
                        "GREEN",
                        "TRUE")
                };
            // Ordinal set of write tags claimed so far. Global bindings are added without checking
            // Add's result, so a repeat among them is caught by the duplicate check further down.
            // The jog and parameter passes use Add's result to decide whether a tag may still be
            // taken.
            var assignedWrites = new HashSet<string>(StringComparer.Ordinal);
            var indexedBindings =
                ListModule.Indexed(ListModule.OfArray(globalUtilityBindings));
            // Indexed yields zero-based positions: i = 0 gives "#OP_S01#". D2 only pads to two
            // digits, so position 100 and above gives three digits.
            foreach (var acc in indexedBindings) {
                var g = acc.Item2;
                var i = acc.Item1;
                var sid = String.Format("#OP_S{0:D2}#", i + 1);
                // Blank write tags are never claimed, so they cannot block a later tag.
                if (!String.IsNullOrWhiteSpace(g.Item3)) {
                    assignedWrites.Add(g.Item3);
                }
                utilityList.Add(
                    new HmiUtilitySlot(
                        sid,
                        "OP1_MAIN",
                        g.Item1,
                        g.Item2,
                        g.Item3,
                        g.Item4,
                        g.Item5));
                csvBuilder.AppendLine(
                    String.Format(
                        "{0},OP1_MAIN,{1},{2},{3},{4},{5}",
                        CodegenEngine.csvEscape(sid),
                        CodegenEngine.csvEscape(g.Item1),
                        CodegenEngine.csvEscape(g.Item2),
                        CodegenEngine.csvEscape(g.Item3),
                        CodegenEngine.csvEscape(g.Item4),
                        CodegenEngine.csvEscape(g.Item5)));
            }
            // Work slots continue the same numbering. With twelve bindings, the first work gets
            // #OP_S13#.
            var seqCounter = globalUtilityBindings.Length + 1;
            var worksList = ir.Works;
            foreach (var w in worksList) {
                var sid = String.Format("#OP_S{0:D2}#", seqCounter);
                seqCounter = seqCounter + 1;
                // The counter is incremented before this test, so the colour follows the next
                // number. #OP_S13# sees 14 and gets GREEN, #OP_S14# gets AMBER, and the colours
                // alternate from there.
                var soundColor =
                    seqCounter % 2 == 0
                        ? "GREEN"
                        : "AMBER";
                string goingVar = null;
                string readTag = null;
                string writeTag = null;
                // TryFind returns null (None) when the canonical table has no row for this work
                // id.
                var rowOpt =
                    MapModule.TryFind<string, CanonicalWorkHmiSymbolRow>(
                        w.Id,
                        canon.ByWorkId);
                // The local names do not match the columns. By constructor position, goingVar
                // fills PlcReadTag, readTag (the jog symbol) fills PlcWriteTag, and writeTag (the
                // guard) fills SafetyGuard.
                if (rowOpt != null) {
                    var crow = rowOpt.Value;
                    string jogPart;
                    var joJ = crow.JogReqOpt;
                    if (joJ == null) {
                        jogPart = "";
                    } else {
                        var jogSym = joJ.Value;
                        // The jog request is used as the write tag only if no earlier slot claimed
                        // it. Otherwise the write tag stays blank, which keeps the slot out of the
                        // duplicate check.
                        if (assignedWrites.Add(jogSym)) {
                            jogPart = jogSym;
                        } else {
                            jogPart = "";
                        }
                    }
                    string whilePart;
                    var joW = crow.WhileOkOpt;
                    if (joW == null) {
                        whilePart = "";
                    } else {
                        var whileNm = joW.Value;
                        whilePart = " AND " + whileNm;
                    }
                    string ilkPart;
                    var joI = crow.IlkOkOpt;
                    if (joI == null) {
                        ilkPart = "";
                    } else {
                        var ilkNm = joI.Value;
                        ilkPart = " AND " + ilkNm;
                    }
                    // Example: with manual status M_ST, comm symbol COMM, fault W1_FLT, while
                    // symbol W1_WOK and no interlock, the guard is "M_ST AND COMM AND
                    // GLOBAL_GATE_SNAP AND NOT W1_FLT AND W1_WOK".
                    var uiCond =
                        String.Format(
                            "{0} AND {1} AND GLOBAL_GATE_SNAP AND NOT {2}{3}{4}",
                            plan.ModeManualStSymbol,
                            plan.CommOkSymbol,
                            crow.Fault,
                            whilePart,
                            ilkPart);
                    goingVar = crow.Going;
                    readTag = jogPart;
                    writeTag = uiCond;
                } else {
                    // A work without a canonical row gets a placeholder read tag, a blank write
                    // tag and a guard of only GLOBAL_GATE_SNAP.
                    goingVar = "NOT_EXPOSED_BY_PLC_PROGRAM";
                    readTag = "";
                    writeTag = "GLOBAL_GATE_SNAP";
                }
                utilityList.Add(
                    new HmiUtilitySlot(
                        sid,
                        "OP1_MAIN",
                        w.Id,
                        goingVar,
                        readTag,
                        soundColor,
                        writeTag));
                csvBuilder.AppendLine(
                    String.Format(
                        "{0},OP1_MAIN,{1},{2},{3},{4},{5}",
                        CodegenEngine.csvEscape(sid),
                        CodegenEngine.csvEscape(w.Id),
                        CodegenEngine.csvEscape(goingVar),
                        CodegenEngine.csvEscape(readTag),
                        CodegenEngine.csvEscape(soundColor),
                        CodegenEngine.csvEscape(writeTag)));
            }
            // Each writable parameter can add up to two slots, a request slot and a value slot.
            // Both use the #OP_P prefix but continue the shared counter. With twelve bindings and
            // three works, the first parameter slot is #OP_P16#.
            var writableParams = plan.WritableParams;
            foreach (var pw in writableParams) {
                // Because && short-circuits, the request symbol is claimed only when both it and
                // the applied symbol are declared variables.
                if (declaredVars.Contains(pw.AppliedSymbol)
                    && declaredVars.Contains(pw.WriteReqSymbol)) {
                    if (assignedWrites.Add(pw.WriteReqSymbol)) {
                        var sid = String.Format("#OP_P{0:D2}#", seqCounter);
                        seqCounter = seqCounter + 1;
                        var uiCond =
                            String.Format(
                                "{0} AND {1} AND GLOBAL_GATE_SNAP",
                                plan.ModeManualStSymbol,
                                plan.CommOkSymbol);
                        utilityList.Add(
                            new HmiUtilitySlot(
                                sid,
                                "OP1_MAIN",
                                pw.QualifiedName,
                                pw.AppliedSymbol,
                                pw.WriteReqSymbol,
                                "AMBER",
                                uiCond));
                        csvBuilder.AppendLine(
                            String.Format(
                                "{0},OP1_MAIN,{1},{2},{3},AMBER,{4}",
                                CodegenEngine.csvEscape(sid),
                                CodegenEngine.csvEscape(pw.QualifiedName),
                                CodegenEngine.csvEscape(pw.AppliedSymbol),
                                CodegenEngine.csvEscape(pw.WriteReqSymbol),
                                CodegenEngine.csvEscape(uiCond)));
                    }
                }
                // This check is independent of the request branch. The value symbol only needs to
                // be declared and unclaimed, and Add claims it in the same test.
                if (declaredVars.Contains(pw.WriteValSymbol)
                    && assignedWrites.Add(pw.WriteValSymbol)) {
                    var sid = String.Format("#OP_P{0:D2}#", seqCounter);
                    seqCounter = seqCounter + 1;
                    // The guard is the same for both parameter slots: manual mode, comm OK and the
                    // global gate, with no per-work fault term.
                    var uiCond =
                        String.Format(
                            "{0} AND {1} AND GLOBAL_GATE_SNAP",
                            plan.ModeManualStSymbol,
                            plan.CommOkSymbol);
                    utilityList.Add(
                        new HmiUtilitySlot(
                            sid,
                            "OP1_MAIN",
                            String.Concat(pw.QualifiedName, ".Value"),
                            pw.AppliedSymbol,
                            pw.WriteValSymbol,
                            "AMBER",
                            uiCond));
                    csvBuilder.AppendLine(
                        String.Format(
                            "{0},OP1_MAIN,{1},{2},{3},AMBER,{4}",
                            CodegenEngine.csvEscape(sid),
                            CodegenEngine.csvEscape(
                                String.Concat(pw.QualifiedName, ".Value")),
                            CodegenEngine.csvEscape(pw.AppliedSymbol),
                            CodegenEngine.csvEscape(pw.WriteValSymbol),
                            CodegenEngine.csvEscape(uiCond)));
                }
            }
            // The pipeline keeps slots with a non-blank write tag, groups them by that tag, and
            // keeps only groups of more than one slot as messages such as "TAG ->
            // [#OP_S01#(AUTO_MODE), #OP_P16#(Axis.Speed)]".
            var duplicatePlcWrites =
                SeqModule.ToList(
                    SeqModule.Choose(
                        WebHmiHtmlEmitter.DuplicateWriteTagReporter.Instance,
                        SeqModule.GroupBy(
                            WebHmiHtmlEmitter.SlotWriteTagSelector.Instance,
                            SeqModule.Filter(
                                WebHmiHtmlEmitter.NonBlankWriteTagFilter.Instance,
                                utilityList))));
            // An F# list has a null tail only when it is empty, so a non-null tail means at least
            // one duplicate was found.
            if (duplicatePlcWrites.TailOrNull != null) {
                var detail =
                    String.Concat(
                        "Duplicate HMI PlcWriteTag assignment across utilitySlots: ",
                        String.Join(
                            "; ",
                            duplicatePlcWrites.ToArray()));
                // The second argument is the ArgumentException parameter name and carries the
                // error code. The message joins all duplicate groups with "; ".
                throw new System.ArgumentException(
                    detail,
                    "EXPORT-E500_DUPLICATE_HMI_WRITE_TAG");
            }
            // Unit slots are numbered by work position alone (#OP_UNIT01#, #OP_UNIT02#, …),
            // independent of the utility slot counter.
            var unitSlotList = new List<HmiUnitSlot>();
            var innerIndexed = ListModule.Indexed(ir.Works);
            foreach (var acc in innerIndexed) {
                var w = acc.Item2;
                var addIdx = acc.Item1;
                var seq001 = addIdx + 1;
                var sid = String.Format("#OP_UNIT{0:D2}#", seq001);
                var rowOptTmp =
                    MapModule.TryFind<string, CanonicalWorkHmiSymbolRow>(
                        w.Id,
                        canon.ByWorkId);
                // This checks only whether the canonical row has a jog request. It does not check
                // whether the jog tag was actually assigned as a write tag above.
                var hasJog =
                    rowOptTmp != null
                    && rowOptTmp.Value.JogReqOpt != null;
                // Buttons always run Auto, then Manual if the work has a jog request, then
                // OriginReturn, Step and SingleCycle.
                var btns = new List<string> { "Auto" };
                if (hasJog) {
                    btns.Add("Manual");
                }
                btns.Add("OriginReturn");
                btns.Add("Step");
                btns.Add("SingleCycle");
                unitSlotList.Add(
                    new HmiUnitSlot(
                        sid,
                        w.Id,
                        w.SystemName,
                        ListModule.OfSeq(btns),
                        w.InitialFinished));
            }
            // The page is rendered from the IR alone and does not use the canonical table or the
            // slots built above.
            var html =
                render(
                    ir);
            // AppendLine uses the platform newline, so CRLF is replaced to give the CSV LF line
            // endings on every platform.
            return
                new HmiPackage(
                    "SVC-11",
                    "DS Studio HMI · Responsive Offline Model View",
                    panels,
                    ListModule.OfSeq(utilityList),
                    ListModule.OfSeq(unitSlotList),
                    csvBuilder.ToString().Replace("\r\n", "\n"),
                    html);
        }
        /// <summary>
        /// The offline panel page: project header, the disabled operator commands (the page is
        /// not connected to a runtime) and one unit card per system instance listing its works
        /// with their initial state.
        /// </summary>
        internal static string render(ControlProjectIr ir)
        {
            // The page is built by appending fixed HTML fragments in document order; the inline
            // stylesheet defines the command colours and the unit grid.
            var sb = new StringBuilder();
            // The encoded project name is reused for both the title element and the header.
            var title = WebUtility.HtmlEncode(ir.ProjectName);
            sb.Append("<!DOCTYPE html>\n<html lang=\"ko\">\n<head>\n<meta charset=\"utf-8\"/>\n<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/>\n");
            sb.Append("<title>").Append(title).Append(" · HMI</title>\n");
            sb.Append("<style>body{font-family:sans-serif;margin:0;background:#0f172a;color:#e2e8f0}header,main{padding:12px 16px}.commands{display:flex;flex-wrap:wrap;gap:8px}.command{padding:8px 14px;border-radius:6px;border:0}.command.green{background:#166534;color:#fff}.command.amber{background:#92400e;color:#fff}.command.red{background:#991b1b;color:#fff}.command-hint .reason{display:none}.command-hint:hover .reason,.command-hint:focus .reason{display:block;font-size:12px}.units{display:grid;grid-template-columns:repeat(auto-fill,minmax(260px,1fr));gap:12px}.unit{background:#1e293b;border-radius:8px;padding:10px}.work{display:flex;justify-content:space-between;font-family:monospace}.state{color:#94a3b8}</style>\n");
            sb.Append("</head>\n<body>\n<header>\n");
            sb.Append("<h1>").Append(title).Append("</h1>\n");
            // ScanPeriodMs is appended with the StringBuilder's default formatting of its type.
            sb.Append("<p class=\"mono\">").Append(WebUtility.HtmlEncode(ir.ProjectUid)).Append(" · scan ").Append(ir.ScanPeriodMs).Append(" ms</p>\n");
            // This id is the target of aria-describedby on every disabled button; the Korean text
            // explains that the exported page is an offline model view.
            sb.Append("<p id=\"hmi-offline-note\">내보낸 HMI 파일은 오프라인 모델 뷰입니다. 조작은 DS Studio의 HMI 창에서 실행 장치에 연결한 뒤 가능합니다.</p>\n");
            sb.Append("</header>\n<main>\n<section class=\"commands\" aria-label=\"operator commands\">\n");
            // Eleven commands with Korean display labels and tone classes. The keys match the
            // global binding devices in generateHmiPackageWithResolved, except that HEARTBEAT has
            // no button here.
            var commands = new Tuple<string, string, string>[] {
                Tuple.Create("AUTO_MODE", "자동", "green"),
                Tuple.Create("MANUAL_MODE", "수동", "amber"),
                Tuple.Create("CYCLE_START", "기동", "green"),
                Tuple.Create("CYCLE_STOP", "정지", "amber"),
                Tuple.Create("CYCLE_HOLD", "일시정지", "amber"),
                Tuple.Create("ORIGIN_RETURN", "원점복귀", "green"),
                Tuple.Create("SINGLE_STEP", "스텝", "amber"),
                Tuple.Create("SINGLE_CYCLE", "1사이클", "green"),
                Tuple.Create("ALARM_RESET", "알람 리셋", "red"),
                Tuple.Create("BUZZER_SILENCE", "부저 정지", "amber"),
                Tuple.Create("ESTOP", "비상정지", "red"),
            };
            foreach (var c in commands)
                sb.Append(RenderDisabledCommandButton(c.Item1, c.Item2, c.Item3)).Append("\n");
            sb.Append("</section>\n<section class=\"units\" aria-label=\"units\">\n");
            // Works are grouped by SystemInstanceId, giving one unit card per system instance,
            // with the id as the group key.
            foreach (var unit in ListModule.GroupBy(WorkSystemIdSelector.Instance, ir.Works))
            {
                // The same encoded instance id is used as the data-system attribute and the card
                // heading.
                sb.Append("<div class=\"unit\" data-system=\"").Append(WebUtility.HtmlEncode(unit.Item1)).Append("\">\n<h2>").Append(WebUtility.HtmlEncode(unit.Item1)).Append("</h2>\n");
                foreach (var w in unit.Item2)
                {
                    // Finished takes precedence over phase, so a finished work shows "Finish" even
                    // if its phase is Going. Any other non-Going phase shows "Ready".
                    var state = w.InitialFinished ? "Finish" : (w.InitialPhase.IsGoing ? "Going" : "Ready");
                    // Each row shows FlowName.SourceName on the left and the state on the right,
                    // with the work id as a data attribute.
                    sb.Append("<div class=\"work\" data-work-id=\"").Append(WebUtility.HtmlEncode(w.Id)).Append("\"><span>")
                      .Append(WebUtility.HtmlEncode(w.FlowName)).Append(".").Append(WebUtility.HtmlEncode(w.SourceName))
                      .Append("</span><span class=\"state\">").Append(state).Append("</span></div>\n");
                }
                sb.Append("</div>\n");
            }
            sb.Append("</section>\n</main>\n</body>\n</html>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Key function that render passes to ListModule.GroupBy to put works into unit cards.
        /// </summary>
        [Serializable()]
        internal sealed class WorkSystemIdSelector : FSharpFunc<IrWork, string>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal WorkSystemIdSelector() { }

            public override string Invoke(IrWork work)
            {
                return work.SystemInstanceId;
            }

            /// <summary>
            /// A single shared instance; the function object has no state.
            /// </summary>
            internal static readonly WorkSystemIdSelector Instance = new WorkSystemIdSelector();

        }

        /// <summary>
        /// Predicate that is true when a channel writer's WriterWorkUid equals the captured work's
        /// minted LogicId under ordinal comparison.
        /// </summary>
        [Serializable()]
        internal sealed class WriterWorkMatcher : FSharpFunc<IoChannelWriterSpecV2, bool>
        {
            /// <summary>
            /// The work captured at construction and compared on every Invoke.
            /// </summary>
            public IrWork work;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal WriterWorkMatcher(IrWork work)
            {
                this.work = work;
            }

            public override bool Invoke(IoChannelWriterSpecV2 wr)
            {
                var matches =
                    String.Equals(
                        wr.WriterWorkUid,
                        this.work.MintedIds.LogicId,
                        StringComparison.Ordinal);
                return matches;
            }

        }

        /// <summary>
        /// Predicate that matches a channel binding to the captured work: first by logical path,
        /// then through the binding's writers. Path "A.B" matches the work id "A.B" and "A.B.x",
        /// but not "A.BC", because of the appended dot.
        /// </summary>
        [Serializable()]
        internal sealed class ChannelBindingMatcher : FSharpFunc<IoChannelBindingV2, bool>
        {
            public IrWork work;

            [System.Diagnostics.DebuggerNonUserCode()]
            internal ChannelBindingMatcher(IrWork work)
            {
                this.work = work;
            }

            public override bool Invoke(IoChannelBindingV2 ch)
            {
                if (String.Equals(
                            ch.LogicalPath,
                            this.work.QualifiedId,
                            StringComparison.Ordinal)
                    || ch.LogicalPath.StartsWith(
                            String.Concat(this.work.QualifiedId, "."),
                            StringComparison.Ordinal)) {
                    return true;
                } else {
                    // When LogicId is blank the writer scan is skipped, so a blank id never
                    // matches through writers, even against writers with a blank uid.
                    var lacksLogicId =
                        String.IsNullOrWhiteSpace(this.work.MintedIds.LogicId);
                    if (!lacksLogicId) {
                        // True if any writer of the channel passes WriterWorkMatcher for this
                        // work.
                        return
                            ListModule.Exists(
                                new WebHmiHtmlEmitter.WriterWorkMatcher(
                                    this.work), ch.Writers);
                    }
                    return false;
                }
            }

        }

        /// <summary>
        /// Formats a slot as "slotId(target)", for example "#OP_S01#(AUTO_MODE)", for the duplicate
        /// report.
        /// </summary>
        [Serializable()]
        internal sealed class HmiUtilitySlotFormatter : FSharpFunc<HmiUtilitySlot, string>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal HmiUtilitySlotFormatter() { }

            public override string Invoke(HmiUtilitySlot s)
            {
                return
                    String.Format("{0}({1})", s.slotIdValue, s.targetDeviceValue);
            }

            internal static readonly HmiUtilitySlotFormatter Instance = new HmiUtilitySlotFormatter();

        }

        /// <summary>
        /// Choose callback over (writeTag, slots) groups. It returns Some with a report line for
        /// groups of two or more, and null (None) otherwise, so Choose drops single-slot groups.
        /// </summary>
        [Serializable()]
        internal sealed class DuplicateWriteTagReporter : FSharpFunc<Tuple<string, IEnumerable<HmiUtilitySlot>>, FSharpOption<string>>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal DuplicateWriteTagReporter() { }

            public override FSharpOption<string> Invoke(Tuple<string, IEnumerable<HmiUtilitySlot>> tupledArg)
            {
                var key = tupledArg.Item1;
                var rows = tupledArg.Item2;
                // The group is materialized once so that it can be both counted and mapped.
                var forms = SeqModule.ToList(rows);
                if (forms.Length > 1) {
                    var formTargets =
                        String.Join(
                            ", ",
                            ListModule.Map(
                                HmiUtilitySlotFormatter.Instance,
                                forms));
                    return
                        FSharpOption<string>.Some(
                            String.Format("{0} -> [{1}]", key, formTargets));
                }
                return null;
            }

            internal static readonly DuplicateWriteTagReporter Instance = new DuplicateWriteTagReporter();

        }

        /// <summary>
        /// Grouping key for the duplicate check, the slot's PLC write tag, compared as a string.
        /// </summary>
        [Serializable()]
        internal sealed class SlotWriteTagSelector : FSharpFunc<HmiUtilitySlot, string>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal SlotWriteTagSelector() { }

            public override string Invoke(HmiUtilitySlot s)
            {
                return
                    s.plcWriteTagValue;
            }

            internal static readonly SlotWriteTagSelector Instance = new SlotWriteTagSelector();

        }

        /// <summary>
        /// Drops slots with a null, empty or whitespace write tag. The blank tags given to works
        /// without a row, or to works whose jog tag was already claimed, are therefore never
        /// reported as duplicates.
        /// </summary>
        [Serializable()]
        internal sealed class NonBlankWriteTagFilter : FSharpFunc<HmiUtilitySlot, bool>
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            internal NonBlankWriteTagFilter() { }

            public override bool Invoke(HmiUtilitySlot s)
            {
                return
                    !string.IsNullOrWhiteSpace(s.plcWriteTagValue);
            }

            internal static readonly NonBlankWriteTagFilter Instance = new NonBlankWriteTagFilter();

        }

    }

}
