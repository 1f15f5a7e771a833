using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostMils
{
    /// <summary>
    /// The workbench "mils" method: the source runs as a MODEL execution (MILS) of one Active
    /// system (settings systemId, else the first Active system) for at most maxScans scans of
    /// scanPeriodMs. The system's entry works (or settings entryWorkId, optionally limited to the
    /// works of flowId) start at scan 0; feed.commands [{scan, api}] start the entry's API command
    /// work again at their scans. The run stops early once nothing runs and no command or edge is
    /// pending, or at the first guard block. Frames are the engine's change frames plus a full final frame,
    /// from fromScan on. A rejected source or option answers status "unsupported" with its code.
    /// </summary>
    public static JsonObject runFromSource(string source, JsonObject settings)
    {
        JsonObject options = settings ?? new JsonObject();
        try
        {
            string text = source ?? "";
            int period = readNumber(options, "scanPeriodMs", 10, 60000);
            int maxScans = readNumber(options, "maxScans", 200, 20000);
            int sampleEvery = readNumber(options, "sampleEveryScans", 1, maxScans);
            int fromScan = options.ContainsKey("fromScan") ? readFeedInt(options["fromScan"], "fromScan", maxScans) : 0;
            string systemId = readId(options, "systemId");
            if (systemId.Length == 0)
            {
                AuthoringResult analysis = analyzeAndLower(text, period).Item1;
                AuthoringSystem active = Array.Find(analysis.systems, s => string.Equals(s.kind, "active"));
                systemId = active == null ? "" : active.id;
            }
            FSharpResult<MilsSessionPreparation, Tuple<string, string>> prepared = prepareSession(text, systemId, period);
            if (prepared.IsError)
                return unsupportedJson(prepared.ErrorValue.Item1, prepared.ErrorValue.Item2);
            MilsSessionPreparation prep = prepared.ResultValue;
            ControlProjectIr ir = prep.ProjectIr;

            // The entry: the named work of the playing system, else the first initial work.
            string entryId = readId(options, "entryWorkId");
            AuthoringWork entry;
            if (entryId.Length > 0)
            {
                entry = Array.Find(prep.AnalysisResult.works, w => string.Equals(w.id, entryId) && string.Equals(w.systemId, prep.SystemIdValue));
                if (entry == null)
                    throw new Unsupported("MILS-EENTRY", "entryWorkId must name a Work of the selected Active system.");
            }
            else
            {
                entry = Array.Find(prep.AnalysisResult.works, w => prep.EntryWorkIdList.Contains(prep.WorksByAuthoringId[w.id].Id));
            }
            FSharpList<string> initial = entryId.Length > 0
                ? FSharpList<string>.Cons(prep.WorksByAuthoringId[entry.id].Id, FSharpList<string>.Empty)
                : prep.EntryWorkIdList;
            string flowId = readId(options, "flowId");
            if (flowId.Length > 0)
                initial = ListModule.Filter(FuncConvert.FromFunc<string, bool>(id => ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, id) && string.Equals(w.FlowName, flowId)), ir.Works)), initial);

            // Feed commands become starts of the API command work at their scans.
            var starts = new Dictionary<int, FSharpSet<string>>();
            starts[0] = new FSharpSet<string>(initial);
            if (options["feed"] is JsonNode feedNode)
            {
                if (feedNode is not JsonObject feed)
                    throw new Unsupported("MILS-EOPTION", "feed must be an object.");
                if (entry == null)
                    throw new Unsupported("MILS-EENTRY", "A feed needs an entry Work.");
                string entryIr = prep.WorksByAuthoringId[entry.id].Id;
                FSharpList<Tuple<MilsFeedApi, bool, bool>> available = BuildFeedApis(prep.SdfSource, entry, prep.ActiveScopeSet, ir, entryIr, null);
                foreach (JsonNode item in ReadFeedArray(feed, "commands", 256))
                {
                    if (item is not JsonObject command)
                        throw new Unsupported("MILS-EOPTION", "feed commands must be objects.");
                    int scan = readFeedInt(command["scan"], "scan", maxScans);
                    string apiName = ReadFeedApi(entry, available, available.Head.Item1.ApiName, command);
                    MilsFeedApi api = ListModule.Find(FuncConvert.FromFunc<Tuple<MilsFeedApi, bool, bool>, bool>(a => string.Equals(a.Item1.ApiName, apiName)), available).Item1;
                    starts[scan] = (starts.TryGetValue(scan, out FSharpSet<string> at) ? at : SetModule.Empty<string>()).Add(api.CommandWorkId);
                }
            }
            int lastStart = starts.Keys.Max();

            var mils = new MilsEngine.MilsSession(ir, prep.OwnDurationMap, prep.CallList, prep.ObserveTargetMap, initial, prep.ActiveScopeSet, FSharpOption<int>.Some(sampleEvery), MilsFrameRetention.RetainAll);
            FSharpSet<string> empty = SetModule.Empty<string>();
            FSharpMap<string, ScalarValue> noValues = MapModule.Empty<string, ScalarValue>();
            FSharpList<int> lastFired = FSharpList<int>.Empty;
            JsonNode blocked = null;
            bool terminalFinished = false;
            for (int s = 0; s < maxScans; s++)
            {
                var input = new MilsScanInput(starts.TryGetValue(s, out FSharpSet<string> due) ? due : empty, empty, empty, true, null, noValues, noValues);
                MilsStepOutcome outcome = mils.Step(input);
                if (outcome.Blocked != null)
                {
                    blocked = new JsonObject { ["scan"] = s, ["message"] = outcome.Blocked.Value };
                    break;
                }
                lastFired = outcome.Fired;
                terminalFinished = outcome.TerminalFinished;
                if (!outcome.Running && !outcome.PendingEdges && s >= lastStart)
                    break;
            }
            FSharpList<MilsFrame> frames = ListModule.Filter(FuncConvert.FromFunc<MilsFrame, bool>(f => f.Scan >= fromScan), mils.Trace(lastFired));
            return ToJsonObject(ListModule.OfArray(new[]
            {
                Tuple.Create("schema", ToJsonString("melronor-mils/1")),
                Tuple.Create("status", ToJsonString(blocked == null ? "OK" : "blocked")),
                Tuple.Create("executionPolicy", ToJsonString(executionPolicy)),
                Tuple.Create("callDependencyPolicy", ToJsonString(callDependencyPolicy)),
                Tuple.Create("systemId", ToJsonString(prep.SystemIdValue)),
                Tuple.Create("scanPeriodMs", ToJsonNumber(period)),
                Tuple.Create("scans", ToJsonNumber(mils.Scans)),
                Tuple.Create("terminalFinished", (JsonNode)JsonValue.Create(terminalFinished)),
                Tuple.Create("blocked", blocked),
                Tuple.Create("frames", (JsonNode)array(ListModule.Map(FuncConvert.FromFunc<MilsFrame, JsonObject>(f => frameToJson(prep.DisplayedIdMap, prep.EdgesByIndexMap, f)), frames)))
            }));
        }
        catch (Unsupported e)
        {
            return unsupportedJson(e.Data0, e.Data1);
        }
        catch (GuardInputUnavailableException e)
        {
            return unsupportedJson("GUARD-E422_UNSUPPORTED_OR_UNMEASURED", e.Message);
        }
    }

    static JsonObject unsupportedJson(string code, string reason) =>
        ToJsonObject(ListModule.OfArray(new[]
        {
            Tuple.Create("schema", ToJsonString("melronor-mils/1")),
            Tuple.Create("status", ToJsonString("unsupported")),
            Tuple.Create("code", ToJsonString(code)),
            Tuple.Create("reason", ToJsonString(reason))
        }));
}
