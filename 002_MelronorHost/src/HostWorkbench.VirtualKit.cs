using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.Runtime;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Runtime.DsRealControlRuntime;

namespace Melronor.Host;

/// <summary>
/// The workbench virtual kit (a DS-REAL session against the built-in virtual plant, runIds
/// "vk-..."), the workspace listing / project read, and the per-visitor AAS repository. Every
/// virtual-kit answer is {status, virtualKit, runId, ...} or {status: ERROR, error: {code, message}}.
/// </summary>
public static partial class HostWorkbench
{
    internal const int MaxVirtualSessions = 8;
    internal const int MaxVirtualReceipts = 64;
    internal const int MaxVisitorRepos = 32;

    static Task WriteVirtualError(HttpContext ctx, int status, string code, string message) =>
        StudioTasks.WriteJson(ctx, status, new JsonObject { ["status"] = "ERROR", ["error"] = new JsonObject { ["code"] = code, ["message"] = message } });

    static string PrincipalOf(HttpContext ctx)
    {
        FSharpOption<string> principal = ResolveAuthorization(ctx).Item2;
        return principal == null ? "" : principal.Value;
    }

    static async Task<JsonElement> ReadVirtualBody(HttpContext ctx)
    {
        try
        {
            using JsonDocument doc = await JsonDocument.ParseAsync(ctx.Request.Body, default, ctx.RequestAborted);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) return invalid<JsonElement>("Request body must be a JSON object.");
            return doc.RootElement.Clone();
        }
        catch (JsonException)
        {
            return invalid<JsonElement>("Request body must be a JSON object.");
        }
    }

    /// <summary>Seals the session's receipt into the receipt table (oldest dropped past the cap); caller holds the gate.</summary>
    static JsonObject SealVirtualLocked(Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> receipts, List<string> receiptOrder, string runId, VirtualSessionEntry entry)
    {
        JsonObject receipt = entry.Session.StopAndSealReceipt();
        if (!receipts.ContainsKey(runId)) receiptOrder.Add(runId);
        receipts[runId] = Tuple.Create(string.IsNullOrEmpty(entry.Principal) ? null : FSharpOption<string>.Some(entry.Principal), receipt);
        while (receiptOrder.Count > MaxVirtualReceipts)
        {
            receipts.Remove(receiptOrder[0]);
            receiptOrder.RemoveAt(0);
        }
        return receipt;
    }

    /// <summary>
    /// The running virtual session of runId for this caller: 400 without a virtual runId, 404 when
    /// unknown or already expired (an idle session past the TTL is stopped and its receipt sealed),
    /// 403 when another principal started it; a hit refreshes its last use.
    /// </summary>
    internal static FSharpResult<RealControlSession, Tuple<int, string, string>> AttachVirtualSession(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx, string runId)
    {
        static FSharpResult<RealControlSession, Tuple<int, string, string>> Fail(int status, string code, string message) =>
            FSharpResult<RealControlSession, Tuple<int, string, string>>.NewError(Tuple.Create(status, code, message));
        if (!HostHils.IsVirtualRunId(runId))
            return Fail(400, "VIRTUAL_RUN_ID_REQUIRED", "A virtual kit runId (vk-...) is required.");
        string principal = PrincipalOf(ctx);
        lock (virtualGate)
        {
            if (!virtualSessions.TryGetValue(runId, out VirtualSessionEntry entry))
                return Fail(404, "VIRTUAL_SESSION_NOT_FOUND", $"Virtual kit session '{runId}' was not found.");
            if (!string.Equals(entry.Principal, principal, StringComparison.Ordinal))
                return Fail(403, "VIRTUAL_SESSION_FORBIDDEN", "The virtual kit session belongs to another caller.");
            DateTime now = DateTime.UtcNow;
            if (now - entry.LastUsedUtc > virtualIdleTtl || entry.Session.IsStopped)
            {
                virtualSessions.Remove(runId);
                virtualOrder.Remove(runId);
                SealVirtualLocked(virtualReceipts, virtualReceiptOrder, runId, entry);
                return Fail(404, "VIRTUAL_SESSION_EXPIRED", $"Virtual kit session '{runId}' expired after being idle.");
            }
            entry.LastUsedUtc = now;
            return FSharpResult<RealControlSession, Tuple<int, string, string>>.NewOk(entry.Session);
        }
    }

    static Task WriteAttachError(HttpContext ctx, Tuple<int, string, string> error) => WriteVirtualError(ctx, error.Item1, error.Item2, error.Item3);

    /// <summary>POST {runId, steps}: steps (1..1000, default 1) manual scans of the attached session, answered with its snapshot.</summary>
    internal static async Task HandleVirtualSession(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
    {
        try
        {
            JsonElement body = await ReadVirtualBody(ctx);
            string runId = (ReadOptionalString(body, "runId") ?? FSharpOption<string>.Some("")).Value;
            FSharpOption<int> stepsOpt = ReadOptionalInt(body, "steps");
            int steps = stepsOpt == null ? 1 : stepsOpt.Value;
            if (steps < 1 || steps > 1000) invalid<Unit>("steps must be an integer from 1 to 1000.");
            var attach = AttachVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx, runId);
            if (attach.IsError) { await WriteAttachError(ctx, attach.ErrorValue); return; }
            JsonObject snapshot = attach.ResultValue.StepManualScans(steps);
            await StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["runId"] = runId, ["snapshot"] = snapshot });
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }

    /// <summary>POST {source, scanPeriodMs, addressOverrides}: the virtual control plan of the source (no session is started).</summary>
    internal static async Task HandleVirtualPlan(HttpContext ctx)
    {
        try
        {
            JsonElement body = await ReadVirtualBody(ctx);
            FSharpOption<string> source = ReadOptionalString(body, "source");
            if (source == null) invalid<Unit>("source is required.");
            FSharpOption<int> scanOpt = ReadOptionalInt(body, "scanPeriodMs");
            var inspector = new VirtualPlanInspector(ctx, source.Value, scanOpt == null ? 20 : scanOpt.Value, ReadAddressOverrides(body));
            FSharpResult<JsonObject, Tuple<string, string>> plan = await Task.Run(inspector.Invoke, ctx.RequestAborted);
            if (plan.IsError) { await WriteVirtualError(ctx, 422, plan.ErrorValue.Item1, plan.ErrorValue.Item2); return; }
            await StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["plan"] = plan.ResultValue });
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }

    /// <summary>
    /// POST {source | sample, scanPeriodMs, addressOverrides, runId}: starts a virtual kit session
    /// (manual clock, auto start on boot) owned by the caller. Past MaxVirtualSessions the oldest
    /// session is stopped and sealed first.
    /// </summary>
    internal static async Task ihx(string repoRoot, TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
    {
        try
        {
            JsonElement body = await ReadVirtualBody(ctx);
            FSharpOption<string> sourceOpt = ReadOptionalString(body, "source");
            string source;
            if (sourceOpt != null) source = sourceOpt.Value;
            else
            {
                FSharpOption<string> sample = ReadOptionalString(body, "sample");
                if (sample == null) invalid<Unit>("source or sample is required.");
                FSharpResult<string, string> read = tryReadAllowedSampleDs2(repoRoot, sample.Value);
                if (read.IsError) invalid<Unit>(read.ErrorValue);
                source = read.ResultValue;
            }
            FSharpOption<int> scanOpt = ReadOptionalInt(body, "scanPeriodMs");
            FSharpOption<string> requested = ReadOptionalString(body, "runId");
            string runId = requested != null && HostHils.IsVirtualRunId(requested.Value) ? requested.Value : "vk-" + Guid.NewGuid().ToString("N").Substring(0, 16);
            var cfg = new RealSessionStartConfig(FSharpOption<string>.Some(runId), "virtual-kit", RealControlMode.RealControl, RealClockMode.ClockManualStep, source, "virtual-kit", null,
                scanOpt == null ? 20 : scanOpt.Value, null, 1500, ReadAddressOverrides(body), false, false, false, false, false, true, false, null, null);
            var started = await Task.Run(new VirtualSessionStarter(ctx, cfg).Invoke, ctx.RequestAborted);
            if (started.IsError) { await WriteVirtualError(ctx, 422, started.ErrorValue.Item1, started.ErrorValue.Item2); return; }
            RealControlSession session = started.ResultValue;
            lock (virtualGate)
            {
                if (virtualSessions.TryGetValue(runId, out VirtualSessionEntry previous))
                {
                    virtualOrder.Remove(runId);
                    SealVirtualLocked(virtualReceipts, virtualReceiptOrder, runId, previous);
                }
                while (virtualOrder.Count >= MaxVirtualSessions)
                {
                    string oldest = virtualOrder[0];
                    virtualOrder.RemoveAt(0);
                    if (virtualSessions.Remove(oldest, out VirtualSessionEntry evicted))
                        SealVirtualLocked(virtualReceipts, virtualReceiptOrder, oldest, evicted);
                }
                virtualSessions[runId] = new VirtualSessionEntry(session, PrincipalOf(ctx), DateTime.UtcNow);
                virtualOrder.Add(runId);
            }
            await StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["runId"] = runId, ["snapshot"] = session.GetVirtualSnapshotJson() });
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }

    /// <summary>POST {runId, command}: queues one HMI command on the attached session after the session's own validation.</summary>
    internal static async Task ihz(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
    {
        try
        {
            JsonElement body = await ReadVirtualBody(ctx);
            string runId = (ReadOptionalString(body, "runId") ?? FSharpOption<string>.Some("")).Value;
            FSharpOption<string> command = ReadOptionalString(body, "command");
            if (command == null) invalid<Unit>("command is required.");
            var attach = AttachVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx, runId);
            if (attach.IsError) { await WriteAttachError(ctx, attach.ErrorValue); return; }
            RealControlSession session = attach.ResultValue;
            FSharpOption<Tuple<string, string>> rejected = new SessionCommandValidator(session).Invoke(command.Value);
            if (rejected != null) { await WriteVirtualError(ctx, 422, rejected.Value.Item1, rejected.Value.Item2); return; }
            session.EnqueueHmiCommand(command.Value);
            await StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["runId"] = runId, ["accepted"] = command.Value });
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }

    /// <summary>
    /// GET ?runId: the sealed receipt of a stopped virtual session of this caller; a session that
    /// is still running (and not yet idle-expired) answers 409.
    /// </summary>
    internal static Task iia(TimeSpan virtualIdleTtl, object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
    {
        string runId = ctx.Request.Query["runId"].ToString().Trim();
        string principal = PrincipalOf(ctx);
        lock (virtualGate)
        {
            if (virtualSessions.ContainsKey(runId))
            {
                var attach = AttachVirtualSession(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder, virtualReceipts, virtualReceiptOrder, ctx, runId);
                if (attach.IsOk) return WriteVirtualError(ctx, 409, "VIRTUAL_SESSION_RUNNING", $"Virtual kit session '{runId}' is still running; stop it to seal its receipt.");
            }
            if (virtualReceipts.TryGetValue(runId, out Tuple<FSharpOption<string>, JsonObject> found)
                && string.Equals(found.Item1 == null ? "" : found.Item1.Value, principal, StringComparison.Ordinal))
                return StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["runId"] = runId, ["receipt"] = found.Item2.DeepClone() });
        }
        return WriteVirtualError(ctx, 404, "VIRTUAL_RECEIPT_NOT_FOUND", $"Sealed receipt for '{runId}' not found.");
    }

    /// <summary>POST {runId}: stops the caller's virtual session and answers its sealed receipt.</summary>
    internal static async Task iic(object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts, List<string> virtualReceiptOrder, HttpContext ctx)
    {
        try
        {
            JsonElement body = await ReadVirtualBody(ctx);
            string runId = (ReadOptionalString(body, "runId") ?? FSharpOption<string>.Some("")).Value;
            string principal = PrincipalOf(ctx);
            JsonObject receipt = null;
            int status = 404;
            lock (virtualGate)
            {
                if (virtualSessions.TryGetValue(runId, out VirtualSessionEntry entry))
                {
                    if (!string.Equals(entry.Principal, principal, StringComparison.Ordinal)) status = 403;
                    else
                    {
                        virtualSessions.Remove(runId);
                        virtualOrder.Remove(runId);
                        receipt = SealVirtualLocked(virtualReceipts, virtualReceiptOrder, runId, entry);
                        status = 200;
                    }
                }
            }
            if (status == 403) { await WriteVirtualError(ctx, 403, "VIRTUAL_SESSION_FORBIDDEN", "The virtual kit session belongs to another caller."); return; }
            if (status == 404) { await WriteVirtualError(ctx, 404, "VIRTUAL_SESSION_NOT_FOUND", $"Virtual kit session '{runId}' was not found."); return; }
            await StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["virtualKit"] = true, ["runId"] = runId, ["receipt"] = receipt.DeepClone() });
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }

    /// <summary>GET: the .ds2 files of the workspace sample folders (samples/, examples/), as repository-relative paths with their sizes.</summary>
    internal static Task ScanWorkspace(string repoRoot, HttpContext ctx)
    {
        var files = new JsonArray();
        foreach (string dir in new[] { "samples", "examples" })
        {
            string root = Path.Combine(repoRoot, dir);
            if (!Directory.Exists(root)) continue;
            foreach (string path in Directory.EnumerateFiles(root, "*.ds2", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(repoRoot, path).Replace('\\', '/');
                files.Add(new JsonObject { ["path"] = rel, ["bytes"] = new FileInfo(path).Length });
            }
        }
        return StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["files"] = files });
    }

    /// <summary>GET ?path: one workspace project's DS2 source (only under the sample folders).</summary>
    internal static Task HandleProject(string repoRoot, HttpContext ctx)
    {
        string rel = ctx.Request.Query["path"].ToString().Trim();
        if (rel.Length == 0) return WriteVirtualError(ctx, 400, "STUDIO_INPUT_INVALID", "path is required.");
        FSharpResult<string, string> read = tryReadAllowedSampleDs2(repoRoot, rel);
        if (read.IsError) return WriteVirtualError(ctx, 404, "STUDIO_PROJECT_NOT_FOUND", read.ErrorValue);
        return StudioTasks.WriteJson(ctx, 200, new JsonObject { ["status"] = "OK", ["path"] = rel, ["source"] = read.ResultValue });
    }

    /// <summary>
    /// POST {op, source, args, connection}: one AAS repository operation. An authenticated caller
    /// works on its own in-memory repository (at most MaxVisitorRepos, oldest dropped); the
    /// loopback owner works on the primary repository. Private networks are not reachable from here.
    /// </summary>
    internal static async Task HandleVisitorRepo(FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, object visitorRepoGate, Dictionary<string, TriPlaneAasRepository> visitorRepos, List<string> visitorOrder, HttpContext ctx)
    {
        try
        {
            Tuple<bool, FSharpOption<string>> auth = ResolveAuthorization(ctx);
            if (!auth.Item1) { await WriteVirtualError(ctx, 401, "STUDIO_AUTH_REQUIRED", "A valid token or the loopback owner is required."); return; }
            JsonElement body = await ReadVirtualBody(ctx);
            JsonObject args = body.TryGetProperty("args", out JsonElement argsEl) && argsEl.ValueKind == JsonValueKind.Object ? JsonNode.Parse(argsEl.GetRawText()).AsObject() : new JsonObject();
            string op = GetStringPropertyOrDefault(body, "op", "status");
            string source = GetStringPropertyOrDefault(body, "source", "");
            FSharpOption<JsonObject> conn = body.TryGetProperty("connection", out JsonElement connEl) && connEl.ValueKind == JsonValueKind.Object ? FSharpOption<JsonObject>.Some(JsonNode.Parse(connEl.GetRawText()).AsObject()) : null;
            TriPlaneAasRepository repo;
            if (auth.Item2 == null) repo = getPrimaryAasRepo.Invoke(null);
            else
            {
                string key = auth.Item2.Value;
                lock (visitorRepoGate)
                {
                    if (!visitorRepos.TryGetValue(key, out repo))
                    {
                        while (visitorOrder.Count >= MaxVisitorRepos)
                        {
                            visitorRepos.Remove(visitorOrder[0]);
                            visitorOrder.RemoveAt(0);
                        }
                        repo = new TriPlaneAasRepository(null);
                        visitorRepos[key] = repo;
                        visitorOrder.Add(key);
                    }
                }
            }
            var invoker = new AasRepoNodeInvoker(ctx, op, source, args, conn, null, null, false, repo);
            FSharpResult<JsonObject, Tuple<int, string, string>> result = await Task.Run(invoker.Invoke, ctx.RequestAborted);
            if (result.IsError) { await WriteVirtualError(ctx, result.ErrorValue.Item1, result.ErrorValue.Item2, result.ErrorValue.Item3); return; }
            await StudioTasks.WriteJson(ctx, 200, result.ResultValue);
        }
        catch (InputError e)
        {
            await WriteVirtualError(ctx, e.status, e.code, e.Message);
        }
    }
}
