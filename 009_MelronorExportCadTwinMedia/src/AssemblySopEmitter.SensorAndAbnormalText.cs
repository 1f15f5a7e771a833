namespace Melronor.Export.CadTwinMedia;

using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;

/// Assembly station SOP emitter.
/// Cycle-time figures come from the sealed snapshot (EnrichedSdfJson preferred, then the timing
/// report's scan-quantized CPM over the IR, CoreEngine.buildEnrichedSealedSdf where that has a cycle).
public static partial class AssemblySopEmitter {

    /// Single-language (Korean) sensor verification line.
    public static string sensorText(SopStep s) {
        // An unbound logical input has no ON state or basis to show, so only the name and the
        // sensing time are printed.
        if (string.Equals(s.sensorInputName, "LOGICAL_UNBOUND"))
            return $"{s.sensorInputName} · 감지 {s.sensingMillis} ms";
        return $"{s.sensorInputName} = ON · 감지 {s.sensingMillis} ms ({s.sensorBasisName})";
    }

    /// Language-dispatched sensor verification line (falls back to Korean).
    public static string sensorTextFor(string lang, SopStep s) {
        // Any language code other than en, de or ja, including null, falls back to Korean.
        switch (lang) {
            case "en":
                if (string.Equals(s.sensorInputName, "LOGICAL_UNBOUND"))
                    return $"{s.sensorInputName} · sense {s.sensingMillis} ms";
                return $"{s.sensorInputName} = ON · sense {s.sensingMillis} ms ({s.sensorBasisName})";
            case "de":
                if (string.Equals(s.sensorInputName, "LOGICAL_UNBOUND"))
                    return $"{s.sensorInputName} · Erfassung {s.sensingMillis} ms";
                return $"{s.sensorInputName} = ON · Erfassung {s.sensingMillis} ms ({s.sensorBasisName})";
            case "ja":
                if (string.Equals(s.sensorInputName, "LOGICAL_UNBOUND"))
                    return $"{s.sensorInputName} · 検知 {s.sensingMillis} ms";
                return $"{s.sensorInputName} = ON · 検知 {s.sensingMillis} ms ({s.sensorBasisName})";
            default:
                return sensorText(s);
        }
    }

    /// Single-language (Korean) anomaly line.
    public static string abnormalText(SopStep s) {
        // The reset path is the joined list of reset source ids. The interlocks and mutex peers
        // appear only as counts.
        string r = join(s.resetSourceIds);
        return $"워치독 {s.watchdogMillis} ms 초과 시: 완료센서 {s.sensorInputName} 상태, 구동출력 {s.actuatorOutputName} 지령, 인터록 {s.interlockIds.Length}건·상호배타 {s.mutexPeerIds.Length}건 확인 · 재장전 경로: {r}";
    }

    /// Language-dispatched anomaly line (falls back to Korean).
    public static string abnormalTextFor(string lang, SopStep s) {
        switch (lang) {
            case "en": {
                string r = join(s.resetSourceIds);
                return $"If watchdog > {s.watchdogMillis} ms: check sensor {s.sensorInputName}, actuator {s.actuatorOutputName}, {s.interlockIds.Length} interlock(s) · {s.mutexPeerIds.Length} mutex(es) · reset path: {r}";
            }
            case "de": {
                string r = join(s.resetSourceIds);
                return $"Bei Watchdog > {s.watchdogMillis} ms: Sensor {s.sensorInputName}, Ausgang {s.actuatorOutputName}, {s.interlockIds.Length} Verrieg. · {s.mutexPeerIds.Length} Ausschluss prüfen · Rücksetzpfad: {r}";
            }
            case "ja": {
                string r = join(s.resetSourceIds);
                return $"ウォッチドッグ {s.watchdogMillis} ms 超過時: 完了センサ {s.sensorInputName} 状態、駆動出力 {s.actuatorOutputName} 指令、インターロック {s.interlockIds.Length}件・相互排他 {s.mutexPeerIds.Length}件確認 · 復帰経路: {r}";
            }
            default:
                return abnormalText(s);
        }
    }

    /// <summary>
    /// Checks by ordinal string equality whether s appears in xs1.
    /// </summary>
    internal static bool ContainsLabel<T>(string s, T e, FSharpList<string> xs1) {
        while (true) {
            // An empty list contains nothing, so the search reports false.
            if (xs1.TailOrNull == null) return false;
            if (string.Equals(s, xs1.HeadOrDefault)) return true;
            xs1 = xs1.TailOrNull;
        }
    }

    internal static FSharpList<string> originOrder(ControlProjectIr ir) {
        // Only origin works are ordered. Edges are kept when both ends are origin works, so an
        // edge from any other work never blocks anything.
        FSharpList<IrWork> works = ListModule.Filter<IrWork>(OriginWorkFilter.OriginWorkFilterInstance, ir.Works);
        FSharpSet<string> workNames = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector.WorkIdSelectorInstance, works));
        FSharpList<Tuple<string, string>> edges = ListModule.Distinct<Tuple<string, string>>(ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(new EdgeGroupPairSelector(workNames), ListModule.Filter<IrEdgeGroup>(EdgeGroupFilter.NonResetEdgePredicateInstance, ir.Edges)));
        FSharpRef<FSharpList<string>> pending = new FSharpRef<FSharpList<string>>(ListModule.Map<IrWork, string>(WorkIdProjection.WorkIdProjectionInstance, works));
        FSharpList<string> res = FSharpList<string>.Empty;
        bool progressed = true;
        // The loop stops when the list is empty or a pass finds no ready work. This guarantees it
        // ends even when the graph has cycles.
        while (pending.contents.TailOrNull != null && progressed) {
            // A pending work is ready when no edge into it comes from a work that is still
            // pending.
            FSharpList<string> xs = ListModule.Filter<string>(new IdAllEdgesPredicate(edges, pending), pending.contents);
            if (xs.TailOrNull != null) {
                // Taking the first ready work keeps the original list order among peers. For works
                // A, B, C with only the edge A→C, the result is A, B, C.
                string n = xs.HeadOrDefault;
                res = Operators.op_Append<string>(res, FSharpList<string>.Cons(n, FSharpList<string>.Empty));
                pending.contents = ListModule.Filter<string>(new NotFirstIdPredicate(n), pending.contents);
            } else {
                progressed = false;
            }
        }
        // Works caught in a cycle never become ready, so they are appended in their original list
        // order. This way every origin work appears exactly once. Example: for works A, B,
        // C with edges B→C and C→B, the result is A, B, C.
        return Operators.op_Append<string>(res, pending.contents);
    }

    /// <summary>
    /// A missing object, a missing key or a non-number value all yield None. A JSON null or a
    /// string form of a number does not count.
    /// </summary>
    internal static FSharpOption<int> ReadOptionalInt(JsonObject? json, string key) {
        if (json != null) {
            JsonNode? node = ((JsonNode?)json)[key];
            if (node != null
                && (node.GetValueKind() == JsonValueKind.Number))
                return FSharpOption<int>.Some(node.GetValue<int>());
        }
        // In F#, a null option is None.
        return null;
    }

    internal static Tuple<int, int, int, string> cycleTimes(ExportSnapshot snapshot) {
        JsonObject? enriched = snapshot.EnrichedSdfJson;
        FSharpOption<int> nominal = ReadOptionalInt(enriched, "nominalPhysicalCtMs");
        FSharpOption<int> quantized = ReadOptionalInt(enriched, "scanQuantizedCtMs");
        FSharpOption<int> overhead = ReadOptionalInt(enriched, "scanOverheadMs");
        // All three figures must be numbers in the enriched JSON. If even one is missing, every
        // figure is recomputed, so the result never mixes sources.
        if (nominal != null && quantized != null && overhead != null) {
            FSharpOption<int> nOpt = nominal, qOpt = quantized, oOpt = overhead;
            return new Tuple<int, int, int, string>(nOpt.Value, qOpt.Value, oOpt.Value, "EnrichedSdfJson");
        }
        // Otherwise the timing report's figures: the CPM over the IR with each Work lasting as its
        // Call chain, and scan hops per Call; a schedule with a cycle keeps the sealed metadata's.
        try {
            var ct = Melronor.Export.TimingSafetyDiag.CpmAndScanQuantizedTimingEngine.scanQuantizedCycleTime(snapshot.Ir, MapModule.Empty<string, double>(), SharedCpmEngine.calculateCpm(snapshot.Ir, MapModule.Empty<string, double>()));
            return new Tuple<int, int, int, string>((int)Math.Round(ct.NominalPhysicalCtMs), (int)Math.Round(ct.ScanQuantizedCtMs), (int)Math.Round(ct.ScanOverheadMs), "CpmAndScanQuantizedTimingEngine.scanQuantizedCycleTime");
        } catch (ArgumentException) { }
        EnrichedSdfMetadata fresh = FSharpFunc<string, SdfDocument>.InvokeFast<int, EnrichedSdfMetadata>(CoreEngine.buildEnrichedSealedSdf, snapshot.RawSource, snapshot.Sdf, snapshot.ScanPeriodMs);
        // The fourth tuple item records which source supplied the figures.
        return new Tuple<int, int, int, string>(fresh.NominalPhysicalCtMs, fresh.ScanQuantizedCtMs, fresh.ScanOverheadMs, "CoreEngine.buildEnrichedSealedSdf");
    }
}
