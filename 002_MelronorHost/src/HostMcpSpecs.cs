/*
 * Builds tool specifications for a family of production tools. The specifications describe input
 * parameters as (name, type, description) triples. One static table holds the parameters that
 * every production tool shares. CreateProductionToolSpec puts a per-tool source property in front
 * of that table and appends the caller's idempProps list. It then wraps the result, together with
 * the name, effect, description, alias and a status flag, in a ToolSpec. Nothing here is mutated
 * after type initialization, so the method can be called in any order and any number of times.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostMcpSpecs
    {
        /// <summary>
        /// Each triple is (property name, type name, description), and the type names are drawn
        /// from "string", "integer", "number", "boolean", "object" and "array". Defaults, ranges
        /// such as 1..1000 for scanPeriodMs, aliases such as scans for maxScans, and which action a
        /// field applies to are stated only in the description text. Nothing in this file checks or
        /// applies them. The declared order is kept in every spec built below, so reordering
        /// entries changes the order of the properties that tools expose.
        /// </summary>
        private static readonly Tuple<string, string, string>[] ProductionToolProperties =
        {
            Tuple.Create("action", "string", "Production operation: 'status' | 'evaluate' | 'ingest' | 'export_csv' | 'reset' | 'correct' | 'record_repair' | 'replay'"),
            Tuple.Create("executionMode", "string", "Execution mode: 'SILS_MODEL_PLANT' | 'DS_SILS' | 'PLC_SILS' | 'MILS_MODEL' | 'PLC_REAL' | 'DS_REAL'"),
            Tuple.Create("rounds", "integer", "Number of production API rounds to feed in SILS closed-loop simulation (default: 1)"),
            Tuple.Create("autoFeed", "boolean", "Enable continuous SILS production API auto-feed"),
            Tuple.Create("autoFeedApi", "string", "Optional Active production/cycle API name for SILS auto-feed"),
            Tuple.Create("systemId", "string", "Optional Active controller system name"),
            Tuple.Create("flowId", "string", "Optional Active flow name"),
            Tuple.Create("scanPeriodMs", "integer", "Scan period in ms (1..1000, default: 10)"),
            Tuple.Create("maxScans", "integer", "Simulation scan count for evaluate (1..200000, default: 200)"),
            Tuple.Create("scans", "integer", "Alias for maxScans"),
            Tuple.Create("entryWorkId", "string", "Optional entry Work ID to start at scan 0"),
            Tuple.Create("initialTokens", "object", "Optional initial token root IDs mapped by Work ID"),
            Tuple.Create("externalStimulus", "object", "Optional external start stimulus mapped by scan index -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
            Tuple.Create("inputSnapshot", "object", "Optional initial typed variable/observe snapshot"),
            Tuple.Create("inputSchedule", "object", "Optional per-scan typed variable/observe override map"),
            Tuple.Create("faultInjections", "array", "Optional EVDAZA fault injection rules [{fromScan, toScan, kind, targetWorkId, detail, softOmega}]"),
            Tuple.Create("standardCycleTimeMs", "number", "Optional nominal cycle time T_std in ms"),
            Tuple.Create("plannedMaintTimeMs", "integer", "Optional planned maintenance duration T_pm in ms"),
            Tuple.Create("softOmegaFaultThreshold", "number", "EVDAZA Soft Omega fault threshold (default: 0.25)"),
            Tuple.Create("silentStopThresholdMs", "integer", "Silent actuation stop threshold in ms (default: 1500)"),
            Tuple.Create("recoveryStabilityMs", "integer", "Required continuous Going stability window in ms before RESTORED"),
            Tuple.Create("executionId", "string", "Optional execution stream identifier"),
            Tuple.Create("producerId", "string", "Optional telemetry producer identifier"),
            Tuple.Create("sourceEpoch", "integer", "Optional monotonic source epoch (>= 1)"),
            Tuple.Create("sortByEventTime", "boolean", "Reorder out-of-order frames by event timestamp before evaluation"),
            Tuple.Create("silsProfile", "object", "Optional DS-SILS Plant profile JSON object"),
            Tuple.Create("silsInstance", "object", "Optional DS-SILS Plant instance JSON object"),
            Tuple.Create("silsPlants", "array", "Optional DS-SILS multi-plant [{profile, instance}] array"),
            Tuple.Create("silsProduction", "object", "Optional DS-SILS bounded physical production policy JSON object"),
            Tuple.Create("silsCallLifecycle", "object", "Optional DS-SILS Call lifecycle policy JSON object"),
            Tuple.Create("silsProductBindings", "array", "Optional DS-SILS explicit product bindings array"),
            Tuple.Create("silsOptions", "object", "Optional DS-SILS execution options {watchdogMs, sensorSequences}"),
            Tuple.Create("windowStartMs", "integer", "Optional evaluation window start timestamp in ms"),
            Tuple.Create("windowEndMs", "integer", "Optional evaluation window end timestamp in ms"),
            Tuple.Create("asOfRevision", "integer", "Optional ledger revision cutoff for deterministic as-of replay"),
            Tuple.Create("cursor", "integer", "Optional ledger event cursor"),
            Tuple.Create("fromCursor", "integer", "Optional replay start cursor"),
            Tuple.Create("advanceEarliestCursorTo", "integer", "Optional retention watermark cursor"),
            Tuple.Create("kind", "string", "Correction kind for action='correct'"),
            Tuple.Create("targetId", "string", "Target episode/candidate ID for action='correct'"),
            Tuple.Create("episodeId", "string", "Target fault episode ID for action='correct'"),
            Tuple.Create("reason", "string", "Mandatory audit reason for action='correct'"),
            Tuple.Create("actor", "string", "Operator/engineer actor identity"),
            Tuple.Create("restoredAtMs", "integer", "Override restoration timestamp in ms for action='correct'"),
            Tuple.Create("verifiedCauseRef", "string", "Verified root-cause reference for action='correct'"),
            Tuple.Create("causeHypotheses", "array", "Candidate root-cause hypotheses array"),
            Tuple.Create("expectedRevision", "integer", "Optimistic concurrency revision guard"),
            Tuple.Create("repairSessionId", "string", "Maintenance repair session ID for action='record_repair'"),
            Tuple.Create("episodeIds", "array", "Fault episode IDs linked to a repair session"),
            Tuple.Create("intervals", "array", "Active hands-on repair intervals [[startMs, endMs], ...]"),
            Tuple.Create("completed", "boolean", "Whether the repair session is completed"),
            Tuple.Create("completedAtMs", "integer", "Repair session completion timestamp in ms"),
            Tuple.Create("technicianCount", "integer", "Technician headcount for labor-hour calculation"),
            Tuple.Create("note", "string", "Optional operator/maintenance note"),
            Tuple.Create("repairSessions", "array", "Optional repair sessions array for evaluate/ingest"),
            Tuple.Create("corrections", "array", "Optional correction records array for evaluate/ingest"),
            Tuple.Create("persist", "boolean", "Persist evaluated telemetry into workspace production-ledger and sync AAS SM-05"),
            Tuple.Create("resetBeforePersist", "boolean", "Reset workspace production-ledger before persisting"),
            Tuple.Create("includeCsv", "boolean", "Include exported token/fault CSV in response"),
            Tuple.Create("includeFrames", "boolean", "Include per-scan production telemetry frames in response"),
            Tuple.Create("includeTimelineSnaps", "boolean", "Include milestone interval snapshots (SNAP_01..SNAP_06) with live station occupancy and cumulative EVDAZA KPIs"),
            Tuple.Create("snapScans", "array", "Optional explicit scan indices to snapshot alongside automatic milestone intervals"),
            Tuple.Create("verifyPythonSidecar", "boolean", "Verify 1:1 parity against Python Melronor.Evdaza sidecar"),
            Tuple.Create("summary", "object", "Production summary snapshot object for action='ingest'"),
            Tuple.Create("frames", "array", "Production scan frames array for action='evaluate' or 'ingest'"),
            Tuple.Create("projectName", "string", "Optional project name metadata for ledger/AAS SM-05 sync"),
            Tuple.Create("sourceSha256", "string", "Optional source SHA-256 digest metadata"),
            Tuple.Create("options", "object", "Optional nested options container mirroring top-level evaluation/persistence parameters")
        };

        /// <summary>
        /// Returns a new ToolSpec on every call. The name, effect, description and alias are passed
        /// through unchanged. The alias is an F# option, so a missing alias is
        /// FSharpOption&lt;string&gt;.None rather than an empty string. The srcProp and idempProps
        /// arguments are the only parts of the property list that vary per tool. The shared table
        /// is reused as is.
        /// </summary>
        internal static ToolSpec CreateProductionToolSpec(
            string toolName,
            string effect,
            FSharpOption<string> alias,
            string desc,
            Tuple<string, string, string> srcProp,
            FSharpList<Tuple<string, string, string>> idempProps,
            Unit unitVar)
        {
            // Exact, ordinal, case-sensitive match on the full tool name, so only
            // "melronor.production.status" gets the flag. An alias or a differently cased name does
            // not. This boolean is passed to ToolSpec below.
            bool isStatusTool = string.Equals(toolName, "melronor.production.status");

            // Builds the list as srcProp, then every entry of the shared table in order, then
            // idempProps. For example, with two idempProps entries the list holds one source
            // triple, the whole table, and those two triples at the end. ListModule.OfArray
            // creates a fresh F# list from the array on each call, and Append copies that list
            // before adding idempProps after it. Names are not deduplicated, so a srcProp or
            // idempProps triple that reuses a table name such as "action" appears twice. An empty
            // idempProps leaves just the source triple and the table.
            FSharpList<Tuple<string, string, string>> properties =
                ListModule.Append(
                    FSharpList<Tuple<string, string, string>>.Cons(srcProp, ListModule.OfArray(ProductionToolProperties)),
                    idempProps);

            // The arguments are positional and follow the ToolSpec constructor's parameter order,
            // so inserting or reordering parameters there needs a matching change here. Of the
            // final three flags, only isStatusTool depends on the input; false and true are the
            // same for every production tool built here. The fourth argument is always an empty
            // string list.
            return new ToolSpec(
                toolName,
                effect,
                desc,
                FSharpList<string>.Empty,
                properties,
                alias,
                isStatusTool,
                false,
                true);
        }
    }
}
