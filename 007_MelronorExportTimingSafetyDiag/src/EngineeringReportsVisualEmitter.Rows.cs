using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>Row closures and name resolution of the safety, optimizer and timing report pages.</summary>
public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// Display name of a timing signal: a "qual_Out [addr]" / "qual_In [addr]" name gets its
    /// unbound address resolved through the work's bound outputs / inputs (UNBOUND when none);
    /// any other name is returned as it is.
    /// </summary>
    internal static string ResolveCommandOrFeedbackName(FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> workIo, FSharpMap<string, IrWork> workByQual, string name)
    {
        foreach (var (suffix, output) in new[] { ("_Out", true), ("_In", false) })
        {
            var marker = suffix + " [";
            int idx = name.IndexOf(marker, StringComparison.Ordinal);
            if (idx <= 0 || !name.EndsWith("]", StringComparison.Ordinal)) continue;
            var qual = name.Substring(0, idx);
            var addr = name.Substring(idx + marker.Length, name.Length - idx - marker.Length - 1);
            if (TimingAndHandshakeEmitter.IsUnboundAddress(addr))
            {
                addr = "UNBOUND";
                var work = MapModule.TryFind(qual, workByQual);
                var io = work is null ? null : MapModule.TryFind(work.Value.Id, workIo);
                if (io != null)
                {
                    var bound = ListModule.TryFind(TimingAndHandshakeEmitter.StringNotPredicate.Instance, output ? io.Value.Item2 : io.Value.Item1);
                    if (bound != null) addr = bound.Value;
                }
            }
            return qual + suffix + " [" + addr + "]";
        }
        return name;
    }

    internal partial class LanguageTermsSelector
    {
        /// <summary>The twelve section-2 cells of a row, with the row described in the report language.</summary>
        public override FSharpList<string> Invoke(EnrichedSafetyRow r)
        {
            var inv = CultureInfo.InvariantCulture;
            var described = DescribeSafetyRow(lang, r);
            return ListModule.OfArray(new[] {
                r.rowNumber.ToString(inv), r.testId, r.kind, described.Item1, r.address, described.Item2,
                r.severity.ToString(inv), r.occurrence.ToString(inv), r.detection.ToString(inv), r.riskPriorityNumber.ToString(inv),
                described.Item3, r.status });
        }
    }

    internal sealed partial class BaselineIrMapper
    {
        /// <summary>
        /// A baseline CPM row as a bar (work, early start, duration, colour, label); rows ending at
        /// the baseline cycle time are on the critical path and drawn red.
        /// </summary>
        public override Tuple<string, double, double, string, string> Invoke(JsonObject row)
        {
            string workId = jStr(row, "workId", "");
            var es = jFloatOpt(row, "esMs");
            var dur = jFloatOpt(row, "durationMs");
            double esMs = es != null ? es.Value : 0.0;
            double durationMs = dur != null ? dur.Value : 0.0;
            bool critical = Math.Abs(esMs + durationMs - baseCt) < 1e-6;
            string label = durationMs.ToString("0.###", CultureInfo.InvariantCulture) + " ms (ES " + esMs.ToString("0.###", CultureInfo.InvariantCulture) + ")";
            return Tuple.Create(workId, esMs, durationMs, critical ? "#dc2626" : "#0284c7", label);
        }
    }
}

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>A JSON number as double?, null when absent or not a number.</summary>
    internal static double? jFloatOrNull(JsonNode node, string key)
    {
        var v = jFloatOpt(node, key);
        return v != null ? v.Value : (double?)null;
    }

    /// <summary>A JSON number, 0 when absent or not a number.</summary>
    internal static double jFloat(JsonNode node, string key) => jFloatOrNull(node, key) ?? 0.0;

    /// <summary>True only for a JSON true.</summary>
    internal static bool jBool(JsonNode node, string key) =>
        node is JsonObject o && o[key] is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.True;

    /// <summary>
    /// The calibration proposal of a shadow work row: the proposed duration with its status, or
    /// the status alone (NOT_RUN when the row carries none).
    /// </summary>
    internal static string proposalOf(JsonObject wk, ControlProjectIr ir)
    {
        var status = jStr(wk, "calibrationStatus", "NOT_RUN");
        var ms = jFloatOrNull(wk, "calibratedDurationMs");
        return ms.HasValue ? FormatOneDecimal(ms.Value) + " ms (" + status + ")" : status;
    }
}
