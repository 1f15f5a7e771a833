using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

/// <summary>
/// Writes a GRAFCET model and its drawing as JSON, SVG, offline HTML, PDF, DXF and AGRAFE
/// (Ecore XMI) bytes.
/// </summary>
public static class GrafcetSpecCadEmitter
{
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private static string N(double v) => v.ToString("0.###", Inv);
    private static JsonNode S(string s) => JsonValue.Create(s ?? "");
    private static JsonArray Arr(IEnumerable<JsonNode> xs) => new JsonArray(xs.ToArray());
    private static JsonArray Strs(IEnumerable<string> xs) => Arr(xs.Select(S));

    /// <summary>The model as JSON: project, charts with steps and transitions, ledger and checks.</summary>
    public static JsonObject emitJsonNode(ExportSnapshot snapshot, GrafcetSemanticModel model, GrafcetDrawingDocument doc)
    {
        var charts = model.charts.Select(c => (JsonNode)new JsonObject
        {
            ["chartId"] = S(c.chartIdValue),
            ["title"] = S(c.titleValue),
            ["category"] = S(c.categoryValue),
            ["steps"] = Arr(c.stepsValue.Select(s => (JsonNode)new JsonObject
            {
                ["stepId"] = S(s.stepId),
                ["initial"] = s.kind.Equals(GrafcetStepKind.InitialStep),
                ["role"] = S(s.role),
                ["label"] = S(s.displayLabel),
                ["ownerWorkId"] = s.ownerWorkIdOpt == null ? null : S(s.ownerWorkIdOpt.Value),
                ["actions"] = Arr(s.actions.Select(a => (JsonNode)new JsonObject { ["actionId"] = S(a.actionId), ["note"] = S(a.note), ["text"] = a.text == null ? null : S(a.text.Value) })),
                ["amlInternalElementId"] = S(s.internalElementId),
            })),
            ["transitions"] = Arr(c.transitionsValue.Select(t => (JsonNode)new JsonObject
            {
                ["transitionId"] = S(t.transitionIdValue),
                ["topology"] = S(t.topologyValue.ToString()),
                ["fromSteps"] = Strs(t.fromStepsValue),
                ["toSteps"] = Strs(t.toStepsValue),
                ["receptivity"] = GrafcetTermOps.toJson(t.receptivityValue),
                ["receptivityText"] = S(GrafcetTermOps.renderIec60848(t.receptivityValue)),
                ["isLoopBack"] = t.isLoopBackValue,
                ["edgeUid"] = t.edgeUidOptValue == null ? null : S(t.edgeUidOptValue.Value),
                ["notes"] = Strs(t.notes),
                ["amlInternalElementId"] = S(t.internalElementId),
            })),
        });
        GrafcetCoverageLedger l = model.coverageLedger;
        return new JsonObject
        {
            ["schema"] = S(model.schema),
            ["project"] = S(model.projectName),
            ["projectUid"] = S(model.projectUid),
            ["languageVersion"] = S(model.languageVersion),
            ["scanPeriodMs"] = model.scanPeriodMs,
            ["documentStem"] = S(snapshot.DocumentStem),
            ["semanticSource"] = S(model.semanticSource),
            ["canonicalProgramHash"] = S(model.canonicalProgramHash),
            ["charts"] = Arr(charts),
            ["zoneSemaphores"] = Arr(model.zoneSemaphores.Select(z => (JsonNode)new JsonObject { ["counter"] = S(z.Item1), ["zone"] = S(z.Item2), ["capacity"] = z.Item3, ["members"] = Strs(z.Item4) })),
            ["coverageLedger"] = new JsonObject
            {
                ["expectedWorkIds"] = Strs(l.expectedWorkIds),
                ["mappedWorkIds"] = Strs(l.mappedWorkIds),
                ["expectedEdgeUids"] = Strs(l.expectedEdgeUids),
                ["mappedEdgeUids"] = Strs(l.mappedEdgeUids),
                ["expectedCallIds"] = Strs(l.expectedCallIds),
                ["mappedCallIds"] = Strs(l.mappedCallIds),
                ["omittedIds"] = Strs(l.omittedIds),
            },
            ["staticCheck"] = new JsonObject { ["ruleSetId"] = S(model.staticCheck.ruleSetId), ["passed"] = model.staticCheck.passed },
            ["layout"] = new JsonObject { ["paper"] = S(doc.paperCodeValue), ["variant"] = S(doc.layoutVariant), ["language"] = S(doc.languageCode), ["sheets"] = doc.sheetList.Length, ["verified"] = doc.verificationResult.passed },
        };
    }

    private static IEnumerable<GrafcetPrimitive> Prims(GrafcetSheet s) => s.groups.SelectMany(g => g.primitives);

    private static string Fill(FSharpOption<string> f) => f == null ? "none" : f.Value;

    /// <summary>All sheets stacked vertically in one SVG, one unit per millimetre, LF only.</summary>
    public static byte[] emitSvgBytes(GrafcetDrawingDocument doc)
    {
        const double gap = 10.0;
        int n = Math.Max(1, doc.sheetList.Length);
        double totalH = n * doc.heightMillimetres + (n - 1) * gap;
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{N(doc.widthMillimetres)}mm\" height=\"{N(totalH)}mm\" viewBox=\"0 0 {N(doc.widthMillimetres)} {N(totalH)}\">\n");
        int idx = 0;
        foreach (GrafcetSheet sheet in doc.sheetList)
        {
            double oy = idx * (doc.heightMillimetres + gap);
            sb.Append($"<g class=\"grafcet-sheet\" id=\"{WebUtility.HtmlEncode(sheet.sheetId)}\" transform=\"translate(0 {N(oy)})\">\n");
            sb.Append($"<rect x=\"0\" y=\"0\" width=\"{N(doc.widthMillimetres)}\" height=\"{N(doc.heightMillimetres)}\" fill=\"#ffffff\" stroke=\"none\"/>\n");
            sb.Append($"<rect x=\"{N(Iso5457Sheet.borderLeftMm)}\" y=\"{N(Iso5457Sheet.borderOtherMm)}\" width=\"{N(doc.widthMillimetres - Iso5457Sheet.borderLeftMm - Iso5457Sheet.borderOtherMm)}\" height=\"{N(doc.heightMillimetres - 2 * Iso5457Sheet.borderOtherMm)}\" fill=\"none\" stroke=\"#0f172a\" stroke-width=\"0.5\"/>\n");
            foreach (GrafcetPlacedGroup g in sheet.groups)
            {
                sb.Append($"<g class=\"{WebUtility.HtmlEncode(g.cssClass)}\" id=\"{WebUtility.HtmlEncode(sheet.sheetId + "_" + g.groupId)}\"");
                foreach (Tuple<string, string> a in g.domAttributes)
                {
                    sb.Append($" {a.Item1}=\"{WebUtility.HtmlEncode(a.Item2)}\"");
                }
                sb.Append(">\n");
                foreach (GrafcetPrimitive p in g.primitives)
                {
                    switch (p)
                    {
                        case GrafcetPrimitive.GpRect r:
                            sb.Append($"<rect x=\"{N(r._rect.x)}\" y=\"{N(r._rect.y)}\" width=\"{N(r._rect.width)}\" height=\"{N(r._rect.height)}\" fill=\"{Fill(r._fillHexOpt)}\" stroke=\"{r._strokeHex}\" stroke-width=\"{N(r._strokeMm)}\"/>\n");
                            break;
                        case GrafcetPrimitive.GpDoubleRect d:
                            sb.Append($"<rect x=\"{N(d._outer.x)}\" y=\"{N(d._outer.y)}\" width=\"{N(d._outer.width)}\" height=\"{N(d._outer.height)}\" fill=\"{Fill(d._fillHexOpt)}\" stroke=\"{d._strokeHex}\" stroke-width=\"{N(d._outerStrokeMm)}\"/>\n");
                            sb.Append($"<rect x=\"{N(d._outer.x + d._insetMm)}\" y=\"{N(d._outer.y + d._insetMm)}\" width=\"{N(d._outer.width - 2 * d._insetMm)}\" height=\"{N(d._outer.height - 2 * d._insetMm)}\" fill=\"none\" stroke=\"{d._strokeHex}\" stroke-width=\"{N(d._innerStrokeMm)}\"/>\n");
                            break;
                        case GrafcetPrimitive.GpLine ln:
                            sb.Append($"<line x1=\"{N(ln._x1)}\" y1=\"{N(ln._y1)}\" x2=\"{N(ln._x2)}\" y2=\"{N(ln._y2)}\" stroke=\"{ln._strokeHex}\" stroke-width=\"{N(ln._strokeMm)}\"/>\n");
                            break;
                        case GrafcetPrimitive.GPrimText t:
                            sb.Append($"<text x=\"{N(t._x)}\" y=\"{N(t._yBaseline)}\" font-size=\"{N(t._fontSizeMm)}\" fill=\"{t._colorHex}\" text-anchor=\"{t._align}\" font-family=\"sans-serif\"{(t._bold ? " font-weight=\"bold\"" : "")}>{WebUtility.HtmlEncode(t._text)}</text>\n");
                            break;
                    }
                }
                sb.Append("</g>\n");
            }
            sb.Append("</g>\n");
            idx++;
        }
        sb.Append("</svg>\n");
        return new UTF8Encoding(false).GetBytes(sb.ToString().Replace("\r", ""));
    }

    /// <summary>An offline HTML page: the SVG inline and the model JSON in a data block, no scripts.</summary>
    public static byte[] emitHtmlBytes(GrafcetSemanticModel model, GrafcetDrawingDocument doc, byte[] svgBytes, JsonObject json)
    {
        string title = WebUtility.HtmlEncode($"GRAFCET {model.projectName}");
        string jsonText = json.ToJsonString(new JsonSerializerOptions { WriteIndented = false }).Replace("</", "<\\/");
        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html>\n");
        sb.Append($"<html lang=\"{WebUtility.HtmlEncode(doc.languageCode)}\">\n<head>\n<meta charset=\"utf-8\">\n");
        sb.Append("<meta http-equiv=\"Content-Security-Policy\" content=\"default-src 'none'; style-src 'unsafe-inline'; img-src data:\">\n");
        sb.Append($"<title>{title}</title>\n</head>\n<body>\n<h1>{title}</h1>\n");
        sb.Append(Encoding.UTF8.GetString(svgBytes));
        sb.Append($"<script type=\"application/json\" id=\"grafcet-model\">{jsonText}</script>\n</body>\n</html>\n");
        return new UTF8Encoding(false).GetBytes(sb.ToString());
    }

    private static PdfColor Color(string hex)
    {
        string h = (hex ?? "#000000").TrimStart('#');
        if (h.Length != 6) return new PdfColor(0.0, 0.0, 0.0);
        return new PdfColor(Convert.ToInt32(h.Substring(0, 2), 16) / 255.0, Convert.ToInt32(h.Substring(2, 2), 16) / 255.0, Convert.ToInt32(h.Substring(4, 2), 16) / 255.0);
    }

    /// <summary>One PDF page per sheet; returns the bytes, the characters the stroke font lacks and the object count.</summary>
    public static Tuple<byte[], char[], int> emitPdfBytes(GrafcetDrawingDocument doc)
    {
        var pdf = new PdfDocument(doc.paperSize, PdfFontPolicy.EmbeddedOnly);
        pdf.Language = doc.languageCode;
        double kx = pdf.PageWidth / doc.widthMillimetres;
        double ky = pdf.PageHeight / doc.heightMillimetres;
        var text = new StringBuilder();
        foreach (GrafcetSheet sheet in doc.sheetList)
        {
            pdf.BeginPage();
            pdf.DrawRect(Iso5457Sheet.borderLeftMm * kx, Iso5457Sheet.borderOtherMm * ky, (doc.widthMillimetres - Iso5457Sheet.borderLeftMm - Iso5457Sheet.borderOtherMm) * kx, (doc.heightMillimetres - 2 * Iso5457Sheet.borderOtherMm) * ky, 1.0, null);
            foreach (GrafcetPrimitive p in Prims(sheet))
            {
                switch (p)
                {
                    case GrafcetPrimitive.GpRect r:
                        pdf.DrawRectColored(r._rect.x * kx, r._rect.y * ky, r._rect.width * kx, r._rect.height * ky, r._strokeMm * kx, Color(r._strokeHex), null);
                        break;
                    case GrafcetPrimitive.GpDoubleRect d:
                        pdf.DrawRectColored(d._outer.x * kx, d._outer.y * ky, d._outer.width * kx, d._outer.height * ky, d._outerStrokeMm * kx, Color(d._strokeHex), null);
                        pdf.DrawRectColored((d._outer.x + d._insetMm) * kx, (d._outer.y + d._insetMm) * ky, (d._outer.width - 2 * d._insetMm) * kx, (d._outer.height - 2 * d._insetMm) * ky, d._innerStrokeMm * kx, Color(d._strokeHex), null);
                        break;
                    case GrafcetPrimitive.GpLine ln:
                        pdf.DrawLine(ln._x1 * kx, ln._y1 * ky, ln._x2 * kx, ln._y2 * ky, ln._strokeMm * kx, Color(ln._strokeHex));
                        break;
                    case GrafcetPrimitive.GPrimText t:
                        pdf.DrawTextColored(t._x * kx, t._yBaseline * ky, t._fontSizeMm * kx, t._text, Color(t._colorHex));
                        text.Append(t._text);
                        break;
                }
            }
        }
        byte[] bytes = pdf.ToBytes();
        FSharpResult<int, string> verdict = Iso7200PdfWriter.verifyStructure(bytes);
        return new Tuple<byte[], char[], int>(bytes, Iso7200StrokeFont.unsupportedGlyphs(text.ToString()), verdict.IsOk ? verdict.ResultValue : 0);
    }

    /// <summary>A DXF with the sheets side by side (y up); returns the bytes and the entity record count.</summary>
    public static Tuple<byte[], int> emitDxfBytes(GrafcetDrawingDocument doc)
    {
        var d = new DxfDocument();
        d.Language = doc.languageCode;
        var layers = new HashSet<string>(StringComparer.Ordinal) { "FRAME_ISO7200" };
        foreach (GrafcetPrimitive p in doc.sheetList.SelectMany(Prims))
        {
            string layer = p switch { GrafcetPrimitive.GpRect r => r._layer, GrafcetPrimitive.GpDoubleRect dr => dr._layer, GrafcetPrimitive.GpLine l => l._layer, GrafcetPrimitive.GPrimText t => t._layer, _ => null };
            if (layer != null) layers.Add(layer);
        }
        foreach (string layer in layers.OrderBy(x => x, StringComparer.Ordinal))
        {
            d.AddLayer(new DxfLayer(layer, 7, "Continuous", 0.25));
        }
        double h = doc.heightMillimetres;
        int idx = 0;
        foreach (GrafcetSheet sheet in doc.sheetList)
        {
            double ox = idx * (doc.widthMillimetres + 20.0);
            d.AddRect("FRAME_ISO7200", ox, 0.0, doc.widthMillimetres, h);
            foreach (GrafcetPrimitive p in Prims(sheet))
            {
                switch (p)
                {
                    case GrafcetPrimitive.GpRect r:
                        d.AddRect(r._layer, ox + r._rect.x, h - r._rect.y - r._rect.height, r._rect.width, r._rect.height);
                        break;
                    case GrafcetPrimitive.GpDoubleRect dr:
                        d.AddRect(dr._layer, ox + dr._outer.x, h - dr._outer.y - dr._outer.height, dr._outer.width, dr._outer.height);
                        d.AddRect(dr._layer, ox + dr._outer.x + dr._insetMm, h - dr._outer.y - dr._outer.height + dr._insetMm, dr._outer.width - 2 * dr._insetMm, dr._outer.height - 2 * dr._insetMm);
                        break;
                    case GrafcetPrimitive.GpLine ln:
                        d.AddLine(ln._layer, ox + ln._x1, h - ln._y1, ox + ln._x2, h - ln._y2);
                        break;
                    case GrafcetPrimitive.GPrimText t:
                        if (t._text.Length > 60)
                            d.AddMText(t._layer, ox + t._x, h - t._yBaseline, t._maxWidthMm, t._fontSizeMm, t._text);
                        else
                            d.AddText(t._layer, ox + t._x, h - t._yBaseline, t._fontSizeMm, t._text);
                        break;
                }
            }
            idx++;
        }
        return new Tuple<byte[], int>(d.ToBytes(), d.EntityCount);
    }

    /// <summary>
    /// The model as AGRAFE Ecore XMI: one Grafcet per chart holding its Step and Transition
    /// elements, transitions linked to their steps by id.
    /// </summary>
    public static byte[] emitAgrafeXmiBytes(GrafcetSemanticModel model)
    {
        const string xmi = "http://www.omg.org/XMI";
        const string ag = "urn:melronor:grafcet:agrafe:1";
        var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, NewLineChars = "\n" };
        using var ms = new MemoryStream();
        using (XmlWriter w = XmlWriter.Create(ms, settings))
        {
            w.WriteStartDocument();
            w.WriteStartElement("xmi", "XMI", xmi);
            w.WriteAttributeString("xmi", "version", xmi, "2.0");
            w.WriteAttributeString("xmlns", "grafcet", null, ag);
            w.WriteStartElement("grafcet", "Project", ag);
            w.WriteAttributeString("name", model.projectName ?? "");
            w.WriteAttributeString("uid", model.projectUid ?? "");
            foreach (GrafcetPartialChart c in model.charts)
            {
                w.WriteStartElement("grafcets");
                w.WriteAttributeString("xmi", "id", xmi, c.chartIdValue);
                w.WriteAttributeString("name", c.titleValue ?? "");
                foreach (GrafcetStep s in c.stepsValue)
                {
                    w.WriteStartElement("steps");
                    w.WriteAttributeString("xmi", "id", xmi, "step_" + s.stepId);
                    w.WriteAttributeString("name", s.stepId);
                    w.WriteAttributeString("label", s.displayLabel ?? "");
                    w.WriteAttributeString("isInitial", s.kind.Equals(GrafcetStepKind.InitialStep) ? "true" : "false");
                    foreach (GrafcetAction a in s.actions)
                    {
                        w.WriteStartElement("actions");
                        w.WriteAttributeString("name", a.actionId);
                        w.WriteAttributeString("text", a.text == null ? "" : a.text.Value);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                foreach (GrafcetTransition t in c.transitionsValue)
                {
                    w.WriteStartElement("transitions");
                    w.WriteAttributeString("xmi", "id", xmi, "transition_" + t.transitionIdValue);
                    w.WriteAttributeString("name", t.transitionIdValue);
                    w.WriteAttributeString("receptivity", GrafcetTermOps.renderIec60848(t.receptivityValue));
                    w.WriteAttributeString("previousSteps", string.Join(" ", t.fromStepsValue.Select(x => "step_" + x)));
                    w.WriteAttributeString("nextSteps", string.Join(" ", t.toStepsValue.Select(x => "step_" + x)));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndDocument();
        }
        return ms.ToArray();
    }
}
