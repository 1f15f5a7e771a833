/*
 * Renders the Korean-language safety engineering HTML report. FMEA rows from the report JSON are
 * enriched with channel and work I/O data resolved from the IR. Those rows feed four summary
 * cards, a category distribution table, an FMEA table, an interactive FAT checklist and a SISTEMA
 * inventory draft. A walk over the IR works adds extra checks for latched outputs, origin works
 * and call-level while and interlock guards. The FAT section embeds a browser script that collects
 * the filled-in checklist and downloads it, together with project metadata, as a separate JSON
 * file.
 */
namespace Melronor.Export.TimingSafetyDiag;

using Melronor.Ir;
using Melronor.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net;
using static Melronor.Core.ActionPolicy;
using Melronor.Export.Abstractions;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// Walks the F# list iteratively and returns true at the first element equal to value under
    /// ordinal comparison. It returns false once the empty list is reached, so an empty list always
    /// gives false.
    /// </summary>
    internal static bool ContainsString<T>(string value, T context, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
      while (true) {
        // A null TailOrNull marks the empty list, which ends the search with false.
        if (xs1.TailOrNull != null) {
        } else 
          return false; 
        Microsoft.FSharp.Collections.FSharpList<string> xs2 = xs1;
        Microsoft.FSharp.Collections.FSharpList<string> xs11 = xs2.TailOrNull;
        string x = xs2.HeadOrDefault;
        if (string.Equals(value, x))
          return true; 
        // Advancing to the tail and looping, rather than recursing, keeps stack depth constant
        // however long the list is.
        xs1 = xs11;
      } 
    }

    /// <summary>
    /// Builds one enriched row for each JSON object under report["fmeaRows"], passing each row's
    /// index along with it. Channel rows are keyed by id through SafetyFmeaAndFatEmitter.IdRowTupler, and MapModule.OfList
    /// keeps the last row for a duplicate key.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<EnrichedSafetyRow> buildEnrichedSafetyRows(Melronor.Ir.ControlProjectIr ir, JsonObject report) {
      // Owner-resolved channels are computed once here. The list and the id-keyed map built from
      // it are both handed to every row-builder call.
      Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> channels = Melronor.Export.Abstractions.IoChannelPlan.channelsWithResolvedOwners(ir);
      Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow> channelMap = Microsoft.FSharp.Collections.MapModule.OfList(Microsoft.FSharp.Collections.ListModule.Map((Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow, Tuple<string, Melronor.Export.Abstractions.IoChannelPlan.IoChannelRow>>)SafetyFmeaAndFatEmitter.IdRowTupler.Instance, channels));
      // A map from string key to a pair of string lists, produced by resolveWorkBoundIo. The row
      // builder receives it alongside the channel data.
      Microsoft.FSharp.Collections.FSharpMap<string, Tuple<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpList<string>>> buildWorkBoundIo = Melronor.Export.Abstractions.IoChannelPlan.resolveWorkBoundIo(ir);
      // MapIndexed passes each row's zero-based position, so the enriched rows keep the order they
      // have in the report.
      return Microsoft.FSharp.Collections.ListModule.MapIndexed((Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<JsonObject, EnrichedSafetyRow>>)new FmeaRowBuilder(channels, channelMap, buildWorkBoundIo), jObjs(((JsonNode) report)["fmeaRows"]));
    }

    /// <summary>
    /// Produces (category, scope, text) triples in walk order. For each work it adds a latch note,
    /// then an origin note, then for each call binding a while note followed by one note per
    /// interlock. A latched work with one call that has a while expression and two interlocks
    /// yields ACTION_LATCH, CALL_WHILE, CALL_INTERLOCK, CALL_INTERLOCK. Only "en", "de" and "ja"
    /// are matched exactly; any other lang, including null, falls through to Korean.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> modelExtendedSafetyNotesFor(string lang, Melronor.Ir.ControlProjectIr ir) {
      List<Tuple<string, string, string>> list = new List<Tuple<string, string, string>>();
      foreach (IrWork irWork in ir.Works)
      {
        string arg1;
        // Only the latch action policy adds a note here; works with other policies add none at
        // this step.
        if (irWork.ActionPolicy is ActionLatch)
        {
          string _1;
          if (string.Equals(lang, "en"))
            _1 = "Latched output declared — verify explicit unlatch path upon E-stop / interlock drop";
          else if (string.Equals(lang, "de"))
            _1 = "Speichernder Ausgang (Latch) — expliziten Rücksetzpfad bei Not-Halt / Verriegelung prüfen";
          else if (string.Equals(lang, "ja"))
            _1 = "保持型(Latch)出力宣言 — 非常停止/インターロック解除時の明示的 Unlatch 経路検証必須";
          else
            _1 = "유지형(Latch) 출력 선언 — 비상정지/인터록 해제 시 명시적 Unlatch 경로 검증 필수";
          list.Add(Tuple.Create<string, string, string>("ACTION_LATCH", irWork.QualifiedId, _1));
        }
        if (irWork.IsOriginWork)
        {
          string _2;
          if (string.Equals(lang, "en"))
            _2 = "Origin homing Work — verify Origin.Verified precondition before entering Auto mode";
          else if (string.Equals(lang, "de"))
            _2 = "Referenzfahrt-Work (origin flow) — Vorbedingung Origin.Verified vor Automatikbetrieb prüfen";
          else if (string.Equals(lang, "ja"))
            _2 = "原点復帰(origin flow) Work — 自動運転進入前の原点完了(Origin.Verified)前提検証";
          else
            _2 = "원점 복귀(origin flow) Work — 자동 운전 진입 전 원점 완료(Origin.Verified) 전제 검증";
          // Work-level notes use the bare qualified id as their scope.
          list.Add(Tuple.Create<string, string, string>("ORIGIN_HOMING", irWork.QualifiedId, _2));
        }
        foreach (IrCallSpec irCallSpec in irWork.CallBindings)
        {
          Microsoft.FSharp.Core.FSharpOption<string> whileExpr = irCallSpec.WhileExpr;
          // An F# None option is null at runtime, so this branch runs only when a while expression
          // is declared.
          if (whileExpr != null)
          {
            string str = whileExpr.Value;
            string _3;
            if (string.Equals(lang, "en"))
              _3 = "Verify immediate output cutoff when Call continuous permit (" + str + ") drops";
            else if (string.Equals(lang, "de"))
              _3 = "Sofortige Ausgangsabschaltung bei Verlust der Call-Dauerfreigabe (" + str + ") prüfen";
            else if (string.Equals(lang, "ja"))
              _3 = "Call 連続許可条件(" + str + ")喪失時の即時出力遮断検証";
            else
              _3 = "Call 연속 허가 조건(" + str + ") 상실 시 즉시 출력 차단 검증";
            arg1 = _3;
            // Call-level notes are scoped as "workId -> rawTarget", so several calls from the same
            // work stay distinguishable in the table.
            list.Add(Tuple.Create<string, string, string>("CALL_WHILE", irWork.QualifiedId + " -> " + irCallSpec.RawTargetRef, arg1));
          }
          foreach (IrInterlockSpec irInterlockSpec in irCallSpec.Interlocks)
          {
            string _3;
            if (string.Equals(lang, "en"))
              _3 = "Verify Call interlock (" + irInterlockSpec.SourceExpr + ") blocking and recovery";
            else if (string.Equals(lang, "de"))
              _3 = "Call-Verriegelung (" + irInterlockSpec.SourceExpr + ") Sperrung und Rückkehr prüfen";
            else if (string.Equals(lang, "ja"))
              _3 = "Call インターロック(" + irInterlockSpec.SourceExpr + ")遮断および復旧検証";
            else
              _3 = "Call 인터록(" + irInterlockSpec.SourceExpr + ") 차단 및 복구 검증";
            arg1 = _3;
            list.Add(Tuple.Create<string, string, string>("CALL_INTERLOCK", irWork.QualifiedId + " -> " + irCallSpec.RawTargetRef, arg1));
          }
        }
      }
      // Returns the accumulated notes as an F# list in insertion order.
      return Microsoft.FSharp.Collections.SeqModule.ToList<Tuple<string, string, string>>((IEnumerable<Tuple<string, string, string>>) list);
    }

    /// <summary>
    /// Builds the cards and four sections: summary, FMEA, FAT and SISTEMA. It then passes them,
    /// with the report's provenance fields and sealDigest, to the shared HTML shell.
    /// </summary>
    public static string safetyEngineeringHtml(Melronor.Ir.ControlProjectIr ir, JsonObject _options, JsonObject report, string sealDigest) {
      Microsoft.FSharp.Collections.FSharpList<EnrichedSafetyRow> enrichedRows = buildEnrichedSafetyRows(ir, report);
      // The page is Korean, so the notes are taken in Korean.
      Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> extendedSafetyNotes = modelExtendedSafetyNotesFor("ko", ir);
      // The fold is seeded with 0 over the values picked by InitialRpnSelector, so an empty row
      // list yields 0 rather than failing.
      int maxInitialRpn = Microsoft.FSharp.Collections.ListModule.Fold<int, int>((Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, int>>)MaxIntFirst.Instance, 0, Microsoft.FSharp.Collections.ListModule.Map<EnrichedSafetyRow, int>((Microsoft.FSharp.Core.FSharpFunc<EnrichedSafetyRow, int>)InitialRpnSelector.Instance, enrichedRows));
      // Counts the rows that ReportedPassPredicate accepts; the remaining rows are treated as not
      // run in the summary card.
      int passCount = Microsoft.FSharp.Collections.ListModule.Filter<EnrichedSafetyRow>((Microsoft.FSharp.Core.FSharpFunc<EnrichedSafetyRow, bool>)ReportedPassPredicate.Instance, enrichedRows).Length;
      // Produces one (kind, count) pair per entry in SafetyFmeaAndFatEmitter.fatKinds, in that
      // list's order. A kind with no rows still gets a pair, holding whatever CategoryCountTuple
      // returns.
      Microsoft.FSharp.Collections.FSharpList<Tuple<string, int>> groupedCounts = Microsoft.FSharp.Collections.ListModule.Map<string, Tuple<string, int>>((Microsoft.FSharp.Core.FSharpFunc<string, Tuple<string, int>>)new CategoryCountTuple(enrichedRows), SafetyFmeaAndFatEmitter.fatKinds);
      // Each card is a (title, value, caption, tone) tuple. The tone is "warn", "good" or empty.
      // The SIL card is always NOT_ASSESSED with a warn tone.
      Tuple<string, string, string, string> tuple1 = Tuple.Create<string, string, string, string>("SIL / PL 무결성 등급", "NOT_ASSESSED", "자동 안전 인증 주장을 수행하지 않음", "warn");
      Tuple<string, string, string, string> tuple2 = Tuple.Create<string, string, string, string>("모델 도출 FMEA / FAT 항목", enrichedRows.Length.ToString(CultureInfo.InvariantCulture) + "건", "최대 초기 RPN(추정): " + maxInitialRpn.ToString(CultureInfo.InvariantCulture), "");
      // Shows passed rows against the rest. For example, 5 rows with 3 passing gives "3 / 2".
      string passSummary = passCount.ToString(CultureInfo.InvariantCulture) + " / " + (enrichedRows.Length - passCount).ToString(CultureInfo.InvariantCulture);
      // The tone is "good" only when every row passed and there is at least one row. An empty
      // report therefore stays "warn", so zero rows never read as fully verified.
      string passTone = (passCount == enrichedRows.Length && enrichedRows.Length > 0) ? "good" : "warn";
      Tuple<string, string, string, string> tuple3 = Tuple.Create<string, string, string, string>("검증 완료 / 미실행", passSummary, "독립 물리 검증 = NOT_RUN", passTone);
      Tuple<string, string, string, string> tuple4 = Tuple.Create<string, string, string, string>("추가 모델 안전 특성", extendedSafetyNotes.Length.ToString(CultureInfo.InvariantCulture) + "건", "Latch · Origin · Call-Guard 점검", "");
      // The cards appear in this order: SIL status, FMEA item count, pass summary, extended note
      // count.
      Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>> safetyCards = Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>>.Cons(tuple1, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>>.Cons(tuple2, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>>.Cons(tuple3, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>>.Cons(tuple4, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string, string>>.Empty))));

      string kindRows = Microsoft.FSharp.Core.StringModule.Concat("\n", (IEnumerable<string>) Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, int>, string>((Microsoft.FSharp.Core.FSharpFunc<Tuple<string, int>, string>)KindSummaryFormatter.Instance, groupedCounts));
      string noteRows;
      // An empty note list gets a single placeholder row spanning all three columns, so the table
      // body is never left empty.
      if (extendedSafetyNotes.TailOrNull == null)
        noteRows = "<tr><td colspan=\"3\">추가 Latch / Origin / Call-While 특이사항이 없습니다.</td></tr>";
      else
        noteRows = Microsoft.FSharp.Core.StringModule.Concat("\n", (IEnumerable<string>) Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, string, string>, string>((Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string, string>, string>)FilterRowHtml.Instance, extendedSafetyNotes));
      string summaryHtml = string.Concat(new string[] {
        "<div class=\"card\"><h2>구문 범주별 위험원 스크리닝 분포</h2><p class=\"sub\">모든 S/O/D 점수는 서수형 템플릿 추정치(TEMPLATE_ESTIMATE)이며 실측 고장률(PFHd/PFDavg)이 아닙니다.</p>",
        "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>DS2 안전 범주</th><th>도출 항목 수</th><th>비고</th></tr></thead><tbody>",
        kindRows,
        "</tbody></table></div></div>",
        "<div class=\"card\"><h2>모델 확장 안전 점검 포인트 (Latch · Origin · Call-Level Guard)</h2><div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>구분</th><th>대상 범위</th><th>현장 시운전 확인 사항</th></tr></thead><tbody>",
        noteRows,
        "</tbody></table></div></div>"
      });

      // Each enriched row becomes one FMEA table row via FmeaTableRenderer, and the rows are
      // joined with newlines.
      string fmeaRows = Microsoft.FSharp.Core.StringModule.Concat("\n", (IEnumerable<string>) Microsoft.FSharp.Collections.ListModule.Map<EnrichedSafetyRow, string>((Microsoft.FSharp.Core.FSharpFunc<EnrichedSafetyRow, string>)FmeaTableRenderer.Instance, enrichedRows));
      string fmeaHtml = string.Concat(
        "<div class=\"card\"><h2>모델 기반 FMEA 위험원 분석표</h2><p class=\"sub\">ds2/v2 Observe 및 CallBindings 소유 Work가 완전히 해석되어 표시됩니다.</p>",
        "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>No</th><th>ID</th><th>구분</th><th>대상 Work</th><th>물리 주소</th><th>고장 모드</th><th>S/O/D · RPN</th><th>검증 대상 완화장치</th><th>증거 상태</th></tr></thead><tbody>",
        fmeaRows,
        "</tbody></table></div></div>");

      // FAT rows receive their zero-based index. The script below looks up data-fat-ms and
      // data-fat-note by the position of each data-fat-verdict element. The rendered rows must
      // therefore carry those attributes with matching indices, in the same order.
      string fatRows = Microsoft.FSharp.Core.StringModule.Concat("\n", (IEnumerable<string>) Microsoft.FSharp.Collections.ListModule.MapIndexed<EnrichedSafetyRow, string>((Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<EnrichedSafetyRow, string>>)FatChecklistRenderer.Instance, enrichedRows));
      string fatHtml = string.Concat(new string[] {
        "<div class=\"card\"><h2>현장 시운전 FAT 체크리스트 (Self-Reported 기록지)</h2><p class=\"sub\">",
        WebUtility.HtmlEncode("사용자 기입 시운전 기록용 양식이며 자동 안전 인증서가 아님 (SIL NOT_ASSESSED)"),
        "</p>",
        "<div style=\"display:flex;gap:10px;flex-wrap:wrap;margin-bottom:12px\"><input id=\"fat-assessor\" placeholder=\"시험자 성명\"><input id=\"fat-ref\" placeholder=\"문서/입회 번호\"><button type=\"button\" class=\"btn-act\" id=\"btn-fat-json\">FAT 기록 JSON 다운로드</button><span id=\"fat-msg\" style=\"font-size:12px;color:#059669\"></span></div>",
        "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>No</th><th>Test ID</th><th>대상 Work / 주소</th><th>현장 강제 주입 시험 절차</th><th>판정</th><th>차단시간(ms)</th><th>증거/비고</th></tr></thead><tbody>",
        fatRows,
        "</tbody></table></div></div>"
      });

      // The SISTEMA draft has one row per enriched row, rendered by NotAssessedRowHtml.
      string sistemaRows = Microsoft.FSharp.Core.StringModule.Concat("\n", (IEnumerable<string>) Microsoft.FSharp.Collections.ListModule.Map<EnrichedSafetyRow, string>((Microsoft.FSharp.Core.FSharpFunc<EnrichedSafetyRow, string>)NotAssessedRowHtml.Instance, enrichedRows));
      string sistemaHtml = string.Concat(
        "<div class=\"card\"><h2>SISTEMA SRP/CS 안전 관련 부품 인벤토리 초안</h2><p class=\"sub\">SafeDemand(정상 안전정지)와 DiscrepancyFault(불일치 고장잠금)를 분리하며, MTTFd/DCavg/CCF는 실제 안전 하드웨어 설계에서 입력해야 합니다.</p>",
        "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>SRP/CS ID</th><th>서브시스템 역할</th><th>DS2 Construct</th><th>주소</th><th>PLr / SIL</th><th>Category</th><th>Demand vs Fault 분리 원칙</th></tr></thead><tbody>",
        sistemaRows,
        "</tbody></table></div></div>");

      // The click handler reads every data-fat-verdict element in document order and numbers the
      // items from 1. A blank cutoff becomes null and a blank note becomes an empty string. It
      // spreads fatMeta into the payload and downloads the result as a JSON blob, revoking the
      // object URL after one second. If the button is absent, the script exits without binding
      // anything.
      string jsFat = string.Join("\n", new string[] {
        "(function(){",
        "  const btn=document.getElementById('btn-fat-json');",
        "  if(!btn)return;",
        "  btn.addEventListener('click',()=>{",
        "    const verdicts=[...document.querySelectorAll('[data-fat-verdict]')].map((el,i)=>({",
        "      index:i+1,",
        "      status:el.value,",
        "      cutoffMs:document.querySelector('[data-fat-ms=\"'+i+'\"]').value||null,",
        "      notes:document.querySelector('[data-fat-note=\"'+i+'\"]').value||''",
        "    }));",
        "    const payload={schema:'melronor.fat.self-reported/1',...fatMeta,evidenceClass:'USER_SELF_REPORTED',silAssessment:'NOT_ASSESSED',assessor:document.getElementById('fat-assessor').value||'',reference:document.getElementById('fat-ref').value||'',items:verdicts};",
        "    const url=URL.createObjectURL(new Blob([JSON.stringify(payload,null,2)],{type:'application/json'}));",
        "    const a=document.createElement('a');a.href=url;a.download='fat-self-reported-evidence.json';a.click();",
        "    setTimeout(()=>URL.revokeObjectURL(url),1000);",
        "    document.getElementById('fat-msg').textContent='사용자 기입 FAT 기록 JSON이 별도 저장되었습니다 (원본 검증 리포트 불변).';",
        "  });",
        "})();"
      });
      // fatMeta has to be declared ahead of the handler because the payload spreads it. This
      // prefix and the trailing semicolon make it a const at the top of the script.
      string probe = "const fatMeta=";
      Tuple<string, JsonNode> tuple5 = Tuple.Create<string, JsonNode>("project", (JsonNode) JsonValue.Create(ir.ProjectName));
      Tuple<string, JsonNode> tuple6 = Tuple.Create<string, JsonNode>("sourceHash", (JsonNode) JsonValue.Create(jStr(report, "sourceHash", "")));
      Tuple<string, JsonNode> tuple7 = Tuple.Create<string, JsonNode>("sourceSha", (JsonNode) JsonValue.Create(jStr(report, "sourceSha", "")));
      Tuple<string, JsonNode> tuple8 = Tuple.Create<string, JsonNode>("buildCommit", (JsonNode) JsonValue.Create(jStr(report, "buildCommit", "")));
      Microsoft.FSharp.Collections.FSharpList<Tuple<string, JsonNode>> fatMetaFields = Microsoft.FSharp.Collections.ListModule.OfArray(new Tuple<string, JsonNode>[4]{ tuple5, tuple6, tuple7, tuple8 });
      // The metadata object is passed through safeJsonForScript before it is placed in the inline
      // script text.
      string str3 = probe + safeJsonForScript(EngineeringCommon.CreateJsonObject(fatMetaFields)) + ";\n" + jsFat;
      Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> sections = Microsoft.FSharp.Collections.ListModule.OfArray(new Tuple<string, string, string>[4] {
        Tuple.Create<string, string, string>("summary", "1. 안전 요약 · 확장 점검", summaryHtml),
        Tuple.Create<string, string, string>("fmea", "2. 모델 FMEA 분석표", fmeaHtml),
        Tuple.Create<string, string, string>("fat", "3. 대화형 FAT 체크리스트", fatHtml),
        Tuple.Create<string, string, string>("sistema", "4. SISTEMA SRP/CS 초안", sistemaHtml)
      });
      // The same three report fields that feed fatMeta are passed to the shell header, so the page
      // and the downloaded FAT record carry the same provenance values.
      return renderEngineeringHtmlShell("SVC-17", "Safety FMEA, FAT & SISTEMA Engineering Report", ir.ProjectName, "SIL / PL = NOT_ASSESSED — 모델 기반 위험원 스크리닝 및 시운전 양식 (자동 안전 인증서가 아님)", jStr(report, "sourceHash", ""), jStr(report, "sourceSha", ""), jStr(report, "buildCommit", ""), sealDigest, safetyCards, sections, str3);
    }

    /// <summary>
    /// Returns (work label, failure text, mitigation text) for a row. Known kinds get fixed Korean
    /// failure text. Their mitigation is either fixed or rewritten from the row's English
    /// mitigation by phrase replacement. Unknown kinds pass failureMode and mitigation through
    /// unchanged.
    /// </summary>
    internal static Tuple<string, string, string> BuildHazardDescription(EnrichedSafetyRow r, string wDefault, Microsoft.FSharp.Core.Unit unitVar) {
      string workLabel;
      // A row with no work ids is labeled as system-level; otherwise the caller-supplied wDefault
      // label is used.
      if (r.workIds.TailOrNull == null)
        workLabel = "(시스템)";
      else 
        workLabel = wDefault;
      string failure;
      string mitigation;
      switch (r.kind)
      {
        case "INPUT":
          failure = "입력 고착·단선·범위이탈로 인한 완료/가드 오인식";
          mitigation = "단선, ON/OFF 고착 및 범위이탈 시 거동과 고장 진단 경로 검증";
          break;
        case "OUTPUT":
          failure = "출력 잔류여자 또는 잘못된 아날로그 지령치 인가";
          // Strips the English prefix and keeps only the text before the first ';'. Split always
          // returns at least one element, so a mitigation without ';' is kept whole. For example,
          // "Declared safe value: 0; gate off" yields "0".
          mitigation = "선언 안전값: " + r.mitigation.Replace("Declared safe value: ", "").Split(';')[0] + "; 출력 차단 게이트·단선·모듈 고장·안전 상태 회로 개별 검증";
          break;
        case "WATCHDOG":
          failure = "완료 신호 누락 또는 실행 시간의 워치독 한계 초과";
          // Replace is ordinal and case-sensitive. Any phrase that does not match exactly stays in
          // English, and the rest of the text is carried over unchanged.
          mitigation = r.mitigation.Replace("Declared duration ", "선언 시간 ").Replace("; resolved watchdog ", "; 워치독 한계 ").Replace("; validate real stop/timeout response", "; 실제 정지/타임아웃 응답 검증");
          break;
        case "INTERLOCK":
          failure = "동작 중 인터록 가드 조건 불성립(FALSE) / 해제";
          // Only the guard prefix and the missing-rationale phrase are translated; the guard
          // expression itself is kept as written.
          mitigation = r.mitigation.Replace("Declared guard: ", "선언 가드: ").Replace("no hazard rationale supplied", "위험원 근거 미기재");
          break;
        case "WHILE":
          failure = "동작 중 연속 운전 허가 조건(while) 상실";
          mitigation = r.mitigation.Replace("Continuous guard: ", "연속 허가 가드: ");
          break;
        case "MUTEX":
          failure = "상호배타 동작(<|>) 동시 기동 요청 경합";
          // MUTEX ignores the row's own mitigation and always uses this fixed text.
          mitigation = "상호배타 선언(<|>); 동시 요청·우선순위·해제·고장 복구 거동 검증";
          break;
        case "ZONE":
          failure = "간섭구역 정원 초과 또는 고장 후 정원 미해제";
          // The declared capacity and the member list are carried over unchanged; only their
          // English labels are replaced.
          mitigation = r.mitigation.Replace("Declared capacity ", "선언 정원 ").Replace(", members: ", ", 구성원: ");
          break;
        default:
          // Unrecognized kinds keep the row's own text unchanged, so new kinds still render, just
          // without translation.
          failure = r.failureMode;
          mitigation = r.mitigation;
          break;
      }
      return Tuple.Create<string, string, string>(workLabel, failure, mitigation);
    }
}
