/*
 * Converts an electrical schematic model into CAD output: a DXF document with one layer per
 * schematic layer, a paper-space layout per sheet, and a PDF page per sheet. The DXF path writes
 * every primitive shifted by the offset returned for its sheet frame, and dxfFile re-reads the
 * serialized bytes with VerifyDxf before wrapping them as a generated file. The PDF path scales
 * millimetre coordinates to points and approximates circles and arcs with polylines. The generate
 * entry points run the planner on a project IR and serialize to DWG, PDF or DXF. The nested
 * function classes are small closures for the owner-label code: width checks, empty-string
 * filters, trimming, owner-name compaction and "prefix <- owner" joins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Encodings.Web;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.Electrical {
  using JsonObject = System.Text.Json.Nodes.JsonObject;

  public static partial class ElectricalSchematicCadEmitter {
    /// <summary>
    /// Creates the layer table first and then the sheets, so every primitive's layer name already
    /// exists in the document when a line, arc or text is added to it.
    /// </summary>
    public static DxfDocument buildDxfDocument(SchematicModel model) {
      var d = new DxfDocument();
      d.Language = model.language;
      // Layers are registered in this fixed order, which is the order they are added to the
      // document.
      var layers =
        ListModule.OfArray(new SchematicLayer[] { SchematicLayer.LFrame, SchematicLayer.LTitle, SchematicLayer.LPowerAc, SchematicLayer.LPower24, SchematicLayer.LSafety, SchematicLayer.LSensor, SchematicLayer.LActuator, SchematicLayer.LTerminal, SchematicLayer.LEquipment, SchematicLayer.LNote, SchematicLayer.LPreview });
      for (var layers_ = layers; layers_.TailOrNull != null; layers_ = layers_.TailOrNull) {
        var l = layers_.HeadOrDefault;
        // Only the preview layer uses the DASHED linetype; every other layer is Continuous.
        var ls =
          (l.Equals(SchematicLayer.LPreview) ? "DASHED" : "Continuous");
        d.AddLayer(new DxfLayer(dxfLayerOf(l), aciOf(l), ls,
                                cadLineWeightOf(l)));
      }
      // Sheet count is passed to each frame so a frame can show its position out of the total.
      var total = model.sheets.Length;
      for (var sheets_ = model.sheets; sheets_.TailOrNull != null;
           sheets_ = sheets_.TailOrNull) {
        var s = sheets_.HeadOrDefault;
        var spec = sheetSpec(model, s);
        // AddSheetFrame returns the model-space origin of this sheet's frame as (x, y), and every
        // primitive below is translated by it so sheets do not overlap.
        var off = d.AddSheetFrame(s.index, total, spec);
        var dy = off.Item2;
        var dx = off.Item1;
        for (var prims_ = s.primitives; prims_.TailOrNull != null;
             prims_ = prims_.TailOrNull) {
          var p = prims_.HeadOrDefault;
          // Tags 0 to 3 are line, rectangle, circle and arc; any other tag is treated as text.
          if (p.Tag == 0) {
            var sl = p as SchematicPrimitive.SLine;
            var y2 = sl.Item5;
            var y1 = sl.Item3;
            var x2 = sl.Item4;
            var x1 = sl.Item2;
            var ly = sl.Item1;
            d.AddLine(dxfLayerOf(ly), (dx + x1), (dy + y1), (dx + x2),
                      (dy + y2));
          } else if (p.Tag == 1) {
            var sr = p as SchematicPrimitive.SRect;
            var h = sr.Item3;
            var y = sr.Item2;
            var w = sr.Item4;
            var ly = sr.Item1;
            var x = sr.Item5;
            // The call receives, in order, dx plus Item2, dy plus Item3, Item4 and Item5, the same
            // field order the PDF renderer uses for x, y, width and height, whatever the local
            // names say.
            d.AddRect(dxfLayerOf(ly), (dx + y), (dy + h), w, x);
          } else if (p.Tag == 2) {
            var sc = p as SchematicPrimitive.SCircle;
            var rr = sc.Item4;
            var ly = sc.Item1;
            var y = sc.Item3;
            var x = sc.Item2;
            d.AddCircle(dxfLayerOf(ly), (dx + x), (dy + y), rr);
          } else if (p.Tag == 3) {
            var sa = p as SchematicPrimitive.SArc;
            var rr = sa.Item4;
            var ly = sa.Item1;
            var y = sa.Item3;
            var x = sa.Item2;
            var e1 = sa.Item6;
            var e0 = sa.Item5;
            d.AddArc(dxfLayerOf(ly), (dx + x),
                     (dy + y), rr, e0, e1);
          } else {
            var st = p as SchematicPrimitive.SText;
            var y = st.Item3;
            var x = st.Item2;
            var txt = st.Item5;
            var ly = st.Item1;
            var hh = st.Item4;
            // Text content is localized for the model language before it is written.
            d.AddText(dxfLayerOf(ly), (dx + x),
                      (dy + y), hh,
                      localizePrimitiveText(model.language,
                                            txt));
          }
        }
        {
          // Layout names use the one-based sheet number padded to two digits, so index 0 gives
          // "Layout_01".
          var m = s.index + 1;
          // The viewport is 841 by 594 mm, A1 landscape, with its paper centre at (420.5, 297) and
          // its view centred on the same point of this sheet's frame, with view height 594, so
          // each layout shows exactly its own sheet.
          d.AddPaperSpaceLayout(new DxfPaperLayoutSpec(
            $"Layout_{m:d2}", (s.index + 1), spec,
            -1.0, "mm",
            ListModule.OfArray(new DxfViewportSpec[] { new DxfViewportSpec(((841.0 * 0.5)), ((594.0 * 0.5)), 841.0,
                             594.0, (dx + ((841.0 * 0.5))),
                             (dy + ((594.0 * 0.5))), 594.0) })));
        }
      }
      return d;
    }
    /// <summary>
    /// Checks serialized DXF text as alternating group-code and value lines, collecting error
    /// messages instead of stopping at the first one; Ok means no check failed.
    /// </summary>
    internal static FSharpResult<Unit, FSharpList<string>> VerifyDxf(byte[] bytes,
      Unit unitVar) {
      var text = System.Text.Encoding.UTF8.GetString(bytes);
      string[] lines0 = text.Split('\n');
      var len = lines0.Length;
      // A final newline leaves an empty last element after Split; it is dropped so it does not
      // count as an unpaired line.
      var lines =
        ((((len > 0) && ("" == lines0[(len - 1)])))
           ? ArrayModule.GetSubArray(lines0, 0, (len - 1))
           : lines0);
      var errors = new System.Collections.Generic.List<string>();
      if ((((lines.Length % 2)) != 0)) {
        errors.Add("DXF group code and value lines are not paired");
      }
      // Despite its name, depth counts ENDSEC markers, while secOpen counts SECTION markers.
      int depth = 0;
      int secOpen = 0;
      // Number of whole code/value pairs: with 7 lines this is (7 - 2) / 2 + 1 = 3, so a trailing
      // odd line is not read; with fewer than 2 lines it is 0.
      var count = (((((lines.Length - 2)) < 0))
                     ? 0
                     : ((((((lines.Length - 2)) - 0)) / 2) + 1));
      for (var i = 0; i < count; i++) {
        var idx = i * 2;
        // Only the group code is trimmed; the value is compared exactly, so "SECTION" must appear
        // without surrounding whitespace.
        string rawCode = lines[idx].Trim();
        string value = lines[idx + 1];
        if (!Int32.TryParse(rawCode,
                            NumberStyles.Integer,
                            InvariantCulture, out var code)) {
          // Non-integer code messages are added only while fewer than 5 errors exist, which
          // includes the pairing error, so the list stays short for badly broken input.
          if (errors.Count < 5) {
            var format = PrintfModule
                         .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string,
                          string>>>(new PrintfFormat<FSharpFunc<int,
                          FSharpFunc<string, string>>, Unit, string, string,
                          Tuple<int, string>>(
                          "line %d: group code '%s' is not an integer"));
            errors.Add(FSharpFunc<int, string>.InvokeFast<string>(format, (idx + 1), rawCode));
          }
          continue;
        }
        switch (code) {
          case 0:
            // Section markers are only recognized on group code 0; other codes are read but
            // otherwise ignored.
            if (value == "SECTION") {
              secOpen = ((secOpen + 1));
            } else if (value == "ENDSEC") {
              depth = ((depth + 1));
            }
            break;
        }
      }
      // Only the counts are compared, so an ENDSEC before its SECTION still passes if the totals
      // match.
      if ((depth != secOpen)) {
        var format = PrintfModule
                     .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int,
                      string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int,
                      string>>, Unit, string, string, Tuple<int, int>>(
                      "SECTION/ENDSEC mismatch: %d opened, %d closed"));
        errors.Add(FSharpFunc<int, int>.InvokeFast<string>(format, secOpen, depth));
      }
      if ((0 == secOpen)) {
        errors.Add("no SECTION found");
      }
      // The version is found by a substring search anywhere in the text, not by locating the
      // header variable.
      if (!text.Contains("AC1032")) {
        errors.Add("missing AC1032 version");
      }
      // The last pair must be code "0" with value exactly "EOF"; a file under two lines always
      // fails here.
      if (((((lines.Length < 2)) ||
           (("0" != lines[(lines.Length - 2)].Trim()))) ||
          ("EOF" != lines[(lines.Length - 1)]))) {
        errors.Add("missing EOF terminator");
      }
      return ((errors.Count == 0)
                ? FSharpResult<Unit, FSharpList<string>>.
                    NewOk(null)
                : FSharpResult<Unit, FSharpList<string>>.
                    NewError(SeqModule
                            .ToList<string>(
                            ((IEnumerable<string>)errors))));
    }
    /// <summary>
    /// Serializes the model and returns the bytes with the DXF media type only when VerifyDxf finds
    /// no errors.
    /// </summary>
    public static GeneratedFile dxfFile(string fileName,
                                        SchematicModel model) {
      var document = buildDxfDocument(model);
      var bytes = document.ToBytes();
      var r = VerifyDxf(bytes, null);
      if (r.IsOk) {
        return GeneratedFiles
          .ofBytes(fileName, "image/vnd.dxf",
                   ExportProvenance.structural("DXF-AC1032-GROUPCODE-PAIRS-1"),
                   bytes);
      }
      {
        var errs = r.ErrorValue;
        // All verification messages are joined with "; " after the EXPORT-E500_DXF_STRUCTURE
        // prefix.
        throw new InvalidOperationException(
          "EXPORT-E500_DXF_STRUCTURE: " + StringModule.Concat("; ", errs));
      }
    }
    /// <summary>
    /// Returns 25 points around the circle, scaled by k after the centre is added, so the result is
    /// already in output units.
    /// </summary>
    internal static FSharpList<Tuple<double, double>>
      circlePoints(double cx, double cy, double r, double k) {
      var acc = new ListCollector<Tuple<double, double>>();
      for (var i = 0; i < 25; i++) {
        var i_ = i;
        // Steps of pi/12 (15 degrees) from 0 to 2*pi inclusive, so the first and last points
        // coincide and the polyline closes.
        var a =
          ((i_ * Math.PI) / (12.0));
        acc.Add(
          (new Tuple<double, double>(((cx + ((r * Math.Cos(a))))) * k,
                                      ((cy + ((r * Math.Sin(a))))) * k)));
      }
      return acc.Close();
    }
    /// <summary>
    /// Samples the arc from a0 to a1, given in degrees, at 13 evenly spaced points (12 segments),
    /// each scaled by k.
    /// </summary>
    internal static FSharpList<Tuple<double, double>>
      arcPoints(double cx, double cy, double r, double a0, double a1, double k
                ) {
      var acc = new ListCollector<Tuple<double, double>>();
      for (var i = 0; i < 13; i++) {
        var i_ = i;
        // With a0 = 0 and a1 = 90 the angles are 0, 7.5, 15 and so on up to 90 degrees, converted
        // to radians before Cos and Sin.
        var t =
          (((a0 + ((((a1 - a0)) * i_) / (12)))) * Math.PI) / (180.0);
        acc.Add(
          (new Tuple<double, double>(((cx + ((r * Math.Cos(t))))) * k,
                                      ((cy + ((r * Math.Sin(t))))) * k)));
      }
      return acc.Close();
    }
    /// <summary>
    /// Draws each sheet on its own A1 landscape page with fonts restricted to embedded ones; unlike
    /// the DXF path, no frame offset is applied.
    /// </summary>
    public static PdfDocument renderPdfDocument(SchematicModel model) {
      var d = new PdfDocument(PdfPaper.A1Landscape,
                              PdfFontPolicy.EmbeddedOnly);
      d.Language = model.language;
      var total = model.sheets.Length;
      // Millimetres to PDF points: 72 points per 25.4 mm, about 2.835, so 100 mm becomes about
      // 283.5 pt.
      const double k = (72.0 / 25.4);
      for (var sheets_ = model.sheets; sheets_.TailOrNull != null;
           sheets_ = sheets_.TailOrNull) {
        var s = sheets_.HeadOrDefault;
        var page = d.BeginPage();
        // First title block holds the sheet's project, title, drawing number and hashes with
        // placeholder metadata.
        var tb0 = new PdfTitleBlock(model.project, s.title,
                                    s.drawingNo, "", "NTS", "mm", "", "", "",
                                    "", "DETERMINISTIC", model.sourceHash, model.sealDigest);
        // Copies those fields from tb0 and fills in revision, owner, drawn, checked, approved and
        // issue date from the model.
        var tb = new PdfTitleBlock(tb0.Project, tb0.DrawingTitle, tb0.DrawingNo,
                                   model.revision, "NTS", "mm", model.owner, model.drawnBy, model.checkedBy, model.approvedBy,
                                   model.issueDate, tb0.SourceHash, tb0.SealDigest);
        // Page number is one-based sheet index, shown against the total sheet count.
        d.DrawTitleBlock(tb, (s.index + 1), total);
        for (var prims_ = s.primitives; prims_.TailOrNull != null;
             prims_ = prims_.TailOrNull) {
          var p = prims_.HeadOrDefault;
          if (p.Tag == 0) {
            var sl = p as SchematicPrimitive.SLine;
            var y1 = sl.Item5;
            var x1 = sl.Item3;
            var x2 = sl.Item4;
            var y2 = sl.Item2;
            var ly = sl.Item1;
            // Preview lines are dashed with a 5.0 on, 2.5 off pattern; other layers are solid.
            if (ly.Equals(SchematicLayer.LPreview)) {
              d.DrawLineDashed((y2 * k), (x1 * k), (x2 * k), (y1 * k),
                               pdfLineWidth(ly), 5.0, 2.5, pdfColorOf(ly));
            } else {
              d.DrawLine((y2 * k), (x1 * k), (x2 * k), (y1 * k),
                         pdfLineWidth(ly), pdfColorOf(ly));
            }
          } else if (p.Tag == 1) {
            var sr = p as SchematicPrimitive.SRect;
            var y = sr.Item3;
            var x = sr.Item2;
            var w = sr.Item4;
            var ly = sr.Item1;
            var h = sr.Item5;
            // The rectangle is drawn as a 5-point polyline whose last point repeats the first, so
            // the outline closes.
            d.DrawPolyline(
              (ListModule.OfArray(new Tuple<double, double>[] {
                 Tuple.Create((x * k), (y * k)), Tuple.Create(((x + w) * k), (y * k)),
                 Tuple.Create(((x + w) * k), ((y + h) * k)), Tuple.Create((x * k), ((y + h) * k)),
                 Tuple.Create((x * k), (y * k)) })), pdfLineWidth(ly),
              pdfColorOf(ly));
          } else if (p.Tag == 2) {
            var sc = p as SchematicPrimitive.SCircle;
            var rr = sc.Item4;
            var ly = sc.Item1;
            var y = sc.Item3;
            var x = sc.Item2;
            // Circles and arcs become polylines from circlePoints and arcPoints, already scaled by
            // k.
            d.DrawPolyline(circlePoints(x, y, rr, k), pdfLineWidth(ly),
                           pdfColorOf(ly));
          } else if (p.Tag == 3) {
            var sa = p as SchematicPrimitive.SArc;
            var rr = sa.Item4;
            var ly = sa.Item1;
            var y = sa.Item3;
            var x = sa.Item2;
            var e1 = sa.Item6;
            var e0 = sa.Item5;
            d.DrawPolyline(arcPoints(x, y, rr, e0, e1, k), pdfLineWidth(ly),
                           pdfColorOf(ly));
          } else {
            var st = p as SchematicPrimitive.SText;
            var y = st.Item3;
            var x = st.Item2;
            var txt = st.Item5;
            var ly = st.Item1;
            var hh = st.Item4;
            // Text height is scaled by k like the coordinates.
            d.DrawTextColored((x * k), (y * k), (hh * k),
                              localizePrimitiveText(model.language, txt),
                              pdfColorOf(ly));
          }
        }
      }
      return d;
    }
    /// <summary>
    /// Plans the project with an empty options object and empty strings for the two model
    /// arguments, then writes the DXF document as DWG.
    /// </summary>
    public static byte[]
      generateCadPlcElectricalDwg(ControlProjectIr ir) {
      var o = new JsonObject();
      var m =
        buildModelFromPlan(ElectricalPlanner.build(ir, o), "", "");
      var doc = buildDxfDocument(m);
      return DwgR2018Writer.fromDxfDocument(doc);
    }
    /// <summary>
    /// Same planning as the DWG path, rendered to PDF bytes.
    /// </summary>
    public static byte[]
      generateCadPlcElectricalPdf(ControlProjectIr ir) {
      var o = new JsonObject();
      var m =
        buildModelFromPlan(ElectricalPlanner.build(ir, o), "", "");
      return (renderPdfDocument(m)).ToBytes();
    }
    /// <summary>
    /// Returns the DXF bytes straight from the document; VerifyDxf is not run on this path, unlike
    /// dxfFile.
    /// </summary>
    public static byte[] generateCadPlcElectricalDxf(ControlProjectIr ir) {
      var o = new JsonObject();
      var m =
        buildModelFromPlan(ElectricalPlanner.build(ir, o), "", "");
      var doc = buildDxfDocument(m);
      return doc.ToBytes();
    }
    /// <summary>
    /// True when the text at the given height measures at most maxWidthMm; equal width counts as
    /// fitting.
    /// </summary>
    [Serializable]
    internal sealed class FitsWidthPredicate : FSharpFunc<string, bool> {
      public double maxWidthMm;
      public double heightMm;
      [DebuggerNonUserCode]
      internal FitsWidthPredicate(double maxWidthMm, double heightMm) {
        this.maxWidthMm = maxWidthMm;
        this.heightMm = heightMm;
      }
      public override bool Invoke(string cand) {
        return
          ((textWidthMm(heightMm, cand) <=
            maxWidthMm));
      }
    }
    [Serializable]
    internal sealed class FitsShortWidthPredicate : FSharpFunc<string, bool> {
      public double maxWidthMm;
      public double heightMm;
      [DebuggerNonUserCode]
      internal FitsShortWidthPredicate(double maxWidthMm, double heightMm) {
        this.maxWidthMm = maxWidthMm;
        this.heightMm = heightMm;
      }
      public override bool Invoke(string cand) {
        return
          ((textWidthMm(heightMm, cand) <= maxWidthMm));
      }
    }
    /// <summary>
    /// Only the exact empty string is rejected; a null value passes, because String.Equals(null,
    /// "") is false.
    /// </summary>
    [Serializable]
    internal sealed class NonEmptyStringFilter : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal NonEmptyStringFilter() {}
      public override bool Invoke(string s) {
        return !System.String.Equals(s, "");
      }

      internal static readonly NonEmptyStringFilter Instance = new NonEmptyStringFilter();
    }
    [Serializable]
    internal sealed class NonEmptyTextFilter : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal NonEmptyTextFilter() {}
      public override bool Invoke(string s) {
        return !System.String.Equals(s, "");
      }

      internal static readonly NonEmptyTextFilter Instance = new NonEmptyTextFilter();
    }
    [Serializable]
    internal sealed class NonEmptyLabelFilter : FSharpFunc<string, bool> {
      [DebuggerNonUserCode]
      internal NonEmptyLabelFilter() {}
      public override bool Invoke(string s) {
        return !System.String.Equals(s, "");
      }

      internal static readonly NonEmptyLabelFilter Instance = new NonEmptyLabelFilter();
    }
    /// <summary>
    /// Maps null to "" and trims everything else, so later steps never see null or padded names.
    /// </summary>
    [Serializable]
    internal sealed class OwnerMappers : FSharpFunc<string, string> {
      [DebuggerNonUserCode]
      internal OwnerMappers() {}
      public override string Invoke(string s) {
        return (s == null) ? "" : s.Trim();
      }

      internal static readonly OwnerMappers Instance = new OwnerMappers();
    }
    /// <summary>
    /// Fixed-flag wrappers around compactOwnerName; this one passes true and the Disabled one
    /// passes false.
    /// </summary>
    [Serializable]
    internal sealed class CompactOwnerNameEnabled : FSharpFunc<string, string> {
      [DebuggerNonUserCode]
      internal CompactOwnerNameEnabled() {}
      public override string Invoke(string id) {
        return compactOwnerName(true, id);
      }

      internal static readonly CompactOwnerNameEnabled Instance = new CompactOwnerNameEnabled();
    }
    [Serializable]
    internal sealed class CompactOwnerNameDisabled : FSharpFunc<string, string> {
      [DebuggerNonUserCode]
      internal CompactOwnerNameDisabled() {}
      public override string Invoke(string id) {
        return compactOwnerName(false, id);
      }

      internal static readonly CompactOwnerNameDisabled Instance = new CompactOwnerNameDisabled();
    }
    /// <summary>
    /// Same as the fixed wrappers, but the flag is chosen when the closure is built.
    /// </summary>
    [Serializable]
    internal sealed class CompactOwnerNameFlagged : FSharpFunc<string, string> {
      public bool twoSegs;
      [DebuggerNonUserCode]
      internal CompactOwnerNameFlagged(bool twoSegs) { this.twoSegs = twoSegs; }
      public override string Invoke(string id) {
        return compactOwnerName(this.twoSegs, id);
      }
    }
    [Serializable]
    internal sealed class IntToStringAdapter : FSharpFunc<int, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Wrapped;

      [DebuggerNonUserCode]
      internal IntToStringAdapter(FSharpFunc<int, string> wrapped) { this.Wrapped = wrapped; }
      public override string Invoke(int number) { return Wrapped.Invoke(number); }
    }
    /// <summary>
    /// Applies the wrapped function to the text and wraps the resulting int-to-string function in a
    /// new adapter on every call.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFormatAdapter : FSharpFunc<string, FSharpFunc<int, string> > {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string> > Wrapped;

      [DebuggerNonUserCode]
      internal CurriedFormatAdapter(FSharpFunc<string, FSharpFunc<int, string> > wrapped) {
        this.Wrapped = wrapped;
      }
      public override FSharpFunc<int, string> Invoke(string text) {
        FSharpFunc<int, string> inner = this.Wrapped.Invoke(text);
        return new ElectricalSchematicCadEmitter.IntToStringAdapter(inner);
      }
    }
    /// <summary>
    /// Joins a list of owner strings with ";" and no spaces, giving "" for an empty list.
    /// </summary>
    [Serializable]
    internal sealed class OwnerChainMapper : FSharpFunc<FSharpList<string>, string> {
      [DebuggerNonUserCode]
      internal OwnerChainMapper() {}
      public override string Invoke(FSharpList<string> strings) {
        return StringModule.Concat(";", strings);
      }

      internal static readonly OwnerChainMapper Instance = new OwnerChainMapper();
    }
    [Serializable]
    internal sealed class FitsWidthPredicateFactory : FSharpFunc<string, bool> {
      public double maxWidthMm;
      public double heightMm;
      [DebuggerNonUserCode]
      internal FitsWidthPredicateFactory(double maxWidthMm, double heightMm) {
        this.maxWidthMm = maxWidthMm;
        this.heightMm = heightMm;
      }
      public override bool Invoke(string cand) {
        return
          ((textWidthMm(heightMm, cand) <= maxWidthMm));
      }
    }
    /// <summary>
    /// Builds "prefix &lt;- owner", for example prefix "K1" and owner "M2" give "K1 &lt;- M2".
    /// </summary>
    [Serializable]
    internal sealed class ArrowLabelJoiner : FSharpFunc<string, string> {
      public string Prefix;
      [DebuggerNonUserCode]
      internal ArrowLabelJoiner(string prefix) { this.Prefix = prefix; }
      public override string Invoke(string o) {
        return this.Prefix + " <- " + o;
      }
    }
    [Serializable]
    internal sealed class FitsChainPredicate : FSharpFunc<string, bool> {
      public double maxWidthMm;
      public double heightMm;
      [DebuggerNonUserCode]
      internal FitsChainPredicate(double maxWidthMm, double heightMm) {
        this.maxWidthMm = maxWidthMm;
        this.heightMm = heightMm;
      }
      public override bool Invoke(string cand) {
        return
          ((textWidthMm(heightMm, cand) <= maxWidthMm));
      }
    }
    [Serializable]
    internal sealed class ArrowPrefixer : FSharpFunc<string, string> {
      public string Prefix;
      [DebuggerNonUserCode]
      internal ArrowPrefixer(string prefix) { this.Prefix = prefix; }
      public override string Invoke(string o) {
        return this.Prefix + " <- " + o;
      }
    }
    /// <summary>
    /// For a given prefix, maps every stored owner candidate to "prefix &lt;- candidate", keeping
    /// the candidates' order.
    /// </summary>
    [Serializable]
    internal sealed class OwnerCandidateCollector : FSharpFunc<string, FSharpList<string> > {
      public FSharpList<string> ownerCandidates;
      [DebuggerNonUserCode]
      internal OwnerCandidateCollector(FSharpList<string> ownerCandidates) {
        this.ownerCandidates = ownerCandidates;
      }
      public override FSharpList<string> Invoke(string cb) {
        return ListModule.Map(new ElectricalSchematicCadEmitter.ArrowPrefixer(cb),
                              this.ownerCandidates);
      }
    }

    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    internal partial class Canvas {
      /// <summary>
      /// Primitives collected on this canvas, kept in insertion order.
      /// </summary>
      internal System.Collections.Generic.List<SchematicPrimitive> items;
    }
  }
}
