/*
 * F# function objects that the engineering-report emitter passes to F# collection functions to
 * turn IR works, endpoints and JSON timing rows into HTML table rows and horizontal-bar chart
 * data. Stateless ones are shared through a static Instance, while the rest carry the values they
 * need, such as the project IR, a work-to-I/O map and critical-path ID sets, as public fields set
 * by the constructor. Bar data travels as a five-item tuple of ID, start, width, colour and label
 * text. Row renderers HTML-encode each dynamic cell and also fill a data-filter-row attribute from
 * chosen fields.
 */
namespace Melronor.Export.TimingSafetyDiag;

using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using WU = System.Net.WebUtility;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// Projects an input spec to its optional channel; an absent channel comes back as F# None,
    /// which is null when seen from C#.
    /// </summary>
    internal sealed class ChannelOptionSelector : FSharpFunc<AstInputSpec, FSharpOption<string>>
    {
        internal static readonly ChannelOptionSelector Instance = new ChannelOptionSelector();

        internal ChannelOptionSelector()
        {
        }

        public override FSharpOption<string> Invoke(AstInputSpec input) => input.ChannelOpt;
    }

    /// <summary>
    /// Projects an endpoint to its Ref string.
    /// </summary>
    internal sealed class EndpointRefSelector : FSharpFunc<EndpointItem, string>
    {
        internal static readonly EndpointRefSelector Instance = new EndpointRefSelector();

        internal EndpointRefSelector()
        {
        }

        public override string Invoke(EndpointItem endpoint) => endpoint.Ref;
    }

    /// <summary>
    /// Projects an endpoint to its Ref string, the same as EndpointRefSelector.
    /// </summary>
    internal sealed class EndpointRefLookup : FSharpFunc<EndpointItem, string>
    {
        internal static readonly EndpointRefLookup Instance = new EndpointRefLookup();

        internal EndpointRefLookup()
        {
        }

        public override string Invoke(EndpointItem endpoint) => endpoint.Ref;
    }

    internal sealed class ConnectionRowRenderer : FSharpFunc<Tuple<string, string, string, string, string>, string>
    {
        internal static readonly ConnectionRowRenderer Instance = new ConnectionRowRenderer();

        internal ConnectionRowRenderer()
        {
        }

        /// <summary>
        /// Renders a five-column row: the first field as an info pill, the next three as monospaced
        /// cells, and the note as plain text.
        /// </summary>
        public override string Invoke(Tuple<string, string, string, string, string> row)
        {
            string first = row.Item1;
            string second = row.Item2;
            string third = row.Item3;
            string fourth = row.Item4;
            string note = row.Item5;
            // The filter text joins only the first four fields with single spaces, so the note is
            // not part of it; ("A","b","c","d","n") gives "A b c d".
            string filter = WU.HtmlEncode(string.Concat(new[] { first, " ", second, " ", third, " ", fourth }));
            return $"<tr data-filter-row=\"{filter}\"><td><span class=\"pill info\">{WU.HtmlEncode(first)}</span></td><td class=\"mono\">{WU.HtmlEncode(second)}</td><td class=\"mono\">{WU.HtmlEncode(third)}</td><td class=\"mono\">{WU.HtmlEncode(fourth)}</td><td>{WU.HtmlEncode(note)}</td></tr>";
        }
    }

    /// <summary>
    /// Renders one work as a table row, reading the project IR and the work-to-I/O map captured
    /// when the closure was built.
    /// </summary>
    internal sealed class WorkRowRenderer : FSharpFunc<IrWork, string>
    {
        public ControlProjectIr projectIr;
        public FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo;

        internal WorkRowRenderer(ControlProjectIr projectIr, FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo)
        {
            this.projectIr = projectIr;
            this.workIo = workIo;
        }

        public override string Invoke(IrWork w)
        {
            // Role checks run in order: an origin work is ORIGIN_HOMING whatever its system. Under
            // language version "ds2/v2" with a non-empty ActiveSystems list, a work whose system
            // fails the ListContainsValue check is PASSIVE_DEVICE. Everything else is PRODUCTION.
            string role;
            if (w.IsOriginWork)
            {
                role = "ORIGIN_HOMING";
            }
            else if (string.Equals(projectIr.LanguageVersion, "ds2/v2")
                     && !projectIr.ActiveSystems.IsEmpty
                     && !ListContainsValue(w.SystemName, w.SystemName, projectIr.ActiveSystems))
            {
                role = "PASSIVE_DEVICE";
            }
            else
            {
                role = "PRODUCTION";
            }

            // A work with no entry in workIo gets two empty lists, so both I/O cells read
            // "logical/unbound" rather than failing the lookup.
            FSharpOption<Tuple<FSharpList<string>, FSharpList<string>>> found = MapModule.TryFind(w.Id, workIo);
            Tuple<FSharpList<string>, FSharpList<string>> io = found != null
                ? found.Value
                : new Tuple<FSharpList<string>, FSharpList<string>>(FSharpList<string>.Empty, FSharpList<string>.Empty);

            // Item2 of the I/O pair is written before Item1, both in the filter text and in the
            // table columns.
            string secondText = io.Item2.IsEmpty ? "logical/unbound" : string.Join(", ", io.Item2);
            string firstText = io.Item1.IsEmpty ? "logical/unbound" : string.Join(", ", io.Item1);

            // Watchdog and sensing times come from the code generator's helpers rather than from
            // fields on the work, so the report shows the same values those helpers produce.
            int watchdogMs = CodegenEngine.getWorkWatchdogMs(w);
            int sensingMs = CodegenEngine.getWorkSensingMs(w);
            // Filtering matches on qualified ID, role and both I/O texts; policy names and timings
            // are left out of the filter.
            string filter = WU.HtmlEncode(string.Concat(new[] { w.QualifiedId, " ", role, " ", secondText, " ", firstText }));
            return $"<tr data-filter-row=\"{filter}\"><td class=\"mono\">{WU.HtmlEncode(w.QualifiedId)}</td><td><span class=\"pill\">{WU.HtmlEncode(role)}</span></td><td class=\"mono\">{WU.HtmlEncode(w.ActionPolicy.PolicyName)}</td><td class=\"mono\">{WU.HtmlEncode(w.SensingPolicy.PolicyName)}</td><td class=\"mono\">{w.DurationMs}</td><td class=\"mono\">{sensingMs}</td><td class=\"mono\">{watchdogMs}</td><td class=\"mono\">{WU.HtmlEncode(secondText)}</td><td class=\"mono\">{WU.HtmlEncode(firstText)}</td></tr>";
        }
    }

    /// <summary>
    /// Pairs each JSON row with its workId, in the (key, value) shape used to build a map from
    /// rows. A row without workId is keyed by the default passed to jStr.
    /// </summary>
    internal sealed class WorkIdKeyer : FSharpFunc<JsonObject, Tuple<string, JsonObject>>
    {
        internal static readonly WorkIdKeyer Instance = new WorkIdKeyer();

        internal WorkIdKeyer()
        {
        }

        public override Tuple<string, JsonObject> Invoke(JsonObject row) =>
            new Tuple<string, JsonObject>(jStr(row, "workId", ""), row);
    }

    internal sealed class StationDemandLoader : FSharpFunc<JsonObject, Tuple<string, double, int>>
    {
        internal static readonly StationDemandLoader Instance = new StationDemandLoader();

        internal StationDemandLoader()
        {
        }

        /// <summary>
        /// Reads one station record into (ID, demand, count). A missing nominalResourceDemandMs
        /// becomes 0.0, and the count is fixed at 1 for each record.
        /// </summary>
        public override Tuple<string, double, int> Invoke(JsonObject station)
        {
            string stationId = jStr(station, "stationId", "");
            FSharpOption<double> demand = jFloatOpt(station, "nominalResourceDemandMs");
            double demandMs = demand != null ? demand.Value : 0.0;
            return new Tuple<string, double, int>(stationId, demandMs, 1);
        }
    }

    /// <summary>
    /// Two-argument max, in the OptimizedClosures form so that F# folds and reductions can call it
    /// without currying. By Math.Max rules, a NaN on either side gives NaN.
    /// </summary>
    internal sealed class BarWidthAccumulator : OptimizedClosures.FSharpFunc<double, double, double>
    {
        internal static readonly BarWidthAccumulator Instance = new BarWidthAccumulator();

        internal BarWidthAccumulator()
        {
        }

        public override double Invoke(double left, double right) => Math.Max(left, right);
    }

    internal sealed class BarLabelWidthMeasurer : FSharpFunc<Tuple<string, double, double, string, string>, double>
    {
        internal static readonly BarLabelWidthMeasurer Instance = new BarLabelWidthMeasurer();

        internal BarLabelWidthMeasurer()
        {
        }

        /// <summary>
        /// Gives a bar's estimated pixel width from its ID text (Item1) at the 12.0 size passed to
        /// estimateSvgPx, not from the label in Item5.
        /// </summary>
        public override double Invoke(Tuple<string, double, double, string, string> bar) =>
            estimateSvgPx(12.0, bar.Item1);
    }

    /// <summary>
    /// Forwards a string to the wrapped function, so a partly applied curried function can be
    /// handed on as a plain string-to-string function.
    /// </summary>
    internal sealed class PartiallyAppliedStringFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> innerFunction;

        internal PartiallyAppliedStringFunc(FSharpFunc<string, string> innerFunction)
        {
            this.innerFunction = innerFunction;
        }

        public override string Invoke(string value) => innerFunction.Invoke(value);
    }

    internal sealed class IntArgClosure : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> outerFunction;

        internal IntArgClosure(FSharpFunc<int, FSharpFunc<string, string>> outerFunction)
        {
            this.outerFunction = outerFunction;
        }

        /// <summary>
        /// Applies the captured curried function to the int and wraps the result, so
        /// closure.Invoke(3).Invoke("x") gives the same value as outer.Invoke(3).Invoke("x").
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value) =>
            new PartiallyAppliedStringFunc(outerFunction.Invoke(value));
    }

    /// <summary>
    /// Turns a timing row into a bar that starts at esMs and is durationMs wide. Works in the
    /// captured baseline critical set are drawn red, all others blue.
    /// </summary>
    internal sealed class BarMetricsProjector : FSharpFunc<JsonObject, Tuple<string, double, double, string, string>>
    {
        public FSharpSet<string> baseCrit;

        internal BarMetricsProjector(FSharpSet<string> baseCrit)
        {
            this.baseCrit = baseCrit;
        }

        public override Tuple<string, double, double, string, string> Invoke(JsonObject row)
        {
            string workId = jStr(row, "workId", "");
            FSharpOption<double> esOpt = jFloatOpt(row, "esMs");
            // Missing esMs or durationMs is treated as 0.0, so such a row gives a zero-width bar
            // at the origin rather than an error.
            double esMs = esOpt != null ? esOpt.Value : 0.0;
            FSharpOption<double> durationOpt = jFloatOpt(row, "durationMs");
            double durationMs = durationOpt != null ? durationOpt.Value : 0.0;
            bool isCritical = SetModule.Contains(workId, baseCrit);
            string color = isCritical ? "#dc2626" : "#0284c7";
            // "0.###" with the invariant culture keeps '.' as the separator and at most three
            // decimals; durationMs 12.5 and esMs 3 give "12.5 ms (ES 3)", and 1.23456 prints as
            // "1.235".
            string label = $"{durationMs.ToString("0.###", CultureInfo.InvariantCulture)} ms (ES {esMs.ToString("0.###", CultureInfo.InvariantCulture)})";
            return new Tuple<string, double, double, string, string>(workId, esMs, durationMs, color, label);
        }
    }

    /// <summary>
    /// Same two-argument max as BarWidthAccumulator, kept as its own instance.
    /// </summary>
    internal sealed class PeakValueCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
        internal static readonly PeakValueCombiner Instance = new PeakValueCombiner();

        internal PeakValueCombiner()
        {
        }

        public override double Invoke(double left, double right) => Math.Max(left, right);
    }

    internal sealed class StationDemandSelector : FSharpFunc<Tuple<string, double, int>, double>
    {
        internal static readonly StationDemandSelector Instance = new StationDemandSelector();

        internal StationDemandSelector()
        {
        }

        /// <summary>
        /// Selects the demand in milliseconds from a (station, demand, count) tuple.
        /// </summary>
        public override double Invoke(Tuple<string, double, int> station) => station.Item2;
    }

    internal sealed class StationBarBuilder : FSharpFunc<Tuple<string, double, int>, Tuple<string, double, double, string, string>>
    {
        internal static readonly StationBarBuilder Instance = new StationBarBuilder();

        internal StationBarBuilder()
        {
        }

        /// <summary>
        /// Makes a purple station bar that always starts at 0.0 with demand as its width; the label
        /// shows the count as ops, so demand 40.5 with count 1 reads "40.5 ms (1 ops)".
        /// </summary>
        public override Tuple<string, double, double, string, string> Invoke(Tuple<string, double, int> station)
        {
            string stationId = station.Item1;
            double demandMs = station.Item2;
            int ops = station.Item3;
            string label = $"{demandMs.ToString("0.###", CultureInfo.InvariantCulture)} ms ({ops.ToString(CultureInfo.InvariantCulture)} ops)";
            return new Tuple<string, double, double, string, string>(stationId, 0.0, demandMs, "#7c3aed", label);
        }
    }

    internal sealed partial class BaselineIrMapper : FSharpFunc<JsonObject, Tuple<string, double, double, string, string>>
    {
        /// <summary>
        /// Project IR and baseline cycle time captured for the mapper's row-to-bar conversion.
        /// </summary>
        public ControlProjectIr projectIr;
        public double baseCt;

        internal BaselineIrMapper(ControlProjectIr projectIr, double baseCt)
        {
            this.projectIr = projectIr;
            this.baseCt = baseCt;
        }
    }

    internal sealed class BarWidthSelector : FSharpFunc<Tuple<string, double, double, string, string>, double>
    {
        internal static readonly BarWidthSelector Instance = new BarWidthSelector();

        internal BarWidthSelector()
        {
        }

        /// <summary>
        /// Selects a bar's width (Item3), the value a max fold would use to scale bars.
        /// </summary>
        public override double Invoke(Tuple<string, double, double, string, string> bar) => bar.Item3;
    }

    internal sealed class MaxValueCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
        internal static readonly MaxValueCombiner Instance = new MaxValueCombiner();

        internal MaxValueCombiner()
        {
        }

        public override double Invoke(double left, double right) => Math.Max(left, right);
    }

    /// <summary>
    /// Renders a baseline critical-path row and compares it with the best-case schedule, using the
    /// best rows indexed by workId and both critical ID sets.
    /// </summary>
    internal sealed class CriticalPathRowRenderer : FSharpFunc<JsonObject, string>
    {
        public FSharpMap<string, JsonObject> bestById;
        public FSharpSet<string> baseCrit;
        public FSharpSet<string> bestCrit;

        internal CriticalPathRowRenderer(FSharpMap<string, JsonObject> bestById, FSharpSet<string> baseCrit, FSharpSet<string> bestCrit)
        {
            this.bestById = bestById;
            this.baseCrit = baseCrit;
            this.bestCrit = bestCrit;
        }

        public override string Invoke(JsonObject row)
        {
            string workId = jStr(row, "workId", "");
            FSharpOption<JsonObject> best = MapModule.TryFind(workId, bestById);
            bool inBase = SetModule.Contains(workId, baseCrit);
            bool inBest = SetModule.Contains(workId, bestCrit);

            string status;
            string pillClass;
            // Membership in the two sets picks one of four outcomes: in both stays critical
            // (warn), baseline only leaves (good), best only enters (bad), and in neither gets an
            // empty pill class.
            if (inBase)
            {
                if (inBest)
                {
                    status = "STAYS_CRITICAL";
                    pillClass = "warn";
                }
                else
                {
                    status = "LEAVES_CRITICAL";
                    pillClass = "good";
                }
            }
            else if (inBest)
            {
                status = "ENTERS_CRITICAL";
                pillClass = "bad";
            }
            else
            {
                status = "NON_CRITICAL";
                pillClass = "";
            }

            // The one option variable is reused for each metric read; any metric missing from the
            // row prints as 0.
            FSharpOption<double> value = jFloatOpt(row, "durationMs");
            double durationMs = value != null ? value.Value : 0.0;
            value = jFloatOpt(row, "esMs");
            double esMs = value != null ? value.Value : 0.0;
            value = jFloatOpt(row, "efMs");
            double efMs = value != null ? value.Value : 0.0;
            value = jFloatOpt(row, "totalFloatMs");
            double totalFloatMs = value != null ? value.Value : 0.0;
            value = jFloatOpt(row, "freeFloatMs");
            double freeFloatMs = value != null ? value.Value : 0.0;

            // The best duration falls back to the baseline duration when the work has no best row
            // or that row lacks durationMs, so an unmatched work shows the same value twice rather
            // than 0.
            value = best != null ? jFloatOpt(best.Value, "durationMs") : null;
            double bestDurationMs = value != null ? value.Value : durationMs;

            // Only workId and status go into the filter text, so rows can be filtered by
            // transition but not by timing values.
            string filter = WU.HtmlEncode(string.Concat(workId, " ", status));
            CultureInfo inv = CultureInfo.InvariantCulture;
            return $"<tr data-filter-row=\"{filter}\"><td class=\"mono\">{WU.HtmlEncode(workId)}</td><td class=\"mono\">{durationMs.ToString("0.###", inv)}</td><td class=\"mono\">{esMs.ToString("0.###", inv)}</td><td class=\"mono\">{efMs.ToString("0.###", inv)}</td><td class=\"mono\">{totalFloatMs.ToString("0.###", inv)}</td><td class=\"mono\">{freeFloatMs.ToString("0.###", inv)}</td><td class=\"mono\">{bestDurationMs.ToString("0.###", inv)}</td><td><span class=\"pill {pillClass}\">{status}</span></td></tr>";
        }
    }

    internal sealed partial class BaselineCtRowFactory : FSharpFunc<JsonObject, string>
    {
        /// <summary>
        /// Baseline cycle time captured for building the rows this factory emits.
        /// </summary>
        public double baseCt;

        internal BaselineCtRowFactory(double baseCt)
        {
            this.baseCt = baseCt;
        }
    }
}
