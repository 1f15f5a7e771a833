/*
 * Builds the I/O binding JSON document for a control project and returns it as newline-normalized
 * text. When an SDF document is supplied, it first runs the V2 binding builder and emits a hash,
 * the target system IDs and one object per channel. It then always emits the legacy per-work
 * binding list taken from the IR. A single flag, shared across both sections, decides the
 * top-level "physicalIoAddresses" status. Because JsonObject keeps insertion order, the order of
 * the assignments below fixes the key order in the output.
 */
#nullable disable

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
        new int[] {
            1,
            1})]
    public static string
        buildIoBindingJsonWithSdf(
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.
              Core.SdfDocument>
                sdfOpt,
            global::Melronor.Ir.ControlProjectIr ir) =>
      ((System.Func<global::System.Text.Json.Nodes.JsonObject, string>)((
        root) =>
      {
        // The schema tag is written first so that it is the first key a reader sees, since
        // JsonObject serializes keys in insertion order.
        root["schema"] = global::System.Text.Json.Nodes.JsonValue.Create(
          "melronor-io-binding/2.0");
        root["projectName"] = global::System.Text.Json.Nodes.JsonValue.Create(
          ir.ProjectName);
        root["projectUid"] = global::System.Text.Json.Nodes.JsonValue.Create(
          ir.ProjectUid);
        // Set by both the channel loop and the legacy binding loop, so one assigned address
        // anywhere marks the whole document ASSIGNED.
        bool anyAddr = false;
        // A null FSharpOption is F# None, so without an SDF the keys ioBindingSha256,
        // targetSystemIds, channelCount and channels are left out entirely rather than emitted
        // empty.
        if (sdfOpt != null)
        {
          var sdf = sdfOpt.Value;
          var bindingPlanV2 = global::Melronor.Ir.IoBindingBuilderV2.build(
            sdf, ir);
          root["ioBindingSha256"] = global::System.Text.Json.Nodes.JsonValue.Create(
            bindingPlanV2.IoBindingSha256);
          var targetArray = new global::System.Text.Json.Nodes.JsonArray();
          // An F# list's empty terminator has a null TailOrNull, so this loop visits every real
          // element once and stops at the terminator without reading its head.
          for (var targetList = bindingPlanV2.TargetSystemIds;
            targetList.TailOrNull != null;
            targetList = targetList.TailOrNull)
          {
            var tgt = targetList.HeadOrDefault;
            targetArray.Add(global::System.Text.Json.Nodes.JsonValue.Create(
              tgt));
          }
          root["targetSystemIds"] = targetArray;
          root["channelCount"] = global::System.Text.Json.Nodes.JsonValue.Create(
            bindingPlanV2.Channels.Length);
          var channelsArray = new global::System.Text.Json.Nodes.JsonArray();
          for (var channelList = bindingPlanV2.Channels;
            channelList.TailOrNull != null;
            channelList = channelList.TailOrNull)
          {
            var ch = channelList.HeadOrDefault;
            // An address made only of whitespace counts as absent. For example, Some "  " gives
            // UNASSIGNED for this channel, while Some "%IX0.0" gives ASSIGNED here and also at the
            // top level.
            var hasAddr = ch.PlcAddressOpt != null &&
              !string.IsNullOrWhiteSpace(ch.PlcAddressOpt.Value);
            if (hasAddr)
            {
              anyAddr = true;
            }
            var chObj = new global::System.Text.Json.Nodes.JsonObject();
            chObj["channelUid"] = global::System.Text.Json.Nodes.JsonValue.Create(
              ch.ChannelUid);
            chObj["logicalPath"] = global::System.Text.Json.Nodes.JsonValue.Create(
              ch.LogicalPath);
            chObj["plantChannel"] = OptionToJsonValue(ch.PlantChannel);
            // Any direction that is not input is written as "output".
            chObj["direction"] = global::System.Text.Json.Nodes.JsonValue.Create(
              ch.Direction.IsIoDirInput
                ? "input"
                : "output");
            // The last branch is a catch-all, so any source kind not matched above becomes
            // "hmi_telemetry". The same catch-all pattern applies to dataType ("STRING") and
            // polarity ("FALL") below.
            string sourceKind;
            if (ch.SourceKind.IsIoSourcePlantOrHw)
            {
              sourceKind = "plant_or_hw";
            }
            else if (ch.SourceKind.IsIoSourceLogicalPort)
            {
              sourceKind = "logical_port";
            }
            else if (ch.SourceKind.IsIoSourceHmiCommand)
            {
              sourceKind = "hmi_command";
            }
            else
            {
              sourceKind = "hmi_telemetry";
            }
            chObj["sourceKind"] = global::System.Text.Json.Nodes.JsonValue.Create(
              sourceKind);
            string dataType;
            if (ch.DataType.IsBooleanKind)
            {
              dataType = "BOOL";
            }
            else if (ch.DataType.IsIntegerKind)
            {
              dataType = "DINT";
            }
            else if (ch.DataType.IsRealKind)
            {
              dataType = "REAL";
            }
            else if (ch.DataType.IsLRealKind)
            {
              dataType = "LREAL";
            }
            else
            {
              dataType = "STRING";
            }
            chObj["dataType"] = global::System.Text.Json.Nodes.JsonValue.Create(
              dataType);
            chObj["plcSymbol"] = global::System.Text.Json.Nodes.JsonValue.Create(
              ch.PlcSymbol);
            chObj["validBitSymbol"] = OptionToJsonValue(ch.ValidBitSymbol);
            chObj["plcAddress"] = OptionToJsonValue(ch.PlcAddressOpt);
            chObj["physicalIoAddresses"] = global::System.Text.Json.Nodes.JsonValue.Create(
              hasAddr ? "ASSIGNED" : "UNASSIGNED");
            string polarity;
            if (ch.Polarity.IsPolarityNO)
            {
              polarity = "NO";
            }
            else if (ch.Polarity.IsPolarityNC)
            {
              polarity = "NC";
            }
            else if (ch.Polarity.IsPolarityRise)
            {
              polarity = "RISE";
            }
            else
            {
              polarity = "FALL";
            }
            chObj["polarity"] = global::System.Text.Json.Nodes.JsonValue.Create(
              polarity);
            chObj["ownerControllerId"] = global::System.Text.Json.Nodes.JsonValue.Create(
              ch.OwnerControllerId);
            channelsArray.Add(chObj);
          }
          root["channels"] = channelsArray;
        }
        // This count comes from the IR's legacy plan and is emitted whether or not an SDF was
        // given. It is separate from channelCount.
        root["bindingCount"] = global::System.Text.Json.Nodes.JsonValue.Create(
          ir.IoBindingPlan.Length);
        var arr = new global::System.Text.Json.Nodes.JsonArray();
        for (var entryList = ir.IoBindingPlan;
          entryList.TailOrNull != null;
          entryList = entryList.TailOrNull)
        {
          var e = entryList.HeadOrDefault;
          // The five addresses are packed into a list and tested with ForAll. The entry counts as
          // addressed when at least one of them does not satisfy IsBlankPredicate.
          var hasEntryAddr =
            !global::Microsoft.FSharp.Collections.ListModule.ForAll<string>(
                AasxPackageEngine.IsBlankPredicate.Instance,
                global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                  e.SensorInputAddress,
                  global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                    e.ActuatorOutputAddress,
                    global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                      e.PhaseRegisterAddress,
                      global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(
                        e.TokenRootRegisterAddress,
                        global::Microsoft.FSharp.Collections.FSharpList<string>.
                          Cons(e.ElapsedMsRegisterAddress,
                          global::Microsoft.FSharp.Collections.FSharpList<string>.
                            Empty))))));
          if (hasEntryAddr)
          {
            anyAddr = true;
          }
          var obj = new global::System.Text.Json.Nodes.JsonObject();
          obj["workId"] = global::System.Text.Json.Nodes.JsonValue.Create(
            e.WorkId);
          obj["qualifiedId"] = global::System.Text.Json.Nodes.JsonValue.Create(
            e.QualifiedId);
          obj["sensorInputAddress"] = StringToJsonNodeOrNull(e.SensorInputAddress);
          obj["actuatorOutputAddress"] = StringToJsonNodeOrNull(e.ActuatorOutputAddress);
          obj["phaseRegisterAddress"] = StringToJsonNodeOrNull(e.PhaseRegisterAddress);
          obj["tokenRootRegisterAddress"] = StringToJsonNodeOrNull(e.TokenRootRegisterAddress);
          obj["elapsedMsRegisterAddress"] = StringToJsonNodeOrNull(e.ElapsedMsRegisterAddress);
          obj["physicalIoAddresses"] = global::System.Text.Json.Nodes.JsonValue.Create(
            hasEntryAddr ? "ASSIGNED" : "UNASSIGNED");
          arr.Add(obj);
        }
        root["bindings"] = arr;
        // Aggregated over both the channels and the legacy bindings. For example, with two
        // channels where only one has a non-blank address, the result is ASSIGNED.
        root["physicalIoAddresses"] = global::System.Text.Json.Nodes.JsonValue.Create(
          anyAddr ? "ASSIGNED" : "UNASSIGNED");
        // CRLF is rewritten to LF and a single trailing newline is appended, so the text is the
        // same on every platform and ends with a newline.
        return root.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") +
          "\n";
      }))(new global::System.Text.Json.Nodes.JsonObject());
    
    /// <summary>
    /// Passes null, which is F# None, so the output has only the project header, the legacy
    /// bindings and the address status.
    /// </summary>
    public static string buildIoBindingJson(global::Melronor.Ir.ControlProjectIr ir
      ) =>
      buildIoBindingJsonWithSdf(null, ir);
    
    /// <summary>
    /// Returns the shared Instance of JsonNodeSerializer for T. Each type argument has its own
    /// cached encoder.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpFunc<T,
      global::System.Text.Json.Nodes.JsonNode>
        JsonEncoderFor<T>() =>
      JsonNodeSerializer<T>.Instance;
  }
}
