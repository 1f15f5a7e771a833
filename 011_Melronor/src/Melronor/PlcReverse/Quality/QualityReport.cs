/*
 * Derives I/O tag match quality and gate results for a report, and writes a P2 cycle-time summary
 * as indented JSON. computeCommon returns the match rate, two warning flags and three arrays built
 * from the failed gates. toJsonP2 rounds and clamps its inputs before serializing them with the
 * shared options.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Quality;

[RequireQualifiedAccess]
public static partial class QualityReport
{
    /// <summary>
    /// Indented output with relaxed escaping, set once in the static constructor and shared by
    /// every serialization here.
    /// </summary>
    internal static readonly JsonSerializerOptions jsonOpts;

    internal static JsonSerializerOptions JsonOptionsDraft { get; set; }

    static QualityReport() {
        var options = new JsonSerializerOptions();
        JsonOptionsDraft         = options;
        JsonOptionsDraft.WriteIndented = true;
        JsonOptionsDraft.Encoder       = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        jsonOpts    = JsonOptionsDraft;
    }

    /// <summary>Share of active nodes that got an I/O tag pair, capped at 1; 0 without active nodes.</summary>
    internal static double computeMatchRate(int ioTagPairs, int activeNodes) =>
        activeNodes <= 0 ? 0.0 : Math.Min(1.0, (double)ioTagPairs / activeNodes);

    /// <summary>Tags exist and active nodes exist, but fewer than half of them are matched to tags.</summary>
    internal static bool computeIoTagMatchWarning(int tagCount, int activeNodes, double matchRate) =>
        tagCount > 0 && activeNodes > 0 && matchRate < 0.5;

    /// <summary>
    /// Example: 30 pairs, 40 active nodes and 12 tags give rate 0.75, so there is no match warning.
    /// The three gate arrays are parallel: index i of each belongs to the i-th failed gate.
    /// </summary>
    internal static Tuple<double, bool, bool, string[], string[], string[]> computeCommon(QualityResult q, int ioTagPairs, int activeNodes, int tagCount)
    {
        var matchRate = computeMatchRate(ioTagPairs, activeNodes);
        var ioTagMatchWarn = computeIoTagMatchWarning(tagCount, activeNodes, matchRate);

        // Flags runs with no tags at all but more than five active nodes. Exactly five does not
        // warn.
        bool gateActiveWarn;
        if (tagCount == 0)
            gateActiveWarn = activeNodes > 5;
        else
            gateActiveWarn = false;

        // Builds one (tag, suggestion, detail) triple per failed gate and splits them into three
        // arrays. No failed gates gives three empty arrays.
        var triple = Microsoft.FSharp.Collections.ArrayModule.Unzip3(q.failedGates.Select(
            gate => Tuple.Create(
                GateModule.toTag(gate),
                GateModule.toSuggestion(gate),
                GateModule.toDetail(gate, q.metrics))).ToArray());
        var gateTags = triple.Item1;
        var gateSuggestions = triple.Item2;
        var gateDetails = triple.Item3;
        return Tuple.Create(matchRate, ioTagMatchWarn, gateActiveWarn, gateTags, gateSuggestions, gateDetails);
    }

    public static string toJsonP2(
        string mmdSha1,
        int cycleCount,
        double cycleAvgMs,
        double cycleMinMs,
        double cycleMaxMs,
        int outlierCount,
        double coveragePct,
        int parGroupsDetected
    )
    {
        // The schema version field carries the summary's version, the same 1 as the version field.
        string tempSchemaVersion = "1";
        string tempPhase = "Standard";
        string tempMmdSha1 = mmdSha1;
        double roundedAvg = Math.Round(cycleAvgMs, 1);
        double roundedMin = Math.Round(cycleMinMs, 1);
        double roundedMax = Math.Round(cycleMaxMs, 1);
        // Coverage is clamped to [0, 1] and then rounded to 4 places, e.g. 1.2 becomes 1.0 and
        // 0.123456 becomes 0.1235. Cycle times keep one decimal.
        var tempCycleTime = new vw<double, double, double, double, int, int, int>(
            Math.Round(Math.Max(0.0, Math.Min(1.0, coveragePct)), 4),
            roundedAvg,
            roundedMax,
            roundedMin,
            cycleCount,
            outlierCount,
            parGroupsDetected);
        var tempAny = new vy<string, string, string, vw<double, double, double, double, int, int, int>, string, int>(
            tempSchemaVersion,
            tempPhase,
            tempMmdSha1,
            tempCycleTime,
            "P2",
            1);
        // The JSON carries whatever property names and order the two serialized types declare.
        return JsonSerializer.Serialize(tempAny, jsonOpts);
    }
}
