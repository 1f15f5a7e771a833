/*
 * Supplies the F# function objects used to pick out work records and turn them into HTML table
 * rows for the engineering report. Two predicates select records whose status is one of four
 * fault-related values, and one of them also requires membership in a critical-work set. Row
 * renderers build the work, forecast and evidence rows, HTML-encoding every text value before it
 * goes into the markup. The output tuple of ForecastTupleSelector is exactly the input type of
 * ForecastRowFormatter, so the forecast path is select, then format. Stateless functions are
 * shared singletons; WorkRowRenderer2 captures the lookup maps it reads on each call.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    internal sealed partial class FaultStatusPredicate : FSharpFunc<JsonObject, bool>
    {
        internal static readonly EngineeringReportsVisualEmitter.FaultStatusPredicate Shared = new EngineeringReportsVisualEmitter.FaultStatusPredicate();

        /// <summary>
        /// True when the record's status, or "" if absent, is matched against the four values
        /// FAULT_OBSERVED, PRE_FAULT, DRIFT and FAULT_ONLY by ContainsItem; a record with no status
        /// never matches any of them.
        /// </summary>
        public override bool Invoke(JsonObject w)
        {
            string s = jStr(w, "status", "");
            FSharpList<string> list = FSharpList<string>.Cons("FAULT_OBSERVED", FSharpList<string>.Cons("PRE_FAULT", FSharpList<string>.Cons("DRIFT", FSharpList<string>.Cons("FAULT_ONLY", FSharpList<string>.Empty))));
            return ContainsItem<string>(s, s, list);
        }
    }

    internal sealed class CriticalWorkFilter : FSharpFunc<JsonObject, bool>
    {
        /// <summary>
        /// Work ids treated as critical; a record whose workId is absent is looked up as "".
        /// </summary>
        public FSharpSet<string> critSet;

        internal CriticalWorkFilter(FSharpSet<string> critSet)
        {
            this.critSet = critSet;
        }

        /// <summary>
        /// Both conditions must hold: the workId is in critSet, and the status is one of the same
        /// four fault-related values used by FaultStatusPredicate. Records outside the set return
        /// false without their status being read.
        /// </summary>
        public override bool Invoke(JsonObject w)
        {
            if (SetModule.Contains<string>(jStr(w, "workId", ""), this.critSet))
            {
                string text = jStr(w, "status", "");
                FSharpList<string> list = FSharpList<string>.Cons("FAULT_OBSERVED", FSharpList<string>.Cons("PRE_FAULT", FSharpList<string>.Cons("DRIFT", FSharpList<string>.Cons("FAULT_ONLY", FSharpList<string>.Empty))));
                return ContainsEntry<string>(text, text, list);
            }

            return false;
        }
    }

    internal sealed class IntToStringWrapper4 : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringWrapper4(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards the single int argument unchanged to the wrapped function.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    internal sealed class CurriedIntToStringWrapper : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal CurriedIntToStringWrapper(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the wrapped curried function to the first int and wraps the partial result, so
        /// the second int goes through IntToStringWrapper4.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> clo = this.Inner.Invoke(arg10);
            return new EngineeringReportsVisualEmitter.IntToStringWrapper4(clo);
        }
    }

    internal sealed class StringPipeStage : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPipeStage(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards the string argument unchanged to the wrapped function.
        /// </summary>
        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    internal sealed class CurriedStringPipeStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringPipeStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the first string and wraps the resulting one-argument function in
        /// StringPipeStage.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo = this.Inner.Invoke(arg10);
            return new EngineeringReportsVisualEmitter.StringPipeStage(clo);
        }
    }

    internal sealed class MaxCombiner : OptimizedClosures.FSharpFunc<double, double, double>
    {
        internal static readonly EngineeringReportsVisualEmitter.MaxCombiner Shared = new EngineeringReportsVisualEmitter.MaxCombiner();

        /// <summary>
        /// Returns the larger of two values, for use as a fold or reduce combiner.
        /// </summary>
        public override double Invoke(double e1, double e2)
        {
            return Math.Max(e1, e2);
        }
        internal MaxCombiner() { }
    }

    internal sealed class DurationSelector : FSharpFunc<JsonObject, double>
    {
        internal static readonly EngineeringReportsVisualEmitter.DurationSelector Shared = new EngineeringReportsVisualEmitter.DurationSelector();

        /// <summary>
        /// Despite the class name, this reads no duration: it returns estimateSvgPx for 12.0 and
        /// the qualifiedId (default "") after truncateDisplay limits it to 56.
        /// </summary>
        public override double Invoke(JsonObject w)
        {
            return EngineeringReportsVisualEmitter.estimateSvgPx(12d, EngineeringReportsVisualEmitter.truncateDisplay(56, EngineeringReportsVisualEmitter.jStr(w, "qualifiedId", "")));
        }
        internal DurationSelector() { }
    }

    internal sealed class StringPipeStageThree : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPipeStageThree(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg30)
        {
            return this.Inner.Invoke(arg30);
        }
    }

    internal sealed class CurriedStringPipeStageTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringPipeStageTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Middle stage of the three-argument chain: applies the second string and hands the last
        /// step to StringPipeStageThree.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> clo = this.Inner.Invoke(arg20);
            return new EngineeringReportsVisualEmitter.StringPipeStageThree(clo);
        }
    }

    internal sealed class CurriedStringPipeStageThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringPipeStageThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the first of three strings and wraps the rest in CurriedStringPipeStageTwo,
        /// which in turn wraps the final step.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> clo = this.Inner.Invoke(arg10);
            return new EngineeringReportsVisualEmitter.CurriedStringPipeStageTwo(clo);
        }
    }

    internal sealed class StringPipeStageTwo : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringPipeStageTwo(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    internal sealed class CurriedStringPipeStageOne : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStringPipeStageOne(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies the first string and wraps the one-argument remainder in StringPipeStageTwo.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo = this.Inner.Invoke(arg10);
            return new EngineeringReportsVisualEmitter.StringPipeStageTwo(clo);
        }
    }

    internal sealed class WorkRowRenderer2 : FSharpFunc<JsonObject, string>
    {
        /// <summary>
        /// Project model; only LanguageVersion and ActiveSystems are read, to decide the PASSIVE
        /// label.
        /// </summary>
        public ControlProjectIr ProjectIr;

        /// <summary>
        /// Work ids that get the w_crit=1 pill instead of the Float pill.
        /// </summary>
        public FSharpSet<string> critSet;

        /// <summary>
        /// Float per work id, shown in its own column; ids not in the map show an em dash.
        /// </summary>
        public FSharpMap<string, double> floatMap;

        /// <summary>
        /// Passed to GetNominalDisplay together with the record, which supplies the nominal
        /// duration text.
        /// </summary>
        public FSharpMap<string, double> cpmDurMap;

        /// <summary>
        /// Work lookup by id, used to label a row ORIGIN, PASSIVE or PROD.
        /// </summary>
        public FSharpMap<string, IrWork> workById;

        /// <summary>
        /// Scan period used to round p95 up to a whole number of scans.
        /// </summary>
        public double scanMs;

        internal WorkRowRenderer2(ControlProjectIr ir, FSharpSet<string> critSet, FSharpMap<string, double> floatMap, FSharpMap<string, double> cpmDurMap, FSharpMap<string, IrWork> workById, double scanMs)
        {
            this.ProjectIr = ir;
            this.critSet = critSet;
            this.floatMap = floatMap;
            this.cpmDurMap = cpmDurMap;
            this.workById = workById;
            this.scanMs = scanMs;
        }

        /// <summary>
        /// Builds one table row from a work record; each optional numeric field renders as an em
        /// dash when missing instead of failing. The qualifiedId falls back to the workId, and a
        /// missing status counts as NOT_RUN.
        /// </summary>
        public override string Invoke(JsonObject w)
        {
            string text = jStr(w, "workId", "");
            string text2 = jStr(w, "qualifiedId", text);
            string text3 = jStr(w, "status", "NOT_RUN");
            string text6;
            if (string.Equals(text3, "WITHIN_CONFIGURED_THRESHOLDS"))
            {
                text6 = "good";
            }
            else
            {
                // DRIFT is left out on purpose relative to the filters above: a DRIFT status gets
                // the warn class, as do NOT_RUN and any other value not listed here.
                FSharpList<string> list = FSharpList<string>.Cons("FAULT_OBSERVED", FSharpList<string>.Cons("PRE_FAULT", FSharpList<string>.Cons("FAULT_ONLY", FSharpList<string>.Empty)));
                if (ContainsText<string>(text3, text3, list))
                {
                    text6 = "bad";
                }
                else
                {
                    text6 = "warn";
                }
            }

            string text7 = text6;
            // The w_crit pill depends only on critSet membership, not on the status.
            string text8 = (SetModule.Contains<string>(text, this.critSet) ? "<span class=\"pill warn\">w_crit=1</span>" : "<span class=\"pill\">Float</span>");
            FSharpOption<IrWork> val = MapModule.TryFind<string, IrWork>(text, this.workById);
            string text12;
            // Ids absent from workById are labelled PROD rather than skipped.
            if (val == null)
            {
                text12 = "PROD";
            }
            else if (val.Value.IsOriginWork)
            {
                text12 = "ORIGIN";
            }
            else
            {
                string systemName = val.Value.SystemName;
                // PASSIVE needs all three: language version "ds2/v2", a non-empty ActiveSystems
                // list (an empty F# list has a null TailOrNull), and the work's system name not
                // matched in that list. Under any other language version every non-origin work is
                // PROD.
                bool isPassive = string.Equals(this.ProjectIr.LanguageVersion, "ds2/v2") && this.ProjectIr.ActiveSystems.TailOrNull != null && !ContainsMatch<string>(systemName, systemName, this.ProjectIr.ActiveSystems);
                text12 = isPassive ? "PASSIVE" : "PROD";
            }

            FSharpOption<double> s = MapModule.TryFind<string, double>(text, this.floatMap);
            // "0.###" keeps at most three decimals with invariant culture, e.g. 3.14159 gives
            // "3.142" and 2.0 gives "2".
            string text15 = s != null ? s.Value.ToString("0.###", CultureInfo.InvariantCulture) : "—";

            FSharpOption<double> p50 = jFloatOpt(w, "p50Ms");
            string text17 = p50 != null ? FormatOneDecimal(p50.Value) : "—";

            FSharpOption<double> p95 = jFloatOpt(w, "p95Ms");
            string text19 = p95 != null ? FormatOneDecimal(p95.Value) : "—";
            // Rounds p95 up to the next multiple of the scan period, e.g. p95 23.4 with scanMs 10
            // gives ceil(2.34)=3, so "30"; an exact multiple such as 20 stays 20.
            string text21 = p95 != null ? (Math.Ceiling(p95.Value / this.scanMs) * this.scanMs).ToString("0.###", CultureInfo.InvariantCulture) : "—";

            FSharpOption<double> slope = jFloatOpt(w, "slopeMsPerCycle");
            string text23 = slope != null ? FormatTwoDecimals(slope.Value) : "—";

            FSharpOption<double> rSquared = jFloatOpt(w, "rSquared");
            string text25 = rSquared != null ? FormatTwoDecimals(rSquared.Value) : "—";

            FSharpOption<double> remaining = jFloatOpt(w, "remainingUsefulCycles");
            string text27 = remaining != null ? remaining.Value.ToString("0.###", CultureInfo.InvariantCulture) : "—";

            FSharpOption<double> calibrated = jFloatOpt(w, "calibratedDurationMs");
            string text29 = calibrated != null ? calibrated.Value.ToString("0.###", CultureInfo.InvariantCulture) : "—";

            // Missing sample, fault and watchdog counts all display as 0, not as a dash.
            int num = GetJsonInt(w, "sampleCount", 0);
            int num2 = GetJsonInt(w, "faultCount", 0);
            Tuple<double, string> tuple = GetNominalDisplay(this.cpmDurMap, w);
            int num3 = GetJsonInt(w, "watchdogMs", 0);
            // The filter attribute joins qualified id, status and kind label with spaces so one
            // text search matches any of them; encoding keeps quotes and angle brackets from
            // breaking the attribute.
            string text31 = WebUtility.HtmlEncode(text2 + " " + text3 + " " + text12);
            string text32 = WebUtility.HtmlEncode(tuple.Item2);
            // Column order: id, kind and criticality pills, status pill, samples/faults, nominal
            // duration, p50/p95, scan-rounded p95, watchdog, float, slope with R², remaining
            // cycles, calibrated duration.
            return $@"<tr data-filter-row=""{text31}""><td class=""mono"">{WebUtility.HtmlEncode(text2)}</td><td><span class=""pill"">{text12}</span> {text8}</td><td><span class=""pill {text7}"">{WebUtility.HtmlEncode(text3)}</span></td><td class=""mono"">{num} / {num2}</td><td class=""mono"">{text32}</td><td class=""mono"">{text17} / {text19}</td><td class=""mono"">{text21}</td><td class=""mono"">{num3}</td><td class=""mono"">{text15}</td><td class=""mono"">{text23} (R²={text25})</td><td class=""mono"">{text27}</td><td class=""mono"">{text29}</td></tr>";
        }
    }

    internal sealed class ForecastTupleSelector : FSharpFunc<JsonObject, FSharpOption<Tuple<string, double, double>>>
    {
        internal static readonly EngineeringReportsVisualEmitter.ForecastTupleSelector Shared = new EngineeringReportsVisualEmitter.ForecastTupleSelector();

        /// <summary>
        /// Returns Some(qualified id, remaining cycles, slope) only when remainingUsefulCycles is
        /// present; otherwise None (null), so records without a forecast produce no row. A missing
        /// slope becomes 0.0 rather than suppressing the row.
        /// </summary>
        public override FSharpOption<Tuple<string, double, double>> Invoke(JsonObject w)
        {
            FSharpOption<double> val = EngineeringReportsVisualEmitter.jFloatOpt(w, "remainingUsefulCycles");
            if (val != null)
            {
                double value = val.Value;
                string item = EngineeringReportsVisualEmitter.jStr(w, "qualifiedId", "");
                double item2 = value;
                FSharpOption<double> val3 = EngineeringReportsVisualEmitter.jFloatOpt(w, "slopeMsPerCycle");
                double item3 = ((val3 != null) ? val3.Value : 0.0);
                return FSharpOption<Tuple<string, double, double>>.Some(new Tuple<string, double, double>(item, item2, item3));
            }

            return null;
        }
        internal ForecastTupleSelector() { }
    }

    internal sealed class ForecastRowFormatter : FSharpFunc<Tuple<string, double, double>, string>
    {
        internal static readonly EngineeringReportsVisualEmitter.ForecastRowFormatter Shared = new EngineeringReportsVisualEmitter.ForecastRowFormatter();

        public override string Invoke(Tuple<string, double, double> tupledArg)
        {
            string item = tupledArg.Item1;
            double item2 = tupledArg.Item2;
            double item3 = tupledArg.Item3;
            // Slope is printed with a literal "+" prefix, remaining cycles in bold with "0.###"
            // formatting; the last cell states in Korean that the value is a linear screening
            // indicator, not a guarantee of physical lifetime.
            return $@"<tr data-filter-row=""{WebUtility.HtmlEncode(item)}""><td class=""mono"">{WebUtility.HtmlEncode(item)}</td><td class=""mono"">+{EngineeringReportsVisualEmitter.FormatTwoDecimals(item3)} ms/cycle</td><td class=""mono""><strong>{item2.ToString("0.###", CultureInfo.InvariantCulture)} cycles</strong></td><td>선형 스크리닝 지표 (물리 수명 보증 아님)</td></tr>";
        }
        internal ForecastRowFormatter() { }
    }

    internal sealed class EvidenceRowFormatter : FSharpFunc<JsonObject, string>
    {
        internal static readonly EngineeringReportsVisualEmitter.EvidenceRowFormatter Shared = new EngineeringReportsVisualEmitter.EvidenceRowFormatter();

        /// <summary>
        /// One evidence row per record; missing cycle and fault code show 0, missing duration is
        /// formatted as 0.0, and missing id or URI become empty cells.
        /// </summary>
        public override string Invoke(JsonObject o)
        {
            string text = jStr(o, "workId", "");
            string text2 = jStr(o, "evidenceUri", "");
            int num = GetJsonInt(o, "cycle", 0);
            FSharpOption<double> val = jFloatOpt(o, "durationMs");
            double num2 = ((val != null) ? val.Value : 0.0);
            string text3 = FormatTwoDecimals(num2);
            int num3 = GetJsonInt(o, "faultCode", 0);
            // The filter text combines work id and evidence URI so either can be searched.
            string text4 = WebUtility.HtmlEncode(text + " " + text2);
            string text5 = WebUtility.HtmlEncode(text);

            return $@"<tr data-filter-row=""{text4}""><td class=""mono"">{text5}</td><td class=""mono"">{num}</td><td class=""mono"">{text3}</td><td class=""mono"">{num3}</td><td class=""mono"">{WebUtility.HtmlEncode(text2)}</td></tr>";
        }
        internal EvidenceRowFormatter() { }
    }

    internal sealed class CpmRowMapper : FSharpFunc<SharedCpmRow, Tuple<string, double>>
    {
        internal static readonly EngineeringReportsVisualEmitter.CpmRowMapper Shared = new EngineeringReportsVisualEmitter.CpmRowMapper();

        /// <summary>
        /// Reduces a CPM row to a (work id, duration in ms) pair.
        /// </summary>
        public override Tuple<string, double> Invoke(SharedCpmRow r)
        {
            return new Tuple<string, double>(r.WorkId, r.DurationMs);
        }
        internal CpmRowMapper() { }
    }

    internal sealed class WorkToIdPair : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal static readonly EngineeringReportsVisualEmitter.WorkToIdPair Shared = new EngineeringReportsVisualEmitter.WorkToIdPair();

        /// <summary>
        /// Pairs each work with its Id so a sequence of works can be keyed by id.
        /// </summary>
        public override Tuple<string, IrWork> Invoke(IrWork wk)
        {
            return new Tuple<string, IrWork>(wk.Id, wk);
        }
        internal WorkToIdPair() { }
    }

    internal sealed class IntStringPipeStage : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntStringPipeStage(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Passes the int straight through to the wrapped function.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }
}
