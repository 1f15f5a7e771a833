/*
 * Builds the FAT/SAT commissioning workbook as bytes from the project IR and a JSON report. One
 * item array from fatItems feeds three sheets: Sign-Off, FAT_Items and Model FMEA Screening.
 * Sign-Off's verdict counts are COUNTIF formulas over FAT_Items column I. The range string vEnd is
 * shared by those formulas and by the FAT_Items verdict validation, so both always cover the same
 * rows. Each sheet is made with sheet and then rebuilt through the XlSheet constructor to add
 * banner rows, with only a few fields changed. Report fields are read as text through nodeText.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using static Melronor.Export.Abstractions.OoxmlWorkbookWriter;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class SafetyFmeaAndFatEmitter
{
    /// <summary>
    /// Writes report values into cells as text through nodeText, and takes the item list from
    /// fatItems.
    /// </summary>
    public static byte[] fatChecklistWorkbook(ControlProjectIr ir, JsonObject report)
    {
        // The item count drives the Items cell, the cached NOT_RUN count and, through itemsLast,
        // the verdict range.
        var items = fatItems(ir, report);
        // xlFatValidateFormulasConsistent — 시트 확장 시 검증 범위와 데이터 행 끝을 함께 맞춘다.
        var itemsLast = Math.Max(items.Length + 4, 500);
        // The verdict header "판정" is the 9th FAT_Items column, which is why the range is in column
        // I. With 10 items, itemsLast is max(14, 500) = 500, giving I5:I500. With 600 items it is
        // 604, giving I5:I604, so the range never stops short of the last item row.
        var vEnd = $"I5:I{itemsLast}";
        // A local function rather than a shared value, so each call yields its own editable blank
        // cell.
        XlCell blank() => XlCell.NewBlank(XlStyle.InputEditable);
        // Wraps the arguments as an F# list, because sheet, XlSheet and build take FSharpList
        // values.
        static FSharpList<T> ofList<T>(params T[] xs) => ListModule.OfArray(xs);
        // A verdict count cell: COUNTIF over the FAT_Items verdict range, cached with the count a
        // fresh worksheet has.
        static XlCell ann(string range, string verdict, int cached) =>
            XlCell.NewFormula("COUNTIF(FAT_Items!" + range + ",\"" + verdict + "\")",
                Microsoft.FSharp.Core.FSharpOption<string>.Some(cached.ToString(System.Globalization.CultureInfo.InvariantCulture)), XlStyle.BodyInt);
        // A one-cell title banner row.
        static FSharpList<XlCell> anm(string title) => ofList(XlCell.NewStr(title, XlStyle.TitleBanner));
        // Rows are fixed label/value/note triples. The blank() cells are left for site entry. The
        // verdict rows hold live formulas whose cached values match an unfilled sheet: with 12
        // items, NOT_RUN shows 12 and every other verdict shows 0.
        var overview = sheet("Sign-Off",
            ofList("항목 Item", "값 Value", "비고 Notes"),
            ofList(
                ofList(XlCell.NewStr("프로젝트 Project", XlStyle.SectionHeader),
                        XlCell.NewStr(nodeText(report["project"]), XlStyle.BodyMono),
                        XlCell.NewStr("ControlProjectIr.ProjectName", XlStyle.BodyText)),
                ofList(XlCell.NewStr("sourceHash", XlStyle.SectionHeader),
                        XlCell.NewStr(nodeText(report["sourceHash"]), XlStyle.BodyMono),
                        XlCell.NewStr("DSL bytes the IR was built from", XlStyle.BodyText)),
                ofList(XlCell.NewStr("sourceSha", XlStyle.SectionHeader),
                        XlCell.NewStr(nodeText(report["sourceSha"]), XlStyle.BodyMono),
                        XlCell.NewStr(nodeText(report["sourceShaStatus"]), XlStyle.BodyText)),
                ofList(XlCell.NewStr("buildCommit", XlStyle.SectionHeader),
                        XlCell.NewStr(nodeText(report["buildCommit"]), XlStyle.BodyMono),
                        XlCell.NewStr("engine assembly informational version", XlStyle.BodyText)),
                ofList(XlCell.NewStr("시운전 일자 Commissioning date", XlStyle.SectionHeader), blank(), XlCell.NewStr("현장 기입", XlStyle.BodyText)),
                ofList(XlCell.NewStr("PLC 프로그램 버전 PLC version", XlStyle.SectionHeader), blank(), XlCell.NewStr("현장 기입", XlStyle.BodyText)),
                ofList(XlCell.NewStr("HMI 버전 HMI version", XlStyle.SectionHeader), blank(), XlCell.NewStr("현장 기입", XlStyle.BodyText)),
                ofList(XlCell.NewStr("FAT 항목 수 Items", XlStyle.SectionHeader),
                        XlCell.NewInt(items.Length, XlStyle.BodyInt),
                        XlCell.NewStr("FAT_Items 시트 행 수", XlStyle.BodyText)),
                ofList(XlCell.NewStr("PASS", XlStyle.SectionHeader), ann(vEnd, "PASS", 0), XlCell.NewStr("FAT_Items!" + vEnd + " 자동 집계", XlStyle.BodyText)),
                ofList(XlCell.NewStr("FAIL", XlStyle.SectionHeader), ann(vEnd, "FAIL", 0), XlCell.NewStr("FAT_Items!" + vEnd + " 자동 집계", XlStyle.BodyText)),
                ofList(XlCell.NewStr("HOLD", XlStyle.SectionHeader), ann(vEnd, "HOLD", 0), XlCell.NewStr("FAT_Items!" + vEnd + " 자동 집계", XlStyle.BodyText)),
                ofList(XlCell.NewStr("NOT_RUN", XlStyle.SectionHeader), ann(vEnd, "NOT_RUN", items.Length), XlCell.NewStr("FAT_Items!" + vEnd + " 자동 집계", XlStyle.BodyText)),
                ofList(XlCell.NewStr("NOT_APPLICABLE", XlStyle.SectionHeader), ann(vEnd, "NOT_APPLICABLE", 0), XlCell.NewStr("FAT_Items!" + vEnd + " 자동 집계", XlStyle.BodyText)),
                ofList(XlCell.NewStr("SIL / PL", XlStyle.SectionHeader), XlCell.NewStr("NOT_ASSESSED", XlStyle.StatusWarn),
                        XlCell.NewStr("이 양식은 안전 무결성 수준을 평가하지 않는다", XlStyle.BodyText)),
                ofList(XlCell.NewStr("서명 — 설계자 Designer", XlStyle.SectionHeader), blank(), XlCell.NewStr("성명 / 서명 / 일자", XlStyle.BodyText)),
                ofList(XlCell.NewStr("서명 — 제어 시운전자 Controls commissioning", XlStyle.SectionHeader), blank(), XlCell.NewStr("성명 / 서명 / 일자", XlStyle.BodyText)),
                ofList(XlCell.NewStr("서명 — 안전 담당자 Safety officer", XlStyle.SectionHeader), blank(), XlCell.NewStr("성명 / 서명 / 일자", XlStyle.BodyText)),
                ofList(XlCell.NewStr("서명 — 고객사 검수자 Customer inspector", XlStyle.SectionHeader), blank(), XlCell.NewStr("성명 / 서명 / 일자", XlStyle.BodyText))));
        // Rebuilt to add a title banner and to pass false for AutoFilter. All other fields are
        // copied from the sheet just built, so changing the XlSheet constructor's argument order
        // would silently swap fields here.
        overview = new XlSheet(overview.Name,
            ofList(anm(
                    "FAT / SAT 시운전 개요 및 서명 — " +
                    "사용자 기입 시운전 기록용 양식이며 자동 안전 인증서가 아님 (SIL NOT_ASSESSED)")),
            overview.Headers, overview.Rows, overview.FreezeHeader, false, overview.Validations,
            overview.Landscape, overview.PaperSize, overview.ColumnWidthOverrides);
        // Each item becomes one row through EditableRowBuilder, which is given an editable blank
        // cell for the columns left for site entry.
        var fatItemsSheet = sheet("FAT_Items",
            ofList("No", "Test ID", "구분", "대상 Work", "물리 주소 / 심벌", "고장/위험 시나리오",
                "현장 강제 주입 시험 절차", "기대 안전 응답 (SafeState / 알람코드)", "판정", "실측 차단시간(ms)",
                "증거 파일/로그 참조", "비고"),
            ListModule.Map(new EditableRowBuilder(blank()), items));
        // Adds three banner rows: the title, the list of allowed verdicts with the address note,
        // and the source hash with the evidence status. The Validations list is replaced with a
        // single list validation on vEnd that allows only fatVerdicts. That range is the same
        // string the Sign-Off COUNTIF cells use, so typed verdicts are counted there.
        fatItemsSheet = new XlSheet(fatItemsSheet.Name,
            ofList(anm("항목별 실증 체크리스트 — " +
                    "사용자 기입 시운전 기록용 양식이며 자동 안전 인증서가 아님 (SIL NOT_ASSESSED)"),
                ofList(XlCell.NewStr("판정 값", XlStyle.SectionHeader),
                    XlCell.NewStr(string.Join(", ", fatVerdicts), XlStyle.BodyText),
                    XlCell.NewStr("주소 표기", XlStyle.SectionHeader),
                    XlCell.NewStr("바인딩된 채널만 기록, 미바인딩은 LOGICAL_UNBOUND (주소 합성 없음)", XlStyle.BodyText)),
                ofList(XlCell.NewStr("sourceHash", XlStyle.SectionHeader),
                    XlCell.NewStr(nodeText(report["sourceHash"]), XlStyle.BodyMono),
                    XlCell.NewStr("evidenceValidation", XlStyle.SectionHeader),
                    XlCell.NewStr(nodeText(report["evidenceValidation"]), XlStyle.BodyText))),
            fatItemsSheet.Headers, fatItemsSheet.Rows, fatItemsSheet.FreezeHeader, fatItemsSheet.AutoFilter,
            ofList(new XlValidation(vEnd, fatVerdicts)), fatItemsSheet.Landscape,
            fatItemsSheet.PaperSize, fatItemsSheet.ColumnWidthOverrides);
        // The same items are mapped through FatItemRowBuilder.Singleton into the 14 FMEA columns,
        // keeping one row per item as in FAT_Items.
        var modelFmea = sheet("Model FMEA Screening",
            ofList("Failure mode ID", "Construct", "Device", "Work IDs", "Failure mode", "S", "O", "D",
                "Initial RPN", "Score basis", "Mitigation to verify", "Residual RPN", "Verification status",
                "Excluded evidence"),
            ListModule.Map(FatItemRowBuilder.Singleton, items));
        // The banner title is the report's riskBasis text, and a second row shows the assessment
        // and SIL status. The validations and autofilter from sheet are kept as they are.
        modelFmea = new XlSheet(modelFmea.Name,
            ofList(anm(nodeText(report["riskBasis"])),
                ofList(XlCell.NewStr("assessmentStatus", XlStyle.SectionHeader),
                    XlCell.NewStr(nodeText(report["assessmentStatus"]), XlStyle.BodyText),
                    XlCell.NewStr("silAssessment", XlStyle.SectionHeader),
                    XlCell.NewStr(nodeText(report["silAssessment"]), XlStyle.BodyText))),
            modelFmea.Headers, modelFmea.Rows, modelFmea.FreezeHeader, modelFmea.AutoFilter,
            modelFmea.Validations, modelFmea.Landscape, modelFmea.PaperSize, modelFmea.ColumnWidthOverrides);
        // The list order sets the sheet order: Sign-Off first, then FAT_Items, then the FMEA
        // screening sheet.
        return build(ofList(overview, fatItemsSheet, modelFmea));
    }
}
