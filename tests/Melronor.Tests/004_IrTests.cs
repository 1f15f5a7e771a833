using System;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Xunit;

namespace Melronor.Tests;

/// <summary>
/// Part 004 (Melronor.Ir): lowering a parsed DS2 document to the control IR.
/// </summary>
public class IrTests
{
    private const string Source = @"ds2 v2;
project Demo {
  active Ctrl;
  system Ctrl {
    flow Main {
      work Load { duration 100ms; }
      work Press { duration 200ms; }
      work Eject { duration 100ms; }
      Load > Press > Eject;
      Load <|> Eject;
    }
  }
}
";

    private static ControlProjectIr Lower(int scanMs) =>
        IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(Source), scanMs);

    [Fact]
    public void LowerSdfToIr_HoldsTheWorksInTheirOrder()
    {
        var ir = Lower(10);

        var works = ir.Works.ToList();
        var names = works.Select(w => w.SourceName).ToList();
        Assert.Contains(names, n => n.EndsWith("Load", StringComparison.Ordinal));
        Assert.Contains(names, n => n.EndsWith("Press", StringComparison.Ordinal));
        Assert.Contains(names, n => n.EndsWith("Eject", StringComparison.Ordinal));

        IrWork Find(string n) => works.Single(w => w.SourceName.EndsWith(n, StringComparison.Ordinal));
        var load = Find("Load");
        var press = Find("Press");
        var eject = Find("Eject");
        // Declaration order survives lowering.
        Assert.True(load.DeclarationOrder < press.DeclarationOrder);
        Assert.True(press.DeclarationOrder < eject.DeclarationOrder);
        Assert.All(works, w => Assert.Equal("Ctrl", w.SystemName));
        Assert.Equal(10, ir.ScanPeriodMs);
        Assert.Equal(200, press.DurationMs);
    }

    [Fact]
    public void LowerSdfToIr_KeepsTheCausalOrderAsEdges()
    {
        var ir = Lower(10);
        var starts = ir.Edges.Where(e => !e.IsReset).ToList();
        Assert.NotEmpty(starts);
        // The chain Load > Press > Eject starts at Load and ends at Eject: Load is never a
        // start-edge target and Eject never a start-edge source.
        Assert.DoesNotContain(starts.SelectMany(e => e.Targets), t => t.Ref.EndsWith("Load", StringComparison.Ordinal));
        Assert.DoesNotContain(starts.SelectMany(e => e.Sources), s => s.Ref.EndsWith("Eject", StringComparison.Ordinal));
        Assert.Contains(starts.SelectMany(e => e.Sources), s => s.Ref.EndsWith("Load", StringComparison.Ordinal));
    }

    [Fact]
    public void LowerSdfToIr_TurnsTheMutualExclusionIntoAMutex()
    {
        var ir = Lower(10);
        var byId = ir.Works.ToDictionary(w => w.Id);
        var mutex = Assert.Single(ir.Mutexes);
        var pair = new[] { byId[mutex.Left].SourceName, byId[mutex.Right].SourceName };
        Assert.Contains(pair, n => n.EndsWith("Load", StringComparison.Ordinal));
        Assert.Contains(pair, n => n.EndsWith("Eject", StringComparison.Ordinal));
    }

    private const string TwoSystems = @"ds2 v2;
project Demo {
  active A;
  system A {
    flow F {
      work Run { duration 10ms; }
    }
  }
  system B {
    flow F {
      work Run { duration 10ms; }
    }
  }
}
";

    [Fact]
    public void LowerSdfToIr_QualifiesRepeatedNamesAndKeepsInactiveSystemsOutOfTheCut()
    {
        var ir = IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(TwoSystems), 10);

        var runs = ir.Works.Where(w => w.SourceName == "Run").ToList();
        Assert.Equal(2, runs.Count);
        // The same work name in two systems gives two distinct ids, each naming its system.
        Assert.NotEqual(runs[0].Id, runs[1].Id);
        Assert.All(runs, w => Assert.StartsWith(w.SystemName + ".", w.Id, StringComparison.Ordinal));
        Assert.Equal(new[] { "A" }, ir.ActiveSystems.ToArray());
        Assert.Equal(RelativeSystemRole.ActiveTarget, ir.SystemRoles["A"]);
        Assert.Equal(RelativeSystemRole.DisconnectedExternal, ir.SystemRoles["B"]);
        // Only the active system's work is an entry of the execution cut.
        var entry = Assert.Single(ir.EntryWorkIds);
        Assert.Equal("A", ir.Works.Single(w => w.Id == entry).SystemName);
    }

    [Fact]
    public void TypedInput_ParsesWithOperatorPrecedenceAndRejectsChainedComparisons()
    {
        var parsed = TypedInput.parse("1 + 2 * 3");
        Assert.True(parsed.IsOk);
        var value = TypedInput.evaluate(Microsoft.FSharp.Collections.MapModule.Empty<string, ScalarValue>(), parsed.ResultValue);
        Assert.True(value.IsOk);
        Assert.Equal(ScalarValue.NewIntegerValue(7), value.ResultValue);

        var chained = TypedInput.parse("1 < 2 < 3");
        Assert.True(chained.IsError);
        Assert.Equal("TYPED_INPUT_PARSE", chained.ErrorValue.Code);
    }

    [Fact]
    public void TypedInput_ReadsEscapedQuotedTextAndFailsOnAnUnterminatedQuote()
    {
        var parsed = TypedInput.parse("\"a\\\"b\" == \"a\\\"b\"");
        Assert.True(parsed.IsOk);
        var value = TypedInput.evaluate(Microsoft.FSharp.Collections.MapModule.Empty<string, ScalarValue>(), parsed.ResultValue);
        Assert.True(value.IsOk);
        Assert.Equal(ScalarValue.NewBooleanValue(true), value.ResultValue);

        Assert.True(TypedInput.parse("\"open == 1").IsError);
    }

    [Fact]
    public void IoBindingBuilder_Build_NamesTheHmiSymbolsTheProgramsRead()
    {
        var plan = IoBindingBuilderV2.build(CoreEngine.parseDs2ToSdf(Source), Lower(10));

        // 014 lowerProject declares HMI_PB_STOP/_ESTOP/_HOMING and HMI_CYCLE_COUNT; the runtimes
        // pulse the plan's symbols, so both must name the same variables.
        Assert.Equal("HMI_PB_STOP", plan.HmiPlan.StopPbSymbol);
        Assert.Equal("HMI_PB_ESTOP", plan.HmiPlan.EstopSymbol);
        Assert.Equal("HMI_PB_HOMING", plan.HmiPlan.HomingPbSymbol);
        Assert.Equal("HMI_CYCLE_COUNT", plan.HmiPlan.CycleCountSymbol);
        Assert.Equal("HMI_HEARTBEAT_IN", plan.HmiPlan.HeartbeatInSymbol);
        Assert.StartsWith("sha256:", plan.IoBindingSha256, StringComparison.Ordinal);
        Assert.Equal(new[] { "Ctrl" }, plan.TargetSystemIds.ToArray());
        Assert.Empty(plan.Channels);
    }

    private const string WithIo = @"ds2 v2;
project Demo {
  active Ctrl;
  system Ctrl {
    flow Main {
      work Go { Cyl.Adv { output bool at ""%QX0.0"" = true; input bool at ""%ix0.1"" == true; }; }
      work Check { Cyl.Adv { input bool at ""%IX0.1"" == true; }; }
    }
  }
  system Cyl {
    flow Motion {
      work Adv { duration 100ms; }
    }
    api Adv = Motion.Adv;
  }
}
";

    [Fact]
    public void IoBindingBuilder_Build_SharesOneChannelPerAddressAndKeepsSymbolsUnique()
    {
        var ir = IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(WithIo), 10);
        var plan = IoBindingBuilderV2.build(CoreEngine.parseDs2ToSdf(WithIo), ir);

        var inputs = plan.Channels.Where(c => c.Direction.IsIoDirInput).ToList();
        var outputs = plan.Channels.Where(c => c.Direction.IsIoDirOutput).ToList();
        // "%ix0.1" and "%IX0.1" are one address, so both calls read one input channel.
        var input = Assert.Single(inputs);
        Assert.Equal("%ix0.1", input.PlcAddressOpt.Value);
        var output = Assert.Single(outputs);
        Assert.Equal("%QX0.0", output.PlcAddressOpt.Value);
        Assert.Single(output.Writers);
        Assert.All(plan.Channels, c => Assert.Equal("Ctrl", c.OwnerControllerId));
        var symbols = plan.Channels.Select(c => c.PlcSymbol).ToList();
        Assert.Equal(symbols.Count, symbols.Distinct().Count());
        Assert.DoesNotContain(symbols, s => s.StartsWith("HMI_", StringComparison.Ordinal));
    }

    private const string Profile = @"{
  ""modelId"": ""belt-model"",
  ""ports"": [
    { ""id"": ""run"", ""direction"": ""ACTUATOR_INPUT"", ""type"": ""bool"", ""unit"": ""1"", ""safeValue"": false },
    { ""id"": ""fwd"", ""direction"": ""ACTUATOR_INPUT"", ""type"": ""bool"", ""unit"": ""1"", ""safeValue"": true },
    { ""id"": ""stage"", ""direction"": ""ACTUATOR_INPUT"", ""type"": ""int32"", ""unit"": ""1"", ""safeValue"": 0 },
    { ""id"": ""ready"", ""direction"": ""SENSOR_OUTPUT"", ""type"": ""bool"", ""unit"": ""1"" },
    { ""id"": ""stopped"", ""direction"": ""SENSOR_OUTPUT"", ""type"": ""bool"", ""unit"": ""1"" },
    { ""id"": ""fault"", ""direction"": ""SENSOR_OUTPUT"", ""type"": ""bool"", ""unit"": ""1"" }
  ],
  ""axes"": [
    { ""id"": ""belt"", ""kind"": ""PRISMATIC"", ""unit"": ""m"", ""profile"": ""VFD_SENSOR_1D"", ""minimum"": 0, ""maximum"": 10,
      ""parameters"": { ""highSpeed"": 1, ""lowSpeed"": 0.2, ""acceleration"": 1, ""deceleration"": 1, ""positionTolerance"": 0.01, ""stoppedSpeed"": 0, ""ackDelayScans"": 1, ""ackReleaseScans"": 1 },
      ""ports"": { ""run"": ""run"", ""forward"": ""fwd"", ""speedStage"": ""stage"", ""ready"": ""ready"", ""stopped"": ""stopped"", ""driveFault"": ""fault"" },
      ""provenance"": ""ORIGINAL_DESIGN"", ""calibration"": ""NOT_CALIBRATED"" }
  ],
  ""couplings"": [
    { ""id"": ""arm"", ""sourceJoint"": ""belt"", ""kind"": ""PRISMATIC"", ""unit"": ""m"", ""gain"": { ""value"": 2, ""unit"": ""m/m"" }, ""offset"": 0.1, ""minimum"": 0, ""maximum"": 30 }
  ],
  ""sensors"": [
    { ""id"": ""mid"", ""joint"": ""arm"", ""minimum"": 1, ""maximum"": 2, ""unit"": ""m"", ""sampling"": ""BOUNDARY_RAW"", ""outputPort"": null }
  ]
}";

    private static System.Text.Json.Nodes.JsonObject Instance(string modelSha256) => System.Text.Json.Nodes.JsonNode.Parse(@"{
  ""instanceId"": ""belt1"", ""modelSha256"": """ + modelSha256 + @""", ""periodNs"": 10000000, ""maxEventsPerStep"": 16,
  ""channels"": { ""run"": { ""channel"": ""c.run"", ""owner"": ""Ctrl"" }, ""fwd"": { ""channel"": ""c.fwd"", ""owner"": ""Ctrl"" }, ""stage"": { ""channel"": ""c.stage"", ""owner"": ""Ctrl"" },
                  ""ready"": { ""channel"": ""c.ready"", ""owner"": ""Ctrl"" }, ""stopped"": { ""channel"": ""c.stopped"", ""owner"": ""Ctrl"" }, ""fault"": { ""channel"": ""c.fault"", ""owner"": ""Ctrl"" } },
  ""initialState"": { ""belt"": { ""position"": 0.5, ""velocity"": 0 } },
  ""parameterOverrides"": {}
}")!.AsObject();

    [Fact]
    public void PlantIrCompiler_Compile_OrdersJointsAndRoundTripsThroughItsCanonicalSources()
    {
        var profile = System.Text.Json.Nodes.JsonNode.Parse(Profile)!.AsObject();
        var program = PlantIrCompiler.compile(profile, Instance(PlantIrCompiler.modelSha256(profile)));

        Assert.Equal(new[] { "belt", "arm" }, program.JointOrder.ToArray());
        Assert.Equal("belt1", program.InstanceId);
        Assert.Equal(10000000L, program.PeriodNs);
        Assert.Equal(PlantIrCompiler.modelSha256(profile), program.ModelSha256);
        // The program recompiles from its own canonical profile and instance to an equal value.
        Assert.Equal(program, PlantIrCompiler.validateCompiled(program));
    }

    [Fact]
    public void PlantIrCompiler_Compile_RefusesAnInstanceOfAnotherModel()
    {
        var profile = System.Text.Json.Nodes.JsonNode.Parse(Profile)!.AsObject();
        var ex = Assert.Throws<InvalidOperationException>(() => PlantIrCompiler.compile(profile, Instance("sha256:" + new string('0', 64))));
        Assert.StartsWith("PLANT_IR_INVALID", ex.Message, StringComparison.Ordinal);
    }

    [Fact]
    public void ControlInspection_Compile_WritesTheIrWithItsHash()
    {
        var inspection = ControlInspection.compile(Source, 10);

        Assert.Equal("OK", inspection["status"]!.GetValue<string>());
        Assert.StartsWith("sha256:", inspection["irHash"]!.GetValue<string>(), StringComparison.Ordinal);
        Assert.Equal(3, inspection["works"]!.AsArray().Count);
        Assert.Single(inspection["mutexes"]!.AsArray());
        // Every work leaves its scan operations; each operation reads and writes declared slots.
        var slotIds = inspection["slots"]!.AsArray().Select(x => x!["id"]!.GetValue<string>()).ToHashSet();
        var operations = inspection["operations"]!.AsArray();
        Assert.NotEmpty(operations);
        Assert.All(operations, op => Assert.All(op!["writes"]!.AsArray(), w => Assert.Contains(w!.GetValue<string>(), slotIds)));
        // The same source gives the same document.
        Assert.Equal(inspection["irHash"]!.GetValue<string>(), ControlInspection.compile(Source, 10)["irHash"]!.GetValue<string>());
    }

    [Fact]
    public void ControlInspection_Compile_StopsAtSourceErrors()
    {
        var inspection = ControlInspection.compile("ds2 v2;\nproject Demo { active Ctrl; system Ctrl { flow Main { work 1bad; } } }\n", 10);

        Assert.Equal("ERROR", inspection["status"]!.GetValue<string>());
        Assert.NotEmpty(inspection["diagnostics"]!.AsArray());
        Assert.Null(inspection["irHash"]);
    }

    [Fact]
    public void ControlInspection_CompareTransactionDetails_KeepsANegativeEarlierResult()
    {
        var none = Microsoft.FSharp.Collections.FSharpList<string>.Empty;
        var b = new ControlInspection.Transaction("t", "k", none, none, none, none, "b", none, none, false);
        var a = new ControlInspection.Transaction("t", "k", none, none, none, none, "a", none, none, false);

        Assert.True(ControlInspection.compareTransactionDetails(b, a, -1, null) < 0);
    }

    [Fact]
    public void ControlInspection_CompareStateSlot_TellsApartSlotsOfOtherOwners()
    {
        var a = new ControlInspection.StateSlot(ControlInspection.slotId("A", "x"), "A", "x", "state", "BOOL", null, "w", "scan");
        var b = new ControlInspection.StateSlot(ControlInspection.slotId("B", "x"), "B", "x", "state", "BOOL", null, "w", "scan");

        Assert.NotEqual(0, ControlInspection.compareStateSlot(a, b, null));
        Assert.NotEqual(0, ControlInspection.compareStateSlotWith(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, a, b, null));
    }
}
