using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine
{
    private static FSharpList<Tuple<string, string>> DomAttrs(params string[] kv)
    {
        var list = new List<Tuple<string, string>>();
        for (int i = 0; i + 1 < kv.Length; i += 2)
        {
            list.Add(new Tuple<string, string>(kv[i], kv[i + 1]));
        }
        return SeqModule.ToList(list);
    }

    private static GrafcetPrimitive FittedText(string layer, double x, double yTop, double availW, double maxFont, string text, string color, bool bold)
    {
        Tuple<double, string> fit = Iso5457Sheet.fitTextByWidthMm(availW, maxFont, 1.6, text ?? "");
        double w = Math.Min(availW, Iso5457Sheet.estimateTextWidthMm(fit.Item1, fit.Item2));
        return GrafcetPrimitive.NewGPrimText(layer, x, yTop + fit.Item1 * 0.85, availW, fit.Item1, fit.Item2, color, "start", bold, new GrafcetRectMm(x, yTop, w, fit.Item1 * 1.1));
    }

    /// <summary>
    /// Lays the charts out on ISO 5457 sheets: each chart opens a sheet with its banner, its steps
    /// run down columns in chart order, each step followed by the transitions leaving it (a
    /// transition whose next step is not the one drawn below it names its target). The chart area
    /// ends above the ISO 7200 title block; a full sheet continues on a new one.
    /// </summary>
    public static GrafcetDrawingDocument layout(GrafcetSemanticModel model, GrafcetLayoutOptions opts)
    {
        Tuple<string, double, double, PdfPaper> paper = Iso5457Sheet.paperSizeMm(opts.paperSize);
        string paperCode = paper.Item1;
        double widthMm = paper.Item2;
        double heightMm = paper.Item3;
        string lang = Iso7200Metadata.normalizeLanguage(opts.language);
        Iso7200LocalizedCaptions cap = Iso7200Metadata.captionsFor(lang);
        double canvasX0 = Iso5457Sheet.borderLeftMm + 2.0;
        double canvasX1 = widthMm - Iso5457Sheet.borderOtherMm - 2.0;
        double canvasW = canvasX1 - canvasX0;
        double headerY0 = Iso5457Sheet.borderOtherMm + 2.0;
        double canvasY0 = headerY0 + 9.0;
        double canvasY1 = heightMm - Iso5457Sheet.borderOtherMm - Iso5457Sheet.titleBlockHeightMm - 3.0;
        const double colWidthMm = 62.0;
        int cols = Math.Max(1, (int)Math.Floor(canvasW / colWidthMm));
        const double stepH = 8.0, stepW = 12.0, transH = 9.0;

        var draftSheets = new List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>>();
        foreach (GrafcetPartialChart chart in model.charts)
        {
            int sheetIdx = openBannerSheet(canvasX0, canvasX1, headerY0, canvasW, draftSheets, chart.chartIdValue, chart.titleValue, chart.categoryValue);
            int col = 0;
            double y = canvasY0;
            var steps = chart.stepsValue.ToList();
            for (int i = 0; i < steps.Count; i++)
            {
                GrafcetStep step = steps[i];
                List<GrafcetTransition> outgoing = chart.transitionsValue.Where(t => !t.fromStepsValue.IsEmpty && string.Equals(t.fromStepsValue.Head, step.stepId)).ToList();
                double need = stepH + 2.0 + outgoing.Count * transH;
                if (y + need > canvasY1 && y > canvasY0)
                {
                    col++;
                    y = canvasY0;
                    if (col >= cols)
                    {
                        col = 0;
                        sheetIdx = openBannerSheet(canvasX0, canvasX1, headerY0, canvasW, draftSheets, chart.chartIdValue, chart.titleValue + " (cont.)", chart.categoryValue);
                    }
                }
                List<GrafcetPlacedGroup> groups = draftSheets[sheetIdx].Item3;
                double x = canvasX0 + col * colWidthMm + 3.0;
                bool initial = step.kind.Equals(GrafcetStepKind.InitialStep);
                var box = new GrafcetRectMm(x, y, stepW, stepH);
                var prims = new List<GrafcetPrimitive>();
                prims.Add(initial
                    ? GrafcetPrimitive.NewGpDoubleRect("STEP", box, 0.8, 0.35, 0.35, "#0f172a", FSharpOption<string>.Some("#ffffff"))
                    : GrafcetPrimitive.NewGpRect("STEP", box, 0.35, "#0f172a", FSharpOption<string>.Some("#ffffff")));
                prims.Add(FittedText("STEP_TEXT", x + 1.0, y + 2.2, stepW - 2.0, 2.8, step.stepId, "#0f172a", true));
                prims.Add(FittedText("ACTION_TEXT", x + stepW + 2.0, y + 1.0, colWidthMm - stepW - 6.0, 2.2, GrafcetDisplayNotation.stepHeaderAndNotesForView(step).Item1, "#334155", false));
                if (!step.actions.IsEmpty)
                {
                    prims.Add(FittedText("ACTION_TEXT", x + stepW + 2.0, y + 4.4, colWidthMm - stepW - 6.0, 1.8, string.Join(", ", step.actions.Select(a => a.text != null ? a.text.Value : a.actionId)), "#475569", false));
                }
                groups.Add(new GrafcetPlacedGroup("step_" + step.stepId, "grafcet-step", DomAttrs("data-step-id", step.stepId, "data-chart-id", chart.chartIdValue), new GrafcetRectMm(x, y, colWidthMm - 4.0, stepH), SeqModule.ToList(prims)));
                y += stepH;
                double axisX = x + stepW / 2.0;
                string nextDrawn = i + 1 < steps.Count ? steps[i + 1].stepId : null;
                foreach (GrafcetTransition tr in outgoing)
                {
                    var tp = new List<GrafcetPrimitive>();
                    tp.Add(GrafcetPrimitive.NewGpLine("LINK", axisX, y, axisX, y + transH, 0.35, "#0f172a"));
                    tp.Add(GrafcetPrimitive.NewGpLine("TRANSITION", axisX - 3.0, y + transH / 2.0, axisX + 3.0, y + transH / 2.0, 0.7, "#0f172a"));
                    string target = tr.toStepsValue.IsEmpty ? "" : (tr.toStepsValue.Length == 1 && string.Equals(tr.toStepsValue.Head, nextDrawn) ? "" : " → " + string.Join(",", tr.toStepsValue));
                    string label = $"{tr.transitionIdValue}: {GrafcetTermOps.renderIec60848(tr.receptivityValue)}{target}";
                    tp.Add(FittedText("RECEPTIVITY", axisX + 4.0, y + transH / 2.0 - 1.4, colWidthMm - stepW / 2.0 - 9.0, 2.2, label, "#0f172a", false));
                    groups.Add(new GrafcetPlacedGroup("tr_" + tr.transitionIdValue, "grafcet-transition", DomAttrs("data-transition-id", tr.transitionIdValue, "data-chart-id", chart.chartIdValue), new GrafcetRectMm(axisX - 3.0, y, colWidthMm - stepW / 2.0 - 4.0, transH), SeqModule.ToList(tp)));
                    y += transH;
                }
                y += 2.0;
            }
        }
        FSharpList<GrafcetSheet> sheets = ListModule.MapIndexed(new SheetBuilder(model, opts, widthMm, paperCode, heightMm, lang, cap, FSharpList<string>.Empty), SeqModule.ToList(draftSheets));
        return new GrafcetDrawingDocument(paperCode, widthMm, heightMm, paper.Item4, "GRAFCET-COLUMNS-1", lang, sheets, verifyLayout(paperCode, widthMm, heightMm, sheets));
    }
}
