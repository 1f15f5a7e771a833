/*
 * Reads timing settings from source rows into TimeAxis values, places time points between samples
 * or fixed steps, and classifies how two timeline lanes relate in time. axisOf reads one source
 * row's JSON, axesOf maps it over the sheet's sources, and lanesOf turns "timeline" facts into
 * lanes using those axes. boundaryOf, tolerance, sameInterval, PrecedingRelation and IsTrailingGap
 * all feed relate, which decides the order of two lanes. derivedTime turns a factual lane's span
 * into a millisecond figure rounded to a step from the rules' time grid. context assembles lookup
 * maps, sets, axes and lanes into a Ctx, which the lookup helpers at the end read; the compare and
 * equality helpers check Coverage and Ctx fields in a fixed order.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    /// <summary>
    /// Missing JSON fields fall back to defaults: unit "ms", basis "NONE" and perception "FULL".
    /// inGif is true when any of the given lines satisfies the matcher built from the rules and
    /// this source.
    /// </summary>
    internal static TimeAxis axisOf(IntakeRules r, FSharpList<Row> lines, 
      Row source)
    {
      var unit = FSharpOption<string>.get_IsSome(optString(source.jsonObj, "timeUnit")) ? 
        optString(source.jsonObj, "timeUnit").Value : "ms";
      var kind = ReadString(source, "kind");
      var basis = FSharpOption<string>.get_IsSome(optString(source.jsonObj, "timeBasis")) ? 
        optString(source.jsonObj, "timeBasis").Value : "NONE";
      var inGif = ListModule.Exists(new SpeechLineMatcher(r, source), lines);
      var lang = ReadString(source, "lang");
      FSharpOption<decimal> scale = FSharpOption<string>.get_IsSome(optString(source.jsonObj, "scale")) 
        ? new LangScaleParser(r, lang).Invoke(optString(source.jsonObj, "scale").Value)
        : null;
      if (scale != null)
      {
        var value = scale.Value;
        // A scale above 1,000,000,000 is dropped, so 2e9 becomes none. With unit "tick" that also
        // leaves the per-unit factor empty.
        if (!(value <= 1000000000M))
        {
          scale = null;
        }
      }
      var samplesNode = source.jsonObj["samples"];
      FSharpList<decimal> samples;
      // Samples are read only for unit "ms". Numbers are picked from the array, filtered by
      // IsValidTimestamp, deduplicated and sorted ascending, so valid input [30, 10, 30] becomes
      // [10, 30]. A missing or non-array node, or any other unit, gives an empty list.
      if (samplesNode is JsonArray arr && unit == "ms")
      {
        samples = SeqModule.ToList(SeqModule.Sort(SeqModule.Distinct(
          SeqModule.Filter(IsValidTimestamp.Instance, 
            SeqModule.Choose(JsonNodeToNumber.Instance, arr)))));
      }
      else
        samples = FSharpList<decimal>.Empty;
      // The row's "id" value is what goes into the first TimeAxis argument.
      var kind2 = ReadString(source, "id");
      // REAL_TIME on a gif source that no line matched is relabelled ANIMATION_TIME. The
      // unmodified basis is still passed separately further down.
      var basis2 = basis == "REAL_TIME" && kind == "gif" && !inGif 
        ? "ANIMATION_TIME" : basis;
      // The per-unit factor is 1 for "ms", the parsed scale for "tick", and none for every other
      // unit.
      var tick = unit == "ms" ? FSharpOption<decimal>.Some(1M) : 
        unit == "tick" ? scale : null;
      var samples2 = samples;
      FSharpOption<decimal> sampleEvery;
      // A fixed sample step applies only to "ms" axes. It is kept when it lies in (0, 1e15], so 0,
      // negative or oversized values become none, just as a value numberOf cannot read does.
      if (unit == "ms" && source.jsonObj.ContainsKey("sampleEveryMs"))
      {
        sampleEvery = numberOf(source.jsonObj["sampleEveryMs"]);
        if (sampleEvery != null)
        {
          var every = sampleEvery.Value;
          sampleEvery = every > 0M && every <= 1000000000000000M 
            ? FSharpOption<decimal>.Some(every) : null;
        }
      }
      else
        sampleEvery = null;
      var percep = FSharpOption<string>.get_IsSome(
        optString(source.jsonObj, "perception")) 
        ? optString(source.jsonObj, "perception").Value : "FULL";
      var scale2 = scale;
      var basis3 = basis2;
      var inGif2 = inGif;
      // browserPause needs a gif source, allFrames set, and a non-empty sample list. A null
      // TailOrNull marks the empty F# list.
      var browserPause = kind == "gif" && optBool(source.jsonObj, "allFrames") && 
        samples2.TailOrNull != null;
      return new TimeAxis(kind2, basis3, unit, tick, samples2, sampleEvery, 
        percep, scale2, basis, inGif2, browserPause);
    }

    /// <summary>
    /// The fallback Boundary(t, t, t) is a point with no width. When samples exist and the match
    /// from AtOrAfterThreshold(t) is at index 0, there is no earlier sample, so the point is
    /// returned unresolved. With samples [0, 40, 80] and the match at index 2, t = 50 gives
    /// Boundary(50, 40, 80).
    /// </summary>
    internal static Boundary boundaryOf(TimeAxis axis, decimal t)
    {
      var unresolved = new Boundary(t, t, t);
      if (axis.samples.TailOrNull != null)
      {
        var found = ListModule.TryFindIndex(new AtOrAfterThreshold(t), axis.samples);
        if (found != null)
        {
          var i = found.Value;
          if (axis.exact && ListModule.Item(i, axis.samples) == t)
            return new Boundary(t, t, t);
          else if (i > 0)
            return new Boundary(t, ListModule.Item(i - 1, axis.samples), 
              ListModule.Item(i, axis.samples));
          else
            return unresolved;
        }
        else
          return unresolved;
      }
      else if (axis.every != null)
      {
        var step = axis.every.Value;
        // Without samples, t is placed on a grid of the step. With a step of 40, t = 50 gives
        // ceil(1.25) = 2 and Boundary(50, 40, 80), while t = 80 also gives (80, 40, 80). A t of 0
        // or below gives idx <= 0, so it stays unresolved.
        var idx = Math.Ceiling(t / step);
        return idx <= 0M ? unresolved 
          : new Boundary(t, (idx - 1M) * step, idx * step);
      }
      else
      {
        return unresolved;
      }
    }

    /// <summary>
    /// An axis counts as factual only with basis PRINTED or REAL_TIME, a per-unit factor, and
    /// perception that is neither FIRST_FRAME_ONLY nor KEYFRAMES_ONLY.
    /// </summary>
    internal static bool factual(TimeAxis axis)
    {
      if (((axis.basis == "PRINTED" || axis.basis == "REAL_TIME") && axis.msPerUnit != null) && 
        axis.perception != "FIRST_FRAME_ONLY")
        return axis.perception != "KEYFRAMES_ONLY";
      return false;
    }

    internal static Microsoft.FSharp.Collections.FSharpMap<string, TimeAxis> 
      axesOf(IntakeRules r, Sheet sheet)
    {
      return MapModule.OfList(ListModule.Map(new AxisByNameMapper(r, sheet), 
        sheet.Sources3));
    }

    /// <summary>
    /// The axes are built once here and shared by every timeline fact. Facts for which LaneFromAxis
    /// yields none are dropped from the result.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<Lane> 
      lanesOf(IntakeRules r, Sheet sheet)
    {
      var axes = axesOf(r, sheet);
      return ListModule.Choose(new LaneFromAxis(axes), facts(sheet, "timeline"));
    }

    /// <summary>
    /// Only boundaries with positive width can match, so two point boundaries never count as the
    /// same interval, even when they are equal.
    /// </summary>
    internal static bool sameInterval(Boundary a, Boundary b)
    {
      return a.High > a.Low && a.Low == b.Low && a.High == b.High;
    }

    /// <summary>
    /// STEP_ONLY and UNSPECIFIED_TICKS allow no slack. Animation axes allow the wider of the two
    /// bracket widths, or the fixed step. Other bases allow half of each width plus 10 divided by
    /// the per-unit factor, so widths 40 and 20 with factor 1 give 20 + 10 + 10 = 40.
    /// </summary>
    internal static decimal tolerance(TimeAxis axis, Boundary a, 
      Boundary b)
    {
      var basis = axis.basis;
      if (basis == "STEP_ONLY" || basis == "UNSPECIFIED_TICKS")
        return 0M;
      else if (basis == "ANIMATION_TIME")
      {
        if (axis.samples.TailOrNull != null)
        {
          var wa = a.High - a.Low;
          var wb = b.High - b.Low;
          return wa < wb ? wb : wa;
        }
        else if (axis.every != null)
          return axis.every.Value;
        else
          return 0M;
      }
      else
      {
        var frame = axis.msPerUnit != null && axis.msPerUnit.Value > 0M 
          ? 10M / axis.msPerUnit.Value : 0M;
        return (a.High - a.Low) / 2M + (b.High - b.Low) / 2M + frame;
      }
    }

    /// <summary>
    /// Lanes start together when their start points are equal, or when both starts fall in the same
    /// non-empty bracket.
    /// </summary>
    internal static bool startTogether(Lane x, Lane y)
    {
      if (x.Start.Point == y.Start.Point)
        return true;
      else
        return sameInterval(x.Start, y.Start);
    }

    /// <summary>
    /// A lane without an end cannot precede anything. An end in the same bracket as b's start is
    /// ambiguous, so it gives Unresolved. An end up to the tolerance past b's start, taken on a's
    /// axis, still counts as Before.
    /// </summary>
    internal static FSharpOption<Relation> PrecedingRelation(Lane a, Lane b)
    {
      var ob = a.End;
      if (ob != null)
      {
        var end = ob.Value;
        if (sameInterval(end, b.Start))
          return FSharpOption<Relation>.Some(Relation.Unresolved);
        else if (end.Point <= b.Start.Point + tolerance(a.Axis, end, b.Start))
          return FSharpOption<Relation>.Some(Relation.Before);
        else
          return null;
      }
      else
        return null;
    }

    /// <summary>
    /// This holds only when o is open-ended, c is closed, and c starts no later than o. It is true
    /// when o's start plus the tolerance stays below c's end point. For example, with c from 0 to
    /// 100, o starting at 50 and a tolerance of 10, 60 &lt; 100 holds.
    /// </summary>
    internal static bool IsTrailingGap(Lane o, Lane c)
    {
      var ob = o.End;
      var cb = c.End;
      if (ob == null && cb != null)
      {
        var ce = cb.Value;
        if (c.Start.Point <= o.Start.Point)
        {
          var reach = o.Start.Point + tolerance(o.Axis, o.Start, ce);
          var close = ce.Point;
          return reach < close;
        }
        else
          return false;
      }
      else
        return false;
    }

    /// <summary>
    /// Equal starts win before any end check, so they always give Parallel. If each lane can
    /// precede the other, the order is contradictory and gives Unresolved. When neither precedes,
    /// two closed lanes overlap, so they are Parallel. Starts within tolerance or a trailing gap
    /// also give Parallel; anything else is Undecided.
    /// </summary>
    internal static Relation relate(Lane x, Lane y)
    {
      var forward = PrecedingRelation(x, y);
      var backward = PrecedingRelation(y, x);
      if (startTogether(x, y))
        return Relation.Parallel;
      else if ((forward != null) && forward.Value.IsUnresolved)
        return Relation.Unresolved;
      else if ((forward != null) && forward.Value.IsBefore)
      {
        if ((backward != null) && (backward.Value.IsBefore || 
          backward.Value.IsUnresolved))
          return Relation.Unresolved;
        else
          return Relation.Before;
      }
      else if ((backward != null) && backward.Value.IsBefore)
        return Relation.After;
      else if ((backward != null) && backward.Value.IsUnresolved)
        return Relation.Unresolved;
      else if (x.End != null)
      {
        if (y.End != null)
          return Relation.Parallel;
        else if (Math.Abs(x.Start.Point - y.Start.Point) <= 
          tolerance(x.Axis, x.Start, y.Start))
          return Relation.Parallel;
        else if (IsTrailingGap(x, y) || IsTrailingGap(y, x))
          return Relation.Parallel;
        else
          return Relation.Undecided;
      }
      else if (Math.Abs(x.Start.Point - y.Start.Point) <= 
        tolerance(x.Axis, x.Start, y.Start))
        return Relation.Parallel;
      else if (IsTrailingGap(x, y) || IsTrailingGap(y, x))
        return Relation.Parallel;
      else
        return Relation.Undecided;
    }

    /// <summary>
    /// s is the shortest possible span (end low minus start high) and e the longest, both scaled to
    /// ms. The grid step is the first timeGrid entry accepted by AtOrAboveHalf(halfWidth),
    /// otherwise the last entry. For example, s = 90 and e = 110 give a half width of 10; with step
    /// 10, the midpoint 100 rounds to 10 × 10 = 100. Lanes marked "assumed" yield none, as do
    /// results of 0 or less or above int.MaxValue.
    /// </summary>
    internal static FSharpOption<Tuple<long, decimal>> 
      derivedTime(IntakeRules r, Lane lane)
    {
      var ob = lane.End;
      var tick = lane.Axis.msPerUnit;
      if ((ob != null) && tick != null && factual(lane.Axis) && 
        lane.Row.stValue != "assumed")
      {
        var t = tick.Value;
        var end = ob.Value;
        var s = (end.Low - lane.Start.High) * t;
        var e = (end.High - lane.Start.Low) * t;
        var halfWidth = (e - s) / 2M;
        var step = ListModule.TryFind(new AtOrAboveHalf(halfWidth), r.timeGrid);
        var last = ListModule.Last(r.timeGrid);
        var tickMs = step != null ? step.Value : last;
        var ms = tickMs * Math.Round((s + e) / 2M / tickMs, 
          MidpointRounding.AwayFromZero);
        return ms <= 0M || ms > Convert.ToDecimal(int.MaxValue) 
          ? null : FSharpOption<Tuple<long, decimal>>.Some(
          new Tuple<long, decimal>((long) ms, tickMs));
      }
      else
        return null;
    }

    /// <summary>
    /// Prints at most two decimals with invariant culture: 12.5 gives "12.5", 3.456 gives "3.46",
    /// and 7 gives "7".
    /// </summary>
    internal static string fmtMs(decimal value)
    {
      return value.ToString("0.##", 
        System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Orders Coverage by boundCount, then usedCount, then ignoredCount, each step yielding -1, 0
    /// or 1. Only a full tie falls through to comparing unusedList with F#'s generic comparer.
    /// </summary>
    internal static int CompareCoverage(Coverage @this,Coverage obj, Unit unitVar)
    {
      int next;
      var comp = LanguagePrimitives.GenericComparer;
      var a = @this.boundCount;
      var b = obj.boundCount;
      var byBound = (a > b ? 1 : 0) - (a < b ? 1 : 0);
      next = byBound;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var usedA = @this.usedCount;
      var usedB = obj.usedCount;
      var byUsed = (usedA > usedB ? 1 : 0) - (usedA < usedB ? 1 : 0);
      next = byUsed;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var a_1 = @this.ignoredCount;
      var b_1 = obj.ignoredCount;
      var byIgnored = (a_1 > b_1 ? 1 : 0) - (a_1 < b_1 ? 1 : 0);
      next = byIgnored;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var x = @this.unusedList;
      var y = obj.unusedList;
      return x.CompareTo(y, comp);
    }

    /// <summary>
    /// Uses the same key order as CompareCoverage, but compares unusedList with the caller's
    /// comparer instead of the generic one.
    /// </summary>
    internal static int CompareCoverageWith(IComparer comp, Coverage @this,
      Coverage objTemp, Unit unitVar)
    {
      int next;
      var a = @this.boundCount;
      var b = objTemp.boundCount;
      var byBound = (a > b ? 1 : 0) - (a < b ? 1 : 0);
      next = byBound;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var a_1 = @this.usedCount;
      var b_1 = objTemp.usedCount;
      var byUsed = (a_1 > b_1 ? 1 : 0) - (a_1 < b_1 ? 1 : 0);
      next = byUsed;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var a_2 = @this.ignoredCount;
      var b_2 = objTemp.ignoredCount;
      var byIgnored = (a_2 > b_2 ? 1 : 0) - (a_2 < b_2 ? 1 : 0);
      next = byIgnored;
      if (next < 0)
        return next;
      else if (next > 0)
        return next;
      var x = @this.unusedList;
      var y = objTemp.unusedList;
      return x.CompareTo(y, comp);
    }

    /// <summary>
    /// The fields are compared in a fixed order with the given comparer, and the first mismatch
    /// returns false. Lanes2 is checked last, through its own Equals.
    /// </summary>
    internal static bool EqualsIntakeContext(Ctx @this, Ctx obj, IEqualityComparer comp, 
      Unit unitVar)
    {
      if (LanguagePrimitives.HashCompare
        .GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>
        (comp, @this.LineTexts, obj.LineTexts))
      {
        if (LanguagePrimitives.HashCompare
          .GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>
          (comp, @this.LineNormalizedTexts, obj.LineNormalizedTexts))
        {
          if (LanguagePrimitives.HashCompare
            .GenericEqualityWithComparerIntrinsic<FSharpMap<string, 
            FSharpList<Token>>>(comp, @this.LineTokens2, obj.LineTokens2))
          {
            if (LanguagePrimitives.HashCompare
              .GenericEqualityWithComparerIntrinsic<FSharpMap<string, Row>>
              (comp, @this.RowsByName, obj.RowsByName))
            {
              if (LanguagePrimitives.HashCompare
                .GenericEqualityWithComparerIntrinsic<FSharpSet<string>>
                (comp, @this.SourceIds, obj.SourceIds))
              {
                if (LanguagePrimitives.HashCompare
                  .GenericEqualityWithComparerIntrinsic<FSharpSet<string>>
                  (comp, @this.TargetIds, obj.TargetIds))
                {
                  if (LanguagePrimitives.HashCompare
                    .GenericEqualityWithComparerIntrinsic<FSharpMap<string, 
                    TimeAxis>>(comp, @this.TimeAxes, obj.TimeAxes))
                    return @this.Lanes2.Equals(obj.Lanes2, comp);
                  else
                    return false;
                }
                else
                  return false;
              }
              else
                return false;
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return false;
      }
      else
        return false;
    }

    /// <summary>
    /// Rows are keyed from Lines2, and the normalized-text, language and token maps are all derived
    /// from that one map. Sources are keyed separately; assumption keys and unknown labels become
    /// sets, and axes and lanes come from the same rules and sheet.
    /// </summary>
    internal static Ctx context(IntakeRules r, Sheet sheet)
    {
      var rowMap = MapModule.OfList(
        ListModule.Map(RowByIdMapper.Instance, sheet.Lines2));
      var ctx = new Ctx(r, sheet, rowMap, 
        MapModule.Map(NormalizedTextSelector.Instance, rowMap), 
        MapModule.Map(new RowAxisLangSelector(r), rowMap), 
        MapModule.Map(new RowTokenListMapper(r), rowMap), 
        MapModule.OfList(ListModule.Map(RowByKeyMapper.Instance, sheet.Sources3)), 
        new FSharpSet<string>(ListModule.Map(RowKeyExtractor.Instance, 
          sheet.Assumptions3)), 
        new FSharpSet<string>(ListModule.Map(RowLabelExtractor.Instance, 
          sheet.Unknowns2)), axesOf(r, sheet), lanesOf(r, sheet));
      return ctx;
    }

    /// <summary>
    /// Keeps only the evList entries that the language filter built from this context accepts, in
    /// their original order.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<string> 
      evLines(Ctx ctx, Row row)
    {
      return ListModule.Filter(new LineLangFilter(ctx), row.evList);
    }

    /// <summary>
    /// Follows a line id to its row, then the row's "src" to a row in RowsByName, and returns that
    /// row's "lang". A miss at either lookup gives "und".
    /// </summary>
    internal static string langOfLine(Ctx ctx, string line)
    {
      var matchValue = MapModule.TryFind(line, ctx.RowsById);
      if (matchValue != null)
      {
        var lineRow = matchValue.Value;
        var matchValue2 = MapModule.TryFind(ReadString(lineRow, "src"), ctx.RowsByName);
        if (matchValue2 != null)
        {
          var sourceRow = matchValue2.Value;
          return ReadString(sourceRow, "lang");
        }
        else
          return "und";
      }
      else
        return "und";
    }

    internal static Microsoft.FSharp.Core.FSharpOption<Row> 
      systemRow(Ctx ctx, string name)
    {
      return ListModule.TryFind(new RowNameMatcher(name), 
        facts(ctx.Sheet2, "systems"));
    }

    /// <summary>
    /// A name with no matching "systems" row is never a device; otherwise the row's "role" must
    /// equal "device".
    /// </summary>
    internal static bool isDevice(Ctx ctx, string name)
    {
      var matchValue = systemRow(ctx, name);
      if (matchValue != null)
      {
        var system = matchValue.Value;
        return ReadString(system, "role") == "device";
      }
      else
        return false;
    }

    /// <summary>
    /// Splits at the first dot only, so "a.b.c" gives ("a", "b.c"). A leading dot such as ".x", or
    /// no dot at all, returns the whole key with an empty second part.
    /// </summary>
    internal static Tuple<string, string> splitKey(string key)
    {
      var dot = key.IndexOf('.');
      return dot > 0 ? new Tuple<string, string>(key.Substring(0, dot), 
        key.Substring(dot + 1)) : new Tuple<string, string>(key, "");
    }
  }
}
