/*
 * Lays out GRAFCET drawing sheets and checks the result. Text is wrapped to a millimetre width by
 * greedy word filling, using Iso5457Sheet.estimateTextWidthMm as the only width measure. Draft
 * sheets are tuples of chart ids, title, placed groups and connector ends. openBannerSheet appends
 * such a sheet, ensureChartOnSheet tags it with charts, and closeSegmentFrame draws a frame around
 * a chart segment once drawing on it has finished. verifyLayout checks the finished sheets for
 * border, title-block, text-overlap and connector-pairing faults and collects each kind into its
 * own list.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Melronor.Export.PlcOpen
{
  public static partial class GrafcetLayoutEngine
  {
    /// <summary>
    /// Culture taken from ExportConstants so number formatting does not depend on the machine
    /// locale.
    /// </summary>
    internal static CultureInfo InvariantCulture => ExportConstants.GrafcetComparers2.InvariantCultureInfo;

    /// <summary>
    /// Splits a word that alone exceeds safeWidth into chunks appended to lines. Each chunk starts
    /// at one character and grows while the next longer substring still fits. A single character
    /// wider than safeWidth still forms a chunk, so the loop always advances.
    /// </summary>
    internal static void breakLongToken(double fontSizeMm, double safeWidth, List<string> lines, string token)
    {
      var i = 0;
      while (i < token.Length)
      {
        var take = 1;

        while (i + take < token.Length
              && Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSizeMm, token.Substring(i, take + 1)) <= safeWidth)
          take++;

        lines.Add(token.Substring(i, take));
        i = i + take;
      }
    }

    /// <summary>
    /// Greedily packs the space-separated words of one paragraph into lines no wider than
    /// safeWidth. A word too wide for any line goes through breakLongToken. If nothing was produced
    /// (blank paragraph), the paragraph itself comes back as the single line.
    /// </summary>
    internal static FSharpList<string> wrapParagraph(double fontSizeMm, double safeWidth, string para, Unit unitVar0)
    {
      var wordsArray = para.Split(' ', StringSplitOptions.RemoveEmptyEntries);

      List<string> lines = new List<string>();
      var current = new StringBuilder();
      for (int index = 0; index <= (wordsArray.Length - 1); index++)
      {
        string w = wordsArray[index];
        if (current.Length == 0)
        {
          if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSizeMm, w) <= safeWidth)
            current.Append(w);
          else
            breakLongToken(fontSizeMm, safeWidth, lines, w);
        }
        else
        {
          var candidate = $"{current.ToString()} {w}";
          if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSizeMm, candidate) <= safeWidth)
            current.Append(' ').Append(w);
          else
          {
            // The pending line is committed before the long word is broken, so its text stays
            // ahead of the word's chunks.
            Commit(lines, current, null);
            if (Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(fontSizeMm, w) <= safeWidth)
              current.Append(w);
            else
              breakLongToken(fontSizeMm, safeWidth, lines, w);
          }
        }
      }

      // Flushes the last partial line.
      Commit(lines, current, null);
      if (lines.Count == 0)
        return FSharpList<string>.Cons(para, FSharpList<string>.Empty);
      else
        return SeqModule.ToList(lines);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpList<string> wrapTextNoTruncate(double fontSizeMm, double maxWidthMm, string raw)
    {
      string s;
      if (raw is null) s = ""; else s = raw;
      var t = s.Replace("\r\n", "\n").Trim();
      if (string.Equals(t, ""))
        return FSharpList<string>.Cons("", FSharpList<string>.Empty);
      else
      {
        // The width is never below three font sizes. For example, font 2.5 mm with maxWidthMm 4
        // gives a safe width of 7.5 mm, so a tiny column still takes a few characters per line.
        var safe = Math.Max(fontSizeMm * 3d, maxWidthMm);
        // Each '\n'-separated line is turned into a list by LineWrapper, and the lists are
        // concatenated in order.
        return ListModule.Collect<string, string>((FSharpFunc<string, FSharpList<string>>)(new LineWrapper(fontSizeMm, safe)), ArrayModule.ToList<string>(t.Split('\n')));
      }
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static GrafcetLayoutVerification verifyLayout(string paperCode, double widthMm, double heightMm, FSharpList<GrafcetSheet> sheets)
    {
      List<string> borderV = new List<string>();
      List<string> titleV = new List<string>();
      List<string> textV = new List<string>();
      // Drawable area ends 10 mm inside the right and bottom paper edges. Groups must also start
      // at x ≥ 20 and y ≥ 10, each with 0.5 mm tolerance.
      double renderLimitW2 = widthMm - 10d;
      double renderLimitH2 = heightMm - 10d;
      // Title block zone sits in the lower right corner, 42 mm high and at most 180 mm wide. For
      // 420×297 paper: limits 410×287, so the zone is (230, 245, 180, 42).
      double titleW = Math.Min(180d, renderLimitW2 - 20d);
      var titleBlockSafe = new GrafcetRectMm(renderLimitW2 - titleW, renderLimitH2 - 42d, titleW, 42d);
      var connIdx = new Dictionary<string, List<Tuple<int, GrafcetConnectorEnd>>>(StringComparer.Ordinal);

      foreach (var s in sheets)
      {
        // Text boxes are compared only within one sheet; this list restarts per sheet.
        var placedBoxes = new List<Tuple<string, GrafcetRectMm>>();
        foreach (var g in s.groups)
        {
          var b = g.bounds;
          if (b.x < 20d - 0.5 || b.y < 10d - 0.5 || b.x + b.width > renderLimitW2 + 0.5 || b.y + b.height > renderLimitH2 + 0.5)
            borderV.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>>>, Unit, string, string, Tuple<string, string, double, double, double, double>>("%s:%s out of ISO 5457 border (%.1f,%.1f,%.1f,%.1f)")), s.sheetId, g.groupId, b.x, b.y, b.width).Invoke(b.height));
          else { }

          if (rectsOverlap(0.2, b, titleBlockSafe))
            titleV.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s collides with ISO 7200 title block")), s.sheetId, g.groupId));
          else { }

          foreach (var primSource in g.primitives)
          {
            GrafcetRectMm textBox;

            // Only single-line and multi-line text primitives take part in the overlap check.
            if (primSource is GrafcetPrimitive.GpMultilineText multilineText)
              textBox = multilineText._boxBounds;
            else if (primSource is GrafcetPrimitive.GPrimText primText)
              textBox = primText._boxBounds;
            else
              continue;

            foreach (var placed in placedBoxes)
            {
              // Each text box is tested against every earlier box on the sheet, including boxes of
              // its own group. The textV.Count < 24 condition caps overlap messages at 24 across
              // all sheets.
              if (rectsOverlap(0.15, textBox, placed.Item2) && textV.Count < 24)
                textV.Add(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s: text '%s' overlaps '%s'")), s.sheetId, g.groupId, placed.Item1));
              else { }
            }
            // The box is added after the comparison, so it is never tested against itself.
            placedBoxes.Add(new Tuple<string, GrafcetRectMm>(g.groupId, textBox));
          }
        }
        foreach (var c in s.connectors)
        {
          if (connIdx.ContainsKey(c.connectorId)) { }
          else
            connIdx[c.connectorId] = new List<Tuple<int, GrafcetConnectorEnd>>();
          // Connector ends are grouped by id across all sheets, each tagged with its sheet number,
          // so pairs can span sheets.
          connIdx[c.connectorId].Add(new Tuple<int, GrafcetConnectorEnd>(s.sheetNumber, c));
        }
      }
      // Entries picked by UnmatchedConnectorFilter become the connector messages.
      FSharpList<string> connV = SeqModule.ToList(SeqModule.Choose<KeyValuePair<string, List<Tuple<int, GrafcetConnectorEnd>>>, string>(UnmatchedConnectorFilter.UnpairedKeySelectorInstance, connIdx));

      int groupsTotal;
      // An empty F# list has a null tail; totals are zero then.
      if (object.ReferenceEquals(sheets.TailOrNull, null))
        groupsTotal = 0;
      else
        groupsTotal = sheets.Sum(sheet => sheet.groups.Length);
      int connectorsTotal;
      if (object.ReferenceEquals(sheets.TailOrNull, null))
        connectorsTotal = 0;
      else
        connectorsTotal = sheets.Sum(sheet => sheet.connectors.Length);
      bool passed;
      if (borderV.Count == 0 && (titleV.Count == 0 && (textV.Count == 0 && object.ReferenceEquals(connV.TailOrNull, null))))
        passed = true;
      else
        passed = false;
      return new GrafcetLayoutVerification(passed, SeqModule.ToList(borderV), SeqModule.ToList(titleV), SeqModule.ToList(textV), connV, sheets.Length, groupsTotal, connectorsTotal, "ISO5457-GRAFCET-LAYOUT-2");
    }

    internal static int openBannerSheet(double canvasX0, double canvasX1, double headerY0, double canvasW, List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, string chartId, string sheetTitle, string bannerRightNote)
    {
      var groups = new List<GrafcetPlacedGroup>();
      var conns = new List<GrafcetConnectorEnd>();
      var chartIds = new List<string>();
      chartIds.Add(chartId);
      var bannerRect = new GrafcetRectMm(canvasX0, headerY0, canvasW, 5.8d);
      double maxTitleW;

      // The title gets almost the full width when there is no right-hand note, otherwise 62 %.
      if (string.IsNullOrWhiteSpace(bannerRightNote))
        maxTitleW = canvasW - 4d;
      else
        maxTitleW = canvasW * 0.62;

      // Character budget assumes about 1.45 mm per character, with at least 20. With canvasW 390
      // and no note: floor(386 / 1.45) = 266.
      var titleMax = Math.Max(20, (int)Math.Floor(maxTitleW / 1.45d));
      string title;

      // Longer titles keep titleMax − 1 characters plus an ellipsis, so the result is exactly
      // titleMax characters long.
      if (sheetTitle.Length <= titleMax)
        title = sheetTitle;
      else
        title = sheetTitle.Substring(0, titleMax - 1) + "…";

      var wTitle = Math.Min(maxTitleW, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(2.45d, title));
      var prims = new List<GrafcetPrimitive>();
      prims.Add(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", bannerRect, 0.3, "#94a3b8", FSharpOption<string>.Some("#f1f5f9")));
      prims.Add(GrafcetPrimitive.NewGPrimText("TITLE_TEXT", canvasX0 + 2.2d, headerY0 + 4d, maxTitleW, 2.45d, title, "#0f172a", "start", true, new GrafcetRectMm(canvasX0 + 2d, headerY0 + 1d, wTitle, 3.4d)));

      if (string.IsNullOrWhiteSpace(bannerRightNote) == false)
      {
        double rw = canvasW * 0.35d;
        // Note budget is 35 % of the width at about 1.15 mm per character, with at least 16. With
        // canvasW 390: floor(136.5 / 1.15) = 118.
        var maxR = Math.Max(16, (int)Math.Floor(rw / 1.15d));
        string note;

        if (bannerRightNote.Length <= maxR)
          note = bannerRightNote;
        else
          note = bannerRightNote.Substring(0, maxR - 1) + "…";

        var wN = Math.Min(rw, Melronor.Export.Abstractions.Iso5457Sheet.estimateTextWidthMm(1.85d, note));
        // Note is right-aligned 2.2 mm from canvasX1.
        var nx = canvasX1 - 2.2d - wN;

        // The note is dropped entirely when it would start within 3 mm of the title's right edge.
        if ((nx > (canvasX0 + 3d + wTitle)) != false)
          prims.Add(GrafcetPrimitive.NewGPrimText("DIMENSION", nx, headerY0 + 3.9d, rw, 1.85d, note, "#334155", "start", false, new GrafcetRectMm(nx, headerY0 + 1.3d, wN, 2.8d)));
        else
        {
        }
      }
      else
      {
      }

      // Group id is hdr_ followed by the new sheet's 1-based number.
      groups.Add(new GrafcetPlacedGroup(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("hdr_%d")).Invoke(draftSheets.Count + 1), "grafcet-sheet-banner", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("data-chart-id", chartId), FSharpList<Tuple<string, string>>.Empty), bannerRect, SeqModule.ToList(prims)));
      draftSheets.Add(new Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>(chartIds, sheetTitle, groups, conns));

      return draftSheets.Count - 1;
    }

    internal static void ensureChartOnSheet(List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, int sheetIdx, string chartId)
    {
      var t = draftSheets[sheetIdx];
      var ids = t.Item1;

      if (SeqModule.Exists<string>(new ChartIdMatcher(chartId), ids))
      {
      }
      else
      {
        ids.Add(chartId);
        return;
      }
    }

    internal static bool isStepCountInRange(int minSteps, int maxSteps, GrafcetPartialChart c)
    {
      if (object.Equals(c.stepsValue.Length >= minSteps, false))
        return false;
      else
      {
        if (object.Equals(c.stepsValue.Length <= maxSteps, false))
          return false;
        else
          return ListModule.ForAll<GrafcetTransition>(TransitionRangeValidator.UnconnectedTransitionTestInstance, c.transitionsValue);
      }
    }

    internal static bool listContainsString<T>(string value, T e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (object.ReferenceEquals(xs1.TailOrNull, null) == false)
        {
          var ys1 = xs1;
          var ys2 = ys1.TailOrNull;
          var s = ys1.HeadOrDefault;

          if (string.Equals(value, s))
            return true;
          else
          {
            xs1 = ys2;
            continue;
          }
        }
        else
          return false;
      }
    }

    internal static bool listContainsStringAlt<T>(string value, T e, FSharpList<string> xs1)
    {
      while (true)
      {
        if (object.ReferenceEquals(xs1.TailOrNull, null) == false)
        {
          var ys1 = xs1;
          var ys2 = ys1.TailOrNull;
          var s = ys1.HeadOrDefault;

          if (string.Equals(value, s))
            return true;
          else
          {
            xs1 = ys2;
            continue;
          }
        }
        else
          return false;
      }
    }

    internal static bool isTrivialLoopStep(GrafcetPartialChart c, GrafcetStep st)
    {
      if (ListModule.ForAll<GrafcetAction>(ActionValidator.ActionWithoutReferenceTestInstance, st.actions) && (ListModule.ForAll<string>(GrafcetDisplayNotation.IsNotNominalNote.Instance, st.quotedComments) && ListModule.Exists<GrafcetTransition>(new StepLoopTransitionMatcher(st), c.transitionsValue)))
        return ListModule.ForAll<GrafcetTransition>(new StepExitTransitionMatcher(st), c.transitionsValue);
      else
        return false;
    }

    internal static bool closeSegmentFrame(double canvasX0, double canvasY1, List<Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>> draftSheets, GrafcetPartialChart chart, double colWidthMm, FSharpRef<int> segFrameCounter, FSharpRef<int> curSheetIdx, FSharpRef<int> curCol, FSharpRef<double> curY, FSharpRef<FSharpOption<Tuple<int, int, double, string, int, int>>> segFrameStateOpt, FSharpRef<bool> hasRenderedInChart, Unit unitVar0)
    {
      var o = segFrameStateOpt.contents;

      if (object.ReferenceEquals(o, null))
      {
        // No open frame means nothing changes.
        return hasRenderedInChart.contents;
      }
      else
      {
        var o1 = o;
        var opt = o1.Value.Item5;
        var chartIdT = o1.Value.Item4;
        var y0T = o1.Value.Item3;
        var sheetT = o1.Value.Item1;
        var colT = o1.Value.Item2;
        var idxT = o1.Value.Item6;
        var t = draftSheets[sheetT];
        var items = t.Item3;

        // The group count has not grown past the value recorded at opening, so nothing was placed
        // inside the segment.
        if (items.Count > idxT)
        {
        }
        else
        {
          // The group at the recorded index is removed only when that index is still valid.
          if ((opt >= 0) && (opt < items.Count))
          {
            items.RemoveAt(opt);
          }
          else
          {
          }

          segFrameStateOpt.contents = null;
          return false;
        }

        hasRenderedInChart.contents = true;
        // Columns are colWidthMm wide with a 7.5 mm gap between them.
        double x0T = canvasX0 + (colT * (colWidthMm + 7.5));
        // Bottom is at least 7.5 mm below the top and 1.2 mm below the cursor, capped 0.6 mm above
        // the canvas bottom. Example: y0 40 and curY 60 give max(47.5, 61.2) = 61.2.
        double y1T = Math.Min(canvasY1 - 0.6d, Math.Max(y0T + 7.5d, curY.contents + 1.2d));

        // The frame is drawn only if layout is still on the same sheet and column and the frame
        // would exceed 5.5 mm. Otherwise the segment counts as rendered but gets no frame.
        if ((sheetT == curSheetIdx.contents) && ((colT == curCol.contents) && (y1T > (y0T + 5.5d))))
        {
          var boxT = new GrafcetRectMm(x0T + 0.6d, y0T, colWidthMm - 1.2d, y1T - y0T);
          // The counter is incremented before use, so frame ids for a chart start at _1.
          segFrameCounter.contents = segFrameCounter.contents + 1;
          items.Add(new GrafcetPlacedGroup(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("subframe_%s_%d")).Invoke(chart.chartIdValue).Invoke(segFrameCounter.contents), "grafcet-subchart-frame", FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("data-chart-id", chart.chartIdValue), FSharpList<Tuple<string, string>>.Empty), boxT, FSharpList<GrafcetPrimitive>.Cons(GrafcetPrimitive.NewGpRect("FRAME_ISO7200", boxT, 0.3d, chartIdT, null), FSharpList<GrafcetPrimitive>.Empty)));
          // Moves the cursor below the frame, staying inside the canvas.
          curY.contents = Math.Min(canvasY1 - 0.6d, y1T + 0.6d);
        }
        else
        {
        }

        // The state is cleared on both paths, so a later call returns without acting until a new
        // frame is opened.
        segFrameStateOpt.contents = null;
        return true;
      }
    }
  }
}
