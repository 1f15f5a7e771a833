/*
 * Builds the rows of the timing and safety report's HTML tables and CSV exports as F# function
 * objects, which the emitter hands to F# list, map and set operations. The row builders read
 * candidate or work-report JsonObjects, substitute defaults when numeric fields are absent, and
 * format numbers with the invariant culture to at most three decimals. The key selectors turn
 * works and report rows into (id, value) pairs, the shape needed to build id-keyed maps like the
 * ones TimingRatioRowRenderer and CriticalPathCsvRowBuilder look up. Those two compute the same
 * watchdog-to-duration ratio, preferring the best-run duration over the row's own. The remaining
 * closures wrap curried int functions, take the larger of two doubles, or pick a tuple item for
 * aggregation.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    internal sealed partial class BaselineCtRowFactory : FSharpFunc<JsonObject, string>
    {
        /// <summary>
        /// Renders one candidate as an HTML table row of seven cells: id, status pill, before,
        /// after and delta critical-path times, evidence, and a fixed NOT_RUN cell.
        /// </summary>
        public override string Invoke(JsonObject c)
        {
            string id = jStr(c, "id", "");
            string status = jStr(c, "status", "");
            string logical = jStr(c, "logicalConstraints", "");
            // The pill tone depends on status first. VERIFIED is good even if logicalConstraints
            // says REJECTED, and any other status becomes bad on FAILED status or REJECTED logic,
            // otherwise warn.
            string tone;
            if (string.Equals(status, "VERIFIED"))
            {
                tone = "good";
            }
            else if (string.Equals(status, "FAILED") || string.Equals(logical, "REJECTED"))
            {
                tone = "bad";
            }
            else
            {
                tone = "warn";
            }

            FSharpOption<double> before = jFloatOpt(c, "beforeCriticalPathMs");
            // A missing before value falls back to the baseline critical-path time, so the cell is
            // never blank. For example, baseCt 120.5 with no beforeCriticalPathMs shows "120.5".
            string beforeText = (before != null ? before.Value : baseCt).ToString("0.###", CultureInfo.InvariantCulture);
            FSharpOption<double> after = jFloatOpt(c, "afterCriticalPathMs");
            // A missing after value shows a dash rather than zero, so an unevaluated candidate is
            // not mistaken for one that reached 0 ms.
            string afterText = after != null ? after.Value.ToString("0.###", CultureInfo.InvariantCulture) : "—";
            FSharpOption<double> delta = jFloatOpt(c, "deltaMs");
            // A missing delta prints as "0", unlike the after cell.
            string deltaText = (delta != null ? delta.Value : 0d).ToString("0.###", CultureInfo.InvariantCulture);
            // Reasons are joined with "; ". An empty reasons string is what switches the evidence
            // cell to the fixed PASS text below.
            string reasons = string.Join("; ", jStrings(c["rejectedReasons"]));
            string evidence = string.IsNullOrEmpty(reasons)
                ? "물리 하한 및 선후행 제약 충족 (logicalConstraints = PASS)"
                : reasons;
            // The filter key concatenates id, status, logical result and reasons with spaces, so a
            // row filter can match on any of them. It is HTML-encoded because it sits inside a
            // double-quoted attribute.
            string filterKey = WebUtility.HtmlEncode(string.Concat(id, " ", status, " ", logical, " ", reasons));
            // Only the text cells are encoded. beforeText and deltaText come straight from number
            // formatting, and the last cell is the constant NOT_RUN.
            return $"<tr data-filter-row=\"{filterKey}\"><td class=\"mono\">{WebUtility.HtmlEncode(id)}</td><td><span class=\"pill {tone}\">{WebUtility.HtmlEncode(status)}</span></td><td class=\"mono\">{beforeText}</td><td class=\"mono\">{WebUtility.HtmlEncode(afterText)}</td><td class=\"mono\">{deltaText}</td><td>{WebUtility.HtmlEncode(evidence)}</td><td class=\"mono\">NOT_RUN</td></tr>";
        }
    }

    /// <summary>
    /// Pairs each work with its Id so a sequence of works can be turned into an id-keyed map.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairSelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        /// <summary>
        /// The selector holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly WorkIdPairSelector Instance = new WorkIdPairSelector();

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }
    }

    /// <summary>
    /// Renders one work-report row as an HTML row comparing the work's watchdog time against its
    /// duration.
    /// </summary>
    [Serializable]
    internal sealed class TimingRatioRowRenderer : FSharpFunc<JsonObject, string>
    {
        /// <summary>
        /// Best-run report rows keyed by workId. When a work appears here, its durationMs replaces
        /// the row's own duration.
        /// </summary>
        public FSharpMap<string, JsonObject> bestById;
        /// <summary>
        /// Works keyed by Id, used only to look up the watchdog time.
        /// </summary>
        public FSharpMap<string, IrWork> workById;

        internal TimingRatioRowRenderer(FSharpMap<string, JsonObject> bestById, FSharpMap<string, IrWork> workById)
        {
            this.bestById = bestById;
            this.workById = workById;
        }

        public override string Invoke(JsonObject r)
        {
            string workId = jStr(r, "workId", "");
            FSharpOption<JsonObject> best = MapModule.TryFind(workId, bestById);
            // The best-run duration is used only when the work is in bestById and that entry has
            // durationMs. Otherwise the row's own duration is used, and 0 if that is missing too.
            FSharpOption<double> bestDuration = best != null ? jFloatOpt(best.Value, "durationMs") : null;
            FSharpOption<double> ownDurationOpt = jFloatOpt(r, "durationMs");
            double ownDuration = ownDurationOpt != null ? ownDurationOpt.Value : 0d;
            double duration = bestDuration != null ? bestDuration.Value : ownDuration;
            FSharpOption<IrWork> work = MapModule.TryFind(workId, workById);
            // A work absent from workById gets a watchdog of 0, which gives a ratio of 0 and
            // therefore the REVIEW_REQUIRED verdict.
            double watchdog = work != null ? (double)CodegenEngine.getWorkWatchdogMs(work.Value) : 0d;
            // The divisor is clamped to at least 1 ms so zero or tiny durations cannot blow up the
            // ratio. For example, watchdog 300 with duration 150 gives 2.0, while with duration
            // 0.4 it gives 300 / 1 = 300.
            double ratio = watchdog / Math.Max(1d, duration);
            // The verdict boundary is inclusive: a ratio of exactly 1.5 is good. In the bad label,
            // "<" is pre-escaped as &lt; because the string is inserted unencoded.
            string verdict = ratio >= 1.5
                ? "<span class=\"pill good\">>= 1.5x 충족</span>"
                : "<span class=\"pill bad\">REVIEW_REQUIRED (&lt;1.5x)</span>";
            string encodedId = WebUtility.HtmlEncode(workId);
            return $"<tr data-filter-row=\"{encodedId}\"><td class=\"mono\">{encodedId}</td><td class=\"mono\">{duration.ToString("0.###", CultureInfo.InvariantCulture)} ms</td><td class=\"mono\">{watchdog.ToString("0.###", CultureInfo.InvariantCulture)} ms</td><td class=\"mono\">{FormatTwoDecimals(ratio)}x</td><td>{verdict}</td><td class=\"mono\">NOT_RUN</td></tr>";
        }
    }

    /// <summary>
    /// Keys a report row by its workId. Rows without one all get the key "".
    /// </summary>
    [Serializable]
    internal sealed class ReportRowKeySelector : FSharpFunc<JsonObject, Tuple<string, JsonObject>>
    {
        internal static readonly ReportRowKeySelector Instance = new ReportRowKeySelector();

        public override Tuple<string, JsonObject> Invoke(JsonObject r)
        {
            return new Tuple<string, JsonObject>(jStr(r, "workId", ""), r);
        }
    }

    /// <summary>
    /// Turns a station entry into (stationId, nominal demand, 1). Missing demand counts as 0, and
    /// the constant 1 lets a sum over the third items count the stations.
    /// </summary>
    [Serializable]
    internal sealed class StationDemandSelector2 : FSharpFunc<JsonObject, Tuple<string, double, int>>
    {
        internal static readonly StationDemandSelector2 Instance = new StationDemandSelector2();

        public override Tuple<string, double, int> Invoke(JsonObject s)
        {
            string stationId = jStr(s, "stationId", "");
            FSharpOption<double> demand = jFloatOpt(s, "nominalResourceDemandMs");
            return new Tuple<string, double, int>(stationId, demand != null ? demand.Value : 0d, 1);
        }
    }

    /// <summary>
    /// Does the same pairing as WorkIdPairSelector, using a separate singleton.
    /// </summary>
    [Serializable]
    internal sealed class WorkItemKeySelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly WorkItemKeySelector Instance = new WorkItemKeySelector();

        public override Tuple<string, IrWork> Invoke(IrWork wk)
        {
            return new Tuple<string, IrWork>(wk.Id, wk);
        }
    }

    /// <summary>
    /// Builds one critical-path CSV record per work-report row. It uses the same duration and
    /// watchdog rules as TimingRatioRowRenderer and adds how the work's critical status changed
    /// between the baseline and best schedules.
    /// </summary>
    [Serializable]
    internal sealed class CriticalPathCsvRowBuilder : FSharpFunc<JsonObject, FSharpList<string>>
    {
        /// <summary>
        /// Best-run rows by workId, supplying the best duration column.
        /// </summary>
        public FSharpMap<string, JsonObject> bestById;
        /// <summary>
        /// Work ids on the baseline critical path, checked against bestCrit to classify the
        /// transition.
        /// </summary>
        public FSharpSet<string> baseCrit;
        public FSharpSet<string> bestCrit;
        public FSharpMap<string, IrWork> workById;

        internal CriticalPathCsvRowBuilder(FSharpMap<string, JsonObject> bestById, FSharpSet<string> baseCrit, FSharpSet<string> bestCrit, FSharpMap<string, IrWork> workById)
        {
            this.bestById = bestById;
            this.baseCrit = baseCrit;
            this.bestCrit = bestCrit;
            this.workById = workById;
        }

        public override FSharpList<string> Invoke(JsonObject r)
        {
            // Formats a schedule field of this row, printing 0 when the field is absent, so every
            // column always holds a number.
            string Ms(string key)
            {
                FSharpOption<double> value = jFloatOpt(r, key);
                return (value != null ? value.Value : 0d).ToString("0.###", CultureInfo.InvariantCulture);
            }

            string workId = jStr(r, "workId", "");
            FSharpOption<double> ownDurationOpt = jFloatOpt(r, "durationMs");
            double ownDuration = ownDurationOpt != null ? ownDurationOpt.Value : 0d;
            FSharpOption<JsonObject> best = MapModule.TryFind(workId, bestById);
            FSharpOption<double> bestDurationOpt = best != null ? jFloatOpt(best.Value, "durationMs") : null;
            // The best duration falls back to the row's own duration, and the ratio below divides
            // by this value, not by ownDuration.
            double bestDuration = bestDurationOpt != null ? bestDurationOpt.Value : ownDuration;
            FSharpOption<IrWork> work = MapModule.TryFind(workId, workById);
            double watchdog = work != null ? (double)CodegenEngine.getWorkWatchdogMs(work.Value) : 0d;
            // The ratio uses the same 1 ms floor as the HTML renderer, so both outputs agree for
            // the same work.
            double ratio = watchdog / Math.Max(1d, bestDuration);
            bool inBase = SetModule.Contains(workId, baseCrit);
            bool inBest = SetModule.Contains(workId, bestCrit);
            // The transition has four outcomes. Critical in both schedules is STAYS, only in the
            // baseline is LEAVES, only in the best is ENTERS, and in neither is NON_CRITICAL.
            string transition;
            if (inBase)
            {
                transition = inBest ? "STAYS_CRITICAL" : "LEAVES_CRITICAL";
            }
            else if (inBest)
            {
                transition = "ENTERS_CRITICAL";
            }
            else
            {
                transition = "NON_CRITICAL";
            }

            // Column order is fixed at eleven fields: id, own duration, ES, EF, LS, LF, total
            // float, best duration, watchdog, ratio with an "x" suffix, and transition. The header
            // row must list them in this order.
            return ListModule.OfArray(new[]
            {
                workId,
                ownDuration.ToString("0.###", CultureInfo.InvariantCulture),
                Ms("esMs"),
                Ms("efMs"),
                Ms("lsMs"),
                Ms("lfMs"),
                Ms("totalFloatMs"),
                bestDuration.ToString("0.###", CultureInfo.InvariantCulture),
                watchdog.ToString("0.###", CultureInfo.InvariantCulture),
                string.Concat(FormatTwoDecimals(ratio), "x"),
                transition
            });
        }
    }

    /// <summary>
    /// Builds one CSV record per candidate with eight fields. It mirrors BaselineCtRowFactory's
    /// before/after/delta rules but writes plain values with no HTML encoding.
    /// </summary>
    [Serializable]
    internal sealed class ConstraintCsvRowBuilder : FSharpFunc<JsonObject, FSharpList<string>>
    {
        /// <summary>
        /// Baseline critical-path time, printed when a candidate lacks beforeCriticalPathMs.
        /// </summary>
        public double baseCt;

        internal ConstraintCsvRowBuilder(double baseCt)
        {
            this.baseCt = baseCt;
        }

        public override FSharpList<string> Invoke(JsonObject c)
        {
            string reasons = string.Join("; ", jStrings(c["rejectedReasons"]));
            // With no rejection reasons, the evidence comes from the candidate's
            // logicalVerification field rather than the fixed text used in the HTML row.
            string evidence = string.IsNullOrEmpty(reasons) ? jStr(c, "logicalVerification", "") : reasons;
            string id = jStr(c, "id", "");
            string status = jStr(c, "status", "");
            FSharpOption<double> before = jFloatOpt(c, "beforeCriticalPathMs");
            string beforeText = (before != null ? before.Value : baseCt).ToString("0.###", CultureInfo.InvariantCulture);
            FSharpOption<double> after = jFloatOpt(c, "afterCriticalPathMs");
            string afterText = after != null ? after.Value.ToString("0.###", CultureInfo.InvariantCulture) : "—";
            FSharpOption<double> delta = jFloatOpt(c, "deltaMs");
            string deltaText = (delta != null ? delta.Value : 0d).ToString("0.###", CultureInfo.InvariantCulture);
            // The fifth field is always a dash and the last is always NOT_RUN, so each record has
            // the same width as its header whatever the candidate holds.
            return ListModule.OfArray(new[]
            {
                id,
                status,
                beforeText,
                afterText,
                "—",
                deltaText,
                evidence,
                "NOT_RUN"
            });
        }
    }

    /// <summary>
    /// Wraps the int-to-string function produced by the first step of a curried call. Invoke
    /// forwards the second argument to it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureA : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunction;

        internal IntToStringClosureA(FSharpFunc<int, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(int arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the outer curried function to the first int and wraps the resulting function in
    /// IntToStringClosureA. Calling the wrapper with a second int then yields the string.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryClosureA : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> OuterFunction;

        internal IntCurryClosureA(FSharpFunc<int, FSharpFunc<int, string>> outerFunction)
        {
            OuterFunction = outerFunction;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            return new IntToStringClosureA(OuterFunction.Invoke(arg10));
        }
    }

    /// <summary>
    /// Does the same forwarding as IntToStringClosureA, paired with IntCurryClosureB.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureB : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunction;

        internal IntToStringClosureB(FSharpFunc<int, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(int arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the first argument and wraps the result in IntToStringClosureB.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryClosureB : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> OuterFunction;

        internal IntCurryClosureB(FSharpFunc<int, FSharpFunc<int, string>> outerFunction)
        {
            OuterFunction = outerFunction;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            return new IntToStringClosureB(OuterFunction.Invoke(arg10));
        }
    }

    /// <summary>
    /// Forwards the second int to the wrapped function, paired with IntCurryClosureC.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureC : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunction;

        internal IntToStringClosureC(FSharpFunc<int, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(int arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the first argument and wraps the result in IntToStringClosureC.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryClosureC : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> OuterFunction;

        internal IntCurryClosureC(FSharpFunc<int, FSharpFunc<int, string>> outerFunction)
        {
            OuterFunction = outerFunction;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            return new IntToStringClosureC(OuterFunction.Invoke(arg10));
        }
    }

    /// <summary>
    /// Forwards the second int to the wrapped function, paired with IntCurryClosureD.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureD : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunction;

        internal IntToStringClosureD(FSharpFunc<int, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(int arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the first argument and wraps the result in IntToStringClosureD.
    /// </summary>
    [Serializable]
    internal sealed class IntCurryClosureD : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> OuterFunction;

        internal IntCurryClosureD(FSharpFunc<int, FSharpFunc<int, string>> outerFunction)
        {
            OuterFunction = outerFunction;
        }

        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            return new IntToStringClosureD(OuterFunction.Invoke(arg10));
        }
    }

    /// <summary>
    /// A two-argument max built on the optimized closure base, so F# folds and reductions can call
    /// it without currying. Math.Max returns NaN if either input is NaN.
    /// </summary>
    [Serializable]
    internal sealed class MaxOfDoubles : OptimizedClosures.FSharpFunc<double, double, double>
    {
        internal static readonly MaxOfDoubles Instance = new MaxOfDoubles();

        public override double Invoke(double e1, double e2)
        {
            return Math.Max(e1, e2);
        }
    }

    /// <summary>
    /// Extracts the numeric middle value, such as a station's demand from StationDemandSelector2's
    /// tuples.
    /// </summary>
    [Serializable]
    internal sealed class TupleSecondItemSelector : FSharpFunc<Tuple<string, double, int>, double>
    {
        internal static readonly TupleSecondItemSelector Instance = new TupleSecondItemSelector();

        public override double Invoke(Tuple<string, double, int> tupledArg)
        {
            return tupledArg.Item2;
        }
    }

    [Serializable]
    internal sealed partial class IntToStringClosureE : FSharpFunc<int, string>
    {
        /// <summary>
        /// Holds the wrapped int-to-string function this closure forwards to.
        /// </summary>
        public FSharpFunc<int, string> Inner;

        internal IntToStringClosureE(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }
    }
}
