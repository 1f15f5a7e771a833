// HostControlIr.Service: its start, the workbench call (controlIr / controlMonitor), the session
// frame and disposal, which no file held (002-state).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlcProgram = Melronor.Codegen.PlcProgram;

namespace Melronor.Host;

public static partial class HostControlIr
{
    public partial class Service
    {
        /// <summary>
        /// No sessions or programs yet; prepared programs share a 64 MiB retention budget.
        /// </summary>
        public Service()
        {
            gate = new object();
            sessions = new Dictionary<string, Entry>(StringComparer.Ordinal);
            programs = new Dictionary<string, ProgramEntry>(StringComparer.Ordinal);
            programByteBudget = 64L * 1024L * 1024L;
            pageJsonOptions = new JsonSerializerOptions { WriteIndented = false };
            disposed = false;
        }

        /// <summary>Drops every session and program; later calls are refused.</summary>
        public void Dispose()
        {
            lock (gate)
            {
                disposed = true;
                sessions.Clear();
                programs.Clear();
            }
        }

        /// <summary>
        /// The session's current monitor frame (read under the session's lock) with the call's
        /// own fields laid over it.
        /// </summary>
        internal JsonObject frame(Entry entry, JsonObject value)
        {
            JsonObject current;
            lock (entry.Session.syncRoot)
            {
                current = entry.Session.frame();
            }
            foreach (KeyValuePair<string, JsonNode> kv in value)
                current[kv.Key] = kv.Value?.DeepClone();
            return current;
        }

        /// <summary>
        /// One workbench call. controlIr inspects the source (the control IR document; the
        /// compiled PLC program too when includeProgram is set), or reads a page of a prepared
        /// program by its index hash (action "page"). controlMonitor reads or steps a retained
        /// monitor session by runId.
        /// </summary>
        internal JsonNode Invoke(string method, string source, JsonObject settings)
        {
            lock (gate)
            {
                if (disposed)
                    return fail<JsonNode>("CONTROL_IR_UNAVAILABLE", "The control IR service has stopped");
            }
            JsonObject args = settings ?? new JsonObject();
            int period = number(args, "scanPeriodMs", 10, 60000);
            string action = text(args, "action", string.Equals(method, "controlIr") ? "inspect" : "read");
            if (string.Equals(method, "controlIr"))
            {
                switch (action)
                {
                    case "inspect":
                    {
                        JsonObject doc = ControlInspection.compile(source, period);
                        if (flag(args, "includeProgram", false))
                            doc["program"] = PlcProgram.compile(source, period);
                        return doc;
                    }
                    case "page":
                    {
                        ProgramEntry prepared;
                        lock (gate)
                        {
                            prepared = resolveProgram(source, period, text(args, "indexHash", ""));
                            prepared.LastRead = DateTimeOffset.UtcNow;
                        }
                        var ids = new List<int>();
                        if (args["networkIds"] is JsonArray arr)
                        {
                            foreach (JsonNode n in arr)
                                ids.Add(n is JsonValue v && v.TryGetValue<int>(out int id) ? id : fail<int>("CONTROL_IR_REQUEST", "networkIds must be integers"));
                        }
                        return prepared.Prepared.Page.Invoke(ListModule.OfSeq(ids));
                    }
                    default:
                        return fail<JsonNode>("CONTROL_IR_REQUEST", "Unsupported controlIr action '" + action + "'");
                }
            }
            string runId = text(args, "runId", "");
            Entry entry;
            lock (gate)
            {
                if (!sessions.TryGetValue(runId, out entry))
                    return fail<JsonNode>("CONTROL_MONITOR_SESSION_NOT_FOUND", "No control monitor session '" + runId + "' is retained");
                string sourceHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
                if (!string.Equals(entry.SourceHash, sourceHash, StringComparison.Ordinal))
                    return fail<JsonNode>("CONTROL_MONITOR_SOURCE_CHANGED", "The session was started for another source");
                entry.LastRead = DateTimeOffset.UtcNow;
            }
            if (!string.Equals(action, "read"))
                return fail<JsonNode>("CONTROL_IR_REQUEST", "Unsupported controlMonitor action '" + action + "'");
            return reply(entry, new JsonObject());
        }
    }
}
