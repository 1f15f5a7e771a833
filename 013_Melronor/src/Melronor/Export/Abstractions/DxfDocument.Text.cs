using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AddressParsing;

namespace Melronor.Export.Abstractions
{
    public partial class DxfDocument
    {
        /// <summary>
        /// Builds the entities of one ISO 5457 sheet frame with its ISO 7200 title block: the
        /// trimmed sheet edge, the drawing frame (20 mm filing margin on the left, 10 mm
        /// elsewhere) and a title block of four rows in the lower right corner of the frame.
        /// </summary>
        internal FSharpList<DxfInternal.Entity> BuildSheetFrameEntities(double ox, double oy, int sheetIndex, int totalSheets, DxfSheetSpec spec, double titleBlockHeightMm, string unitLabel)
        {
            const string lay = "FRAME_ISO7200";
            var frame = new List<DxfInternal.Entity>();
            double w = spec.WidthMmValue;
            double h = spec.HeightMmValue;
            DxfWriterHelpers.AddFrameRectangle(frame, lay, ox, oy, w, h);
            DxfWriterHelpers.AddFrameRectangle(frame, lay, ox + 20.0, oy + 10.0, w - 30.0, h - 20.0);
            // The title block is 180 mm wide (less on a narrow sheet) and sits on the frame's
            // lower right corner; its text scales with the requested height against 56 mm.
            double tbW = Math.Min(180.0, w - 30.0);
            double tbH = Math.Min(titleBlockHeightMm, h - 20.0);
            double x0 = ox + w - 10.0 - tbW;
            double y0 = oy + 10.0;
            double rH = tbH / 4.0;
            double hScale = tbH / 56.0;
            DxfWriterHelpers.AddFrameRectangle(frame, lay, x0, y0, tbW, tbH);
            for (int row = 1; row < 4; row++)
            {
                frame.Add(DxfInternal.Entity.NewELine(lay, x0, y0 + rH * row, x0 + tbW, y0 + rH * row));
            }
            // Rows from the bottom: 0 identification, 1 responsibility, 2 title, 3 owner/project.
            var rows = new[]
            {
                new[] {
                    Tuple.Create(0.0, 0.3, "DRAWING NO.", spec.DrawingNoValue, 2.5),
                    Tuple.Create(0.3, 0.4, "REV", spec.RevisionValue, 2.5),
                    Tuple.Create(0.4, 0.52, "SCALE", spec.ScaleValue, 2.5),
                    Tuple.Create(0.52, 0.62, "UNIT", unitLabel, 2.5),
                    Tuple.Create(0.62, 0.76, "SHEET", string.Format(DxfInternal.invariant, "{0} / {1}", sheetIndex + 1, totalSheets), 2.5),
                    Tuple.Create(0.76, 1.0, "SOURCE", DxfWriterHelpers.TruncateTitle(spec.SourceHashShortValue), 2.0) },
                new[] {
                    Tuple.Create(0.0, 0.25, "DRAWN", spec.DrawnByValue, 2.5),
                    Tuple.Create(0.25, 0.5, "CHECKED", spec.CheckedByValue, 2.5),
                    Tuple.Create(0.5, 0.75, "APPROVED", spec.ApprovedByValue, 2.5),
                    Tuple.Create(0.75, 1.0, "ISSUED", spec.IssueDateValue, 2.5) },
                new[] {
                    Tuple.Create(0.0, 0.76, "TITLE", spec.TitleValue, 3.5),
                    Tuple.Create(0.76, 1.0, "SEAL", DxfWriterHelpers.TruncateTitle(spec.SealDigestShortValue), 2.0) },
                new[] {
                    Tuple.Create(0.0, 0.5, "OWNER", spec.OwnerValue, 2.5),
                    Tuple.Create(0.5, 1.0, "PROJECT", spec.ProjectValue, 2.5) },
            };
            for (int row = 0; row < rows.Length; row++)
            {
                foreach (var cell in rows[row])
                {
                    if (cell.Item1 > 0.0)
                    {
                        DxfWriterHelpers.AddTitleBlockRow(frame, rH, tbW, x0, y0, cell.Item1, row);
                    }
                    DxfWriterHelpers.AddTitleBlockCell(frame, rH, hScale, tbW, x0, y0, cell.Item1, cell.Item2, row, cell.Item3, cell.Item4 ?? "", cell.Item5);
                }
            }
            return SeqModule.ToList(frame);
        }

        /// <summary>
        /// Layers the drawing declares: layer 0, the standard layers with any same-named
        /// (case-insensitive) document layer in their place, the other document layers, and a
        /// default layer for each name an entity uses that is declared nowhere.
        /// </summary>
        internal List<DxfLayer> tableLayers()
        {
            var result = new List<DxfLayer> { new DxfLayer("0", 7, "Continuous", 0.25) };
            result.AddRange(DxfR2018Writer.standardLayers);
            foreach (var layer in layers)
            {
                int index = result.FindIndex(new DxfWriterHelpers.LayerNameMatcher(layer).Invoke);
                if (index >= 0) result[index] = layer; else result.Add(layer);
            }
            foreach (var entity in entities)
            {
                string name = this.entityLayer(entity);
                if (!result.Exists(l => string.Equals(l.layerName, name)))
                {
                    result.Add(new DxfLayer(name, 7, "Continuous", 0.25));
                }
            }
            return result;
        }

        /// <summary>Extents of the model-space entities (all zero for an empty drawing).</summary>
        internal Tuple<double, double, double, double> modelExtents()
        {
            var b = new DxfInternal.Bounds { minX = double.PositiveInfinity, minY = double.PositiveInfinity, maxX = double.NegativeInfinity, maxY = double.NegativeInfinity };
            foreach (var entity in entities)
            {
                switch (entity)
                {
                    case DxfInternal.Entity.ELine e: b.Add(e._x1, e._y1); b.Add(e._x2, e._y2); break;
                    case DxfInternal.Entity.EPolyline e: foreach (var p in e._points) b.Add(p.Item1, p.Item2); break;
                    case DxfInternal.Entity.ECircle e: b.Add(e._cx - e._radius, e._cy - e._radius); b.Add(e._cx + e._radius, e._cy + e._radius); break;
                    case DxfInternal.Entity.ArcEntity e: b.Add(e._cx - e._radius, e._cy - e._radius); b.Add(e._cx + e._radius, e._cy + e._radius); break;
                    case DxfInternal.Entity.EText e: b.Add(e._x, e._y); break;
                    case DxfInternal.Entity.EMText e: b.Add(e._x, e._y); break;
                    case DxfInternal.Entity.ESolid e: b.Add(e._p1.Item1, e._p1.Item2); b.Add(e._p2.Item1, e._p2.Item2); b.Add(e._p3.Item1, e._p3.Item2); break;
                    case DxfInternal.Entity.EDimension e: b.Add(e.item.startPoint.Item1, e.item.startPoint.Item2); b.Add(e.item.endPoint.Item1, e.item.endPoint.Item2); b.Add(e.item.defPoint.Item1, e.item.defPoint.Item2); break;
                    case DxfInternal.Entity.EInsert e: b.Add(e.item.PosX, e.item.PosY); break;
                }
            }
            return b.Box;
        }

        /// <summary>
        /// Renders the drawing as AutoCAD 2018 (AC1032) DXF text: HEADER, CLASSES, TABLES,
        /// BLOCKS, ENTITIES and OBJECTS, LF line ends, handles unique and below $HANDSEED.
        /// </summary>
        internal string ToText()
        {
            var w = new DxfInternal.Writer { sb = new StringBuilder(), seed = 1 };
            var layerList = tableLayers();
            var paper = InternalPaperLayouts;
            // A drawing without paper layouts still gets one empty A3 layout, as AutoCAD expects.
            int paperCount = Math.Max(1, paper.Length);

            // ---- CLASSES ----
            w.Tag(0, "SECTION"); w.Tag(2, "CLASSES"); w.Tag(0, "ENDSEC");

            // ---- TABLES ----
            w.Tag(0, "SECTION"); w.Tag(2, "TABLES");
            string hVportTable = beginTable(w, "VPORT", 1);
            DxfInternal.recordBegin(w, "VPORT", 5, hVportTable, "AcDbViewportTableRecord");
            var ext = modelExtents();
            w.Tag(2, "*Active"); w.Int(70, 0);
            w.Tag(10, DxfInternal.fmt(0.0)); w.Tag(20, DxfInternal.fmt(0.0));
            w.Tag(11, DxfInternal.fmt(1.0)); w.Tag(21, DxfInternal.fmt(1.0));
            w.Tag(12, DxfInternal.fmt((ext.Item1 + ext.Item3) / 2.0)); w.Tag(22, DxfInternal.fmt((ext.Item2 + ext.Item4) / 2.0));
            w.Real(40, Math.Max(297.0, ext.Item4 - ext.Item2 + 40.0));
            w.Real(41, Math.Max(420.0, ext.Item3 - ext.Item1 + 40.0) / Math.Max(297.0, ext.Item4 - ext.Item2 + 40.0));
            endTable(w);

            var lineTypes = DxfWriterHelpers.LinetypeDefinitions;
            string hLtypeTable = beginTable(w, "LTYPE", lineTypes.Length);
            foreach (var lt in lineTypes)
            {
                DxfInternal.recordBegin(w, "LTYPE", 5, hLtypeTable, "AcDbLinetypeTableRecord");
                w.Tag(2, lt.Item1); w.Int(70, 0); w.Tag(3, lt.Item2); w.Int(72, 65);
                w.Int(73, lt.Item3.Length);
                double total = 0.0;
                foreach (double dash in lt.Item3) total += Math.Abs(dash);
                w.Real(40, total);
                foreach (double dash in lt.Item3) { w.Real(49, dash); w.Int(74, 0); }
            }
            endTable(w);

            string hLayerTable = beginTable(w, "LAYER", layerList.Count);
            foreach (var layer in layerList)
            {
                DxfInternal.recordBegin(w, "LAYER", 5, hLayerTable, "AcDbLayerTableRecord");
                w.Tag(2, layer.layerName); w.Int(70, 0); w.Int(62, layer.layerColorIndex);
                w.Tag(6, layer.layerLineType); w.Int(370, DxfInternal.lineWeightCode(layer.layerLineWeightMm));
                w.Tag(390, "0");
            }
            endTable(w);

            string hStyleTable = beginTable(w, "STYLE", 2);
            DxfWriterHelpers.RecordTextStyle(w, hStyleTable, "Standard", "txt", null);
            DxfWriterHelpers.RecordTextStyle(w, hStyleTable, DxfInternal.textStyleName, "malgun.ttf", FSharpOption<string>.Some("Malgun Gothic"));
            endTable(w);

            beginTable(w, "VIEW", 0); endTable(w);
            beginTable(w, "UCS", 0); endTable(w);

            string hAppIdTable = beginTable(w, "APPID", 1);
            DxfInternal.recordBegin(w, "APPID", 5, hAppIdTable, "AcDbRegAppTableRecord");
            w.Tag(2, "ACAD"); w.Int(70, 0);
            endTable(w);

            string hDimStyleTable = beginTable(w, "DIMSTYLE", 1);
            w.Tag(100, "AcDbDimStyleTable"); w.Int(71, 1);
            DxfInternal.recordBegin(w, "DIMSTYLE", 105, hDimStyleTable, "AcDbDimStyleTableRecord");
            w.Tag(2, "STANDARD"); w.Int(70, 0);
            w.Real(40, dimensionScale); w.Real(41, 2.5); w.Real(42, 0.625); w.Real(44, 1.25); w.Real(140, 2.5);
            endTable(w);

            // Block records: model space, the paper spaces, the symbol blocks and the *D blocks.
            // Layout handles are taken here, so each record can point at its layout.
            var symbols = DxfWriterHelpers.SymbolLibrary;
            var dimBlocks = InternalDimensionBlocks;
            var blockNames = new List<string> { "*Model_Space" };
            for (int i = 0; i < paperCount; i++) blockNames.Add(DxfWriterHelpers.PaperSpaceName(i));
            foreach (var s in symbols) blockNames.Add(s.Key);
            foreach (var d in dimBlocks) blockNames.Add(d.Item1);
            string hBlockRecordTable = beginTable(w, "BLOCK_RECORD", blockNames.Count);
            var layoutHandles = new List<string>();
            for (int i = 0; i <= paperCount; i++) layoutHandles.Add(w.NextHandle());
            var records = new List<Tuple<string, string>>();
            for (int i = 0; i < blockNames.Count; i++)
            {
                string hRec = DxfInternal.recordBegin(w, "BLOCK_RECORD", 5, hBlockRecordTable, "AcDbBlockTableRecord");
                w.Tag(2, blockNames[i]);
                w.Tag(340, i <= paperCount ? layoutHandles[i] : "0");
                w.Int(70, 4); w.Int(280, 1); w.Int(281, 0);
                records.Add(Tuple.Create(blockNames[i], hRec));
            }
            FSharpList<Tuple<string, string>> blockRecords = SeqModule.ToList(records);
            endTable(w);
            w.Tag(0, "ENDSEC");

            // ---- BLOCKS ----
            w.Tag(0, "SECTION"); w.Tag(2, "BLOCKS");
            DxfInternal.writeBlock(w, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, "*Model_Space"), "*Model_Space", 0, false, FSharpList<DxfInternal.Entity>.Empty);
            if (paper.IsEmpty)
            {
                DxfInternal.writeBlock(w, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, "*Paper_Space"), "*Paper_Space", 0, true, FSharpList<DxfInternal.Entity>.Empty);
            }
            else
            {
                var paperWriter = new DxfWriterHelpers.PaperLayoutEntityWriter { @this = this, w = w, blockRecords = blockRecords, totalPs = paper.Length };
                SeqModule.IterateIndexed(paperWriter, paper);
            }
            foreach (var s in symbols)
            {
                // A symbol block holds its geometry and one attribute definition per anchor; the
                // 2 flag marks the attributes.
                var items = ListModule.Append(s.Shapes, ListModule.Map(FuncConvert.FromFunc<DxfInternal.Anchor, DxfInternal.Entity>(a => DxfInternal.Entity.NewEAttDef(a.Name, a.Layer, a.DefaultValue, a.PosX, a.PosY, a.Angle, a.Flags, a.Index)), s.Points));
                DxfInternal.writeBlock(w, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, s.Key), s.Key, 2, false, items);
            }
            foreach (var d in dimBlocks)
            {
                DxfInternal.writeBlock(w, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, d.Item1), d.Item1, 1, false, d.Item2);
            }
            w.Tag(0, "ENDSEC");

            // ---- ENTITIES ----
            w.Tag(0, "SECTION"); w.Tag(2, "ENTITIES");
            string hModel = DxfWriterHelpers.FindBlockRecordHandle(blockRecords, "*Model_Space");
            foreach (var entity in entities) DxfInternal.writeEntity(w, hModel, false, entity);
            SeqModule.IterateIndexed(new DxfWriterHelpers.PaperViewportWriter(w, blockRecords), paper);
            w.Tag(0, "ENDSEC");

            // ---- OBJECTS ----
            w.Tag(0, "SECTION"); w.Tag(2, "OBJECTS");
            string hRootDict = w.NextHandle();
            string hGroupDict = w.NextHandle();
            string hLayoutDict = w.NextHandle();
            var layoutNames = new List<string> { "Model" };
            if (paper.IsEmpty) layoutNames.Add("Layout1");
            foreach (var p in paper) layoutNames.Add(p.Item1.NameValue);
            writeDictionary(w, hRootDict, "0", new[] { Tuple.Create("ACAD_GROUP", hGroupDict), Tuple.Create("ACAD_LAYOUT", hLayoutDict) });
            writeDictionary(w, hGroupDict, hRootDict, new Tuple<string, string>[0]);
            var layoutEntries = new List<Tuple<string, string>>();
            for (int i = 0; i < layoutNames.Count; i++) layoutEntries.Add(Tuple.Create(layoutNames[i], layoutHandles[i]));
            writeDictionary(w, hLayoutDict, hRootDict, layoutEntries.ToArray());
            DxfWriterHelpers.WriteLayout(w, hLayoutDict, layoutHandles[0], "Model", 0, 420.0, 297.0, hModel);
            for (int i = 0; i < paperCount; i++)
            {
                double pw = paper.IsEmpty ? 420.0 : paper[i].Item1.SheetValue.WidthMmValue;
                double ph = paper.IsEmpty ? 297.0 : paper[i].Item1.SheetValue.HeightMmValue;
                int tab = paper.IsEmpty ? 1 : Math.Max(1, paper[i].Item1.TabOrderValue);
                DxfWriterHelpers.WriteLayout(w, hLayoutDict, layoutHandles[i + 1], layoutNames[i + 1], tab, pw, ph, DxfWriterHelpers.FindBlockRecordHandle(blockRecords, DxfWriterHelpers.PaperSpaceName(i)));
            }
            w.Tag(0, "ENDSEC");
            w.Tag(0, "EOF");

            // ---- HEADER ---- written last so $HANDSEED is the next free handle, then put first.
            var head = new DxfInternal.Writer { sb = new StringBuilder(), seed = w.seed };
            head.Tag(0, "SECTION"); head.Tag(2, "HEADER");
            head.Tag(9, "$ACADVER"); head.Tag(1, "AC1032");
            head.Tag(9, "$DWGCODEPAGE"); head.Tag(3, "ANSI_1252");
            head.Tag(9, "$INSBASE"); head.Point(10, 0.0, 0.0);
            head.Tag(9, "$EXTMIN"); head.Point(10, ext.Item1, ext.Item2);
            head.Tag(9, "$EXTMAX"); head.Point(10, ext.Item3, ext.Item4);
            head.Tag(9, "$LIMMIN"); head.Tag(10, DxfInternal.fmt(0.0)); head.Tag(20, DxfInternal.fmt(0.0));
            head.Tag(9, "$LIMMAX"); head.Tag(10, DxfInternal.fmt(420.0)); head.Tag(20, DxfInternal.fmt(297.0));
            head.Tag(9, "$LTSCALE"); head.Real(40, 1.0);
            head.Tag(9, "$TEXTSTYLE"); head.Tag(7, DxfInternal.textStyleName);
            head.Tag(9, "$CLAYER"); head.Tag(8, "0");
            head.Tag(9, "$DIMSTYLE"); head.Tag(2, "STANDARD");
            head.Tag(9, "$DIMSCALE"); head.Real(40, dimensionScale);
            head.Tag(9, "$INSUNITS"); head.Int(70, 4);
            head.Tag(9, "$MEASUREMENT"); head.Int(70, 1);
            head.Tag(9, "$LWDISPLAY"); head.Tag(290, "1");
            head.Tag(9, "$HANDSEED"); head.Tag(5, head.HandSeed);
            head.Tag(0, "ENDSEC");
            return head.ToString() + w.ToString();
        }

        private static string beginTable(DxfInternal.Writer w, string name, int count)
        {
            string handle = w.NextHandle();
            w.Tag(0, "TABLE"); w.Tag(2, name); w.Tag(5, handle); w.Tag(330, "0");
            w.Tag(100, "AcDbSymbolTable"); w.Int(70, count);
            return handle;
        }

        private static void endTable(DxfInternal.Writer w)
        {
            w.Tag(0, "ENDTAB");
        }

        private static void writeDictionary(DxfInternal.Writer w, string handle, string owner, Tuple<string, string>[] entries)
        {
            w.Tag(0, "DICTIONARY"); w.Tag(5, handle); w.Tag(330, owner);
            w.Tag(100, "AcDbDictionary"); w.Int(281, 1);
            foreach (var e in entries) { w.Tag(3, e.Item1); w.Tag(350, e.Item2); }
        }
    }
}
