using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// The studio workbench API: POST {method, source, settings} runs one engine method (see the
/// capabilities' methods list) under a concurrency slot for its kind, and POST {source} to the
/// analysis route answers the authoring analysis alone. A rejected input answers
/// {status: ERROR, error: {code, message[, reasonCode]}} with its HTTP status.
/// </summary>
public static partial class HostWorkbench
{
    internal const int WorkbenchSourceBytes = 1048576;

    static Task WriteWorkbenchError(HttpContext ctx, int status, string code, string message, FSharpOption<string> reasonCode)
    {
        var error = new JsonObject { ["code"] = code, ["message"] = message };
        if (reasonCode != null) error["reasonCode"] = reasonCode.Value;
        return StudioTasks.WriteJson(ctx, status, new JsonObject { ["status"] = "ERROR", ["error"] = error });
    }

    /// <summary>The request body as (method, source, settings); a malformed body is a 400 InputError.</summary>
    static async Task<Tuple<string, string, JsonObject>> ReadWorkbenchBody(HttpContext ctx)
    {
        JsonObject body;
        try { body = await JsonNode.ParseAsync(ctx.Request.Body, cancellationToken: ctx.RequestAborted) as JsonObject; }
        catch (JsonException) { body = null; }
        if (body == null) invalid<Unit>("Request body must be a JSON object.");
        string method = body["method"] is JsonValue mv && mv.TryGetValue<string>(out string m) ? m : "probe";
        string source = body["source"] is JsonValue sv && sv.TryGetValue<string>(out string s) ? s : "";
        if (Encoding.UTF8.GetByteCount(source) > WorkbenchSourceBytes)
            throw new InputError(413, "STUDIO_SOURCE_TOO_LARGE", "Source exceeds the 1 MiB workbench budget.", null);
        JsonObject settings = body["settings"] as JsonObject ?? new JsonObject();
        return Tuple.Create(method, source, (JsonObject)settings.DeepClone());
    }

    internal static async Task handleWorkbenchRequest(string repoRoot, FSharpFunc<Unit, TriPlaneAasRepository> getPrimaryAasRepo, HostProduction.ProductionLedgerStore productionLedger,
        HostControlIr.Service controlIrService, HostHmi.Service hmiService, SemaphoreSlim analysisSlots, SemaphoreSlim projectionSlots, SemaphoreSlim hmiSlots, SemaphoreSlim controlIrSlots,
        SemaphoreSlim projectionQueue, HttpContext ctx)
    {
        if (!HttpMethods.IsPost(ctx.Request.Method))
        {
            await WriteWorkbenchError(ctx, 405, "STUDIO_METHOD_NOT_ALLOWED", "Use POST.", null);
            return;
        }
        SemaphoreSlim slot = null;
        bool queued = false;
        try
        {
            Tuple<string, string, JsonObject> request = await ReadWorkbenchBody(ctx);
            string method = request.Item1;
            bool projection = method is "scada" or "mils" or "scadaStage" or "aasxPackage" or "artifactExport" or "targetSils" or "productionManage";
            slot = method is "hmiDescribe" or "hmiLive" ? hmiSlots
                : method is "controlIr" or "controlMonitor" ? controlIrSlots
                : projection ? projectionSlots
                : analysisSlots;
            // Projections wait for a slot only while they hold a place in the bounded queue; any
            // other kind is refused at once when its slots are full.
            if (projection)
            {
                if (!projectionQueue.Wait(0)) throw new InputError(429, "STUDIO_BUSY", "The workbench is busy; retry shortly.", null);
                queued = true;
                await slot.WaitAsync(ctx.RequestAborted);
            }
            else if (!slot.Wait(0))
            {
                slot = null;
                throw new InputError(429, "STUDIO_BUSY", "The workbench is busy; retry shortly.", null);
            }
            var dispatcher = new RequestDispatcher(repoRoot, getPrimaryAasRepo, productionLedger, controlIrService, hmiService, ctx, request.Item2, request.Item3, method);
            JsonNode result = await Task.Run(dispatcher.Invoke, ctx.RequestAborted);
            await StudioTasks.WriteJson(ctx, 200, result as JsonObject ?? new JsonObject { ["status"] = "OK", ["result"] = result });
        }
        catch (InputError e)
        {
            if (e.status == 429) ctx.Response.Headers["Retry-After"] = "1";
            await WriteWorkbenchError(ctx, e.status, e.code, e.Message, e.reasonCode);
        }
        catch (OperationCanceledException) when (ctx.RequestAborted.IsCancellationRequested)
        {
        }
        finally
        {
            slot?.Release();
            if (queued) projectionQueue.Release();
        }
    }

    /// <summary>POST {source}: the authoring analysis of the source under an analysis slot.</summary>
    internal static async Task handleAnalysisRequest(SemaphoreSlim analysisSlots, HttpContext ctx)
    {
        if (!HttpMethods.IsPost(ctx.Request.Method))
        {
            await WriteWorkbenchError(ctx, 405, "STUDIO_METHOD_NOT_ALLOWED", "Use POST.", null);
            return;
        }
        bool held = false;
        try
        {
            Tuple<string, string, JsonObject> request = await ReadWorkbenchBody(ctx);
            if (!analysisSlots.Wait(0)) throw new InputError(429, "STUDIO_BUSY", "The workbench is busy; retry shortly.", null);
            held = true;
            AuthoringResult analysis = await Task.Run(() => AuthoringEngine.analyze(request.Item2), ctx.RequestAborted);
            await StudioTasks.WriteJson(ctx, 200, JsonSerializer.SerializeToNode(analysis, options).AsObject());
        }
        catch (InputError e)
        {
            if (e.status == 429) ctx.Response.Headers["Retry-After"] = "1";
            await WriteWorkbenchError(ctx, e.status, e.code, e.Message, e.reasonCode);
        }
        catch (OperationCanceledException) when (ctx.RequestAborted.IsCancellationRequested)
        {
        }
        finally
        {
            if (held) analysisSlots.Release();
        }
    }
}

public static partial class HostWorkbench
{
    static string RequiredSetting(JsonObject settings, string name, int limit)
    {
        FSharpOption<string> value = StudioWeb.ReadBoundedOptionalString(settings, name, limit, name + " must be a string of at most " + limit + " characters.");
        return value != null ? value.Value : invalid<string>(name + " is required.");
    }

    /// <summary>aasxPackage: the source compiled into an AASX package (optional twinBinding and targetProfile settings), returned with its digests and base64 bytes.</summary>
    public static JsonNode buildAasxPackageNode(string source, JsonObject settings)
    {
        if (source != null && source.Contains('\uFEFF')) throw new InputError(422, "DS2-E001", "UTF-8 BOM is not allowed in DSL source.", null);
        int scanPeriodMs = readOptionalScanPeriodMs(settings);
        FSharpOption<string> targetProfile = StudioWeb.ReadBoundedOptionalString(settings, "targetProfile", 64, "targetProfile must be a string of at most 64 characters.");
        FSharpOption<string> twinBinding = settings["twinBinding"] switch
        {
            null => null,
            JsonObject o => FSharpOption<string>.Some(o.ToJsonString()),
            _ => invalid<FSharpOption<string>>("twinBinding must be an object.")
        };
        FSharpResult<AasxBuildResult, Tuple<string, string>> build = AasxPackageEngine.buildPackage(source ?? "", twinBinding, targetProfile, scanPeriodMs, null, null);
        if (build.IsError) throw new InputError(422, build.ErrorValue.Item1, build.ErrorValue.Item2, null);
        AasxBuildResult built = build.ResultValue;
        return new JsonObject
        {
            ["status"] = "OK",
            ["projectName"] = built.ProjectName,
            ["projectUid"] = built.ProjectUid,
            ["languageVersion"] = built.LanguageVersion,
            ["targetProfile"] = built.TargetProfile,
            ["sourceSha256"] = built.SourceSha256,
            ["aasxSha256"] = built.AasxSha256,
            ["sealDigest"] = built.SealDigest,
            ["sizeBytes"] = built.AasxBytes.Length,
            ["contentBase64"] = Convert.ToBase64String(built.AasxBytes)
        };
    }

    /// <summary>
    /// targetSils: the source run closed-loop on the DS engine against a bundled SILS sample plant
    /// (sampleName, entryRef, termRef, optional scanPeriodMs, maxScans, maxSampledFrames, runId),
    /// with the independent equivalence comparison when equivalence=true.
    /// </summary>
    public static JsonNode buildTargetSilsNode(string repoRoot, string source, JsonObject settings)
    {
        string sampleName = RequiredSetting(settings, "sampleName", 32);
        string entryRef = RequiredSetting(settings, "entryRef", 256);
        string termRef = RequiredSetting(settings, "termRef", 256);
        int scanPeriodMs = readOptionalScanPeriodMs(settings);
        int maxScans = readOptionalIntRangeSetting(settings, "maxScans", 1, 100000, 2000);
        int maxSampledFrames = readOptionalIntRangeSetting(settings, "maxSampledFrames", 0, 1000, 60);
        bool equivalence = readOptionalBoolSetting(settings, "equivalence", false);
        string sourceSha256 = HostSerializers.computeSha256Hex(source ?? "");
        FSharpOption<string> runIdOpt = StudioWeb.ReadBoundedOptionalString(settings, "runId", 128, "runId must be a string of at most 128 characters.");
        string runId = runIdOpt != null ? runIdOpt.Value : "studio-target-sils-" + sourceSha256.Replace("sha256:", "").Substring(0, 12);
        Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.PlantProgram> plants = loadSamplePlantOpt(repoRoot, sampleName);
        JsonNode equivalenceNode = equivalence ? BuildEquivalenceReportNode(source ?? "", plants, entryRef, termRef, scanPeriodMs, maxScans, runId, null) : null;
        return BuildSilsReportJson(source ?? "", FSharpOption<string>.Some(sampleName), plants, entryRef, termRef, scanPeriodMs, maxScans, maxSampledFrames, sourceSha256, runId, equivalenceNode, null);
    }
}
