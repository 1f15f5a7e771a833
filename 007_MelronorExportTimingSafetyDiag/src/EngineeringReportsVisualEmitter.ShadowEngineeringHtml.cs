/*
 * Builds an HTML shadow-duration diagnostics dashboard from a project IR and a JSON diagnostic
 * report, and defines small lookup helpers. shadowEngineeringHtml reads thresholds and per-work
 * rows from the report. It runs a critical-path analysis on the IR to get the critical works and
 * their float and p50 values. It then builds four summary tiles and four sections and passes them
 * to renderEngineeringHtmlShell in a fixed order. agt chooses the nominal duration shown for one
 * work row, preferring the report's value over a map lookup, while agu and agv are identical
 * linear membership tests over an F# string list.
 */
namespace Melronor.Export.TimingSafetyDiag {
  using System;
  using System.Text.Json.Nodes;
  using System.Globalization;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Melronor.Export.Abstractions;
  using Melronor.Ir;

  public static partial class EngineeringReportsVisualEmitter {
    /// <summary>
    /// SVC-18: Shadow Duration Diagnostics engineering dashboard.
    /// </summary>
    public static string shadowEngineeringHtml(ControlProjectIr ir, JsonObject _options, JsonObject report, string sealDigest) {
      // A report without evidenceClass is shown as NOT_RUN, which the status tile then marks with
      // the "warn" severity.
      string evidenceClass = jStr(report, "evidenceClass", "NOT_RUN");
      // driftThreshold is a ratio; when it is absent the fallback is 0.15, which becomes 15 after
      // the multiplication below and appears as the drift percentage in the work tile caption.
      double threshold = ((FSharpOption<double>)jFloatOpt(report, "driftThreshold") == null) ? 0.15d : ((FSharpOption<double>)jFloatOpt(report, "driftThreshold")).Value;
      double driftThreshPct = threshold * 100d;
      // preFaultRatio defaults to 0.85, giving 85 as the pre-fault percentage used in the tile
      // caption, the bullet chart and its label.
      double preRatio = ((FSharpOption<double>)jFloatOpt(report, "preFaultRatio") == null) ? 0.85d : ((FSharpOption<double>)jFloatOpt(report, "preFaultRatio")).Value;
      double preFaultPct = preRatio * 100d;
      // One JSON object per diagnosed work; these rows drive the summary table, both drift counts,
      // the bullet chart and the RUC selection.
      FSharpList<JsonObject> trackRows = jObjs(report["works"]);
      // Every raw observation is counted in the work tile, but the ledger section renders only the
      // first 300, so a report with 1000 observations shows 1000 in the tile and 300 ledger rows.
      FSharpList<JsonObject> rawObs = jObjs(report["rawObservations"]);
      // A failed critical-path analysis is not fatal: cpm becomes None, the critical set and the
      // float and duration maps are empty, every work is treated as off the critical path and
      // nominal values come only from the report rows.
      FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>> cpmResult = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
      FSharpOption<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis> cpm = cpmResult.IsError ? null : FSharpOption<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis>.Some(cpmResult.ResultValue);
      // The null from a failed analysis falls through ?? to an empty set, so CriticalWorkFilter
      // and WorkRowRenderer2 always receive a set rather than null.
      FSharpSet<string> critSet = ((cpm != null) ? new FSharpSet<string>(cpm.Value.Cpm2.CriticalWorkIds) : null) ?? SetModule.Empty<string>();
      // Float per work id, produced by CpmFloatRowMapper from each CPM row and passed to the
      // summary row renderer.
      FSharpMap<string, double> cpmFloatMap = (cpm != null) ? MapModule.OfList<string, double>(ListModule.Map<SharedCpmRow, Tuple<string, double>>((FSharpFunc<SharedCpmRow, Tuple<string, double>>)CpmFloatRowMapper.Instance, cpm.Value.Cpm2.Rows)) : MapModule.Empty<string, double>();
      // p50 duration per work id from the same CPM rows; used by both the summary table and the
      // bullet chart.
      FSharpMap<string, double> cpmP50Map = (cpm != null) ? MapModule.OfList<string, double>(ListModule.Map<SharedCpmRow, Tuple<string, double>>((FSharpFunc<SharedCpmRow, Tuple<string, double>>)CpmP50RowMapper.Instance, cpm.Value.Cpm2.Rows)) : MapModule.Empty<string, double>();
      // Lets the summary renderer look up IR work definitions by the key that IrWorkKeyMapper
      // produces.
      FSharpMap<string, IrWork> irWorksMap = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>((FSharpFunc<IrWork, Tuple<string, IrWork>>)IrWorkKeyMapper.Instance, ir.Works));
      double iv = ir.ScanPeriodMs;
      // Clamps the scan period to at least 1 ms: 0 or 0.5 becomes 1 and 10 stays 10. NaN also
      // becomes 1 because the comparison with it is false.
      double scanMs = ((1 <= iv) ? iv : 1);
      // Counts the rows that FaultStatusPredicate accepts; any nonzero count turns the drift tile
      // to "bad", zero keeps it "good".
      int driftCount = ListModule.Filter<JsonObject>((FSharpFunc<JsonObject, bool>)FaultStatusPredicate.Shared, trackRows).Length;
      int critDriftCount = ListModule.Filter<JsonObject>((FSharpFunc<JsonObject, bool>)new CriticalWorkFilter(critSet), trackRows).Length;

      var tsOr = "증거 등급 (Evidence Class)";
      var tsPc = evidenceClass;
      // Only the exact, case-sensitive value MEASURED_SOURCE_BOUND earns the "good" severity.
      // FIXTURE and every other value get "warn", each with its own caption.
      var tsRc = string.Equals(evidenceClass, "MEASURED_SOURCE_BOUND") ? "소스 해시 결박 이력" : (string.Equals(evidenceClass, "FIXTURE") ? "합성 시험 픽스처 (교정 제안 제외)" : "관측 샘플 미입력");
      var tsSg = string.Equals(evidenceClass, "MEASURED_SOURCE_BOUND") ? "good" : "warn";
      // Each tile is (label, value, caption, severity); the work tile below leaves its severity
      // empty.
      var tileStatus = new Tuple<string, string, string, string>(tsOr, tsPc, tsRc, tsSg);
      var tiWk = "진단 대상 Work / 샘플";
      // Fills two integers into the format, so 12 works and 340 observations give "12개 / 340건".
      var tiWt = FSharpFunc<int, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%d개 / %d건")), trackRows.Length, rawObs.Length);
      var tiWc = FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("드리프트 기준 ±%s%% · Pre-Fault %s%%")), FormatOneDecimal(driftThreshPct), FormatOneDecimal(preFaultPct));
      var tileWork = new Tuple<string, string, string, string>(tiWk, tiWt, tiWc, "");
      var tiDi = "이상 징후 Work (전체)";
      var tiDt = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d건")).Invoke(driftCount);
      var tiDd = "DRIFT · PRE_FAULT · FAULT_OBSERVED";
      var tiDs = driftCount > 0 ? "bad" : "good";
      var tileDrift = new Tuple<string, string, string, string>(tiDi, tiDt, tiDd, tiDs);
      var tiCi = "임계경로(w_crit) 이상 징후";
      var tiCt = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d건")).Invoke(critDriftCount);
      var tiCd = "전체 라인 CT / UPH 직결 병목";
      var tiCs = critDriftCount > 0 ? "bad" : "good";
      var tileCrit = new Tuple<string, string, string, string>(tiCi, tiCt, tiCd, tiCs);
      // The tiles are consed in display order: evidence status, work and sample counts, all drift,
      // then critical-path drift.
      FSharpList<Tuple<string, string, string, string>> tileDefs = FSharpList<Tuple<string, string, string, string>>.Cons(tileStatus, FSharpList<Tuple<string, string, string, string>>.Cons(tileWork, FSharpList<Tuple<string, string, string, string>>.Cons(tileDrift, FSharpList<Tuple<string, string, string, string>>.Cons(tileCrit, FSharpList<Tuple<string, string, string, string>>.Empty))));

      // 1. Summary table
      string summaryRowsJoined = string.Join("\n", ListModule.Map<JsonObject, string>((FSharpFunc<JsonObject, string>)new WorkRowRenderer2(ir, critSet, cpmFloatMap, cpmP50Map, irWorksMap, scanMs), trackRows));
      string summarySection = "<div class=\"card\"><h2>임계경로(w_crit) 결합 진단 요약 (MELRONOR-EVDAZA-OMEGA-1)</h2><p class=\"sub\">한국어 Work 식별자가 이스케이프 없이 원본 UTF-8로 표시되며, 임계경로(w_crit=1) Work의 드리프트는 라인 CT 저하로 직결됩니다.</p>" +
        "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work Qualified ID</th><th>구분 · 경로</th><th>진단 상태</th><th>샘플/고장</th><th>Nominal (ms)</th><th>p50 / p95 (ms)</th><th>Scan-p95 (ms)</th><th>Watchdog (ms)</th><th>Float (ms)</th><th>OLS 기울기</th><th>RUC (cycles)</th><th>교정 제안 (ms)</th></tr></thead><tbody>" +
        summaryRowsJoined +
        "</tbody></table></div></div>";

      // 2. Engineering Visual Timing Bullet Chart (Nominal vs p50 vs p95 vs Watchdog vs Prefault)
      string preFaultLabel = FormatOneDecimal(preFaultPct) + "%";
      string bulletSvg = BuildBulletChartSvg(preFaultPct, trackRows, cpmP50Map, null);
      string bulletChartHtml = "<div class=\"card\"><h2>Nominal · p50 · p95 · Pre-Fault · Watchdog 벡터 불릿 차트</h2><p class=\"sub\">p95 실측치가 주황 점선(Pre-Fault " + preFaultLabel + ")에 도달하기 전에 예방 정비를 수행합니다.</p><div class=\"svg-scroll\">" + bulletSvg + "</div></div>";

      // 3. RUC & Prognostics trends
      FSharpList<Tuple<string, double, double>> degradingRows = ListModule.Choose<JsonObject, Tuple<string, double, double>>((FSharpFunc<JsonObject, FSharpOption<Tuple<string, double, double>>>)ForecastTupleSelector.Shared, trackRows);

      // When ForecastTupleSelector picks no row, the section explains that no RUC extrapolation
      // was done instead of rendering an empty table.
      string rucHtml = ListModule.IsEmpty<Tuple<string, double, double>>(degradingRows)
        ? "<div class=\"card\"><h2>OLS 선형 추세 및 잔여 유효 사이클 (RUC)</h2><p class=\"sub\">양(+)의 열화 기울기를 가진 3-샘플 이상 이력이 없어 RUC 외삽을 수행하지 않습니다 (허위 수명 예측 금지).</p></div>"
        : "<div class=\"card\"><h2>양(+)의 열화 추세 Work 잔여 유효 사이클 (RUC)</h2><div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work Qualified ID</th><th>OLS 열화 속도</th><th>추정 RUC</th><th>해석 주의사항</th></tr></thead><tbody>" +
          string.Join("\n", ListModule.Map<Tuple<string, double, double>, string>((FSharpFunc<Tuple<string, double, double>, string>)ForecastRowFormatter.Shared, degradingRows)) +
          "</tbody></table></div></div>";

      // 4. Sampled Raw Observations Ledger
      string rawObsHtml = (rawObs.TailOrNull == null)
        ? "<div class=\"card\"><h2>원시 관측 이력 원장 (NOT_RUN)</h2><p class=\"sub\">제출된 관측 샘플이 없습니다. 합성 텔레메트리를 임의로 생성하지 않습니다.</p></div>"
        : "<div class=\"card\"><h2>소스 결박 원시 관측 샘플 원장</h2><div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work ID</th><th>Cycle</th><th>Duration (ms)</th><th>Fault Code</th><th>Evidence URI</th></tr></thead><tbody>" +
          string.Join("\n", ListModule.Map<JsonObject, string>((FSharpFunc<JsonObject, string>)EvidenceRowFormatter.Shared, ListModule.Truncate<JsonObject>(300, rawObs))) +
          "</tbody></table></div></div>";

      // Sections are passed as (anchor id, heading, html) in the order summary, bullets, ruc, raw.
      // A missing sourceHash, sourceSha or buildCommit becomes an empty string.
      return renderEngineeringHtmlShell("SVC-18", "Shadow Duration Diagnostics Report", ir.ProjectName, "운전 시간 통계 및 선형 RUC 스크리닝 (" + evidenceClass + ") — 원본 DSL 소스를 자동 수정하지 않음 (physicalAcceptance = NOT_RUN)", jStr(report, "sourceHash", ""), jStr(report, "sourceSha", ""), jStr(report, "buildCommit", ""), sealDigest, tileDefs, FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("summary", "1. 진단 요약 · 임계 영향", summarySection), FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("bullets", "2. p50/p95/Watchdog 불릿차트", bulletChartHtml), FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("ruc", "3. OLS 추세 · RUC 스크리닝", rucHtml), FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("raw", "4. 원시 관측 원장", rawObsHtml), FSharpList<Tuple<string, string, string>>.Empty)))), "");
    }

    /// <summary>
    /// Returns a row's nominal duration as a number plus display text. A positive nominalDurationMs
    /// wins. Otherwise a positive entry in cpmDurMap under the row's workId is used and tagged
    /// "(call)". Otherwise the result is (0, "—"). Zero, negative or missing values fall through to
    /// the next step.
    /// </summary>
    internal static Tuple<double, string> agt(FSharpMap<string, double> cpmDurMap, JsonObject row) {
      string workId = jStr(row, "workId", "");
      FSharpOption<double> nomOpt = jFloatOpt(row, "nominalDurationMs");
      // Text uses the "0.###" pattern with the invariant culture, so 1250.5 shows as "1250.5" and
      // 1/3 as "0.333", whatever the machine locale.
      if (nomOpt != null && nomOpt.Value > 0.0)
        return new Tuple<double, string>(nomOpt.Value, nomOpt.Value.ToString("0.###", CultureInfo.InvariantCulture));
      var lookOpt = MapModule.TryFind<string, double>(workId, cpmDurMap);
      // For example, a row with no nominal value and 400 in the map gives (400, "400 (call)").
      if (lookOpt != null && lookOpt.Value > 0.0)
        return new Tuple<double, string>(lookOpt.Value, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s (call)")).Invoke(lookOpt.Value.ToString("0.###", CultureInfo.InvariantCulture)));
      return new Tuple<double, string>(0.0d, "—");
    }

    /// <summary>
    /// Returns true as soon as an element of xs1 equals value under ordinal, case-sensitive
    /// string.Equals; an empty list or no match gives false. The loop replaces recursion by moving
    /// xs1 to its tail on each pass, and a null TailOrNull marks the empty list.
    /// </summary>
    internal static bool agu<a>(string value, a e, FSharpList<string> xs1) {
      for (;;) {
        if (xs1.TailOrNull == null) {
          return false;
        } else {
          FSharpList<string> s = xs1;
          FSharpList<string> s2 = s.TailOrNull;
          string x = s.HeadOrDefault;
          if (string.Equals(value, x)) {
            return true;
          } else {
            string value1 = value;
            a e1 = e;
            xs1 = s2;
            e = e1;
            value = value1;
          }
        }
      }
    }

    /// <summary>
    /// Same membership test as agu, with st as the sought string: true on the first ordinal match,
    /// false once the list is exhausted.
    /// </summary>
    internal static bool agv<a>(string st, a e, FSharpList<string> xs1) {
      for (;;) {
        if (xs1.TailOrNull == null) {
          return false;
        } else {
          FSharpList<string> s = xs1;
          FSharpList<string> s2 = s.TailOrNull;
          string x = s.HeadOrDefault;
          if (string.Equals(st, x)) {
            return true;
          } else {
            string st1 = st;
            a e1 = e;
            xs1 = s2;
            e = e1;
            st = st1;
          }
        }
      }
    }
  }
}
