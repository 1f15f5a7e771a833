using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// verify.run passes the sources whose generated ST lagged the IR (a reset
    /// edge, a device api called twice, the sources scene.from_photo writes), and the typed PLC
    /// program resets a work on its reset edge and starts an api's command work as the IR does.
    /// </summary>
    public class HostVerifyLoweringTests
    {
        private static string Project(string systems) => "ds2 v2;\nproject P {\n  active Ctrl;\n" + systems + "}\n";

        private const string ResetCycle =
            "  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n      work B { duration 30ms; }\n      A => B;\n      B =|> A;\n    }\n  }\n";

        private const string ValveTwice =
            "  system Valve {\n    flow Flow {\n      work Open;\n      work Close finished;\n      Open <|> Close;\n    }\n    api Open = Flow.Open;\n    api Close = Flow.Close;\n  }\n" +
            "  system Ctrl {\n    flow Main {\n      work Fill { Valve.Open; }\n      work Stir { duration 45ms; }\n      work Drain { Valve.Close; }\n      Fill => Stir => Drain;\n    }\n  }\n";

        private static JsonObject Verify(string source) =>
            Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["fields"] = new JsonArray("evidenceStatus", "traceSummary") }));

        [Fact]
        public void ResetCycleVerifiesAndRunsItsFirstWorkAgain()
        {
            JsonObject r = Verify(Project(ResetCycle));
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
            Assert.Equal(9, r["traceSummary"]!["workNormalCompletions"]!["A"]!.GetValue<int>());
        }

        [Fact]
        public void DeviceApiCalledTwiceVerifiesAndBothCallsFinish()
        {
            JsonObject r = Verify(Project(ValveTwice));
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
            JsonNode done = r["traceSummary"]!["workNormalCompletions"]!;
            Assert.Equal(1, done["Ctrl.Main.Drain"]!.GetValue<int>());
            Assert.Equal(1, done["Valve.Flow.Close"]!.GetValue<int>());
        }

        [Fact]
        public void SceneFromPhotoSourceVerifies()
        {
            var detections = new JsonArray(
                new JsonObject { ["id"] = "c1", ["tag"] = "conveyor", ["equipmentClass"] = "conveyor" },
                new JsonObject { ["id"] = "r1", ["tag"] = "robot", ["equipmentClass"] = "robot" });
            JsonObject built = Ok(Call(NewState(), "melronor.scene.from_photo", new JsonObject { ["detections"] = detections }));
            Assert.Equal("VERIFIED_PASS", built["verification"]!["evidenceStatus"]!.GetValue<string>());
        }

        [Fact]
        public void TypedProgramPutsTheResetWorkBackToReadyWhileItsResetterGoes()
        {
            var run = DsRtSilsRuntime.runClosedLoopCustom("t-reset", "doc-t-reset", Project(ResetCycle), FSharpList<Melronor.Ir.PlantProgram>.Empty, "A", "B", 10, 200, DsRtSilsRuntime.emptyInjection, 64);
            Assert.True(run.Completed);
            string Phase(JsonNode frame, string id) => frame["works"]!.AsArray().First(w => (string)w!["id"]! == id)!["phase"]!.GetValue<string>();
            Assert.Contains(run.SampledFramesJson, f => Phase(f, "B") == "Going" && Phase(f, "A") == "Ready");
        }

        [Fact]
        public void TypedProgramStartsTheApiCommandWorkOnItsCommandInput()
        {
            string api = "  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n";
            string st = Melronor.Codegen.PlcProgram.compile(Project(api), 10)["st"]!["text"]!.GetValue<string>();
            Assert.Contains(st.Split('\n'), l => l.StartsWith("W_A_START_SIG := ") && l.Contains("API_Ctrl_Run_CMD_IN"));
        }
    }
}
