using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// A run holds a work on its own sensor until the
    /// inputSnapshot gives it; plc.deploy loads an api source and plc.write of its command input
    /// starts the round; the sandbox drives each call's own outputs with their values while that
    /// call runs and finishes it on its own sensor; each through the host's dispatch.
    /// </summary>
    public class HostSensingSandboxTests
    {
        private const string Ep = "sils://127.0.0.1:5020/XGI-CPUU";

        private static JsonObject Tick(HostStateModule.HostState state) =>
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%MX100", ["value"] = false }));

        private static string Phase(JsonObject read, string workId) =>
            read["works"]!.AsArray().First(w => (string)w!["workId"]! == workId)!["phase"]!.GetValue<string>();

        [Fact]
        public void ARunHoldsASensedWorkUntilTheInputSnapshotGivesIt()
        {
            const string sensed =
                "ds2 v2;\nproject P { active Main; system Main { flow F { work A { duration 50ms; input bool at \"%IX0.3.2\" == true; } work B { duration 10ms; } A => B; } } }";
            bool AFinishes(JsonObject args) => HostRunsJobsTests.Ok(HostRunsJobsTests.Call(HostRunsJobsTests.NewState(), "melronor.trace.read", args))["frames"]!.AsArray()
                .Any(f => f!["works"]!.AsArray().Any(w => (string)w!["workId"]! == "Main.F.A" && (string)w["phase"]! == "Finish"));
            Assert.False(AFinishes(new JsonObject { ["source"] = sensed, ["scans"] = 12 }));
            Assert.True(AFinishes(new JsonObject { ["source"] = sensed, ["scans"] = 12, ["inputSnapshot"] = new JsonObject { ["%IX0.3.2"] = true } }));
        }

        [Fact]
        public void DeployOfAnApiSourceWaitsForItsCommandInput()
        {
            const string api =
                "ds2 v2;\nproject Cell { active Main; system Main { flow F { work Load { duration 20ms; } work Pack { duration 30ms; } Load => Pack; } api Feed { command F.Load; observe F.Pack; } } }";
            var state = HostRunsJobsTests.NewState();
            HostRunsJobsTests.Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = Ep });
            JsonObject deployed = HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = api }));
            string command = deployed["commandInputs"]![0]!.GetValue<string>();
            Tick(state);
            Assert.Equal("Ready", Phase(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.read", new JsonObject())), "Load"));
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.write", new JsonObject { ["address"] = command, ["value"] = true }));
            Assert.Equal("Going", Phase(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.read", new JsonObject())), "Load"));
        }

        [Fact]
        public void TheSandboxDrivesEachCallsOwnOutputsAndSensor()
        {
            const string free =
                "ds2 v2;\nproject Br { active Main; system Brake { flow G { work Release { duration 10ms; } } } system Lamp { flow H { work On { duration 10ms; } } }" +
                " system Main { flow F { work Free { Brake.Release { output bool at \"%QX0.5.0\" = false; input bool at \"%IX0.4.0\" == true; }" +
                " Lamp.On { output bool at \"%QX0.5.1\" = true; input bool at \"%IX0.4.1\" == true; } } work Rest { duration 20ms; } Free => Rest; } } }";
            var state = HostRunsJobsTests.NewState();
            HostRunsJobsTests.Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = Ep });
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = free }));
            JsonObject Read() => HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.read", new JsonObject { ["addresses"] = new JsonArray("%QX0.5.0", "%QX0.5.1") }));
            for (int i = 0; i < 3; i++) Tick(state);
            JsonObject running = Read();
            Assert.Equal("Going", Phase(running, "Brake.G.Release"));
            Assert.False(running["values"]![0]!["value"]!.GetValue<bool>());
            Assert.True(running["values"]![1]!["value"]!.GetValue<bool>());
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%IX0.4.0", ["value"] = true }));
            Tick(state);
            JsonObject released = Read();
            Assert.Equal("Finish", Phase(released, "Brake.G.Release"));
            Assert.Equal("Going", Phase(released, "Lamp.H.On"));
        }
    }
}
