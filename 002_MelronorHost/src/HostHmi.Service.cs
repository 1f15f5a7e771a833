using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The HMI panel service behind the workbench methods hmiDescribe and hmiLive. hmiDescribe
/// answers the lowered binding plan of a source (cached by source digest). hmiLive runs one
/// operator panel per run_id: op "open" compiles the source and starts a manual session, "steps"
/// applies operator steps, "playback" changes the host clock (play/pause, speed, advance),
/// "close" ends the panel, and any other op polls the live state. A 100 ms timer advances playing
/// panels and drops idle panels and expired input holds.
/// </summary>
public static partial class HostHmi
{
    public partial class Service
    {
        const int DescribeCacheLimit = 64;
        const int PanelLimit = 64;

        public Service()
        {
            panels = new ConcurrentDictionary<string, LivePanel>(StringComparer.Ordinal);
            describeCache = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            describeOrder = new Queue<string>();
            describeGate = new object();
            gate = new object();
            timer = new Timer(new TickHandler { @this = this }.Invoke, null, 100, 100);
        }

        public JsonNode Invoke(string method, string source, JsonObject settings)
        {
            try
            {
                return string.Equals(method, "hmiDescribe") ? describe(source) : live(source, settings ?? new JsonObject());
            }
            catch (Unsupported e)
            {
                return UnsupportedJson(method, e.code, e.detail);
            }
        }

        internal JsonObject describe(string source)
        {
            string key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source ?? ""))).ToLowerInvariant();
            lock (describeGate)
            {
                if (describeCache.TryGetValue(key, out JsonObject cached)) return (JsonObject)cached.DeepClone();
            }
            Tuple<Melronor.Core.AuthoringResult, Melronor.Core.SdfDocument, Melronor.Ir.ControlProjectIr> compiled = compileSource(source);
            JsonObject document = planToJson(Melronor.Ir.HmiBinding.lower(compiled.Item1, compiled.Item2, compiled.Item3));
            document["schema"] = "melronor-hmi-document/1";
            document["status"] = "ok";
            document["source_hash"] = compiled.Item1.sourceHash;
            lock (describeGate)
            {
                if (!describeCache.ContainsKey(key))
                {
                    describeCache[key] = document;
                    describeOrder.Enqueue(key);
                    while (describeOrder.Count > DescribeCacheLimit) describeCache.Remove(describeOrder.Dequeue());
                }
            }
            return (JsonObject)document.DeepClone();
        }

        static FSharpOption<int[]> networkIds(JsonObject settings)
        {
            if (settings["observe_network_ids"] is not JsonArray ids) return null;
            var values = new List<int>();
            foreach (JsonNode id in ids)
            {
                if (id is JsonValue v && v.TryGetValue<int>(out int n) && n >= 0) values.Add(n);
                else throw new Unsupported("HMI-ETYPE", "observe_network_ids must be non-negative integers.");
            }
            return FSharpOption<int[]>.Some(values.ToArray());
        }

        internal JsonObject live(string source, JsonObject settings)
        {
            string op = strictText(settings, "op", "poll");
            string runId = strictText(settings, "run_id", "");
            bool observePlc = strictBool(settings, "observe_plc", false);
            bool includePlan = strictBool(settings, "include_plan", false);
            int after = strictInt(settings, "after", 0, 0, int.MaxValue);
            if (string.Equals(op, "open") || string.Equals(runId, ""))
            {
                if (panels.Count >= PanelLimit) throw new Unsupported("HMI-ELIMIT", "Too many open HMI panels; close one first.");
                string mode = strictText(settings, "mode", "manual");
                HmiSession hmi = createSessionRetaining(MilsFrameRetention.NewRetainRecent(2048), source, mode);
                string id = "hmi-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                var panel = new LivePanel(id, source ?? "", new object(), hmi, planToJson(hmi.plan), new Dictionary<string, Tuple<string, JsonObject>>(StringComparer.Ordinal),
                    new Queue<string>(), new Dictionary<string, DateTime>(StringComparer.Ordinal), false, 1.0, 0.0, 0L, 0, DateTime.UtcNow, "", null, false, null);
                panels[id] = panel;
                lock (panel.Gate2) return liveJson(panel, 0, observePlc, networkIds(settings), true);
            }
            if (!panels.TryGetValue(runId, out LivePanel found))
                throw new Unsupported("HMI-ERUN", "Unknown or expired run_id; open a new panel.");
            if (string.Equals(op, "close"))
            {
                panels.TryRemove(runId, out _);
                return new JsonObject { ["schema"] = "melronor-hmi-live/1", ["run_id"] = runId, ["status"] = "closed" };
            }
            lock (found.Gate2)
            {
                var receipts = new JsonArray();
                if (string.Equals(op, "steps"))
                {
                    if (settings["steps"] is not JsonArray steps || steps.Count > 256)
                        throw new Unsupported("HMI-ETYPE", "steps must be an array of at most 256 operator steps.");
                    foreach (JsonNode step in steps)
                    {
                        if (step is not JsonObject stepObject) throw new Unsupported("HMI-ETYPE", "Each step must be an object.");
                        JsonObject receipt = applyOperatorStep(found.Session2, stepObject);
                        if (string.Equals(strictText(stepObject, "kind", ""), "HOLD_INPUT"))
                            found.Holds2[strictText(stepObject, "input", "")] = DateTime.UtcNow;
                        receipts.Add(receipt);
                    }
                    found.Revision = found.Revision2 + 1;
                }
                else if (string.Equals(op, "playback"))
                {
                    string requestId = strictText(settings, "requestId", "");
                    string payload = settings.ToJsonString();
                    HandlePlaybackCommand(settings, found, requestId, requestId, payload, null);
                }
                found.LastUsed = DateTime.UtcNow;
                JsonObject result = liveJson(found, after, observePlc, networkIds(settings), includePlan);
                if (receipts.Count > 0) result["receipts"] = receipts;
                return result;
            }
        }

        /// <summary>Timer tick: playing panels advance by elapsed time at their speed (one scan per period); idle panels and lapsed holds go.</summary>
        internal void tick(object state)
        {
            if (disposed || Interlocked.Exchange(ref ticking, 1) == 1) return;
            try
            {
                DateTime now = DateTime.UtcNow;
                foreach (KeyValuePair<string, LivePanel> kv in panels.ToArray())
                {
                    LivePanel panel = kv.Value;
                    if (!Monitor.TryEnter(panel.Gate2)) continue;
                    try
                    {
                        if (now - panel.LastUsed2 > ttl)
                        {
                            panels.TryRemove(kv.Key, out _);
                            continue;
                        }
                        foreach (string input in panel.Holds2.Where(h => new ExpiredHoldFilter(now).Invoke(h)).Select(h => h.Key).ToList())
                            panel.Holds2.Remove(input);
                        if (!panel.Playing2) continue;
                        long nowTicks = Stopwatch.GetTimestamp();
                        if (panel.LastTickTicks2 == 0L) { panel.LastTickTicks = nowTicks; continue; }
                        double elapsedMs = (nowTicks - panel.LastTickTicks2) * 1000.0 / Stopwatch.Frequency;
                        panel.LastTickTicks = nowTicks;
                        double scans = elapsedMs * panel.Speed2 / Math.Max(1, panel.Session2.operatorSession.Period) + panel.Carry2;
                        int whole = (int)Math.Min(Math.Floor(scans), 1000.0);
                        panel.Carry = scans - Math.Floor(scans);
                        if (whole > 0)
                        {
                            try { advanceLive(panel, whole); panel.Revision = panel.Revision2 + 1; }
                            catch (Exception e) { panel.Playing = false; panel.Error = e.Message; }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(panel.Gate2);
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref ticking, 0);
            }
        }

        public void Dispose()
        {
            disposed = true;
            timer?.Dispose();
            panels.Clear();
        }
    }
}
