using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002: a host run keeps the project's scan-0 start beside a stimulus that
    /// omits scan 0, holds the request's inputSnapshot, and refuses a source with no active
    /// system with its own code; each through the host's dispatch.
    /// </summary>
    public class HostRunsInputsTests
    {
        private const string WithApi =
            "ds2 v2;\nproject OpSmall {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n" +
            "      work B { duration 30ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        /// <summary>The scans at which B entered Finish in the run's trace.</summary>
        private static int[] BFinishScans(JsonObject trace) =>
            trace["frames"]!.AsArray().Where(f => !f!["full"]!.GetValue<bool>() && f["works"]!.AsArray()
                .Any(w => w!["workId"]!.GetValue<string>().EndsWith(".B") && w["phase"]!.GetValue<string>() == "Finish"))
                .Select(f => f!["scan"]!.GetValue<int>()).ToArray();

        [Fact]
        public void AStatefulRunKeepsTheScanZeroStartBesideItsStimulus()
        {
            var state = HostRunsJobsTests.NewState();
            var stimulus = new JsonObject { ["9"] = new JsonArray("A") };
            int[] stateless = BFinishScans(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject { ["source"] = WithApi, ["externalStimulus"] = stimulus.DeepClone(), ["scans"] = 30 })));
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.run.create", new JsonObject { ["source"] = WithApi, ["externalStimulus"] = stimulus.DeepClone(), ["idempotency_key"] = "c1" }));
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 30 }));
            int[] stateful = BFinishScans(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject())));
            Assert.Equal(2, stateful.Length);
            Assert.Equal(stateless, stateful);
        }

        [Fact]
        public void RunsHoldTheInputSnapshot()
        {
            const string gated =
                "ds2 v2;\nproject Gate {\n  active Line;\n  system Line {\n    variable bool Ready = false;\n    flow Main {\n" +
                "      work A { duration 20ms; }\n      work B { duration 30ms; when variable.Ready; }\n      A => B;\n    }\n  }\n}\n";
            var state = HostRunsJobsTests.NewState();
            var snapshot = new JsonObject { ["Line.Ready"] = true };
            Assert.Single(BFinishScans(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject { ["source"] = gated, ["inputSnapshot"] = snapshot.DeepClone(), ["scans"] = 20 }))));
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.run.create", new JsonObject { ["source"] = gated, ["inputSnapshot"] = snapshot.DeepClone(), ["externalStimulus"] = new JsonObject { ["0"] = new JsonArray("A") }, ["idempotency_key"] = "c1" }));
            HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.sim.step", new JsonObject { ["scans"] = 20 }));
            Assert.Single(BFinishScans(HostRunsJobsTests.Ok(HostRunsJobsTests.Call(state, "melronor.trace.read", new JsonObject()))));
        }

        [Fact]
        public void ARunOfOnlyPassiveSystemsAnswersTheEntryError()
        {
            const string passive =
                "ds2 v1;\n\nproject Pz {\n    system S passive {\n        flow F {\n            work A { duration 20ms; }\n" +
                "            work B { duration 30ms; }\n            A => B;\n        }\n    }\n}\n";
            JsonObject env = HostRunsJobsTests.Call(HostRunsJobsTests.NewState(), "melronor.run.create", new JsonObject { ["source"] = passive, ["idempotency_key"] = "c1" });
            Assert.Equal("MILS-EENTRY", env["error"]!["code"]!.GetValue<string>());
            Assert.Equal("Select an Active system with declared Works.", env["error"]!["message"]!.GetValue<string>());
        }
    }
}
