/*
 * Renders a Standard Operation Sheet to PDF bytes and builds HTML fragments for its web view.
 * renderPdf picks localized headings from the language code and draws a tinted banner, a
 * two-column header section and a three-column LOTO check table. It then flattens every flow's
 * steps into one paginated table and, when coverage rows exist, adds a second paginated table
 * under its own title block. FitTextToWidth keeps each header and LOTO cell inside its column by
 * shrinking the font or truncating the text. BuildKpiCard and BuildStepTableHtml produce
 * HTML-encoded card markup and step table markup through mapper objects.
 */
using System;
using System.Net;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

/// <summary>
/// Emits the DS Studio Standard Operation Sheet SOP (組立および運転作業表).
/// </summary>
public static partial class AssemblySopEmitter
{
    /// <summary>
    /// Measures the text at size 1 to get its width per point of font size, then scales to the
    /// available width, capped at maxSize. With maxSize 7.8, minSize 5.8 and availPt 198: natural
    /// width 20 gives 9.9, capped to 7.8; width 30 gives 6.6, which is kept; width 40 gives 4.95,
    /// below the minimum, so the text is truncated instead.
    /// </summary>
    internal static Tuple<double, string> FitTextToWidth(PdfDocument doc, double maxSize, double minSize, double availPt, string raw)
    {
        double nat = doc.MeasureText(1.0, raw);
        // A zero natural width, such as an empty string, or no available space returns maxSize and
        // the raw text, which also avoids dividing by zero.
        if (nat <= 0.0 || availPt <= 0.0) return new Tuple<double, string>(maxSize, raw);
        double needed = Math.Min(maxSize, availPt / nat);
        if (needed >= minSize) return new Tuple<double, string>(needed, raw);
        
        string keep = raw;
        // Drops one trailing character per pass, measuring at minSize with the ".." suffix
        // included; if even ".." alone is too wide, the loop stops once keep is empty and only
        // ".." is returned.
        while (!string.IsNullOrEmpty(keep) && doc.MeasureText(minSize, keep + "..") > availPt)
        {
            keep = keep.Substring(0, keep.Length - 1);
        }
        return new Tuple<double, string>(minSize, keep + "..");
    }

    public static byte[] renderPdf(SopDocument document)
    {
        var pdf = new PdfDocument(PdfPaper.A3Landscape, PdfFontPolicy.EmbeddedOnly);
        pdf.Language = document.language;

        string title;
        string coverageHeader;
        string stepsHeader;
        string lotoHeader;

        // Any language code other than "en", "de" or "ja" falls through to the Korean labels.
        switch (document.language)
        {
            case "en":
                title = "Standard Operation Sheet SOP (Assembly & Operation)";
                coverageHeader = $"Standard Operation Sheet SOP · {document.projectName}";
                stepsHeader = "1. SOP Header & Cycle Time Summary";
                lotoHeader = "2. Pre/Post-Operation Safety Check (LOTO / Homing)";
                break;
            case "de":
                title = "Arbeitsanweisung SOP (Montage- & Betriebsablauf)";
                coverageHeader = $"Arbeitsanweisung SOP · {document.projectName}";
                stepsHeader = "1. SOP-Kopfdaten & Zykluszeitübersicht";
                lotoHeader = "2. Sicherheitsprüfung vor/nach Betrieb (LOTO / Referenzfahrt)";
                break;
            case "ja":
                title = "標準作業指導書 SOP (組立・運転作業表)";
                coverageHeader = $"標準作業指導書 SOP · {document.projectName}";
                stepsHeader = "1. 作業ヘッダおよびサイクルタイム要約 (SOP Header & Cycle Time)";
                lotoHeader = "2. 運転前後安全点検 (LOTO / 原点復帰)";
                break;
            default:
                title = "표준작업지도서 SOP (조립·운전 작업표)";
                coverageHeader = $"표준작업지도서 SOP · {document.projectName}";
                stepsHeader = "1. 작업 헤더 및 사이클타임 요약 (SOP Header & Cycle Time)";
                lotoHeader = "2. 운전 전·후 안전 점검 (LOTO / 원점복귀)";
                break;
        }

        // Scale is fixed to "NTS" and unit to "ms"; the remaining fields come from the document's
        // title block, source hash and seal digest.
        var titleBlock = new PdfTitleBlock(
            document.projectName, title, document.titleBlock.drawingNo, document.titleBlock.revision,
            "NTS", "ms", document.titleBlock.owner, document.titleBlock.drawnBy, document.titleBlock.checkedBy, document.titleBlock.approvedBy,
            document.titleBlock.issueDate, document.sourceHash, document.sealDigest
        );

        // Collect concatenates the rows produced for each flow, so rows.Length is the step count
        // across all flows, which the banner subtitle reports.
        FSharpList<FSharpList<string>> rows = ListModule.Collect<SopFlowSheet, FSharpList<string>>(new FlowRowsMapper(document), document.flows);

        double tableTop = pdf.PageHeight - 40.0;
        // 138pt in total, passed to both paginated tables together with tableTop.
        double repeatHeaderHeight = 20.0 + 110.0 + 8.0;
        int pageNum = pdf.BeginPage();
        pdf.DrawTitleBlock(titleBlock, 1, 1);

        var themeBg = new PdfColor(0.93, 0.96, 0.99);
        var themeInk = new PdfColor(0.30, 0.38, 0.48);
        var themeRule = new PdfColor(0.65, 0.72, 0.80);

        // Leaves a 36pt margin on each side; every section below starts at x = 36.
        double barWidth = pdf.PageWidth - 72.0;
        double barTop = pdf.PageHeight - 36.0;
        pdf.DrawRect(36.0, barTop - 34.0, barWidth, 34.0, 0.7, FSharpOption<PdfColor>.Some(themeBg));
        pdf.DrawText(36.0 + 10.0, barTop - 19.0, 13.5, coverageHeader);

        pdf.DrawTextColored(36.0 + 10.0, barTop - 30.0, 7.2,
            $"DS Studio Source-Bound Standard Operation Sheet · Flows {document.flows.Length} · Steps {rows.Length} · NominalPhysicalCT {document.nominalPhysicalCtMs} ms · ScanQuantizedCT {document.scanQuantizedCtMs} ms · physicalAcceptance NOT_RUN",
            themeInk);

        var hdrPairs = headerPairs(document);
        double sectY = barTop - 46.0;
        pdf.DrawRect(36.0, sectY - 18.0, barWidth, 18.0, 0.6, FSharpOption<PdfColor>.Some(new PdfColor(0.90, 0.93, 0.96)));
        pdf.DrawText(36.0 + 8.0, sectY - 12.5, 8.2, stepsHeader);

        // Width left for the value column: the label column is 210pt wide, and values start 8pt
        // past it, so 210 plus 18 of padding is subtracted from the bar width.
        double valX = barWidth - (210.0) - 18.0;
        int rowIdx = 0;
        foreach (var pair in hdrPairs)
        {
            // Rows stack downward 16.5pt apart beneath the 18pt section heading, so row 0 has its
            // bottom edge at sectY - 34.5.
            double rowY = sectY - 18.0 - (rowIdx + 1) * 16.5;
            // Odd rows get a pale fill; even rows pass null, leaving them unfilled.
            FSharpOption<PdfColor> zb = (rowIdx % 2 == 1) ? FSharpOption<PdfColor>.Some(new PdfColor(0.98, 0.99, 1.0)) : null;
            pdf.DrawRect(36.0, rowY, barWidth, 16.5, 0.0, zb);
            pdf.DrawLine(36.0, rowY, 36.0 + barWidth, rowY, 0.35, themeRule);
            var lblTrunc = FitTextToWidth(pdf, 7.8, 5.8, 210.0 - 12.0, pair.Item1);
            pdf.DrawText(36.0 + 8.0, rowY + 4.8, lblTrunc.Item1, lblTrunc.Item2);
            var valTrunc = FitTextToWidth(pdf, 7.8, 5.5, valX, pair.Item2);
            pdf.DrawText(36.0 + 210.0 + 8.0, rowY + 4.8, valTrunc.Item1, valTrunc.Item2);
            rowIdx++;
        }
        // The bottom is derived from the pair count so that the column divider and outline enclose
        // every row; with no pairs the outline covers only the heading strip.
        double sectBottom = sectY - 18.0 - hdrPairs.Length * 16.5;
        pdf.DrawLine(36.0 + 210.0, sectY - 18.0, 36.0 + 210.0, sectBottom, 0.4, themeRule);
        pdf.DrawRect(36.0, sectBottom, barWidth, sectY - sectBottom, 0.7, null);

        var lotoItems = lotoRows(document);
        double lotoY = sectBottom - 14.0;
        double lotoCol0 = 56.0;
        double lotoCol1 = 290.0;
        // lotoCol2 is the total LOTO table width, never less than 560pt; the first two columns
        // take 56 and 290pt and the third gets the rest.
        double lotoCol2Req = pdf.PageWidth - 20.0 - 510.24 - 36.0 - 14.0;
        double lotoCol2 = Math.Max(560.0, lotoCol2Req);

        pdf.DrawRect(36.0, lotoY - 18.0, lotoCol2, 18.0, 0.6, FSharpOption<PdfColor>.Some(new PdfColor(0.90, 0.93, 0.96)));
        pdf.DrawText(36.0 + 8.0, lotoY - 12.5, 8.2, lotoHeader);

        double LotoRowH = 17.5;
        int lotoIdx = 0;
        foreach (var lotoItem in lotoItems)
        {
            double rowY = lotoY - 18.0 - (lotoIdx + 1) * LotoRowH;
            pdf.DrawLine(36.0, rowY, 36.0 + lotoCol2, rowY, 0.35, themeRule);
            var c0 = FitTextToWidth(pdf, 7.4, 5.5, lotoCol0 - 10.0, lotoItem.Item1);
            var c1 = FitTextToWidth(pdf, 7.4, 5.5, lotoCol1 - 10.0, lotoItem.Item2);
            // The third column's fit width is the remainder minus 12pt of padding; at the 560pt
            // minimum that is 560 - 56 - 290 - 12 = 202pt.
            var c2 = FitTextToWidth(pdf, 7.4, 5.2, lotoCol2 - lotoCol0 - lotoCol1 - 12.0, lotoItem.Item3);
            pdf.DrawText(36.0 + 6.0, rowY + 5.0, c0.Item1, c0.Item2);
            pdf.DrawText(36.0 + lotoCol0 + 6.0, rowY + 5.0, c1.Item1, c1.Item2);
            // Only the third column is drawn in the theme ink colour; the first two use the
            // default.
            pdf.DrawTextColored(36.0 + lotoCol0 + lotoCol1 + 6.0, rowY + 5.0, c2.Item1, c2.Item2, themeInk);
            lotoIdx++;
        }
        double lotoBottom = lotoY - 18.0 - lotoItems.Length * LotoRowH;
        pdf.DrawLine(36.0 + lotoCol0, lotoY - 18.0, 36.0 + lotoCol0, lotoBottom, 0.35, themeRule);
        pdf.DrawLine(36.0 + lotoCol0 + lotoCol1, lotoY - 18.0, 36.0 + lotoCol0 + lotoCol1, lotoBottom, 0.35, themeRule);
        // The outline is drawn after the rows and dividers, spanning from the heading top down to
        // the last row.
        pdf.DrawRect(36.0, lotoBottom, lotoCol2, lotoY - lotoBottom, 0.7, null);

        // A "System.Flow" header is prepended to the localized step headers; the eleven widths sum
        // to 1118pt, the same total as the three coverage columns.
        var stepTable = new PdfTable(
            FSharpList<string>.Cons("System.Flow", stepHeadersFor(document.language)),
            FSharpList<double>.Cons(92.0, FSharpList<double>.Cons(44.0, FSharpList<double>.Cons(126.0, FSharpList<double>.Cons(88.0, FSharpList<double>.Cons(44.0, FSharpList<double>.Cons(58.0, FSharpList<double>.Cons(54.0, FSharpList<double>.Cons(212.0, FSharpList<double>.Cons(110.0, FSharpList<double>.Cons(122.0, FSharpList<double>.Cons(168.0, FSharpList<double>.Empty))))))))))),
            rows,
            7.2, 20.0
        );
        pageNum = pdf.RenderPaginatedTable(titleBlock, stepTable, tableTop, repeatHeaderHeight);

        // With no coverage rows the PDF ends after the step table, with no coverage pages.
        if (document.coverage.IsEmpty) return Iso7200PdfWriter.generatedFile("artifact.sop.pdf", pdf).Bytes;

        string covTitle;
        FSharpList<string> coverageHeaders;
        switch (document.language)
        {
            case "en":
                covTitle = $"{title} — Safety / Interlock / Watchdog Coverage";
                coverageHeaders = FSharpList<string>.Cons("Kind", FSharpList<string>.Cons("Declared Safety / Interlock / Mutex / Watchdog Item", FSharpList<string>.Cons("Mapped Process Steps (System.Flow/Step)", FSharpList<string>.Empty)));
                break;
            case "de":
                covTitle = $"{title} — Sicherheits- / Verriegelungs- / Watchdog-Abdeckung";
                coverageHeaders = FSharpList<string>.Cons("Art", FSharpList<string>.Cons("Deklarierte Verriegelung / Ausschluss / Watchdog", FSharpList<string>.Cons("Zugeordnete Prozessschritte (System.Flow/Schritt)", FSharpList<string>.Empty)));
                break;
            case "ja":
                covTitle = $"{title} — 安全・インターロック・監視網羅性一覧";
                coverageHeaders = FSharpList<string>.Cons("種別", FSharpList<string>.Cons("宣言インターロック / 相互排他 / ウォッチドッグ項目", FSharpList<string>.Cons("マッピング工程ステップ (System.Flow/Step)", FSharpList<string>.Empty)));
                break;
            default:
                covTitle = $"{title} — 안전·인터록·상호배타·워치독 커버리지 일람표";
                coverageHeaders = FSharpList<string>.Cons("종류", FSharpList<string>.Cons("선언된 안전·인터록·상호배타·워치독 항목", FSharpList<string>.Cons("매핑된 공정 단계 (System.Flow/Step)", FSharpList<string>.Empty)));
                break;
        }

        // Copies every field of the step table's title block except the title, which gains the
        // coverage suffix.
        var covTitleBlock = new PdfTitleBlock(
            titleBlock.Project, covTitle, titleBlock.DrawingNo, titleBlock.Revision, "NTS", "ms", titleBlock.Owner,
            titleBlock.DrawnBy, titleBlock.CheckedBy, titleBlock.ApprovedBy, titleBlock.IssueDate, titleBlock.SourceHash, titleBlock.SealDigest
        );

        var coverageWidths = FSharpList<double>.Cons(110.0, FSharpList<double>.Cons(460.0, FSharpList<double>.Cons(548.0, FSharpList<double>.Empty)));
        var coverageTable = new PdfTable(
            coverageHeaders,
            coverageWidths,
            ListModule.Map<SopCoverageRow, FSharpList<string>>(new CoverageRowMapper(), document.coverage),
            7.4, 19.0
        );
        pageNum = pdf.RenderPaginatedTable(covTitleBlock, coverageTable, tableTop, repeatHeaderHeight);
        // Both exits write the same file name, "artifact.sop.pdf", and return its bytes.
        return Iso7200PdfWriter.generatedFile("artifact.sop.pdf", pdf).Bytes;
    }

    internal static string BuildKpiCard(string label, string value, string sub, string cls)
    {
        // Label, value and sub are HTML-encoded before insertion; cls is added as an extra class
        // next to sop-kpi-card.
        return $"<div class=\"sop-kpi-card {cls}\"><div class=\"sop-kpi-label\">{WebUtility.HtmlEncode(label)}</div><div class=\"sop-kpi-value\">{WebUtility.HtmlEncode(value)}</div><div class=\"sop-kpi-sub\">{WebUtility.HtmlEncode(sub)}</div></div>";
    }

    /// <summary>
    /// Unlike the PDF table, the header row here has no "System.Flow" column, only the localized
    /// step headers.
    /// </summary>
    internal static string BuildStepTableHtml(string lang, FSharpList<SopStep> steps)
    {
        var headerCells = ListModule.Map<string, string>(new HeaderLabelMapper(), stepHeadersFor(lang));
        string headerHtml = string.Concat(headerCells);

        // Each step is turned into one row string by StepRowMapper, which is given the language
        // code.
        var rowHtmlList = ListModule.Map<SopStep, string>(new StepRowMapper(lang), steps);

        string combinedRows = string.Concat(rowHtmlList);
        // The table is wrapped in a sop-table-scroll div, with the header cells in thead and the
        // concatenated step rows in tbody.
        return $"<div class=\"sop-table-scroll\"><table class=\"sop-step-table\"><thead><tr>{headerHtml}</tr></thead><tbody>{combinedRows}</tbody></table></div>";
    }
}
