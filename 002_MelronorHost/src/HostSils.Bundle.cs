using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostStateModule;

namespace Melronor.Host;

public static partial class HostSils
{
    /// <summary>
    /// Runs a validated sealed bundle closed-loop: its sealed ST / LD bytes against the plants,
    /// from the body's entryRef to its termRef, at the validated scan period, with the artifact
    /// digest pin (the request's top-level pin, else the one the bundle reference carried), and
    /// answers the run's receipt response.
    /// </summary>
    internal static Tuple<int, JsonObject> idf(JsonObject body, FSharpOption<JsonNode> bundleRefOpt, FSharpList<PlantProgram> plants, int maxScans, string targetLayer, string runId, FSharpOption<string> topExpectedShaOpt, SealedPlcBundle bundle, FSharpOption<string> topLevelSha, int scanPeriodMs, Unit unitVar)
    {
        string entryRef = ReadStringField(body, "entryRef", "");
        string termRef = ReadStringField(body, "termRef", "");
        FSharpOption<string> expectedSha = topExpectedShaOpt ?? topLevelSha;
        Melronor.Runtime.SilsArtifactClosedLoop.PlcSilsRunSummary summary = Melronor.Runtime.SilsArtifactClosedLoop.runClosedLoopFromSealedBytes(runId, bundle.ds2Source, bundle.programHash, bundle.stBytes, bundle.ldXmlBytes, plants, entryRef, termRef, scanPeriodMs, maxScans, targetLayer, expectedSha);
        return BuildReceiptResponse(bundleRefOpt, targetLayer, summary);
    }
}
