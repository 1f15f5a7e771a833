using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostProductionRunsStatusTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 002 (host): a MILS_MODEL evaluation holds the request's inputSnapshot as
    /// verify.run holds it and applies its inputSchedule from each entry's scan on; a schedule
    /// name that matches nothing is refused as verify.run refuses it.
    /// </summary>
    public class HostProductionInputsTests
    {
        const string CaskLine = "ds2 v2;\nproject CaskLine {\n  active Cooper;\n  product Cask { int32 vol = 50; }\n  system Cooper {\n    variable int32 Mode = 1;\n" +
            "    flow Main {\n      work Fill { duration 20ms; }\n      work Seal { duration 30ms; when variable.Mode = 1; }\n      work Ship { duration 10ms; }\n" +
            "      Fill => Seal => Ship => exit;\n    }\n    api Run { command Main.Fill; observe Main.Ship; product Cask; }\n  }\n}\n";

        static JsonObject Evaluate(string key = null, JsonObject value = null)
        {
            var args = new JsonObject { ["action"] = "evaluate", ["executionMode"] = "MILS_MODEL", ["source"] = CaskLine, ["maxScans"] = 60 };
            if (key != null) args[key] = value;
            return Call(NewState(), "melronor.production.manage", args);
        }

        static JsonNode ExitMs(JsonObject resp) => resp["result"]!["tokens"]![0]!["exitMs"];

        [Fact]
        public void ModelRunHoldsTheSnapshotAndFollowsTheSchedule()
        {
            Assert.Null(ExitMs(Evaluate("inputSnapshot", new JsonObject { ["Cooper.Mode"] = 2 })));
            long plain = ExitMs(Evaluate("inputSnapshot", new JsonObject { ["Cooper.Mode"] = 1 }))!.GetValue<long>();
            Assert.Equal(ExitMs(Evaluate())!.GetValue<long>(), plain);
            var schedule = new JsonObject { ["0"] = new JsonObject { ["Cooper.Mode"] = 2 }, ["20"] = new JsonObject { ["Cooper.Mode"] = 1 } };
            Assert.True(ExitMs(Evaluate("inputSchedule", schedule))!.GetValue<long>() > plain);
        }

        [Fact]
        public void ScheduleNameMatchingNothingIsRefused()
        {
            var resp = Evaluate("inputSchedule", new JsonObject { ["0"] = new JsonObject { ["Cooper.Nope"] = 2 } });
            Assert.Equal("TYPED_INPUT_UNKNOWN_REFERENCE", resp["error"]!["code"]!.GetValue<string>());
        }
    }
}
