/*
 * Turns a quality gate into text for reporting: a stable English tag, a Korean display label, a
 * Korean remedy suggestion and a detail line built from a metrics map. Each mapping switches on
 * the gate's union tag, so the four functions agree case by case; a tag not named in a switch
 * falls to that switch's default branch. Detail lines read values by string key from the metrics
 * map and, for the percentage gates, compare them against thresholds taken from the shared default
 * quality configuration rather than from a caller-supplied one.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Quality
{
    public static class GraphQualityConfigModule
    {
        /// <summary>
        /// Threshold source for the percentage lines in toDetail; every read goes back to the
        /// configuration object exposed by the address-quality patterns.
        /// </summary>
        public static GraphQualityConfig defaults
        {
            get
            {
                return global::Patterns.AddressQuality.DefaultQualityConfig;
            }
        }
    }

    public static partial class GateModule
    {
        /// <summary>
        /// Gives each gate a fixed ASCII name, suitable as a key or identifier where the localized
        /// label would not fit.
        /// </summary>
        public static string toTag(Gate g)
        {
            switch (g.Tag)
            {
                case Gate.Tags.TooNoisy:
                    return "TooNoisy";
                case Gate.Tags.AddressOnly:
                    return "AddressOnly";
                case Gate.Tags.TooLarge:
                    return "TooLarge";
                case Gate.Tags.NoPassive:
                    return "NoPassive";
                case Gate.Tags.NoActive:
                    return "NoActive";
                case Gate.Tags.NoEvidence:
                    return "NoEvidence";
                // NoCore is the only case not listed, so it lands here together with any tag not
                // matched above.
                default:
                    return "NoCore";
            }
        }

        public static string toKoreanLabel(Gate g)
        {
            switch (g.Tag)
            {
                case Gate.Tags.TooNoisy:
                    return "노이즈 과다";
                case Gate.Tags.AddressOnly:
                    return "라벨 부족";
                case Gate.Tags.TooLarge:
                    return "그래프 과대";
                case Gate.Tags.NoPassive:
                    return "수동 장치 짝 없음";
                case Gate.Tags.NoActive:
                    return "능동 노드 없음";
                case Gate.Tags.NoEvidence:
                    return "근거 부족";
                default:
                    return "핵심 노드 없음";
            }
        }

        /// <summary>
        /// Each text names a concrete step that addresses the condition the gate reports.
        /// </summary>
        public static string toSuggestion(Gate g)
        {
            switch (g.Tag)
            {
                case Gate.Tags.TooNoisy:
                    return "SuffixDictionary 규칙 또는 심볼 라벨을 보완해 Unknown 비율을 낮추세요";
                case Gate.Tags.AddressOnly:
                    return "PLC 심볼 테이블에 라벨을 작성하거나 MapperConfig 로 명시적 매핑을 추가하세요";
                case Gate.Tags.TooLarge:
                    return "래더 스코프를 분할하거나 ExtractionMode 를 Full 로 변경하세요";
                case Gate.Tags.NoPassive:
                    return "능동 코일에 대응하는 수동 감지 접점(LS·PRS·PS)을 래더에 추가하세요";
                case Gate.Tags.NoActive:
                    return "래더에 모터·펌프·밸브 등 능동 장치 코일을 추가하세요";
                case Gate.Tags.NoEvidence:
                    return "LogIngestor 를 실행하거나 수동 태그로 인과 엣지에 근거를 연결하세요";
                default:
                    return "핵심 장비 노드(펌프·밸브·모터)를 래더 코일에 추가하세요";
            }
        }

        /// <summary>
        /// A missing key reads as 0, just as in MetricAsDouble, so a detail line still renders when
        /// a metric was never recorded.
        /// </summary>
        internal static int MetricAsInt(FSharpMap<string, double> metrics, string key)
        {
            FSharpOption<double> found = MapModule.TryFind<string, double>(key, metrics);
            // An F# None option is represented as a null reference, so the reference test is what
            // tells "key absent" apart from "key present".
            double value = !object.ReferenceEquals(found, null) ? found.Value : 0d;
            // The cast truncates toward zero rather than rounding: a recorded 12.9 becomes 12, and
            // -0.5 becomes 0.
            return (int)value;
        }

        /// <summary>Percentage metrics read as recorded; a missing key reads as 0.</summary>
        internal static double MetricAsDouble(FSharpMap<string, double> metrics, string key)
        {
            FSharpOption<double> found = MapModule.TryFind<string, double>(key, metrics);
            return !object.ReferenceEquals(found, null) ? found.Value : 0d;
        }

        /// <summary>
        /// Builds a short "measured vs threshold" or "counts" line for the given gate. It uses
        /// curried F# printf formatting, so each Invoke supplies the next placeholder in order.
        /// </summary>
        public static string toDetail(Gate g, FSharpMap<string, double> metrics)
        {
            switch (g.Tag)
            {
                case Gate.Tags.AddressOnly:
                    // For example, raw_addr_pct = 37.46 with a threshold of 30 renders as "37.5% >
                    // 30%". The measured value keeps one decimal, while the threshold is rounded
                    // to a whole number.
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("%.1f%% > %.0f%%")).Invoke(GateModule.MetricAsDouble(metrics, "raw_addr_pct")).Invoke(GraphQualityConfigModule.defaults.addressOnlyPct);
                case Gate.Tags.NoEvidence:
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("%.1f%% < %.0f%%")).Invoke(GateModule.MetricAsDouble(metrics, "evidence_pct")).Invoke(GraphQualityConfigModule.defaults.noEvidencePct);
                case Gate.Tags.TooLarge:
                    // The four Invoke calls must follow the placeholder order in the format
                    // string: node count, arrow count, truncated arrows, then truncated nodes.
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>, Unit, string, string, Tuple<int, int, int, int>>("nodes=%d, arrows=%d, truncated_arrows=%d, truncated_nodes=%d")).Invoke(GateModule.MetricAsInt(metrics, "nodes")).Invoke(GateModule.MetricAsInt(metrics, "arrows")).Invoke(GateModule.MetricAsInt(metrics, "truncated_arrows")).Invoke(GateModule.MetricAsInt(metrics, "truncated_nodes"));
                case Gate.Tags.NoCore:
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("nodes=%d, arrows=%d")).Invoke(GateModule.MetricAsInt(metrics, "nodes")).Invoke(GateModule.MetricAsInt(metrics, "arrows"));
                case Gate.Tags.NoActive:
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("nodes=%d, passive=%d")).Invoke(GateModule.MetricAsInt(metrics, "nodes")).Invoke(GateModule.MetricAsInt(metrics, "passive_count"));
                case Gate.Tags.NoPassive:
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("passive=%d")).Invoke(GateModule.MetricAsInt(metrics, "passive_count"));
                default:
                    // TooNoisy is handled by the default branch, because every other tag already
                    // has its own case above.
                    return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("%.1f%% > %.0f%%")).Invoke(GateModule.MetricAsDouble(metrics, "unknown_pct")).Invoke(GraphQualityConfigModule.defaults.tooNoisyPct);
            }
        }
    }
}
