/*
 * Closure objects derived from FSharpFunc that the visual emitter hands to F# collection and
 * formatting functions. They are built from C#, so state travels in public fields set by each
 * constructor. Closures with no state share one static Instance. Several of them are curried
 * chains over int (and one over string, then int). Each Invoke applies one argument to the wrapped
 * function and wraps what comes back in the next smaller link, so arguments are taken one at a
 * time until a string results. The other closures pair works with their qualified ids, measure and
 * fold label widths, render HTML pills, CPM table rows and diagnosis cards, and pick an output
 * spec's channel.
 */
namespace Melronor.Export.TimingSafetyDiag;
using System;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Export.Abstractions;

public static partial class EngineeringReportsVisualEmitter {
  /// <summary>
  /// Last link of the Partial chain: it passes the final int to the wrapped function and returns
  /// that function's string unchanged.
  /// </summary>
  internal sealed class Curry1Partial : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;

    internal Curry1Partial(FSharpFunc<int, string> inner) {
      Inner = inner;
    }

    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies one int, then wraps the one-argument function that comes back in Curry1Partial, so the
  /// last step also goes through this chain's own type.
  /// </summary>
  internal sealed class Curry2Partial : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;

    internal Curry2Partial(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(int arg) {
      return new Curry1Partial(Inner.Invoke(arg));
    }
  }

  internal sealed class Curry3Partial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

    internal Curry3Partial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
      return new Curry2Partial(Inner.Invoke(arg));
    }
  }

  internal sealed class Curry4Partial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

    internal Curry4Partial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg) {
      return new Curry3Partial(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Entry point of the Partial chain. Invoke(a) gives Curry4Partial(Inner(a)), and the next int
  /// gives Curry3Partial, and so on. After five ints, Curry1Partial returns the string. No link
  /// changes an argument; each only passes it through and rewraps the result.
  /// </summary>
  internal sealed class Curry5Partial : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

    internal Curry5Partial(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg) {
      return new Curry4Partial(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Last link of the Forward chain. The chain has the same shape as the Partial chain but is a
  /// separate set of types; this link returns the wrapped function's string as it is.
  /// </summary>
  internal sealed class Curry1Forward : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;

    internal Curry1Forward(FSharpFunc<int, string> inner) {
      Inner = inner;
    }

    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }

  internal sealed class Curry2Forward : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;

    internal Curry2Forward(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(int arg) {
      return new Curry1Forward(Inner.Invoke(arg));
    }
  }

  internal sealed class Curry3Forward : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

    internal Curry3Forward(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
      return new Curry2Forward(Inner.Invoke(arg));
    }
  }

  internal sealed class Curry4Forward : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

    internal Curry4Forward(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg) {
      return new Curry3Forward(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Entry point of the Forward chain: five ints applied one per Invoke, each result wrapped in the
  /// link one level shorter down to Curry1Forward.
  /// </summary>
  internal sealed class Curry5Forward : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

    internal Curry5Forward(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg) {
      return new Curry4Forward(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Turns a work into a (QualifiedId, work) tuple, the key-then-value shape used to build lookups
  /// such as the work-by-qualified-id map that other closures here receive.
  /// </summary>
  internal sealed class WorkToQualifiedPair : FSharpFunc<IrWork, Tuple<string, IrWork>> {
    internal WorkToQualifiedPair() {
    }

    public override Tuple<string, IrWork> Invoke(IrWork w) {
      return new Tuple<string, IrWork>(w.QualifiedId, w);
    }

    internal static readonly WorkToQualifiedPair Instance = new WorkToQualifiedPair();
  }

  /// <summary>
  /// Reads the "name" field of a JSON object, passing an empty string as jStr's fallback argument.
  /// It resolves that name against the captured IO and work maps through
  /// ResolveCommandOrFeedbackName.
  /// </summary>
  internal sealed class CardRenderer : FSharpFunc<JsonObject, string> {
    public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;
    public FSharpMap<string, IrWork> workByQual;

    internal CardRenderer(FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo, FSharpMap<string, IrWork> workByQual) {
      this.workIo = workIo;
      this.workByQual = workByQual;
    }

    public override string Invoke(JsonObject sg) {
      return ResolveCommandOrFeedbackName(workIo, workByQual, jStr(sg, "name", ""));
    }
  }

  /// <summary>
  /// Two-argument fold step that keeps the larger width. Folding 40, 72.5 and 55 from a start of 0
  /// gives 72.5, the widest label.
  /// </summary>
  internal sealed class LabelWidthAccumulator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<double, double, double> {
    internal LabelWidthAccumulator() {
    }

    public override double Invoke(double e1, double e2) {
      return Math.Max(e1, e2);
    }

    internal static readonly LabelWidthAccumulator Instance = new LabelWidthAccumulator();
  }

  /// <summary>
  /// Estimates a label's SVG width with estimateSvgPx at a fixed size of 12, giving the values the
  /// accumulator above compares.
  /// </summary>
  internal sealed class LabelWidthMeasurer : FSharpFunc<string, double> {
    internal LabelWidthMeasurer() {
    }

    public override double Invoke(string text) {
      return estimateSvgPx(12d, text);
    }

    internal static readonly LabelWidthMeasurer Instance = new LabelWidthMeasurer();
  }

  /// <summary>
  /// Final int link behind StringToIntPartial: it forwards the int and returns the wrapped string.
  /// </summary>
  internal sealed class PartialIntToString : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;

    internal PartialIntToString(FSharpFunc<int, string> inner) {
      Inner = inner;
    }

    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Takes a string first, then wraps the int-taking function it gets back in PartialIntToString,
  /// so a string-then-int formatter can be applied in two steps.
  /// </summary>
  internal sealed class StringToIntPartial : FSharpFunc<string, FSharpFunc<int, string>> {
    public FSharpFunc<string, FSharpFunc<int, string>> Inner;

    internal StringToIntPartial(FSharpFunc<string, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(string arg) {
      return new PartialIntToString(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Final link of the three-int delegate chain; it returns the wrapped function's string.
  /// </summary>
  internal sealed class IntToStringDelegate : FSharpFunc<int, string> {
    public FSharpFunc<int, string> Inner;

    internal IntToStringDelegate(FSharpFunc<int, string> inner) {
      Inner = inner;
    }

    public override string Invoke(int arg) {
      return Inner.Invoke(arg);
    }
  }

  /// <summary>
  /// Applies one int and wraps the rest in IntToStringDelegate.
  /// </summary>
  internal sealed class IntCurry2Delegate : FSharpFunc<int, FSharpFunc<int, string>> {
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;

    internal IntCurry2Delegate(FSharpFunc<int, FSharpFunc<int, string>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, string> Invoke(int arg) {
      return new IntToStringDelegate(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Entry of a three-int chain: each Invoke takes one int and returns the next shorter delegate
  /// until a string results.
  /// </summary>
  internal sealed class IntCurry3Delegate : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> {
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

    internal IntCurry3Delegate(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner) {
      Inner = inner;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg) {
      return new IntCurry2Delegate(Inner.Invoke(arg));
    }
  }

  /// <summary>
  /// Wraps an id in an "info" pill. The id is HTML-encoded first, so characters such as &lt; or
  /// &amp; show as text and cannot break the markup.
  /// </summary>
  internal sealed class InfoPillRenderer : FSharpFunc<string, string> {
    internal InfoPillRenderer() {
    }

    public override string Invoke(string wid) {
      return "<span class=\"pill info\">" + WebUtility.HtmlEncode(wid) + "</span>";
    }

    internal static readonly InfoPillRenderer Instance = new InfoPillRenderer();
  }

  /// <summary>
  /// Renders one CPM schedule row as a table row, using the captured IO map for signal text and the
  /// critical set for the status pill.
  /// </summary>
  internal sealed class CpmRowRenderer : FSharpFunc<SharedCpmRow, string> {
    public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;
    public FSharpSet<string> critSet;

    internal CpmRowRenderer(FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo, FSharpSet<string> critSet) {
      this.workIo = workIo;
      this.critSet = critSet;
    }

    public override string Invoke(SharedCpmRow r) {
      // A work in critSet is labelled CRITICAL with the warn style; any other work is shown as
      // FLOAT.
      string statusPill = SetModule.Contains(r.WorkId, critSet)
        ? "<span class=\"pill warn\">CRITICAL</span>"
        : "<span class=\"pill\">FLOAT</span>";
      // A work missing from the IO map is treated as having two empty signal lists, not as an
      // error.
      FSharpOption<Tuple<FSharpList<string>, FSharpList<string>>> found = MapModule.TryFind(r.WorkId, workIo);
      Tuple<FSharpList<string>, FSharpList<string>> io = found != null
        ? found.Value
        : new Tuple<FSharpList<string>, FSharpList<string>>(FSharpList<string>.Empty, FSharpList<string>.Empty);
      // Joins Item2's signals ahead of Item1's into one list for display.
      FSharpList<string> signals = ListModule.Append(io.Item2, io.Item1);
      // When both lists are empty the row reads "logical/unbound" instead of an empty cell.
      string ioText = signals.IsEmpty ? "logical/unbound" : string.Join(", ", signals);
      // The filter attribute combines the work id and its signal text, encoded for use inside a
      // quoted HTML attribute.
      string filterKey = WebUtility.HtmlEncode(string.Concat(r.WorkId, " ", ioText));
      // "0.###" prints up to three decimals and drops trailing zeros, and the invariant culture
      // makes the decimal mark '.'. For example, 3.14159 becomes "3.142" and 4 becomes "4".
      string duration = r.DurationMs.ToString("0.###", CultureInfo.InvariantCulture);
      string earliestStart = r.EarliestStartMs.ToString("0.###", CultureInfo.InvariantCulture);
      string earliestFinish = r.EarliestFinishMs.ToString("0.###", CultureInfo.InvariantCulture);
      string totalFloat = r.TotalFloatMs.ToString("0.###", CultureInfo.InvariantCulture);
      // Text from the data is HTML-encoded before it goes into cells; the numbers and the pill
      // markup are inserted as they are.
      return $"<tr data-filter-row=\"{filterKey}\"><td class=\"mono\">{WebUtility.HtmlEncode(r.WorkId)}</td><td>{statusPill}</td><td class=\"mono\">{duration}</td><td class=\"mono\">{earliestStart}</td><td class=\"mono\">{earliestFinish}</td><td class=\"mono\">{totalFloat}</td><td class=\"mono\">{WebUtility.HtmlEncode(ioText)}</td></tr>";
    }
  }

  /// <summary>
  /// Captures everything BuildTimingSvg needs, so that a list of diagnosis objects can be mapped to
  /// HTML cards with one argument each.
  /// </summary>
  internal sealed class DiagnosisCardRenderer : FSharpFunc<JsonObject, string> {
    public ControlProjectIr ir;
    public JsonObject options;
    public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;
    public FSharpMap<string, IrWork> workByQual;
    public int scanMs;

    internal DiagnosisCardRenderer(ControlProjectIr ir, JsonObject options, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo, FSharpMap<string, IrWork> workByQual, int scanMs) {
      this.ir = ir;
      this.options = options;
      this.workIo = workIo;
      this.workByQual = workByQual;
      this.scanMs = scanMs;
    }

    public override string Invoke(JsonObject cObj) {
      string diagnosis = jStr(cObj, "diagnosis", "");
      string segmentId = jStr(cObj, "segmentId", "");
      string title = jStr(cObj, "title", "");
      // The title is used only in the filter key, so a search can match it, but the card's visible
      // heading shows the segment id.
      string filterKey = WebUtility.HtmlEncode(string.Concat(segmentId, " ", title));
      // The SVG is placed into the card without encoding because it is markup; the diagnosis and
      // segment id around it are encoded.
      string svg = BuildTimingSvg(ir, options, workIo, workByQual, scanMs, cObj);
      return $"<div class=\"card\" data-filter-row=\"{filterKey}\"><h2>{WebUtility.HtmlEncode(segmentId)}</h2><p class=\"sub\">{WebUtility.HtmlEncode(diagnosis)}</p><div class=\"svg-scroll\">{svg}</div></div>";
    }
  }

  /// <summary>
  /// Returns an output spec's ChannelOpt exactly as stored, so a spec without a channel stays None
  /// for the caller to filter or default.
  /// </summary>
  internal sealed class ChannelOptSelector : FSharpFunc<AstOutputSpec, FSharpOption<string>> {
    internal ChannelOptSelector() {
    }

    public override FSharpOption<string> Invoke(AstOutputSpec o) {
      return o.ChannelOpt;
    }

    internal static readonly ChannelOptSelector Instance = new ChannelOptSelector();
  }
}
