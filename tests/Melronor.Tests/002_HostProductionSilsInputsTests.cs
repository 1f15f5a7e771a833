using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// A SILS_MODEL_PLANT evaluation's guards read the request's inputSnapshot from scan
    /// 0 and each inputSchedule value from its scan on; a snapshot name naming no input is refused
    /// as verify.run refuses it.
    /// </summary>
    public class HostProductionSilsInputsTests
    {
        private const string Casks = "ds2 v2; project CaskLine { active Cooper; product Cask { int32 vol = 50; } system Cooper { variable int32 Mode = 1; flow Main { work Fill { duration 20ms; } " +
            "work Seal { duration 30ms; when variable.Mode = 1; } work Ship { duration 10ms; } Fill => Seal => Ship => exit; } api Run { command Main.Fill; observe Main.Ship; product Cask; } } }";

        private const string Boxes = "ds2 v2; project Dock { active Crane; product Box { int32 w = 1; } system Crane { observe Clear: bool at \"%IX0.0.0\"; flow Main { work Grab { duration 20ms; } " +
            "work Lift { duration 30ms; when Clear = true; } work Drop { duration 10ms; } Grab => Lift => Drop => exit; } api Move { command Main.Grab; observe Main.Drop; product Box; } } }";

        private static JsonObject Evaluate(string source, string key = null, JsonObject inputs = null)
        {
            var args = new JsonObject { ["action"] = "evaluate", ["executionMode"] = "SILS_MODEL_PLANT", ["source"] = source, ["maxScans"] = 60 };
            if (key != null)
                args[key] = inputs;
            return Call(NewState(), "melronor.production.manage", args);
        }

        [Fact]
        public void TheSnapshotHoldsTheCaskAndItsDeclaredValueChangesNothing()
        {
            Assert.Null(Evaluate(Casks, "inputSnapshot", new JsonObject { ["Cooper.Mode"] = 2 })["result"]!["tokens"]![0]!["exitMs"]);
            Assert.Equal(Evaluate(Casks)["result"]!["tokens"]!.ToJsonString(), Evaluate(Casks, "inputSnapshot", new JsonObject { ["Cooper.Mode"] = 1 })["result"]!["tokens"]!.ToJsonString());
        }

        [Fact]
        public void AnObserveScheduledTrueAtScan20LetsTheBoxLeaveLater()
        {
            long held = Evaluate(Boxes, "inputSnapshot", new JsonObject { ["Crane.Clear"] = true })["result"]!["tokens"]![0]!["exitMs"]!.GetValue<long>();
            var schedule = new JsonObject { ["0"] = new JsonObject { ["Crane.Clear"] = false }, ["20"] = new JsonObject { ["Crane.Clear"] = true } };
            Assert.True(Evaluate(Boxes, "inputSchedule", schedule)["result"]!["tokens"]![0]!["exitMs"]!.GetValue<long>() > held + 150);
        }

        [Fact]
        public void ASnapshotNameNamingNoInputIsRefusedAsVerifyRunRefusesIt()
        {
            Assert.Equal("TYPED_INPUT_UNKNOWN_REFERENCE", Evaluate(Casks, "inputSnapshot", new JsonObject { ["Cooper.Nope"] = 1 })["error"]!["code"]!.GetValue<string>());
        }
    }
}
