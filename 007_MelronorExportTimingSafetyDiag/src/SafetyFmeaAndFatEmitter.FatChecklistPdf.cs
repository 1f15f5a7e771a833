/*
 * Renders a FAT/SAT commissioning checklist as a landscape PDF from the project IR and a report
 * JSON object, and checks the PDF bytes before returning them. fatChecklistPdfWithOptions reads
 * language, paper size and title-block fields from an optional options object, then sorts the
 * items from fatItems. It draws a front page with a title, a warning, report metadata, staff
 * fields, four signature cards and a verdict tally, and then lets the document paginate the item
 * table. fatChecklistPdf makes the same call with empty options, and sistemaHeaders exposes the
 * safety requirement column list from CycleTimeReport.FmeaComparison.
 */
namespace Melronor.Export.TimingSafetyDiag
{
  using System;
  using System.Linq;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using Microsoft.FSharp.Reflection;
  using Melronor.Ir;
  using Melronor.Codegen;
  using Melronor.Core;
  using Melronor.Export;
  using Melronor.Export.Abstractions;
  using static Melronor.Export.Abstractions.ReportHelpers;
  using static Melronor.Export.Abstractions.EngineeringCommon;

  /// <summary>FS: Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter</summary>
  public static partial class SafetyFmeaAndFatEmitter {
    /// <summary>FS: sistemaHeaders</summary>
    public static FSharpList<string> sistemaHeaders {
      get {
        // Reads through to CycleTimeReport.FmeaComparison.SafetyRequirementColumns on every get,
        // so this class keeps no list of its own.
        return CycleTimeReport.FmeaComparison.SafetyRequirementColumns;
      }
    }

    /// <summary>FS: fatChecklistPdfWithOptions</summary>
    public static byte[] fatChecklistPdfWithOptions(ControlProjectIr ir, JsonObject report, JsonObject options, string sealDigest) {
      // A null options object is treated like an empty one, so every getText call below falls back
      // to its default, such as language "ko" and paper "A4".
      JsonObject options1 = options ?? new JsonObject();
      string lang = EngineeringReportsVisualEmitter.normalizeLang(EngineeringCommon.getText(options1, "language", "ko"));
      // Trimming and upper-casing come before the check, so " a3 " is accepted as A3, while a
      // value such as "Letter" fails the require call with code ENGINEERING_PAPER before any page
      // is drawn.
      string paper = EngineeringCommon.getText(options1, "paper_size", "A4").Trim().ToUpperInvariant();
      require(string.Equals(paper, "A4") || string.Equals(paper, "A3"), "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
      bool a3 = string.Equals(paper, "A3");
      // Items are ordered by the pair of ints from FatItemSortKeyFunc, and that sorted order sets
      // both the table row order and the index that MapIndexed passes to each row.
      FSharpList<SafetyFmeaAndFatEmitter.FatItem> items = ListModule.SortBy<SafetyFmeaAndFatEmitter.FatItem, Tuple<int, int>>(FatItemSortKeyFunc.Singleton, fatItems(ir, report));
      // Both paper choices are landscape, and fonts are restricted to embedded ones.
      PdfDocument doc = new PdfDocument(a3 ? Melronor.Export.Abstractions.PdfPaper.A3Landscape : Melronor.Export.Abstractions.PdfPaper.A4Landscape, Melronor.Export.Abstractions.PdfFontPolicy.EmbeddedOnly);
      doc.Language = lang;
      double pw = doc.PageWidth;
      double ph = doc.PageHeight;
      // This is only the default title, and the options key "title" overrides it; any language
      // other than ko, de or ja gets the English text here, whereas the label branches below fall
      // back to Korean for any language other than en, de or ja.
      string drawingDefault = string.Equals(lang, "ko") ? "FAT / SAT 시운전 검수 체크리스트" : (string.Equals(lang, "de") ? "FAT / SAT INBETRIEBNAHME-CHECKLISTE" : (string.Equals(lang, "ja") ? "FAT / SAT 試運転チェックリスト" : "FAT / SAT COMMISSIONING CHECKLIST"));
      string drawingNoDefault = ir.ProjectName + "-FAT";
      // Only Project, DrawingTitle, DrawingNo and SourceHash carry over from baseBlock into block;
      // block then supplies revision (default DRAFT), the four role names, issue date (default
      // DETERMINISTIC) and unit "-".
      PdfTitleBlock baseBlock = new PdfTitleBlock(ir.ProjectName, EngineeringCommon.getText(options1, "title", drawingDefault), EngineeringCommon.getText(options1, "drawing_no", drawingNoDefault), "", "NTS", "mm", "", "", "", "", "DETERMINISTIC", nodeText(report["sourceHash"]), sealDigest);
      PdfTitleBlock block = new PdfTitleBlock(baseBlock.Project, baseBlock.DrawingTitle, baseBlock.DrawingNo, EngineeringCommon.getText(options1, "revision", "DRAFT"), "NTS", "-", EngineeringCommon.getText(options1, "owner", ""), EngineeringCommon.getText(options1, "drawn_by", ""), EngineeringCommon.getText(options1, "checked_by", ""), EngineeringCommon.getText(options1, "approved_by", ""), EngineeringCommon.getText(options1, "issue_date", "DETERMINISTIC"), baseBlock.SourceHash, sealDigest);
      // Column weights are scaled so the table spans (pw - 46).
      FSharpList<double> weights = ListModule.OfArray(new[] { 22.0, 68.0, 46.0, 88.0, 78.0, 118.0, 122.0, 114.0, 40.0, 46.0, 52.0 });
      // The result is a scale factor, not a width: the weights total 794, so a page width of 840
      // gives (840 - 46) / 794 = 1 and each column width equals its weight before ScaleRounder is
      // applied.
      double tableWidth = (pw - 46.0) / weights.Sum();
      FSharpList<double> widths = ListModule.Map<double, double>(new ScaleRounder(tableWidth), weights);
      // Every language supplies eleven headers, one per weight, so adding or moving a column means
      // changing this list, the weights and the row cells from FatRowTextClosure together.
      FSharpList<string> columns = string.Equals(lang, "en") ? ListModule.OfArray(new[] { "No", "Test ID", "Kind", "Target Work", "Addr/Symbol", "Fault / Hazard Scenario", "Field Fault-Injection Procedure", "Expected Safe Response", "Verdict", "Meas.", "Sign" }) : (string.Equals(lang, "de") ? ListModule.OfArray(new[] { "Nr.", "Test ID", "Art", "Ziel-Work", "Adresse/Sym.", "Fehler-/Gefahrenszenario", "Vor-Ort-Fehlereinspeisung", "Erwartete Sicherheitsreaktion", "Urteil", "Messw.", "Unters." }) : (string.Equals(lang, "ja") ? ListModule.OfArray(new[] { "No", "Test ID", "区分", "対象 Work", "アドレス/記号", "故障/危険シナリオ", "現場強制注入試験手順", "期待安全応答", "判定", "実測", "署名" }) : ListModule.OfArray(new[] { "No", "Test ID", "구분", "대상 Work", "주소/심벌", "고장/위험 시나리오", "현장 강제 주입 시험 절차", "기대 안전 응답", "판정", "실측", "서명" })));
      // Each row's cells come from FatRowTextClosure, which receives the item's index together
      // with the IR, the language and the A3 flag.
      PdfTable table = new PdfTable(columns, widths, ListModule.MapIndexed<SafetyFmeaAndFatEmitter.FatItem, FSharpList<string>>(new FatRowTextClosure(ir, lang, a3), items), 7.6, 18d);
      // Capacity is handed to RenderPaginatedTable as the vertical room available to the table on
      // each page.
      double capacity = ph - 44.0;
      PdfColor warning = new PdfColor(0.74, 0.24, 0.3);
      PdfColor gray = new PdfColor(0.35, 0.42, 0.48);
      // Front-page text starts at x 32 and is fitted to pw - 64, which leaves the same 32 margin
      // on the right.
      double textWidth = pw - 64.0;
      // The page number from BeginPage is not kept; the variable is reused below as the index
      // counter of each label loop.
      int page = doc.BeginPage();
      doc.DrawTitleBlock(block, 1, 1);
      string title;
      FSharpList<string> meta;
      FSharpList<string> staff;
      FSharpList<string> roles;
      string nameLine;
      string signLine;
      string dateLine;
      string tally;
      string notRunLine;
      // This single branch picks every front-page label; each meta list formats the item count
      // into its text through F# printf %d with items.Length.
      if (string.Equals(lang, "en")) {
        title = "FAT / SAT Commissioning Checklist (Field Record Form)";
        meta = ListModule.OfArray(new[] { "Project: " + nodeText(report["project"]), "sourceHash: " + nodeText(report["sourceHash"]) + "  |  sourceSha: " + nodeText(report["sourceSha"]) + " (" + nodeText(report["sourceShaStatus"]) + ")", "buildCommit: " + nodeText(report["buildCommit"]), PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FAT Items: %d  (S/O/D score basis: TEMPLATE_ESTIMATE, Residual RPN: NOT_ASSESSED, Independent validation: NOT_RUN)")).Invoke(items.Length), "Address notation: Only bound channels are listed; unbound items read LOGICAL_UNBOUND (no address synthesis · full text in artifact.fat_checklist.xlsx)." });
        staff = ListModule.OfArray(new[] { "Commissioning date", "PLC program version", "HMI version", "Site / line" });
        roles = ListModule.OfArray(new[] { "Designer", "Controls commissioning", "Safety officer", "Customer inspector" });
        nameLine = "Name:";
        signLine = "Signature:";
        dateLine = "Date:";
        tally = "Verdict Tally (manual entry): PASS ____  FAIL ____  HOLD ____  NOT_RUN ____  N/A ____";
        notRunLine = "physicalAcceptance, vendorIdeImport, and SIL/PL assessment are all NOT_RUN / NOT_ASSESSED.";
      } else if (string.Equals(lang, "de")) {
        title = "FAT / SAT Inbetriebnahme-Checkliste (Vor-Ort-Prüfformular)";
        meta = ListModule.OfArray(new[] { "Projekt: " + nodeText(report["project"]), "sourceHash: " + nodeText(report["sourceHash"]) + "  |  sourceSha: " + nodeText(report["sourceSha"]) + " (" + nodeText(report["sourceShaStatus"]) + ")", "buildCommit: " + nodeText(report["buildCommit"]), PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FAT-Prüfpunkte: %d  (S/O/D-Basis: TEMPLATE_ESTIMATE, Rest-RPN: NOT_ASSESSED, Unabhängige Validierung: NOT_RUN)")).Invoke(items.Length), "Adressangabe: Nur gebundene Kanäle aufgeführt; ungebundene Einträge als LOGICAL_UNBOUND (keine Adresssynthese · Volltext in artifact.fat_checklist.xlsx)." });
        staff = ListModule.OfArray(new[] { "Inbetriebnahmedatum", "SPS-Programmversion", "HMI-Version", "Standort / Linie" });
        roles = ListModule.OfArray(new[] { "Konstrukteur / Planer", "Steuerungsinbetriebnahme", "Sicherheitsbeauftragter", "Kundenabnahme" });
        nameLine = "Name:";
        signLine = "Unterschrift:";
        dateLine = "Datum:";
        tally = "Ergebniszählung (Handschrift): PASS ____  FAIL ____  HOLD ____  NOT_RUN ____  N/A ____";
        notRunLine = "physicalAcceptance, vendorIdeImport sowie SIL/PL-Bewertung sind jeweils NOT_RUN / NOT_ASSESSED.";
      } else if (string.Equals(lang, "ja")) {
        title = "FAT / SAT 試運転チェックリスト (現場記録用)";
        meta = ListModule.OfArray(new[] { "プロジェクト Project: " + nodeText(report["project"]), "sourceHash: " + nodeText(report["sourceHash"]) + "  |  sourceSha: " + nodeText(report["sourceSha"]) + " (" + nodeText(report["sourceShaStatus"]) + ")", "buildCommit: " + nodeText(report["buildCommit"]), PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FAT 項目数: %d  (S/O/D スコア基準: TEMPLATE_ESTIMATE, 残余 RPN: NOT_ASSESSED, 独立検証: NOT_RUN)")).Invoke(items.Length), "アドレス表記: バインド済チャネルのみ記録し、未バインド項目は LOGICAL_UNBOUND と表記 (アドレス合成なし・全文は artifact.fat_checklist.xlsx 収録)。" });
        staff = ListModule.OfArray(new[] { "試運転日 Commissioning date", "PLC プログラム版数 PLC version", "HMI 版数 HMI version", "設置場所 / ライン Site / line" });
        roles = ListModule.OfArray(new[] { "設計者 Designer", "制御試運転担当 Controls commissioning", "安全担当者 Safety officer", "顧客検収者 Customer inspector" });
        nameLine = "氏名 Name:";
        signLine = "署名 Signature:";
        dateLine = "日付 Date:";
        tally = "判定集計 (手書き記入): PASS ____  FAIL ____  HOLD ____  NOT_RUN ____  N/A ____";
        notRunLine = "物理検収(physicalAcceptance)・ベンダ IDE 取込(vendorIdeImport)・SIL/PL 評価はすべて NOT_RUN / NOT_ASSESSED です。";
      } else {
        title = "FAT / SAT 시운전 체크리스트 (현장 기록용)";
        meta = ListModule.OfArray(new[] { "프로젝트 Project: " + nodeText(report["project"]), "sourceHash: " + nodeText(report["sourceHash"]) + "  |  sourceSha: " + nodeText(report["sourceSha"]) + " (" + nodeText(report["sourceShaStatus"]) + ")", "buildCommit: " + nodeText(report["buildCommit"]), PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FAT 항목 수: %d  (S/O/D 점수 기준: TEMPLATE_ESTIMATE, 잔여 RPN: NOT_ASSESSED, 독립 검증: NOT_RUN)")).Invoke(items.Length), "주소 표기: 바인딩된 채널만 기록하며 미바인딩 항목은 LOGICAL_UNBOUND 로 표기한다 (주소 합성 없음 · 전체 원문은 artifact.fat_checklist.xlsx 수록)." });
        staff = ListModule.OfArray(new[] { "시운전 일자 Commissioning date", "PLC 프로그램 버전 PLC version", "HMI 버전 HMI version", "장소 / 라인 Site / line" });
        roles = ListModule.OfArray(new[] { "설계자 Designer", "제어 시운전자 Controls commissioning", "안전 담당자 Safety officer", "고객사 검수자 Customer inspector" });
        nameLine = "성명 Name:";
        signLine = "서명 Signature:";
        dateLine = "일자 Date:";
        tally = "판정 집계 (수기 기입): PASS ____  FAIL ____  HOLD ____  NOT_RUN ____  N/A ____";
        notRunLine = "물리 인수(physicalAcceptance)·벤더 IDE 가져오기(vendorIdeImport)·SIL/PL 평가는 모두 NOT_RUN / NOT_ASSESSED 이다.";
      }
      doc.DrawTextFitted(32.0, ph - 44.0, 14.0, 9.0, textWidth, title);
      // The warning text comes from fatWarningFor for the same language and is drawn in the
      // reddish warning color just below the title.
      doc.DrawTextFittedColored(32.0, ph - 60.0, 8.0, 5.5, textWidth, fatWarningFor(lang), warning);
      FSharpList<string> _el0 = meta;
      page = 0;
      // The walk stops at the empty list node, whose TailOrNull is null, so each element is drawn
      // once while page counts its position; meta lines step 12 down from ph - 78, putting the
      // fourth at ph - 114.
      for (FSharpList<string> il = _el0; il.TailOrNull != null; il = il.TailOrNull) {
        string line = il.HeadOrDefault;
        int index = page;
        doc.DrawTextFittedColored(32.0, ph - 78.0 - index * 12.0, 7.0, 5.0, textWidth, line, gray);
        page++;
      }
      FSharpList<string> _el1 = staff;
      page = 0;
      for (FSharpList<string> il = _el1; il.TailOrNull != null; il = il.TailOrNull) {
        string line = il.HeadOrDefault;
        int index = page;
        // Staff rows are 18 apart, from ph - 160 down to ph - 214 for the four entries, and each
        // gets a rule from x 230 to 520 just below its baseline for handwritten entry.
        double y = ph - 160.0 - index * 18.0;
        doc.DrawText(32.0, y, 8.0, line + ":");
        doc.DrawLine(230.0, y - 2.0, 520.0, y - 2.0, 0.5, gray);
        page++;
      }
      // The card pitch is wider than the box, leaving a gap: on A4 the four boxes start at x 32,
      // 224, 416 and 608, the last ending at 788; on A3 they start 260 apart and the last ends at
      // 1052.
      double cardWidth = a3 ? 260.0 : 192.0;
      double signWidth = a3 ? 240.0 : 180.0;
      FSharpList<string> _el2 = roles;
      page = 0;
      for (FSharpList<string> il = _el2; il.TailOrNull != null; il = il.TailOrNull) {
        string role = il.HeadOrDefault;
        int index = page;
        double x = 32.0 + index * cardWidth;
        double y = ph - 330.0;
        // The box is 78 high, with the role near the top at +64 and the name, signature and date
        // labels 18 apart at +46, +28 and +10.
        doc.DrawRect(x, y, signWidth, 78.0, 0.6, null);
        doc.DrawTextFitted(x + 6.0, y + 64.0, 7.5, 5.5, signWidth - 12.0, role);
        doc.DrawTextColored(x + 6.0, y + 46.0, 6.5, nameLine, gray);
        doc.DrawTextColored(x + 6.0, y + 28.0, 6.5, signLine, gray);
        doc.DrawTextColored(x + 6.0, y + 10.0, 6.5, dateLine, gray);
        page++;
      }
      // On A4 the tally and not-run lines are narrowed by 260 from the text width; on A3 they get
      // the full text width.
      doc.DrawTextFitted(32.0, ph - 356.0, 8.0, 5.5, textWidth - (a3 ? 0.0 : 260.0), tally);
      doc.DrawTextFittedColored(32.0, ph - 372.0, 6.5, 5.0, textWidth - (a3 ? 0.0 : 260.0), notRunLine, gray);
      // The paginated item table comes after all front-page content and is given the title block,
      // the capacity and 150 as arguments.
      page = doc.RenderPaginatedTable(block, table, capacity, 150.0);
      byte[] pdf = doc.ToBytes();
      // verifyStructure returns an F# Result in which Tag 1 is the Error case, so any other tag
      // returns the bytes as they are.
      FSharpResult<int, string> verified = Iso7200PdfWriter.verifyStructure(pdf);
      if (verified.Tag != 1) {
        return pdf;
      }
      // On Error, the verifier's message is wrapped in an InvalidOperationException prefixed with
      // EXPORT-E500_PDF_STRUCTURE, so a structurally rejected PDF never reaches the caller.
      string message = verified.ErrorValue;
      throw new InvalidOperationException("EXPORT-E500_PDF_STRUCTURE: " + message);
    }

    /// <summary>FS: fatChecklistPdf</summary>
    public static byte[] fatChecklistPdf(ControlProjectIr ir, JsonObject report, string sealDigest) {
      // With empty options this yields Korean labels, A4 paper, revision DRAFT, the default
      // drawing title and the drawing number ProjectName-FAT.
      return fatChecklistPdfWithOptions(ir, report, new JsonObject(), sealDigest);
    }
  }

}
