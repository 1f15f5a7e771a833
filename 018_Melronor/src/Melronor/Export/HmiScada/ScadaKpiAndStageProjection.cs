/*
 * Builds a static throughput and KPI projection of a control project IR and turns it into JSON.
 * generateScadaAndOeePackageLegacy takes the longest Work as the bottleneck and runs the shared
 * CPM engine. From those it derives cycle time, critical WIP, line balance, an optional
 * theoretical UPH, two ECRS/TOC items and an OPC UA NodeSet XML string. projectWithTelemetry wraps
 * that package with nine KPI records, which hold measured values when a telemetry snapshot is
 * supplied and formula-only placeholders otherwise; telemetryFromJsonObject builds such a snapshot
 * from JSON. toJson flattens the projection, its KPIs and its CPM stage rows into one JsonObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Codegen;

namespace Melronor.Export.HmiScada
{
    public static partial class ScadaKpiAndStageProjection
    {
        /// <summary>
        /// The result depends only on the IR, so calling it twice on the same IR yields the same
        /// package. A Works list with no entries is handled with fixed floors instead of failing.
        /// </summary>
        public static ScadaAndOeePackage generateScadaAndOeePackageLegacy(ControlProjectIr ir)
        {
            // For an F# list, TailOrNull is null only on the empty list, so this tests for no
            // Works. Ties on duration go to the ordinally larger Id. For example, A=300 and B=300
            // picks B.
            var maxWorkOpt = ir.Works.TailOrNull == null ?
                null :
                ir.Works.OrderByDescending(w => w.DurationMs).ThenByDescending(w => w.Id, StringComparer.Ordinal).First();

            // "NONE" and a 10 ms cycle time act as fallbacks when there is no Work. Cycle times
            // below 10 ms are raised to 10, which keeps the later divisions by cLineMs away from
            // zero.
            string bottleneckWorkId = maxWorkOpt != null ? maxWorkOpt.Id : "NONE";
            int cLineMs = maxWorkOpt != null ? Math.Max(10, maxWorkOpt.DurationMs) : 10;

            var cpmResult = SharedCpmEngine.calculateCpmAcyclicFallback(ir);
            bool cyclicFallback = cpmResult.Item2;
            var sharedRows = cpmResult.Item1;

            var stages = new System.Collections.Generic.List<CpmScheduleRow>();
            // Walks the F# list by cons cells. The loop stops on the empty tail, so every row is
            // visited once and in engine order.
            for (var rowList = sharedRows.Rows; rowList.TailOrNull != null; rowList = rowList.TailOrNull)
            {
                var row = rowList.HeadOrDefault;
                // Only the row whose WorkId matches the chosen bottleneck exactly, by ordinal
                // comparison, gets the [BN] tag.
                bool isBottleneckFlag = string.Equals(row.WorkId, bottleneckWorkId);
                // The class is set by an ordinal substring test against five fixed words. Any hit
                // gives "NNVA"; everything else, including an empty id, gives "VA".
                string valClass = row.WorkId.Contains("대기") || row.WorkId.Contains("복귀") || row.WorkId.Contains("클리어") || row.WorkId.Contains("후진") || row.WorkId.Contains("풀림") ? "NNVA" : "VA";
                // Times are rounded to whole milliseconds, and duration is clamped at 0. The
                // critical-path flag is judged on the unrounded float, so a float of 0.4 ms shows
                // as 0 but is not flagged critical.
                stages.Add(new CpmScheduleRow(
                    row.WorkId,
                    Math.Max(0, (int)Math.Round(row.DurationMs)),
                    (int)Math.Round(row.EarliestStartMs),
                    (int)Math.Round(row.EarliestFinishMs),
                    (int)Math.Round(row.LatestStartMs),
                    (int)Math.Round(row.LatestFinishMs),
                    (int)Math.Round(row.TotalFloatMs),
                    row.TotalFloatMs < 0.000001,
                    isBottleneckFlag,
                    isBottleneckFlag ? "[BN]" : "",
                    valClass
                ));
            }

            // With no Works the critical path length is forced to 10 ms, matching the cLineMs
            // floor. Otherwise it is the engine's value, rounded and clamped at 0.
            int criticalPathT0Ms = ir.Works.TailOrNull == null ? 10 : Math.Max(0, (int)Math.Round(sharedRows.CriticalPathMs));

            // An edge counts as a declared production boundary if any of its source or target
            // endpoints has the Exit role. Only then is a theoretical UPH produced.
            bool hasForwardEdge = ir.Edges.Any(e =>
                e.Sources.Any(s => s.Role.Equals(EndpointRole.ExitRole)) ||
                e.Targets.Any(t => t.Role.Equals(EndpointRole.ExitRole)));
            // Critical WIP is the critical path length divided by cycle time. For example, T_0=600
            // ms and C_line=300 ms give 2.00.
            double criticalWip = Math.Round((double)criticalPathT0Ms / cLineMs, 2);
            int resCount = Math.Max(1, ir.Works.Length);
            // The sum is checked, so Work durations whose total exceeds int range throw
            // OverflowException instead of wrapping. Negative durations count as 0.
            int sumWork = ir.Works.Aggregate(0, (acc, w) => checked(acc + Math.Max(0, w.DurationMs)));
            // resCount is at least 1, so an empty Works list cannot divide by zero. For example,
            // durations 100, 200 and 300 give sumWork=600, resCount=3 and C_line=300, so
            // 600/(3*300)*100 = 66.67.
            double lineBalancePct = Math.Round((Math.Max(0, sumWork) / (double)(resCount * cLineMs)) * 100.0, 2);

            FSharpOption<double> takt = null;
            if (hasForwardEdge)
            {
                // 3,600,000 ms per hour divided by cycle time. For example, C_line=300 gives
                // 12000.00 units per hour.
                takt = FSharpOption<double>.Some(Math.Round(3600000.0 / cLineMs, 2));
            }

            // This is the 20% reduction scenario, truncated to an int and floored at 10 ms.
            // C_line=300 gives 240 and 15000.00 UPH. C_line=10 gives 8, which is lifted back to
            // 10, so at the floor no gain is shown.
            int reducedCLineMs = Math.Max(10, (int)(cLineMs * 0.8));
            double improvedThroughput = Math.Round(3600000.0 / reducedCLineMs, 2);
            var sortedWorks = ir.Works.OrderByDescending(w => w.DurationMs).ToList();
            // The next candidate is the second entry by descending duration; ties keep IR order
            // because OrderByDescending is stable. With a single Work the current bottleneck id is
            // reused.
            string nextBottleneckId = sortedWorks.Count > 1 ? sortedWorks[1].Id : bottleneckWorkId;
            // Counts every edge whose Op is not ExplicitReset. The count is used only as text in
            // the rejection item below.
            int mutexCount = ir.Edges.Where(e => !e.Op.Equals(CausalOp.ExplicitReset)).Count();
            int zoneMutexCount = ir.Mutexes.Length;
            string dfsNote = cyclicFallback ? " (회차 시작 기준 DFS 되감기 순환 간선 분리 근사)" : "";
            // Invariant formatting keeps the decimal point as '.' whatever the current culture is.
            // Without an Exit boundary the note states that UPH is not computed.
            string throughputNote = takt != null
                ? FormattableString.Invariant($"이론 상한 {takt.Value:F2} -> {improvedThroughput:F2} UPH (선언 Exit 경계 기준)")
                : "NEEDS_THROUGHPUT_BOUNDARY (생산 Exit 미선언 — UPH 미산출)";

            // Holds exactly one improvement item aimed at the bottleneck. Its texts embed C_line,
            // the reduced C_line, T_0, W_0 and the next-bottleneck candidate computed above.
            var ecrsToc = ListModule.OfSeq(new[] {
                new EcrsTocItem(
                    bottleneckWorkId,
                    $"duration = {cLineMs}ms ([BN] IR Precedence CPM Bottleneck)",
                    "ECRS Simplify / TOC Exploit 대상 (최장 duration Work [BN])",
                    $"{bottleneckWorkId} 구간의 불필요 대기/감속 구간 20% 단축 검토 ({cLineMs}ms -> {reducedCLineMs}ms)",
                    FormattableString.Invariant($"IR Precedence CPM{dfsNote}: TotalFloat=0ms, C_line={cLineMs}ms, T_0={criticalPathT0Ms}ms, W_0={criticalWip:F2}"),
                    "CPM Precedence Forward/Backward Pass; Exit 선언 시 TR 상한 = 3,600,000 / C_line",
                    $"C_line {cLineMs}ms -> {reducedCLineMs}ms (-20.0%); {throughputNote}",
                    $"개선 후 차기 병목(Next [BN]) 후보: {nextBottleneckId}",
                    "액추에이터 물리 최소 동작 시간 및 워치독(W_WD_MS) 하한 여유율 사전 확인 필요",
                    "비병목(TotalFloat > 0) 단축만으로는 임계경로(T_0) 및 C_line 상한이 개선되지 않음",
                    "NOT_RUN (정적 IR Precedence CPM 계산만 수행 — melronor.verify.run 별도 실행 필요)",
                    "THEORETICAL (정적 IR 선행 그래프 및 Work.DurationMs 기준; 실기 분포·신뢰도 미측정)",
                    "Factory Physics CPM (SIL = NOT_ASSESSED)"
                )
            });

            // Holds exactly one rejected option: parallelizing across declared precedence. It
            // quotes the non-reset edge count and the number of zone mutex declarations.
            var tocReject = ListModule.OfSeq(new[] {
                new EcrsTocItem(
                    $"{bottleneckWorkId} 선후행 인과 제약",
                    $"IR 선언 선행 엣지 {mutexCount}건 / 상호배타 {zoneMutexCount}건",
                    "REJECTED (선언된 선후행 제약을 무시한 임의 병렬화 기각)",
                    "선언된 인과 선행(>) 경계를 제거하는 무조건 동시 기동 기각",
                    $"IR Precedence Graph ({mutexCount} non-reset edges, {zoneMutexCount} zone_mutex declarations)",
                    "Precedence Constraint: ES(succ) >= EF(pred)",
                    $"기각 ({bottleneckWorkId} 선후행 제약 무시 시 선언 인과 위배; 잔여 위험 RPN = NOT_ASSESSED)",
                    bottleneckWorkId,
                    "물리적 선후행 및 상호배타 제약 임의 제거 시 설비 동작 충돌 가능성 (위험도 NOT_ASSESSED)",
                    "공정 인과 역전 대신 [BN] 내부 모션 파라미터 및 여유 시간 최적화 검토",
                    "NOT_RUN (정적 선행 그래프 제약 검사 — Type-3 Sandbox / 동적 검증 별도 실행 필요)",
                    "THEORETICAL (IR 선행 그래프 제약 기준; 물리 검증 NOT_RUN)",
                    "MELRONOR Precedence Check (SIL = NOT_ASSESSED)"
                )
            });

            var sb = new System.Text.StringBuilder();
            // AppendLine ends lines with Environment.NewLine. Line endings are normalized to "\n"
            // when the package is built, so the output matches across platforms.
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendLine("<UANodeSet xmlns=\"http://opcfoundation.org/UA/2011/03/UANodeSet.xsd\">");
            for (var wList = ir.Works; wList.TailOrNull != null; wList = wList.TailOrNull)
            {
                var w = wList.HeadOrDefault;
                // The & is escaped first so the entities added by the following replacements are
                // not escaped a second time. The id is then safe inside both attribute values and
                // element text.
                string wId = w.Id.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
                // Emits one Int16 Phase variable per Work in namespace index 2, using a string
                // NodeId built from the Work id.
                sb.AppendLine($"  <UAVariable NodeId=\"ns=2;s={wId}.Phase\" BrowseName=\"2:{wId}_Phase\" DataType=\"Int16\"><DisplayName>{wId} Phase</DisplayName></UAVariable>");
            }
            sb.AppendLine("</UANodeSet>");

            // "SVC-12" becomes the serviceId written by toJson. The four null doubles after the
            // line-balance value carry no computed figures. The text argument records whether an
            // Exit boundary was declared.
            return new ScadaAndOeePackage(
                "SVC-12",
                criticalPathT0Ms,
                cLineMs,
                bottleneckWorkId,
                takt != null ? takt.Value : (double?)null,
                criticalWip,
                lineBalancePct,
                (double?)null,
                (double?)null,
                (double?)null,
                (double?)null,
                hasForwardEdge ? "Exit 경계 선언됨 · 실물 수요/완료 간격 NOT_APPLICABLE (field telemetry required)" : "NEEDS_THROUGHPUT_BOUNDARY (생산 Exit 미선언)",
                ListModule.OfSeq<CpmScheduleRow>(stages),
                ecrsToc,
                tocReject,
                sb.ToString().Replace("\r\n", "\n")
            );
        }

        /// <summary>
        /// Picks the UPH record from four outcomes, checked in order. Without telemetry it gives
        /// the theoretical upper bound or a missing-boundary placeholder. With telemetry it gives
        /// the observed value, or INSUFFICIENT_DATA when a boundary or completed products exist but
        /// no usable observation does, or otherwise the missing-boundary placeholder.
        /// </summary>
        internal static KpiNodeSpec uphKpiSpec(
            ScadaAndOeePackage legacy,
            FSharpOption<ScadaTelemetrySnapshot> tmOpt)
        {
            // A null F# option is None. This branch never reads telemetry fields.
            if (tmOpt == null) {
                // throughputPerHour is set only when an Exit-role edge was found, so this value is
                // the theoretical 3600000 / C_line bound.
                if (legacy.throughputPerHour != null) {
                    return new KpiNodeSpec(
                        "UPH_SteadyState",
                        "units/h",
                        $"3600000 / C_line_ms (declared Exit boundary upper bound)",
                        "THEORETICAL_MODEL",
                        FSharpOption<double>.Some(legacy.throughputPerHour.Value),
                        "THEORETICAL_MODEL",
                        "THEORETICAL_BOTTLENECK_UPPER_BOUND",
                        "DECLARED_EXIT",
                        "STATIC_IR_NO_RUNTIME_EXIT_INTERVALS"
                    );
                }
                return new KpiNodeSpec(
                    "UPH_SteadyState",
                    "units/h",
                    "3600000 / mean(delta_t_exit_ms) — requires declared Exit boundary",
                    "NEEDS_THROUGHPUT_BOUNDARY",
                    null,
                    "THEORETICAL_MODEL",
                    "NEEDS_THROUGHPUT_BOUNDARY",
                    "UNDECLARED_NO_EXIT",
                    "NONE"
                );
            }
            var tm = tmOpt.Value;
            // A blank provenance in the snapshot falls back to MEASURED_SHADOW, the same default
            // used in kpiNodesWithTelemetry and projectWithTelemetry.
            string prov = string.IsNullOrWhiteSpace(tm.metricProvenance) ? "MEASURED_SHADOW" : tm.metricProvenance;
            // A NaN or infinite observed UPH is treated as absent and falls through to the
            // branches below. A finite value is kept, rounded to 4 decimals.
            if (tm.observedUph != null && double.IsFinite(tm.observedUph.Value))
            {
                double obs = tm.observedUph.Value;
                return new KpiNodeSpec(
                    "UPH_SteadyState",
                    "units/h",
                    "Observed completed Exit intervals per hour",
                    "MEASURED",
                    FSharpOption<double>.Some(Math.Round(obs, 4)),
                    prov,
                    "OBSERVED_EXIT_INTERVALS",
                    "DECLARED_EXIT",
                    "TELEMETRY_WINDOW"
                );
            }
            // Telemetry exists but gives no usable UPH even though throughput could be expected.
            // The record carries no value, and its sample tag says the window held fewer than two
            // exits.
            if (legacy.throughputPerHour != null || tm.completedProductCount > 0)
            {
                return new KpiNodeSpec(
                    "UPH_SteadyState",
                    "units/h",
                    "Observed completed Exit intervals per hour",
                    "INSUFFICIENT_DATA",
                    null,
                    prov,
                    "OBSERVED_EXIT_INTERVALS",
                    "DECLARED_EXIT",
                    "TELEMETRY_WINDOW_LT_2_EXITS"
                );
            }
            return new KpiNodeSpec(
                "UPH_SteadyState",
                "units/h",
                "3600000 / mean(delta_t_exit_ms) — requires declared Exit boundary",
                "NEEDS_THROUGHPUT_BOUNDARY",
                null,
                "THEORETICAL_MODEL",
                "NEEDS_THROUGHPUT_BOUNDARY",
                "UNDECLARED_NO_EXIT",
                "NONE"
            );
        }

        /// <summary>
        /// Turns one telemetry metric into a KPI record. Only finite values are kept, rounded to 4
        /// decimals.
        /// </summary>
        /// <summary>
        /// A reliability KPI without telemetry: formula and unit only, no value, NOT_APPLICABLE
        /// under the theoretical model.
        /// </summary>
        internal static KpiNodeSpec BuildTheoreticalKpi(string name, string unit, string formula)
        {
            // Every field except name, unit and formula is fixed, so all eight reliability
            // placeholders differ only in those three.
            return new KpiNodeSpec(
                name,
                unit,
                formula,
                "NOT_APPLICABLE",
                null,
                "THEORETICAL_MODEL",
                "NEEDS_FIELD_TELEMETRY",
                "NO_TELEMETRY_WINDOW",
                "NONE"
            );
        }

        /// <summary>
        /// A non-finite value is rejected here even though telemetryFromJsonObject already filters
        /// non-finite numbers, so snapshots built elsewhere are covered too. prov and sampleDesc
        /// are copied into both outcomes.
        /// </summary>
        internal static KpiNodeSpec BuildMeasuredKpi(
            string prov,
            string sampleDesc,
            string name,
            string unit,
            string formula,
            FSharpOption<double> vOpt)
        {
            // For a value such as 97.123456 the stored value is 97.1235, tagged MEASURED.
            if (vOpt != null && double.IsFinite(vOpt.Value))
            {
                double v = vOpt.Value;
                return new KpiNodeSpec(
                    name,
                    unit,
                    formula,
                    "MEASURED",
                    FSharpOption<double>.Some(Math.Round(v, 4)),
                    prov,
                    "TELEMETRY_DENOMINATOR_VERIFIED",
                    "TELEMETRY_LOADING_WINDOW",
                    sampleDesc
                );
            }
            // A missing or non-finite metric becomes NOT_APPLICABLE with no value. The provenance
            // and sample description of the window are still kept.
            return new KpiNodeSpec(
                name,
                unit,
                formula,
                "NOT_APPLICABLE",
                null,
                prov,
                "ZERO_OR_MISSING_DENOMINATOR",
                "TELEMETRY_LOADING_WINDOW",
                sampleDesc
            );
        }

        /// <summary>
        /// Always returns nine records, with UPH first and the same names in the same order in both
        /// branches. metricsObject keys them by name, so the names must stay unique or a later
        /// record overwrites an earlier one.
        /// </summary>
        public static FSharpList<KpiNodeSpec> kpiNodesWithTelemetry(
            ScadaAndOeePackage legacy,
            FSharpOption<ScadaTelemetrySnapshot> telemetryOpt)
        {
            var uph = uphKpiSpec(legacy, telemetryOpt);
            if (telemetryOpt == null) {
                return ListModule.OfSeq(new[] {
                    uph,
                    BuildTheoreticalKpi("MTBF_Sec", "s", "T_op / N_fail"),
                    BuildTheoreticalKpi("MTTR_Sec", "s", "T_repair / N_fail"),
                    BuildTheoreticalKpi("EquipmentUtilization_Pct", "%", "T_op / T_load * 100"),
                    BuildTheoreticalKpi("PlannedAvailability_Pct", "%", "(T_load - T_pm) / T_load * 100"),
                    BuildTheoreticalKpi("TimeAvailability_Pct", "%", "T_op / (T_op + T_repair) * 100"),
                    BuildTheoreticalKpi("FailureIntensity_Pct", "%", "N_fail / T_op * 100"),
                    BuildTheoreticalKpi("PerformanceEfficiency_Pct", "%", "T_std * N_prod / T_op * 100"),
                    BuildTheoreticalKpi("GoodQualityRate_Pct", "%", "N_good / N_prod * 100")
                });
            }
            var tm = telemetryOpt.Value;
            string prov = string.IsNullOrWhiteSpace(tm.metricProvenance) ? "MEASURED_SHADOW" : tm.metricProvenance;
            // Every measured KPI shares one sample string describing the telemetry window. For
            // example: "loadingMs=3600000,operatingMs=3000000,failures=2,completed=120".
            string sampleDesc = $"loadingMs={tm.loadingTimeMs},operatingMs={tm.operatingTimeMs},failures={tm.failureCount},completed={tm.completedProductCount}";
            return ListModule.OfSeq(new[] {
                uph,
                BuildMeasuredKpi(prov, sampleDesc, "MTBF_Sec", "s", "T_op / N_fail", tm.mtbfSec),
                BuildMeasuredKpi(prov, sampleDesc, "MTTR_Sec", "s", "T_repair / N_fail", tm.mttrSec),
                BuildMeasuredKpi(prov, sampleDesc, "EquipmentUtilization_Pct", "%", "T_op / T_load * 100", tm.equipmentUtilizationPct),
                BuildMeasuredKpi(prov, sampleDesc, "PlannedAvailability_Pct", "%", "(T_load - T_pm) / T_load * 100", tm.plannedAvailabilityPct),
                BuildMeasuredKpi(prov, sampleDesc, "TimeAvailability_Pct", "%", "T_op / (T_op + T_repair) * 100", tm.timeAvailabilityPct),
                BuildMeasuredKpi(prov, sampleDesc, "FailureIntensity_Pct", "%", "N_fail / T_op * 100", tm.failureIntensityPct),
                BuildMeasuredKpi(prov, sampleDesc, "PerformanceEfficiency_Pct", "%", "T_std * N_prod / T_op * 100", tm.performanceEfficiencyPct),
                BuildMeasuredKpi(prov, sampleDesc, "GoodQualityRate_Pct", "%", "N_good / N_prod * 100", tm.goodQualityRatePct)
            });
        }

        /// <summary>
        /// A missing key, a JSON null, or a value that GetValue cannot convert to long (such as a
        /// string, a fraction or a nested object) all read as 0. Absent counters therefore cannot
        /// be told apart from zero.
        /// </summary>
        internal static long ReadJsonLong(JsonObject? o, string k) {
            if (o != null && o.ContainsKey(k) && o[k] != null) {
                try { return o[k]!.GetValue<long>(); } catch { return 0L; }
            }
            return 0L;
        }

        /// <summary>
        /// Same rules as ReadJsonLong, but for int. A number outside int range also throws inside
        /// GetValue and reads as 0.
        /// </summary>
        internal static int ReadJsonInt(JsonObject? o, string k) {
            if (o != null && o.ContainsKey(k) && o[k] != null) {
                try { return o[k]!.GetValue<int>(); } catch { return 0; }
            }
            return 0;
        }

        /// <summary>
        /// Returns None (null) for a missing key, a wrong type or a non-finite number. Otherwise it
        /// returns Some of the raw value, without rounding.
        /// </summary>
        internal static FSharpOption<double> ReadJsonFiniteDouble(JsonObject? o, string k) {
            if (o != null && o.ContainsKey(k) && o[k] != null) {
                try {
                    var d = o[k]!.GetValue<double>();
                    return double.IsFinite(d) ? FSharpOption<double>.Some(d) : null;
                } catch { return null; }
            }
            return null;
        }

        /// <summary>
        /// Takes the key first and the object second, the reverse of the other readers. A missing
        /// key, a null object or a non-string node gives "", which callers treat as blank.
        /// </summary>
        internal static string ReadJsonString(string k, JsonObject? src) {
            if (src != null && src.ContainsKey(k) && src[k] != null) {
                try { return src[k]!.GetValue<string>(); } catch { return ""; }
            }
            return "";
        }

        /// <summary>
        /// Never throws on shape problems: a null object or missing fields yield zeros, empty
        /// options and a provenance derived from the execution context.
        /// </summary>
        public static ScadaTelemetrySnapshot telemetryFromJsonObject(JsonObject? o)
        {
            string prov = ReadJsonString("metricProvenance", o);
            JsonObject? exec = null;
            // executionContext is used only when it is a JSON object. Any other node type leaves
            // exec null, so evidence class and mode both read as "".
            if (o != null && o.ContainsKey("executionContext") && o["executionContext"] is JsonObject ctx) {
                exec = ctx;
            }
            // Trimming and upper-casing make the checks below case-insensitive, so " sils "
            // matches "SILS".
            string evClass = ReadJsonString("evidenceClass", exec).Trim().ToUpperInvariant();
            string mode = ReadJsonString("executionMode", exec).Trim().ToUpperInvariant();
            if (string.IsNullOrWhiteSpace(prov)) {
                // An explicit metricProvenance always wins. Only when it is blank does a model
                // evidence class or one of four simulation modes select MODEL_SIMULATION; anything
                // else, including no context at all, selects MEASURED_SHADOW.
                prov = (evClass == "MODEL" || mode == "MILS_MODEL" || mode == "SILS_MODEL_PLANT" ||
                        mode == "DS_SILS" || mode == "SILS") ? "MODEL_SIMULATION" : "MEASURED_SHADOW";
            } else {
                prov = prov.Trim();
            }
            long loading = ReadJsonLong(o, "loadingTimeMs");
            long operating = ReadJsonLong(o, "operatingTimeMs");
            long repair = ReadJsonLong(o, "repairTimeMs");
            int fails = ReadJsonInt(o, "failureCount");
            int completed = ReadJsonInt(o, "completedProductCount");
            int good = ReadJsonInt(o, "goodProductCount");
            var mtbfOpt = ReadJsonFiniteDouble(o, "mtbfSec");
            var mttrOpt = ReadJsonFiniteDouble(o, "mttrSec");
            var eqOpt = ReadJsonFiniteDouble(o, "equipmentUtilizationPct");
            var pavOpt = ReadJsonFiniteDouble(o, "plannedAvailabilityPct");
            var tavOpt = ReadJsonFiniteDouble(o, "timeAvailabilityPct");
            var fiOpt = ReadJsonFiniteDouble(o, "failureIntensityPct");
            var peOpt = ReadJsonFiniteDouble(o, "performanceEfficiencyPct");
            var gqOpt = ReadJsonFiniteDouble(o, "goodQualityRatePct");
            var upOpt = ReadJsonFiniteDouble(o, "observedUph");
            FSharpOption<string> relRaw = null;
            // reliabilityV2 is kept only when it is a JSON object, stored as its serialized text.
            // toJson parses it back. Any other node type is dropped.
            if (o != null && o.ContainsKey("reliabilityV2") && o["reliabilityV2"] is JsonObject rv) {
                relRaw = FSharpOption<string>.Some(rv.ToJsonString());
            }
            return new ScadaTelemetrySnapshot(
                prov,
                loading,
                operating,
                repair,
                fails,
                completed,
                good,
                mtbfOpt,
                mttrOpt,
                eqOpt,
                pavOpt,
                tavOpt,
                fiOpt,
                peOpt,
                gqOpt,
                upOpt,
                relRaw
            );
        }

        /// <summary>
        /// Recomputes the static package from the IR on every call and pairs it with the
        /// telemetry-driven KPIs and the package's CPM table.
        /// </summary>
        public static ScadaKpiProjection projectWithTelemetry(
            ControlProjectIr ir,
            FSharpOption<ScadaTelemetrySnapshot> telemetryOpt)
        {
            var legacy = generateScadaAndOeePackageLegacy(ir);
            string schema = "melronor-scada-kpi-projection/1";
            // The overall provenance counts as measured only when telemetry is present and its
            // loading time is positive. A snapshot with zero loading time still feeds the per-KPI
            // records, but the projection is labeled THEORETICAL_MODEL.
            string prov = telemetryOpt != null && telemetryOpt.Value.loadingTimeMs > 0L
                ? (string.IsNullOrWhiteSpace(telemetryOpt.Value.metricProvenance) ? "MEASURED_SHADOW" : telemetryOpt.Value.metricProvenance)
                : "THEORETICAL_MODEL";
            var kpis = kpiNodesWithTelemetry(legacy, telemetryOpt);
            var stg = legacy.cpmTable;
            // Without telemetry the raw reliability JSON is None, which toJson writes as a null
            // reliabilityV2 field.
            FSharpOption<string>? raw = telemetryOpt != null ? telemetryOpt.Value.reliabilityV2Raw : null;
            return new ScadaKpiProjection(
                schema,
                legacy,
                prov,
                kpis,
                stg,
                raw
            );
        }

        /// <summary>
        /// Each Cons prepends to the list built inside it, so the fields appear in the order
        /// written here, ending at the empty list. Times are the whole-millisecond values rounded
        /// during package generation.
        /// </summary>
        internal static JsonObject cpmRowJson(CpmScheduleRow row)
        {
            return HmiScadaCommon.jsonObject(
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("workId", (JsonNode)HmiScadaCommon.textNode(row.workId)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("durationMs", (JsonNode)JsonValue.Create(row.durationMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("esMs", (JsonNode)JsonValue.Create(row.esMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("efMs", (JsonNode)JsonValue.Create(row.efMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("lsMs", (JsonNode)JsonValue.Create(row.lsMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("lfMs", (JsonNode)JsonValue.Create(row.lfMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("totalFloatMs", (JsonNode)JsonValue.Create(row.totalFloatMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("isCriticalPath", (JsonNode)JsonValue.Create(row.isCriticalPath)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("isBottleneck", (JsonNode)JsonValue.Create(row.isBottleneck)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("bottleneckTag", (JsonNode)HmiScadaCommon.textNode(row.bottleneckTag)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("valueClass", (JsonNode)HmiScadaCommon.textNode(row.valueClass)), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))))
            );
        }

        /// <summary>
        /// JSON has no literal for NaN or infinity. Such values, and a missing value, become a JSON
        /// null instead of a number.
        /// </summary>
        internal static JsonNode? nullableRealNode(double? value)
        {
            return value.HasValue && double.IsFinite(value.Value) ? JsonValue.Create(value.Value) : null;
        }

        /// <summary>
        /// The value field becomes JSON null when the option is None. Values that are present were
        /// already rounded and checked for finiteness when the record was built.
        /// </summary>
        internal static JsonObject kpiJson(KpiNodeSpec kpi)
        {
            return HmiScadaCommon.jsonObject(
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("name", (JsonNode)HmiScadaCommon.textNode(kpi.name)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("unit", (JsonNode)HmiScadaCommon.textNode(kpi.unit)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("formula", (JsonNode)HmiScadaCommon.textNode(kpi.formula)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("status", (JsonNode)HmiScadaCommon.textNode(kpi.status)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("value", (JsonNode)(kpi.valueOpt != null ? JsonValue.Create(kpi.valueOpt.Value) : null)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("provenance", (JsonNode)HmiScadaCommon.textNode(kpi.provenance)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("computation_method", (JsonNode)HmiScadaCommon.textNode(kpi.computationMethod)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("boundary", (JsonNode)HmiScadaCommon.textNode(kpi.boundary)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("sample", (JsonNode)HmiScadaCommon.textNode(kpi.sample)),
                FSharpList<Tuple<string, JsonNode>>.Empty)))))))))
            );
        }

        /// <summary>
        /// Builds a name-keyed view of the same records that toJson also emits as an ordered array.
        /// Assigning by indexer means a repeated name keeps only its last record.
        /// </summary>
        internal static JsonObject metricsObject(FSharpList<KpiNodeSpec> kpis)
        {
            var node = new JsonObject();
            for (var kpiList = kpis; kpiList.TailOrNull != null; kpiList = kpiList.TailOrNull)
            {
                var kpi = kpiList.HeadOrDefault;
                node[kpi.name] = kpiJson(kpi);
            }
            return node;
        }

        public static JsonObject toJson(ScadaKpiProjection projection)
        {
            var legacy = projection.legacy;
            // Ordinal comparison against exactly two labels. Any other provenance, including a
            // custom one taken from telemetry, is reported as MEASURED field telemetry.
            string baseFacts = string.Equals(projection.metricProvenance, "THEORETICAL_MODEL") ||
                               string.Equals(projection.metricProvenance, "MODEL_SIMULATION")
                ? "NOT_AVAILABLE"
                : "MEASURED";
            JsonNode? relv = null;
            // The stored text is parsed back into a node. Blank text or text that fails to parse
            // leaves reliabilityV2 as JSON null rather than failing the export.
            if (projection.reliabilityV2Raw != null) {
                var raw = projection.reliabilityV2Raw.Value;
                if (!string.IsNullOrWhiteSpace(raw)) {
                    try { relv = JsonNode.Parse(raw); } catch { relv = null; }
                }
            }
            // The fixed labels (definition versions, physicalAcceptance NOT_RUN, cpmModel) are
            // constants independent of the IR. The KPI list is serialized twice: once as the
            // ordered "kpis" array and once as the "metrics" object keyed by name.
            return HmiScadaCommon.jsonObject(
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("schema", (JsonNode)HmiScadaCommon.textNode(projection.schema)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("serviceId", (JsonNode)HmiScadaCommon.textNode(legacy.serviceId)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("legacyDefinitionVersion", (JsonNode)HmiScadaCommon.textNode("LEGACY_GOING_FAILCOUNT/1")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("reliabilityDefinitionVersion", (JsonNode)HmiScadaCommon.textNode("ASSET_RELIABILITY/2")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("metricProvenance", (JsonNode)HmiScadaCommon.textNode(projection.metricProvenance)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("physicalAcceptance", (JsonNode)HmiScadaCommon.textNode("NOT_RUN")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("fieldTelemetry", (JsonNode)HmiScadaCommon.textNode(baseFacts)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("criticalPathT0Ms", (JsonNode)JsonValue.Create(legacy.criticalPathT0Ms)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("bottleneckCycleTimeMs", (JsonNode)JsonValue.Create(legacy.bottleneckCycleTimeMs)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("bottleneckWorkId", (JsonNode)HmiScadaCommon.textNode(legacy.bottleneckWorkId)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("throughputPerHour", nullableRealNode(legacy.throughputPerHour)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("throughputStatus", (JsonNode)HmiScadaCommon.textNode(legacy.throughputPerHour != null ? "THEORETICAL_EXIT_BOUNDARY" : "NEEDS_THROUGHPUT_BOUNDARY")),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("criticalWipW0", (JsonNode)JsonValue.Create(legacy.criticalWipW0)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("taktTime", (JsonNode)HmiScadaCommon.textNode(legacy.taktTime)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("designHeuristics", (JsonNode)HmiScadaCommon.jsonObject(
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("status", (JsonNode)HmiScadaCommon.textNode("DESIGN_HEURISTIC_NOT_MEASURED")),
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("lineBalanceEfficiencyPct", (JsonNode)JsonValue.Create(legacy.lineBalanceEfficiencyPct)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("availabilityPct", nullableRealNode(legacy.availabilityPct)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("performancePct", nullableRealNode(legacy.performancePct)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("qualityPct", nullableRealNode(legacy.qualityPct)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("oeePct", nullableRealNode(legacy.oeePct)), FSharpList<Tuple<string, JsonNode>>.Empty)))))))),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("kpis", (JsonNode)HmiScadaCommon.objectArray(
                    ListModule.Map(FSharpFunc<KpiNodeSpec, JsonObject>.FromConverter(kpiJson), projection.kpis)
                )),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("metrics", (JsonNode)metricsObject(projection.kpis)),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("reliabilityV2", relv),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("stages", (JsonNode)HmiScadaCommon.objectArray(
                    ListModule.Map(FSharpFunc<CpmScheduleRow, JsonObject>.FromConverter(cpmRowJson), projection.stages)
                )),
                FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("cpmModel", (JsonNode)HmiScadaCommon.textNode("IR_PRECEDENCE_CPM")),
                FSharpList<Tuple<string, JsonNode>>.Empty))))))))))))))))))))
            );
        }
    }
}
