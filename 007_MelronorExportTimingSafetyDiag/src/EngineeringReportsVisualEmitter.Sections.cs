using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// The generic PDF section table (its record, row wrapping, cell drawing and sheet count), the
/// KPI cards, the HTML report shell and the JSON helpers the report renderers share.
/// </summary>
public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>A titled PDF table: headers, relative column weights and rows of cell texts.</summary>
    [Serializable]
    internal sealed class PdfSectionTable : IComparable<PdfSectionTable>, IComparable
    {
        internal readonly string sectionTitleValue;
        internal readonly string sectionSubValue;
        internal readonly FSharpList<string> headerList;
        internal readonly FSharpList<double> columnWeightList;
        internal readonly FSharpList<FSharpList<string>> rowList;

        internal PdfSectionTable(string sectionTitle, string sectionSub, FSharpList<string> headers, FSharpList<double> columnWeights, FSharpList<FSharpList<string>> rows)
        {
            sectionTitleValue = sectionTitle;
            sectionSubValue = sectionSub;
            headerList = headers;
            columnWeightList = columnWeights;
            rowList = rows;
        }

        public int CompareTo(PdfSectionTable obj) => obj is null ? 1 : CompareSectionTables(this, obj, string.CompareOrdinal(sectionTitleValue, obj.sectionTitleValue), null);
        public int CompareTo(object obj) => CompareTo((PdfSectionTable)obj);
    }

    internal const double SectionFontSize = 6.2;
    internal const double SectionLineHeight = 8.2;

    /// <summary>Column width from its weight: weight / scale of the content width.</summary>
    [Serializable]
    internal sealed class ColumnWidthScaler : FSharpFunc<double, double>
    {
        public double contentW;
        public double scale;

        internal ColumnWidthScaler(double contentW, double scale)
        {
            this.contentW = contentW;
            this.scale = scale;
        }

        public override double Invoke(double weight) => weight / scale * contentW;
    }

    /// <summary>
    /// Wraps each cell of a row to its column (less 7 pt of padding) by words, a word wider than
    /// the column by characters; the row is as high as its tallest cell plus 6 pt.
    /// </summary>
    internal static Tuple<double, string[][]> wsrWrapLine(PdfDocument doc, double[] widths, FSharpList<string> line)
    {
        var cells = SeqModule.ToArray(line);
        var wrapped = new string[cells.Length][];
        int maxLines = 1;
        for (int k = 0; k < cells.Length; k++)
        {
            double avail = Math.Max(8.0, (k < widths.Length ? widths[k] : widths[widths.Length - 1]) - 7.0);
            wrapped[k] = WrapText(cells[k] ?? "", avail);
            maxLines = Math.Max(maxLines, wrapped[k].Length);
        }
        return Tuple.Create(maxLines * SectionLineHeight + 6.0, wrapped);
    }

    internal static string[] WrapText(string text, double avail)
    {
        var lines = new List<string>();
        var current = new StringBuilder();
        foreach (var word in text.Split(' '))
        {
            string candidate = current.Length == 0 ? word : current + " " + word;
            if (MeasureTextWidth(SectionFontSize, candidate, null) <= avail)
            {
                current.Clear().Append(candidate);
                continue;
            }
            if (current.Length > 0)
            {
                lines.Add(current.ToString());
                current.Clear();
            }
            foreach (char ch in word)
            {
                if (current.Length > 0 && MeasureTextWidth(SectionFontSize, current.ToString() + ch, null) > avail)
                {
                    lines.Add(current.ToString());
                    current.Clear();
                }
                current.Append(ch);
            }
        }
        lines.Add(current.ToString());
        return lines.ToArray();
    }

    /// <summary>drawSectionSheets' cell step: line i of cell k, below the current row top.</summary>
    [Serializable]
    internal sealed class CellLineDrawer : OptimizedClosures.FSharpFunc<int, string, Unit>
    {
        public PdfDocument doc;
        public double[] widths;
        public FSharpRef<double> rowTop;
        public FSharpRef<double> x;
        public int k;

        internal CellLineDrawer(PdfDocument doc, double[] widths, FSharpRef<double> rowTop, FSharpRef<double> x, int k)
        {
            this.doc = doc;
            this.widths = widths;
            this.rowTop = rowTop;
            this.x = x;
            this.k = k;
        }

        public override Unit Invoke(int i, string text)
        {
            doc.DrawTextFitted(x.contents + 3.5, rowTop.contents - 3.0 - (i + 1) * SectionLineHeight + 1.5, SectionFontSize, 4.4, widths[k] - 7.0, text);
            return null;
        }
    }

    /// <summary>How many sheets drawSectionSheets will use for the table.</summary>
    internal static int countSectionSheets(PdfDocument doc, double pageW, double pageH, PdfSectionTable sec) =>
        paginateWrappedSectionRows(doc, pageW, pageH, sec).Item2.Length;

    /// <summary>A row of equal KPI cards (label, value, note, accent colour) hanging from top.</summary>
    internal static void drawKpiCards(PdfDocument doc, double x, double top, double width, FSharpList<Tuple<string, string, string, PdfColor>> cards)
    {
        int n = Math.Max(1, cards.Length);
        double gap = 8.0;
        double cardW = (width - gap * (n - 1)) / n;
        double h = 40.0;
        int i = 0;
        foreach (var card in cards)
        {
            double cx = x + i * (cardW + gap);
            doc.DrawRect(cx, top - h, cardW, h, 0.4, FSharpOption<PdfColor>.Some(cCardFill));
            doc.DrawRect(cx, top - h, 3.0, h, 0.0, FSharpOption<PdfColor>.Some(card.Item4));
            doc.DrawTextFittedColored(cx + 8.0, top - 11.0, 6.2, 4.5, cardW - 12.0, card.Item1, cMuted);
            doc.DrawTextFittedColored(cx + 8.0, top - 25.0, 11.0, 6.5, cardW - 12.0, card.Item2, card.Item4);
            doc.DrawTextFittedColored(cx + 8.0, top - 35.0, 5.6, 4.2, cardW - 12.0, card.Item3, cSlate);
            i++;
        }
    }

    /// <summary>Options without the PDF presentation keys (for the emitters that do not read them).</summary>
    internal static JsonObject stripPdfPresentationKeys(JsonObject options)
    {
        var copy = (options ?? new JsonObject()).DeepClone().AsObject();
        foreach (var key in pdfPresentationKeys) copy.Remove(key);
        return copy;
    }

    /// <summary>JSON text that cannot close or open markup inside a script element.</summary>
    internal static string safeJsonForScript(JsonNode node) =>
        node.ToJsonString().Replace("<", "\\u003c").Replace(">", "\\u003e").Replace("&", "\\u0026");

    /// <summary>
    /// The engineering HTML report page: header with service code, project and provenance, the
    /// KPI cards (label, value, note, tone good/warn/bad), a section index and the sections.
    /// </summary>
    internal static string renderEngineeringHtmlShell(string serviceCode, string title, string project, string subtitle, string sourceHash, string sourceSha, string buildCommit, string sealDigest, FSharpList<Tuple<string, string, string, string>> cards, FSharpList<Tuple<string, string, string>> sections, string script)
    {
        var sb = new StringBuilder();
        sb.Append("<header class=\"panel\"><h1>").Append(WebUtility.HtmlEncode(serviceCode + " — " + title)).Append("</h1><p>")
          .Append(WebUtility.HtmlEncode(project)).Append(" · ").Append(WebUtility.HtmlEncode(subtitle)).Append("</p><p class=\"meta\">sourceHash: ")
          .Append(WebUtility.HtmlEncode(sourceHash)).Append(" · sourceSha: ").Append(WebUtility.HtmlEncode(sourceSha)).Append(" · buildCommit: ")
          .Append(WebUtility.HtmlEncode(buildCommit)).Append(" · seal: ").Append(WebUtility.HtmlEncode(sealDigest ?? "")).Append("</p></header>");
        sb.Append("<section class=\"kpis\">");
        foreach (var card in cards)
            sb.Append("<div class=\"kpi ").Append(WebUtility.HtmlEncode(card.Item4)).Append("\"><span>").Append(WebUtility.HtmlEncode(card.Item1))
              .Append("</span><strong>").Append(WebUtility.HtmlEncode(card.Item2)).Append("</strong><small>").Append(WebUtility.HtmlEncode(card.Item3)).Append("</small></div>");
        sb.Append("</section><nav class=\"panel\">");
        foreach (var s in sections)
            sb.Append("<a href=\"#").Append(WebUtility.HtmlEncode(s.Item1)).Append("\">").Append(WebUtility.HtmlEncode(s.Item2)).Append("</a> ");
        sb.Append("</nav>");
        foreach (var s in sections)
            sb.Append("<section class=\"panel\" id=\"").Append(WebUtility.HtmlEncode(s.Item1)).Append("\"><h2>").Append(WebUtility.HtmlEncode(s.Item2)).Append("</h2>").Append(s.Item3).Append("</section>");
        return EngineeringCommon.htmlDocument(project + " — " + title, sb.ToString(), script);
    }

    /// <summary>Localized text by report language (ko is the default).</summary>
    internal static string lang(string language, string ko, string de, string ja, string en) =>
        language == "en" ? en : language == "de" ? de : language == "ja" ? ja : ko;

    [Serializable]
    internal sealed class JsonObjectCaster : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
    {
        internal static readonly JsonObjectCaster Shared = new JsonObjectCaster();

        public override FSharpOption<JsonObject> Invoke(JsonNode node) => node is JsonObject o ? FSharpOption<JsonObject>.Some(o) : null;
    }

    [Serializable]
    internal sealed class JsonNodeStringConverter : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal static readonly JsonNodeStringConverter Shared = new JsonNodeStringConverter();

        public override FSharpOption<string> Invoke(JsonNode node) =>
            node is JsonValue v && v.GetValueKind() == JsonValueKind.String ? FSharpOption<string>.Some(v.GetValue<string>()) : null;
    }

    internal sealed partial class IntToStringClosureE
    {
        public override string Invoke(int value) => Inner.Invoke(value);
    }
}
