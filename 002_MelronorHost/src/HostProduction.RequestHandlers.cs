/*
 * Helpers and endpoint handlers for the production HTTP API. mapRoutes binds each production route
 * to a handler object; the status, export and capabilities paths call into the ledger or
 * capability JSON through the Handle* methods, and the other POST routes share one route factory.
 * Every handler applies CORS first and answers OPTIONS with 204 before doing any work. The
 * remaining methods check an owner token and request origin, parse optional query values, compile
 * DS2 source before a production scan, and compare sidecar counters with the local summary.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Runtime.ProductionManagement;
#nullable disable warnings

namespace Melronor.Host {
  public static partial class HostProduction {
    /// <summary>
    /// Looks up work tid and returns (guard blocked, interlock blocked). An unknown tid yields
    /// (false, false), so it is never reported as blocked. If the work has no effective interlocks,
    /// ForAll over the empty list is true and the second flag is false.
    /// </summary>
    internal static Tuple<bool, bool> CheckWorkSafety(ControlProjectIr ir, IrProductionTopology topo, Dictionary<string, ScalarExpression> compiledGuards, FSharpRef<FSharpMap<string, ScalarValue>> scanEnv, string tid) {
      var matchValue = MapModule.TryFind<string, IrWork>(tid, topo.WorksById);
      if (matchValue != null) {
        var w = matchValue.Value;
        var whenOk = EvaluateWorkGuard(ir, compiledGuards, scanEnv, w, true, w.WhenExpr);
        var allInterlocksClear = ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>(new InterlockGuardCheck(ir, compiledGuards, scanEnv), IrSafetyInterlock.effectiveWorkInterlocks(ir, w));
        return Tuple.Create(!whenOk, !allInterlocksClear);
      }
      return Tuple.Create(false, false);
    }

    /// <summary>
    /// Copies the sidecar object into the output under its own key and reads seven counters, each
    /// defaulting to -1 when missing or null. Parity passes only if all seven equal the summary, so
    /// one missing field fails it unless the summary value is also -1. The result tag is not
    /// checked: ResultValue is read directly, and a non-numeric field makes GetValue throw.
    /// </summary>
    internal static void AddSidecarParityResult(ProductionSummarySnapshot summary, JsonObject outObj, FSharpResult<JsonObject, string> matchValue, Unit unitVar) {
      var sidecar = matchValue.ResultValue;
      outObj["pythonEvdazaSidecar"] = sidecar;
      var py = sidecar.ContainsKey("failureCount") && sidecar["failureCount"] is not null ? sidecar["failureCount"].GetValue<int>() : -1;
      var pc = sidecar.ContainsKey("candidateCount") && sidecar["candidateCount"] is not null ? sidecar["candidateCount"].GetValue<int>() : -1;
      var plf = sidecar.ContainsKey("lineFailureCount") && sidecar["lineFailureCount"] is not null ? sidecar["lineFailureCount"].GetValue<int>() : -1;
      var ptw = sidecar.ContainsKey("totalTokenWorkMs") && sidecar["totalTokenWorkMs"] is not null ? sidecar["totalTokenWorkMs"].GetValue<long>() : -1L;
      var ptwait = sidecar.ContainsKey("totalTokenWaitMs") && sidecar["totalTokenWaitMs"] is not null ? sidecar["totalTokenWaitMs"].GetValue<long>() : -1L;
      var prep = sidecar.ContainsKey("repairTimeMs") && sidecar["repairTimeMs"] is not null ? sidecar["repairTimeMs"].GetValue<long>() : -1L;
      var peq = sidecar.ContainsKey("equipmentPrepMs") && sidecar["equipmentPrepMs"] is not null ? sidecar["equipmentPrepMs"].GetValue<long>() : -1L;
      var parityOk = py == summary.FailureCount && pc == summary.CandidateCount && plf == summary.LineFailureCount && ptw == summary.TotalTokenWorkMs && ptwait == summary.TotalTokenWaitMs && prep == summary.RepairTimeMs && peq == summary.EquipmentPrepMs;
      outObj["pythonSidecarParityPass"] = JsonValue.Create(parityOk);
    }

    /// <summary>
    /// Clamps scan options, compiles the source and hands the parsed document to RunProductionScan.
    /// scanPeriodMs defaults to 10 and is clamped to 1..1000. For maxScans, the "maxScans" key is
    /// preferred, "scans" is the fallback, the default is 200 and the range is 1..200000. For
    /// example, scans=500000 gives 200000. maxScanOpt stays null when neither key is present, so
    /// RunProductionScan can tell a default from an explicit value.
    /// </summary>
    internal static FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>> ParseAndPrepareScan(string source, JsonObject opts, string repoRoot, FSharpOption<string> rawExecModeOpt, bool hasDsSils, Unit unitVar) {
      int scanPeriodMs;
      scanPeriodMs = Math.Max(1, Math.Min(1000, HostProductionSils.TryGetInt(opts, "scanPeriodMs", 10)));
      int maxScans;
      var maxScanOpt = opts != null && (opts.ContainsKey("maxScans") || opts.ContainsKey("scans")) ? FSharpOption<int>.Some(Math.Max(1, Math.Min(200000, HostProductionSils.TryGetInt(opts, "maxScans", HostProductionSils.TryGetInt(opts, "scans", 200))))) : null;
      maxScans = maxScanOpt != null ? maxScanOpt.Value : 200;
      var parsed = CoreEngine.parseAndAnalyzeDs2(source);
      var doc = parsed.Item1;
      var diags = parsed.Item2;
      var firstErr = ListModule.Filter<Diagnostic>(ErrorDiagnosticFilter.Default, diags);
      // TailOrNull is non-null only for a non-empty F# list. Any diagnostic kept by the filter
      // stops the run with 422 and all kept messages joined by "; ".
      if (firstErr.TailOrNull != null) {
        var msgs = ListModule.Map<Diagnostic, string>(DiagnosticFormatter.Default, firstErr);
        var joined = StringModule.Concat("; ", msgs);
        return FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>>.NewError(Tuple.Create(422, "DS2-COMPILE-ERROR", joined));
      }
      return RunProductionScan(source, opts, repoRoot, rawExecModeOpt, hasDsSils, scanPeriodMs, maxScanOpt, maxScans, doc, null);
    }

    /// <summary>
    /// Same check as AddSidecarParityResult, but only four counters are compared. Line failures,
    /// repair time and equipment prep are not part of this parity result.
    /// </summary>
    internal static void AddStatusParityResult(ProductionSummarySnapshot summary, JsonObject outObj, FSharpResult<JsonObject, string> matchValue, Unit unitVar) {
      var sidecar = matchValue.ResultValue;
      outObj["pythonEvdazaSidecar"] = sidecar;
      var py = sidecar.ContainsKey("failureCount") && sidecar["failureCount"] is not null ? sidecar["failureCount"].GetValue<int>() : -1;
      var pc = sidecar.ContainsKey("candidateCount") && sidecar["candidateCount"] is not null ? sidecar["candidateCount"].GetValue<int>() : -1;
      var ptw = sidecar.ContainsKey("totalTokenWorkMs") && sidecar["totalTokenWorkMs"] is not null ? sidecar["totalTokenWorkMs"].GetValue<long>() : -1L;
      var ptwait = sidecar.ContainsKey("totalTokenWaitMs") && sidecar["totalTokenWaitMs"] is not null ? sidecar["totalTokenWaitMs"].GetValue<long>() : -1L;
      var parityOk = py == summary.FailureCount && pc == summary.CandidateCount && ptw == summary.TotalTokenWorkMs && ptwait == summary.TotalTokenWaitMs;
      outObj["pythonSidecarParityPass"] = JsonValue.Create(parityOk);
    }

    internal static bool hasVerifiedOwnerHeader(HttpContext ctx) {
      // MELRONOR_AUTH_TOKEN wins whenever it is non-blank; MELRONOR_HILS_OWNER_TOKEN is read only as
      // a fallback. Both are trimmed before use.
      var expected = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
      if (string.IsNullOrWhiteSpace(expected)) {
        var hils = Environment.GetEnvironmentVariable("MELRONOR_HILS_OWNER_TOKEN");
        expected = !string.IsNullOrWhiteSpace(hils) ? hils.Trim() : "";
      } else {
        expected = expected.Trim();
      }
      // With no configured token, every request fails the check rather than passing.
      if (string.Equals(expected, "")) {
        return false;
      }
      string supplied;
      // Authorization takes precedence: if present, X-Melronor-Hils-Token is ignored even when the
      // Authorization value is empty. A "Bearer " prefix is stripped case-insensitively, and a
      // value without it is used whole as the token.
      if (ctx.Request.Headers.ContainsKey("Authorization")) {
        var rawAuth = ((string)ctx.Request.Headers["Authorization"].ToString()).Trim();
        supplied = rawAuth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? rawAuth.Substring(7).Trim() : rawAuth;
      } else if (ctx.Request.Headers.ContainsKey("X-Melronor-Hils-Token")) {
        supplied = ((string)ctx.Request.Headers["X-Melronor-Hils-Token"].ToString()).Trim();
      } else {
        supplied = "";
      }
      // A blank or missing credential is rejected before any comparison.
      if (string.Equals(supplied, "")) {
        return false;
      }
      var ea = Serialization.DownloadCache.Utf8NoBom.GetBytes(expected);
      var sa = Serialization.DownloadCache.Utf8NoBom.GetBytes(supplied);
      // FixedTimeEquals compares equal-length byte arrays without stopping at the first
      // difference. Arrays of different lengths fail here directly.
      if (ea.Length == sa.Length) {
        return CryptographicOperations.FixedTimeEquals((ReadOnlySpan<byte>)ea, (ReadOnlySpan<byte>)sa);
      }
      return false;
    }

    /// <summary>
    /// A request counts as direct loopback only when neither X-Forwarded-For nor X-Real-IP is
    /// present. A request that passed through a proxy is not treated as local even if the socket
    /// peer is loopback. A null context returns false.
    /// </summary>
    internal static bool isDirectLoopback(HttpContext ctx) {
      if (ctx != null && !ctx.Request.Headers.ContainsKey("X-Forwarded-For") && !ctx.Request.Headers.ContainsKey("X-Real-IP")) {
        return HostPrivacy.isLoopbackRemoteIp(ctx);
      }
      return false;
    }

    /// <summary>
    /// A request with no Origin header passes, as requests from non-browser clients usually omit
    /// it. Several Origin values, a blank value, "*" or "null" are rejected. Otherwise the origin
    /// must parse as an absolute URI whose host satisfies isAllowedCorsOriginHost.
    /// </summary>
    internal static bool isAllowedPostOrigin(HttpContext ctx) {
      var originValues = ctx.Request.Headers["Origin"];
      if (originValues.Count == 0) {
        return true;
      }
      if (originValues.Count > 1) {
        return false;
      }
      var origin = originValues.ToString().Trim();
      if (string.IsNullOrWhiteSpace(origin) || string.Equals(origin, "*") || origin.Equals("null", StringComparison.OrdinalIgnoreCase)) {
        return false;
      }
      Uri uri;
      if (Uri.TryCreate(origin, UriKind.Absolute, out uri)) {
        return isAllowedCorsOriginHost(uri.Host);
      }
      return false;
    }

    /// <summary>
    /// Echoes back the exact single origin instead of "*", only when its host passes
    /// isAllowedCorsOriginHost. Vary: Origin keeps caches from reusing the header for another
    /// origin. The private-network allowance is added only in local agent mode and only when the
    /// preflight asks for it. A disallowed origin gets no CORS headers at all.
    /// </summary>
    internal static void applyCors(HttpContext ctx) {
      var originValues = ctx.Request.Headers["Origin"];
      if (originValues.Count == 1) {
        var origin = originValues.ToString().Trim();
        if (!string.IsNullOrWhiteSpace(origin) && !string.Equals(origin, "*")) {
          Uri u;
          if (Uri.TryCreate(origin, UriKind.Absolute, out u) && isAllowedCorsOriginHost(u.Host)) {
            ctx.Response.Headers["Access-Control-Allow-Origin"] = origin;
            ctx.Response.Headers["Vary"] = "Origin";
            ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, POST, OPTIONS";
            ctx.Response.Headers["Access-Control-Allow-Headers"] = "Content-Type, Authorization, X-Melronor-Hils-Token";
            if (HostPrivacy.isLocalAgentMode() && ctx.Request.Headers.ContainsKey("Access-Control-Request-Private-Network")) {
              ctx.Response.Headers["Access-Control-Allow-Private-Network"] = "true";
            }
          }
        }
      }
    }

    /// <summary>
    /// An absent key and an unparsable value both return None. Repeated keys are joined with commas
    /// by StringValues.ToString, so ?cursor=1&amp;cursor=2 becomes "1,2", fails TryParse and
    /// returns None.
    /// </summary>
    internal static FSharpOption<long> TryGetQueryInt64(HttpContext ctx, string key) {
      if (ctx.Request.Query.ContainsKey(key)) {
        var s = ((string)ctx.Request.Query[key].ToString()).Trim();
        long n;
        if (long.TryParse(s, out n)) {
          return FSharpOption<long>.Some(n);
        }
        return null;
      }
      return null;
    }

    /// <summary>
    /// Same rules as TryGetQueryInt64, but over the int range. A value such as 3000000000 fails
    /// TryParse and returns None.
    /// </summary>
    internal static FSharpOption<int> TryGetQueryInt32(HttpContext ctx, string key) {
      if (ctx.Request.Query.ContainsKey(key)) {
        var s = ((string)ctx.Request.Query[key].ToString()).Trim();
        int n;
        if (int.TryParse(s, out n)) {
          return FSharpOption<int>.Some(n);
        }
        return null;
      }
      return null;
    }

    /// <summary>
    /// A present but whitespace-only value is treated like an absent key.
    /// </summary>
    internal static FSharpOption<string> TryGetQueryString(HttpContext ctx, string key) {
      if (ctx.Request.Query.ContainsKey(key)) {
        var s = ((string)ctx.Request.Query[key].ToString()).Trim();
        if (string.IsNullOrWhiteSpace(s)) {
          return null;
        }
        return FSharpOption<string>.Some(s);
      }
      return null;
    }

    internal static Task HandleCapabilitiesRequest(HttpContext ctx) {
      applyCors(ctx);
      // CORS headers are set before this check so that the 204 preflight reply carries them.
      if (HttpMethods.IsOptions(ctx.Request.Method)) {
        ctx.Response.StatusCode = 204;
        return Task.CompletedTask;
      }
      FSharpOption<string> execModeOpt;
      var em = TryGetQueryString(ctx, "executionMode");
      // The mode is upper-cased with the invariant culture, so "abc" is passed on as "ABC".
      execModeOpt = em != null ? FSharpOption<string>.Some(em.Value.ToUpperInvariant()) : null;
      var caps = buildModeCapabilitiesJson(execModeOpt);
      // The "status" key is set after the capabilities are built, so it replaces any status value
      // they carry.
      caps["status"] = HostPlcReverse.jStr("OK");
      ctx.Response.StatusCode = 200;
      ctx.Response.ContentType = "application/json; charset=utf-8";
      var body = caps.ToJsonString(HostSerializers.jsonOptions);
      return ctx.Response.WriteAsync(body, ctx.RequestAborted);
    }

    internal static Task HandleStatusRequest(ProductionLedgerStore ledger, HttpContext ctx) {
      applyCors(ctx);
      if (HttpMethods.IsOptions(ctx.Request.Method)) {
        ctx.Response.StatusCode = 204;
        return Task.CompletedTask;
      }
      var a = TryGetQueryInt64(ctx, "windowStartMs");
      var b = TryGetQueryInt64(ctx, "windowEndMs");
      var c = TryGetQueryInt32(ctx, "asOfRevision");
      var d = TryGetQueryInt64(ctx, "cursor");
      // Each parsed value is wrapped in Some whether or not it was present, so an absent or
      // unparsable parameter reaches the ledger as Some(None).
      var result = ledger.BuildStatusJson(FSharpOption<FSharpOption<long>>.Some(a), FSharpOption<FSharpOption<long>>.Some(b), FSharpOption<FSharpOption<int>>.Some(c), FSharpOption<FSharpOption<long>>.Some(d));
      JsonObject toSend;
      int statusCode;
      // Tag 0 is the Ok case. In the error case the tuple supplies the HTTP status, error code and
      // message, in that order.
      if (result.Tag == 0) {
        toSend = result.ResultValue;
        toSend["status"] = HostPlcReverse.jStr("OK");
        statusCode = 200;
      } else {
        toSend = new JsonObject {
          ["status"] = HostPlcReverse.jStr("REJECTED"),
          ["error"] = new JsonObject { ["code"] = HostPlcReverse.jStr(result.ErrorValue.Item2), ["message"] = HostPlcReverse.jStr(result.ErrorValue.Item3) }
        };
        statusCode = result.ErrorValue.Item1;
      }
      ctx.Response.StatusCode = statusCode;
      ctx.Response.ContentType = "application/json; charset=utf-8";
      var body = toSend.ToJsonString(HostSerializers.jsonOptions);
      return ctx.Response.WriteAsync(body, ctx.RequestAborted);
    }

    internal static Task HandleExportCsvRequest(ProductionLedgerStore ledger, HttpContext ctx) {
      applyCors(ctx);
      if (HttpMethods.IsOptions(ctx.Request.Method)) {
        ctx.Response.StatusCode = 204;
        return Task.CompletedTask;
      }
      var csv = ledger.ExportCsv();
      ctx.Response.StatusCode = 200;
      ctx.Response.ContentType = "text/csv; charset=utf-8";
      // The attachment disposition makes browsers save the body under a fixed file name instead of
      // displaying it.
      ctx.Response.Headers["Content-Disposition"] = "attachment; filename=\"production-token-ledger.csv\"";
      return ctx.Response.WriteAsync(csv, ctx.RequestAborted);
    }

    /// <summary>
    /// One route factory is shared by all POST-only routes. The status, export and capabilities
    /// handlers get the ledger, or the ledger and AAS repository getter, directly. Capabilities
    /// also accepts POST, while status and export accept only GET and OPTIONS.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static void mapRoutes(WebApplication app, string repoRoot, ProductionLedgerStore ledger, FSharpFunc<Unit, TriPlaneAasRepository> getAasRepo) {
      FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory = new AasRouteHandlerFactory(repoRoot, ledger, getAasRepo);
      app.MapMethods("/api/production/capabilities", new[] { "GET", "POST", "OPTIONS" }, new CapabilitiesEndpoint(repoRoot, ledger, getAasRepo).Invoke);
      app.MapMethods("/api/production/status", new[] { "GET", "OPTIONS" }, new LedgerPostHandler(ledger).Invoke);
      app.MapMethods("/api/production/export.csv", new[] { "GET", "OPTIONS" }, new ExportCsvEndpoint(ledger).Invoke);
      app.MapMethods("/api/production/manage", new[] { "POST", "OPTIONS" }, new EvaluateActionHandler(routeFactory).Invoke);
      app.MapMethods("/api/production/evaluate", new[] { "POST", "OPTIONS" }, new EvaluateEndpoint(routeFactory).Invoke);
      app.MapMethods("/api/production/ingest", new[] { "POST", "OPTIONS" }, new IngestEndpoint(routeFactory).Invoke);
      app.MapMethods("/api/production/correct", new[] { "POST", "OPTIONS" }, new CorrectEndpoint(routeFactory).Invoke);
      app.MapMethods("/api/production/correction", new[] { "POST", "OPTIONS" }, new CorrectAliasHandler(routeFactory).Invoke);
      app.MapMethods("/api/production/repair-session", new[] { "POST", "OPTIONS" }, new AddRepairSessionHandler(routeFactory).Invoke);
      app.MapMethods("/api/production/replay", new[] { "POST", "OPTIONS" }, new ReplayEndpoint(routeFactory).Invoke);
      app.MapMethods("/api/production/reset", new[] { "POST", "OPTIONS" }, new ResetEndpoint(routeFactory).Invoke);
    }
  }
}
