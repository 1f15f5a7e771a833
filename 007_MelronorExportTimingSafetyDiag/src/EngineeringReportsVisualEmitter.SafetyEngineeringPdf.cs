/*
 * Builds a localized safety FMEA and SISTEMA screening PDF from a control project IR and a report
 * JSON object. The enriched safety rows drive both the summary on the first sheet (KPI cards, a
 * per-kind bar chart, SISTEMA notes and a list of extended guard notes) and the Section 2 table
 * that follows. The Section 2 sheet count is measured before the first page is begun, so the title
 * block on every sheet can carry the total of 1 + that count. The finished bytes are checked with
 * a structure verifier, and a failed check throws instead of returning a document.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    // ── SAFETY / SAFETY-FMEA ──
    public static byte[] safetyEngineeringPdf(ControlProjectIr ir, JsonObject options, JsonObject report, string sealDigest)
    {
        // Serves as the left x of drawn content and, on both sides, shrinks the text width: tw = w
        // - 52.
        const double ReportMargin = 26.0;
        // Defaults to "ko" when no language option is given. Every later branch checks for "ko",
        // "de" and "ja", and any other normalized value falls through to the English strings.
        var language = normalizeLang(EngineeringCommon.getText(options, "language", "ko"));
        // Uses A3 unless the options name another paper; the second tuple item is not used.
        var (paper, _) = resolvePaper(options, "A3");
        var doc = new PdfDocument(paper, PdfFontPolicy.EmbeddedOnly);
        doc.Language = language;
        var w = doc.PageWidth; var h = doc.PageHeight;
        var tw = w - 2 * ReportMargin;

        var reportTitle = language switch {
            "ko" => "모델별 안전 FMEA 및 SISTEMA 스크리닝 요약",
            "de" => "MODELLSPEZIFISCHE SICHERHEITS-FMEA & SISTEMA-ÜBERSICHT",
            "ja" => "モデル別安全 FMEA・SISTEMA 要約レポート",
            _ => "MODEL-SPECIFIC SAFETY FMEA & SISTEMA SUMMARY"
        };

        // The report's sourceHash, or an empty string when it is absent, and the seal digest are
        // passed into the title block shared by all sheets.
        var titleBlock = buildTitleBlock(ir, options, reportTitle, "SAFETY",
            jStr(report, "sourceHash", ""), sealDigest, "RPN");

        // Prepare Section 2 table
        var enrichedRows = buildEnrichedSafetyRows(ir, report);
        // The Length of this list fills the fourth KPI card. Its items supply the tag (Item1) and
        // two text parts (Item2, Item3) listed in panel 1B.
        var modelExtendedNotesTuple = modelExtendedSafetyNotesFor(language, ir);

        // Folds every row's initial RPN with Math.Max from a seed of 0, so an empty row list
        // reports 0. For example, rows with RPNs 120, 80 and 45 give 120.
        int initialRpnMax = ListModule.Fold(FSharpFunc<int, FSharpFunc<int, int>>.FromConverter(a => FSharpFunc<int, int>.FromConverter(b => Math.Max(a, b))), 0, ListModule.Map<EnrichedSafetyRow, int>(InitialRpnKey.Instance, enrichedRows));

        // Each of the four language branches below assigns all three values, so all three are
        // definitely set before the table is built.
        string section2Title;
        string section2Clause;
        FSharpList<string> section2Headers;

        if (language == "ko")
        {
            section2Title = "섹션 2 — 모델별 안전 FMEA 및 시운전 검증 대상 일람표";
            section2Clause = "SIL / PL = NOT_ASSESSED · S/O/D 점수는 순서형 템플릿 추정치(1..10) · 바인딩된 물리 주소만 표기(미할당은 LOGICAL_UNBOUND)";
            section2Headers = ListModule.OfArray(new[] { "No", "ID", "구분", "대상 Work ID", "바인딩 주소", "고장 모드", "S", "O", "D", "초기RPN", "검증할 안전 대책", "상태" });
        }
        else if (language == "de")
        {
            section2Title = "Abschnitt 2 — Modellspezifische FMEA & Aufgelöster Prüfumfang";
            section2Clause = "SIL / PL = NOT_ASSESSED · S/O/D-Werte sind ordinale Vorlagenschätzungen (1..10) · Nur gebundene Adressen (sonst LOGICAL_UNBOUND)";
            section2Headers = ListModule.OfArray(new[] { "Nr.", "ID", "Art", "Aufgelöste Work IDs", "Adresse", "Ausfallart", "S", "O", "D", "Init RPN", "Zu prüfende Maßnahme", "Status" });
        }
        else if (language == "ja")
        {
            section2Title = "セクション 2 — モデル別 FMEA および試運転検証対象一覧";
            section2Clause = "SIL / PL = NOT_ASSESSED · S/O/D スコアは順序尺度テンプレート推定値(1..10) · バインド済アドレスのみ記録(未割当は LOGICAL_UNBOUND)";
            section2Headers = ListModule.OfArray(new[] { "No", "ID", "区分", "対象 Work ID", "バインドアドレス", "故障モード", "S", "O", "D", "初期RPN", "検証すべき安全対策", "状態" });
        }
        else
        {
            section2Title = "Section 2 — Model-Specific FMEA & Resolved Commissioning Scope";
            section2Clause = "SIL / PL = NOT_ASSESSED · S/O/D scores are ordinal template estimates (1..10) · Bound addresses only (LOGICAL_UNBOUND when unbound)";
            section2Headers = ListModule.OfArray(new[] { "No", "ID", "Kind", "Resolved Work IDs", "Bound Address", "Failure Mode", "S", "O", "D", "Init RPN", "Mitigation to Verify", "Status" });
        }

        // Twelve widths pair with the twelve headers in order. Each enriched row becomes one list
        // of cell strings through LanguageTermsSelector, in the active language.
        var section2Table = new PdfSectionTable(section2Title, section2Clause, section2Headers,
            ListModule.OfArray(new[] { 4.5, 12.0, 7.5, 15.0, 11.0, 18.0, 3.5, 3.5, 3.5, 6.0, 22.0, 8.5 }),
            ListModule.Map<EnrichedSafetyRow, FSharpList<string>>(new LanguageTermsSelector(language), enrichedRows));

        // Measured before any page exists, because the first sheet's title block needs the overall
        // sheet total.
        var section2SheetCount = countSectionSheets(doc, w, h, section2Table);

        // The first sheet is sheet 1, and its total counts it plus every Section 2 sheet.
        var firstSheet = doc.BeginPage(); doc.DrawTitleBlock(titleBlock, firstSheet, 1 + section2SheetCount);
        
        // Counts only the rows accepted by IsBoundRow, for the third KPI card.
        var boundRows = ListModule.Filter<EnrichedSafetyRow>(IsBoundRow.Instance, enrichedRows).Length;
        
        string cardsTitle;
        // Each card holds a label, a value, a sub-line and an accent colour, in that order, and is
        // handed to drawKpiCards.
        FSharpList<Tuple<string, string, string, PdfColor>> cards;
        if (language == "ko")
        {
            cardsTitle = "SVC-17 안전 FMEA · FAT · SISTEMA 스크리닝 보고서 — " + ir.ProjectName;
            cards = ListModule.OfArray(new[] {
                new Tuple<string, string, string, PdfColor>("SIL / PL 안전도 평가", "NOT_ASSESSED", "PFHd / PFDavg / 하드웨어 안전인증 미주장", cCrimson),
                new Tuple<string, string, string, PdfColor>("FMEA / FAT 검증 항목", $"{enrichedRows.Length}건", $"템플릿 최대 초기 RPN: {initialRpnMax}", cBlue),
                new Tuple<string, string, string, PdfColor>("물리 I/O 바인딩 항목", $"{boundRows}건", "미바인딩 항목은 LOGICAL_UNBOUND 표기", cTeal),
                new Tuple<string, string, string, PdfColor>("확장 가드 점검 항목", $"{modelExtendedNotesTuple.Length}건", "ActionLatch · Origin · Call-While 점검", cAmber) });
        }
        else if (language == "de")
        {
            cardsTitle = "SVC-17 SICHERHEITS-FMEA, FAT & SISTEMA SCREENING-BERICHT — " + ir.ProjectName;
            cards = ListModule.OfArray(new[] {
                new Tuple<string, string, string, PdfColor>("SIL / PL BEWERTUNG", "NOT_ASSESSED", "Kein PFHd / PFDavg / Hardware-Zertifikat beansprucht", cCrimson),
                new Tuple<string, string, string, PdfColor>("FMEA / FAT PRÜFPUNKTE", $"{enrichedRows.Length} Punkte", $"Max. Vorlagen-Anfangs-RPN: {initialRpnMax}", cBlue),
                new Tuple<string, string, string, PdfColor>("GEBUNDENE E/A-PUNKTE", $"{boundRows} Punkte", "Ungebundene als LOGICAL_UNBOUND markiert", cTeal),
                new Tuple<string, string, string, PdfColor>("ERWEITERTE SCHUTZPRÜF.", $"{modelExtendedNotesTuple.Length} Punkte", "ActionLatch · Origin · Call-While Prüfungen", cAmber) });
        }
        else if (language == "ja")
        {
            cardsTitle = "SVC-17 安全 FMEA・FAT・SISTEMA スクリーニングレポート — " + ir.ProjectName;
            cards = ListModule.OfArray(new[] {
                new Tuple<string, string, string, PdfColor>("SIL / PL 安全度評価", "NOT_ASSESSED", "PFHd / PFDavg / ハードウェア認証の主張なし", cCrimson),
                new Tuple<string, string, string, PdfColor>("FMEA / FAT 検証対象", $"{enrichedRows.Length} 項目", $"最大テンプレート初期 RPN: {initialRpnMax}", cBlue),
                new Tuple<string, string, string, PdfColor>("物理 I/O バインド対象", $"{boundRows} 項目", "未バインド項目は LOGICAL_UNBOUND 表記", cTeal),
                new Tuple<string, string, string, PdfColor>("拡張ガード検証対象", $"{modelExtendedNotesTuple.Length} 項目", "ActionLatch · Origin · Call-While 点検", cAmber) });
        }
        else
        {
            cardsTitle = "SVC-17 SAFETY FMEA, FAT & SISTEMA SCREENING REPORT — " + ir.ProjectName;
            cards = ListModule.OfArray(new[] {
                new Tuple<string, string, string, PdfColor>("SIL / PL ASSESSMENT", "NOT_ASSESSED", "No PFHd / PFDavg / hardware certification claimed", cCrimson),
                new Tuple<string, string, string, PdfColor>("FMEA / FAT SUBJECTS", $"{enrichedRows.Length} items", $"Max template initial RPN: {initialRpnMax}", cBlue),
                new Tuple<string, string, string, PdfColor>("BOUND I/O SUBJECTS", $"{boundRows} items", "Unbound items marked LOGICAL_UNBOUND", cTeal),
                new Tuple<string, string, string, PdfColor>("EXTENDED GUARD SUBJECTS", $"{modelExtendedNotesTuple.Length} items", "ActionLatch · Origin · Call-While checks", cAmber) });
        }

        doc.DrawTextFittedColored(ReportMargin, h - 36, 12.5, 8.5, tw, cardsTitle, cNavy);

        // Appends the fixed NOT_RUN flags for independent validation and physical acceptance to
        // the language-specific FAT warning.
        var legalNote = SafetyFmeaAndFatEmitter.fatWarningFor(language)
            + "  |  independentValidation = NOT_RUN  |  physicalAcceptance = NOT_RUN";
        doc.DrawTextFittedColored(ReportMargin, h - 50, 7.2, 5, tw, legalNote, cCrimson);
        drawKpiCards(doc, ReportMargin, h - 62, tw, cards);

        // Both chart panels run from y = 156 up to top = h - 124, hence chartH = top - 156. The
        // left panel takes 44% of tw, and a 16-unit gap separates it from the right panel. For
        // example, tw = 1000 gives leftW = 440, rightW = 544 and rightX = margin + 456.
        var top = h - 124; var chartH = top - 156;
        var leftW = tw * 0.44; var rightW = tw - leftW - 16;
        var leftX = ReportMargin; var rightX = ReportMargin + leftW + 16;
        doc.DrawRect(ReportMargin, 156, leftW, chartH, 0.5, null);
        var leftTitle = language == "ko" ? "1A. DS2 안전 구문별 위험원 분포" : (language == "de" ? "1A. Gefahrenverteilung nach DS2-Sicherheitskonstrukt" : (language == "ja" ? "1A. DS2 安全構文別の危険源分布" : "1A. Hazard Distribution by DS2 Safety Construct"));
        doc.DrawTextFittedColored(leftX + 10, top - 16, 8.5, 6, leftW - 20, leftTitle, cNavy);
        
        // Produces one (label, count) pair for each entry of fatKinds, in that order, with counts
        // taken from the enriched rows.
        var kindRows = ListModule.Map<string, Tuple<string, int>>(new CategoryRowCounter(enrichedRows), SafetyFmeaAndFatEmitter.fatKinds);
        // Seeded with 1 rather than 0, so the division at the bar width stays non-zero even when
        // every count is 0.
        int maxKind = ListModule.Fold(FSharpFunc<int, FSharpFunc<int, int>>.FromConverter(a => FSharpFunc<int, int>.FromConverter(b => Math.Max(a, b))), 1, ListModule.Map<Tuple<string, int>, int>(FSharpFunc<Tuple<string, int>, int>.FromConverter(t => t.Item2), kindRows));
        // Leaves room for the 86-unit label column, the 54-unit count column and 26 units of
        // padding, with at least 40 units of bar. With leftW = 440 this gives 274.
        double barMax = Math.Max(40.0, leftW - 86 - 54 - 26);
        int k0 = 0;
        for (FSharpList<Tuple<string, int>> e = kindRows; !e.IsEmpty; e = e.TailOrNull) {
            var item = e.HeadOrDefault;
            var lbl = item.Item1;
            var cnt = item.Item2;
            // Each kind row sits 21 units below the previous one, starting 38 below the panel top.
            var y = top - 38 - k0 * 21;
            doc.DrawTextFitted(leftX + 10, y, 7.2, 5, 86 - 6, lbl);
            var bx = leftX + 10 + 86;
            // Draws the full-length zebra track first, so the teal bar at the next step is drawn
            // over it.
            doc.DrawRect(bx, y - 2, barMax, 11, 0.2, FSharpOption<PdfColor>.Some(cZebraFill));
            if (cnt > 0) {
                // Bar length is proportional to the largest count, with a 3-unit minimum so small
                // counts stay visible. For example, cnt = 2, maxKind = 8 and barMax = 274 give
                // 68.5.
                doc.DrawRect(bx, y - 2, Math.Max(3, barMax * cnt / maxKind), 11, 0.0, FSharpOption<PdfColor>.Some(cTeal));
            }
            doc.DrawTextFittedColored(bx + barMax + 6, y, 6.8, 5, 54, FormatItemCount(language, cnt), cSlate);
            k0++;
        }

        // The SISTEMA block is drawn only when at least 44 units remain above the panel bottom at
        // 156. Since g2Y = h - 320, this holds only when h ≥ 520.
        var g2Y = top - 196;
        if (g2Y - 156 >= 44)
        {
            // The separator sits 12 units above the block title line.
            doc.DrawLine(leftX + 8, g2Y + 12, leftX + leftW - 8, g2Y + 12, 0.4, cBorder);
            var sisTitle = language == "ko" ? "SISTEMA SRP/CS 원칙 (SPEC-02 §6.2)" : (language == "de" ? "SISTEMA SRP/CS Prinzip (SPEC-02 §6.2)" : (language == "ja" ? "SISTEMA SRP/CS 原則 (SPEC-02 §6.2)" : "SISTEMA SRP/CS Principle (SPEC-02 §6.2)"));
            var sisL1 = language == "ko" ? "SafeDemand(가드 해제 -> 안전 정지)와 DiscrepancyFault(고장 래치 + 재기동 억제)를 분리합니다." : (language == "de" ? "SafeDemand (Schutzabfall -> sicherer Zustand) getrennt von DiscrepancyFault (Sperre + Wiederanlaufsperre)." : (language == "ja" ? "SafeDemand (ガード解除 -> 安全状態) と DiscrepancyFault (故障ラッチ + 再起動抑制) を分離。" : "SafeDemand (guard drop -> safe state) is separated from DiscrepancyFault (lock + inhibit)."));
            var sisL2 = language == "ko" ? "하드웨어 Category, MTTFd, DCavg 및 CCF는 REQUIRES_HW_DESIGN / NOT_SUPPLIED 상태를 유지합니다." : (language == "de" ? "Hardware-Kategorie, MTTFd, DCavg und CCF bleiben REQUIRES_HW_DESIGN / NOT_SUPPLIED." : (language == "ja" ? "ハードウェア Category, MTTFd, DCavg, CCF は REQUIRES_HW_DESIGN / NOT_SUPPLIED。" : "Hardware Category, MTTFd, DCavg and CCF remain REQUIRES_HW_DESIGN / NOT_SUPPLIED."));
            doc.DrawTextFittedColored(leftX + 10, g2Y, 7.8, 5.5, leftW - 20, sisTitle, cNavy);
            doc.DrawTextFittedColored(leftX + 10, g2Y - 15, 6.5, 4.9, leftW - 20, sisL1, cSlate);
            doc.DrawTextFittedColored(leftX + 10, g2Y - 29, 6.5, 4.9, leftW - 20, sisL2, cMuted);
        }

        doc.DrawRect(rightX, 156, rightW, chartH, 0.5, null);
        var rightTitle = language == "ko" ? "1B. 확장 모델 안전 스크리닝 (ActionLatch · Origin · Call 가드)" : (language == "de" ? "1B. Erweiterte Modellprüfung (ActionLatch · Origin · Call-Schutz)" : (language == "ja" ? "1B. 拡張モデルスクリーニング (ActionLatch · Origin · Call ガード)" : "1B. Extended Model Screening (ActionLatch · Origin · Call Guards)"));
        doc.DrawTextFittedColored(rightX + 10, top - 16, 8.5, 6, rightW - 20, rightTitle, cNavy);
        
        // Counts how many 18-unit lines fit below the 36 units kept for the panel title, never
        // fewer than 1. For example, chartH = 400 gives floor(364 / 18) = 20.
        var maxLines = Math.Max(1, (int)Math.Floor((chartH - 36) / 18.0));
        if (modelExtendedNotesTuple.IsEmpty)
        {
            var noneMsg = language == "ko" ? "이 IR에는 ActionLatch, Origin 원점복귀 또는 Call 수준 While/Interlock 구문이 선언되지 않았습니다." : (language == "de" ? "Keine ActionLatch-, Origin-Referenzfahrt- oder Call-While/Interlock-Konstrukte in diesem IR deklariert." : (language == "ja" ? "この IR には ActionLatch、Origin 原点復帰、Call レベル While/Interlock 構文は宣言されていません。" : "No ActionLatch, Origin homing, or Call-level While/Interlock constructs declared in this IR."));
            doc.DrawTextFittedColored(rightX + 10, top - 40, 7.2, 5.2, rightW - 20, noneMsg, cSlate);
        }
        else
        {
            // Notes beyond maxLines are left out of the panel, while the KPI card still reports
            // the full note count.
            var limited = ListModule.Truncate(maxLines, modelExtendedNotesTuple);
            int ri = 0;
            for (var l2 = limited; !l2.IsEmpty; l2 = l2.TailOrNull)
            {
                var nt = l2.HeadOrDefault;
                var y = top - 38 - ri * 18;
                // The bracketed tag goes in an 82-unit column. The note text starts at rightX + 96
                // and may use the rest of the panel width minus 106.
                doc.DrawTextFittedColored(rightX + 10, y, 6.6, 4.9, 82, "[" + nt.Item1 + "]", cAmber);
                doc.DrawTextFitted(rightX + 96, y, 6.6, 4.9, rightW - 106, nt.Item2 + " — " + nt.Item3);
                ri++;
            }
        }

        // Adds the Section 2 table sheets after the first sheet, using the same title block and
        // the same sheet total used on sheet 1.
        drawSectionSheets(doc, titleBlock, 1 + section2SheetCount, section2Table);
        var bytes = doc.ToBytes();
        // The serialized bytes are checked before they are returned. A failed check raises an
        // InvalidOperationException with the EXPORT-E500_PDF_STRUCTURE prefix followed by the
        // verifier's error, and no bytes are returned.
        var verification = Iso7200PdfWriter.verifyStructure(bytes);
        if (verification.IsError)
            throw new InvalidOperationException("EXPORT-E500_PDF_STRUCTURE: " + verification.ErrorValue);
        return bytes;
    }
}
