using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    // melronor.plc.write/read follow the program deploy loads into the scan kernel.
    public class HostPlcSandboxTests
    {
        private const string PressCell =
            "ds2 v1;\nproject PressCell {\n    system Cell active {\n        flow Main {\n" +
            "            work Clamp { input bool at \"%IX0.1.0\" == true; output bool at \"%QX0.2.0\" = true; }\n" +
            "            work Press { duration 50ms; }\n            Clamp => Press;\n        }\n    }\n}\n";

        private static JsonObject Call(HostStateModule.HostState state, string op, JsonObject args) =>
            state.DispatchOperationWithContext(op, FSharpOption<JsonObject>.Some(args), "t", false, false);

        [Fact]
        public void WriteOfTheSensorBitScansTheDeployedProgram()
        {
            var root = Path.Combine(Path.GetTempPath(), "melronor-plcsandbox-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var state = new HostStateModule.HostState(root, null);
            const string ep = "sils://127.0.0.1:5020/XGI-CPUU";
            Call(state, "melronor.plc.connect", new JsonObject { ["endpoint"] = ep });
            Assert.Equal("OK", Call(state, "melronor.plc.deploy", new JsonObject { ["source"] = PressCell, ["endpoint"] = ep })["status"]!.GetValue<string>());
            JsonObject Read() => Call(state, "melronor.plc.read", new JsonObject { ["addresses"] = new JsonArray("%QX0.2.0") })["result"]!.AsObject();
            string Clamp(JsonObject r) => r["works"]!.AsArray().First(w => (string)w!["workId"] == "Clamp")!["phase"]!.GetValue<string>();

            var before = Read();
            Assert.Equal("Going", Clamp(before));
            Assert.True(before["values"]![0]!["value"]!.GetValue<bool>());
            Call(state, "melronor.plc.write", new JsonObject { ["address"] = "%IX0.1.0", ["value"] = true });
            var after = Read();
            Assert.Equal(2L, after["scan"]!.GetValue<long>());
            Assert.Equal("Finish", Clamp(after));
            Assert.False(after["values"]![0]!["value"]!.GetValue<bool>());
        }
    }
}
