using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using App.Lookup;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia;

public static partial class EquipmentLayoutCadEmitter
{
    internal sealed partial class LayoutRowBuilder
    {
        public ControlProjectIr ControlIr;
        public FSharpList<IoChannelBindingV2> typedChannels;
        public FSharpMap<string, FSharpList<SceneInstance>> byWork;

        internal LayoutRowBuilder(ControlProjectIr ir, FSharpList<IoChannelBindingV2> typedChannels, FSharpMap<string, FSharpList<SceneInstance>> byWork)
        {
            ControlIr = ir;
            this.typedChannels = typedChannels;
            this.byWork = byWork;
        }
    }

    /// <summary>Clear when the candidate box does not overlap the occupied box.</summary>
    internal sealed partial class OverlapTest
    {
        public override bool Invoke(Tuple<double, double, double, double> o) =>
            MaxX <= o.Item1 || MinX >= o.Item3 || MaxY <= o.Item2 || MinY >= o.Item4;
    }

    internal sealed partial class BoxClearPredicate
    {
        public override bool Invoke(Tuple<double, double, double, double> o) =>
            new OverlapTest(CenterX - TotalWidth * 0.5, CenterY - 2.0, CenterX + TotalWidth * 0.5, CenterY + 2.0).Invoke(o);
    }

    /// <summary>Plan x on the sheet (mm) of an instance: metres from the fence's left edge at 1:Scale.</summary>
    internal sealed partial class PlanXOffsetMeasure
    {
        public override double Invoke(SceneInstance i) => planOx + (i.positionValue.X - fenceMinX.contents) * 1000.0 / Scale;
    }

    /// <summary>As PlanXOffsetMeasure, with the instance held inside the fence.</summary>
    internal sealed partial class FenceMinXClamp
    {
        public override double Invoke(SceneInstance i) => planOx + (Math.Max(fenceMinX.contents, i.positionValue.X) - fenceMinX.contents) * 1000.0 / Scale;
    }

    /// <summary>Plan y on the sheet (mm) of an instance: metres below the fence's far (max Z) edge at 1:Scale.</summary>
    internal sealed partial class PlanYOffsetMeasure
    {
        public override double Invoke(SceneInstance i) => planOy + (fenceMaxZ.contents - i.positionValue.Z) * 1000.0 / Scale;
    }

    internal sealed partial class FenceMaxZClamp
    {
        public override double Invoke(SceneInstance i) => planOy + (fenceMaxZ.contents - Math.Min(fenceMaxZ.contents, i.positionValue.Z)) * 1000.0 / Scale;
    }

    internal sealed class AssetGradeFilter : FSharpFunc<SceneInstance, bool>
    {
        public SceneAssetGrade grade;

        internal AssetGradeFilter(SceneAssetGrade grade) => this.grade = grade;

        public override bool Invoke(SceneInstance i) => i.gradeValue.Equals(grade, LanguagePrimitives.GenericEqualityComparer);
    }

    internal sealed class WorkSystemInfoSelector : FSharpFunc<IrWork, Tuple<string, string, SystemKind>>
    {
        public override Tuple<string, string, SystemKind> Invoke(IrWork w) => Tuple.Create(w.SystemName, w.FlowName, w.SystemKind);

        internal static readonly WorkSystemInfoSelector Instance = new WorkSystemInfoSelector();
    }

    /// <summary>A mutex counts for a group when either of its two endpoints is one of the group's works.</summary>
    internal sealed class MutexMembershipFilter : FSharpFunc<IrMutex, bool>
    {
        public FSharpSet<string> workIds;

        internal MutexMembershipFilter(FSharpSet<string> workIds) => this.workIds = workIds;

        public override bool Invoke(IrMutex m) => workIds.Contains(m.Left) || workIds.Contains(m.Right);
    }

    internal sealed class Vector3ArrayReader : OptimizedClosures.FSharpFunc<int, JsonNode, SceneVector3>
    {
        public string key;

        internal Vector3ArrayReader(string key) => this.key = key;

        public override SceneVector3 Invoke(int idx, JsonNode node)
        {
            if (node is JsonArray arr && arr.Count == 3)
            {
                return new SceneVector3(ReportHelpers.finite(key, arr[0].GetValue<double>()), ReportHelpers.finite(key, arr[1].GetValue<double>()), ReportHelpers.finite(key, arr[2].GetValue<double>()));
            }
            throw new ArgumentException($"{key}[{idx}] must be [x, y, z] in metres", key);
        }
    }

    /// <summary>The label box of a label rightSpan wide whose baseline starts at (x, y).</summary>
    internal static Tuple<double, double, double, double> RightSpanLabelBox(double rightSpan, double x, double y) =>
        Tuple.Create(x - 0.8, y - 0.5, x + rightSpan + 0.8, y + 3.1);

    internal static PdfColor colorOf(string layer)
    {
        switch (layer)
        {
            case "EQUIP_OUTLINE": return new PdfColor(0.08, 0.16, 0.26);
            case "SAFETY_FENCE": return new PdfColor(0.85, 0.55, 0.0);
            case "INTERLOCK_ZONE": return new PdfColor(0.78, 0.12, 0.12);
            case "PROCESS_FLOW": return new PdfColor(0.0, 0.45, 0.7);
            case "OP_PANEL": return new PdfColor(0.0, 0.55, 0.45);
            case "WALKWAY_AISLE": return new PdfColor(0.2, 0.6, 0.2);
            case "PREVIEW_UNVERIFIED": return new PdfColor(0.55, 0.35, 0.75);
            case "LOGICAL_BLOCK": return new PdfColor(0.2, 0.3, 0.75);
            case "CENTER_LINE":
            case "DIMENSION": return new PdfColor(0.4, 0.4, 0.4);
            default: return new PdfColor(0.0, 0.0, 0.0);
        }
    }

    /// <summary>A sheet line in page points, dashed where the layer has a dash pattern.</summary>
    internal static void amc(bool isA3, PdfDocument doc, string layer, double x1, double y1, double x2, double y2, double sw, PdfColor color)
    {
        var dash = dashPatternOf(layer);
        if (dash == null)
        {
            doc.DrawLine(x1, y1, x2, y2, sw, color);
            return;
        }
        double k = isA3 ? 0.68 : 1.0;
        doc.DrawLineDashed(x1, y1, x2, y2, sw, dash.Value.Item1 * k, dash.Value.Item2 * k, color);
    }

    /// <summary>A filled dimension arrowhead with its tip at (x, y), pointing along (dx, dy).</summary>
    internal static void ame(bool isA3, PdfDocument doc, double x, double y, double dx, double dy, PdfColor color)
    {
        double len = Math.Sqrt(dx * dx + dy * dy);
        if (len < 1e-9)
        {
            return;
        }
        double ux = dx / len, uy = dy / len;
        double l = isA3 ? 3.2 : 5.0, w = l * 0.35;
        double bx = x - ux * l, by = y - uy * l;
        doc.DrawPolygonFilled(ListModule.OfArray(new[] { Tuple.Create(x, y), Tuple.Create(bx - uy * w, by + ux * w), Tuple.Create(bx + uy * w, by - ux * w) }), color);
    }

    internal static string drawingTitleFor(string lang)
    {
        switch (lang)
        {
            case "en": return "3D EQUIPMENT LAYOUT · PLAN / FRONT ELEVATION";
            case "de": return "3D-ANLAGENLAYOUT · DRAUFSICHT / VORDERANSICHT";
            case "ja": return "3D 設備配置図 · 平面図 / 正面図";
            default: return "3D 설비 배치도 · 평면도 / 정면도";
        }
    }

    internal static FSharpList<string> scheduleHeadersFor(string lang)
    {
        switch (lang)
        {
            case "en": return ListModule.OfArray(new[] { "NO", "UnitID / SceneNode", "System.Flow.Work", "AssetID", "KIND", "X (mm)", "Y (mm)", "Z (mm)", "Cycle time (ms)", "Done sensor (%IX)", "Drive output (%QX)" });
            case "de": return ListModule.OfArray(new[] { "NR", "UnitID / SceneNode", "System.Flow.Work", "AssetID", "ART", "X (mm)", "Y (mm)", "Z (mm)", "Prozesszeit (ms)", "Endlagensensor (%IX)", "Antriebsausgang (%QX)" });
            case "ja": return ListModule.OfArray(new[] { "NO", "UnitID / SceneNode", "System.Flow.Work", "AssetID", "区分", "X (mm)", "Y (mm)", "Z (mm)", "工程時間(ms)", "完了センサ(%IX)", "駆動出力(%QX)" });
            default: return scheduleHeaders;
        }
    }

    internal static FSharpList<string> scheduleCells(LayoutScheduleRow row)
    {
        var p = row.positionMm;
        return ListModule.OfArray(new[] {
            row.rowNo.ToString(CadDrawingUtil.Culture), row.unitId, row.workPath, row.assetId, row.kind,
            p == null ? "-" : fmtMm(p.Value.Item1), p == null ? "-" : fmtMm(p.Value.Item2), p == null ? "-" : fmtMm(p.Value.Item3),
            row.durationMs.ToString(CadDrawingUtil.Culture), row.sensorInput, row.actuatorOutput });
    }

    /// <summary>Utility connections E1/A1/N1/S1...: the utilitySpec entry, else the TBD note.</summary>
    internal static FSharpList<Tuple<string, string>> utilities(string lang, JsonObject options)
    {
        var spec = MapModule.OfSeq(SeqModule.Choose(AssemblySopEmitter.NonBlankJsonEntry.Instance, ReportHelpers.getObj(options, "utilitySpec")));
        var standard = ListModule.Map(FSharpFunc<Tuple<string, string>, Tuple<string, string>>.FromConverter(c => Tuple.Create(c.Item1, spec.TryFind(c.Item1) is FSharpOption<string> s && s != null ? s.Value : tbdFor(lang))), standardUtilityCodes);
        var extra = ListModule.Filter(FSharpFunc<Tuple<string, string>, bool>.FromConverter(kv => !ListModule.Exists(FSharpFunc<Tuple<string, string>, bool>.FromConverter(c => string.Equals(c.Item1, kv.Item1)), standardUtilityCodes)), MapModule.ToList(spec));
        return ListModule.Append(standard, extra);
    }

    internal static LayoutTitleBlock titleBlockOf(JsonObject options) =>
        new LayoutTitleBlock(ReportHelpers.getText(options, "drawing_no", "MELRONOR-LAYOUT"), ReportHelpers.getText(options, "revision", "0"), ReportHelpers.getText(options, "owner", ""), ReportHelpers.getText(options, "drawn_by", ""), ReportHelpers.getText(options, "checked_by", ""), ReportHelpers.getText(options, "approved_by", ""), ReportHelpers.getText(options, "issue_date", "DETERMINISTIC"));

    /// <summary>
    /// Sheet 1 in sheet millimetres: plan and front elevation of the placed instances inside the
    /// safety fence, or the logical block sheet when nothing is placed; utility legend beside.
    /// </summary>
    internal static FSharpList<SheetPrimitive> sheetOne(string lang, ControlProjectIr ir, SceneLedger ledger, FSharpList<LayoutScheduleRow> rows, SheetScale scale, double clearance, FSharpOption<SceneVector3> envelopeOpt, FSharpList<Tuple<string, string>> utilities, FSharpOption<SceneVector3> opPanelOpt, FSharpList<SceneVector3> doors)
    {
        var prims = new List<SheetPrimitive>();
        prims.Add(SheetPrimitive.NewSRect("FRAME_ISO7200", planX, planY, planW, planH));
        prims.Add(SheetPrimitive.NewSRect("FRAME_ISO7200", elevX, elevY, elevW, elevH));
        prims.Add(SheetPrimitive.NewSText("TITLE_TEXT", planX + 6.0, planY + planH - 9.0, 3.2, drawingTitleFor(lang) + " · " + scale.Label));
        var placed = SceneCoordinateProjector.placed(ledger);
        if (ledger.PlacedAabbValue == null || placed.IsEmpty)
        {
            DrawLogicalSheet(lang, ir, ledger, prims, null);
        }
        else
        {
            var box = ledger.PlacedAabbValue.Value;
            double k = 1000.0 / scale.Denominator;
            var fenceMinX = new FSharpRef<double>(box.MinCorner.X - clearance);
            var fenceMaxZ = new FSharpRef<double>(box.MaxCorner.Z + clearance);
            double fenceW = (box.MaxCorner.X - box.MinCorner.X + 2.0 * clearance) * k;
            double fenceD = (box.MaxCorner.Z - box.MinCorner.Z + 2.0 * clearance) * k;
            double planOx = planX + 18.0, planOy = planY + planH - 45.0;
            var px = new PlanXOffsetMeasure(scale.Denominator, planOx, fenceMinX);
            var py = new PlanYOffsetMeasure(scale.Denominator, planOy - fenceD, fenceMaxZ);
            double ox = planOx, oy = planOy - fenceD;
            prims.Add(SheetPrimitive.NewSRect("SAFETY_FENCE", ox, oy, fenceW, fenceD));
            prims.Add(SheetPrimitive.NewSDimension("DIMENSION", ox, oy, ox + fenceW, oy, -8.0, fmtMm((box.MaxCorner.X - box.MinCorner.X + 2.0 * clearance) * 1000.0) + " mm"));
            double elevOx = elevX + 18.0, elevOy = elevY + 20.0;
            prims.Add(SheetPrimitive.NewSLine("CENTER_LINE", elevOx, elevOy, elevOx + fenceW, elevOy));
            var occupied = new List<Tuple<double, double, double, double>>();
            var rowNoByWork = MapModule.OfSeq(SeqModule.Map(FSharpFunc<LayoutScheduleRow, Tuple<string, int>>.FromConverter(r => Tuple.Create(r.workPath, r.rowNo)), rows));
            int n = 0;
            foreach (var inst in placed)
            {
                n++;
                var size = inst.halfExtentsOptValue != null ? new SceneVector3(inst.halfExtentsOptValue.Value.X * 2.0, inst.halfExtentsOptValue.Value.Y * 2.0, inst.halfExtentsOptValue.Value.Z * 2.0) : new SceneVector3(0.9 * inst.scaleValue.X, 0.9 * inst.scaleValue.Y, 0.9 * inst.scaleValue.Z);
                string layer = inst.gradeValue.IsDisplayPreviewAsset ? "PREVIEW_UNVERIFIED" : "EQUIP_OUTLINE";
                double cx = px.Invoke(inst), cy = py.Invoke(inst), w = size.X * k, d = size.Z * k;
                prims.Add(SheetPrimitive.NewSRect(layer, cx - w * 0.5, cy - d * 0.5, w, d));
                occupied.Add(Tuple.Create(cx - w * 0.5, cy - d * 0.5, cx + w * 0.5, cy + d * 0.5));
                string tag = RowNumberFor(ir, rowNoByWork, n, inst).ToString(CadDrawingUtil.Culture);
                prims.Add(SheetPrimitive.NewSBalloon("NOTE_TEXT", cx, cy, tag));
                PlaceLabel(prims, occupied, planY + planH - 14.0, "NOTE_TEXT", cx, cy, w * 0.5, d * 0.5, 2.2, fitMm(60.0, 2.2, strip(ir, inst.workQualifiedIdValue) == "" ? inst.instanceIdValue : strip(ir, inst.workQualifiedIdValue)));
                double ex = elevOx + (inst.positionValue.X - fenceMinX.contents) * k;
                prims.Add(SheetPrimitive.NewSRect(layer, ex - w * 0.5, elevOy + Math.Max(0.0, inst.positionValue.Y - size.Y * 0.5) * k, w, size.Y * k));
            }
            if (opPanelOpt != null)
            {
                var p = opPanelOpt.Value;
                prims.Add(SheetPrimitive.NewSCircle("OP_PANEL", ox + (p.X - fenceMinX.contents) * k, oy + (fenceMaxZ.contents - p.Z) * k, 3.0));
            }
            foreach (var door in doors)
            {
                prims.Add(SheetPrimitive.NewSCircle("INTERLOCK_ZONE", ox + (door.X - fenceMinX.contents) * k, oy + (fenceMaxZ.contents - door.Z) * k, 3.0));
            }
        }
        double ly = colW - 6.0;
        foreach (var u in utilities)
        {
            prims.Add(SheetPrimitive.NewSText("NOTE_TEXT", colX, ly, 2.0, fitMm(120.0, 2.0, u.Item1 + " " + u.Item2)));
            ly -= 4.5;
        }
        return ListModule.OfSeq(prims);
    }

    internal const int DxfScheduleRowsPerSheet = 30;

    public static int sheetCount(LayoutModel model) =>
        1 + Math.Max(1, (model.RowsStore.Length + DxfScheduleRowsPerSheet - 1) / DxfScheduleRowsPerSheet);

    internal static DxfSheetSpec dxfSheetSpec(LayoutModel model) =>
        new DxfSheetSpec(841.0, 594.0, drawingTitleFor(model.LanguageStore), model.TitleStore.DrawingNo, model.TitleStore.Revision, model.ScaleStore.Label, model.ProjectNameStore, model.TitleStore.Owner, model.TitleStore.DrawnBy, model.TitleStore.CheckedBy, model.TitleStore.ApprovedBy, model.TitleStore.IssueDate, model.SourceHashStore.Length > 12 ? model.SourceHashStore.Substring(0, 12) : model.SourceHashStore, model.SealDigestStore.Length > 12 ? model.SealDigestStore.Substring(0, 12) : model.SealDigestStore);

    /// <summary>
    /// Sheet 1 holds the layout primitives, the following sheets the equipment schedule; each
    /// sheet gets its own paper-space layout.
    /// </summary>
    public static DxfDocument buildDxfDocument(LayoutModel model)
    {
        var d = new DxfDocument();
        d.Language = model.LanguageStore;
        foreach (var layer in new[] { "FRAME_ISO7200", "TITLE_TEXT", "EQUIP_OUTLINE", "SAFETY_FENCE", "DIMENSION", "PREVIEW_UNVERIFIED" })
        {
            d.AddLayer(new DxfLayer(layer, 7, string.Equals(layer, "PREVIEW_UNVERIFIED") ? "DASHED" : "Continuous", 0.25));
        }
        foreach (var layer in extraLayers)
        {
            d.AddLayer(layer);
        }
        var spec = dxfSheetSpec(model);
        int total = sheetCount(model);
        for (int sheet = 0; sheet < total; sheet++)
        {
            var off = d.AddSheetFrame(sheet, total, spec);
            double dx = off.Item1, dy = off.Item2;
            if (sheet == 0)
            {
                foreach (var p in model.SheetOneStore)
                {
                    switch (p)
                    {
                        case SheetPrimitive.SLine l: d.AddLine(l._layer, dx + l._x1, dy + l._y1, dx + l._x2, dy + l._y2); break;
                        case SheetPrimitive.SRect r: d.AddRect(r._layer, dx + r._x, dy + r._y, r._w, r._h); break;
                        case SheetPrimitive.SPoly pl: d.AddPolyline(pl._layer, ListModule.Map(FSharpFunc<Tuple<double, double>, Tuple<double, double>>.FromConverter(q => Tuple.Create(dx + q.Item1, dy + q.Item2)), pl._points), pl._closed); break;
                        case SheetPrimitive.SCircle c: d.AddCircle(c._layer, dx + c._cx, dy + c._cy, c._r); break;
                        case SheetPrimitive.SText t: d.AddText(t._layer, dx + t._x, dy + t._y, t._height, t._text); break;
                        case SheetPrimitive.SDimension dim: d.AddLinearDimension(dim._layer, dx + dim._x1, dy + dim._y1, dx + dim._x2, dy + dim._y2, dim._offset, FSharpOption<string>.Some(dim._label)); break;
                        case SheetPrimitive.SBalloon b: d.AddCircle(b._layer, dx + b._x, dy + b._y, 4.0); d.AddText(b._layer, dx + b._x - 1.5, dy + b._y - 1.2, 2.5, b._tag); break;
                    }
                }
            }
            else
            {
                double y = dy + 540.0;
                double[] widths = { 18.0, 90.0, 150.0, 110.0, 40.0, 40.0, 40.0, 40.0, 45.0, 80.0, 80.0 };
                var lines = FSharpList<FSharpList<string>>.Cons(scheduleHeadersFor(model.LanguageStore), ListModule.Map(RowCellsSelector.Instance, ListModule.Take(Math.Min(DxfScheduleRowsPerSheet, model.RowsStore.Length - (sheet - 1) * DxfScheduleRowsPerSheet), ListModule.Skip(Math.Min(model.RowsStore.Length, (sheet - 1) * DxfScheduleRowsPerSheet), model.RowsStore))));
                foreach (var cells in lines)
                {
                    double x = dx + 20.0;
                    int c = 0;
                    foreach (var cell in cells)
                    {
                        d.AddText("NOTE_TEXT", x + 1.0, y, 2.2, fitMm(widths[c] - 2.0, 2.2, cell));
                        x += widths[c++];
                    }
                    d.AddLine("FRAME_ISO7200", dx + 20.0, y - 2.0, x, y - 2.0);
                    y -= 12.0;
                }
            }
            d.AddPaperSpaceLayout(new DxfPaperLayoutSpec($"Layout_{sheet + 1:d2}", sheet + 1, spec, -1.0, "mm", ListModule.OfArray(new[] { new DxfViewportSpec(841.0 * 0.5, 594.0 * 0.5, 841.0, 594.0, dx + 841.0 * 0.5, dy + 594.0 * 0.5, 594.0) })));
        }
        return d;
    }

    public static JsonObject reportJson(LayoutModel model) =>
        EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor.engineering.cad-3d-layout/1")),
            Tuple.Create("project", (JsonNode)JsonValue.Create(model.ProjectNameStore)),
            Tuple.Create("language", (JsonNode)JsonValue.Create(model.LanguageStore)),
            Tuple.Create("paperSize", (JsonNode)JsonValue.Create(model.PaperCodeStore)),
            Tuple.Create("scale", (JsonNode)JsonValue.Create(model.ScaleStore.Label)),
            Tuple.Create("ledgerMode", (JsonNode)JsonValue.Create(model.LedgerStore.ModeValue)),
            Tuple.Create("scheduleRows", (JsonNode)JsonValue.Create(model.RowsStore.Length)),
            Tuple.Create("sheets", (JsonNode)JsonValue.Create(sheetCount(model))),
            Tuple.Create("physicalInstances", (JsonNode)JsonValue.Create(CountInstancesOfGrade(model.LedgerStore, SceneAssetGrade.PhysicalAsset))),
            Tuple.Create("modelSpaceTrueScale", (JsonNode)JsonValue.Create(model.ModelSpaceTrueScaleStore)),
            Tuple.Create("utilities", EngineeringCommon.array(ListModule.Map(FSharpFunc<Tuple<string, string>, JsonNode>.FromConverter(u => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] { Tuple.Create("code", (JsonNode)JsonValue.Create(u.Item1)), Tuple.Create("spec", (JsonNode)JsonValue.Create(u.Item2)) }))), model.UtilitiesStore))),
            Tuple.Create("diagnostics", EngineeringCommon.array(ListModule.Map(FSharpFunc<string, JsonNode>.FromConverter(s => JsonValue.Create(s)), model.DiagnosticsStore))),
            Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create("NOT_RUN")),
        }));
}
