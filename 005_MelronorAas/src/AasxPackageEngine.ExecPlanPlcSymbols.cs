/*
 * Turns a control project IR into two JSON documents: a compiled execution plan and a PLC symbol
 * table. Both builders fill a JsonObject, serialize it with the shared indented options, convert
 * CRLF to LF and append one trailing newline. The exec-plan builder compiles the IR first and
 * falls back to a reduced "not supported" document if compilation throws. The symbol builder
 * merges an optional PLC compilation object with one entry per IO binding. Small helpers map blank
 * strings or empty F# options to JSON null.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Runtime;
using Melronor.Rt;

namespace Melronor.Aas {
  public static partial class AasxPackageEngine {
    /// <summary>
    /// Returns the JSON text, the status string written into it, and the instruction count, which
    /// is 0 on the fallback path.
    /// </summary>
    internal static Tuple<string, string, int> buildExecPlanV2Json(ControlProjectIr ir) {
      // This call sits outside the try, so an exception here propagates to the caller instead of
      // producing the fallback document.
      var defTokens = RuntimeEngine.defaultInitialTokens(ir);
      try {
        var plan = RtEngine.compileIrToExecPlan(ir, defTokens, null);
        var root = new JsonObject();
        root["schema"] = JsonValue.Create("melronor-rt-exec-plan/2.0");
        root["specId"] = JsonValue.Create("MELRONOR-RT-ZEROALLOC-1");
        root["status"] = JsonValue.Create("COMPILED_ZEROALLOC_READY");
        root["projectName"] = JsonValue.Create(plan.ProjectName);
        root["projectUid"] = JsonValue.Create(ir.ProjectUid);
        root["scanPeriodNs"] = JsonValue.Create(plan.ScanPeriodNs);
        root["workCount"] = JsonValue.Create(plan.WorkCount);
        root["edgeCount"] = JsonValue.Create(plan.EdgeCount);
        root["mutexCount"] = JsonValue.Create(plan.MutexCount);
        root["zoneMutexCount"] = JsonValue.Create(plan.ZoneMutexCount);
        // The call-slot count is the length of the plan's caller-index array rather than a
        // separate count field.
        root["callSlotCount"] = JsonValue.Create(plan.CallCallerIdx.Length);
        root["instrCount"] = JsonValue.Create(plan.Code.Length);
        // workIds
        var workIdsArr = new JsonArray();
        foreach (var wid in plan.WorkIds) { workIdsArr.Add(JsonValue.Create(wid)); }
        root["workIds"] = workIdsArr;
        // durationNs
        var durArr = new JsonArray();
        foreach (var d in plan.DurationNs) { durArr.Add(JsonValue.Create(d)); }
        root["durationNs"] = durArr;
        // watchdogNs
        var wdArr = new JsonArray();
        foreach (var w in plan.WatchdogNs) { wdArr.Add(JsonValue.Create(w)); }
        root["watchdogNs"] = wdArr;
        // defaultInitialTokens
        var tokArr = new JsonArray();
        foreach (var t in plan.DefaultInitialTokens) { tokArr.Add(JsonValue.Create(t)); }
        root["defaultInitialTokens"] = tokArr;
        // bytecode
        var bcArr = new JsonArray();
        // Each instruction becomes an object with the opcode cast to its integer value plus its
        // dst, a and b operands.
        foreach (var ins in plan.Code) {
          var o = new JsonObject();
          o["op"] = JsonValue.Create((int)ins.Op);
          o["dst"] = JsonValue.Create(ins.Dst);
          o["a"] = JsonValue.Create(ins.A);
          o["b"] = JsonValue.Create(ins.B);
          bcArr.Add(o);
        }
        root["bytecode"] = bcArr;
        // Forcing LF endings and a final newline makes the output text identical on every
        // platform.
        var json = root.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
        return Tuple.Create(json, "COMPILED_ZEROALLOC_READY", plan.Code.Length);
      } catch (Exception ex) {
        var notSupportedRoot = new JsonObject();
        notSupportedRoot["schema"] = JsonValue.Create("melronor-rt-exec-plan/2.0");
        notSupportedRoot["specId"] = JsonValue.Create("MELRONOR-RT-ZEROALLOC-1");
        notSupportedRoot["status"] = JsonValue.Create("NOT_SUPPORTED_IN_ZEROALLOC_PROFILE");
        notSupportedRoot["projectName"] = JsonValue.Create(ir.ProjectName);
        notSupportedRoot["projectUid"] = JsonValue.Create(ir.ProjectUid);
        notSupportedRoot["workCount"] = JsonValue.Create(ir.Works.Length);
        notSupportedRoot["edgeCount"] = JsonValue.Create(ir.Edges.Length);
        notSupportedRoot["instrCount"] = JsonValue.Create(0);
        notSupportedRoot["reason"] = JsonValue.Create(ex.Message);
        var json = notSupportedRoot.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
        return Tuple.Create(json, "NOT_SUPPORTED_IN_ZEROALLOC_PROFILE", 0);
      }
    }
    /// <summary>
    /// Null, empty or whitespace-only input yields a null node, so the property is written as JSON
    /// null.
    /// </summary>
    internal static JsonNode? StringToJsonValueOrNull(string? s) { if (string.IsNullOrWhiteSpace(s)) { return null; } return JsonValue.Create(s); }
    /// <summary>
    /// Returns only the JSON text and never throws for a missing PLC compilation object.
    /// </summary>
    internal static string buildPlcSymbolsJson(ControlProjectIr ir, FSharpOption<JsonObject>? plcCompOpt) {
      var root = new JsonObject();
      root["schema"] = JsonValue.Create("melronor-plc-symbols/1.0");
      root["projectName"] = JsonValue.Create(ir.ProjectName);
      root["projectUid"] = JsonValue.Create(ir.ProjectUid);
      root["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
      // An F# None option arrives as null, which selects the else branch.
      if (plcCompOpt != null) {
        var pc = plcCompOpt.Value;
        // DeepClone is needed because a System.Text.Json node can belong to only one parent, and
        // these nodes still belong to the source object.
        if (pc.ContainsKey("programName") && pc["programName"] != null) { root["programName"] = pc["programName"]!.DeepClone(); }
        if (pc.ContainsKey("programHash") && pc["programHash"] != null) { root["programHash"] = pc["programHash"]!.DeepClone(); }
        // The variables are stored under both "variables" and "symbols", and each property gets
        // its own clone for the same single-parent reason.
        if (pc.ContainsKey("variables") && pc["variables"] != null) { root["variables"] = pc["variables"]!.DeepClone(); root["symbols"] = pc["variables"]!.DeepClone(); }
      } else {
        // Without a compilation object, the program name is derived from the project name instead.
        root["programName"] = JsonValue.Create(CodegenEngine.safeAsciiPouName(ir.ProjectName));
      }
      var symArr = new JsonArray();
      // One symbol entry per IO binding, in plan order; blank addresses become null.
      foreach (var b in ir.IoBindingPlan) {
        var sym = new JsonObject();
        sym["workId"]                = JsonValue.Create(b.WorkId);
        sym["qualifiedId"]           = JsonValue.Create(b.QualifiedId);
        sym["sensorInputAddress"]    = StringToJsonValueOrNull(b.SensorInputAddress);
        sym["actuatorOutputAddress"] = StringToJsonValueOrNull(b.ActuatorOutputAddress);
        sym["phaseRegisterAddress"]  = StringToJsonValueOrNull(b.PhaseRegisterAddress);
        sym["tokenRootRegisterAddress"] = StringToJsonValueOrNull(b.TokenRootRegisterAddress);
        sym["elapsedMsRegisterAddress"] = StringToJsonValueOrNull(b.ElapsedMsRegisterAddress);
        symArr.Add(sym);
      }
      root["workSymbols"] = symArr;
      var json = root.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";
      return json;
    }
    internal static JsonNode? StringToJsonNodeOrNull(string? s) { if (string.IsNullOrWhiteSpace(s)) { return null; } return JsonValue.Create(s); }
    /// <summary>
    /// Returns null both for a None option and for a Some holding a blank string.
    /// </summary>
    internal static JsonNode? OptionToJsonValue(FSharpOption<string>? sOpt) { if (sOpt != null) { var s = sOpt.Value; if (!string.IsNullOrWhiteSpace(s)) { return JsonValue.Create(s); } } return null; }
  }
}
